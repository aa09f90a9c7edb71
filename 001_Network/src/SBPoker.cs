/// <summary>
/// Members are numbered 0 to 4 by position, so inserting one shifts every later value.
/// </summary>
public enum SBPokerBetType { ANT, LUCKY3, LUCKY6, FIRST, SECOND }
/// <summary>
/// Each table event has its own handler and args type.
/// </summary>
public delegate void SBPokerBetsConfirmedEventHandler(SBPokerBetsConfirmedEventArgs _Args);
public delegate void SBPokerCreateBetEventHandler(SBPokerCreateBetEventArgs _Args);
public delegate void SBPokerPlayerDecisionEventHandler(SBPokerPlayerDecisionEventArgs _Args);
public delegate void SBPokerPlayerJoinEventHandler(SBPokerPlayerJoinEventArgs _Args);
public delegate void SBPokerPlayerLeaveEventHandler(SBPokerPlayerLeaveEventArgs _Args);
public delegate void SBPokerRoundBetsEventHandler(SBPokerRoundBetsEventArgs _Args);
public delegate void SBPokerRoundDecisionEventHandler(SBPokerRoundDecisionEventArgs _Args);
public delegate void SBPokerRoundIdleEventHandler(SBPokerRoundIdleEventArgs _Args);
public delegate void SBPokerRoundResultEventHandler(SBPokerRoundResultEventArgs _Args);
/// <summary>
/// Stored as an int in the SB settings; its own order, apart from TCPokerScreenMode.
/// </summary>
public enum SBPokerScreenMode { LeftChat, RightChat, SplitButtons, CenterChat, CenterChatReflect, DownChat, OpenChat }
