/*
 * Game event announcing that a player left a slots table, identified by player id, with FromTable
 * as a flag supplied by the caller. Clone copies both values into a new instance, and Invoke
 * passes it to EventSink's slots leave handler.
 */
using Network;
public class SlotsPlayerLeaveEventArgs : GameEventArgs
{
	public ulong PlayerID
	{
		get;
		private set;
	}

	public bool FromTable
	{
		get;
		private set;
	}

	public SlotsPlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID, bool _FromTable, ulong _EventID) : base(_TableID, _EventID)
	{
		this.PlayerID = _PlayerID;
		this.FromTable = _FromTable;
	}

	public SlotsPlayerLeaveEventArgs(SlotsPlayerLeaveEventArgs _Original) : base(_Original)
	{
		this.PlayerID = _Original.PlayerID;
		this.FromTable = _Original.FromTable;
	}

	public override GameEventArgs Clone()
	{
		return new SlotsPlayerLeaveEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsPlayerLeave(this);
	}
}
