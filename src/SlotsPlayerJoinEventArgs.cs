/*
 * Game event announcing that a player joined a slots table. The copy constructor used by Clone
 * shares the same PlayerInfo, and Invoke hands the event to EventSink's slots join handler.
 */
using Network;
public class SlotsPlayerJoinEventArgs : GameEventArgs
{
	public PlayerInfo PlayerInfo
	{
		get;
		private set;
	}

	public SlotsPlayerJoinEventArgs(ulong _TableID, PlayerInfo _PlayerInfo, ulong _EventID) : base(_TableID, _EventID)
	{
		this.PlayerInfo = _PlayerInfo;
	}

	public SlotsPlayerJoinEventArgs(SlotsPlayerJoinEventArgs _Original) : base(_Original)
	{
		this.PlayerInfo = _Original.PlayerInfo;
	}

	public override GameEventArgs Clone()
	{
		return new SlotsPlayerJoinEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsPlayerJoin(this);
	}
}
