/// <summary>
/// Plain pair of minimum and maximum bets handed to cells at Init.
/// </summary>
public class BetMinMax
{
	public double MinBet;
	public double MaxBet;
}
