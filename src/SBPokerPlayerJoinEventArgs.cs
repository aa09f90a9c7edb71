using Network;

/// <summary>
/// A player sits at a SB poker desk.
/// </summary>
public class SBPokerPlayerJoinEventArgs : GameEventArgs
{
	public SBPokerPlayerJoinEventArgs(ulong _TableID, PlayerInfo _Player, ulong _EventID) : base(_TableID, _EventID)
	{
		Player = _Player;
	}

	public PlayerInfo Player { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerPlayerJoin(this);
	}
}
