using Network;

/// <summary>
/// A player leaves a SB poker desk (FromTable) or only stands up from the place.
/// </summary>
public class SBPokerPlayerLeaveEventArgs : GameEventArgs
{
	public SBPokerPlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID, bool _FromTable, ulong _EventID) : base(_TableID, _EventID)
	{
		PlayerID = _PlayerID;
		FromTable = _FromTable;
	}

	public ulong PlayerID { get; private set; }

	public bool FromTable { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerPlayerLeave(this);
	}
}
