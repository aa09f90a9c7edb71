/*
 * Carries the ID of the player leaving a table and forwards itself to EventSink.InvokePlayerLeave.
 */
using Network;
public class PlayerLeaveEventArgs : GameEventArgs
{
	public PlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID) : base(_TableID)
	{
		this.PlayerID = _PlayerID;
	}

	public ulong PlayerID { get; set; }

	public override void Invoke()
	{
		EventSink.InvokePlayerLeave(this);
	}
}
