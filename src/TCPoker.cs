using System.Linq;
/// <summary>
/// INVALID is last (4), so a default TCPokerBetType is ANT, not INVALID.
/// </summary>
public enum TCPokerBetType { ANT, LUCKY3, LUCKY6, PLAY, INVALID }
public delegate void TCPokerBetsConfirmedEventHandler(TCPokerBetsConfirmedEventArgs _Args);
/// <summary>
/// The three values match the first three of TCPokerBetType by number, so LUCKY6 is 2 in both.
/// </summary>
public enum TCPokerBonusRewardType { ANT_BONUS, LUCKY3, LUCKY6 }
public delegate void TCPokerCreateBetEventHandler(TCPokerCreateBetEventArgs _Args);
public delegate void TCPokerPlayerDecisionEventHandler(TCPokerPlayerDecisionEventArgs _Args);
public delegate void TCPokerPlayerJoinEventHandler(TCPokerPlayerJoinEventArgs _Args);
public delegate void TCPokerPlayerLeaveEventHandler(TCPokerPlayerLeaveEventArgs _Args);
public delegate void TCPokerRoundBetsEventHandler(TCPokerRoundBetsEventArgs _Args);
public delegate void TCPokerRoundDecisionEventHandler(TCPokerRoundDecisionEventArgs _Args);
public delegate void TCPokerRoundIdleEventHandler(TCPokerRoundIdleEventArgs _Args);
public delegate void TCPokerRoundResultEventHandler(TCPokerRoundResultEventArgs _Args);

/// <summary>
/// The three-card poker table: the scene's dealer, cells and chips, the seats (the local player
/// as the manual one), and the rounds the server's events open one after another (idle, bets,
/// decision, result). It keeps the betting rules: an ante within the stake's limits with as much
/// again kept back for the play bet, and the lucky bets only beside an ante.
/// </summary>
public class TCPoker : SceneTable, ChipsSystem.IChipInfoProvider
{
	public const int PLACES_COUNT = 3;
	private const int DEALER_PLACE_INDEX = -1;
	private const int CARDS_IN_HAND = 3;

	#region Inspector Variables

	[UnityEngine.SerializeField] TCPokerDealer m_Dealer = null;
	[UnityEngine.SerializeField] TCPokerTableSetup m_TableSetup = null;
	[UnityEngine.SerializeField] TCPokerTableSetupAnimator m_TableAnimator = null;
	[UnityEngine.SerializeField] GUICameraTCPoker m_Camera = null;
	[UnityEngine.SerializeField] TCPokerSoundStore m_SoundStore = null;
	[UnityEngine.SerializeField] TCPokerCellsManager m_CellsManager = null;
	[UnityEngine.SerializeField] TCPokerBetsManager m_BetsManager = null;
	[UnityEngine.SerializeField] CardStore m_CardStore = null;
	[UnityEngine.SerializeField] GUICombinationFlagTCPoker[] m_CombinationFlags = null;

	#endregion

	#region Values

	private TCPokerRound m_Round;
	private readonly System.Collections.Generic.Queue<TCPokerRound> m_NextRounds = new System.Collections.Generic.Queue<TCPokerRound>();

	#endregion

	#region Properties

	public TCPokerDealer Dealer { get { return m_Dealer; } }
	public TCPokerDealerAnimator DealerAnimator { get; private set; }
	public TCPokerTableSetup TableSetup { get { return m_TableSetup; } }
	public TCPokerTableSetupAnimator TableAnimator { get { return m_TableAnimator; } }
	public new GUICameraTCPoker GUICamera { get { return m_Camera; } }
	public new TCPokerSoundStore SoundStore { get { return m_SoundStore; } }
	public TCPokerCellsManager CellsManager { get { return m_CellsManager; } }
	public TCPokerBetsManager BetsManager { get { return m_BetsManager; } }
	public GUICombinationFlagTCPoker[] PlayerCombinationFlags { get { return m_CombinationFlags; } }

	public ChipsSystem.TouchScreen Screen { get; private set; }
	public GUIPlayersAnimatorTCPoker GUIPlayersAnim { get; private set; }
	public GUIControlBarTCPoker ControlBar { get; private set; }
	public GUIBaloonControllerTCPoker BaloonController { get; private set; }
	public GUITutorialTCPoker Tutorial { get; private set; }
	public DealerChipTrayCollection2 DealerTrays { get; private set; }
	public PlayerCardHand[] PlayerCardHands { get; private set; }
	public PlayerCardHand DealerCardHand { get; private set; }

	public TCPokerSettings Settings { get { return TCPokerSettings.Instance; } }

	/// <summary>
	/// The round in play; null before the first round event.
	/// </summary>
	public TCPokerRound Round { get { return m_Round; } }

	public PlayerManualTCPoker ManualPlayer
	{
		get { return Players.OfType<PlayerManualTCPoker>().FirstOrDefault(_Player => !_Player.Leave); }
	}

	public bool Spectate
	{
		get { return Session == null || Session.Spectate || ManualPlayer == null; }
	}

	public ThreeCardPokerTableInfo TCPokerInfo { get { return Session != null ? Session.Table as ThreeCardPokerTableInfo : null; } }

	public ThreeCardPokerCategory Category { get { return TCPokerInfo != null ? TCPokerInfo.Category : null; } }

	/// <summary>
	/// The local player's best hand, as the chart shows it.
	/// </summary>
	public CardCombination PlayerCombination { get; private set; }
	public CardInfo[] PlayerCards { get; private set; } = new CardInfo[0];
	public event System.Action<CardCombination, CardInfo[]> PlayerCombinationUpdated;

	public override UnityEngine.Rect ChatButtonRect { get { return new UnityEngine.Rect(); } }

	#endregion

	#region Operations

	public static ThreeCardPokerCategory GetCategoryByID(string _CategoryID)
	{
		return DeskCategoriesGroup.TCPoker.GetCategoryByID(_CategoryID) as ThreeCardPokerCategory;
	}

	public override System.Collections.IEnumerator Init(GameID _GameID, Session _Info)
	{
		yield return StartCoroutine(base.Init(_GameID, _Info));

		base.GUICamera = m_Camera;
		base.SoundStore = m_SoundStore;
		m_SoundStore.Initialize(this, Slot);

		m_TableSetup.Init();
		m_TableAnimator.Init(this);
		Screen = ChipsSystem.TouchScreen.Instantiate(this);
		m_BetsManager.Init(this);
		m_CellsManager.Init(this);

		DealerTrays = new DealerChipTrayCollection2(m_TableSetup.DealerTrayPositions);
		DealerTrays.Init(this, GetComponentInChildren<ChipsSystem.ChipsFactory>(), new ChipsSystem.FulFillChipExchanger(this), 1f);
		DealerAnimator = gameObject.AddComponent<TCPokerDealerAnimator>();
		DealerAnimator.Init(this, m_Dealer, m_CardStore);
		CreateCardHands();

		foreach (GUICombinationFlagTCPoker flag in m_CombinationFlags)
			flag.Init();

		GUIPlayersAnim = GUIPlayersAnimatorTCPoker.Instantiate(this);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
		BaloonController = GUIBaloonControllerTCPoker.Instatiate(this);
		ControlBar = GUIControlBarTCPoker.Instantiate(this);
		Tutorial = GUITutorialTCPoker.Instantiate(this);
		if (!AppConfig.IS_HD)
			CreateChat(RectInLCS, false);

		foreach (PlayerInfo player in Session.Table.Players)
			SeatPlayer(player as ThreeCardPokerPlayerInfo, false);

		Subscribe();
		if (TCPokerInfo != null && TCPokerInfo.RoundArgs != null)
			QueueRound(TCPokerInfo.RoundArgs);
		if (Spectate)
			m_Camera.Spectate();
		IsInited = true;
	}

	public void StandupFromTable()
	{
		if (Spectate)
			return;

		GameClient.instance.Send(new Network.Packets.StandupTCPoker(Session.Table.ID, null, _Error => LogError(_Error), null));
	}

	public override bool GetRectForPlayer(PlayerBase _Player, ref UnityEngine.Rect _Rect)
	{
		return GUIPlayersAnim.IsNotNULL() && GUIPlayersAnim.GetRectForPlayer(_Player, ref _Rect);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		return GUIPlayersAnim.IsNotNULL() ? GUIPlayersAnim.GetGiftView(_PlayerID) : null;
	}

	/// <summary>
	/// Seats left of the local player open their balloon to the right, the others to the left.
	/// </summary>
	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		int me = ManualPlayer != null ? ManualPlayer.PlaceIndex : 1;
		GUIPlayerChatView.BaloonAlign align = _Player.PlaceIndex < me ? GUIPlayerChatView.BaloonAlign.RIGHT
			: _Player.PlaceIndex > me ? GUIPlayerChatView.BaloonAlign.LEFT : GUIPlayerChatView.BaloonAlign.CENTER;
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

		// The next round starts once the current one is done, or at once when it must.
		if (m_NextRounds.Count > 0 && (m_Round == null || m_Round.Completed || m_NextRounds.Peek().MustStart))
			StartRound(m_NextRounds.Dequeue());
	}

	protected override void DoDestroy()
	{
		Unsubscribe();
		if (m_Round != null)
			m_Round.Stop();
		m_Round = null;
		m_NextRounds.Clear();

		foreach (PlayerBase player in Players)
			player.Unitialize();
		RemoveAllPlayers();

		base.DoDestroy();
	}

	#endregion

	#region IChipInfoProvider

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

	#endregion

	#region Bet rules

	/// <summary>
	/// Chips may be put on the local player's own ante and lucky cells during the betting round,
	/// before the bets are confirmed: the ante up to the stake's maximum with as much again kept
	/// back for the play bet, a lucky bet up to the maximum once an ante stands, and never more
	/// than the player holds. A reduced amount is allowed where the whole is not.
	/// </summary>
	public ChipsSystem.AvailableBet GetAvailableBet(ChipsSystem.PlayerAvatar _Player, TCPokerCell _Cell, long _Amount, TCPokerCell _FromCell)
	{
		PlayerManualTCPoker player = ManualPlayer;
		if (_Cell == null || player == null || BetsManager.GetPlayer(player.PlaceIndex) != _Player || !BetsOpen(player) || _Cell.Type == TCPokerBetType.PLAY)
			return ChipsSystem.AvailableBet.INVALID;

		TCPokerBetSet bets = player.TCPokerPlayerInfo.BetSet;
		long current = bets.GetBetAmount(_Cell.Type);
		long money = (long)player.Money;
		long maxBet = Category != null ? Category.MaxBet : long.MaxValue;

		if (_Cell.Type != TCPokerBetType.ANT && bets.GetBetAmount(TCPokerBetType.ANT) <= 0)
			return BetError(TCPokerBetResultError.ErrorType.ANTE_REQUIRED, "TCPOKER_ERROR_ANTE_REQUIRED");

		long allowed = System.Math.Min(_Amount, maxBet - current);
		if (allowed <= 0)
			return BetError(TCPokerBetResultError.ErrorType.LIMIT_REACHED, "TCPOKER_ERROR_LIMIT_REACHED");

		// An ante raised by x needs x more for the play bet as well.
		long free = _Cell.Type == TCPokerBetType.ANT ? (money - bets.GetBetAmount(TCPokerBetType.ANT)) / 2 : money - bets.GetBetAmount(TCPokerBetType.ANT);
		if (free <= 0)
			return _Cell.Type == TCPokerBetType.ANT
				? BetError(TCPokerBetResultError.ErrorType.PLAY_RESERVE_REQUIRED, "TCPOKER_ERROR_PLAY_RESERVE_REQUIRED")
				: BetError(TCPokerBetResultError.ErrorType.NOT_ENOUGHT_MONEY, "TCPOKER_ERROR_NOT_ENOUGH_MONEY");

		return new ChipsSystem.AvailableBet(System.Math.Min(allowed, free));
	}

	/// <summary>
	/// The local player may take back his ante and lucky chips until the bets are confirmed; the
	/// ante stays while lucky bets stand beside it.
	/// </summary>
	public long GetCancelableBet(ChipsSystem.PlayerAvatar _Player, TCPokerCell _Cell)
	{
		PlayerManualTCPoker player = ManualPlayer;
		if (_Cell == null || player == null || BetsManager.GetPlayer(player.PlaceIndex) != _Player || !BetsOpen(player) || _Cell.Type == TCPokerBetType.PLAY)
			return 0;

		TCPokerBetSet bets = player.TCPokerPlayerInfo.BetSet;
		if (_Cell.Type == TCPokerBetType.ANT && (bets.GetBetAmount(TCPokerBetType.LUCKY3) > 0 || bets.GetBetAmount(TCPokerBetType.LUCKY6) > 0))
			return 0;

		return _Cell.ChipStack.GetTotalCostByOwner(_Player);
	}

	/// <summary>
	/// The player can afford the smallest bet of that kind: for the ante, the stake's minimum
	/// twice over (the play bet matches it).
	/// </summary>
	public bool MinBetAvailable(PlayerTCPoker _Player, TCPokerBetType _BetType)
	{
		long minBet = Category != null ? Category.MinBet : 0;
		long needed = _BetType == TCPokerBetType.ANT ? 2 * minBet : minBet;
		return _Player.Money >= needed;
	}

	/// <summary>
	/// A whole set of bets (repeated or doubled) keeps to the rules: every bet within the stake's
	/// limits, lucky bets only beside an ante, and the ante twice over plus the lucky bets within
	/// the player's money.
	/// </summary>
	public bool BetSetAvailable(PlayerTCPoker _Player, TCPokerBetSet _Bets)
	{
		long ante = _Bets.GetBetAmount(TCPokerBetType.ANT);
		if (ante <= 0)
			return false;

		long minBet = Category != null ? Category.MinBet : 0;
		long maxBet = Category != null ? Category.MaxBet : long.MaxValue;
		if (ante < minBet || _Bets.GetPositiveBets().Any(_Bet => _Bet.Amount > maxBet))
			return false;

		long total = 2 * ante + _Bets.GetBetAmount(TCPokerBetType.LUCKY3) + _Bets.GetBetAmount(TCPokerBetType.LUCKY6);
		return total <= _Player.Money;
	}

	public void ShowError(TCPokerCell _Cell, TCPokerBetResultError _Error)
	{
		if (_Cell != null && _Error != null)
			BaloonController.ShowErrorBaloon(_Cell.Position, UnityEngine.Vector3.up * 0.05f, _Error.Message);
	}

	private bool BetsOpen(PlayerManualTCPoker _Player)
	{
		return m_Round != null && m_Round.Type == TCPokerRoundEventArgs.RoundType.Bets && !_Player.TCPokerPlayerInfo.Confirmed;
	}

	private static ChipsSystem.AvailableBet BetError(TCPokerBetResultError.ErrorType _Type, string _Key)
	{
		return new ChipsSystem.AvailableBet(new TCPokerBetResultError(_Type, Language.Get(_Key)));
	}

	#endregion

	#region Table view

	public void SetVisibleAnteHighlight(int _Place, bool _Visible)
	{
		if (_Place >= 0 && _Place < m_TableSetup.PlayerPlaces.Length && m_TableSetup.PlayerPlaces[_Place].AnteHighlight != null)
			m_TableSetup.PlayerPlaces[_Place].AnteHighlight.enabled = _Visible;
	}

	public void ShowConfitmedBetBaloons(PlayerTCPoker _Player, TCPokerBetSet _Bets)
	{
		BaloonController.ShowConfirmedBetsBaloons(m_CellsManager.GetPlayerCells(_Player.PlaceIndex), _Bets, _Player.Info.IsAccount);
	}

	/// <summary>
	/// The play tip points at the seat's play cell.
	/// </summary>
	public void ShowDecisionTipBaloon(int _Place)
	{
		if (_Place >= 0 && _Place < m_TableSetup.PlayerPlaces.Length)
			BaloonController.ShowPlayTipBaloon(m_TableSetup.PlayerPlaces[_Place].BetBaloonPoints[TCPokerBetType.PLAY]);
	}

	public void HideDecisionTipBaloon()
	{
		BaloonController.HidePlayTipBaloon();
	}

	/// <summary>
	/// The hand the server rated for the seat, when its cards are known.
	/// </summary>
	public bool TryGetWinnerCombination(PlayerTCPoker _Player, out CardCombination _Combination, out CardInfo[] _Cards)
	{
		TCPokerHandInfo hand = _Player != null ? _Player.TCPokerPlayerInfo.Hand : null;
		if (hand == null || hand.Cost == null)
		{
			_Combination = CardCombination.None;
			_Cards = new CardInfo[0];
			return false;
		}

		_Combination = hand.Cost.Combination;
		_Cards = hand.Cost.Cards;
		return true;
	}

	public void SetPlayerCombination(CardCombination _Combination, CardInfo[] _Cards)
	{
		PlayerCombination = _Combination;
		PlayerCards = _Cards ?? new CardInfo[0];
		if (ControlBar.IsNotNULL())
			ControlBar.UpdateCombination(_Combination);
		if (PlayerCombinationUpdated != null)
			PlayerCombinationUpdated(PlayerCombination, PlayerCards);
	}

	public void ShowPlayerCombination(PlayerTCPoker _Player, bool _Highlight)
	{
		CardCombination combination;
		CardInfo[] cards;
		if (TryGetWinnerCombination(_Player, out combination, out cards) && combination != CardCombination.None)
			m_CombinationFlags[_Player.PlaceIndex].ShowText(combination.ToLocalizedName(), _Highlight);
	}

	public void HidePlayerCombination(PlayerTCPoker _Player)
	{
		m_CombinationFlags[_Player.PlaceIndex].HideText();
	}

	/// <summary>
	/// The rank of a three-card hand for the chart's badge: 6 for a straight flush down to 2 for
	/// a pair; a high card or no hand has none.
	/// </summary>
	public int GetCombinationStrength(CardCombination _Combination)
	{
		switch (_Combination)
		{
			case CardCombination.StraightFlush: return 6;
			case CardCombination.ThreeOfKind: return 5;
			case CardCombination.Straight: return 4;
			case CardCombination.Flush: return 3;
			case CardCombination.Pair: return 2;
			default: return 0;
		}
	}

	#endregion

	#region Hand flow

	/// <summary>
	/// The seats of the hand and the dealer get three cards each; _OnDealt runs once they lie on
	/// the table, _OnFinish when the dealer waits for the decisions.
	/// </summary>
	public void StartDealCards(int _CardsPackColor, System.Action _OnDealt, System.Action _OnFinish)
	{
		DealerAnimator.Deal(
			() => Players.OfType<PlayerTCPoker>().Where(_Player => _Player.TCPokerPlayerInfo.Active)
				.Select(_Player => new DealCardsInfo(_Player.PlayerCardHand, HandCards(_Player.TCPokerPlayerInfo.Hand))).ToArray(),
			() => new DealCardsInfo(DealerCardHand, new CardInfo[CARDS_IN_HAND]),
			CardBackStyle(_CardsPackColor),
			() =>
			{
				if (_OnDealt != null)
					_OnDealt();
				DealerAnimator.WaitForDecision(_OnFinish);
			});
	}

	/// <summary>
	/// The dealer shows his hand, then every seat of the hand shows its cards, is paid on its
	/// winning cells and loses the others to the dealer; _OnFinish runs when all seats are done.
	/// </summary>
	public void StartPayout(TCPokerRewardInfo[] _Rewards, TCPokerDealerInfo _Dealer, System.Action _OnFinish)
	{
		CardInfo[] dealerCards = _Dealer != null && _Dealer.Hand != null ? _Dealer.Hand.Cards : new CardInfo[0];
		DealerAnimator.OpenDealerCards(DealerCardHand, dealerCards, () =>
		{
			int pending = 1;
			System.Action done = () =>
			{
				if (--pending == 0 && _OnFinish != null)
					_OnFinish();
			};

			foreach (TCPokerRewardInfo reward in _Rewards ?? new TCPokerRewardInfo[0])
			{
				PlayerTCPoker player = GetPlayerByID<PlayerTCPoker>(reward.PlayerID);
				if (player == null || !player.InGame())
					continue;

				pending++;
				Payout(player, reward, done);
			}
			done();
		});
	}

	/// <summary>
	/// Clears the last hand from the table: seats, balloons, combination and won stacks, then the
	/// cards go back to the dealer.
	/// </summary>
	public void ClearTable(System.Action _OnFinish)
	{
		foreach (PlayerTCPoker player in Players.OfType<PlayerTCPoker>())
			player.Reset();

		BaloonController.RemoveAllBaloons(false);
		SetPlayerCombination(CardCombination.None, new CardInfo[0]);
		m_CellsManager.UtilizeAllWonStacks();
		DealerAnimator.ResetCards(PlayerCardHands.Concat(new[] { DealerCardHand }), _OnFinish);
	}

	/// <summary>
	/// Drops the hand at once, with no animation: the dealer returns to his start pose and every
	/// card to the store.
	/// </summary>
	public void HardReset()
	{
		foreach (PlayerCardHand hand in PlayerCardHands.Concat(new[] { DealerCardHand }))
			hand.Reset(true);
		DealerAnimator.HardReset();
	}

	private void Payout(PlayerTCPoker _Player, TCPokerRewardInfo _Reward, System.Action _OnFinish)
	{
		ChipsSystem.PlayerAvatar avatar = _Player.PlayerAvatar;
		System.Collections.Generic.List<TCPokerDealerPayoutAction.PayoutInfo> wins = new System.Collections.Generic.List<TCPokerDealerPayoutAction.PayoutInfo>();
		System.Collections.Generic.List<TCPokerCell> lost = new System.Collections.Generic.List<TCPokerCell>();

		foreach (TCPokerCell cell in m_CellsManager.GetPlayerCells(_Player.PlaceIndex))
		{
			long bet = _Player.TCPokerPlayerInfo.BetSet.GetBetAmount(cell.Type);
			long won = WonOnCell(_Reward, cell.Type);
			if (won > 0)
				wins.Add(new TCPokerDealerPayoutAction.PayoutInfo(cell, won, cell.Type != TCPokerBetType.PLAY && won > bet));
			else if (bet > 0)
				lost.Add(cell);
		}

		_Player.OpenCards();
		if (lost.Count > 0)
			DealerAnimator.StoreChips(avatar, lost.ToArray());
		if (wins.Count > 0)
		{
			_Player.EnableWinnerEffect();
			DealerAnimator.Payout(avatar, _Player.PlaceIndex, wins.ToArray());
			avatar.WaitForActionsEnds(() => _Player.TakeWin(wins.Select(_Win => _Win.Cell), _Reward.GetTotalAmount(), 0f, _OnFinish));
		}
		else
		{
			avatar.WaitForActionsEnds(_OnFinish);
		}
	}

	/// <summary>
	/// What a reward pays on a cell: the ante with its bonus, the play bet, and the lucky bonuses.
	/// </summary>
	private static long WonOnCell(TCPokerRewardInfo _Reward, TCPokerBetType _Type)
	{
		switch (_Type)
		{
			case TCPokerBetType.ANT: return _Reward.AntAmount + (_Reward.HasBonus(TCPokerBonusRewardType.ANT_BONUS) ? _Reward.AntBonus.Amount : 0);
			case TCPokerBetType.PLAY: return _Reward.PlayAmount;
			case TCPokerBetType.LUCKY3: return _Reward.HasBonus(TCPokerBonusRewardType.LUCKY3) ? _Reward.Lucky3.Amount : 0;
			case TCPokerBetType.LUCKY6: return _Reward.HasBonus(TCPokerBonusRewardType.LUCKY6) ? _Reward.Lucky6.Amount : 0;
			default: return 0;
		}
	}

	/// <summary>
	/// The two card packs alternate: pack 0 has red backs, the other blue ones.
	/// </summary>
	private static CardSet.CardBackStyle CardBackStyle(int _CardsPackColor)
	{
		return _CardsPackColor == 0 ? CardSet.CardBackStyle.RED : new CardSet.CardBackStyle("card_back_blue");
	}

	private static CardInfo[] HandCards(TCPokerHandInfo _Hand)
	{
		return _Hand != null && _Hand.Cards != null && _Hand.Cards.Length == CARDS_IN_HAND ? _Hand.Cards : new CardInfo[CARDS_IN_HAND];
	}

	#endregion

	#region Seats

	private void CreateCardHands()
	{
		PlayerCardHands = new PlayerCardHand[m_TableSetup.PlayerPlaces.Length];
		for (int i = 0; i < PlayerCardHands.Length; i++)
			PlayerCardHands[i] = CreateCardHand("PlayerCardHand" + i, i, m_TableSetup.PlayerPlaces[i].CardHandSetup);
		DealerCardHand = CreateCardHand("DealerCardHand", DEALER_PLACE_INDEX, m_TableSetup.DealerCardHandSetup);
	}

	private PlayerCardHand CreateCardHand(string _Name, int _Place, PlayerCardHandSetup _Setup)
	{
		UnityEngine.GameObject node = new UnityEngine.GameObject(_Name);
		node.transform.parent = ModelsRoot;
		PlayerCardHand hand = node.AddComponent<PlayerCardHand>();
		hand.Init(_Place, _Setup.HighlightRenderer, _Setup.OpenCardsPos, _Setup.ClosedCardsPos);
		return hand;
	}

	/// <summary>
	/// The account sits as the manual player, everybody else as a host seat.
	/// </summary>
	private PlayerTCPoker SeatPlayer(ThreeCardPokerPlayerInfo _Info, bool _Created)
	{
		if (_Info == null || _Info.Place < 0 || _Info.Place >= PlayerCardHands.Length || GetPlayerByPlace<PlayerTCPoker>(_Info.Place) != null)
			return null;

		UnityEngine.GameObject seat = new UnityEngine.GameObject("Player" + _Info.Place);
		seat.transform.parent = transform;
		PlayerTCPoker player = _Info.IsAccount ? (PlayerTCPoker)seat.AddComponent<PlayerManualTCPoker>() : seat.AddComponent<PlayerHostTCPoker>();
		if (_Info.IsAccount)
			Session.Spectate = false;

		AddPlayer(player);
		player.Initialize(this, _Info, m_BetsManager.GetPlayer(_Info.Place), PlayerCardHands[_Info.Place], _Created);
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
			m_Camera.Spectate();
		}
	}

	#endregion

	#region Round flow

	private void Subscribe()
	{
		EventSink.TCPokerPlayerJoin += EventSink_PlayerJoin;
		EventSink.TCPokerPlayerLeave += EventSink_PlayerLeave;
		EventSink.TCPokerRoundIdle += EventSink_Round;
		EventSink.TCPokerRoundBets += EventSink_Round;
		EventSink.TCPokerRoundDecision += EventSink_Round;
		EventSink.TCPokerRoundResult += EventSink_Round;
	}

	private void Unsubscribe()
	{
		EventSink.TCPokerPlayerJoin -= EventSink_PlayerJoin;
		EventSink.TCPokerPlayerLeave -= EventSink_PlayerLeave;
		EventSink.TCPokerRoundIdle -= EventSink_Round;
		EventSink.TCPokerRoundBets -= EventSink_Round;
		EventSink.TCPokerRoundDecision -= EventSink_Round;
		EventSink.TCPokerRoundResult -= EventSink_Round;
	}

	private void EventSink_PlayerJoin(TCPokerPlayerJoinEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			SeatPlayer(_Args.Player as ThreeCardPokerPlayerInfo, true);
	}

	/// <summary>
	/// The account leaving the table closes it; anybody standing up only frees the seat.
	/// </summary>
	private void EventSink_PlayerLeave(TCPokerPlayerLeaveEventArgs _Args)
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
	/// A round event of the running round updates it (the round listens itself); any other opens
	/// the next round.
	/// </summary>
	private void EventSink_Round(TCPokerRoundEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		if (m_Round != null && m_Round.DealID == _Args.DealID && m_Round.Type == _Args.Type)
			return;
		if (m_NextRounds.Any(_Round => _Round.DealID == _Args.DealID && _Round.Type == _Args.Type))
			return;

		QueueRound(_Args);
	}

	private void QueueRound(TCPokerRoundEventArgs _Args)
	{
		TCPokerRound round = CreateRound(_Args);
		if (round != null)
			m_NextRounds.Enqueue(round);
	}

	private TCPokerRound CreateRound(TCPokerRoundEventArgs _Args)
	{
		switch (_Args.Type)
		{
			case TCPokerRoundEventArgs.RoundType.Idle: return new TCPokerRoundIdle((TCPokerRoundIdleEventArgs)_Args, this);
			case TCPokerRoundEventArgs.RoundType.Bets: return new TCPokerRoundBets((TCPokerRoundBetsEventArgs)_Args, this);
			case TCPokerRoundEventArgs.RoundType.Decision: return new TCPokerRoundDecision((TCPokerRoundDecisionEventArgs)_Args, this);
			case TCPokerRoundEventArgs.RoundType.Result: return new TCPokerRoundResult((TCPokerRoundResultEventArgs)_Args, this);
			default: return null;
		}
	}

	private void StartRound(TCPokerRound _Round)
	{
		if (m_Round != null)
			m_Round.Stop();

		m_Round = _Round;
		if (ControlBar.IsNotNULL())
			ControlBar.UpdateButtons(Spectate ? TCPokerRoundEventArgs.RoundType.Idle : _Round.Type);
		m_Round.Start();
	}

	#endregion
}
