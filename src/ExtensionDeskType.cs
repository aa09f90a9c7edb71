/// <summary>
/// The tournament kinds of the poker desk types.
/// </summary>
public static class ExtensionDeskType
{
	public static bool IsShootout(this DeskType _Type)
	{
		return _Type == DeskType.SHOOTOUT_ROUND_1 || _Type == DeskType.SHOOTOUT_ROUND_2 || _Type == DeskType.SHOOTOUT_ROUND_3;
	}

	public static bool IsSitnGo(this DeskType _Type)
	{
		return _Type == DeskType.SITNGO;
	}

	public static bool IsBoost(this DeskType _Type)
	{
		return _Type == DeskType.BOOST;
	}

	public static bool IsMTT(this DeskType _Type)
	{
		return _Type == DeskType.MTT;
	}

	/// <summary>
	/// Sit&amp;Go, the shootout rounds, boost and multi-table desks are tournaments; regular,
	/// private and newbie desks are not.
	/// </summary>
	public static bool IsTournament(this DeskType _Type)
	{
		return _Type.IsSitnGo() || _Type.IsShootout() || _Type.IsBoost() || _Type.IsMTT();
	}

	/// <summary>
	/// The shootout round, 1 to 3; 0 for a desk type that is no shootout round.
	/// </summary>
	public static int ToShootoutRound(this DeskType _Type)
	{
		return _Type.IsShootout() ? _Type - DeskType.SHOOTOUT_ROUND_1 + 1 : 0;
	}
}
