using Network;
using RouletteAction;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The roulette table: the wheel, ball and betting cloth of the loaded scene, the seats, and the
/// rounds that the server's spin events start (bets, spin, result, payout, then bets again).
/// </summary>
public class Roulette : SceneTable, IChipInfoData
{
	#region Types

	/// <summary>
	/// Why a bet cannot be placed; GUITutorial shows a hint for each.
	/// </summary>
	public enum BetErrorCode
	{
		NONE,
		UNKNOWN_CHIP,
		MIN_CELL_LIMIT,
		MAX_CELL_LIMIT,
		TABLE_BET_LIMIT,
		PLAYER_MONEY_LIMIT,
		PLAYER_TOURNAMENT_MONEY_LIMIT,
		ANONCE_LIMIT,
	}

	/// <summary>
	/// Chip colours of the seats, in seat order.
	/// </summary>
	public enum BetChipColor
	{
		RED,
		GREEN,
		BLUE,
		ORANGE,
		VIOLET,
	}

	/// <summary>
	/// Server events that arrive while the wheel spins and wait for the next betting round.
	/// </summary>
	public enum DefferedEventType
	{
		BET,
		PLAYER_LEAVE,
	}

	/// <summary>
	/// The cloth objects of one wheel type: the betting cells, the voice (announce) bets and the
	/// tap highlights of both, each holding one child per cell named after it.
	/// </summary>
	[Serializable]
	public class WheelConfig
	{
		public RouletteType Type;
		public GameObject Cells;
		public GameObject Voice;
		public GameObject TapViewCells;
		public GameObject TapViewVoice;
	}

	[Serializable]
	public class BallModel
	{
		public BallType Type;
		public GameObject Model;
	}

	#endregion

	#region Inspector Variables

	[SerializeField] GUICameraRoulette m_Camera = null;
	[SerializeField] RouletteSoundStore m_SoundStore = null;
	[SerializeField] RouletteTableAnimator m_TableAnimator = null;
	[SerializeField] TableAnimationManager m_TableAnimation = null;
	[SerializeField] TableConfig m_TableConfig = null;
	[SerializeField] Ball m_Ball = null;
	[SerializeField] Wheel m_Wheel = null;
	[SerializeField] Weight m_Weight = null;
	[SerializeField] ChipStoreRoulette m_ChipStore = null;
	[SerializeField] ChipAnimator m_ChipAnimator = null;
	[SerializeField] Tablo m_Tablo = null;
	[SerializeField] TabloNum m_TabloNum = null;
	[SerializeField] TabloVoice m_TabloVoice = null;
	[SerializeField] GUIHistory m_History = null;
	[SerializeField] GUIChipButton[] m_ChipButtons = null;
	[SerializeField] WheelConfig[] m_WheelConfigs = null;
	[SerializeField] BallModel[] m_BallModels = null;
	[SerializeField] Transform[] m_AnonceTracks = null;
	[SerializeField] int m_LayerCell = 0;
	[SerializeField] int m_LayerButton = 0;
	[SerializeField] int m_LayerAnonce = 0;
	[SerializeField] int m_LayerTablePlane = 0;
	[SerializeField] bool m_SupportEnlargeTable = true;

	/// <summary>
	/// One material shared by the scoreboard panels, so their colours change together.
	/// </summary>
	public Material m_SharedTabloMaterial = null;

	#endregion

	#region Variables

	private readonly Dictionary<ulong, Cell> m_Cells = new Dictionary<ulong, Cell>();
	private readonly List<Cell> m_CellObjectsList = new List<Cell>();
	private readonly Dictionary<CellType, Transform> m_AnonceTrackList = new Dictionary<CellType, Transform>();
	private readonly Dictionary<string, TrackListStore> m_TrackStores = new Dictionary<string, TrackListStore>();
	private readonly Dictionary<DefferedEventType, List<Action>> m_DefferedEvents = new Dictionary<DefferedEventType, List<Action>>();
	private readonly List<PlayerRoulette> m_Players = new List<PlayerRoulette>();
	private readonly Timer m_Timer = new Timer();
	private GUIDealer m_Dealer;
	private GUIRouletteGameMenuSD m_Menu;
	private Round m_Round;
	private PlayerSitngoPosition[] m_SitngoPositions;

	#endregion

	#region Properties

	public new GUICameraRoulette GUICamera { get { return m_Camera; } }
	public new RouletteSoundStore SoundStore { get { return m_SoundStore; } }
	public RouletteTableAnimator TableAnimator { get { return m_TableAnimator; } }
	public TableAnimationManager TableAnimation { get { return m_TableAnimation; } }
	public TableConfig TableConfig { get { return m_TableConfig; } }
	public Ball Ball { get { return m_Ball; } }
	public Wheel Wheel { get { return m_Wheel; } }
	public Weight Weight { get { return m_Weight; } }
	public ChipStoreRoulette ChipStore { get { return m_ChipStore; } }
	public ChipAnimator ChipAnimator { get { return m_ChipAnimator; } }
	public Tablo Tablo { get { return m_Tablo; } }
	public TabloNum TabloNum { get { return m_TabloNum; } }
	public TabloVoice TabloVoice { get { return m_TabloVoice; } }
	public GUIHistory History { get { return m_History; } }
	public GUIChipButton[] GUIChipButtons { get { return m_ChipButtons; } }
	public int LayerCell { get { return m_LayerCell; } }
	public int LayerButton { get { return m_LayerButton; } }
	public int LayerAnonce { get { return m_LayerAnonce; } }
	public int LayerTablePlane { get { return m_LayerTablePlane; } }
	public bool SupportEnlargeTable { get { return m_SupportEnlargeTable && m_TableAnimation != null; } }

	public GUIPlayersAnimatorRoulette GUIPlayersAnim { get; private set; }
	public GUIControlBar GUIControlBar { get; private set; }
	public GUIInfoBar GUIInfoBar { get; private set; }
	public GUIResult GUIResult { get; private set; }
	public GUITutorial GUITutorial { get; private set; }
	public UINode UIRootForMenu { get; private set; }
	public UINode UIRootForDraggedChip { get; private set; }
	public VisiblePlace VisibleChipStackPlace { get; private set; }

	/// <summary>
	/// The seats, the account's included; Table.Players holds the same players as PlayerBase.
	/// </summary>
	public new List<PlayerRoulette> Players { get { return m_Players; } }

	public PlayerManual ManualPlayer { get { return m_Players.OfType<PlayerManual>().FirstOrDefault(_Player => !_Player.Leave); } }

	/// <summary>
	/// The cells by the bit mask of the numbers they cover.
	/// </summary>
	public Dictionary<ulong, Cell> Cells { get { return m_Cells; } }
	public List<Cell> CellObjectsList { get { return m_CellObjectsList; } }

	/// <summary>
	/// Where the weight marker stops on the voice track for each winning number.
	/// </summary>
	public Dictionary<CellType, Transform> AnonceTrackList { get { return m_AnonceTrackList; } }

	public RouletteTableInfo RouletteInfo { get { return Session != null ? Session.Table as RouletteTableInfo : null; } }
	public RouletteCategory Category { get { return RouletteInfo != null ? RouletteInfo.Category : null; } }
	public RouletteType TableType { get { return RouletteInfo != null ? RouletteInfo.Type : RouletteType.European; } }

	public Round CurrRound { get { return m_Round; } }
	public IControl CurrControlRound { get { return m_Round as IControl; } }
	public bool IsIdleRound { get { return m_Round == null || m_Round is RouletteRoundIdle; } }

	public Timer Timer { get { return m_Timer; } }
	public ulong SpinID { get; private set; }
	public bool FirstSpin { get; private set; }
	public bool GameOver { get; private set; }

	public CellType Result { get; private set; }
	public int ZoneIndex { get; private set; }
	public float ZoneAngle { get { return 360f / Wheel.GetCells(TableType).Length; } }

	public TrackListStore.TrackDesc CurrentTrackDesc { get; private set; }
	public BallType TrackBallType { get; private set; }
	public bool TrackReverse { get; private set; }

	public TableAnimationManager.TableAnimationState CurrAnimation { get; set; }
	public bool ScaleCells { get; set; }
	public bool HelpIsOpened { get; set; }

	/// <summary>
	/// On while the tutorial runs: the tutorial sets it from its start to its end.
	/// </summary>
	public bool TutorialMode
	{
		get
		{
			if (m_TutorialMode)
				return true;
			if (GUITutorial.IsNULL() || Session == null || !Session.IsSingle)
				return false;
			GUITutorial.TutorialAction action = GUITutorial.CurrentAction;
			return action >= GUITutorial.TutorialAction.TUTORIAL_ENTRY && action <= GUITutorial.TutorialAction.SPIN;
		}
		set { m_TutorialMode = value; }
	}

	private bool m_TutorialMode;

	public override Rect ChatButtonRect { get { return new Rect(); } }

	#endregion

	#region Events

	public event Action OnSwitchToSpectate;

	#endregion

	#region Init

	public override IEnumerator Init(GameID _GameID, Session _Info)
	{
		yield return StartCoroutine(base.Init(_GameID, _Info));

		base.GUICamera = m_Camera;
		base.SoundStore = m_SoundStore;
		m_SoundStore.Initialize(this, Slot);
		CurrAnimation = TableAnimationManager.TableAnimationState.DEFAULT;
		FirstSpin = true;

		UIRootForMessage = UINode.Create(this, "UIRootForMessage", RectInLCS, false);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
		UIRootForDraggedChip = UINode.Create(this, "UIRootForDraggedChip", RectInLCS, false);
		UIRootForMenu = UINode.Create(this, "UIRootForMenu", RectInLCS, false);

		m_TableAnimator.Init(this);
		m_Camera.Init(this);
		VisibleChipStackPlace = new VisiblePlace(this);

		m_TableConfig.Init(this);
		InitCells();
		m_ChipStore.Init(this, Session.Table.Places);
		m_ChipAnimator.Init(this);
		m_Tablo.Init(this);
		m_TabloNum.Init(this);
		m_TabloVoice.Init(this);
		if (m_TableAnimation != null)
			m_TableAnimation.Init(this);
		m_Wheel.Init(this);
		m_Ball.Init(this);
		m_History.Init(this);
		if (m_ChipButtons != null)
			foreach (GUIChipButton button in m_ChipButtons)
				button.Init(this);

		GUIPlayersAnim = GUIPlayersAnimatorRoulette.Instantiate(this);
		GUIPlayersAnim.Init();
		GUIControlBar = GUIControlBar.Instantiate(this);
		GUIControlBar.Init();
		GUIInfoBar = GUIInfoBar.Instantiate(this);
		GUIInfoBar.Init(this);
		GUIResult = GUIResult.Instantiate(this);
		GUIResult.Init();
		GUITutorial = GUITutorial.Instantiate(this);
		m_Dealer = GUIDealer.Instantiate(this);
		if (!AppConfig.IS_HD)
			CreateChat(RectInLCS, false);

		GUIDeskInfoRoulette deskInfo = GetComponentInChildren<GUIDeskInfoRoulette>();
		if (deskInfo != null)
			deskInfo.Init(this);

		UpdateAllPlayers(Session.Table.Players);

		Subscribe();
		if (Session.IsSingle)
			NewRound(new RouletteRoundIdle(this));
		GUITutorial.Init();
		IsInited = true;
	}

	/// <summary>
	/// Every cell of the wheel type's cloth gets its limits from the category: the entry for as
	/// many numbers as the cell covers. A cell with no types (a scene placeholder) is left out.
	/// </summary>
	private void InitCells()
	{
		m_Cells.Clear();
		m_CellObjectsList.Clear();
		WheelConfig config = GetConfig();
		if (config == null || config.Cells == null)
			return;

		RouletteCategory category = Category;
		foreach (Cell cell in config.Cells.GetComponentsInChildren<Cell>(true))
		{
			if (cell.m_Types == null || cell.m_Types.Length == 0)
				continue;

			BetMinMax limits;
			if (category == null || !category.Bets.TryGetValue(cell.m_Types.Length, out limits))
				limits = category != null ? category.Cell : new BetMinMax();
			cell.Init(this, cell.m_Types, cell.m_Priority, limits);
			m_Cells[cell.Hash] = cell;
			m_CellObjectsList.Add(cell);
		}

		m_AnonceTrackList.Clear();
		if (m_AnonceTracks != null)
		{
			foreach (Transform track in m_AnonceTracks)
			{
				CellType type = Cell.StringToType(track.name);
				if (type != CellType.Unknown)
					m_AnonceTrackList[type] = track;
			}
		}
	}

	protected override void DoDestroy()
	{
		Unsubscribe();
		if (m_Round != null)
		{
			m_Round.Stop();
			m_Round = null;
		}
		foreach (PlayerBase player in m_Players.ToArray())
			player.Unitialize();
		m_Players.Clear();
		RemoveAllPlayers();

		base.DoDestroy();
	}

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (m_Round != null)
			m_Round.Update();
		if (VisibleChipStackPlace != null)
			VisibleChipStackPlace.Update();
	}

	protected override void LoadMessage()
	{
	}

	#endregion

	#region Table

	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return GUIPlayersAnim.IsNotNULL() && GUIPlayersAnim.GetRectForPlayer(_Player, ref _Rect);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		if (_PlayerID == Account.instance.ID && GUIControlBar.IsNotNULL())
			return GUIControlBar.GetGiftView();
		return GUIPlayersAnim.IsNotNULL() ? GUIPlayersAnim.GetGiftView(_PlayerID) : null;
	}

	/// <summary>
	/// Seats in the left half open their balloon to the right, the others to the left.
	/// </summary>
	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		Rect rect = new Rect();
		GUIPlayerChatView.BaloonAlign align = GetRectForPlayer(_Player, ref rect) && rect.center.x < RectInLCS.center.x
			? GUIPlayerChatView.BaloonAlign.RIGHT : GUIPlayerChatView.BaloonAlign.LEFT;
		return new GUIPlayerChatView.BaloonStyle(align, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
	}

	public T CreateObject<T>(string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(this, _ID);
	}

	public WheelConfig GetConfig()
	{
		if (m_WheelConfigs == null)
			return null;
		// French and European share the single-zero cloth when no French one is set.
		WheelConfig config = m_WheelConfigs.FirstOrDefault(_Config => _Config.Type == TableType);
		if (config == null && TableType == RouletteType.French)
			config = m_WheelConfigs.FirstOrDefault(_Config => _Config.Type == RouletteType.European);
		return config;
	}

	public string GetMessage(string _MessageID)
	{
		return Language.Get("ROULETTE_DEALER_" + _MessageID.ToUpperInvariant());
	}

	public void SendDealerMessage(string _MessageID)
	{
		if (m_Dealer.IsNotNULL() && !Closing)
			m_Dealer.Message(_MessageID);
	}

	public bool IsBetstate()
	{
		RouletteRoundSpin round = m_Round as RouletteRoundSpin;
		return round != null && round.IsBetsState;
	}

	/// <summary>
	/// The limits of a straight-up bet, which the info bar shows as the table's min and max.
	/// </summary>
	public void GetMinMaxBets(out double _Min, out double _Max)
	{
		RouletteCategory category = Category;
		_Min = category != null ? category.Cell.MinBet : 0.0;
		_Max = category != null ? category.Cell.MaxBet : 0.0;
	}

	public GameObject GetBallModelByType(BallType _Type)
	{
		if (m_BallModels == null)
			return null;
		BallModel model = m_BallModels.FirstOrDefault(_Model => _Model.Type == _Type);
		return model != null ? model.Model : null;
	}

	public void SwitchToSpectate()
	{
		PlayerManual player = ManualPlayer;
		if (player == null || Session.Spectate)
			return;

		GameClient.instance.Send(new Network.Packets.Standup(Session.Table.ID, null, null, null));
		if (OnSwitchToSpectate != null)
			OnSwitchToSpectate();
	}

	protected override void OnSpectate(bool _Spectate)
	{
		base.OnSpectate(_Spectate);
		if (_Spectate && OnSwitchToSpectate != null)
			OnSwitchToSpectate();
	}

	#endregion

	#region Cells

	public Cell FindCellByTypes(ulong _Hash)
	{
		Cell cell;
		return m_Cells.TryGetValue(_Hash, out cell) ? cell : null;
	}

	public Cell FindCellByTypes(params CellType[] _Types)
	{
		return FindCellByTypes(Cell.GetHashForCellTypes(_Types));
	}

	/// <summary>
	/// Every cell that covers all of the given numbers.
	/// </summary>
	public Cell[] FindAllCellsWithTypes(CellType[] _Types)
	{
		ulong hash = Cell.GetHashForCellTypes(_Types);
		return m_CellObjectsList.Where(_Cell => (_Cell.Hash & hash) == hash).ToArray();
	}

	/// <summary>
	/// The straight-up cell of the number and the even-money and dozen/column cells (12 numbers
	/// or more) that win with it.
	/// </summary>
	public Cell[] FindChancesAndSingleCellWithType(CellType _Type)
	{
		ulong hash = Cell.GetHashForCellTypes(_Type);
		return m_CellObjectsList.Where(_Cell => (_Cell.Hash & hash) != 0 && (_Cell.Types.Length == 1 || _Cell.Types.Length >= 12)).ToArray();
	}

	#endregion

	#region Round flow

	private void Subscribe()
	{
		EventSink.GameActionSpin += EventSink_GameActionSpin;
		EventSink.PlayerBets += EventSink_PlayerBets;
		EventSink.PlayerJoin += EventSink_PlayerJoin;
		EventSink.PlayerLeave += EventSink_PlayerLeave;
		EventSink.PlayerConfirmed += EventSink_PlayerConfirmed;
		EventSink.RouletteSitngoResult += EventSink_RouletteSitngoResult;
	}

	private void Unsubscribe()
	{
		EventSink.GameActionSpin -= EventSink_GameActionSpin;
		EventSink.PlayerBets -= EventSink_PlayerBets;
		EventSink.PlayerJoin -= EventSink_PlayerJoin;
		EventSink.PlayerLeave -= EventSink_PlayerLeave;
		EventSink.PlayerConfirmed -= EventSink_PlayerConfirmed;
		EventSink.RouletteSitngoResult -= EventSink_RouletteSitngoResult;
	}

	private void NewRound(Round _Round)
	{
		if (m_Round != null)
			m_Round.Stop();
		m_Round = _Round;
		if (m_Round != null)
			m_Round.Start();
	}

	/// <summary>
	/// A single-player spin: betting ends and the wheel turns freely until the server's spin
	/// event brings the result.
	/// </summary>
	public void NewFreeState()
	{
		NewRound(new RouletteRoundFree(this));
	}

	/// <summary>
	/// Each spin event plays the spin of the round that just closed (its number, bets and
	/// payouts), then opens the betting of the next round until the event's timeout.
	/// </summary>
	private void EventSink_GameActionSpin(GameActionSpinEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		SpinID = _Args.ID;
		if (_Args.SitngoState != null)
		{
			GameOver = _Args.SitngoState.IsOver;
			m_SitngoPositions = _Args.SitngoState.Positions;
		}

		// The first event after sitting down only opens the betting: the spin it reports was
		// played before the table was shown.
		bool skipSpin = FirstSpin || _Args.Result == CellType.Unknown;
		NewRound(new RouletteRoundSpin(this, skipSpin, _Args.Result, _Args.Remaining, _Args.Magic,
			_Args.MinSpinTime, _Args.MaxSpinTime, _Args.Ball, _Args.BallDirection,
			_Args.Players ?? new PlayerInfo[0], _Args.Bets, FirstSpin));
		FirstSpin = false;
	}

	/// <summary>
	/// Other players' bets are shown while betting is open; bets that come during the spin wait
	/// for the next betting round.
	/// </summary>
	private void EventSink_PlayerBets(PlayerBetsEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		Action show = () => ShowBets(_Args.Bets);
		if (IsBetstate())
			show();
		else
			DeferEvent(DefferedEventType.BET, show);
	}

	private void ShowBets(PlayerBetInfo[] _Bets)
	{
		foreach (IGrouping<ulong, RouletteBetInfo> group in _Bets.OfType<RouletteBetInfo>().GroupBy(_Bet => _Bet.PlayerID))
		{
			PlayerRoulette player = GetPlayerByID(group.Key) as PlayerRoulette;
			if (player == null || player is PlayerManual || player.Leave)
				continue;

			BetInfo2[] bets = group.Select(_Bet => new BetInfo2(_Bet.Amount, FindCellByTypes(_Bet.Cells)))
				.Where(_Bet => _Bet.Cell != null).ToArray();
			player.CreateBets(false, bets);
		}
	}

	private void EventSink_PlayerJoin(PlayerJoinEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			SeatPlayer(_Args.Player, true);
	}

	/// <summary>
	/// A player who leaves mid-spin keeps the seat until the round's payout is over.
	/// </summary>
	private void EventSink_PlayerLeave(PlayerLeaveEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		PlayerRoulette player = GetPlayerByID(_Args.PlayerID) as PlayerRoulette;
		if (player == null)
			return;

		if (player is PlayerManual || IsBetstate() || IsIdleRound)
			UnseatPlayer(player);
		else
			DeferEvent(DefferedEventType.PLAYER_LEAVE, () => UnseatPlayer(player));
	}

	private void EventSink_PlayerConfirmed(PlayerConfirmedEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		PlayerRoulette player = GetPlayerByID(_Args.PlayerID) as PlayerRoulette;
		if (player != null && !(player is PlayerManual))
			player.EndPlay();
	}

	private void EventSink_RouletteSitngoResult(RouletteSitngoResultEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		GameOver = true;
		CheckWinner();
	}

	private void DeferEvent(DefferedEventType _Type, Action _Action)
	{
		List<Action> actions;
		if (!m_DefferedEvents.TryGetValue(_Type, out actions))
			m_DefferedEvents[_Type] = actions = new List<Action>();
		actions.Add(_Action);
	}

	public void ProcessDefferedEvents(DefferedEventType _Type)
	{
		List<Action> actions;
		if (!m_DefferedEvents.TryGetValue(_Type, out actions))
			return;
		m_DefferedEvents.Remove(_Type);
		foreach (Action action in actions)
			action();
	}

	/// <summary>
	/// Picks the ball track of the next spin from the server's magic number and spin-time range.
	/// </summary>
	public void PrepareForStartOtherSpin(BallType _Ball, int _BallDirection, float _Min, float _Max, int _Magic)
	{
		TrackBallType = _Ball;
		TrackReverse = _BallDirection != 0;

		string key = TableType + "/" + _Ball;
		TrackListStore store;
		if (!m_TrackStores.TryGetValue(key, out store))
			m_TrackStores[key] = store = new TrackListStore(TableType, _Ball);
		CurrentTrackDesc = store.GetTrack(Mathf.Abs(_Magic), _Min, _Max);
	}

	public void ComputeResult(CellType _Result)
	{
		Result = _Result;
		ZoneIndex = Wheel.GetNumberIndexByCellType(Wheel.GetCells(TableType), _Result);
		if (_Result != CellType.Unknown && m_History.IsNotNULL())
			m_History.AddNumber(_Result);
	}

	/// <summary>
	/// The dealer calls the number and the scoreboard lights its winning cells.
	/// </summary>
	public void PlayResult()
	{
		if (Result == CellType.Unknown)
			return;
		SendDealerMessage("Number" + Cell.TypeToString(Result));
		if (m_Tablo.IsNotNULL())
			m_Tablo.SetActiveCells(FindChancesAndSingleCellWithType(Result), true);
	}

	#endregion

	#region Seats

	/// <summary>
	/// The server's list is the truth: missing seats are taken, the others get the new state.
	/// </summary>
	public new void UpdateAllPlayers(IEnumerable<PlayerInfo> _Players)
	{
		if (_Players == null)
			return;
		base.UpdateAllPlayers(_Players);
		foreach (PlayerInfo info in _Players)
		{
			if (GetPlayerByID(info.ID) == null)
				SeatPlayer(info, false);
		}
	}

	private PlayerRoulette SeatPlayer(PlayerInfo _Info, bool _Created)
	{
		if (_Info == null || GetPlayerByID(_Info.ID) != null)
			return null;

		GameObject seat = new GameObject("Player" + _Info.ID);
		seat.transform.parent = transform;
		PlayerRoulette player = _Info.IsAccount ? (PlayerRoulette)seat.AddComponent<PlayerManual>() : seat.AddComponent<PlayerHost>();
		if (_Info.IsAccount)
			Session.Spectate = false;

		AddPlayer(player);
		m_Players.Add(player);
		player.Initialize(this, _Info, _Created);

		if (_Info.IsAccount)
			OnSpectate(false);
		UpdatePlayerPositions();
		return player;
	}

	private void UnseatPlayer(PlayerRoulette _Player)
	{
		if (!m_Players.Contains(_Player))
			return;

		bool account = _Player.Info.IsAccount;
		_Player.Unitialize();
		m_Players.Remove(_Player);
		RemovePlayer(_Player);
		Destroy(_Player.gameObject);

		if (account)
		{
			Session.Spectate = true;
			OnSpectate(true);
		}
		UpdatePlayerPositions();
	}

	/// <summary>
	/// Sit'n'go standings after the last spin, shown on the seats.
	/// </summary>
	public void UpdatePlayerPositions()
	{
		if (GUIPlayersAnim.IsNULL())
			return;
		if (IsTournament && m_SitngoPositions != null)
			GUIPlayersAnim.UpdateRouletteTournamentPositions(m_SitngoPositions);
	}

	#endregion

	#region Payout checks

	public void CheckLastWin(PlayerInfo _Player, long _Wins)
	{
		if (_Player == null)
			return;
		PlayerRoulette player = GetPlayerByID(_Player.ID) as PlayerRoulette;
		if (player != null)
			player.LastWin = _Wins;
	}

	/// <summary>
	/// Tournament seats show their stake on the table; it is taken from the money once paid.
	/// </summary>
	public void CheckTotalBet(PlayerInfo _Player, double _TotalBet)
	{
		PlayerRoulette player = _Player != null ? GetPlayerByID(_Player.ID) as PlayerRoulette : null;
		if (player != null)
			player.UpdateTotalBet(_TotalBet);
	}

	/// <summary>
	/// The money the server gives a seat after the payout: the seat view shows the change.
	/// </summary>
	public void CheckBenefits(PlayerInfo _Player, RouletteBetInfo[] _Bets)
	{
		if (_Player == null)
			return;
		PlayerRoulette player = GetPlayerByID(_Player.ID) as PlayerRoulette;
		if (player == null)
			return;

		long diff = (long)(_Player.DAmount - player.Info.DAmount);
		player.Info.DAmount = _Player.DAmount;
		player.Info.Amount = _Player.Amount;
		player.UpdateTotalBet(0.0);
		if (diff != 0 && GUIPlayersAnim.IsNotNULL())
			GUIPlayersAnim.ShowMoneyChanged(_Player, diff);
	}

	/// <summary>
	/// The sit'n'go ends with the seat that holds the most money as the winner.
	/// </summary>
	public void CheckWinner()
	{
		if (!IsTournament || !GameOver || GUIPlayersAnim.IsNULL())
			return;
		PlayerRoulette winner = m_Players.Where(_Player => !_Player.Leave).OrderByDescending(_Player => _Player.Money).FirstOrDefault();
		if (winner != null)
			GUIPlayersAnim.SetWinner(winner);
	}

	public void TakeScreenshotIfRequired()
	{
		if (GUIControlBar.IsNULL() || !GUIControlBar.ShouldMakeScreenshot)
			return;
		ScreenshotManager.Instance.TakeScreenshot(delegate(RenderTexture _Texture)
		{
			if (this.IsNULL() || GUIControlBar.IsNULL())
				return;
			GUIControlBar.Screenshot = _Texture.ToTexture2D();
			GUIControlBar.EnableScreenshots(true);
		});
	}

	#endregion

	#region Sounds

	public void PlayPlaceFirstChipSfx()
	{
		m_SoundStore.PlaySfx2D("ChipPlaceFirst");
	}

	public void PlayPlaceNextChipSfx()
	{
		m_SoundStore.PlaySfx2D("ChipPlaceNext");
	}

	public void PlayRemoveOneChipSfx()
	{
		m_SoundStore.PlaySfx2D("ChipRemoveOne");
	}

	public void PlayRemoveAllChipSfx()
	{
		m_SoundStore.PlaySfx2D("ChipRemoveAll");
	}

	#endregion

	#region IChipInfoData

	/// <summary>
	/// The chips of the table's category, smallest first; chip type N is the N-th of them.
	/// </summary>
	public long[] ChipCategories()
	{
		RouletteCategory category = Category;
		return category != null && category.Chips != null ? category.Chips : new long[0];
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
		return m_ChipStore.ChipHeight();
	}

	public int GetMaxChipNominalTextLength()
	{
		return ChipMath.MaxNominalTextLength(ChipCategories());
	}

	#endregion
}
