/*
 * Event arguments for one blackjack table's server notifications: one delegate type per event, a
 * shared base holding the table and event ids, and one class per event. Each class stores the
 * server's values in properties, and its Invoke passes the object to the matching EventSink
 * method. Subscribers such as the Blackjack table call CheckEvent on it and react. The table
 * answers each state event by starting an idle, bets, deal, insurance, check or decisions round,
 * stopping the running round first. The bet-state and decision timers store a local fire time, so
 * their Countdown shrinks while the event waits.
 */
using Network;
using System;
using Network;

/// <summary>
/// Each handler takes exactly the args class in its name; Blackjack subscribes its EventSink_
/// methods, such as EventSink_PlayerJoin, in these shapes.
/// </summary>
public delegate void BlackjackPlayerActionEventHandler(BlackjackPlayerActionEventArgs _Args);
public delegate void BlackjackPlayerBetEventHandler(BlackjackPlayerBetEventArgs _Args);
public delegate void BlackjackPlayerDecisionEventHandler(BlackjackPlayerDecisionEventArgs _Args);
public delegate void BlackjackPlayerDoubleEventHandler(BlackjackPlayerDoubleEventArgs _Args);
public delegate void BlackjackPlayerHitEventHandler(BlackjackPlayerHitEventArgs _Args);
public delegate void BlackjackPlayerInsureEventHandler(BlackjackPlayerInsureEventArgs _Args);
public delegate void BlackjackPlayerJoinEventHandler(BlackjackPlayerJoinEventArgs _Args);
public delegate void BlackjackPlayerLeaveEventHandler(BlackjackPlayerLeaveEventArgs _Args);
public delegate void BlackjackPlayerSplitEventHandler(BlackjackPlayerSplitEventArgs _Args);
public delegate void BlackjackPlayerStandEventHandler(BlackjackPlayerStandEventArgs _Args);
public delegate void BlackjackStateBetsEventHandler(BlackjackStateBetsEventArgs _Args);
public delegate void BlackjackStateCheckEventHandler(BlackjackStateCheckEventArgs _Args);
public delegate void BlackjackStateDealEventHandler(BlackjackStateDealEventArgs _Args);
public delegate void BlackjackStateIdleEventHandler(BlackjackStateIdleEventArgs _Args);
public delegate void BlackjackStateInsureEventHandler(BlackjackStateInsureEventArgs _Args);
/// <summary>
/// Blackjack keeps the result event until the next bets event, which pays it and then drops it.
/// </summary>
public delegate void BlackjackStateResultEventHandler(BlackjackStateResultEventArgs _Args);

/// <summary>
/// Common base of every blackjack args class below; each passes its table and event ids through the
/// two-id constructor.
/// </summary>
public class BlackjackEventArgs : GameEventArgs
{
    public BlackjackEventArgs()
        : base()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_EventId">Server event name identifier, used to detect duplicate events</param>
    public BlackjackEventArgs(UInt64 _TableId, UInt64 _EventId)
        : base(_EventId)
    {
        // These run after the base constructor, which receives only the event id, so Id and
        // TableID hold the given ids whatever the base set.
        Id = _EventId;
        TableID = _TableId;
    }

    /// <summary>
    /// Adds nothing to the base copy constructor.
    /// </summary>
    public BlackjackEventArgs(BlackjackEventArgs _Args)
        : base(_Args)
    {
    }
}

public class BlackjackPlayerActionEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerActionEventArgs(UInt64 _TableID, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
    }

    /// <summary>
    /// Like the other classes here, this carries no data beyond the base ids.
    /// </summary>
    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerAction(this);
    }
}

public class BlackjackPlayerBetEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerBetEventArgs(UInt64 _TableID, Int64 _DealID, Int32 _PlaceID
            , UInt64 _PlayerID, Int32 _HandID, Double _Amount, Double _DAmount, Boolean _Confirmed, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlaceID = _PlaceID;
        PlayerID = _PlayerID;
        HandID = _HandID;
        Amount = _Amount;
        DAmount = _DAmount;
        Confirmed = _Confirmed;
        DealID = _DealID;
    }

    /// <summary>
    /// These setters are public, unlike those of the decision and bets-state events, so one handler
    /// could change values that later handlers of the same object then see.
    /// </summary>
    public Int32 PlaceID { get; set; }
    public UInt64 PlayerID { get; set; }
    public Int32 HandID { get; set; }
    public Double Amount { get; set; }
    public Double DAmount { get; set; }
    public Boolean Confirmed { get; set; }
    public Int64 DealID { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerBet(this);
    }
}

public class BlackjackPlayerDecisionEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerDecisionEventArgs(UInt64 _TableID, Int32 _PlaceID, UInt64 _PlayerID, Double _DAmount, Single _Timeout, Single _Countdown, Int64 _DealID, BlackjackHandInfo _Hand, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        // The countdown is turned into a fixed local fire time, so reading Countdown later returns
        // the time that is left, never below 0.
        FireTime = DateTime.Now.AddSeconds(_Countdown);
        PlayerID = _PlayerID;
        DAmount = _DAmount;
        Timeout = _Timeout;
        Hand = _Hand;
        DealID = _DealID;
        PlaceID = _PlaceID;
    }

    public Int32 PlaceID { get; private set; }
    public UInt64 PlayerID { get; private set; }
    /// <summary>
    /// Timeout keeps the value as sent and does not shrink; Countdown is the part that is left.
    /// </summary>
    public Single Timeout { get; private set; }
    /// <summary>
    /// Example: built with _Countdown 15 and read 4 s later it gives about 11; read 20 s later it
    /// gives 0 rather than -5.
    /// </summary>
    public Single Countdown { get { return UnityEngine.Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds); } }
    public Double DAmount { get; private set; }
    public BlackjackHandInfo Hand { get; private set; }
    public Int64 DealID { get; private set; }

    private DateTime FireTime { get; set; }

    /// <summary>
    /// Blackjack starts a new decisions round for every such event and stops whatever round is
    /// running, so each decision replaces the previous one's timer and hand.
    /// </summary>
    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerDecision(this);
    }
}

public class BlackjackPlayerDoubleEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerDoubleEventArgs(UInt64 _TableID, Int32 _PlaceID, UInt64 _PlayerID, BlackjackHandInfo _Hand, CardInfo _Card, Double _DAmount, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlaceID = _PlaceID;
        Hand = _Hand;
        Card = _Card;
        DAmount = _DAmount;
        PlayerID = _PlayerID;
    }

    public BlackjackHandInfo Hand { get; set; }

    public CardInfo Card { get; set; }

    public Double DAmount { get; set; }

    public UInt64 PlayerID { get; set; }

    public Int32 PlaceID { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerDouble(this);
    }
}

public class BlackjackPlayerHitEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerHitEventArgs(UInt64 _TableID, UInt64 _PlayerID, int _PlaceID, BlackjackHandInfo _Hand, CardInfo _Card, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlayerID = _PlayerID;
        Hand = _Hand;
        Card = _Card;
        PlaceID = _PlaceID;
    }

    public UInt64 PlayerID { get; set; }

    public Int32 PlaceID { get; set; }

    public BlackjackHandInfo Hand { get; set; }

    public CardInfo Card { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerHit(this);
    }
}

public class BlackjackPlayerInsureEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerInsureEventArgs(UInt64 _TableID, Int32 _PlaceID, UInt64 _PlayerID, Double _Amount, Double _DAmount, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlaceID = _PlaceID;
        PlayerID = _PlayerID;
        Amount = _Amount;
        DAmount = _DAmount;
    }

    public int PlaceID { get; set; }

    public UInt64 PlayerID { get; set; }

    public Double Amount { get; set; }

    public Double DAmount { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerInsure(this);
    }
}

public class BlackjackPlayerJoinEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerJoinEventArgs(UInt64 _TableID, PlayerInfo _Player, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        Player = _Player;
    }

    /// <summary>
    /// Typed as PlayerInfo. Blackjack casts it to BlackjackPlayerInfo and seats nobody when the
    /// cast gives null or the place is already taken, so a repeated join does nothing.
    /// </summary>
    public PlayerInfo Player { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerJoin(this);
    }
}

public class BlackjackPlayerLeaveEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerLeaveEventArgs(UInt64 _TableID, UInt64 _PlayerID, bool _FromTable, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlayerID = _PlayerID;
        FromTable = _FromTable;
    }

    /// <summary>
    /// For the account, true makes Blackjack quit to the menu after unseating; false, or any other
    /// player, only frees the seat.
    /// </summary>
    public bool FromTable { get; set; }

    /// <summary>
    /// Blackjack ignores the event when no seated player has this id.
    /// </summary>
    public UInt64 PlayerID { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerLeave(this);
    }
}

public class BlackjackPlayerSplitEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerSplitEventArgs(UInt64 _TableID, Int32 _PlaceID, UInt64 _PlayerID, Int32 _HandID, Double _DAmount, BlackjackHandInfo[] _Hands, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlaceID = _PlaceID;
        PlayerID = _PlayerID;
        HandID = _HandID;
        Hands = _Hands;
        DAmount = _DAmount;
    }

    public BlackjackHandInfo[] Hands { get; set; }

    public Int32 HandID { get; set; }

    public Int32 PlaceID { get; set; }

    public UInt64 PlayerID { get; set; }

    public Double DAmount { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerSplit(this);
    }
}

public class BlackjackPlayerStandEventArgs : BlackjackEventArgs
{
    public BlackjackPlayerStandEventArgs(UInt64 _TableID, Int32 _PlaceID, UInt64 _PlayerID, BlackjackHandInfo _Hand, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlaceID = _PlaceID;
        PlayerID = _PlayerID;
        Hand = _Hand;
    }

    public Int32 PlaceID { get; set; }

    public UInt64 PlayerID { get; set; }

    public BlackjackHandInfo Hand { get; set; }

    public override void Invoke()
    {
        EventSink.InvokeBlackjackPlayerStand(this);
    }
}

public class BlackjackStateBetsEventArgs : BlackjackEventArgs
{
    // DealID is the id of the execution, when the desk is restarted the id is incremented
    // Server may send this event with info from another desk execution, because of that we pass this id
    public BlackjackStateBetsEventArgs(ShoeInfo _Shoe, UInt64 _TableID, Int64 _DealID, Boolean _Reshuffle, PlayerInfo[] _Players, Single _Timeout, Single _Countdown, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        Shoe = _Shoe;
        // Same conversion as in the decision event: Countdown shrinks from the moment the event is
        // built.
        FireTime = DateTime.Now.AddSeconds(_Countdown);
        // Blackjack copies DealID and Shoe into the table info before it starts the bets round.
        DealID = _DealID;
        Reshuffle = _Reshuffle;
        Players = _Players;
        Timeout = _Timeout;
    }

    public Int64 DealID { get; private set; }

    public Boolean Reshuffle { get; private set; }

    public PlayerInfo[] Players { get; set; }

    public Single Timeout { get; private set; }

    /// <summary>
    /// Example: with 10 s sent and the event handled 2 s after it was built, 8 s of betting are
    /// left.
    /// </summary>
    public Single Countdown { get { return UnityEngine.Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds); } }

    private DateTime FireTime { get; set; }

    public ShoeInfo Shoe { get; set; }

    public override void Invoke()
    {
        // Blackjack drops this event while a bets round is already running. Otherwise the new
        // round gets the last stored result, and the stored result is cleared.
        EventSink.InvokeBlackjackStateBets(this);
    }
}

public class BlackjackStateCheckEventArgs : BlackjackEventArgs
{
    public BlackjackStateCheckEventArgs(UInt64 _TableID, Int64 _DealID, Boolean _Blackjack, PlayerInfo[] _Players, CardInfo[] _DealerCards, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        Players = _Players;
        DealID = _DealID;
        Blackjack = _Blackjack;
        DealerCards = _DealerCards;
    }

    public Int64 DealID { get; set; }

    public PlayerInfo[] Players { get; set; }

    public Boolean Blackjack { get; set; }

    public CardInfo[] DealerCards { get; set; }

    public override void Invoke()
    {
        // Blackjack passes the whole event to a new check-insurance round.
        EventSink.InvokeBlackjackStateCheck(this);
    }
}

public class BlackjackStateDealEventArgs : BlackjackEventArgs
{
    public BlackjackStateDealEventArgs(ShoeInfo _Shoe, UInt64 _TableID, Int64 _DealID, CardInfo[] _Dealer, PlayerInfo[] _Players, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        Shoe = _Shoe;
        Dealer = _Dealer;
        DealID = _DealID;
        Players = _Players;
    }

    public Int64 DealID { get; set; }

    public CardInfo[] Dealer { get; set; }

    public PlayerInfo[] Players { get; set; }

    public ShoeInfo Shoe { get; private set; }

    public override void Invoke()
    {
        // Blackjack starts a deal round with it, ending the running round.
        EventSink.InvokeBlackjackStateDeal(this);
    }
}

public class BlackjackStateIdleEventArgs : BlackjackEventArgs
{
    /// <summary>
    /// The argument order differs from the other state events: the event id comes second and the
    /// deal id last, so callers must not swap them.
    /// </summary>
    public BlackjackStateIdleEventArgs(UInt64 _TableID, UInt64 _EventID, Int64 _DealID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
    }

    public Int64 DealID { get; set; }

    public override void Invoke()
    {
        // Blackjack starts an idle round with it.
        EventSink.InvokeBlackjackStateIdle(this);
    }
}
