/// <summary>
/// INVALID is last (4), so a default TCPokerBetType is ANT, not INVALID.
/// </summary>
public enum TCPokerBetType { ANT, LUCKY3, LUCKY6, PLAY, INVALID }
public delegate void TCPokerBetsConfirmedEventHandler(TCPokerBetsConfirmedEventArgs _Args);
/// <summary>
/// The three values match the first three of TCPokerBetType by number, so LUCKY6 is 2 in both.
/// </summary>
public enum TCPokerBonusRewardType { ANT_BONUS, LUCKY3, LUCKY6 }
public delegate void TCPokerCreateBetEventHandler(TCPokerCreateBetEventArgs _Args);
public delegate void TCPokerPlayerDecisionEventHandler(TCPokerPlayerDecisionEventArgs _Args);
public delegate void TCPokerPlayerJoinEventHandler(TCPokerPlayerJoinEventArgs _Args);
public delegate void TCPokerPlayerLeaveEventHandler(TCPokerPlayerLeaveEventArgs _Args);
public delegate void TCPokerRoundBetsEventHandler(TCPokerRoundBetsEventArgs _Args);
public delegate void TCPokerRoundDecisionEventHandler(TCPokerRoundDecisionEventArgs _Args);
public delegate void TCPokerRoundIdleEventHandler(TCPokerRoundIdleEventArgs _Args);
public delegate void TCPokerRoundResultEventHandler(TCPokerRoundResultEventArgs _Args);

public class TCPoker : SceneTable
{
}
