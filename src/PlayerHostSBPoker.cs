/*
 * Handles a seat whose bets come from server events rather than local input. Each created or
 * confirmed bet is stored in m_LastBet, and the player info and Money are refreshed from it. The
 * stored bet is applied to the avatar either at once or by a timer that repeats every two seconds.
 * That timer starts in Initialize and stops in StopListening.
 */
using ChipsSystem;
using Network.Packets;
using System;

public class PlayerHostSBPoker : PlayerSBPoker {

	#region Consts
	private const float UPDATE_BETS_TIMEOUT = 2.0f;
	#endregion


	#region Variables
	private SBPokerCreateBetEventArgs m_LastBet;
	#endregion


	#region PlayerSBPoker
	public override PlayerType Type { get { return PlayerType.Host; } }
	#endregion


	#region PlayerBase
	public override void Initialize(Table _Table, PlayerInfo _Info, PlayerAvatar _PlayerAvatar, PlayerCardHand _PlayerCardHand, bool _Created) {
		base.Initialize(_Table, _Info, _PlayerAvatar, _PlayerCardHand, _Created);

		InvokeRepeating("InvokeLastBet", 0, UPDATE_BETS_TIMEOUT);
	}
	public override void StopListening() {
		CancelInvoke("InvokeLastBet");
		base.StopListening();
	}
	#endregion


	#region Game events
	public override void OnBetCreated(SBPokerCreateBetEventArgs _Args) {
		base.OnBetCreated(_Args);

		m_LastBet = _Args;

		UpdateInfo(m_LastBet.Player);

		Money = m_LastBet.Player.DAmount;

		if (m_LastBet.Player.Confirmed)
			InvokeLastBet();
	}
	public override void OnBetsConfirmed(SBPokerBetsConfirmedEventArgs _Args) {
		base.OnBetsConfirmed(_Args);

		m_LastBet = new SBPokerCreateBetEventArgs(_Args.TableID, _Args.DealID, _Args.Player, _Args.Id);

		UpdateInfo(_Args.Player);

		Money = _Args.Player.DAmount;

		// InvokeLastBet runs here and again inside EndRoundBetsImpl. The second call returns early
		// because the first one cleared m_LastBet.
		InvokeLastBet();

		EndRoundBetsImpl();
		
		PlayerAvatar.WaitForActionsEnds(() => {
			Table.ShowConfitmedBetBaloons(this, PlayerInfo.BetSet);
		});
	}

	public override void PlayerDecision(SBPokerPlayerInfo.DecisionType _Decision) {
		base.PlayerDecision(_Decision);
		OnPlayerDecision(_Decision);
	}
	#endregion


	#region PlayerSBPoker
	protected override void EndRoundBetsImpl() {
		InvokeLastBet();

		base.EndRoundBetsImpl();
	}
	#endregion

	private void InvokeLastBet() {
		if (m_LastBet == null)
			return;

		// A stored bet whose table or player id no longer matches this seat is dropped without
		// updating anything.
		if (m_LastBet.TableID != Table.Session.Table.ID || m_LastBet.Player.ID != Info.ID) {
			m_LastBet = null;
			return;
		}

		PlayerAvatar.WaitForActionsEnds(() => {
			UpdateBets(false);
		});
		// Clearing the field makes each stored bet apply only once, so later timer ticks return
		// early.
		m_LastBet = null;
	}
}
