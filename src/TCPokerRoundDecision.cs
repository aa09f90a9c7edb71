/*
 * Runs the decision phase of a round. The constructor subscribes to player-decision and
 * round-decision events and fixes which players take part. Start refreshes player info and asks
 * the table to deal. A callback resets each player's bets and confirmation, and StartRoundDecision
 * is passed as the completion step. Game events are held back while dealing and released once
 * decisions start. Incoming events go through ProcessEvent and are ignored unless the table
 * accepts them and their DealID matches. Stopping unsubscribes, forces the decision start if it
 * never happened, and ends the decision for every table player.
 */
using System.Collections.Generic;
using System.Linq;

public class TCPokerRoundDecision : TCPokerRound
{
	private TCPoker m_Table;
	/// <summary>
	/// Set once decisions begin; it doubles as Completed and keeps StartRoundDecision from running
	/// twice.
	/// </summary>
	private bool    m_DecisionStarted;

	private List<PlayerTCPoker> m_Players;

	public TCPokerRoundDecision(TCPokerRoundDecisionEventArgs _Args, TCPoker _Table) : base(_Args)
	{
		m_Table = _Table;

		EventSink.TCPokerPlayerDecision += new TCPokerPlayerDecisionEventHandler(EventSink_OnPlayerDecision);
		EventSink.TCPokerRoundDecision  += new TCPokerRoundDecisionEventHandler(EventSink_OnRoundDecision);

		// Membership is fixed here, and every later loop or handler skips players outside this
		// list.
		m_Players = new List<PlayerTCPoker>();
		foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
		{
			PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
			m_Players.Add(player);
		}
	}

	public override bool Completed
	{
		get
		{
			return m_DecisionStarted;
		}
	}

	private TCPokerRoundDecisionEventArgs Args
	{
		get
		{
			return EventArgs as TCPokerRoundDecisionEventArgs;
		}
	}

	public override void Start()
	{
		if (m_Table.IsNULL() || Args.Players == null)
		{
			return;
		}

		foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
		{
			PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
			// Skips players who are no longer in game or joined after construction.
			if (!player.InGame() || !m_Players.Contains(player))
			{
				continue;
			}

			player.UpdateInfo(player_info);
		}

		m_Table.StartDealCards(Args.CardsPackColor, () =>
		{
			foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
			{
				PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
				if (!player.InGame() || !m_Players.Contains(player))
				{
					continue;
				}

				player.UpdateBets(true);
				player.SetConfirm(false);
			}
		}, StartRoundDecision);

		// Paired with StopDelayEvents in StartRoundDecision, so events queued during the deal
		// animation are held until decisions start.
		EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes); //dealing UI animation
	}

	protected override void StopInternal()
	{
		// Removing a new delegate instance works because delegate equality compares target and
		// method.
		EventSink.TCPokerPlayerDecision -= new TCPokerPlayerDecisionEventHandler(EventSink_OnPlayerDecision);
		EventSink.TCPokerRoundDecision  -= new TCPokerRoundDecisionEventHandler(EventSink_OnRoundDecision);

		if (m_Table.IsNULL() || m_Table.Closing)
		{
			return;
		}

		if (!m_DecisionStarted)
		{ //if round stopped before call of round start (emergency stop)
			// Without this, players would never get StartRoundDecision and delayed events would
			// stay held.
			StartRoundDecision();
		}

		foreach (var player in m_Table.Players.OfType<PlayerTCPoker>())
		{
			player.EndRoundDecision();
		}
	}

	private void StartRoundDecision()
	{
		// A late deal callback from an earlier deal must not start decisions for the current one.
		if (m_Table.Round.DealID != EventArgs.DealID)
		{
			return;
		}

		if (m_DecisionStarted)
		{
			return;
		}

		m_DecisionStarted = true;

		foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
		{
			PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
			if (!player.InGame() || !m_Players.Contains(player))
			{
				continue;
			}

			player.StartRoundDecision(Countdown, Countdown);
		}

		InvokeDelayedEvents();
		EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
	}

	private void EventSink_OnPlayerDecision(TCPokerPlayerDecisionEventArgs _Args)
	{
		ProcessEvent(() =>
		{
			PlayerDecision(_Args);
		});
	}

	private void EventSink_OnRoundDecision(TCPokerRoundDecisionEventArgs _Args)
	{
		ProcessEvent(() =>
		{
			OnRoundDecision(_Args);
		});
	}

	private void OnRoundDecision(TCPokerRoundDecisionEventArgs _Args)
	{
		if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID)
		{
			return;
		}

		// Replaces the stored args, so the loop below reads the updated player list.
		UpdateEventArgs(_Args);

		foreach (var player_info in Args.Players.OfType<ThreeCardPokerPlayerInfo>())
		{
			PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(player_info.ID);
			if (!player.InGame() || !m_Players.Contains(player))
			{
				continue;
			}

			player.UpdateRoundDecision(Countdown, Countdown);
		}
	}

	private void PlayerDecision(TCPokerPlayerDecisionEventArgs _Args)
	{
		if (!m_Table.CheckEvent(_Args) || _Args.DealID != DealID)
		{
			return;
		}

		PlayerTCPoker player = m_Table.GetPlayerByID<PlayerTCPoker>(_Args.PlayerID);
		// Decisions from players missing at the table or outside this round are dropped.
		if (player != null && m_Players.Contains(player))
		{
			player.OnPlayerDecision(_Args);
		}
	}
}
