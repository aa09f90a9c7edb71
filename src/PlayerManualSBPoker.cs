/*
 * Drives the locally controlled seat. Clicks on betting cells reach the BetsManager callbacks,
 * which apply them to PlayerInfo.BetSet and the money counters through CreateBets or CancelBets
 * and report them with SBP_BETS. The round start, update and end overrides switch buttons, camera
 * place, highlights and MakingDecision, and raise the matching events. Update polls table time to
 * auto-confirm near the end of the countdown and to fire the delayed follow-up bets, the decision
 * tip and the turn alert. Each of these is armed by a timestamp field and disarmed by setting it
 * to -1.
 */
using Network.Packets;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;
using System;

public class PlayerManualSBPoker : PlayerSBPoker {

	#region Constants
	/// <summary>
	/// Delay before the follow-up update for the FIRST and SECOND bets added with an ante; it is
	/// also passed to SetHighlightType for the decision cells.
	/// </summary>
	private const float UPDATE_BETS_TIMEOUT = 0.3f;
	/// <summary>
	/// Unconfirmed positive bets are confirmed automatically once the round countdown drops below
	/// this many seconds.
	/// </summary>
	private const float AUTO_CONFIRM_BETS_SECONDS = 0.5f;
	/// <summary>
	/// Fraction of the timeout used to schedule the turn alert in OnStartTimeout.
	/// </summary>
	private const float ALERT_PERCENT_TIMEOUT = 0.5f;
	/// <summary>
	/// Seconds after a decision round starts or updates before the tip balloon appears.
	/// </summary>
	private const float DECISION_TIP_TIME_SINCE_START = 2.0f;
	#endregion


	#region Variables
	/// <summary>
	/// The last confirmed bet set with a positive total, used as the source for repeat and double.
	/// </summary>
	private SBPokerBetSet m_LastBets;
	/// <summary>
	/// Table-time moments for delayed actions that Update checks; any value of zero or less means
	/// the action is not armed.
	/// </summary>
	private float m_TimeToMakeAutoBets = -1;
	private float m_TimeToShowDecisionTip = -1;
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
	/// Событие, которое сработает, когда ставки локального игрока были изменены
	/// </summary>
	public event Action OnPlayerBetsChanged;
	#endregion


	#region PlayerSBPoker
	public override PlayerType Type { get { return PlayerType.Manual; } }
	/// <summary>
	/// Локальный игрок делает выбор? Например ставки или выбор действия.
	/// </summary>
	public bool MakingDecision { get; private set; }
	#endregion


	#region Game properties
	public bool CanCleanBets {
		get { return PlayerInfo.BetSet.HasPositiveBets() && !PlayerInfo.Confirmed; }
	}
	/// <summary>
	/// A zero total may be confirmed only while the round has a positive timeout.
	/// </summary>
	public bool CanConfirmBets {
		get { return (!PlayerInfo.Confirmed && (PlayerInfo.BetSet.GetTotalBetAmount() > 0 || Table.Round.Timeout > 0)); }
	}
	/// <summary>
	/// Double and repeat never add to existing bets: they need an empty current set and a derived
	/// set that the table accepts.
	/// </summary>
	public bool CanDoubleBets {
		get { return (!PlayerInfo.Confirmed && !PlayerInfo.BetSet.HasPositiveBets() && Table.BetSetAvailable(this, GetDoubleBets())); }
	}
	public bool CanRepeatBets {
		get { return (!PlayerInfo.Confirmed && !PlayerInfo.BetSet.HasPositiveBets() && Table.BetSetAvailable(this, GetLastBets())); }
	}
	#endregion


	#region PlayerBase
	public override void Initialize(Table _Table, PlayerInfo _Info, PlayerAvatar _PlayerAvatar, PlayerCardHand _PlayerCardHand, bool _Created) {
		base.Initialize(_Table, _Info, _PlayerAvatar, _PlayerCardHand, _Created);

		// These subscriptions are removed in StopListening. The place is shown only if a betting
		// round is already running, and only this seat's cells are activated.
		Table.BetsManager.OnBetCreated += BetsManager_OnBetCreated;
		Table.BetsManager.OnBetCanceled += BetsManager_OnBetCanceled;

		bool ShowPlace = (Table.Round != null && Table.Round.Type == SBPokerRoundEventArgs.RoundType.Bets);
		Table.GUICamera.ShowPlace(PlaceIndex, ShowPlace);

		Table.ControlBar.ShowButtons(this);

		Table.CellsManager.ActvateCellsOnPlaceOnly(PlaceIndex);

		SetPlayerCombination();
	}

	/// <summary>
	/// Returns the view to spectating and clears the combination, buttons, ante highlight and tip
	/// that this seat showed.
	/// </summary>
	public override void Unitialize() {
		base.Unitialize();

		ResetPlayerCombination();

		Table.GUICamera.Spectate();
		Table.ControlBar.HideButtons();
		Table.SetVisibleAnteHighlight(PlaceIndex, false);
		Table.HideDecisionTipBaloon();
	}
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
		// The positive bet types are captured before CancelAllBets reduces them, so the SBP_BETS
		// sent afterwards reports those types with their post-cancel entries.
		BetInfoBase<SBPokerBetType>[] _bets = PlayerInfo.BetSet.GetPositiveBets();
		CancelAllBets();

		GameClient.instance.Send(new SBPokerCreateBet(Table.Session.Table.ID, Table.Round.DealID, PlayerInfo.BetSet.GetBets(_bets.Select(_Bet => _Bet.Type).ToArray())));

		UpdateAnteHighlight();
	}
	public void ConfirmBets() {
		if (Table.Round.Type != SBPokerRoundEventArgs.RoundType.Bets)
			return; //already confirmed or changed to another state

		// confiming
		PlayerInfo.Confirmed = true;
		
		// This runs the bets-round end steps before the confirmation is sent: buttons go idle and
		// MakingDecision is cleared.
		EndRoundBetsImpl();

		SBPokerBetSet _Bets = PlayerInfo.BetSet;
		// Only a set with a positive total becomes the repeat source, so confirming an empty set
		// keeps the earlier bets available for repeat and double.
		if (_Bets.GetTotalBetAmount() > 0)
			m_LastBets = _Bets;

		// Only positive bets go into the confirmation command.
		GameClient.instance.Send(new SBPokerConfirmBets(Table.Session.Table.ID, Table.Round.DealID, _Bets.GetPositiveBets()));

		PlayerAvatar.WaitForActionsEnds(() => {
			Table.ShowConfitmedBetBaloons(this, PlayerInfo.BetSet);
		});
	}
	/// <summary>
	/// Places twice the last confirmed amounts, syncs through UpdateBets(false) and confirms at
	/// once; last ANT 10, FIRST 10 and SECOND 10 become 20 each.
	/// </summary>
	public void DoubleBets() {
		if (!CanDoubleBets)
			return;
		CancelAllBets();
		CreateBets(GetDoubleBets().GetPositiveBets().ToList());
		UpdateBets(false);
		ConfirmBets();
	}
	/// <summary>
	/// Same flow as DoubleBets, but it places the last confirmed amounts unchanged.
	/// </summary>
	public void RepeatBets() {
		if (!CanRepeatBets)
			return;
		CancelAllBets();
		CreateBets(GetLastBets().GetPositiveBets().ToList());
		UpdateBets(false);
		ConfirmBets();
	}

	public long GetDoubleBetAmount() {
		return GetDoubleBets().GetTotalBetAmount();
	}
	public long GetRepeatBetAmount() {
		return GetLastBets().GetTotalBetAmount();
	}

	/// <summary>
	/// Ignored outside the two decision rounds; otherwise the server is told first and
	/// OnPlayerDecision then runs locally.
	/// </summary>
	public void PlayerDecisionClicked(SBPokerPlayerInfo.DecisionType _Decision) {
		if (Table.Round.Type != SBPokerRoundEventArgs.RoundType.Decision1 && Table.Round.Type != SBPokerRoundEventArgs.RoundType.Decision2)
			return;

		GameClient.instance.Send(new SBPokerDecision(Table.Session.Table.ID, Table.Round.DealID, _Decision));
		OnPlayerDecision(_Decision);
	}
	#endregion


	#region MonoBehaviour
	void Update() {
		// Nothing runs without a table or a current round.
		if (!Table.IsNotNULL() || Table.Round == null)
			return;

		// Example: in a betting round with a timeout, a countdown of 0.4 and placed bets triggers
		// confirmation. ConfirmBets then sets Confirmed, so this fires only once per round.
		if (Table.Round.Type == SBPokerRoundEventArgs.RoundType.Bets &&
			!PlayerInfo.Confirmed &&
			Table.Round.Timeout > 0 &&
			Table.Round.Countdown < AUTO_CONFIRM_BETS_SECONDS &&
			PlayerInfo.BetSet.HasPositiveBets()) {
			ConfirmBets();
		}

		if (m_TimeToMakeAutoBets > 0 && Table.TimeProvider.Time > m_TimeToMakeAutoBets) {
			// Each timer is disarmed before it acts, so it fires once per arming.
			m_TimeToMakeAutoBets = -1;
			PlayerAvatar.WaitForActionsEnds(() => {
				// After the avatar's pending actions end, UpdateBets runs for just the FIRST and
				// SECOND types that accompany an ante.
				UpdateBets(false, SBPokerBetType.FIRST, SBPokerBetType.SECOND);
			});
		}
		if (m_TimeToShowDecisionTip > 0 && Table.TimeProvider.Time > m_TimeToShowDecisionTip) {
			m_TimeToShowDecisionTip = -1;
			Table.ShowDecisionTipBaloon(PlayerInfo.Place);
		}
		if (m_TimeToAlert > 0 && Table.TimeProvider.Time > m_TimeToAlert) {
			m_TimeToAlert = -1;
			Table.SoundStore.PlayerTurnSound();
			// Vibration follows the account setting and happens only on handheld devices.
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

		// An already confirmed seat gets no bet buttons, no buy dialog and no auto-repeat.
		if (!PlayerInfo.Confirmed) {
			Table.ControlBar.UpdateButtons(SBPokerRoundEventArgs.RoundType.Bets);
			Table.GUICamera.ShowPlace(PlaceIndex, true);

			if (!PlayerInfo.BetSet.HasPositiveBets())
                if (!Table.MinBetAvailable(this, SBPokerBetType.ANT)) { //he hasnt any bets...
					_HasMoneyForBet = false;
					Table.ShowDialogChipsBuyInGame(null, null); //...and no money - only buy option available
				}

			// RepeatBets does nothing unless CanRepeatBets holds; when it acts, it also confirms
			// immediately.
			if(Table.ControlBar.AutoRepeatBetsEnabled)
				RepeatBets();
		}

		UpdateAnteHighlight();

		// MakingDecision stays false only for an unconfirmed seat that has no bets and cannot
		// afford the minimum ante.
		MakingDecision = _HasMoneyForBet;

		if (OnRoundBetsStarted != null)
			OnRoundBetsStarted();
	}

	protected override void UpdateRoundBetsImpl(float _Time, float _Timeout) {
		base.UpdateRoundBetsImpl(_Time, _Timeout);
		Table.Settings.TrySetRateMeMaxUserMoney(Info.Amount);
		UpdateAnteHighlight();
	}

	protected override void EndRoundBetsImpl() {
		base.EndRoundBetsImpl();

		Table.ControlBar.UpdateButtons(SBPokerRoundEventArgs.RoundType.Idle);

		Table.GUICamera.ShowPlace(PlaceIndex, false);
		// The ante highlight is hidden only after the avatar's pending actions finish.
		PlayerAvatar.WaitForActionsEnds(() => {
			Table.SetVisibleAnteHighlight(PlaceIndex, false);
		});

		MakingDecision = false;

		if (OnRoundBetsEnded != null)
			OnRoundBetsEnded();
	}

	protected override void StartRoundDecisionImpl(float _Time, float _Timeout) {
		base.StartRoundDecisionImpl(_Time, _Timeout);
		// Arms the tip balloon timer, measured from the current table time.
		RunDecisionTipTimeout(_Time, _Timeout);

		Table.ControlBar.UpdateButtons(Table.Round.Type);
		Table.GUICamera.ShowPlace(PlaceIndex, false);

		SetPlayerCombination();
		Table.ShowPlayerCombination(this, true);

		MakingDecision = true;

		// Decision1 highlights the FIRST cell; any other decision round highlights the SECOND
		// cell.
		SBPokerBetType _BetType = (Table.Round.Type == SBPokerRoundEventArgs.RoundType.Decision1) ? SBPokerBetType.FIRST : SBPokerBetType.SECOND;
		SBPokerCell _Cell = Table.CellsManager.GetCell(PlaceIndex, _BetType);
		_Cell.SetHighlightType(ChipsSystem.Cell.CellHighlightType.WIN_BLUE, UPDATE_BETS_TIMEOUT);

		if (OnRoundDecisionStarted != null)
			OnRoundDecisionStarted();
	}

	protected override void UpdateRoundDecisionImpl(float _Time, float _Timeout) {
		base.UpdateRoundDecisionImpl(_Time, _Timeout);
		// Each update re-arms the tip, so it appears two seconds after the latest start or update.
		RunDecisionTipTimeout(_Time, _Timeout);
	}

	protected override void EndRoundDecisionImpl() {
		base.EndRoundDecisionImpl();

		Table.ControlBar.UpdateButtons(SBPokerRoundEventArgs.RoundType.Idle);
		// Disarms any pending tip so it cannot appear after the round has ended.
		m_TimeToShowDecisionTip = -1;
		Table.HideDecisionTipBaloon();
		Table.HidePlayerCombination(this);

		MakingDecision = false;

		// Clears the highlight on every cell at this place, not just the one highlighted at the
		// start.
		SBPokerCell[] _Cells = Table.CellsManager.GetPlayerCells(PlaceIndex).ToArray();
		foreach (SBPokerCell _Cell in _Cells)
			_Cell.SetHighlightType(ChipsSystem.Cell.CellHighlightType.NONE, UPDATE_BETS_TIMEOUT);

		if (OnRoundDecisionEnded != null)
			OnRoundDecisionEnded();
	}

	protected override void StartRoundResultImpl() {
		base.StartRoundResultImpl();

		SetPlayerCombination();
		// Shows the combination again for the result, with false where the decision round passes
		// true.
		Table.ShowPlayerCombination(this, false);
	}

	protected override void PlayChipsComeSound() {
		Table.SoundStore.ChipsComeSound();
	}

	protected override void OnStartTimeout(float _Time, float _Timeout) {
		AssertHelper.AssertEditor(_Time <= _Timeout, "PlayerManual.StartTimeout time > timeout. Maybe server is not running?");
		// With _Time 20 and _Timeout 30, the alert is set 20 - 15 = 5 seconds ahead; with _Time
		// 10, no alert is set.
		if (_Time > _Timeout * ALERT_PERCENT_TIMEOUT)
			m_TimeToAlert = Table.TimeProvider.Time + (_Time - _Timeout * ALERT_PERCENT_TIMEOUT);
		// Only a timeout with both values positive raises the multiview warning for this table.
		if (_Time > 0 && _Timeout > 0)
			MultiviewManager.Instance.WarningViewSlot(Table);
	}

	protected override void OnStopTimeout() {
		// Cancels only a pending alert; the tip and auto-bet timers keep running.
		m_TimeToAlert = -1; 
	}
	#endregion

	//-----------------------------------------------
	#region Helpers
	private void UpdateAnteHighlight() {
		// The ante prompt shows while the seat is in game, active, unconfirmed and in a betting
		// round with no positive bet; placing any bet hides it.
		bool _Visible = (this.InGame()
			&& !PlayerInfo.BetSet.HasPositiveBets()
			&& Table.Round != null
			&& Table.Round.Type == SBPokerRoundEventArgs.RoundType.Bets
			&& PlayerInfo.Active
			&& !PlayerInfo.Confirmed);
		Table.SetVisibleAnteHighlight(PlaceIndex, _Visible);
	}

	private void RunDecisionTipTimeout(float _Time, float _Timeout) {
		// Always measured from now, so repeated calls push the tip later instead of keeping the
		// first deadline.
		m_TimeToShowDecisionTip = Table.TimeProvider.Time + DECISION_TIP_TIME_SINCE_START;
	}

    private SBPokerBetSet GetLastBets() {
        return (m_LastBets != null) ? m_LastBets : new SBPokerBetSet(); //returns empty set if no lastBets
    }
    /// <summary>
    /// Builds a new set with each last amount doubled, so ANT 5 gives ANT 10 and m_LastBets itself
    /// is not changed.
    /// </summary>
    private SBPokerBetSet GetDoubleBets() {
		SBPokerBetSet _LastBets = GetLastBets();

        SBPokerBetSet _DoubleBets = new SBPokerBetSet();
        foreach (var _Bet in _LastBets.Bets) {
            _DoubleBets.AddBet(new BetInfoBase<SBPokerBetType>(_Bet.Type, 2 * _Bet.Amount));
        }
        return _DoubleBets;
    }

    private void SetPlayerCombination() {
		CardCombination _Combination;
		CardInfo[] _Cards;

		// When the table reports no winner combination for this seat, the displayed combination is
		// left as it was.
		if (Table.TryGetWinnerCombination(this, out _Combination, out _Cards))
			Table.SetPlayerCombination(_Combination, _Cards);
	}

	private void ResetPlayerCombination() {
		Table.SetPlayerCombination(CardCombination.None, new CardInfo[0]);
	}
	#endregion


	//-----------------------------------------------
	#region BetsManager callbacks
	private void BetsManager_OnBetCreated(PlayerAvatar _PlayerAvatar, BetInfo _Bet) {
		// Events from other seats' avatars are ignored.
		if (PlayerAvatar != _PlayerAvatar)
			return;


		List<BetInfoBase<SBPokerBetType>> _Bets = new List<BetInfoBase<SBPokerBetType>>();

		// Only this game's cells other than FIRST and SECOND are handled; those two are added here
		// together with an ante.
		SBPokerCell _Cell = (_Bet.Cell as SBPokerCell);

		//ante betting
        if (_Cell == null || _Cell.Type == SBPokerBetType.FIRST || _Cell.Type == SBPokerBetType.SECOND)
            return;

		BetInfoBase<SBPokerBetType>_CellBet = new BetInfoBase<SBPokerBetType>(_Cell.Type, _Bet.Amount);

        
        _Bets.Add(_CellBet);

        // An ante adds equal FIRST and SECOND bets: ANT 10 gives ANT 10, FIRST 10 and SECOND 10,
        // CreateBets deducts 30, and the follow-up update is armed.
        if (_Cell.Type == SBPokerBetType.ANT)
        {
            _Bets.Add(new BetInfoBase<SBPokerBetType>(SBPokerBetType.FIRST, _Bet.Amount));
            _Bets.Add(new BetInfoBase<SBPokerBetType>(SBPokerBetType.SECOND, _Bet.Amount));
            m_TimeToMakeAutoBets = Table.TimeProvider.Time + UPDATE_BETS_TIMEOUT;
        }

        CreateBets(_Bets);
        // The command carries the bet set's entries for the touched types after CreateBets has
        // applied them.
        GameClient.instance.Send(new SBPokerCreateBet(Table.Session.Table.ID, Table.Round.DealID, PlayerInfo.BetSet.GetBets(_Bets.Select(b => b.Type).ToArray())));

        UpdateAnteHighlight();
	}

	private void BetsManager_OnBetCanceled(PlayerAvatar _PlayerAvatar, BetInfo _Bet) {
		// As in the creation path, only this seat's avatar counts.
		if (PlayerAvatar != _PlayerAvatar)
			return;

		List<BetInfoBase<SBPokerBetType>> _Bets = new List<BetInfoBase<SBPokerBetType>>();

		SBPokerCell _Cell = (_Bet.Cell as SBPokerCell);

		//ante betting
		if (_Cell == null || _Cell.Type == SBPokerBetType.FIRST || _Cell.Type == SBPokerBetType.SECOND)
			return;

		BetInfoBase<SBPokerBetType> _CellBet = new BetInfoBase<SBPokerBetType>(_Cell.Type, _Bet.Amount);


		_Bets.Add(_CellBet);

		// Cancelling an ante withdraws the matching FIRST and SECOND amounts as well, mirroring
		// the creation path.
		if (_Cell.Type == SBPokerBetType.ANT)
		{
			_Bets.Add(new BetInfoBase<SBPokerBetType>(SBPokerBetType.FIRST, _Bet.Amount));
			_Bets.Add(new BetInfoBase<SBPokerBetType>(SBPokerBetType.SECOND, _Bet.Amount));
			m_TimeToMakeAutoBets = Table.TimeProvider.Time + UPDATE_BETS_TIMEOUT;
		}

		CancelBets(_Bets);
		// Cancellation is reported with the same SBP_BETS command, carrying the reduced entries.
		GameClient.instance.Send(new SBPokerCreateBet(Table.Session.Table.ID, Table.Round.DealID, PlayerInfo.BetSet.GetBets(_Bets.Select(b => b.Type).ToArray())));

		UpdateAnteHighlight();
	}
	#endregion


	#region Bets helpers
	/// <summary>
	/// Each bet is added to the set and deducted from both Info.DAmount and Money, keeping the two
	/// counters in step. Listeners are notified once per call, even for an empty list.
	/// </summary>
	private void CreateBets(List<BetInfoBase<SBPokerBetType>> _Bets) {
		foreach (BetInfoBase<SBPokerBetType> _Bet in _Bets) {

			PlayerInfo.BetSet.AddBet(_Bet);
			Info.DAmount -= _Bet.Amount;
			Money -= _Bet.Amount;
		}
		if (OnPlayerBetsChanged != null)
			OnPlayerBetsChanged();
	}

	/// <summary>
	/// Reverse of CreateBets: amounts are returned to both counters, and listeners are notified
	/// once.
	/// </summary>
	private void CancelBets(List<BetInfoBase<SBPokerBetType>> _Bets) {
		foreach (BetInfoBase<SBPokerBetType> _Bet in _Bets) {

			PlayerInfo.BetSet.RemoveBet(_Bet);
			Info.DAmount += _Bet.Amount;
			Money += _Bet.Amount;
		}
		if (OnPlayerBetsChanged != null)
			OnPlayerBetsChanged();
	}

	/// <summary>
	/// Builds cell-and-amount pairs at this place so the avatar can move the positive bets back to
	/// the tray, then removes them from the data with CancelBets. Nothing is sent to the server
	/// here.
	/// </summary>
	private void CancelAllBets() {
        List<BetInfo> _EntireBets = new List<BetInfo>();
		foreach (BetInfoBase<SBPokerBetType> _Bet in PlayerInfo.BetSet.GetPositiveBets()) {
			_EntireBets.Add(new ChipsSystem.BetInfo(Table.CellsManager.GetCell(PlaceIndex, _Bet.Type), _Bet.Amount));
		}
		PlayerAvatar.CancelBetsToTray(_EntireBets, false);

        CancelBets(PlayerInfo.BetSet.GetPositiveBets().ToList());
	}
	#endregion
}
