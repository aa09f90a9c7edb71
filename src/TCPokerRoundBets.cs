/*
 * Runs the betting round. Every hooked event is deferred through ProcessEvent. Start clears the
 * table and then calls StartInternal, which gives each in-game player the bet countdown. Later
 * round updates for the same deal refresh the players' info and timeouts, and joins get the
 * current countdown. StopInternal unhooks the events and ends the betting for every player.
 */
using System.Linq;

/// <summary>
/// Betting round of the three-card table. It hooks server bet events and table joins for its lifetime and unhooks them in
/// StopInternal.
/// </summary>
public class TCPokerRoundBets : TCPokerRound
{
    private TCPoker m_Table = null;

    private float m_Timeout = 0f;
    private bool m_RoundStarted = false;

    public TCPokerRoundBets(TCPokerRoundBetsEventArgs _Args, TCPoker _Table) : base(_Args)
    {
        m_Table = _Table;

        EventSink.TCPokerCreateBet += EventSink_BetCreated;
        EventSink.TCPokerBetsConfirmed += EventSink_BetsConfirmed;
        EventSink.TCPokerRoundBets += EventSink_OnRoundBets;

        m_Table.PlayerAdded += Table_OnPlayerAdded;
    }

    private TCPokerRoundBetsEventArgs Args { get { return EventArgs as TCPokerRoundBetsEventArgs; } }

    /// <summary>
    /// True only when a timeout is set and fewer than 5 seconds of Countdown remain.
    /// </summary>
    public override bool MustStart { get { return Timeout > 0f && Countdown < 5f; } }

    protected override void StopInternal()
    {
        EventSink.TCPokerCreateBet -= EventSink_BetCreated;
        EventSink.TCPokerBetsConfirmed -= EventSink_BetsConfirmed;
        EventSink.TCPokerRoundBets -= EventSink_OnRoundBets;
        // When the table is gone or closing, the table-side steps below are skipped.
        if (m_Table.IsNULL() || m_Table.Closing) return;

        m_Table.PlayerAdded -= Table_OnPlayerAdded;

        // If ClearTable never finished, players are started first, so that EndRoundBets always
        // follows StartRoundBets.
        if (!m_RoundStarted) StartInternal();

        foreach (var player in m_Table.Players.OfType<PlayerTCPoker>())
        {
            player.EndRoundBets();
        }
    }

    public override void Start()
    {
        // Without a table or players nothing starts here; StopInternal starts the round later.
        if (m_Table.IsNULL() || Args.Players == null) return;

        m_Table.ClearTable(StartInternal);
    }

    private void StartInternal()
    {
        // Reached from the ClearTable callback and from StopInternal; the flag lets it run only
        // once.
        if (m_RoundStarted) return;
        m_RoundStarted = true;

        // Starts as the countdown; OnRoundBets replaces it with the server's Timeout.
        m_Timeout = Countdown;

        m_Table.AddChatText(new ChatText() {Text = Language.Get("POKER_TUTORIAL_TIP_36"), Nick = Language.Get("DEALER")});

        foreach (var tcPokerPlayerInfo in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
        {
            PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(tcPokerPlayerInfo.ID);
            if (player.InGame())
            {
                player.UpdateInfo(tcPokerPlayerInfo);
                player.StartRoundBets(Countdown, m_Timeout);
            }
        }

        InvokeDelayedEvents();
    }

    private void OnRoundBets(TCPokerRoundBetsEventArgs _Args)
    {
        // Events of other tables or earlier deals are ignored.
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        UpdateEventArgs(_Args);

        m_Timeout = Timeout;

        foreach (var tcPokerPlayerInfo in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
        {
            PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(tcPokerPlayerInfo.ID);
            if (player.InGame())
            {
                player.UpdateInfo(tcPokerPlayerInfo);
                player.UpdateRoundBets(Countdown, m_Timeout);
            }
        }
    }

    private void OnPlayerAdded(PlayerBase _Player)
    {
        var playerTcPoker = _Player as PlayerTCPoker;
        // The join is deferred, so the player must still be seated when it runs.
        if (playerTcPoker == null || !m_Table.Players.Contains(_Player)) return;

        playerTcPoker.StartRoundBets(Countdown, m_Timeout);
    }

    private void OnBetsConfirmed(TCPokerBetsConfirmedEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        var player = m_Table.GetPlayerByID<PlayerTCPoker>(_Args.Player.ID);
        if (player != null) player.OnBetsConfirmed(_Args);
    }

    private void OnBetCreated(TCPokerCreateBetEventArgs _Args)
    {
        if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID) return;

        var player = m_Table.GetPlayerByID<PlayerTCPoker>(_Args.Player.ID);
        if (player != null) player.OnBetCreated(_Args);
    }

    private void EventSink_BetsConfirmed(TCPokerBetsConfirmedEventArgs _Args)
    {
        ProcessEvent(() => OnBetsConfirmed(_Args));
    }

    private void EventSink_BetCreated(TCPokerCreateBetEventArgs _Args)
    {
        ProcessEvent(() => OnBetCreated(_Args));
    }

    private void EventSink_OnRoundBets(TCPokerRoundBetsEventArgs _Args)
    {
        ProcessEvent(() => OnRoundBets(_Args));
    }

    private void Table_OnPlayerAdded(PlayerBase _Player)
    {
        ProcessEvent(() => OnPlayerAdded(_Player));
    }
}
