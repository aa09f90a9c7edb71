/// <summary>
/// The cards are dealt and the players decide on their first (Decision1) or second (Decision2)
/// hand.
/// </summary>
public class SBPokerRoundDecisionEventArgs : SBPokerRoundEventArgs
{
	private readonly RoundType m_Type;

	public SBPokerRoundDecisionEventArgs(RoundType _Type, ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players,
		int _CardsPackColor, TCPokerHandInfo _DealerHand)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown, _Players)
	{
		m_Type = _Type;
		CardsPackColor = _CardsPackColor;
		DealerHand = _DealerHand;
	}

	public override RoundType Type { get { return m_Type; } }

	public int CardsPackColor { get; private set; }

	/// <summary>
	/// The dealer's cards open so far.
	/// </summary>
	public TCPokerHandInfo DealerHand { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeSBPokerRoundDecision(this);
	}
}
