/*
 * Game event announcing that a player is spectating a slots table. Clone shares the same
 * PlayerInfo through the copy constructor, and Invoke passes the event to EventSink's spectate
 * handler.
 */
using Network;
public class SlotsPlayerSpectateEventArgs : GameEventArgs
{
	public readonly PlayerInfo PlayerInfo;

	public SlotsPlayerSpectateEventArgs(ulong _TableID, PlayerInfo _PlayerInfo, ulong _EventID) : base(_TableID, _EventID)
	{
		this.PlayerInfo = _PlayerInfo;
	}

	public SlotsPlayerSpectateEventArgs(SlotsPlayerSpectateEventArgs _Original) : base(_Original)
	{
		this.PlayerInfo = _Original.PlayerInfo;
	}

	public override GameEventArgs Clone()
	{
		return new SlotsPlayerSpectateEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsPlayerSpectate(this);
	}
}
