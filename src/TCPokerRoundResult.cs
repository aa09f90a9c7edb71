/*
 * Shows a round's results and pays them out. Start holds game events, refreshes and starts results
 * for in-game players, then starts the payout with Complete as its callback. Stopping releases
 * held events, ends results for recorded players still in game, hard-resets the table if payout
 * never finished, and then notifies the table that the hand ended.
 */
using System.Collections.Generic;
using System.Linq;

public class TCPokerRoundResult : TCPokerRound
{
	private readonly TCPoker m_Table;
	private          bool    m_Completed;

	/// <summary>
	/// Only players who were in game at Start, so Stop ends results only for those.
	/// </summary>
	private readonly List<PlayerTCPoker> m_Players = new List<PlayerTCPoker>();

	public TCPokerRoundResult(TCPokerRoundResultEventArgs _Args, TCPoker _Table) : base(_Args)
	{
		m_Table = _Table;
	}

	public override bool Completed
	{
		get
		{
			return m_Completed;
		}
	}

	private TCPokerRoundResultEventArgs Args
	{
		get
		{
			return EventArgs as TCPokerRoundResultEventArgs;
		}
	}

	protected override void StopInternal()
	{
		if (m_Table.IsNULL() || m_Table.Closing)
		{
			return;
		}

		EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);

		foreach (var player in m_Players)
		{
			if (player.InGame())
			{
				player.EndRoundResult();
			}
		}

		// Payout never reported completion, so the table is reset instead.
		if (!m_Completed)
		{
			m_Table.HardReset();
		}
		m_Table.OnHandEndedForSwitchToMTT();
	}

	public override void Start()
	{
		if (m_Table.IsNULL() || Args.Players == null)
		{
			return;
		}

		EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes); //wait for payout counter updated

		foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
		{
			PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
			if (player.InGame())
			{
				player.UpdateInfo(player_info);
				player.StartRoundResult();
				m_Players.Add(player);
			}
		}
		m_Table.StartPayout(Args.Rewards, Args.Dealer, Complete);
	}

	private void Complete()
	{
		m_Completed = true;
	}
}
