/// <summary>
/// The deal is over: the dealer's hand and qualification, and what each player wins.
/// </summary>
public class TCPokerRoundResultEventArgs : TCPokerRoundEventArgs
{
	public TCPokerRoundResultEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players,
		TCPokerDealerInfo _Dealer, TCPokerRewardInfo[] _Rewards)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
		Dealer = _Dealer;
		Rewards = _Rewards;
	}

	public override RoundType Type { get { return RoundType.Result; } }

	public TCPokerDealerInfo Dealer { get; private set; }

	public TCPokerRewardInfo[] Rewards { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeTCPokerRoundResult(this);
	}
}
