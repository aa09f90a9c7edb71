/// <summary>
/// One amount on the poker table: what a place has in a pot (collected pots, winnings).
/// </summary>
public struct Stake
{
	public int Place;
	public int PotId;
	public double Value;

	public override string ToString()
	{
		return string.Format("place {0} pot {1}: {2}", Place, PotId, Value);
	}
}
