/// <summary>
/// The cards are dealt and the players of the three-card poker desk play or fold.
/// </summary>
public class TCPokerRoundDecisionEventArgs : TCPokerRoundEventArgs
{
	public TCPokerRoundDecisionEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players, int _CardsPackColor)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
		CardsPackColor = _CardsPackColor;
	}

	public override RoundType Type { get { return RoundType.Decision; } }

	public int CardsPackColor { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeTCPokerRoundDecision(this);
	}
}
