/// <summary>
/// Seat helpers.
/// </summary>
public static class PlayerBaseExtension
{
	/// <summary>
	/// The seat still exists and its player has not left.
	/// </summary>
	public static bool InGame(this PlayerBase _Player)
	{
		return _Player.IsNotNULL() && !_Player.Leave;
	}
}
