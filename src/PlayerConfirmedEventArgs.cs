/*
 * Tells EventSink which player was confirmed at which table when Invoke is called.
 */
using Network;
public class PlayerConfirmedEventArgs : GameEventArgs
{
	public PlayerConfirmedEventArgs(ulong _TableID, ulong _PlayerID) : base(_TableID)
	{
		this.PlayerID = _PlayerID;
	}

	public ulong PlayerID { get; set; }

	public override void Invoke()
	{
		EventSink.InvokePlayerConfirmed(this);
	}
}
