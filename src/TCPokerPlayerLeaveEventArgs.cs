using Network;

/// <summary>
/// A player leaves a three-card poker desk (FromTable) or only stands up from the place.
/// </summary>
public class TCPokerPlayerLeaveEventArgs : GameEventArgs
{
	public TCPokerPlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID, bool _FromTable, ulong _EventID) : base(_TableID, _EventID)
	{
		PlayerID = _PlayerID;
		FromTable = _FromTable;
	}

	public ulong PlayerID { get; private set; }

	public bool FromTable { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeTCPokerPlayerLeave(this);
	}
}
