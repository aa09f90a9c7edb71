/*
 * Drives one decision round, either Decision1 or Decision2. The constructor takes a snapshot of
 * the round's players from the args into m_Players; later steps only update, start or end players
 * in that snapshot, whoever else sits at the table. Start syncs player info, stores the card pack
 * color and dealer hand, and asks the table to update its cards with a callback that redraws bets
 * and clears confirm marks; StartRoundDecision then starts the timers. Game events are delayed
 * from Start until StartRoundDecision stops delaying them. Player decisions, round updates and
 * player removals arrive through ProcessEvent-wrapped handlers.
 */
using System.Collections.Generic;
using System.Linq;

public class SBPokerRoundDecision : SBPokerRound
{
    private SBPoker m_Table = null;

    private bool m_DecisionStarted = false;

    /// <summary>
    /// Participants fixed at construction from the round's args; players seated later are never
    /// added.
    /// </summary>
    private List<PlayerSBPoker> m_Players = null;

    public SBPokerRoundDecision(SBPokerRoundDecisionEventArgs _Args, SBPoker _Table) : base(_Args)
    {
        m_Table = _Table;

        EventSink.SBPokerPlayerDecision += EventSink_OnPlayerDecision;
        EventSink.SBPokerRoundDecision += EventSink_OnRoundDecision;

        m_Table.PlayerRemoved += Table_OnPlayerRemoved;

        m_Players = new List<PlayerSBPoker>();
        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            m_Players.Add(player);
        }
    }

    /// <summary>
    /// Reports completion as soon as the decision timers have been started, not when players have
    /// decided.
    /// </summary>
    public override bool Completed { get { return m_DecisionStarted; } }

    private SBPokerRoundDecisionEventArgs Args { get { return EventArgs as SBPokerRoundDecisionEventArgs; } }

    protected override void StopInternal()
    {
        EventSink.SBPokerPlayerDecision -= EventSink_OnPlayerDecision;
        EventSink.SBPokerRoundDecision -= EventSink_OnRoundDecision;

        m_Table.PlayerRemoved -= Table_OnPlayerRemoved;
        // If the table is gone or closing, the handlers are removed but no player state is
        // changed.
        if (m_Table.IsNULL() || m_Table.Closing) return;

        // Makes sure StartRoundDecision has run before players get EndRoundDecision.
        if (!m_DecisionStarted) StartRoundDecision();

        // Walks the table's current players filtered by the snapshot, so participants who already
        // left are not ended twice here.
        foreach (var player in m_Table.Players.OfType<PlayerSBPoker>())
        {
            if (m_Players.Contains(player))
            {
                player.EndRoundDecision();
            }
        }
    }

    public override void Start()
    {
        if (m_Table.IsNULL() || Args.Players == null) return;

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (!player.InGame() || !m_Players.Contains(player)) continue;

            player.UpdateInfo(sbPokerPlayerInfo);
        }

        var tableInfo = m_Table.TableInfo as SBPokerTableInfo;
        tableInfo.CardsPackColor = Args.CardsPackColor;

        tableInfo.DealerHand = Args.DealerHand;

        // UpdateCards receives two callbacks: one that redraws each participant's bets animated
        // and clears its confirm mark, and StartRoundDecision.
        m_Table.UpdateCards(() =>
        {
            m_Table.BaloonController.ResetConfirmedBetsBaloons(false);
            foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
            {
                PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
                if (!player.InGame() || !m_Players.Contains(player)) continue;

                player.UpdateBets(false);
                player.SetConfirm(false);
            }
        }, StartRoundDecision, false);
        // Game events stay delayed from here until StartRoundDecision stops delaying them.
        EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
    }

    private void EventSink_OnPlayerDecision(SBPokerPlayerDecisionEventArgs _Args)
    {
        ProcessEvent(() => PlayerDecision(_Args));
    }

    private void EventSink_OnRoundDecision(SBPokerRoundDecisionEventArgs _Args)
    {
        ProcessEvent(() => OnRoundDecision(_Args));
    }

    private void Table_OnPlayerRemoved(PlayerBase _Player)
    {
        ProcessEvent(() => OnPlayerRemoved(_Player));
    }

    private void OnRoundDecision(SBPokerRoundDecisionEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;
        UpdateEventArgs(_Args);

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (!player.InGame() || !m_Players.Contains(player)) continue;

            // Both timer arguments are Countdown, so the full timeout equals the time that
            // remains.
            player.UpdateRoundDecision(Countdown, Countdown);
        }
    }

    private void PlayerDecision(SBPokerPlayerDecisionEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(_Args.Player.ID);
        if (player != null && m_Players.Contains(player))
        {
            // Any round other than Decision1 is treated as Decision2, so the event's
            // SecondDecision is used.
            if (Args.Type == SBPokerRoundEventArgs.RoundType.Decision1)
                player.PlayerDecision(_Args.Player.FirstDecision);
            else
                player.PlayerDecision(_Args.Player.SecondDecision);
        }
    }

    /// <summary>
    /// A removed participant's timer is stopped and its confirm mark set right away.
    /// </summary>
    private void OnPlayerRemoved(PlayerBase _Player)
    {
        var player = _Player as PlayerSBPoker;
        if (player == null || !m_Players.Contains(player)) return;

        player.EndRoundDecision();
    }

    private void StartRoundDecision()
    {
        // A callback that arrives after the table has moved on to another deal is ignored.
        if (m_Table.Round.DealID != EventArgs.DealID)
            return;

        // Runs only once, even though both the UpdateCards callback and StopInternal can call it.
        if (m_DecisionStarted) return;
        m_DecisionStarted = true;

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (!player.InGame() || !m_Players.Contains(player)) continue;

            player.StartRoundDecision(Countdown, Countdown);
        }

        InvokeDelayedEvents();
        EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
    }
}
