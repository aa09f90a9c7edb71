/*
 * Drives the betting round. The constructor subscribes to bet-created, bets-confirmed and
 * round-bets events and to the table's PlayerAdded event, and every handler runs through
 * ProcessEvent. Start clears the table and then, through a callback, starts betting for each
 * listed player who is in game. Later round-bets events resync each player's info and timer, and
 * players who join during betting are started with the current countdown. StopInternal
 * unsubscribes, forces the start if it never happened, and ends betting for every SBPoker player
 * on the table.
 */
using System.Linq;

public class SBPokerRoundBets : SBPokerRound
{
    private SBPoker m_Table = null;

    /// <summary>
    /// Full timeout handed to players next to the remaining Countdown. It is taken from Countdown
    /// when betting starts and from Timeout on each update.
    /// </summary>
    private float m_Timeout = 0f;
    /// <summary>
    /// Keeps StartInternal to a single run, whether it is reached through the clear-table callback
    /// or from StopInternal.
    /// </summary>
    private bool m_RoundStarted = false;

    public SBPokerRoundBets(SBPokerRoundBetsEventArgs _Args, SBPoker _Table) : base(_Args)
    {
        m_Table = _Table;

        EventSink.SBPokerCreateBet += EventSink_BetCreated;
        EventSink.SBPokerBetsConfirmed += EventSink_BetsConfirmed;
        EventSink.SBPokerRoundBets += EventSink_OnRoundBets;

        m_Table.PlayerAdded += Table_OnPlayerAdded;
    }

    private SBPokerRoundBetsEventArgs Args { get { return EventArgs as SBPokerRoundBetsEventArgs; } }

    /// <summary>
    /// True once a positive Timeout exists and less than 5 remains on Countdown; for example
    /// Timeout 20 with Countdown 4 gives true, and Timeout 0 always gives false.
    /// </summary>
    public override bool MustStart { get { return Timeout > 0f && Countdown < 5f; } }

    protected override void StopInternal()
    {
        EventSink.SBPokerCreateBet -= EventSink_BetCreated;
        EventSink.SBPokerBetsConfirmed -= EventSink_BetsConfirmed;
        EventSink.SBPokerRoundBets -= EventSink_OnRoundBets;
        // If the table is gone or closing, only the event sink handlers are removed and no player
        // is touched.
        if (m_Table.IsNULL() || m_Table.Closing) return;

        m_Table.PlayerAdded -= Table_OnPlayerAdded;

        // Makes sure players received StartRoundBets before EndRoundBets, even if the clear-table
        // callback had not fired yet.
        if (!m_RoundStarted) StartInternal();

        foreach (var player in m_Table.Players.OfType<PlayerSBPoker>())
        {
            player.EndRoundBets();
        }
    }

    public override void Start()
    {
        if (m_Table.IsNULL() || Args.Players == null) return;

        // Betting begins only after the table has been cleared, because StartInternal is passed as
        // ClearTable's callback.
        m_Table.ClearTable(StartInternal);
    }

    private void StartInternal()
    {
        if (m_RoundStarted) return;
        m_RoundStarted = true;

        // On the first start, the remaining countdown serves as the full timeout.
        m_Timeout = Countdown;

        m_Table.AddChatText(new ChatText() {Text = Language.Get("POKER_TUTORIAL_TIP_36"), Nick = Language.Get("DEALER")});

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (player.InGame())
            {
                player.UpdateInfo(sbPokerPlayerInfo);
                player.StartRoundBets(Countdown, m_Timeout);
            }
        }

        // Delayed events are invoked only after every listed player has been started.
        InvokeDelayedEvents();
    }

    private void OnRoundBets(SBPokerRoundBetsEventArgs _Args)
    {
        // Events that fail the table's check or belong to another deal are dropped; the two bet
        // handlers below apply the same filter.
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        // Args reads EventArgs, so after this update the loop below uses the new event's player
        // list.
        UpdateEventArgs(_Args);

        m_Timeout = Timeout;

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (player.InGame())
            {
                player.UpdateInfo(sbPokerPlayerInfo);
                player.UpdateRoundBets(Countdown, m_Timeout);
            }
        }
    }

    private void OnPlayerAdded(PlayerBase _Player)
    {
        var playerSbPoker = _Player as PlayerSBPoker;
        // Ignores players that are not this table type or are no longer in the table's player
        // list.
        if (playerSbPoker == null || !m_Table.Players.Contains(_Player)) return;

        playerSbPoker.StartRoundBets(Countdown, m_Timeout);
    }

    private void OnBetsConfirmed(SBPokerBetsConfirmedEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        var player = m_Table.GetPlayerByID<PlayerSBPoker>(_Args.Player.ID);
        if (player != null) player.OnBetsConfirmed(_Args);
    }

    private void OnBetCreated(SBPokerCreateBetEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        var player = m_Table.GetPlayerByID<PlayerSBPoker>(_Args.Player.ID);
        if (player != null) player.OnBetCreated(_Args);
    }

    /// <summary>
    /// These four wrappers hand their work to ProcessEvent instead of running it directly.
    /// </summary>
    private void EventSink_BetsConfirmed(SBPokerBetsConfirmedEventArgs _Args)
    {
        ProcessEvent(() => OnBetsConfirmed(_Args));
    }

    private void EventSink_BetCreated(SBPokerCreateBetEventArgs _Args)
    {
        ProcessEvent(() => OnBetCreated(_Args));
    }

    private void EventSink_OnRoundBets(SBPokerRoundBetsEventArgs _Args)
    {
        ProcessEvent(() => OnRoundBets(_Args));
    }

    private void Table_OnPlayerAdded(PlayerBase _Player)
    {
        ProcessEvent(() => OnPlayerAdded(_Player));
    }
}
