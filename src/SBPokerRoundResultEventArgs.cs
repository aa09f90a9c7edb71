/// <summary>
/// The deal is over: the dealer's hand and what each player wins.
/// </summary>
public class SBPokerRoundResultEventArgs : SBPokerRoundEventArgs
{
	public SBPokerRoundResultEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players,
		TCPokerHandInfo _DealerHand, SBPokerRewardInfo[] _Rewards)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
		DealerHand = _DealerHand;
		Rewards = _Rewards;
	}

	public override RoundType Type { get { return RoundType.Result; } }

	public TCPokerHandInfo DealerHand { get; private set; }

	public SBPokerRewardInfo[] Rewards { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerRoundResult(this);
	}
}
