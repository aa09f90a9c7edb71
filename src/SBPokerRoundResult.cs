/*
 * Drives the result round for the participants taken from the args at construction. Start delays
 * game events, sets the dealer hand and updates the cards. Its callback copies each participant's
 * server bet set and redraws the bets, and StartPayout follows. StartPayout syncs info, puts each
 * participant into the result state and asks the table to pay out the rewards; the payout callback
 * sets m_Completed. StopInternal forces the payout if it never started, stops delaying events,
 * ends the result for in-game participants, hard-resets the table if the payout never completed,
 * and reports the hand's end.
 */
using System.Collections.Generic;
using System.Linq;

public class SBPokerRoundResult : SBPokerRound
{
    private readonly SBPoker m_Table = null;

    private bool m_Completed;
    private bool m_Started;

    private readonly List<PlayerSBPoker> m_Players = new List<PlayerSBPoker>();

    public SBPokerRoundResult(SBPokerRoundResultEventArgs _Args, SBPoker _Table) : base(_Args)
    {
        m_Table = _Table;

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            m_Players.Add(player);
        }
    }

    public override bool Completed
    {
        get { return m_Completed; }
    }

    private SBPokerRoundResultEventArgs Args
    {
        get { return EventArgs as SBPokerRoundResultEventArgs; }
    }

    protected override void StopInternal()
    {
        if (m_Table.IsNULL() || m_Table.Closing) return;

        if (!m_Started) StartPayout();

        EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
        foreach (var player in m_Players)
        {
            if (player.InGame())
            {
                player.EndRoundResult();
            }
        }

        // A payout whose completion callback has not fired by stop time is cut short by a hard
        // table reset.
        if (!m_Completed) m_Table.HardReset();

        m_Table.OnHandEndedForSwitchToMTT();
    }

    public override void Start()
    {
        if (m_Table.IsNULL() || Args.Players == null) return;

        EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);

        var tableInfo = m_Table.TableInfo as SBPokerTableInfo;
        tableInfo.DealerHand = Args.DealerHand;

        m_Table.UpdateCards(() =>
        {
            foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
            {
                PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
                if (player.InGame() && m_Players.Contains(player))
                {
                    // Only the bet set is taken here so the chips can be redrawn; the full info
                    // update waits for StartPayout.
                    player.PlayerInfo.BetSet = sbPokerPlayerInfo.BetSet;
                    player.UpdateBets(false);
                }
            }
        }, StartPayout, false);
    }

    private void StartPayout()
    {
        // A stale callback from an earlier deal is ignored, and m_Started keeps the payout to a
        // single run.
        if (m_Table.Round.DealID != EventArgs.DealID)
            return;

        if (m_Started) return;
        m_Started = true;

        foreach (var sbPokerPlayerInfo in Args.Players.OfType<SBPokerPlayerInfo>())
        {
            PlayerSBPoker player = m_Table.GetPlayerByID<PlayerSBPoker>(sbPokerPlayerInfo.ID);
            if (player.InGame() && m_Players.Contains(player))
            {
                player.UpdateInfo(sbPokerPlayerInfo);
                player.StartRoundResult();
            }
        }

        m_Table.Payout(Args.Rewards, () => { m_Completed = true; });
    }
}
