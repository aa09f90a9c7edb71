/// <summary>
/// The players of the SB poker desk place their bets until the countdown ends.
/// </summary>
public class SBPokerRoundBetsEventArgs : SBPokerRoundEventArgs
{
	public SBPokerRoundBetsEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
	}

	public override RoundType Type { get { return RoundType.Bets; } }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerRoundBets(this);
	}
}
