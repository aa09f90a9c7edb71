/// <summary>
/// Localisation keys of the hold'em table difficulties.
/// </summary>
public static class ExtensionPokerTableDifficulty
{
	/// <summary>
	/// LOBBY_POKER_TABLE_DIFFICULTY_ and the difficulty's name in capitals, e.g. ..._EASY.
	/// </summary>
	public static string ToLocalization(this PokerTableDifficulty _Difficulty)
	{
		return "LOBBY_POKER_TABLE_DIFFICULTY_" + _Difficulty.ToString().ToUpperInvariant();
	}
}
