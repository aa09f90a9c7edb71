using Network;

/// <summary>
/// A three-card poker player played or folded.
/// </summary>
public class TCPokerPlayerDecisionEventArgs : PVEPokerPlayerEventArgs<ThreeCardPokerPlayerInfo>
{
	public TCPokerPlayerDecisionEventArgs(ulong _TableID, long _DealID, ThreeCardPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public ulong PlayerID { get { return Player != null ? Player.ID : PlayerInfo.INVALID_ID; } }

	/// <summary>
	/// The player plays the hand against the dealer; otherwise the hand is folded.
	/// </summary>
	public bool Play { get { return Player != null && Player.Decision == ThreeCardPokerPlayerInfo.DecisionType.PLAY; } }

	public override void Invoke()
	{
		EventSink.InvokeTCPokerPlayerDecision(this);
	}
}
