/// <summary>
/// The banner over a blackjack hand's score. Its type doubles as the total from which a soft hand
/// shows its single best value: the dealer's hand at 21, a player's not at all.
/// </summary>
public class GUIStatusBanner
{
	public enum BannerType
	{
		None = -1,
		Hit21 = 21
	}
}
