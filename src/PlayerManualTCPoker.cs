/*
 * Turns the local player's chip drops and cancels on cells into create and cancel bet packets, and
 * keeps the bet set, Info.DAmount and Money in step with each one. The round hooks of the base
 * class switch the control bar, the place camera, the ante highlight and MakingDecision as the
 * bet, decision and result rounds start and end, and raise the matching events. Confirming sends
 * the positive bets and remembers a set with a nonzero total, so repeat and double can rebuild it
 * in a later deal. Update confirms bets on its own near the end of a timed bet round and fires the
 * delayed decision tip and the turn alert. The bet manager handlers are added in Initialize and
 * removed only in StopListening.
 */
using Network.Packets;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;
using System;

/// <summary>
/// The local player at a three-card poker table: turns chip drops on cells into server bet packets
/// and drives the bet and decision rounds.
/// </summary>
public class PlayerManualTCPoker : PlayerTCPoker {

	#region Constants
	/// <summary>
	/// Fade time for cell highlight changes, used both when the PLAY cell is lit and when the
	/// place's cells are cleared.
	/// </summary>
	private const float UPDATE_BETS_TIMEOUT = 0.3f;
	/// <summary>
	/// Once a timed bet round's countdown falls below this many seconds, Update confirms any placed
	/// bets on its own.
	/// </summary>
	private const float AUTO_CONFIRM_BETS_SECONDS = 0.5f;
	/// <summary>
	/// Share of the timeout used by OnStartTimeout: with _Time 10 and _Timeout 15, the alert is set
	/// for 10 - 7.5 = 2.5 seconds from now; with _Time at or below 7.5, no alert is scheduled.
	/// </summary>
	private const float ALERT_PERCENT_TIMEOUT = 0.5f;
	/// <summary>
	/// Table-time delay before the decision tip appears; each start or update of the decision round
	/// pushes it back again.
	/// </summary>
	private const float DECISION_TIP_TIME_SINCE_START = 2.0f;
	#endregion


	#region Variables
	/// <summary>
	/// The last confirmed set with a positive total, null until one is confirmed; repeat and double
	/// read it through GetLastBets.
	/// </summary>
	private TCPokerBetSet m_LastBets;
	/// <summary>
	/// Table time at which Update shows the decision tip; -1 means nothing is pending.
	/// </summary>
	private float m_TimeToShowDecisionTip = -1;
	/// <summary>
	/// Table time at which Update plays the turn sound and may vibrate; -1 means nothing is
	/// pending.
	/// </summary>
	private float m_TimeToAlert = -1;
	#endregion


	#region Events
	/// <summary>
	/// Событие, которое сработает, когда начнется раунд ставок
	/// </summary>
	public event Action OnRoundBetsStarted;

	/// <summary>
	/// Событие, которое сработает, когда закончится раунд ставок
	/// </summary>
	public event Action OnRoundBetsEnded;

	/// <summary>
	/// Событие, которое сработает, когда начнется раунд решений
	/// </summary>
	public event Action OnRoundDecisionStarted;

	/// <summary>
	/// Событие, которое сработает, когда закончится раунд решений
	/// </summary>
	public event Action OnRoundDecisionEnded;

	/// <summary>
	/// A bet the local player put on a cell.
	/// </summary>
	public event Action<BetInfoBase<TCPokerBetType>> OnPlayerBetCreated;

	/// <summary>
	/// A bet the local player took back from a cell.
	/// </summary>
	public event Action<BetInfoBase<TCPokerBetType>> OnPlayerBetCanceled;
	#endregion


	#region PlayerTCPoker
	public override PlayerType Type { get { return PlayerType.Manual; } }
	/// <summary>
	/// Локальный игрок делает выбор? Например ставки или выбор действия.
	/// </summary>
	public bool MakingDecision { get; private set; }
	#endregion


	#region Game properties
	public bool CanCleanBets {
		get { return TCPokerPlayerInfo.BetSet.HasPositiveBets() && !TCPokerPlayerInfo.Confirmed; }
	}
	/// <summary>
	/// An empty set can be confirmed only when the round has a timeout, so a timed round can be
	/// confirmed without any bet.
	/// </summary>
	public bool CanConfirmBets {
		get { return (!TCPokerPlayerInfo.Confirmed && (TCPokerPlayerInfo.BetSet.GetTotalBetAmount() > 0 || Table.Round.Timeout > 0)); }
	}
	/// <summary>
	/// Double and repeat only start from an unconfirmed set with no positive bets, and the table
	/// must accept the rebuilt set; with nothing remembered, the rebuilt set is empty.
	/// </summary>
	public bool CanDoubleBets {
		get { return (!TCPokerPlayerInfo.Confirmed && !TCPokerPlayerInfo.BetSet.HasPositiveBets() && Table.BetSetAvailable(this, GetDoubleBets())); }
	}
	public bool CanRepeatBets {
		get { return (!TCPokerPlayerInfo.Confirmed && !TCPokerPlayerInfo.BetSet.HasPositiveBets() && Table.BetSetAvailable(this, GetLastBets())); }
	}
	#endregion


	#region PlayerBase
	/// <summary>
	/// Opens the place camera only when the seat joins during a bet round, limits the active cells
	/// to this place, and hooks the bet manager until StopListening.
	/// </summary>
	public override void Initialize(Table _Table, PlayerInfo _Info, PlayerAvatar _PlayerAvatar, PlayerCardHand _PlayerCardHand, bool _Created) {
		base.Initialize(_Table, _Info, _PlayerAvatar, _PlayerCardHand, _Created);

		Table.BetsManager.OnBetCreated += BetsManager_OnBetCreated;
		Table.BetsManager.OnBetCanceled += BetsManager_OnBetCanceled;

		bool ShowPlace = (Table.Round != null && Table.Round.Type == TCPokerRoundEventArgs.RoundType.Bets);
		Table.GUICamera.ShowPlace(PlaceIndex, ShowPlace);

		Table.ControlBar.ShowButtons(this);

		Table.CellsManager.ActvateCellsOnPlaceOnly(PlaceIndex);

		SetPlayerCombination();
	}

	/// <summary>
	/// Returns the camera to spectating and hides the controls, the ante highlight and the decision
	/// tip that the seat may have shown.
	/// </summary>
	public override void Unitialize() {
		base.Unitialize();

		ResetPlayerCombination();

		Table.GUICamera.Spectate();
		Table.ControlBar.HideButtons();
		Table.SetVisibleAnteHighlight(PlaceIndex, false);
		Table.HideDecisionTipBaloon();
	}
	/// <summary>
	/// The handlers added in Initialize are removed here, not in Unitialize.
	/// </summary>
	public override void StopListening() {
		Table.BetsManager.OnBetCreated -= BetsManager_OnBetCreated;
		Table.BetsManager.OnBetCanceled -= BetsManager_OnBetCanceled;

		base.StopListening();
	}
	#endregion


	#region PlayerAvatar
	public override void EnableWinnerEffect() {
		base.EnableWinnerEffect();

		Table.SoundStore.SimpleWinSound();
	}
	public override void Reset() {
		base.Reset();

		MakingDecision = false;
	}
	#endregion


	#region Public: player actions
	public void CleanBets() {
		BetInfoBase<TCPokerBetType>[] _bets = TCPokerPlayerInfo.BetSet.GetPositiveBets();
		// Returns the chips to the tray and gives the amounts back to Money and Info.DAmount.
		CancelAllBets();

		// Each bet taken back is sent with the amount it had; the list is taken before clearing.
		foreach (BetInfoBase<TCPokerBetType> _Bet in _bets)
			GameClient.instance.Send(new TCPokerCancelBet(Table.Session.Table.ID, Table.Round.DealID, _Bet));

		UpdateAnteHighlight();
	}
	public void ConfirmBets() {
		if (Table.Round.Type != TCPokerRoundEventArgs.RoundType.Bets)
			return; //already confirmed or changed to another state

		// confiming
		TCPokerPlayerInfo.Confirmed = true;
		
		// Ending the bet round before the packet is sent switches the controls to idle and clears
		// MakingDecision at once.
		EndRoundBetsImpl();

		TCPokerBetSet _Bets = TCPokerPlayerInfo.BetSet;
		// A confirmation with a zero total keeps the earlier set remembered, so repeat and double
		// can still rebuild it.
		if (_Bets.GetTotalBetAmount() > 0)
			m_LastBets = _Bets;

		// Only bets with a positive amount are sent.
		GameClient.instance.Send(new TCPokerConfirmBets(Table.Session.Table.ID, Table.Round.DealID, _Bets.GetPositiveBets()));

		// The confirmed-bet balloons wait until the avatar's running actions have finished.
		PlayerAvatar.WaitForActionsEnds(() => {
			Table.ShowConfitmedBetBaloons(this, TCPokerPlayerInfo.BetSet);
		});
	}
	public void DoubleBets() {
		if (!CanDoubleBets)
			return;
		// Each remembered bet is booked with its amount doubled, passed to UpdateBets and
		// confirmed in one step; a remembered ANT of 100 becomes 200.
		CancelAllBets();
		CreateBets(GetDoubleBets().GetPositiveBets().ToList());
		UpdateBets(false);
		ConfirmBets();
	}
	public void RepeatBets() {
		if (!CanRepeatBets)
			return;
		// Same flow as DoubleBets, with the remembered amounts unchanged.
		CancelAllBets();
		CreateBets(GetLastBets().GetPositiveBets().ToList());
		UpdateBets(false);
		ConfirmBets();
	}

	/// <summary>
	/// Total of the remembered set with every amount doubled; 0 when nothing is remembered.
	/// </summary>
	public long GetDoubleBetAmount() {
		return GetDoubleBets().GetTotalBetAmount();
	}
	public long GetRepeatBetAmount() {
		return GetLastBets().GetTotalBetAmount();
	}

	/// <summary>
	/// True sends PLAY and false sends FOLD; SendDecision drops the call outside a decision round.
	/// </summary>
	public void DecisionPlay() {
		SendDecision(true);
	}
	public void DecisionFold() {
		SendDecision(false);
	}
	#endregion


	#region MonoBehaviour
	void Update() {
		if (!Table.IsNotNULL() || Table.Round == null)
			return;

		// In a timed bet round, unconfirmed positive bets are confirmed once the countdown drops
		// below AUTO_CONFIRM_BETS_SECONDS; ConfirmBets sets Confirmed, so this fires only once per
		// round.
		if (Table.Round.Type == TCPokerRoundEventArgs.RoundType.Bets &&
			!TCPokerPlayerInfo.Confirmed &&
			Table.Round.Timeout > 0 &&
			Table.Round.Countdown < AUTO_CONFIRM_BETS_SECONDS &&
			TCPokerPlayerInfo.BetSet.HasPositiveBets()) {
			ConfirmBets();
		}

		// Each timer is reset to -1 before it acts, so it fires a single time.
		if (m_TimeToShowDecisionTip > 0 && Table.TimeProvider.Time > m_TimeToShowDecisionTip) {
			m_TimeToShowDecisionTip = -1;
			Table.ShowDecisionTipBaloon(TCPokerPlayerInfo.Place);
		}
		if (m_TimeToAlert > 0 && Table.TimeProvider.Time > m_TimeToAlert) {
			m_TimeToAlert = -1;
			Table.SoundStore.PlayerTurnSound();
			if (Account.instance.EnableVibration)
				Handheld.Vibrate();
		}
	}
	#endregion


	#region Overrides
	protected override void StartRoundBetsImpl(float _Time, float _Timeout) {
		base.StartRoundBetsImpl(_Time, _Timeout);
		Table.Settings.TrySetRateMeMaxUserMoney(Info.Amount);

		ResetPlayerCombination();

		bool _HasMoneyForBet = true; //if player has no money, he cant play and we wont show him any buttons

		// The controls, the camera and auto-repeat are set up only while the set is unconfirmed.
		if (!TCPokerPlayerInfo.Confirmed) {
			Table.ControlBar.UpdateButtons(TCPokerRoundEventArgs.RoundType.Bets);
			Table.GUICamera.ShowPlace(PlaceIndex, true);

			// With no bets placed and not enough money for the minimum ANT, the chip buy dialog
			// opens and MakingDecision stays false.
			if (!TCPokerPlayerInfo.BetSet.HasPositiveBets())
                if (!Table.MinBetAvailable(this, TCPokerBetType.ANT)) { //he hasnt any bets...
					_HasMoneyForBet = false;
					Table.ShowDialogChipsBuyInGame(null, null); //...and no money - only buy option available
				}

			// RepeatBets does nothing when CanRepeatBets fails; otherwise it confirms the rebuilt
			// set at once.
			if(Table.ControlBar.AutoRepeatBetsEnabled)
				RepeatBets();
		}

		UpdateAnteHighlight();

		// This is true for an already confirmed set as well, since _HasMoneyForBet is cleared only
		// in the unconfirmed branch.
		MakingDecision = _HasMoneyForBet;

		if (OnRoundBetsStarted != null)
			OnRoundBetsStarted();
	}

	protected override void UpdateRoundBetsImpl(float _Time, float _Timeout) {
		base.UpdateRoundBetsImpl(_Time, _Timeout);
		Table.Settings.TrySetRateMeMaxUserMoney(Info.Amount);
		UpdateAnteHighlight();
	}

	/// <summary>
	/// ConfirmBets also calls this directly; the ante highlight is hidden only after the avatar's
	/// actions finish.
	/// </summary>
	protected override void EndRoundBetsImpl() {
		base.EndRoundBetsImpl();

		Table.ControlBar.UpdateButtons(TCPokerRoundEventArgs.RoundType.Idle);

		Table.GUICamera.ShowPlace(PlaceIndex, false);
		PlayerAvatar.WaitForActionsEnds(() => {
			Table.SetVisibleAnteHighlight(PlaceIndex, false);
		});

		MakingDecision = false;

		if (OnRoundBetsEnded != null)
			OnRoundBetsEnded();
	}

	protected override void StartRoundDecisionImpl(float _Time, float _Timeout) {
		base.StartRoundDecisionImpl(_Time, _Timeout);
		// The tip timer restarts here and on every round update, so the tip appears
		// DECISION_TIP_TIME_SINCE_START seconds after the latest call.
		RunDecisionTipTimeout(_Time, _Timeout);

		Table.ControlBar.UpdateButtons(Table.Round.Type);
		Table.GUICamera.ShowPlace(PlaceIndex, false);

		SetPlayerCombination();
		Table.ShowPlayerCombination(this, true);

		MakingDecision = true;

		// Highlights the cell a PLAY decision puts its bet on.
		TCPokerCell _Cell = Table.CellsManager.GetCell(PlaceIndex, TCPokerBetType.PLAY);
		// No highlight is set when the place has no PLAY cell.
		if (_Cell != null)
			_Cell.SetHighlightType(ChipsSystem.Cell.CellHighlightType.WIN_BLUE, UPDATE_BETS_TIMEOUT);

		if (OnRoundDecisionStarted != null)
			OnRoundDecisionStarted();
	}

	protected override void UpdateRoundDecisionImpl(float _Time, float _Timeout) {
		base.UpdateRoundDecisionImpl(_Time, _Timeout);
		RunDecisionTipTimeout(_Time, _Timeout);
	}

	protected override void EndRoundDecisionImpl() {
		base.EndRoundDecisionImpl();

		Table.ControlBar.UpdateButtons(TCPokerRoundEventArgs.RoundType.Idle);
		// Cancels any pending tip so it cannot show after the round has ended.
		m_TimeToShowDecisionTip = -1;
		Table.HideDecisionTipBaloon();
		Table.HidePlayerCombination(this);

		MakingDecision = false;

		// Every cell of the place loses its highlight, including the PLAY cell lit when the round
		// started.
		foreach (TCPokerCell _Cell in Table.CellsManager.GetPlayerCells(PlaceIndex))
			_Cell.SetHighlightType(ChipsSystem.Cell.CellHighlightType.NONE, UPDATE_BETS_TIMEOUT);

		if (OnRoundDecisionEnded != null)
			OnRoundDecisionEnded();
	}

	protected override void StartRoundResultImpl() {
		base.StartRoundResultImpl();

		// The combination is shown again for the result, this time with false instead of the
		// decision round's true.
		SetPlayerCombination();
		Table.ShowPlayerCombination(this, false);
	}

	protected override void PlayChipsComeSound() {
		Table.SoundStore.ChipsComeSound();
	}

	protected override void OnStartTimeout(float _Time, float _Timeout) {
		AssertHelper.AssertEditor(_Time <= _Timeout, "PlayerManual.StartTimeout time > timeout. Maybe server is not running?");
		// Example: with _Time 12 and _Timeout 20, the alert is due 12 - 10 = 2 seconds from now.
		if (_Time > _Timeout * ALERT_PERCENT_TIMEOUT)
			m_TimeToAlert = Table.TimeProvider.Time + (_Time - _Timeout * ALERT_PERCENT_TIMEOUT);
		// A timed turn with time left also makes the multiview manager warn about this table's
		// slot.
		if (_Time > 0 && _Timeout > 0)
			MultiviewManager.Instance.WarningViewSlot(Table);
	}

	protected override void OnStopTimeout() {
		// Clearing the alert time keeps the sound and vibration from firing once the turn has
		// stopped.
		m_TimeToAlert = -1; 
	}
	#endregion

	//-----------------------------------------------
	#region Helpers
	private void UpdateAnteHighlight() {
		// The ANT hint shows only for an in-game, active, unconfirmed seat with no positive bets
		// during a bet round; every other case hides it.
		bool _Visible = (this.InGame()
			&& !TCPokerPlayerInfo.BetSet.HasPositiveBets()
			&& Table.Round != null
			&& Table.Round.Type == TCPokerRoundEventArgs.RoundType.Bets
			&& TCPokerPlayerInfo.Active
			&& !TCPokerPlayerInfo.Confirmed);
		Table.SetVisibleAnteHighlight(PlaceIndex, _Visible);
	}

	private void SendDecision(bool _Play) {
		// Ignored outside a decision round, or when a decision other than NONE is already
		// recorded.
		if (Table.Round == null || Table.Round.Type != TCPokerRoundEventArgs.RoundType.Decision || TCPokerPlayerInfo.Decision != ThreeCardPokerPlayerInfo.DecisionType.NONE)
			return;

		GameClient.instance.Send(new TCPokerDecision(Table.Session.Table.ID, Table.Round.DealID, _Play));
		// The packet is sent first, and then PlayerDecision applies the choice locally.
		PlayerDecision(_Play);
	}

	/// <summary>
	/// _Time and _Timeout are not used; the delay counts from the moment of the call.
	/// </summary>
	private void RunDecisionTipTimeout(float _Time, float _Timeout) {
		m_TimeToShowDecisionTip = Table.TimeProvider.Time + DECISION_TIP_TIME_SINCE_START;
	}

    private TCPokerBetSet GetLastBets() {
        return (m_LastBets != null) ? m_LastBets : new TCPokerBetSet(); //returns empty set if no lastBets
    }
    /// <summary>
    /// Every remembered bet with its amount doubled, so an ANT of 100 gives an ANT of 200;
    /// zero-amount bets are copied as well and are filtered later by GetPositiveBets.
    /// </summary>
    private TCPokerBetSet GetDoubleBets() {
		TCPokerBetSet _LastBets = GetLastBets();

        TCPokerBetSet _DoubleBets = new TCPokerBetSet();
        foreach (var _Bet in _LastBets.Bets) {
            _DoubleBets.AddBet(new BetInfoBase<TCPokerBetType>(_Bet.Type, 2 * _Bet.Amount));
        }
        return _DoubleBets;
    }

    private void SetPlayerCombination() {
		CardCombination _Combination;
		CardInfo[] _Cards;

		// The combination is only replaced when the table finds one for this seat; otherwise the
		// shown one stays.
		if (Table.TryGetWinnerCombination(this, out _Combination, out _Cards))
			Table.SetPlayerCombination(_Combination, _Cards);
	}

	private void ResetPlayerCombination() {
		// None with an empty card list clears the shown combination.
		Table.SetPlayerCombination(CardCombination.None, new CardInfo[0]);
	}
	#endregion


	//-----------------------------------------------
	#region BetsManager callbacks
	private void BetsManager_OnBetCreated(PlayerAvatar _PlayerAvatar, BetInfo _Bet) {
		// The bet manager reports the bets of every avatar; only this seat's bets are handled
		// here.
		if (PlayerAvatar != _PlayerAvatar)
			return;

		TCPokerCell _Cell = (_Bet.Cell as TCPokerCell);

		// The PLAY bet is made by the decision, never by dropping chips.
		if (_Cell == null || _Cell.Type == TCPokerBetType.PLAY)
			return;

		// The cell's bet type and the dropped amount form the bet, which is booked locally,
		// lowering Money, before the packet is sent.
		BetInfoBase<TCPokerBetType> _CellBet = new BetInfoBase<TCPokerBetType>(_Cell.Type, _Bet.Amount);
		CreateBets(new List<BetInfoBase<TCPokerBetType>> { _CellBet });
		GameClient.instance.Send(new TCPokerCreateBet(Table.Session.Table.ID, Table.Round.DealID, _CellBet));

		UpdateAnteHighlight();

		if (OnPlayerBetCreated != null)
			OnPlayerBetCreated(_CellBet);
	}

	private void BetsManager_OnBetCanceled(PlayerAvatar _PlayerAvatar, BetInfo _Bet) {
		if (PlayerAvatar != _PlayerAvatar)
			return;

		TCPokerCell _Cell = (_Bet.Cell as TCPokerCell);

		if (_Cell == null || _Cell.Type == TCPokerBetType.PLAY)
			return;

		// Mirrors the create path: the amount goes back to Money and Info.DAmount, and a cancel
		// packet is sent to the server.
		BetInfoBase<TCPokerBetType> _CellBet = new BetInfoBase<TCPokerBetType>(_Cell.Type, _Bet.Amount);
		CancelBets(new List<BetInfoBase<TCPokerBetType>> { _CellBet });
		GameClient.instance.Send(new TCPokerCancelBet(Table.Session.Table.ID, Table.Round.DealID, _CellBet));

		UpdateAnteHighlight();

		if (OnPlayerBetCanceled != null)
			OnPlayerBetCanceled(_CellBet);
	}
	#endregion


	#region Bets helpers
	/// <summary>
	/// Each bet is added to the set, and its amount is taken from both Info.DAmount and Money;
	/// CancelBets reverses exactly these steps.
	/// </summary>
	private void CreateBets(List<BetInfoBase<TCPokerBetType>> _Bets) {
		foreach (BetInfoBase<TCPokerBetType> _Bet in _Bets) {

			TCPokerPlayerInfo.BetSet.AddBet(_Bet);
			Info.DAmount -= _Bet.Amount;
			Money -= _Bet.Amount;
		}
	}

	private void CancelBets(List<BetInfoBase<TCPokerBetType>> _Bets) {
		foreach (BetInfoBase<TCPokerBetType> _Bet in _Bets) {

			TCPokerPlayerInfo.BetSet.RemoveBet(_Bet);
			Info.DAmount += _Bet.Amount;
			Money += _Bet.Amount;
		}
	}

	private void CancelAllBets() {
        // The chips go back to the tray first, as one chip bet per positive bet, placed on this
        // place's cell of the same type; the amounts are refunded afterwards.
        List<BetInfo> _EntireBets = new List<BetInfo>();
		foreach (BetInfoBase<TCPokerBetType> _Bet in TCPokerPlayerInfo.BetSet.GetPositiveBets()) {
			_EntireBets.Add(new ChipsSystem.BetInfo(Table.CellsManager.GetCell(PlaceIndex, _Bet.Type), _Bet.Amount));
		}
		PlayerAvatar.CancelBetsToTray(_EntireBets, false);

        // ToList takes a copy of the positive bets, so CancelBets can remove them from the set
        // while it walks the list.
        CancelBets(TCPokerPlayerInfo.BetSet.GetPositiveBets().ToList());
	}
	#endregion
}
