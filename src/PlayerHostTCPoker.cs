/*
 * Host-side player that stores the latest bet event and applies it through UpdateBets once the
 * avatar has finished its actions. A stored bet is flushed every two seconds from Initialize until
 * StopListening. It is also flushed at once when the player is confirmed, and at round end.
 */
using ChipsSystem;
using System;

public class PlayerHostTCPoker : PlayerTCPoker
{
	const float UPDATE_BETS_TIMEOUT = 2f;

	TCPokerCreateBetEventArgs m_LastBet;

	public override PlayerType Type
	{
		get
		{
			return PlayerType.Host;
		}
	}

	protected override void EndRoundBetsImpl()
	{
		InvokeLastBet();
		base.EndRoundBetsImpl();
	}

	public override void Initialize(Table _Table, PlayerInfo _Info, PlayerAvatar _PlayerAvatar, PlayerCardHand _PlayerCardHand, bool _Created)
	{
		base.Initialize(_Table, _Info, _PlayerAvatar, _PlayerCardHand, _Created);

		// Called by method name; the first call happens immediately and then repeats every
		// UPDATE_BETS_TIMEOUT seconds.
		InvokeRepeating("InvokeLastBet", 0f, UPDATE_BETS_TIMEOUT);
	}

	public override void StopListening()
	{
		CancelInvoke("InvokeLastBet");
		base.StopListening();
	}

	private void InvokeLastBet()
	{
		if(m_LastBet == null)
			return;

		// An event for another table or another player is dropped without being applied.
		if(m_LastBet.TableID != Table.Session.Table.ID
			|| m_LastBet.Player.ID != Info.ID)
		{
			m_LastBet = null;
			return;
		}

		PlayerAvatar.WaitForActionsEnds(
				() =>
				{
					UpdateBets(!true);
				});

		// Cleared at once, so the same event is not applied twice even though UpdateBets runs
		// later.
		m_LastBet = null;
	}

	public override void OnBetCreated(TCPokerCreateBetEventArgs _Args)
	{
		base.OnBetCreated(_Args);
		m_LastBet = _Args;

		UpdateInfo(_Args.Player);
		Money = m_LastBet.Player.DAmount;

		if(m_LastBet.Player.Confirmed)
		{
			InvokeLastBet();
		}
	}

	public override void OnBetsConfirmed(TCPokerBetsConfirmedEventArgs _Args)
	{
		base.OnBetsConfirmed(_Args);

		// Builds a bet event from the confirmation so InvokeLastBet applies the confirmed bets
		// before the round's bets end.
		m_LastBet = new TCPokerCreateBetEventArgs(_Args.TableID, _Args.DealID, _Args.Player, _Args.Id);
		UpdateInfo(_Args.Player);

		Money = _Args.Player.DAmount;

		InvokeLastBet();

		EndRoundBetsImpl();

		PlayerAvatar.WaitForActionsEnds(
			() =>
			{
				// The confirmed-bet balloons wait for the avatar's actions, so they appear after
				// the bet update.
				Table.ShowConfitmedBetBaloons(this, TCPokerPlayerInfo.BetSet);
			});
	}

	public override void OnPlayerDecision(TCPokerPlayerDecisionEventArgs _Args)
	{
		PlayerDecision(_Args.Play);
	}
}
