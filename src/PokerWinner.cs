/// <summary>
/// A place that won chips in a hand: what it won from all pots together, and the nick of the
/// player seated there.
/// </summary>
public class PokerWinner
{
	public int Place;
	public string Nick = string.Empty;
	public double Amount;
}
