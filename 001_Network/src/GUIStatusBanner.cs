/// <summary>
/// The status banner of a blackjack hand; the dealer animator passes its type to the hand status,
/// where a type above zero marks the dealer's drawing banner.
/// </summary>
public class GUIStatusBanner
{
	public enum BannerType
	{
		None,
		Hit21
	}
}
