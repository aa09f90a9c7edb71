using System.Linq;
/// <summary>
/// Members are numbered 0 to 4 by position, so inserting one shifts every later value.
/// </summary>
public enum SBPokerBetType { ANT, LUCKY3, LUCKY6, FIRST, SECOND }
/// <summary>
/// Each table event has its own handler and args type.
/// </summary>
public delegate void SBPokerBetsConfirmedEventHandler(SBPokerBetsConfirmedEventArgs _Args);
public delegate void SBPokerCreateBetEventHandler(SBPokerCreateBetEventArgs _Args);
public delegate void SBPokerPlayerDecisionEventHandler(SBPokerPlayerDecisionEventArgs _Args);
public delegate void SBPokerPlayerJoinEventHandler(SBPokerPlayerJoinEventArgs _Args);
public delegate void SBPokerPlayerLeaveEventHandler(SBPokerPlayerLeaveEventArgs _Args);
public delegate void SBPokerRoundBetsEventHandler(SBPokerRoundBetsEventArgs _Args);
public delegate void SBPokerRoundDecisionEventHandler(SBPokerRoundDecisionEventArgs _Args);
public delegate void SBPokerRoundIdleEventHandler(SBPokerRoundIdleEventArgs _Args);
public delegate void SBPokerRoundResultEventHandler(SBPokerRoundResultEventArgs _Args);
/// <summary>
/// Stored as an int in the SB settings; its own order, apart from TCPokerScreenMode.
/// </summary>
public enum SBPokerScreenMode { LeftChat, RightChat, SplitButtons, CenterChat, CenterChatReflect, DownChat, OpenChat }

/// <summary>
/// The SB poker table: the scene's dealer, cells and chips, the seats (the local player as the
/// manual one), and the rounds the server's events open one after another (idle, bets, the two
/// decisions, result). It keeps the betting rules: an ante that places the first and second bets
/// of the same size, within the stake's limits and the player's money, and the lucky bets only
/// beside an ante.
/// </summary>
public class SBPoker : SceneTable, ChipsSystem.IChipInfoProvider
{
	public const int PLACES_COUNT = 3;
	private const int DEALER_PLACE_INDEX = -1;
	private const int CARDS_IN_HAND = 3;
	private const int COMMUNITY_CARDS = 2;
	private const int LUCKY6_COMMUNITY_CARDS = 3;

	#region Inspector Variables

	[UnityEngine.SerializeField] SBPokerDealer m_Dealer = null;
	[UnityEngine.SerializeField] SBPokerTableSetup m_TableSetup = null;
	[UnityEngine.SerializeField] SBPokerTableSetupAnimator m_TableAnimator = null;
	[UnityEngine.SerializeField] GUICameraSBPoker m_Camera = null;
	[UnityEngine.SerializeField] TCPokerSoundStore m_SoundStore = null;
	[UnityEngine.SerializeField] SBPokerCellsManager m_CellsManager = null;
	[UnityEngine.SerializeField] SBPokerBetsManager m_BetsManager = null;
	[UnityEngine.SerializeField] CardStore m_CardStore = null;
	[UnityEngine.SerializeField] GUICombinationFlagTCPoker[] m_CombinationFlags = null;

	#endregion

	#region Values

	private SBPokerRound m_Round;
	private readonly System.Collections.Generic.Queue<SBPokerRound> m_NextRounds = new System.Collections.Generic.Queue<SBPokerRound>();

	#endregion

	#region Properties

	public SBPokerDealer Dealer { get { return m_Dealer; } }
	public SBPokerDealerAnimator DealerAnimator { get; private set; }
	public SBPokerTableSetup TableSetup { get { return m_TableSetup; } }
	public SBPokerTableSetupAnimator TableAnimator { get { return m_TableAnimator; } }
	public new GUICameraSBPoker GUICamera { get { return m_Camera; } }
	public new TCPokerSoundStore SoundStore { get { return m_SoundStore; } }
	public SBPokerCellsManager CellsManager { get { return m_CellsManager; } }
	public SBPokerBetsManager BetsManager { get { return m_BetsManager; } }
	public GUICombinationFlagTCPoker[] PlayerCombinationFlags { get { return m_CombinationFlags; } }

	public ChipsSystem.TouchScreen Screen { get; private set; }
	public GUIPlayersAnimatorSBPoker GUIPlayersAnim { get; private set; }
	public GUIControlBarSBPoker ControlBar { get; private set; }
	public GUIBaloonControllerSBPoker BaloonController { get; private set; }
	public GUITutorialSBPoker Tutorial { get; private set; }
	public DealerChipTrayCollection2 DealerTrays { get; private set; }
	public PlayerCardHand[] PlayerCardHands { get; private set; }
	public PlayerCardHand DealerCardHand { get; private set; }

	public SBPokerSettings Settings { get { return SBPokerSettings.Instance; } }

	/// <summary>
	/// The round in play; null before the first round event.
	/// </summary>
	public SBPokerRound Round { get { return m_Round; } }

	public PlayerManualSBPoker ManualPlayer
	{
		get { return Players.OfType<PlayerManualSBPoker>().FirstOrDefault(_Player => !_Player.Leave); }
	}

	public bool Spectate
	{
		get { return Session == null || Session.Spectate || ManualPlayer == null; }
	}

	public SBPokerTableInfo SBPokerInfo { get { return Session != null ? Session.Table as SBPokerTableInfo : null; } }

	public SBPokerCategory Category { get { return SBPokerInfo != null ? SBPokerInfo.Category : null; } }

	/// <summary>
	/// The local player's best hand, as the chart shows it.
	/// </summary>
	public CardCombination PlayerCombination { get; private set; }
	public CardInfo[] PlayerCards { get; private set; } = new CardInfo[0];
	public event System.Action<CardCombination, CardInfo[]> PlayerCombinationUpdated;

	public override UnityEngine.Rect ChatButtonRect { get { return new UnityEngine.Rect(); } }

	#endregion

	#region Operations

	public static SBPokerCategory GetCategoryByID(string _CategoryID)
	{
		return DeskCategoriesGroup.SBPoker.GetCategoryByID(_CategoryID) as SBPokerCategory;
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
		DealerAnimator = gameObject.AddComponent<SBPokerDealerAnimator>();
		DealerAnimator.Init(this, m_Dealer, m_CardStore);
		CreateCardHands();

		foreach (GUICombinationFlagTCPoker flag in m_CombinationFlags)
			flag.Init();

		GUIPlayersAnim = GUIPlayersAnimatorSBPoker.Instantiate(this);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
		BaloonController = GUIBaloonControllerSBPoker.Instatiate(this);
		ControlBar = GUIControlBarSBPoker.Instantiate(this);
		Tutorial = GUITutorialSBPoker.Instantiate(this);
		if (!AppConfig.IS_HD)
			CreateChat(RectInLCS, false);

		foreach (PlayerInfo player in Session.Table.Players)
			SeatPlayer(player as SBPokerPlayerInfo, false);

		Subscribe();
		if (SBPokerInfo != null && SBPokerInfo.RoundArgs != null)
			QueueRound(SBPokerInfo.RoundArgs);
		if (Spectate)
			m_Camera.Spectate();
		IsInited = true;
	}

	public void StandupFromTable()
	{
		if (Spectate)
			return;

		GameClient.instance.Send(new Network.Packets.StandupSBPoker(Session.Table.ID, null, _Error => LogError(_Error), null));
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
	/// before the bets are confirmed. An ante places the first and second bets of the same size
	/// too, so it is allowed up to the stake's maximum and a third of the player's free money; a
	/// lucky bet up to the maximum once an ante stands. A reduced amount is allowed where the
	/// whole is not.
	/// </summary>
	public ChipsSystem.AvailableBet GetAvailableBet(ChipsSystem.PlayerAvatar _Player, SBPokerCell _Cell, long _Amount, SBPokerCell _FromCell)
	{
		PlayerManualSBPoker player = ManualPlayer;
		if (_Cell == null || player == null || BetsManager.GetPlayer(player.PlaceIndex) != _Player || !BetsOpen(player)
			|| _Cell.Type == SBPokerBetType.FIRST || _Cell.Type == SBPokerBetType.SECOND)
			return ChipsSystem.AvailableBet.INVALID;

		SBPokerBetSet bets = player.PlayerInfo.BetSet;
		long current = bets.GetBetAmount(_Cell.Type);
		long money = (long)player.Money;
		long maxBet = Category != null ? Category.MaxBet : long.MaxValue;

		if (_Cell.Type != SBPokerBetType.ANT && bets.GetBetAmount(SBPokerBetType.ANT) <= 0)
			return BetError(TCPokerBetResultError.ErrorType.ANTE_REQUIRED, "SBPOKER_ERROR_ANTE_REQUIRED");

		long allowed = System.Math.Min(_Amount, maxBet - current);
		if (allowed <= 0)
			return BetError(TCPokerBetResultError.ErrorType.LIMIT_REACHED, "SBPOKER_ERROR_LIMIT_REACHED");

		long free = _Cell.Type == SBPokerBetType.ANT ? money / 3 : money;
		if (free <= 0)
			return BetError(TCPokerBetResultError.ErrorType.NOT_ENOUGHT_MONEY, "SBPOKER_ERROR_NOT_ENOUGH_MONEY");

		return new ChipsSystem.AvailableBet(System.Math.Min(allowed, free));
	}

	/// <summary>
	/// The local player may take back his ante and lucky chips until the bets are confirmed; the
	/// ante stays while lucky bets stand beside it.
	/// </summary>
	public long GetCancelableBet(ChipsSystem.PlayerAvatar _Player, SBPokerCell _Cell)
	{
		PlayerManualSBPoker player = ManualPlayer;
		if (_Cell == null || player == null || BetsManager.GetPlayer(player.PlaceIndex) != _Player || !BetsOpen(player)
			|| _Cell.Type == SBPokerBetType.FIRST || _Cell.Type == SBPokerBetType.SECOND)
			return 0;

		SBPokerBetSet bets = player.PlayerInfo.BetSet;
		if (_Cell.Type == SBPokerBetType.ANT && (bets.GetBetAmount(SBPokerBetType.LUCKY3) > 0 || bets.GetBetAmount(SBPokerBetType.LUCKY6) > 0))
			return 0;

		return _Cell.ChipStack.GetTotalCostByOwner(_Player);
	}

	/// <summary>
	/// The player can afford the smallest bet of that kind: for the ante, the stake's minimum
	/// three times over (the first and second bets match it).
	/// </summary>
	public bool MinBetAvailable(PlayerSBPoker _Player, SBPokerBetType _BetType)
	{
		long minBet = Category != null ? Category.MinBet : 0;
		long needed = _BetType == SBPokerBetType.ANT ? 3 * minBet : minBet;
		return _Player.Money >= needed;
	}

	/// <summary>
	/// A whole set of bets (repeated or doubled) keeps to the rules: an ante of at least the
	/// stake's minimum, every bet within the maximum, and all of them within the player's money.
	/// </summary>
	public bool BetSetAvailable(PlayerSBPoker _Player, SBPokerBetSet _Bets)
	{
		long ante = _Bets.GetBetAmount(SBPokerBetType.ANT);
		if (ante <= 0)
			return false;

		long minBet = Category != null ? Category.MinBet : 0;
		long maxBet = Category != null ? Category.MaxBet : long.MaxValue;
		if (ante < minBet || _Bets.GetPositiveBets().Any(_Bet => _Bet.Amount > maxBet))
			return false;

		return _Bets.GetTotalBetAmount() <= _Player.Money;
	}

	public void ShowBetError(SBPokerCell _Cell, TCPokerBetResultError _Error)
	{
		if (_Cell != null && _Error != null)
			BaloonController.ShowErrorBaloon(_Cell.Position, UnityEngine.Vector3.up * 0.05f, _Error.Message);
	}

	private bool BetsOpen(PlayerManualSBPoker _Player)
	{
		return m_Round != null && m_Round.Type == SBPokerRoundEventArgs.RoundType.Bets && !_Player.PlayerInfo.Confirmed;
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

	public void ShowConfitmedBetBaloons(PlayerSBPoker _Player, SBPokerBetSet _Bets)
	{
		BaloonController.ShowConfirmedBetsBaloons(m_CellsManager.GetPlayerCells(_Player.PlaceIndex), _Bets, _Player.Info.IsAccount);
	}

	/// <summary>
	/// The tip points at the bet the current decision is about: the first bet, then the second.
	/// </summary>
	public void ShowDecisionTipBaloon(int _Place)
	{
		if (_Place < 0 || _Place >= m_TableSetup.PlayerPlaces.Length)
			return;

		SBPokerBetType bet = m_Round != null && m_Round.Type == SBPokerRoundEventArgs.RoundType.Decision2 ? SBPokerBetType.SECOND : SBPokerBetType.FIRST;
		BaloonController.ShowDecisionTipBaloon(m_TableSetup.PlayerPlaces[_Place].BetBaloonPoints[bet]);
	}

	public void HideDecisionTipBaloon()
	{
		BaloonController.HideDecisionTipBaloon();
	}

	/// <summary>
	/// The hand the server rated for the seat, when its cards are known.
	/// </summary>
	public bool TryGetWinnerCombination(PlayerSBPoker _Player, out CardCombination _Combination, out CardInfo[] _Cards)
	{
		TCPokerHandInfo hand = _Player != null ? _Player.PlayerInfo.Hand : null;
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

	public void ShowPlayerCombination(PlayerSBPoker _Player, bool _Highlight)
	{
		CardCombination combination;
		CardInfo[] cards;
		if (TryGetWinnerCombination(_Player, out combination, out cards) && combination != CardCombination.None)
			m_CombinationFlags[_Player.PlaceIndex].ShowText(combination.ToLocalizedName(), _Highlight);
	}

	public void HidePlayerCombination(PlayerSBPoker _Player)
	{
		m_CombinationFlags[_Player.PlaceIndex].HideText();
	}

	#endregion

	#region Hand flow

	/// <summary>
	/// Brings the cards on the table in line with the hand: deals the seats of the hand and the
	/// community cards (a third one when a lucky six is bet) if none lie yet, then turns the
	/// community cards the server has shown; with _OpenPlayerCards the seats show their cards
	/// too. _OnDealt runs when the cards lie on the table, _OnFinish when all is done.
	/// </summary>
	public void UpdateCards(System.Action _OnDealt, System.Action _OnFinish, bool _OpenPlayerCards)
	{
		System.Action open = () =>
		{
			if (_OnDealt != null)
				_OnDealt();

			OpenCommunityCards();
			if (_OpenPlayerCards)
			{
				foreach (PlayerSBPoker player in Players.OfType<PlayerSBPoker>().Where(_Player => _Player.PlayerInfo.Active))
					player.OpenCards();
			}
			DealerAnimator.WaitForActionsEnds(() =>
			{
				if (_OnFinish != null)
					_OnFinish();
			});
		};

		if (DealerCardHand.CardsCount > 0)
		{
			open();
			return;
		}

		PlayerSBPoker[] players = Players.OfType<PlayerSBPoker>().Where(_Player => _Player.PlayerInfo.Active).OrderBy(_Player => _Player.PlaceIndex).ToArray();
		bool lucky6 = players.Any(_Player => _Player.PlayerInfo.BetSet != null && _Player.PlayerInfo.BetSet.GetBetAmount(SBPokerBetType.LUCKY6) > 0);
		int packColor = SBPokerInfo != null ? SBPokerInfo.CardsPackColor : 0;

		DealerAnimator.DealCards(
			players.Select(_Player => (System.Func<DealCardsInfo>)(() => new DealCardsInfo(_Player.PlayerCardHand, HandCards(_Player.PlayerInfo.Hand)))).ToArray(),
			() => new DealCardsInfo(DealerCardHand, new CardInfo[lucky6 ? LUCKY6_COMMUNITY_CARDS : COMMUNITY_CARDS]),
			CardBackStyle(packColor),
			open);
	}

	/// <summary>
	/// Every seat of the hand shows its cards, is paid on its winning cells and loses the others
	/// to the dealer; _OnFinish runs when all seats are done.
	/// </summary>
	public void Payout(SBPokerRewardInfo[] _Rewards, System.Action _OnFinish)
	{
		int pending = 1;
		System.Action done = () =>
		{
			if (--pending == 0 && _OnFinish != null)
				_OnFinish();
		};

		foreach (SBPokerRewardInfo reward in _Rewards ?? new SBPokerRewardInfo[0])
		{
			PlayerSBPoker player = GetPlayerByID<PlayerSBPoker>(reward.PlayerID);
			if (player == null || !player.InGame())
				continue;

			pending++;
			Payout(player, reward, done);
		}
		done();
	}

	/// <summary>
	/// Clears the last hand from the table: seats, balloons, combination and won stacks, then the
	/// cards go back to the dealer.
	/// </summary>
	public void ClearTable(System.Action _OnFinish)
	{
		foreach (PlayerSBPoker player in Players.OfType<PlayerSBPoker>())
			player.Reset();

		BaloonController.RemoveAllBaloons(false);
		SetPlayerCombination(CardCombination.None, new CardInfo[0]);
		m_CellsManager.UtilizeAllWonStacks();
		DealerAnimator.ResetCards(PlayerCardHands, DealerCardHand, _OnFinish);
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

	/// <summary>
	/// Turns, one after the other, the community cards whose values the server has sent and that
	/// still lie face down.
	/// </summary>
	private void OpenCommunityCards()
	{
		CardInfo[] shown = SBPokerInfo != null && SBPokerInfo.DealerHand != null && SBPokerInfo.DealerHand.Cards != null ? SBPokerInfo.DealerHand.Cards : new CardInfo[0];
		for (int i = 0; i < shown.Length && i < DealerCardHand.CardsCount; i++)
		{
			Card card = DealerCardHand.GetCard(i);
			if (shown[i] != null && card != null && card.Info == null)
				DealerAnimator.OpenCard(DealerCardHand, shown[i], i);
		}
	}

	/// <summary>
	/// The main win is shared by the ante, first and second bets still standing, in proportion to
	/// them; the lucky bonuses pay their own cells.
	/// </summary>
	private void Payout(PlayerSBPoker _Player, SBPokerRewardInfo _Reward, System.Action _OnFinish)
	{
		ChipsSystem.PlayerAvatar avatar = _Player.PlayerAvatar;
		SBPokerBetSet bets = _Player.PlayerInfo.BetSet;
		System.Collections.Generic.List<SBPokerDealerPayoutAction.PayoutInfo> wins = new System.Collections.Generic.List<SBPokerDealerPayoutAction.PayoutInfo>();
		System.Collections.Generic.List<SBPokerCell> lost = new System.Collections.Generic.List<SBPokerCell>();

		long mainWin = _Reward.AntReward != null ? _Reward.AntReward.Amount : 0;
		long mainBets = bets.GetBetAmount(SBPokerBetType.ANT) + bets.GetBetAmount(SBPokerBetType.FIRST) + bets.GetBetAmount(SBPokerBetType.SECOND);

		foreach (SBPokerCell cell in m_CellsManager.GetPlayerCells(_Player.PlaceIndex))
		{
			long bet = bets.GetBetAmount(cell.Type);
			long won;
			switch (cell.Type)
			{
				case SBPokerBetType.LUCKY3: won = _Reward.Lucky3 != null ? _Reward.Lucky3.Amount : 0; break;
				case SBPokerBetType.LUCKY6: won = _Reward.Lucky6 != null ? _Reward.Lucky6.Amount : 0; break;
				default: won = mainBets > 0 ? mainWin * bet / mainBets : 0; break;
			}

			if (won > 0)
				wins.Add(new SBPokerDealerPayoutAction.PayoutInfo(cell, won));
			else if (bet > 0)
				lost.Add(cell);
		}

		_Player.OpenCards();
		if (lost.Count > 0)
			DealerAnimator.StoreChips(avatar, lost.ToArray());
		if (wins.Count > 0)
		{
			_Player.EnableWinnerEffect();
			DealerAnimator.Payout(avatar, wins.ToArray());
			avatar.WaitForActionsEnds(() => _Player.TakeWin(wins.Select(_Win => _Win.Cell).ToArray(), _Reward.GetTotalAmount(), 0f, _OnFinish));
		}
		else
		{
			avatar.WaitForActionsEnds(_OnFinish);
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
	private PlayerSBPoker SeatPlayer(SBPokerPlayerInfo _Info, bool _Created)
	{
		if (_Info == null || _Info.Place < 0 || _Info.Place >= PlayerCardHands.Length || GetPlayerByPlace<PlayerSBPoker>(_Info.Place) != null)
			return null;

		UnityEngine.GameObject seat = new UnityEngine.GameObject("Player" + _Info.Place);
		seat.transform.parent = transform;
		PlayerSBPoker player = _Info.IsAccount ? (PlayerSBPoker)seat.AddComponent<PlayerManualSBPoker>() : seat.AddComponent<PlayerHostSBPoker>();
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
		EventSink.SBPokerPlayerJoin += EventSink_PlayerJoin;
		EventSink.SBPokerPlayerLeave += EventSink_PlayerLeave;
		EventSink.SBPokerRoundIdle += EventSink_Round;
		EventSink.SBPokerRoundBets += EventSink_Round;
		EventSink.SBPokerRoundDecision += EventSink_Round;
		EventSink.SBPokerRoundResult += EventSink_Round;
	}

	private void Unsubscribe()
	{
		EventSink.SBPokerPlayerJoin -= EventSink_PlayerJoin;
		EventSink.SBPokerPlayerLeave -= EventSink_PlayerLeave;
		EventSink.SBPokerRoundIdle -= EventSink_Round;
		EventSink.SBPokerRoundBets -= EventSink_Round;
		EventSink.SBPokerRoundDecision -= EventSink_Round;
		EventSink.SBPokerRoundResult -= EventSink_Round;
	}

	private void EventSink_PlayerJoin(SBPokerPlayerJoinEventArgs _Args)
	{
		if (this.CheckEvent(_Args))
			SeatPlayer(_Args.Player as SBPokerPlayerInfo, true);
	}

	/// <summary>
	/// The account leaving the table closes it; anybody standing up only frees the seat.
	/// </summary>
	private void EventSink_PlayerLeave(SBPokerPlayerLeaveEventArgs _Args)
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
	private void EventSink_Round(SBPokerRoundEventArgs _Args)
	{
		if (!this.CheckEvent(_Args))
			return;

		if (m_Round != null && m_Round.DealID == _Args.DealID && m_Round.Type == _Args.Type)
			return;
		if (m_NextRounds.Any(_Round => _Round.DealID == _Args.DealID && _Round.Type == _Args.Type))
			return;

		QueueRound(_Args);
	}

	private void QueueRound(SBPokerRoundEventArgs _Args)
	{
		SBPokerRound round = CreateRound(_Args);
		if (round != null)
			m_NextRounds.Enqueue(round);
	}

	private SBPokerRound CreateRound(SBPokerRoundEventArgs _Args)
	{
		switch (_Args.Type)
		{
			case SBPokerRoundEventArgs.RoundType.Idle: return new SBPokerRoundIdle((SBPokerRoundIdleEventArgs)_Args, this);
			case SBPokerRoundEventArgs.RoundType.Bets: return new SBPokerRoundBets((SBPokerRoundBetsEventArgs)_Args, this);
			case SBPokerRoundEventArgs.RoundType.Decision1:
			case SBPokerRoundEventArgs.RoundType.Decision2: return new SBPokerRoundDecision((SBPokerRoundDecisionEventArgs)_Args, this);
			case SBPokerRoundEventArgs.RoundType.Result: return new SBPokerRoundResult((SBPokerRoundResultEventArgs)_Args, this);
			default: return null;
		}
	}

	private void StartRound(SBPokerRound _Round)
	{
		if (m_Round != null)
			m_Round.Stop();

		m_Round = _Round;
		if (ControlBar.IsNotNULL())
			ControlBar.UpdateButtons(Spectate ? SBPokerRoundEventArgs.RoundType.Idle : _Round.Type);
		m_Round.Start();
	}

	#endregion
}
