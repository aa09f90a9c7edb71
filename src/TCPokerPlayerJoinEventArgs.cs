using Network;

/// <summary>
/// A player sits at a three-card poker desk.
/// </summary>
public class TCPokerPlayerJoinEventArgs : GameEventArgs
{
	public TCPokerPlayerJoinEventArgs(ulong _TableID, PlayerInfo _Player, ulong _EventID) : base(_TableID, _EventID)
	{
		Player = _Player;
	}

	public PlayerInfo Player { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeTCPokerPlayerJoin(this);
	}
}
