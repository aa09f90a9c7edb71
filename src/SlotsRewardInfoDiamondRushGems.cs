/// <summary>
/// Reward info for one diamond-rush gem that also records a fail count.
/// </summary>
public class SlotsRewardInfoDiamondRushGems : SlotsRewardInfo
{
	public readonly int Fails;

	public SlotsRewardInfoDiamondRushGems(long _Value, int _Reveals, int _Fails) : base(_Value, _Reveals, 0)
	{
		this.Fails = _Fails;
	}
}
