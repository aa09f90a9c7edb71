/// <summary>
/// The game's name as the server paths and the settings keys spell it: the enum name in lower
/// case ("poker", "roulette").
/// </summary>
public static class ExtensionGameID
{
	public static string GetName(this GameID _ID)
	{
		return _ID.ToString().ToLowerInvariant();
	}

	public static bool IsInvalid(this GameID _ID)
	{
		return _ID == GameID.INVALID;
	}
}
