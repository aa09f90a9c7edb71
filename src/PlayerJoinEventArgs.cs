/*
 * Carries the player who joined a table and forwards itself to EventSink.InvokePlayerJoin.
 */
using Network;
public class PlayerJoinEventArgs : GameEventArgs
{
	public PlayerJoinEventArgs(ulong _TableID, PlayerInfo _Player) : base(_TableID)
	{
		this.Player = _Player;
	}

	public PlayerInfo Player { get; set; }

	public override void Invoke()
	{
		EventSink.InvokePlayerJoin(this);
	}
}
