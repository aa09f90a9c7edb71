/// <summary>
/// Handler signature for a bet notification; it carries only the player and no amount.
/// </summary>
public delegate void BetEventHandler(BetEventArgs _Args);

/// <summary>
/// Bet notification payload; it is mutable, unlike the blind payloads, so handlers can change the
/// player after construction.
/// </summary>
public class BetEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Идентификатор игрока 

	public BetEventArgs(int NewPlayerID)
	{
		PlayerID = NewPlayerID;
	}
}
