using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network;
using Network.Packets;

/// <summary>
/// The baccarat table: the scene's dealer, cards, cells and chips, the HUD built on them, the five
/// seats (the account always sits in the middle one) and the round flow the server's events drive:
/// bets, shuffle, deal, the players' card decisions, the result with its payouts, and the road
/// statistics after each deal.
/// </summary>
public class Baccarat : SceneTable, IChipInfoData
{
	public const int ACCOUNT_PLACE_INDEX = GUIPlayersAnimatorBaccarat.PLAYER_ACCOUNT_PLACE;
	private const int PLACES_COUNT = 5;

	#region Inspector Variables

	[SerializeField] BaccaratDealer m_Dealer = null;
	[SerializeField] BaccaratDealerAnimator m_DealerAnimator = null;
	[SerializeField] BaccaratTableSetup m_TableSetup = null;
	[SerializeField] BaccaratTableSetupAnimator m_TableAnimator = null;
	[SerializeField] GUICameraBaccarat m_Camera = null;
	[SerializeField] BaccaratSoundStore m_SoundStore = null;
	[SerializeField] GUIBaccaratTabloControl m_TabloControl = null;
	[SerializeField] GUIBaccaratBetControl m_BetControl = null;
	[SerializeField] GUIBaccaratTutorial m_Tutorial = null;
	[SerializeField] GUIScoresBaccarat m_HandScores = null;
	[SerializeField] int m_LayerButton = 0;
	[SerializeField] int m_LayerCell = 0;

	#endregion

	#region Values

	private GUIControlBarBaccarat m_ControlBar;
	private bool m_TutorialMode;
	private bool m_TutorialDone;

	#endregion

	#region Properties

	public BaccaratDealer Dealer { get { return m_Dealer; } }
	public BaccaratDealerAnimator DealerAnimator { get { return m_DealerAnimator; } }
	public BaccaratTableSetup TableSetup { get { return m_TableSetup; } }
	public BaccaratTableSetupAnimator TableAnimator { get { return m_TableAnimator; } }
	public new GUICameraBaccarat GUICamera { get { return m_Camera; } }
	public new BaccaratSoundStore SoundStore { get { return m_SoundStore; } }
	public GUIBaccaratTabloControl GUITabloControl { get { return m_TabloControl; } }
	public GUIBaccaratBetControl GUIBetControl { get { return m_BetControl; } }
	public GUIBaccaratTutorial GUITutorial { get { return m_Tutorial; } }
	public GUIScoresBaccarat HandScores { get { return m_HandScores; } }
	public ChipStoreBaccarat ChipStore { get { return m_DealerAnimator.ChipStore; } }
	public int LayerButton { get { return m_LayerButton; } }
	public int LayerCell { get { return m_LayerCell; } }

	public GUITouchScreenBaccarat Screen { get; private set; }
	public GUIPlayersAnimatorBaccarat GUIPlayersAnim { get; private set; }
	public GUIBaccaratMiscellaneous Miscellaneous { get; private set; }
	public GUIGameResultBaccarat HandStatus { get; private set; }
	public GUIControlBarBaccarat ControlBar { get { return m_ControlBar; } }

	public BaccaratSettings Settings { get { return BaccaratSettings.Instance; } }

	public PlayerManualBaccarat ManualPlayer { get { return Players.OfType<PlayerManualBaccarat>().FirstOrDefault(_Player => !_Player.Leave); } }

	/// <summary>
	/// The chip the player drags from the chip buttons; none until one is chosen.
	/// </summary>
	public ChipType SelectedChipType { get; set; }

	/// <summary>
	/// The tutorial overlay shows the account where to bet; the chip buttons under it are locked.
	/// </summary>
	public bool TutorialMode { get { return m_TutorialMode; } }

	public bool Spectate
	{
		get { return Session == null || Session.Spectate || ManualPlayer == null; }
	}

	public BaccaratTableInfo BaccaratInfo { get { return Session != null ? Session.Table as BaccaratTableInfo : null; } }

	public BaccaratCategory Category { get { return BaccaratInfo != null ? BaccaratInfo.Category : null; } }

	public List<UIMenu.ButtonConfig> MenuButtonConfigs
	{
		get
		{
			return new List<UIMenu.ButtonConfig>
			{
				new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => QuitToMenu(false, !Spectate)),
				new UIMenu.ButtonConfig("GAME_MENU_STANDUP", StandupFromTable, () => !Spectate),
			};
		}
	}

	public override Rect ChatButtonRect { get { return new Rect(); } }

	protected override float FadeTime { get { return 0.5f; } }

	#endregion

	#region Operations

	public static BaccaratCategory GetCategoryByID(string _CategoryID)
	{
		return DeskCategoriesGroup.Baccarat.GetCategoryByID(_CategoryID) as BaccaratCategory;
	}

	public override IEnumerator Init(GameID _GameID, Session _Info)
	{
		yield return StartCoroutine(base.Init(_GameID, _Info));

		base.GUICamera = m_Camera;
		base.SoundStore = m_SoundStore;
		m_SoundStore.Initialize(this, Slot);

		Screen = GUITouchScreenBaccarat.Instantiate(this);
		GUIPlayersAnim = GUIPlayersAnimatorBaccarat.Instantiate(this);
		Miscellaneous = GUIBaccaratMiscellaneous.Instantiate(this);
		HandStatus = GUIGameResultBaccarat.Instantiate(this, this);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);

		m_TableSetup.Init(this);
		m_TableAnimator.Init(this);
		m_Dealer.Init(this);
		m_DealerAnimator.Init(this);
		m_TabloControl.Init(this);
		m_BetControl.Init(this);
		if (m_Tutorial.IsNotNULL())
			m_Tutorial.Init(this);

		m_ControlBar = GUIControlBarBaccarat.Instantiate(this);
		if (!AppConfig.IS_HD)
			CreateChat(RectInLCS, false);

		GUIDeskInfoBaccarat deskInfo = GetComponentInChildren<GUIDeskInfoBaccarat>();
		if (deskInfo.IsNotNULL())
			deskInfo.Init(this, BaccaratInfo.Stat);

		foreach (PlayerInfo player in Session.Table.Players)
			SeatPlayer(player as BaccaratPlayerInfo, false);

		Subscribe();
		ShowPlace(BaccaratInfo.Round == BaccaratTableInfo.RoundType.Bets);
		IsInited = true;
		RequestStat();
	}

	/// <summary>
	/// The camera looks at the account's seat (its bet cells when _ShowBet), or over the table when
	/// the account only watches.
	/// </summary>
	public void ShowPlace(bool _ShowBet)
	{
		if (Spectate)
			m_Camera.Spectate();
		else
			m_Camera.ShowPlace(_ShowBet);
	}

	public void ShowPlace(PlayerBaccarat _Player, bool _ShowBet)
	{
		if (_Player.IsNotNULL() && _Player.Info.IsAccount)
			m_Camera.ShowPlace(_ShowBet);
	}

	public void StandupFromTable()
	{
		if (Spectate)
			return;

		GameClient.instance.Send(new StandupBaccarat(Session.Table.ID, null, _Error => LogError(_Error), null));
	}

	/// <summary>
	/// The first time betting opens for the account with nothing bet yet, the overlay shows the
	/// cells; once hidden it does not come back at this table.
	/// </summary>
	public void ShowTutorial(PlayerManualBaccarat _Player)
	{
		if (m_TutorialMode || m_TutorialDone || m_Tutorial.IsNULL())
			return;

		if ((_Player.Actions & BaccaratPlayerAction.Bet) == 0 || _Player.GetTotalBets() > 0)
			return;

		m_TutorialMode = true;
		m_Tutorial.ShowTutorial();
	}

	public void HideTutorial()
	{
		if (!m_TutorialMode)
			return;

		m_TutorialMode = false;
		m_TutorialDone = true;
		m_Tutorial.HideTutorial();
	}

	public void ShowBetControl()
	{
		PlayerManualBaccarat player = ManualPlayer;
		if (player != null)
			m_BetControl.Show(player);
	}

	public void HideBetControl()
	{
		m_BetControl.Hide();
	}

	public PlayerChipTray GetPlayerTray(int _PlaceIndex)
	{
		return m_TableSetup.PlayerPlaces[_PlaceIndex].TrayPlace;
	}

	public DealerTray GetDealerTray(int _Index)
	{
		return m_TableSetup.DealerTrays[_Index];
	}

	public int GetDealerTraysCount()
	{
		return m_TableSetup.DealerTrays.Count;
	}

	public BaccaratCell GetCell(BccCellType _CellType, int _PlaceIndex)
	{
		return m_TabloControl.GetCell(_CellType, _PlaceIndex);
	}

	public List<BaccaratCell> GetCells(int _PlaceIndex)
	{
		return m_TabloControl.GetCells(_PlaceIndex);
	}

	public Transform GetBalloonPoint(BccCellType _CellType)
	{
		Transform point;
		return m_TableSetup.BalloonPoints.TryGetValue(_CellType, out point) ? point : null;
	}

	public void HilightCells(List<BccCellType> _CellTypes)
	{
		m_TabloControl.HighlightWinCells(_CellTypes);
	}

	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return GUIPlayersAnim.IsNotNULL() && GUIPlayersAnim.GetRectForPlayer(_Player, ref _Rect);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		return GUIPlayersAnim.IsNotNULL() ? GUIPlayersAnim.GetGiftView(_PlayerID) : null;
	}

	/// <summary>
	/// Seats left of the account open their balloon to the right, the others to the left.
	/// </summary>
	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		GUIPlayerChatView.BaloonAlign align = _Player.PlaceIndex < ACCOUNT_PLACE_INDEX ? GUIPlayerChatView.BaloonAlign.RIGHT
			: _Player.PlaceIndex > ACCOUNT_PLACE_INDEX ? GUIPlayerChatView.BaloonAlign.LEFT : GUIPlayerChatView.BaloonAlign.CENTER;
		return new GUIPlayerChatView.BaloonStyle(align, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
	}

	public override float TimeToEndOfWarningPhase()
	{
		return -1f;
	}

	protected override void LoadMessage()
	{
	}

	protected override void DoDestroy()
	{
		Unsubscribe();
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
		return Category != null && Category.Chips != null ? Category.Chips : new long[0];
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
		return ChipStore.ChipHeight();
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
	private PlayerBaccarat SeatPlayer(BaccaratPlayerInfo _Info, bool _Created)
	{
		if (_Info == null || GetPlayerByPlace<PlayerBaccarat>(_Info.Place) != null)
			return null;

		GameObject seat = new GameObject("Player" + _Info.Place);
		seat.transform.parent = transform;
		PlayerBaccarat player = _Info.IsAccount ? (PlayerBaccarat)seat.AddComponent<PlayerManualBaccarat>() : seat.AddComponent<PlayerHostBaccarat>();
		if (_Info.IsAccount)
			Session.Spectate = false;

		AddPlayer(player);
		player.Initialize(this, _Info, _Created);

		if (_Info.IsAccount)
			OnSpectate(false);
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

	/// <summary>
	/// Seats the server lists and the table lacks, and updates those it has.
	/// </summary>
	private void UpdatePlayers(PlayerInfo[] _Players)
	{
		if (_Players == null)
			return;

		foreach (BaccaratPlayerInfo info in _Players.OfType<BaccaratPlayerInfo>())
		{
			PlayerBaccarat player = GetPlayerByID<PlayerBaccarat>(info.ID);
			if (player == null)
				SeatPlayer(info, true);
			else
				player.BccInfo.CopyFrom(info);
		}
	}

	private void SetActionsForAll(long _DealID, BaccaratPlayerAction _Actions, float _Timeout, float _Countdown)
	{
		foreach (PlayerBaccarat player in Players.OfType<PlayerBaccarat>())
			player.SetActions(_DealID, _Actions, _Timeout, _Countdown);
	}

	#endregion

	#region Round flow

	private void Subscribe()
	{
		EventSink.BaccaratPlayerJoin += EventSink_PlayerJoin;
		EventSink.BaccaratPlayerLeave += EventSink_PlayerLeave;
		EventSink.BaccaratStateBets += EventSink_StateBets;
		EventSink.BaccaratShuffle += EventSink_Shuffle;
		EventSink.BaccaratDeal += EventSink_Deal;
		EventSink.BaccaratDecision += EventSink_Decision;
		EventSink.BaccaratPlayerFlipCard += EventSink_FlipCard;
		EventSink.BaccaratStateResults += EventSink_StateResults;
	}

	private void Unsubscribe()
	{
		EventSink.BaccaratPlayerJoin -= EventSink_PlayerJoin;
		EventSink.BaccaratPlayerLeave -= EventSink_PlayerLeave;
		EventSink.BaccaratStateBets -= EventSink_StateBets;
		EventSink.BaccaratShuffle -= EventSink_Shuffle;
		EventSink.BaccaratDeal -= EventSink_Deal;
		EventSink.BaccaratDecision -= EventSink_Decision;
		EventSink.BaccaratPlayerFlipCard -= EventSink_FlipCard;
		EventSink.BaccaratStateResults -= EventSink_StateResults;
	}

	private void EventSink_PlayerJoin(BaccaratPlayerJoinEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			SeatPlayer(_Args.Player as BaccaratPlayerInfo, true);
	}

	/// <summary>
	/// The account leaving the table closes it; anybody standing up only frees the seat.
	/// </summary>
	private void EventSink_PlayerLeave(BaccaratPlayerLeaveEventArgs _Args)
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

	/// <summary>
	/// Betting opens: the cells and scores of the last deal are cleared and every seat may bet
	/// until the countdown ends.
	/// </summary>
	private void EventSink_StateBets(BaccaratStateBetsEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		BaccaratTableInfo info = BaccaratInfo;
		info.Round = BaccaratTableInfo.RoundType.Bets;
		info.DealID = _Args.DealID;
		info.Timeout = _Args.Timeout;
		if (_Args.Shoe != null)
			info.Shoe = _Args.Shoe;

		m_TabloControl.ResetWinCells();
		HandStatus.ResetState(false);
		m_HandScores.ShowLogo(false);

		foreach (BaccaratPlayerInfo player in (_Args.Players ?? new PlayerInfo[0]).OfType<BaccaratPlayerInfo>())
		{
			PlayerBaccarat seat = GetPlayerByID<PlayerBaccarat>(player.ID);
			if (seat == null)
				SeatPlayer(player, true);
			else
				seat.Reset(player);
		}

		SetActionsForAll(_Args.DealID, BaccaratPlayerAction.Bet, _Args.Timeout, _Args.Countdown);
		ShowPlace(true);
	}

	private void EventSink_Shuffle(BaccaratShuffleEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		BaccaratInfo.Round = BaccaratTableInfo.RoundType.Shuffle;
		BaccaratInfo.Shoe = _Args.Shoe;
		m_DealerAnimator.Shuffle(_Args.Shoe);
	}

	/// <summary>
	/// Betting ends and the dealer deals: the four opening cards, the third cards, and the cut card
	/// when the shoe reaches it within this deal.
	/// </summary>
	private void EventSink_Deal(BaccaratDealEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		BaccaratTableInfo info = BaccaratInfo;
		int yellowCardIndex = GetYellowCardIndex(info.Shoe, _Args.CardPlaces.Length);
		info.Round = BaccaratTableInfo.RoundType.Deal;
		info.DealID = _Args.DealID;
		info.CardPlaces = _Args.CardPlaces;
		if (_Args.Shoe != null)
			info.Shoe = _Args.Shoe;

		SetActionsForAll(_Args.DealID, BaccaratPlayerAction.None, 0f, 0f);
		UpdatePlayers(_Args.Players);
		ShowPlace(false);

		m_DealerAnimator.Deal(_Args.CardPlaces, yellowCardIndex, null, () => ShowScores(_Args.CardPlaces));
	}

	/// <summary>
	/// A player may turn the cards of the deal that lie face down; the dealer waits for the flip.
	/// </summary>
	private void EventSink_Decision(BaccaratDecisionEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		BaccaratTableInfo info = BaccaratInfo;
		info.Round = BaccaratTableInfo.RoundType.Decision;
		info.Timeout = _Args.Timeout;
		UpdatePlayers(_Args.Players);

		PlayerBaccarat decider = GetPlayerByID<PlayerBaccarat>(_Args.PlayerID);
		if (decider != null)
			decider.SetActions(_Args.DealID, BaccaratPlayerAction.Flip, _Args.Timeout, _Args.Countdown);

		m_DealerAnimator.WaitForDecision();
	}

	private void EventSink_FlipCard(BaccaratPlayerFlipCardEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		SetActionsForAll(_Args.DealID, BaccaratPlayerAction.None, 0f, 0f);
	}

	/// <summary>
	/// The winning cells light up, each seat is paid (losing stacks collected first), the dealer
	/// collects the cards, and the roads are fetched again.
	/// </summary>
	private void EventSink_StateResults(BaccaratStateResultsEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		BaccaratTableInfo info = BaccaratInfo;
		info.Round = BaccaratTableInfo.RoundType.Results;
		info.PlayerPair = _Args.PlayerPair;
		info.BankerPair = _Args.BankerPair;
		if (_Args.Shoe != null)
			info.Shoe = _Args.Shoe;

		SetActionsForAll(_Args.DealID, BaccaratPlayerAction.None, 0f, 0f);

		List<BccCellType> winCells = WinCells(_Args.Winner, _Args.BankerPair, _Args.PlayerPair);
		m_DealerAnimator.UpdateHandStatus(_Args.Winner, _Args.BankerPair, _Args.PlayerPair);
		m_TabloControl.HighlightWinCells(winCells);

		foreach (BaccaratPlayerInfo result in (_Args.Players ?? new PlayerInfo[0]).OfType<BaccaratPlayerInfo>())
		{
			PlayerBaccarat player = GetPlayerByID<PlayerBaccarat>(result.ID);
			if (player == null)
				continue;

			BaccaratPlayerInfo paid = result;
			player.Payout(BaccaratBetInfo.Clone(player.BccInfo.Bets), paid.Payouts, false, null, () =>
			{
				if (player.InGame())
				{
					player.BccInfo.CopyFrom(paid);
					player.Money = paid.DAmount;
					player.LastWin = paid.Payouts != null ? paid.Payouts.Sum(_Payout => _Payout.Amount) : 0;
				}
			});
		}

		m_DealerAnimator.CollectCards(null, () => m_TabloControl.ResetWinCells());
		RequestStat();
	}

	/// <summary>
	/// The cells a result wins: the winning side (or the tie) and each pair that came.
	/// </summary>
	public static List<BccCellType> WinCells(BccCellType _Winner, bool _BankerPair, bool _PlayerPair)
	{
		var cells = new List<BccCellType>();
		if (_Winner != BccCellType.UNKNOWN)
			cells.Add(_Winner);
		if (_PlayerPair)
			cells.Add(BccCellType.PLAYERPAIR);
		if (_BankerPair)
			cells.Add(BccCellType.BANKPAIR);
		return cells;
	}

	/// <summary>
	/// The index, among the cards of the deal, at which the cut card comes out of the shoe: the
	/// shoe reaches it after Cards - Threshold cards. -1 when it does not come in this deal.
	/// </summary>
	public static int GetYellowCardIndex(ShoeInfo _Shoe, int _DealCardsCount)
	{
		if (_Shoe == null)
			return -1;

		int index = _Shoe.ThresholdInverse;
		return index >= 0 && index < _DealCardsCount ? index : -1;
	}

	/// <summary>
	/// Each side shows the running total of its last card.
	/// </summary>
	private void ShowScores(BaccaratCardPlaceInfo[] _CardPlaces)
	{
		BaccaratCardPlaceInfo player = _CardPlaces.Where(_Card => _Card.PlaceType == BaccaratCardPlaceInfo.CardOwner.PLAYER).OrderBy(_Card => _Card.Place).LastOrDefault();
		BaccaratCardPlaceInfo banker = _CardPlaces.Where(_Card => _Card.PlaceType == BaccaratCardPlaceInfo.CardOwner.BANK).OrderBy(_Card => _Card.Place).LastOrDefault();
		if (player != null)
		{
			BaccaratInfo.PlayerValue = player.Score;
			m_HandScores.SetHandScore(player.Score, true);
		}
		if (banker != null)
		{
			BaccaratInfo.BankerValue = banker.Score;
			m_HandScores.SetHandScore(banker.Score, false);
		}
		m_HandScores.ShowScores(false);
	}

	/// <summary>
	/// Asks for the table's roads; the reply updates the table's statistics and every view of
	/// them.
	/// </summary>
	private void RequestStat()
	{
		ulong tableID = Session.Table.ID;
		GameClient.instance.Send(new BaccaratStat(tableID, _Stat =>
		{
			if (this.IsNULL() || Session == null || Session.Table.ID != tableID)
				return;

			BaccaratInfo.Stat = _Stat;
			EventSink.InvokeBaccaratStatUpdated(new BaccaratStatUpdatedEventArgs(tableID, _Stat));
		}, _Error => LogWarning(_Error)));
	}

	#endregion
}
