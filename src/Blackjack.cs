using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Network;
using Network.Packets;

/// <summary>
/// The blackjack table: the scene's dealer, card and chip animation, the HUD built on it, the
/// three seats, and the round that the server's state events start (idle, bets with the payout of
/// the previous deal, deal, insurance, insurance check, decisions).
/// </summary>
public class Blackjack : SceneTable, IChipInfoData, IBjDj
{
	#region Inspector Variables

	[SerializeField] BlackjackDealerAnimator m_DealerAnimator = null;
	[SerializeField] BlackjackTableSetup m_TableSetup = null;
	[SerializeField] BlackjackDealer m_Dealer = null;
	[SerializeField] BlackjackTableSetupAnimator m_TableAnimator = null;
	[SerializeField] GUICameraBlackjack m_Camera = null;
	[SerializeField] BlackjackSoundStore m_SoundStore = null;

	#endregion

	#region Values

	private const int PLACES_COUNT = 3;

	private Round m_Round;
	private BlackjackStateResultEventArgs m_LastResult;
	private GUIControlBarBlackjack m_ControlBar;

	#endregion

	#region Properties

	public BlackjackDealerAnimator DealerAnimator { get { return m_DealerAnimator; } }
	public BlackjackTableSetup TableSetup { get { return m_TableSetup; } }
	public BlackjackDealer Dealer { get { return m_Dealer; } }
	public BlackjackTableSetupAnimator TableAnimator { get { return m_TableAnimator; } }
	public new GUICameraBlackjack GUICamera { get { return m_Camera; } }
	public new BlackjackSoundStore SoundStore { get { return m_SoundStore; } }

	public GUIScreenBlackjack Screen { get; private set; }
	public GUIPlayersAnimatorBlackjack GUIPlayersAnim { get; private set; }
	public GUIBlackjackMiscellaneous Miscellaneous { get; private set; }
	public GUIControlBarBlackjack ControlBar { get { return m_ControlBar; } }

	public PlayerManualBlackjack ManualPlayer { get { return Players.OfType<PlayerManualBlackjack>().FirstOrDefault(_Player => !_Player.Leave); } }

	/// <summary>
	/// Set while the dealer reveals and pays the previous deal; the seats hold their hands until it
	/// ends.
	/// </summary>
	public bool PayoutInProgrerss { get; set; }

	/// <summary>
	/// The clock the HUD labels fade by.
	/// </summary>
	public float SceneTime { get { return Time.time; } }

	/// <summary>
	/// The account only watches: it has no seat at this table.
	/// </summary>
	public bool Spectate
	{
		get { return Session == null || Session.Spectate || !Players.Any(_Player => _Player.Info.IsAccount && !_Player.Leave); }
	}

	public BlackjackTableInfo BlackjackInfo { get { return Session != null ? Session.Table as BlackjackTableInfo : null; } }

	public override Rect ChatButtonRect { get { return new Rect(); } }

	protected override float FadeTime { get { return 0.5f; } }

	#endregion

	#region Operations

	public override IEnumerator Init(GameID _GameID, Session _Info)
	{
		yield return StartCoroutine(base.Init(_GameID, _Info));

		base.GUICamera = m_Camera;
		base.SoundStore = m_SoundStore;
		m_SoundStore.Initialize(this, Slot);

		Screen = GUIScreenBlackjack.Instantiate(this);
		GUIPlayersAnim = GUIPlayersAnimatorBlackjack.Instantiate(this);
		Miscellaneous = GUIBlackjackMiscellaneous.Instantiate(this);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);

		m_TableSetup.Init(this);
		m_TableAnimator.Init(this);
		m_DealerAnimator.Init(this);
		m_ControlBar = GUIControlBarBlackjack.Instantiate(this);
		if (!AppConfig.IS_HD)
			CreateChat(RectInLCS, false);

		GUIDeskInfoBlackjack deskInfo = GetComponentInChildren<GUIDeskInfoBlackjack>();
		if (deskInfo.IsNotNULL())
			deskInfo.Init(this);

		foreach (PlayerInfo player in Session.Table.Players)
			SeatPlayer(player as BlackjackPlayerInfo, false);

		Subscribe();
		ShowPlace(false);
		IsInited = true;
	}

	/// <summary>
	/// The camera looks at the account's seat (its hands when _ShowHand), or over the table when the
	/// account only watches.
	/// </summary>
	public void ShowPlace(bool _ShowHand)
	{
		PlayerBase account = Players.FirstOrDefault(_Player => _Player.Info.IsAccount && !_Player.Leave);
		if (account != null)
			m_Camera.ShowPlace(account.PlaceIndex, _ShowHand);
		else
			m_Camera.Spectate();
	}

	public void ResetActionsForAllPlayers()
	{
		foreach (PlayerBlackjack player in Players.OfType<PlayerBlackjack>())
			player.SetActions(0, player.HandId, BlackjackPlayerAction.None);
	}

	/// <summary>
	/// The dealer collects the cards and the labels of the deal go; _OnFinish runs when the table is
	/// clear.
	/// </summary>
	public void ClearTable(Action _OnFinish)
	{
		Miscellaneous.RemoveNextRoundLabel();
		m_DealerAnimator.Reset(_OnFinish);
	}

	/// <summary>
	/// Drops every card, chip and running animation at once, e.g. when a round is cut short.
	/// </summary>
	public void HardReset()
	{
		foreach (PlayerBlackjack player in Players.OfType<PlayerBlackjack>())
			player.HardReset();

		m_DealerAnimator.HardReset();
		PayoutInProgrerss = false;
	}

	public void StandupFromTable()
	{
		if (Spectate)
			return;

		GameClient.instance.Send(new StandupBlackjack(Session.Table.ID, null, _Error => LogError(_Error), null));
	}

	/// <summary>
	/// Each seat shows its turn's progress or not, as the account's actions now stand.
	/// </summary>
	public void UpdateProgressAvailabilities()
	{
		foreach (PlayerBlackjack player in Players.OfType<PlayerBlackjack>())
			player.CheckProgressAvailability();
	}

	/// <summary>
	/// True when the account has no seat or nothing to do now.
	/// </summary>
	public bool PlayerManualHasNotActions()
	{
		PlayerManualBlackjack player = ManualPlayer;
		return player == null || player.PlayerHasNotActions;
	}

	#region IBjDj

	public void BetSound(GameObject _Go, int _Count)
	{
		m_SoundStore.PutChipsInTraySound(_Count, _Go);
	}

	public void StackSound(int _ChipNum)
	{
		m_SoundStore.PlaySfx2D("Stack" + _ChipNum);
	}

	public void PutOneChipInTray(GameObject _Go)
	{
		m_SoundStore.PutChipsInTraySound(1, _Go);
	}

	public void ChipsInHandSound(GameObject _Go)
	{
		m_SoundStore.PickupChipsSound(_Go);
	}

	public void ChipsRestakeSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "ChipsRestake");
	}

	public void MoveChipsToDealerSound(GameObject _Go, bool _Insurance)
	{
		m_SoundStore.PlaySfx3D(_Go, _Insurance ? "InsuranceToDealer" : "ChipsToDealer");
	}

	public void MoveChipsToPlayerSound(GameObject _Go, bool _Insurance)
	{
		m_SoundStore.PlaySfx3D(_Go, _Insurance ? "InsuranceToPlayer" : "ChipsToPlayer");
	}

	public void MoveChipsSplitSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "ChipsSplit");
	}

	public void GetCardSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "GetCard");
	}

	public void PutCardSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "PutCard");
	}

	public void GetClosedCardSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "GetClosedCard");
	}

	public void OpenDealerCardSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "OpenDealerCard");
	}

	public void SplitSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "Split");
	}

	public void DealersAceSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "DealersAce");
	}

	public void DealerInsureSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "DealerInsure");
	}

	public void CollectCardsSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "CollectCards");
	}

	public void DeckCardSound(GameObject _Go)
	{
		m_SoundStore.PlaySfx3D(_Go, "DeckCard");
	}

	public void SimpleWinSound()
	{
		m_SoundStore.PlaySfx2D("SimpleWin");
	}

	public void ChipsComeSound()
	{
		m_SoundStore.PlaySfx2D("ChipsCome");
	}

	#endregion

	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return GUIPlayersAnim.IsNotNULL() && GUIPlayersAnim.GetRectForPlayer(_Player, ref _Rect);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		return GUIPlayersAnim.IsNotNULL() ? GUIPlayersAnim.GetGiftView(_PlayerID) : null;
	}

	/// <summary>
	/// The left seat's balloon opens to the right, the right seat's to the left.
	/// </summary>
	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		GUIPlayerChatView.BaloonAlign align = _Player.PlaceIndex == 0 ? GUIPlayerChatView.BaloonAlign.RIGHT
			: _Player.PlaceIndex == PLACES_COUNT - 1 ? GUIPlayerChatView.BaloonAlign.LEFT : GUIPlayerChatView.BaloonAlign.CENTER;
		return new GUIPlayerChatView.BaloonStyle(align, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
	}

	public override float TimeToEndOfWarningPhase()
	{
		return -1f;
	}

	protected override void LoadMessage()
	{
	}

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (m_Round != null)
			m_Round.Update();
	}

	protected override void DoDestroy()
	{
		Unsubscribe();
		if (m_Round != null)
			m_Round.Stop();
		m_Round = null;

		foreach (PlayerBase player in Players)
			player.Unitialize();
		RemoveAllPlayers();

		base.DoDestroy();
	}

	#endregion

	#region IChipInfoData

	/// <summary>
	/// The chips of the table's stake category, smallest first; chip type N is the N-th of them.
	/// </summary>
	public long[] ChipCategories()
	{
		return BlackjackInfo != null ? BlackjackInfo.Category.Chips : new long[0];
	}

	public ChipType GetChipTypeByCost(long _Cost)
	{
		return ChipMath.TypeByCost(ChipCategories(), _Cost);
	}

	public long GetChipCostByType(ChipType _Type)
	{
		return ChipMath.CostByType(ChipCategories(), _Type);
	}

	/// <summary>
	/// The height of one chip in a stack.
	/// </summary>
	public float ChipWidth()
	{
		return m_DealerAnimator.ChipWidth();
	}

	public int GetMaxChipNominalTextLength()
	{
		return ChipMath.MaxNominalTextLength(ChipCategories());
	}

	#endregion

	#region Seats

	/// <summary>
	/// The account sits as the manual player, everybody else as a host seat.
	/// </summary>
	private PlayerBlackjack SeatPlayer(BlackjackPlayerInfo _Info, bool _Created)
	{
		if (_Info == null || GetPlayerByPlace<PlayerBlackjack>(_Info.Place) != null)
			return null;

		GameObject seat = new GameObject("Player" + _Info.Place);
		seat.transform.parent = transform;
		PlayerBlackjack player = _Info.IsAccount ? (PlayerBlackjack)seat.AddComponent<PlayerManualBlackjack>() : seat.AddComponent<PlayerHostBlackjack>();
		if (_Info.IsAccount)
			Session.Spectate = false;

		AddPlayer(player);
		player.Initialize(this, _Info, _Created);

		if (_Info.IsAccount)
		{
			OnSpectate(false);
			ShowPlace(false);
		}
		return player;
	}

	private void UnseatPlayer(PlayerBase _Player)
	{
		bool account = _Player.Info.IsAccount;
		_Player.Unitialize();
		RemovePlayer(_Player);
		Destroy(_Player.gameObject);

		if (account)
		{
			Session.Spectate = true;
			OnSpectate(true);
			ShowPlace(false);
		}
	}

	#endregion

	#region Rounds

	/// <summary>
	/// A new state ends the running round before the next one starts.
	/// </summary>
	private void StartRound(Round _Round)
	{
		if (m_Round != null)
			m_Round.Stop();

		m_Round = _Round;
		m_Round.Start();
	}

	private void Subscribe()
	{
		EventSink.BlackjackPlayerJoin += EventSink_PlayerJoin;
		EventSink.BlackjackPlayerLeave += EventSink_PlayerLeave;
		EventSink.BlackjackStateIdle += EventSink_StateIdle;
		EventSink.BlackjackStateBets += EventSink_StateBets;
		EventSink.BlackjackStateDeal += EventSink_StateDeal;
		EventSink.BlackjackStateInsure += EventSink_StateInsure;
		EventSink.BlackjackStateCheck += EventSink_StateCheck;
		EventSink.BlackjackPlayerDecision += EventSink_PlayerDecision;
		EventSink.BlackjackStateResult += EventSink_StateResult;
	}

	private void Unsubscribe()
	{
		EventSink.BlackjackPlayerJoin -= EventSink_PlayerJoin;
		EventSink.BlackjackPlayerLeave -= EventSink_PlayerLeave;
		EventSink.BlackjackStateIdle -= EventSink_StateIdle;
		EventSink.BlackjackStateBets -= EventSink_StateBets;
		EventSink.BlackjackStateDeal -= EventSink_StateDeal;
		EventSink.BlackjackStateInsure -= EventSink_StateInsure;
		EventSink.BlackjackStateCheck -= EventSink_StateCheck;
		EventSink.BlackjackPlayerDecision -= EventSink_PlayerDecision;
		EventSink.BlackjackStateResult -= EventSink_StateResult;
	}

	private void EventSink_PlayerJoin(BlackjackPlayerJoinEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		SeatPlayer(_Args.Player as BlackjackPlayerInfo, true);
	}

	/// <summary>
	/// The account leaving the table closes it; anybody standing up only frees the seat.
	/// </summary>
	private void EventSink_PlayerLeave(BlackjackPlayerLeaveEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		PlayerBase player = GetPlayerByID(_Args.PlayerID);
		if (player == null)
			return;

		bool account = player.Info.IsAccount;
		UnseatPlayer(player);
		if (account && _Args.FromTable)
			QuitToMenu(false, false);
	}

	private void EventSink_StateIdle(BlackjackStateIdleEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			StartRound(new BlackjackRoundIdle(this, _Args));
	}

	/// <summary>
	/// Betting opens after the payout of the deal whose result came last; a result is paid once.
	/// </summary>
	private void EventSink_StateBets(BlackjackStateBetsEventArgs _Args)
	{
		if (!this.CheckEvent(_Args) || m_Round is BlackjackRoundBets)
			return;

		BlackjackStateResultEventArgs result = m_LastResult;
		m_LastResult = null;
		BlackjackInfo.DealID = _Args.DealID;
		BlackjackInfo.Shoe = _Args.Shoe;
		StartRound(new BlackjackRoundBets(_Args, result, this));
	}

	private void EventSink_StateDeal(BlackjackStateDealEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			StartRound(new BlackjackRoundDeal(_Args, this));
	}

	private void EventSink_StateInsure(BlackjackStateInsureEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			StartRound(new BlackjackRoundInsurance(_Args, this));
	}

	private void EventSink_StateCheck(BlackjackStateCheckEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			StartRound(new BlackjackRoundCheckInsurance(_Args, this));
	}

	private void EventSink_PlayerDecision(BlackjackPlayerDecisionEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			StartRound(new BlackjackRoundDecisions(this, _Args));
	}

	/// <summary>
	/// The result is kept for the next betting round, which reveals the dealer's hand and pays it.
	/// </summary>
	private void EventSink_StateResult(BlackjackStateResultEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		m_LastResult = _Args;
		BlackjackInfo.Round = BlackjackTableInfo.RoundType.Result;
	}

	#endregion
}
