using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network;
using UnityEngine;

/// <summary>
/// A hold'em or Omaha table driven by the server's poker events: it keeps the desk state, seats
/// the players that enter, shows their stakes, cards and timers, deals the board, gathers the pots
/// and shows the winners. Subclasses add the table's own rules (sit-out, rebuy, tournaments) by
/// overriding the EventSink_* handlers and calling the base first.
/// </summary>
public abstract class PokerEventBased : PokerBase
{
    #region Constants

    /// <summary>
    /// Size of a seat's stake label and of the pot label.
    /// </summary>
    public static readonly Vector2 StakeSize = new Vector2(110f, 30f);

    /// <summary>
    /// Seconds the winners stay highlighted before the table is cleaned for the next hand.
    /// </summary>
    protected const float SHOW_WINNERS_TIME = 3f;

    #endregion

    #region Variables

    protected bool m_IsNewHand;

    private UILabel m_PotLabel;
    private UIText m_InfoLabel;
    private Coroutine m_ShowWinners;

    #endregion

    #region Properties

    /// <summary>
    /// The desk as the server last described it (observe reply or new-hand state).
    /// </summary>
    public PokerTableState State { get; protected set; }

    public GUIPlayersAnimatorPoker PlayersAnimator { get; private set; }

    public UIBoardCards BoardCards { get; private set; }

    public UINode UIRootForPlayers { get; private set; }

    public List<UIPokerPlace> PokerPlaces { get; private set; } = new List<UIPokerPlace>();

    /// <summary>
    /// The local player's seat, null while spectating.
    /// </summary>
    public PlayerManualPoker ManualPlayer
    {
        get { return Players.OfType<PlayerManualPoker>().FirstOrDefault(); }
    }

    public PlayerPoker[] PokerPlayers
    {
        get { return Players.OfType<PlayerPoker>().ToArray(); }
    }

    /// <summary>
    /// Gifts are sent from the seats only at a real table.
    /// </summary>
    public virtual bool EnableGiftButtons
    {
        get { return !Replay && !IsTutorial; }
    }

    /// <summary>
    /// True while the cards of the current hand have been dealt to the seats.
    /// </summary>
    public bool CardsReceived { get; private set; }

    #endregion

    #region TableBase overrides

    protected override void DoAwake()
    {
        base.DoAwake();

        EventSink.GameStarted += EventSink_GameStarted;
        EventSink.NewHand += EventSink_NewHand;
        EventSink.PlayerEnterGame += EventSink_PlayerEnterGame;
        EventSink.PlayerLeaveGame += EventSink_PlayerLeaveGame;
        EventSink.PlayerReturned += EventSink_PlayerReturned;
        EventSink.PlayerSitOut += EventSink_PlayerSitOut;
        EventSink.PlayerStake += EventSink_PlayerStake;
        EventSink.Call += EventSink_Call;
        EventSink.Raise += EventSink_Raise;
        EventSink.Bet += EventSink_Bet;
        EventSink.Fold += EventSink_Fold;
        EventSink.Check += EventSink_Check;
        EventSink.Ante += EventSink_Ante;
        EventSink.SmallBlind += EventSink_SmallBlind;
        EventSink.BigBlind += EventSink_BigBlind;
        EventSink.CardTransferRequest += EventSink_CardTransferRequest;
        EventSink.CardsReady += EventSink_CardsReady;
        EventSink.PokerStage += EventSink_PokerStage;
        EventSink.ChangeCard += EventSink_ChangeCard;
        EventSink.FlipCardPrivate += EventSink_FlipCardPrivate;
        EventSink.PlayerCards += EventSink_PlayerCards;
        EventSink.CollectPot += EventSink_CollectPot;
        EventSink.GameEnded += EventSink_GameEnded;
        EventSink.AmountChanged += EventSink_AmountChanged;
        EventSink.PlayerPhaseChanged += EventSink_PlayerPhaseChanged;
        EventSink.GameSuspended += EventSink_GameSuspended;
        EventSink.MTTWaitForStart += EventSink_MTTWaitForStart;
        EventSink.MTTWaitForTransfer += EventSink_MTTWaitForTransfer;
        EventSink.MTTWaitForSecondTable += EventSink_MTTWaitForSecondTable;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        EventSink.GameStarted -= EventSink_GameStarted;
        EventSink.NewHand -= EventSink_NewHand;
        EventSink.PlayerEnterGame -= EventSink_PlayerEnterGame;
        EventSink.PlayerLeaveGame -= EventSink_PlayerLeaveGame;
        EventSink.PlayerReturned -= EventSink_PlayerReturned;
        EventSink.PlayerSitOut -= EventSink_PlayerSitOut;
        EventSink.PlayerStake -= EventSink_PlayerStake;
        EventSink.Call -= EventSink_Call;
        EventSink.Raise -= EventSink_Raise;
        EventSink.Bet -= EventSink_Bet;
        EventSink.Fold -= EventSink_Fold;
        EventSink.Check -= EventSink_Check;
        EventSink.Ante -= EventSink_Ante;
        EventSink.SmallBlind -= EventSink_SmallBlind;
        EventSink.BigBlind -= EventSink_BigBlind;
        EventSink.CardTransferRequest -= EventSink_CardTransferRequest;
        EventSink.CardsReady -= EventSink_CardsReady;
        EventSink.PokerStage -= EventSink_PokerStage;
        EventSink.ChangeCard -= EventSink_ChangeCard;
        EventSink.FlipCardPrivate -= EventSink_FlipCardPrivate;
        EventSink.PlayerCards -= EventSink_PlayerCards;
        EventSink.CollectPot -= EventSink_CollectPot;
        EventSink.GameEnded -= EventSink_GameEnded;
        EventSink.AmountChanged -= EventSink_AmountChanged;
        EventSink.PlayerPhaseChanged -= EventSink_PlayerPhaseChanged;
        EventSink.GameSuspended -= EventSink_GameSuspended;
        EventSink.MTTWaitForStart -= EventSink_MTTWaitForStart;
        EventSink.MTTWaitForTransfer -= EventSink_MTTWaitForTransfer;
        EventSink.MTTWaitForSecondTable -= EventSink_MTTWaitForSecondTable;
    }

    /// <summary>
    /// Once the screen and the control bar are built, the board is laid out for the table's
    /// screen mode.
    /// </summary>
    protected override void DoStart()
    {
        base.DoStart();
        InvokeScreenModeChanged();
    }

    /// <summary>
    /// Builds the table for the observed desk state: the session and state are set before the
    /// base builds the node tree, because the places and the table art read them.
    /// </summary>
    public virtual void Initialize(GameID _GameID, Session _Session, PokerTableState _State, bool _CreateControls = true)
    {
        Session = _Session;
        State = _State;

        base.Initialize(_GameID, _CreateControls);
    }

    protected override void CreateCommonUI()
    {
        base.CreateCommonUI();

        // The places, the players and the action bar lie round the board's origin, which the
        // screen layout puts at the table's centre: the roots that hold them are centred there
        // too, so that touches reach the seats all round the table.
        foreach (UINode root in new[] { m_RootForBoard, m_RootForBoardBackground, m_RootForPokerPlaces })
        {
            root.RectInLCS = new Rect(-root.RectInLCS.size / 2f, root.RectInLCS.size);
        }

        if (UIRootForPlayers.IsNULL())
        {
            UIRootForPlayers = UINode.Create(m_RootForBoard, "Players", m_RootForBoard.RectInLCS);
            PlayersAnimator = GUIPlayersAnimatorPoker.Instantiate(this);
        }
        PlayersAnimator.Init(PokerPlaces);

        if (BoardCards.IsNULL())
        {
            BoardCards = UIBoardCards.Create(m_RootForBoardCards, this, new Vector2(0f, -35f));
        }

        if (m_PotLabel.IsNULL())
        {
            UIStyle potStyle = AppConfig.IS_HD ? UIRender.GetStyle("pot_back_left_hd") : UIRender.GetStyle("pot_back_left");
            m_PotLabel = UILabel.Create(m_RootForBoardPot, "PotLabel", new Rect(-StakeSize.x / 2f, -StakeSize.y * 2f, StakeSize.x, StakeSize.y), string.Empty, potStyle);
        }
        UpdatePotLabel(State != null ? State.TableMoney : 0d);
    }

    /// <summary>
    /// One place per seat of the desk, round the table in layout order, so a five-seat desk
    /// uses places 0, 2, 4, 6 and 8 for its seats 0 to 4.
    /// </summary>
    protected override void CreateAndInitPokerPlaces()
    {
        FreePokerPlaces();

        int[] seats = State != null ? State.SeatPlaces : new int[0];
        List<int> layout = PokerTableInfo.GetSeatIndices(seats.Length);
        PlacePositionConfig[] positions = DefaultPositions;

        for (int i = 0; i < seats.Length && i < layout.Count; i++)
        {
            UIPokerPlace place = positions[layout[i]].CreatePlace(m_RootForPokerPlaces, seats, i, this, Replay);
            place.ShowChair();
            PokerPlaces.Add(place);
        }
    }

    /// <summary>
    /// Brings the seats in line with State: removes the players who are gone, seats those who are
    /// new and refreshes the stakes, money, dealer and board of a hand in progress.
    /// </summary>
    protected virtual void UpdateTable(bool _Created)
    {
        if (State == null)
        {
            return;
        }

        foreach (PlayerPoker player in PokerPlayers)
        {
            if (!State.Players.Any(_Info => _Info.ID == player.Info.ID))
            {
                UnitializeAndRemovePlayer(player);
            }
        }

        foreach (PokerPlayerInfo info in State.Players)
        {
            PlayerPoker player = GetPlayerByID<PlayerPoker>(info.ID);
            if (player == null)
            {
                player = CreatePlayer(info, _Created);
            }
            else
            {
                player.Info.CopyFrom(info);
                player.Money = info.DAmount;
            }

            PlayersAnimator.SetStake(player.PlaceIndex, info.Stake);
            if (State.GameInProgress && !info.Folded && !info.IsAccount)
            {
                PlayersAnimator.DealPocketCards(player.PlaceIndex, false);
            }
        }

        if (State.Dealer >= 0)
        {
            PlayersAnimator.SetDealer(State.Dealer);
        }

        BoardCards.DeleteAllCards(false);
        if (State.Cards != null && State.Cards.Length > 0)
        {
            BoardCards.CreateCards(State.Cards);
        }
        UpdatePotLabel(State.TableMoney);
    }

    public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
    {
        if (_Player == null || _Player.Leave || _Player.Info == null || PlayersAnimator.IsNULL())
        {
            return false;
        }

        GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_Player.Info.ID);
        if (view.IsNULL())
        {
            return false;
        }

        _Rect = view.RectInWCS;
        return true;
    }

    public override UINode GetGiftView(ulong _PlayerID)
    {
        GUIPlayerViewPortraitPoker view = PlayersAnimator.IsNotNULL() ? PlayersAnimator.GetPlayerView(_PlayerID) : null;
        return view.IsNULL() ? null : view.GiftView;
    }

    /// <summary>
    /// Shows the oldest queued chat notification whose place is free. A seated player's line shows
    /// in the bubble above his seat and his sticker above his avatar, once the bubble or sticker
    /// before it has gone. Anyone else's line goes to the free-chat bubble once the previous one has
    /// gone; while the chat itself is open those are dropped, as the chat shows them.
    /// </summary>
    protected override void LoadMessage()
    {
        ChatText text = DequeueChatMessage(IsSeatFreeFor);
        if (text != null)
        {
            if (text.StickerID >= 0)
            {
                PlayersAnimator.GetPlayerView(text.PlayerID).ShowStickerAboveAvatar(StickersManager.GetSticker(text.StickerID));
            }
            else
            {
                GetPlayerByID(text.PlayerID).ChatView.ProcessMessage(text);
            }
            return;
        }

        if (GUIFreeChatMsg.IsNULL() || GUIFreeChatMsg.Active)
        {
            return;
        }

        text = DequeueChatMessage(_Text => GetPlayerByID(_Text.PlayerID) == null);
        if (text != null && (ScreenAnimator.IsNULL() || !ScreenAnimator.IgnoreFreeChatNotification))
        {
            GUIFreeChatMsg.ProcessMessage(text);
        }
    }

    /// <summary>
    /// The line's sender is seated and his seat shows neither a bubble nor a sticker now; a sticker
    /// also needs his seat's view and a sticker of that ID in the pack.
    /// </summary>
    private bool IsSeatFreeFor(ChatText _Text)
    {
        PlayerBase player = GetPlayerByID(_Text.PlayerID);
        if (player == null || player.ChatView.IsNULL() || player.ChatView.SyncObject.Locked)
        {
            return false;
        }

        return _Text.StickerID < 0 || (PlayersAnimator.GetPlayerView(_Text.PlayerID).IsNotNULL() && StickersManager.GetSticker(_Text.StickerID) != null);
    }

    #endregion

    #region Players

    /// <summary>
    /// The account gets the manual seat, everyone else a host seat that shows the server's moves.
    /// </summary>
    protected PlayerPoker CreatePlayer(PokerPlayerInfo _Info, bool _Created)
    {
        PlayerPoker player = _Info.IsAccount
            ? (PlayerPoker)Utility.CreateObject<PlayerManualPoker>(transform, "Player_" + _Info.Place)
            : Utility.CreateObject<PlayerHostPoker>(transform, "Player_" + _Info.Place);

        player.Initialize(this, _Info, _Created);
        AddPlayer(player);
        return player;
    }

    protected void UnitializeAndRemovePlayer(PlayerPoker _Player)
    {
        if (_Player == null)
        {
            return;
        }

        _Player.Unitialize();
        RemovePlayer(_Player);
        Destroy(_Player.gameObject);
    }

    public PlayerPoker GetPlayer(int _Place)
    {
        return GetPlayerByPlace<PlayerPoker>(_Place);
    }

    public bool IsMyPlace(int _Place)
    {
        PlayerManualPoker manual = ManualPlayer;
        return manual != null && manual.PlaceIndex == _Place;
    }

    protected void FreePokerPlaces()
    {
        foreach (UIPokerPlace place in PokerPlaces)
        {
            if (place.IsNotNULL())
            {
                place.Remove();
            }
        }
        PokerPlaces.Clear();
    }

    #endregion

    #region Board

    protected void UpdatePotLabel(double _Pot)
    {
        if (m_PotLabel.IsNULL())
        {
            return;
        }

        m_PotLabel.Text = _Pot > 0d ? Utility.ToDisplayCurrencyString(_Pot, true, false, true, true) : string.Empty;
        m_PotLabel.gameObject.SetActive(_Pot > 0d);
    }

    protected void SetCardsReceived(bool _Received)
    {
        CardsReceived = _Received;
    }

    public void LogPokerEvent(GameEventArgs _Args, string _Message)
    {
        Log(_Args.GetType().Name + ": " + _Message);
    }

    /// <summary>
    /// A line over the board while the table waits (for players, or for a tournament move).
    /// </summary>
    protected void ShowInfoLabel(string _Text)
    {
        RemoveInfoLabel();
        m_InfoLabel = UIText.Create(m_RootForBoardCards, "info_label", new Rect(-200f, -StakeSize.y, 400f, StakeSize.y), _Text, UIRender.GetStyle("blurred_loader_text"));
    }

    protected void RemoveInfoLabel()
    {
        if (m_InfoLabel.IsNotNULL())
        {
            m_InfoLabel.Remove();
        }
        m_InfoLabel = null;
    }

    /// <summary>
    /// Ends the hand on screen: stakes and pocket cards go, the board is cleared, the pot is
    /// emptied and the combination label is reset.
    /// </summary>
    protected virtual void CleanupTable()
    {
        foreach (PlayerPoker player in PokerPlayers)
        {
            player.Stake = 0d;
            player.State = string.Empty;
            GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(player.PlaceIndex);
            if (view.IsNotNULL())
            {
                view.DeletePlayerStake();
                view.DeletePlayerCards(false);
                view.ResetToDefaultState();
            }

            PokerPlayerInfo info = player.Info as PokerPlayerInfo;
            if (info != null)
            {
                info.Folded = false;
                info.Stake = 0d;
            }
        }

        BoardCards.DeleteAllCards(true);
        ResetCardCombination();
        if (State != null)
        {
            State.TableMoney = 0d;
        }
        UpdatePotLabel(0d);
        SetCardsReceived(false);
        m_GameEndedPhase = false;
    }

    private IEnumerator ShowWinnersCoroutine()
    {
        yield return new WaitForSeconds(SHOW_WINNERS_TIME);
        m_ShowWinners = null;
        ShowWinnersCoroutineDone();
    }

    /// <summary>
    /// The winners have been shown; the table is made ready for the next hand.
    /// </summary>
    protected virtual void ShowWinnersCoroutineDone()
    {
        CleanupTable();
    }

    #endregion

    #region EventSink handlers

    protected virtual void EventSink_GameStarted(GameStartedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (m_ShowWinners != null)
        {
            // A new game cuts the winners' display short.
            StopCoroutine(m_ShowWinners);
            m_ShowWinners = null;
            ShowWinnersCoroutineDone();
        }

        m_GameEndedPhase = false;
        m_GameSuspendPhase = false;
        RemoveInfoLabel();
        PlayersAnimator.SetDealer(_Args.Dealer);
    }

    protected virtual void EventSink_GameSuspended(GameSuspendedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        m_GameSuspendPhase = true;
        ShowInfoLabel(Language.Get(IsTournament ? "POKER_PANEL_WAIT_FOR_ALL_PLAYERS" : "POKER_PANEL_WAIT_FOR_NEXT_HAND"));
    }

    protected virtual void EventSink_MTTWaitForStart(MTTWaitForStartEventArgsPrivate _Args)
    {
        if (this.CheckEvent(_Args))
        {
            ShowInfoLabel(Language.Get("TOURNAMENT_SUCCESS_REGISTRATION_WAIT"));
        }
    }

    protected virtual void EventSink_MTTWaitForTransfer(MTTWaitForTransferEventArgs _Args)
    {
        if (this.CheckEvent(_Args))
        {
            ShowInfoLabel(Language.Get("TOURNAMENT_MTT_WAIT_FOR_TRANSFER"));
        }
    }

    protected virtual void EventSink_MTTWaitForSecondTable(MTTWaitForSecondTableEventArgs _Args)
    {
        if (this.CheckEvent(_Args))
        {
            ShowInfoLabel(Language.Get("TOURNAMENT_MTT_WAIT_FOR_TRANSFER"));
        }
    }

    protected virtual void EventSink_NewHand(NewHandEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        m_IsNewHand = true;
        if (_Args.State != null)
        {
            State = _Args.State;
        }
    }

    protected virtual void EventSink_PlayerEnterGame(PlayerEnterGameEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || _Args.Player == null)
        {
            return;
        }

        State.Players.RemoveAll(_Info => _Info.Place == _Args.Player.Place || _Info.ID == _Args.Player.ID);
        State.Players.Add(_Args.Player);

        PlayerPoker seated = GetPlayerByID<PlayerPoker>(_Args.Player.ID) ?? GetPlayer(_Args.Player.Place);
        UnitializeAndRemovePlayer(seated);
        CreatePlayer(_Args.Player, false);
    }

    protected virtual void EventSink_PlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        bool wasMine = IsMyPlace(_Args.Who);
        State.Players.RemoveAll(_Info => _Info.Place == _Args.Who);
        UnitializeAndRemovePlayer(GetPlayer(_Args.Who));
        if (wasMine)
        {
            Session.Spectate = true;
        }
    }

    protected virtual void EventSink_PlayerSitOut(PlayerSitOutEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || IsMyPlace(_Args.Who))
        {
            // The local player's sit-out is started by the SITOUT reply.
            return;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player != null)
        {
            ((PokerPlayerInfo)player.Info).SitOut = true;
            GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_Args.Who);
            if (view.IsNotNULL())
            {
                view.StartTimeout(_Args.Time, -1);
            }
        }
    }

    protected virtual void EventSink_PlayerReturned(PlayerReturnedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player == null)
        {
            return;
        }

        ((PokerPlayerInfo)player.Info).SitOut = false;
        PlayersAnimator.EndTimeout(_Args.Who);
        if (player is PlayerManualPoker)
        {
            ((PlayerManualPoker)player).SetPhase(PokerPlayerPhase.StandBy);
        }
    }

    /// <summary>
    /// Status 1 opens a seat's turn with its timer; any other status closes it.
    /// </summary>
    protected virtual void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED)
        {
            PlayersAnimator.StartTimeout(_Args.Who, Mathf.CeilToInt(_Args.Time));
        }
        else
        {
            PlayersAnimator.EndStakeTimeout(_Args.Who);
        }
    }

    protected virtual void EventSink_Call(CallEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_CALL", "PostBet");
    }

    protected virtual void EventSink_Raise(RaiseEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_RAISE", "PostRaise");
    }

    protected virtual void EventSink_Bet(BetEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_BET", "PostBet");
    }

    protected virtual void EventSink_Check(CheckEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_CHECK", "PlayerCheck");
    }

    protected virtual void EventSink_Ante(AnteEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_ANTE", "PostBet");
    }

    protected virtual void EventSink_SmallBlind(SmallBlindEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_SMALL_BLIND", "PostBet");
    }

    protected virtual void EventSink_BigBlind(BigBlindEventArgs _Args)
    {
        OnPlayerAction(_Args, "POKER_PLAYER_BIG_BLIND", "PostBet");
    }

    /// <summary>
    /// A fold also takes the seat's pocket cards off the table.
    /// </summary>
    protected virtual void EventSink_Fold(FoldEventArgs _Args)
    {
        if (!OnPlayerAction(_Args, "POKER_PLAYER_FOLD", "PostFold"))
        {
            return;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player != null)
        {
            ((PokerPlayerInfo)player.Info).Folded = true;
            PlayersAnimator.HidePocketCards(_Args.Who, true);
        }
    }

    protected virtual void EventSink_CardTransferRequest(CardTransferRequestEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED)
        {
            PlayersAnimator.StartTimeout(_Args.Who, Mathf.CeilToInt(State.Time));
        }
        else
        {
            PlayersAnimator.EndStakeTimeout(_Args.Who);
        }
    }

    protected virtual void EventSink_PlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        // Leaving the turn stops the local timer even before the server's move arrives.
        if (_Args.PrevPhase == PokerPlayerPhase.DoingStake && _Args.NewPhase != PokerPlayerPhase.DoingStake && ManualPlayer != null)
        {
            PlayersAnimator.EndStakeTimeout(ManualPlayer.PlaceIndex);
        }
    }

    /// <summary>
    /// The seats listed get their pocket cards; the local seat's faces come with the private
    /// cards event.
    /// </summary>
    protected virtual void EventSink_CardsReady(CardsReadyEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || _Args.Places == null)
        {
            return;
        }

        foreach (int place in _Args.Places)
        {
            PlayersAnimator.DealPocketCards(place, true);
        }
        SetCardsReceived(true);
    }

    protected virtual void EventSink_PokerStage(PokerStageEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || _Args.Cards == null)
        {
            return;
        }

        // Flop, turn and river each add the cards after those open on the board (the board
        // holds a closed slot for each of its cards).
        int first = BoardCards.Cards.Count(_Card => _Card.State == UIPokerCard.CardState.Shown || _Card.State == UIPokerCard.CardState.Showing);
        for (int i = 0; i < _Args.Cards.Length; i++)
        {
            BoardCards.CreateCard(first + i, _Args.Cards[i], i * UIBoardCards.CARD_ANIM_DELAY);
        }
        SoundStore.PlaySfx2D("NewCard", -1f, true);
    }

    protected virtual void EventSink_ChangeCard(ChangeCardEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || _Args.Card == null)
        {
            return;
        }

        BoardCards.ChangeCard(_Args.Card, _Args.Position);
    }

    protected virtual void EventSink_FlipCardPrivate(FlipCardEventArgsPrivate _Args)
    {
        if (!this.CheckEvent(_Args) || ManualPlayer == null)
        {
            return;
        }

        ManualPlayer.FlipCard(_Args.Card, _Args.Position);
    }

    /// <summary>
    /// The local seat's best hand feeds the combination label and the chart.
    /// </summary>
    protected virtual void EventSink_PlayerCards(CardsCombinationEventArgs _Args)
    {
        if (!this.CheckEvent(_Args) || !IsMyPlace(_Args.Who))
        {
            return;
        }

        SetCardCombination(_Args.Combination, _Args.Cards);
    }

    /// <summary>
    /// The betting round is over: every stake moves into the pot.
    /// </summary>
    protected virtual void EventSink_CollectPot(CollectPotEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        Rect potRect = m_PotLabel.IsNotNULL() ? m_PotLabel.RectInWCS : m_RootForBoardPot.RectInWCS;
        foreach (PlayerPoker player in PokerPlayers)
        {
            GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(player.PlaceIndex);
            if (view.IsNotNULL())
            {
                view.FinishBetRound(potRect);
            }
            player.Stake = 0d;
            ((PokerPlayerInfo)player.Info).Stake = 0d;
        }

        State.TableMoney = _Args.Pots != null ? _Args.Pots.Sum(_Pot => _Pot.Value) : State.TableMoney;
        UpdatePotLabel(State.TableMoney);
    }

    /// <summary>
    /// Each win goes to its seat's money and lights the seat; the table is cleaned once the
    /// winners have been shown.
    /// </summary>
    protected virtual void EventSink_GameEnded(GameEndedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        m_GameEndedPhase = true;
        if (_Args.Wins != null)
        {
            foreach (IGrouping<int, Stake> wins in _Args.Wins.GroupBy(_Win => _Win.Place))
            {
                PlayerPoker player = GetPlayer(wins.Key);
                if (player == null)
                {
                    continue;
                }

                double won = wins.Sum(_Win => _Win.Value);
                player.Money += won;
                player.LastWin = won;
                player.Info.DAmount = player.Money;
                PlayersAnimator.EnableWinnerEffect(wins.Key);

                GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(wins.Key);
                if (view.IsNotNULL() && won > 0d)
                {
                    view.ShowMoneyChanged(won);
                }
            }
        }

        State.TableMoney = 0d;
        UpdatePotLabel(0d);
        m_ShowWinners = StartCoroutine(ShowWinnersCoroutine());
    }

    protected virtual void EventSink_AmountChanged(AmountChangedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player != null)
        {
            player.Info.DAmount = _Args.Amount;
            PlayersAnimator.SetMoney(_Args.Who, _Args.Amount);
        }
    }

    /// <summary>
    /// A move asked of a seat only starts nothing here (the stake event runs the timer); a move
    /// made takes its chips from the seat's money onto its stake. Returns whether the move was
    /// made at this table.
    /// </summary>
    private bool OnPlayerAction(CommonActionEventArgs _Args, string _StateKey, string _Sound)
    {
        if (!this.CheckEvent(_Args) || !_Args.IsDone)
        {
            return false;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player == null)
        {
            return false;
        }

        PlayersAnimator.EndStakeTimeout(_Args.Who);
        player.State = Language.Get(_StateKey);

        if (_Args.LastBet > 0)
        {
            PokerPlayerInfo info = (PokerPlayerInfo)player.Info;
            info.Stake += _Args.LastBet;
            player.Money -= _Args.LastBet;
            info.DAmount = player.Money;
            PlayersAnimator.SetStake(_Args.Who, info.Stake);
        }

        SoundStore.PlaySfx2D(_Sound, -1f, true);
        return true;
    }

    #endregion
}
