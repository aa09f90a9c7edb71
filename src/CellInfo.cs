/// <summary>
/// Kinds of roulette bets by how many numbers they cover, the key of a category's limits
/// (RouletteCategory.Bets).
/// </summary>
public static class CellInfo
{
	public enum Type
	{
		/// <summary>
		/// Red/black, even/odd and low/high each cover 18 numbers.
		/// </summary>
		OUTSIDE = 18,
	}
}
