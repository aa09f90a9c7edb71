/*
 * Runs the local, human-controlled poker seat: it listens for private server events (ante, blinds,
 * dealt cards, turn to stake), answers them with packets, and turns the player's choices into
 * fold, check, call, bet and raise packets. Phase is the state every path updates, and each real
 * change raises a player-phase event. On the player's turn a pre-selected DeferredAction is played
 * at once; if none applies, a sound plays and Unity Invoke timers are armed for vibration and a
 * timeout request, and every action method cancels those timers first. Initialize must run before
 * other members, and Unitialize removes what it subscribed.
 */
using System;
using UnityEngine;

public class PlayerManualPoker : PlayerPoker
{
    /// <summary>
    /// Fraction of the turn time after which the vibration alert fires; with State.Time of 20
    /// seconds the alert is scheduled at 10 seconds.
    /// </summary>
    const float ALERT_PERCENT_TIMEOUT = 0.5f;
    /// <summary>
    /// Seconds before the end of the turn at which a timeout request may be sent; a 20-second turn
    /// schedules it at 17 seconds, and a turn of 3 seconds or less schedules nothing.
    /// </summary>
    const float CHECK_FOR_ADDITIONAL_TIMEOUT = 3.0f;

    PokerPlayerInfo m_Info = null; // private

    PokerEventBased m_Poker = null; // private
    PokerPlayerPhase m_Phase = PokerPlayerPhase.None; // private

    public int m_PlaceIndex;

    /// <summary>
    /// Counts consecutive actions taken after a timeout; DoAction raises it or resets it to zero.
    /// </summary>
    public int TimeoutActionsCount { get; private set; }

    public PokerPlayerPhase Phase
    {
        get { return m_Phase; }

        set
        {
            // The event is raised only on a real change, so assigning the same phase twice logs
            // and notifies once.
            if (m_Phase != value)
            {
                PokerPlayerPhase old = m_Phase;
                m_Phase = value;

                // Dereferences m_Poker, so a phase change before Initialize has assigned the table
                // would throw; Initialize sets m_Poker first, and its own Phase write is a no-op
                // because the field already starts at None.
                m_Poker.Log("Phase: " + value);

                EventSink.InvokePlayerPhaseChanged(new PlayerPhaseChangedEventArgs(old, value, m_Poker.Session.Table.ID,
                    m_Poker.Replay));
            }
        }
    }

    /// <summary>
    /// Action the player chose ahead of their turn; EventSink_PlayerStakePrivate consumes it and
    /// resets it to None.
    /// </summary>
    public DeferredAction DeferredAction { get; private set; }
    /// <summary>
    /// Options of the latest stake request; its Check flag decides whether a deferred check can be
    /// played.
    /// </summary>
    public PlayerStakeEventArgsPrivate StakeConfig { get; set; }

    public override PlayerType Type { get { return PlayerType.Manual; } }
    public override PlayerInfo Info { get { return m_Info; } }

    public override double Money { get; set; }
    public override double LastWin { get; set; }

    public override int PlaceIndex
    {
        get { return m_PlaceIndex; }

        set
        {
            Print.Log("PlayerManualPoker place from " + m_PlaceIndex + " to " + value);
            m_PlaceIndex = value;
        }
    }

    public override bool Leave { get; set; }
    public override Gift Gift { get; set; }
    public bool DisplayWin { get; set; }
    public override double Stake { get; set; }
    public override string State { get; set; }
    public CardInfo[] Cards { get; private set; }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        // If _Table is not a PokerEventBased or _Info not a PokerPlayerInfo, the casts yield null
        // and the following lines throw.
        base.Initialize(_Table, _Info, _Created);

        m_Info = _Info as PokerPlayerInfo;
        m_Poker = _Table as PokerEventBased;

        Leave = false;
        PlaceIndex = m_Info.Place;

        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0.0;
        State = string.Empty;
        Money = m_Info.DAmount;
        Phase = PokerPlayerPhase.None;
        DeferredAction = DeferredAction.None;

        m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);

        ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this);

        // Each handler filters through m_Poker.CheckEvent, and Unitialize must remove the same
        // five handlers or this object keeps receiving the events.
        EventSink.AntePrivate += EventSink_AntePrivate;
        EventSink.SmallBlindPrivate += EventSink_SmallBlindPrivate;
        EventSink.BigBlindPrivate += EventSink_BigBlindPrivate;
        EventSink.CardsReadyPrivate += EventSink_CardsReadyPrivate;
        EventSink.PlayerStakePrivate += EventSink_PlayerStakePrivate;
    }

    public override void Unitialize()
    {
        Leave = true;

        m_Poker.PlayersAnimator.UnregisterPlayer(this);
        ChatView.Remove(-1.0f);

        EventSink.AntePrivate -= EventSink_AntePrivate;
        EventSink.SmallBlindPrivate -= EventSink_SmallBlindPrivate;
        EventSink.BigBlindPrivate -= EventSink_BigBlindPrivate;
        EventSink.CardsReadyPrivate -= EventSink_CardsReadyPrivate;
        EventSink.PlayerStakePrivate -= EventSink_PlayerStakePrivate;
    }

    /// <summary>
    /// Entering Sitout counts as a non-timeout action, so TimeoutActionsCount is reset to zero.
    /// </summary>
    public void SetPhase(PokerPlayerPhase _NewPhase)
    {
        Phase = _NewPhase;

        if (_NewPhase == PokerPlayerPhase.Sitout)
        {
            DoAction(false);
        }
    }

    public void SetDeferredAction(DeferredAction _NewAction)
    {
        DeferredAction = _NewAction;
    }

    /// <summary>
    /// With _SendServerState false no packet is sent and only the timers and phase change;
    /// _AfterTimeout true increments the timeout counter instead of resetting it.
    /// </summary>
    public void DoFold(bool _SendServerState = true, bool _AfterTimeout = false)
    {
        // Cancels the pending alert and skip-turn timers so they cannot fire after the player has
        // acted.
        DoStake();

        if (_SendServerState)
        {
            DoAction(_AfterTimeout);
            GameClient.instance.Send(new Network.Packets.PokerFold(m_Poker.Session.Table.ID));
        }

        // A player sitting out keeps Sitout after folding; anyone else drops to NotInGame.
        if (Phase != PokerPlayerPhase.Sitout)
        {
            Phase = PokerPlayerPhase.NotInGame;
        }
    }

    /// <summary>
    /// Same shape as DoFold, but the phase always ends at StandBy.
    /// </summary>
    public void DoCheck(bool _SendServerState = true, bool _AfterTimeout = false)
    {
        DoStake();

        if (_SendServerState)
        {
            DoAction(_AfterTimeout);
            GameClient.instance.Send(new Network.Packets.PokerCheck(m_Poker.Session.Table.ID));
        }

        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// Call, bet and raise always send a packet and always count as non-timeout actions, resetting
    /// TimeoutActionsCount.
    /// </summary>
    public void DoCall()
    {
        DoStake();

        DoAction(false);
        GameClient.instance.Send(new Network.Packets.PokerCall(m_Poker.Session.Table.ID));
        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoBet(ulong _Amount)
    {
        DoStake();

        DoAction(false);
        GameClient.instance.Send(new Network.Packets.PokerBet(m_Poker.Session.Table.ID, _Amount));
        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoRaise(ulong _Amount)
    {
        DoStake();

        DoAction(false);
        GameClient.instance.Send(new Network.Packets.PokerRaise(m_Poker.Session.Table.ID, _Amount));
        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// In phase None the seat joined after dealing began, so the cards are neither stored nor shown
    /// and the phase moves to BeforeFirstGame; otherwise a copy is kept, dealt on the seat's view
    /// when one exists, and the phase becomes StandBy.
    /// </summary>
    public void SetCards(CardInfo[] _Cards, bool _Animate)
    {
        if (Phase == PokerPlayerPhase.None)
        {
            // Player dealed after game start
            Phase = PokerPlayerPhase.BeforeFirstGame;
        }
        else
        {
            // The clone keeps Cards separate from the caller's array, so FlipCard's element writes
            // never reach the event args.
            Cards = _Cards.Clone() as CardInfo[];

            GUIPlayersAnimatorPoker playerAnimator = m_Poker.PlayersAnimator;

            GUIPlayerViewPortraitPoker playerView =
                playerAnimator.GetPlayerView(PlaceIndex);

            if (playerView.IsNotNULL())
            {
                playerView.DealPlayerCards(Cards, _Animate);
            }

            Phase = PokerPlayerPhase.StandBy;
        }
    }

    public void FlipCard(CardInfo _Card, int _Position)
    {
        if (Phase == PokerPlayerPhase.StandBy) // only at opened cards
        {
            if (Cards != null && _Position >= 0)
            {
                // A position past the end grows the array: with two cards and _Position 4, a
                // five-slot array is made, slots 2 and 3 stay default and slot 4 gets the card.
                if (_Position >= Cards.Length)
                {
                    CardInfo[] cards = new CardInfo[_Position + 1];
                    Cards.CopyTo(cards, 0);
                    Cards = cards;
                }

                Cards[_Position] = _Card;
            }

            // The view is still updated when Cards is null or the position is negative; only the
            // stored array is left as it was.
            GUIPlayersAnimatorPoker playerAnimator = m_Poker.PlayersAnimator;

            GUIPlayerViewPortraitPoker playerView =
                playerAnimator.GetPlayerView(PlaceIndex);

            if (playerView.IsNotNULL())
            {
                playerView.FlipCard(_Card, _Position);
            }
        }
    }

    /// <summary>
    /// The ante and both blind handlers only log and post the matching packet with the table ID; no
    /// amount is sent.
    /// </summary>
    private void EventSink_AntePrivate(AnteEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args)) { return; }
        m_Poker.Log("ANTE_PRIVATE");

        // send ANTE
        GameClient.instance.Send(new Network.Packets.PokerAnte(m_Poker.Session.Table.ID));
    }

    private void EventSink_SmallBlindPrivate(SmallBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args)) { return; }
        m_Poker.Log("SMALL_BLIND_PRIVATE");

        // send SMALL_BLIND
        GameClient.instance.Send(new Network.Packets.PokerSmallBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_BigBlindPrivate(BigBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args)) { return; }
        m_Poker.Log("BIG_BLIND_PRIVATE");

        // send BIG_BLIND
        GameClient.instance.Send(new Network.Packets.PokerBigBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_CardsReadyPrivate(CardsReadyEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args)) { return; }

        // The log line reads the first two entries of _Args.Cards, so the event must carry at
        // least two cards.
        m_Poker.LogPokerEvent(_Args
            , ("CARDS_READY_PRIVATE. Player cards: " + _Args.Cards[0] + " and " + _Args.Cards[1]));
        SetCards(_Args.Cards, true);
    }

    /// <summary>
    /// Turn start: stores the request, enters DoingStake, then plays any deferred action or prompts
    /// the player.
    /// </summary>
    private void EventSink_PlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args)) { return; }
        m_Poker.Log("PLAYER_STAKE_PRIVATE");

        StakeConfig = _Args;
        Phase = PokerPlayerPhase.DoingStake;

        bool isUISound = false;

        if (DeferredAction != DeferredAction.None)
        {
            // CheckFold checks when checking is allowed and folds otherwise; Check does nothing
            // when checking is not allowed and falls back to the normal prompt; CallAny checks
            // when allowed and calls otherwise.
            switch (DeferredAction)
            {
                case DeferredAction.Fold:
                    DoFold(true, false);
                    break;
                case DeferredAction.CheckFold:
                    if (StakeConfig.Check) { DoCheck(true, false); }
                    else { DoFold(true, false); }
                    break;
                case DeferredAction.Check:
                    if (StakeConfig.Check) { DoCheck(true, false); }
                    else { isUISound = true; }
                    break;
                case DeferredAction.Call:
                    DoCall();
                    break;
                case DeferredAction.CallAny:
                    if (StakeConfig.Check)
                    {
                        DoCheck(true, false);
                    }
                    else
                    {
                        DoCall();
                    }
                    break;
            }
            // Cleared in every case, so a pre-selection lasts one turn only, even when its check
            // could not be played.
            SetDeferredAction(DeferredAction.None);
        }
        else
        {
            isUISound = true;
        }


        // Reached when the turn must be played by hand.
        if (isUISound)
        {
            // play notification sound
            m_Poker.SoundStore.PlaySfx2D("PlayerTurnStart", -1.0f, true);

            // vibrate
            CancelInvoke("InvokeAlert");
            Invoke("InvokeAlert", m_Poker.State.Time * ALERT_PERCENT_TIMEOUT);

            // The skip-turn request is armed only for temporal tables while multiview is enabled,
            // and the timer is cancelled first so an earlier one cannot fire twice.
            if (m_Poker.IsTemporal && Account.instance.EnableMultiview)
            {
                CancelInvoke("InvokeSkipTurn");

                float invokeTime = m_Poker.State.Time - CHECK_FOR_ADDITIONAL_TIMEOUT;
                if (invokeTime > 0.0)
                {
                    Invoke("InvokeSkipTurn", invokeTime);
                }
            }
        }
    }

    /// <summary>
    /// Called first by every action method.
    /// </summary>
    void DoStake()
    {
        CancelInvoke("InvokeAlert");
        CancelInvoke("InvokeSkipTurn");
    }

    void InvokeAlert()
    {
        if (Account.instance.EnableVibration)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Settings are read again when the timer fires; the request is dropped if the multiview's
    /// current slot is this table's own slot or slot 0, or if the current view is not a
    /// non-tutorial Table with warning-phase time left.
    /// </summary>
    void InvokeSkipTurn()
    {
        if (!Account.instance.EnableMultiview) { return; }
        if (!m_Poker.IsTemporal) { return; }

        if (MultiviewManager.Instance.CurrentSlot == m_Poker.Slot || (int)MultiviewManager.Instance.CurrentSlot == 0)
        {
            return;
        }

        Table timeoutTable = MultiviewManager.Instance.CurrentView as Table;
        if (timeoutTable.IsNULL() || timeoutTable.IsTutorial || timeoutTable.TimeToEndOfWarningPhase() <= 0.0f)
        {
            return;
        }

        GameClient.instance.Send(new Network.Packets.NeedTimeout(m_Poker.Session.Table.ID));
    }

    /// <summary>
    /// Two timeout folds followed by a manual call leave the counter at 1, then 2, then 0.
    /// </summary>
    void DoAction(bool _AfterTimeout)
    {
        if (_AfterTimeout)
        {
            ++TimeoutActionsCount;
        }
        else
        {
            TimeoutActionsCount = 0;
        }
    }
}
