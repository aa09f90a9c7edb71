/// <summary>
/// The SB poker desk waits for players.
/// </summary>
public class SBPokerRoundIdleEventArgs : SBPokerRoundEventArgs
{
	public SBPokerRoundIdleEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
	}

	public override RoundType Type { get { return RoundType.Idle; } }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerRoundIdle(this);
	}
}
