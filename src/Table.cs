/*
 * Acts as the abstract base for a game table view: it keeps the seated player list, filters and
 * routes chat, handles server table events, runs a per-frame loop and manages leaving the table.
 * Server events arrive through EventSink handlers guarded by CheckEvent. Chat lines pass the mute
 * and complaint filter in NeedAddChatText before EntityAdded is raised, and server lines are also
 * queued for DequeueChatMessage. Each frame, DoUpdate calls LoadMessage while the GUI camera is
 * still, answers a pending ready check once IsReady is set, and drains the table's EventBuffer
 * once IsInited is set. Leaving goes through QuitToMenu or QuitWithError into CloseTable, which
 * marks the table as leaving, detaches it from its multiview slot and opens the menus in
 * ReturnFromTable.
 */
using Network;
using Network.Packets;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses supply the chat button area, per-player rects, gift views, balloon styles and
/// LoadMessage; the table itself is passed to UIChat.Create when CreateChat builds the chat view.
/// </summary>
public abstract class Table : MultiviewNode, UIChat.IDispatcher
{
    public abstract Rect ChatButtonRect { get; }

    public abstract bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect);

    public abstract UINode GetGiftView(ulong _PlayerID);

    public abstract GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player);

    /// <summary>
    /// Called from CheckMessage on every frame in which the GUI camera is not moving, so
    /// implementations run often and should return quickly when there is nothing to load.
    /// </summary>
    protected abstract void LoadMessage();

    #region Fields

    private GUICamera m_GUICamera;

    /// <summary>
    /// Set by CloseTable and never cleared; QuitToMenu and QuitWithError check it so that a table
    /// that is already leaving is not closed a second time.
    /// </summary>
    private bool m_Leaved;

    private Session m_Session;

    /// <summary>
    /// Tracks whether the GUI camera is in a view transition: the camera setter seeds it from
    /// IsStartedMove and the start/finish handlers update it.
    /// </summary>
    protected bool m_CameraIsMoving;

    /// <summary>
    /// Seated players in insertion order; only AddPlayer, RemovePlayer and RemoveAllPlayers change
    /// it, and each change raises PlayerAdded or PlayerRemoved.
    /// </summary>
    private readonly List<PlayerBase> m_Players = new List<PlayerBase>();

    /// <summary>
    /// Chat lines added with _Notificate set (server chat messages), waiting in arrival order for
    /// DequeueChatMessage.
    /// </summary>
    private readonly List<ChatText> m_Notifications = new List<ChatText>();

    /// <summary>
    /// IDs muted through SetPlayerMute and read by IsPlayerMuted; the chat filter in
    /// NeedAddChatText checks PlayerBase.Muted rather than this set.
    /// </summary>
    private readonly HashSet<ulong> m_MutedPlayers = new HashSet<ulong>();

    /// <summary>
    /// Set when OnShowChat hides an open chat so that the chat can be reopened later; cleared by
    /// ShowChat and by a multiview slot change.
    /// </summary>
    private bool m_ChatMustBeShown;

    /// <summary>
    /// The running FadeChat coroutine, kept so that ShowChat and HideChat can stop a fade in
    /// progress before they start the opposite one.
    /// </summary>
    private IEnumerator m_ChatRoutine;

    /// <summary>
    /// Colour attribute of the chat view; FadeChat animates its Alpha and EnableChat forces it to 0
    /// or 1.
    /// </summary>
    private UIAttributeColor m_ChatColor;

    private UIChat m_ChatView;

    private UIElementsPool<UITreeLoader> m_StickersPool;
    #endregion

    /// <summary>
    /// Both flags start false. Subclasses set IsInited so that ProcessOneEvent drains the event
    /// buffer, and IsReady so that DoUpdate answers a pending ready check.
    /// </summary>
    protected Table()
    {
        IsInited = false;
        IsReady = false;
    }

    #region Events

    /// <summary>
    /// Raised for every chat text that passes NeedAddChatText and for every chat action; actions
    /// skip the filter.
    /// </summary>
    public event System.Action<UIChat.IEntity> EntityAdded;

    public event System.Action<PlayerBase> PlayerAdded;

    public event System.Action<PlayerBase> PlayerRemoved;
    #endregion

    #region PublicProperties

    /// <summary>
    /// Reuses the node's UniqueID, so each table forms its own chat focus group.
    /// </summary>
    public int ChatFocusGroupID
    {
        get { return UniqueID; }
    }

    public UINode UIRootForPlayerChat
    {
        get;
        protected set;
    }

    public UIFastActionsPanel FastActionsPanel
    {
        get;
        protected set;
    }

    public UINode UIRootForMessage { get; protected set; }

    public GUICamera GUICamera
    {
        get
        {
            return m_GUICamera;
        }
        // Detaches the handlers from the old camera first, then reads the new camera's move state
        // so that m_CameraIsMoving is correct even when a transition is already running, then
        // subscribes.
        protected set
        {
            UnsubscribeGUICameraEvents();
            m_GUICamera = value;
            if (m_GUICamera != null)
            {
                m_CameraIsMoving = GUICamera.IsStartedMove;
                SubscribeForCameraMovingEvent();
            }
        }
    }

    /// <summary>
    /// DealerMuted hides lines whose PlayerID is 0, ObserversMuted hides lines from IDs that are
    /// not seated, and AllMuted hides dealer and seated lines; NeedAddChatText applies all three.
    /// </summary>
    public bool DealerMuted { get; set; }

    public bool ObserversMuted { get; set; }

    public bool AllMuted { get; set; }

    public SoundStore SoundStore
    {
        get;
        protected set;
    }

    /// <summary>
    /// True for as long as the leave confirmation from CreateLeaveDialog exists; CanBeInterrupted
    /// returns false during that time.
    /// </summary>
    protected bool HasQuitDialog
    {
        get;
        private set;
    }

    /// <summary>
    /// Set by the buy-in success callback in ShowDialogChipsBuyInGame; nothing in this class resets
    /// it.
    /// </summary>
    protected bool DidBuyInThisRound { get; set; }

    /// <summary>
    /// Both request flags are copied in CloseTable from the arguments of the quit call;
    /// LeaveRequest starts as true in DoAwake.
    /// </summary>
    protected bool RateMeRequest { get; private set; }

    protected bool LeaveRequest { get; private set; }
    #endregion

    #region PublicPropeties

    /// <summary>
    /// Adds Input to the supported events so that OnProcessEvent receives key presses such as
    /// Escape.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input;
        }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Builds a new array on each access. Loops over it can therefore call AddPlayer or
    /// RemovePlayer without breaking the enumeration, at the cost of one allocation per read.
    /// </summary>
    public PlayerBase[] Players
    {
        get { return m_Players.ToArray(); }
    }

    public virtual ITimeProvider TimeProvider
    {
        get { return DefaultTimeProvider.Instance; }
    }

    /// <summary> Game name. </summary>
    public GameID GameID
    {
        get; private set;
    }

    protected bool IsInited { get; set; }

    /// <summary>
    /// Only the setter is public; DoUpdate is the only reader and uses it to decide when to reply
    /// to a ready check.
    /// </summary>
    public bool IsReady
    {
        private get;
        set;
    }

    public Session Session
    {
        get
        {
            return m_Session;
        }
        // Moves the SpectateChanged handler from the old session to the new one. When a different
        // non-null instance is set, OnSpectate runs at once with its current state, so the table
        // does not wait for the next change. Setting the same instance again only re-subscribes.
        protected set
        {
            if (m_Session != null)
            {
                m_Session.SpectateChanged -= OnSpectate;
            }
            var spectateChanged = !object.ReferenceEquals(m_Session, value);
            m_Session = value;
            if (m_Session != null)
            {
                m_Session.SpectateChanged += OnSpectate;
            }
            if (m_Session != null && spectateChanged)
            {
                OnSpectate(m_Session.Spectate);
            }
        }
    }

    public TableInfo TableInfo
    {
        get { return (Session != null) ? Session.Table : null; }
    }

    protected GUIChatView GUIFreeChatMsg
    {
        get;
        set;
    }

    public virtual bool Replay
    {
        get { return false; }
    }

    public bool IsRegularTable
    {
        // Example: a party table gives IsTemporal true and so IsRegularTable false, which makes
        // OnHandEndedForSwitchToMTT return early.
        get { return !IsTutorial && !IsTemporal; }
    }

    public virtual bool IsTutorial
    {
        get { return false; }
    }

    public bool IsPro
    {
        // False when no session is set.
        get { return (Session != null) ? Session.Table.IsPro : false; }
    }

    public bool IsTournament
    {
        get { return (Session != null) ? Session.IsTournament : false; }
    }

    public bool IsTemporal
    {
        // Tournament, party and boost tables count as temporary; IsRegularTable excludes these and
        // tutorials.
        get { return IsTournament || IsParty || IsBoost; }
    }

    public bool IsParty
    {
        get { return (Session != null && Session.Table != null) ? Session.Table.IsParty : false; }
    }

    public bool IsBoost
    {
        get { return (Session != null && Session.Table != null) ? Session.Table.IsBoost : false; }
    }

    public bool IsMTT
    {
        get { return (Session != null && Session.Table != null) ? Session.Table.IsMTT : false; }
    }

    public bool IsSitngo
    {
        get { return (Session != null && Session.Table != null) ? Session.Table.IsSitngo : false; }
    }

    public PokerPartyType PartyType
    {
        get { return (Session != null) ? Session.PartyType : PokerPartyType.None; }
    }

    public DeskType DeskType
    {
        // Falls back to REGULAR when no session is set.
        get { return (Session != null) ? Session.DeskType : DeskType.REGULAR; }
    }

    public UIElementsPool<UITreeLoader> StickersPool
    {
        get { return m_StickersPool; }
    }

    public bool CanInvite
    {
        // Invitations are switched off at MTT tables.
        get { return !IsMTT; }
    }

    protected virtual string DialogLeaveTableTitleKey
    {
        // Localization keys. The default title and text are used by QuitToMenu when the caller
        // passes no dialog keys, and subclasses may override any of them.
        get { return "DIALOG_LEAVE_TABLE_TITLE"; }
    }

    protected virtual string DialogLeaveTableTextKey
    {
        get { return "DIALOG_LEAVE_TABLE_TEXT"; }
    }

    public virtual string DialogLeaveTableAndJoinOtherTitleKey
    {
        get { return "DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TITLE"; }
    }

    public virtual string DialogLeaveTableAndJoinOtherTextKey
    {
        get { return "DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TEXT"; }
    }

    public virtual string DialogLeaveTableForQuestTitleKey
    {
        get { return "WARNING_LEAVE_TABLE_TITLE"; }
    }

    public virtual string DialogLeaveTableForQuestTextKey
    {
        get { return "WARNING_LEAVE_TABLE_QUEST_BODY"; }
    }

    public virtual string DialogLeaveTableChangeGameTextKey
    {
        get { return "EXTERNAL_APP_OPEN_WARNING_DESC"; }
    }

    public virtual string DialogLeaveTablesChangeGameTextKey
    {
        get { return "EXTERNAL_APPS_OPEN_WARNING_DESC"; }
    }

    public virtual string DialogLeaveTableForMTTTextKey
    {
        get { return "DIALOG_LEAVE_TABLE_TEXT_FOR_MTT"; }
    }

    public virtual string DialogLeaveTablesForMTTTextKey
    {
        get { return "DIALOG_LEAVE_TABLES_TEXT_FOR_MTT"; }
    }

    protected virtual bool CanQuitNowForMTT
    {
        // The table may be left for an MTT at once only when no player has IsAccount set;
        // otherwise TrySwitchToMTT asks the user to finish the hand first.
        get { return !Players.Any(_P => _P.Info.IsAccount); }
    }
    #endregion

    public virtual bool CanInvitePlayer(PlayerInfo _Player)
    {
        // A player can be invited only when the info is given and no seated player has the same
        // ID.
        return _Player != null && (GetPlayerByID(_Player.ID) == null);
    }

    public virtual bool ChatIsShown()
    {
        return m_ChatView.IsNotNULL() && m_ChatView.gameObject.activeSelf;
    }

    /// <summary>
    /// Clears m_ChatMustBeShown because the chat is now shown on purpose, activates the view so
    /// that a fade can run on it, optionally fills in text, and then fades the alpha in. Coroutines
    /// cannot start on an inactive GameObject, so an inactive table snaps straight to full
    /// visibility through EnableChat.
    /// </summary>
    public virtual void ShowChat(string _Text = null)
    {
        if (m_ChatView.IsNULL())
        {
            return;
        }
        m_ChatMustBeShown = false;
        m_ChatView.gameObject.SetActive(true);
        if (_Text != null)
        {
            m_ChatView.SetText(_Text);
        }
        m_ChatView.BeginChating();
        // Stops any fade that is still running, so a pending fade-out cannot deactivate the chat
        // after it has been shown.
        if (m_ChatRoutine != null)
        {
            StopCoroutine(m_ChatRoutine);
        }
        m_ChatRoutine = null;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(m_ChatRoutine = FadeChat(true));
        }
        else
        {
            EnableChat(true);
        }
    }

    public void SendMessageToChat(string _Text)
    {
        // Whitespace-only text is dropped and other text is trimmed before it is sent. For
        // example, "  hi " is sent as "hi", and "   " sends nothing. Send errors go to
        // Print.LogError.
        if ((Session != null) && (Session.Table != null) && !string.IsNullOrEmpty(_Text) && !string.IsNullOrEmpty(_Text.Trim()))
        {
            GameClient.instance.Send(
                new ChatAdd(
                    Session.Table.ID,
                    _Text.Trim(),
                    null,
                    Print.LogError));
        }
    }

    /// <summary>
    /// Copies fresh info into players that are already seated, matched by ID; entries for IDs that
    /// are not seated are ignored, and no player is added or removed.
    /// </summary>
    public void UpdateAllPlayers(IEnumerable<PlayerInfo> _Players)
    {
        foreach (var pi in _Players)
        {
            PlayerBase player = GetPlayerByID(pi.ID);
            if (player != null)
            {
                player.Info.CopyFrom(pi);
            }
        }
    }

    public bool IsPlayerMuted(ulong _ID)
    {
        return m_MutedPlayers.Contains(_ID);
    }

    /// <summary>
    /// Idempotent: muting an ID that is already muted, or unmuting one that is not in the set,
    /// changes nothing.
    /// </summary>
    public void SetPlayerMute(ulong _ID, bool _Muted)
    {
        var hasMute = m_MutedPlayers.Contains(_ID);
        if (_Muted && !hasMute)
        {
            m_MutedPlayers.Add(_ID);
        }
        else if (!_Muted && hasMute)
        {
            m_MutedPlayers.Remove(_ID);
        }
    }

    /// <summary>
    /// Returns 0 for null info, for a player who is not at the table and for one flagged Leave;
    /// otherwise returns the player's Money.
    /// </summary>
    public virtual double GetPlayerAmount(PlayerInfo _PlayerInfo)
    {
        if (_PlayerInfo == null)
        {
            return 0;
        }
        var player = GetPlayerByID(_PlayerInfo.ID);
        return (player != null && !player.Leave) ? player.Money : 0;
    }

    /// <summary>
    /// Linear search over a copy of the player list that skips null entries and returns the first
    /// match or null.
    /// </summary>
    public PlayerBase GetPlayerByID(ulong _PlayerID)
    {
        foreach (var player in Players)
        {
            if (player != null && player.Info.ID == _PlayerID)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Also requires the runtime type to be T, so a player with the right ID but a different type
    /// gives null rather than a failed cast.
    /// </summary>
    public T GetPlayerByID<T>(ulong _PlayerID) where T : PlayerBase
    {
        foreach (var player in Players)
        {
            if (player != null && player.Info.ID == _PlayerID && player is T)
            {
                return player as T;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on PlaceIndex instead of ID and returns the first player of type T in that seat.
    /// </summary>
    public T GetPlayerByPlace<T>(int _PlayerPlaceIndex) where T : PlayerBase
    {
        foreach (var player in Players)
        {
            if (player != null && player.PlaceIndex == _PlayerPlaceIndex && player is T)
            {
                return player as T;
            }
        }
        return null;
    }

    public void GiftDialogForPlayer(PlayerBase _FirstPlayer)
    {
        // Session must be set before this is called, since Spectate is read before any null check.
        // Spectators get an info dialog and an error statistic instead of the shop.
        if (!Session.Spectate)
        {
            if (this.IsNULL())
            {
                Print.LogError("this is null!");
                return;
            }
            if (_FirstPlayer == null)
            {
                Print.LogError("_FirstPlayer is null!");
                return;
            }
            // The clicked player is always first in the recipient list, followed by every other
            // player not flagged Leave, in seat list order.
            List<PlayerInfo> players = new List<PlayerInfo>();
            players.Add(_FirstPlayer.Info);
            foreach (var p in Players)
            {
                if (p != null && !p.Leave && _FirstPlayer != p)
                {
                    players.Add(p.Info);
                }
            }
            UIDialogGiftsShop.Instantiate(this, players.ToArray());
        }
        else
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_TITLE"), Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE");
        }
    }

    /// <summary> Adds message to the chat. </summary>
    public void AddChatText(ChatText _ChatText, bool _Notificate = false)
    {
        // Drops an entry only when it has neither text nor a sticker (StickerID below 0); a
        // sticker with empty text is kept.
        if (string.IsNullOrEmpty(_ChatText.Text) && _ChatText.StickerID < 0)
        {
            LogWarning("Got null or empty text to add to the chat!");
            return;
        }

        if (NeedAddChatText(_ChatText.PlayerID))
        {
            // Observer status depends on who is seated when the line arrives. For example, a line
            // from ID 42 with no seated player 42 is marked as an observer line.
            _ChatText.Observer = (GetPlayerByID(_ChatText.PlayerID) == null);

            if (_Notificate)
            {
                m_Notifications.Add(_ChatText);
            }

            if (EntityAdded != null)
            {
                EntityAdded(_ChatText);
            }
        }
    }

    public void AddChatAction(ChatAction _Action)
    {
        // Actions skip the mute filter and the notification queue and go straight to the
        // listeners.
        if (EntityAdded != null)
        {
            EntityAdded(_Action);
        }
    }

    public void ShowDialogChipsBuyInGame(System.Action _Success = null, System.Action _Close = null)
    {
        // Convenience overload that asks for no minimum buy-in amount.
        ShowDialogChipsBuyInGame(0, _Success, _Close);
    }

    public void TrySwitchToMTT()
    {
        // Either leaves at once, with no confirmation and no rate-me request, or brings this
        // table's slot into view and shows a notification. Its "Go now" button calls
        // OnHandEndedForSwitchToMTT, and its OK button has no delegate.
        if (CanQuitNowForMTT)
        {
            QuitToMenu(false, false);
        }
        else
        {
            MultiviewManager.Instance.SwitchToView(Slot);
            UIDialogNotificationContent.BannerColor bannerColor = UIDialogNotificationContent.BannerColor.Red;
            var title = Language.Get("TOURNAMENT_MTT_STARTING");
            var message = (string)null;
            System.Func<UINode, Rect, System.Action, Rect> getFrameRect = (_FrameGroup, _FrameRect, _Cancel) =>
            {
                // The frame height is fixed at 218, and the message text is inset 35 from the top
                // of the frame.
                _FrameRect.height = 218.0f;
                var innerFrameNode = UINode.Create(_FrameGroup, "inner_frame", _FrameRect);
                UIUtils.CreateInnerFrame(innerFrameNode, innerFrameNode.RectInLCS, null);
                UIText.Create(_FrameGroup, "text", new RectOffset(0, 0, 35, 0).Remove(_FrameRect), Language.Get("FINISH_HAND_THEN_PLAY_MTT"), UIRender.GetStyle("mtt_success_registration_wait"));
                return _FrameRect;
            };
            System.Func<UINode, Rect, Rect> getTextRect = null;
            System.Func<System.Action, UIContentButton[]> getButtons = _Close =>
                new UIContentButton[] {
                    new UIContentButton
                    {
                        Text = Language.Get("GENERAL_OK"),
                        Type = UIContentButton.ButtonType.NeutralRadial
                    },
                    new UIContentButton
                    {
                        Text = Language.Get("GO_NOW"),
                        Type = UIContentButton.ButtonType.PositiveRadial,
                        Delegate = OnHandEndedForSwitchToMTT
                    }
                };
            const UIDialog.BehaviourType behaviors = UIDialog.BehaviourType.Nothing;
            var size = new UISize(780, 402);
            UIDialogNotification.Instantiate(bannerColor, title, message, getFrameRect, getTextRect, getButtons, behaviors, null, null, null, this, size);
        }
    }

    /// <summary>
    /// Guards run in order: a null table does nothing, and a table that is already leaving reports
    /// true to _Complete without acting again. With confirmation, the leave dialog decides; without
    /// it, the table closes at once and _Complete receives true.
    /// </summary>
    public virtual void QuitToMenu(bool _RateMeRequest,
                                   bool _Confirmation,
                                   string _DialogTitle = null,
                                   string _DialogText = null,
                                   System.Action<bool> _Complete = null,
                                   MultiviewSlot? _MultiviewSlot = null,
                                   bool _LeaveRequest = true)
    {
        Log("Try quit from table to menu");
        if (this.IsNULL())
        {
            LogWarning("Can't quit: this is already null!");
            return;
        }
        if (m_Leaved)
        {
            LogWarning("Can't leave: already leaving!");
            if (_Complete != null)
            {
                _Complete(true);
            }
            return;
        }

        if (_Confirmation)
        {
            // Shows the given slot, or this table's own slot, before the dialog opens.
            MultiviewManager.Instance.SwitchToView(_MultiviewSlot ?? Slot);
            CreateLeaveDialog(
                Language.Get(_DialogTitle ?? DialogLeaveTableTitleKey),
                Language.Get(_DialogText ?? DialogLeaveTableTextKey),
                _Quit =>
                {
                    // The table closes only on a positive answer, but _Complete always receives
                    // the answer, false when the user declined.
                    if (_Quit)
                    {
                        CloseTable(_RateMeRequest, _LeaveRequest);
                    }
                    if (_Complete != null)
                    {
                        _Complete(_Quit);
                    }
                });
        }
        else
        {
            CloseTable(_RateMeRequest, _LeaveRequest);
            if (_Complete != null)
            {
                _Complete(true);
            }
        }
    }

    /// <summary>
    /// Closes without confirmation and without a rate-me request. Unlike QuitToMenu, a second call
    /// while the table is leaving reports nothing. The error dialog and statistic appear only for a
    /// non-empty message and after the close has started.
    /// </summary>
    public void QuitWithError(string _Error, bool _LeaveRequest = true)
    {
        Log("Try quit from table with error");
        if (this.IsNULL())
        {
            LogWarning("Can't quit: this is already null!");
            return;
        }

        if (m_Leaved)
        {
            LogWarning("Can't leave: already leaving!");
            return;
        }
        
        CloseTable(false, _LeaveRequest);
        if (!string.IsNullOrEmpty(_Error))
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error, true, UIDialog.BehaviourType.Nothing);
            StatisticManager.LogErrorMessage("QUIT_WITH_ERROR");
        }
    }

    /// <summary>
    /// All three log helpers pass through PrefixLog, which subclasses can override to tag their
    /// messages.
    /// </summary>
    public void Log(string _Log)
    {
        Print.Log(PrefixLog(_Log));
    }

    public void LogWarning(string _Log)
    {
        Print.LogWarning(PrefixLog(_Log));
    }

    public void LogError(string _Log)
    {
        Print.LogError(PrefixLog(_Log));
    }

    /// <summary>
    /// The base accepts every argument set; overrides may reject some.
    /// </summary>
    public virtual bool CheckEventArgs(EventArgs _Args)
    {
        return true;
    }

    public void OnHandEndedForSwitchToMTT()
    {
        // Leaves for the MTT only when all checks pass: this is a regular table, the user is in a
        // running tournament, no MTT table view is open and multiview is off. Otherwise it does
        // nothing.
        if (!IsRegularTable)
        {
            return;
        }
        if (TournamentManager.Instance.MTTStatus != MTTStatus.IN_TOURNAMENT)
        {
            return;
        }
        if (TableManager.Instance.HasTableView((_Table)=> { return _Table.IsMTT; }))
        {
            return;
        }
        if (Account.instance.EnableMultiview)
        {
            return;
        }
        QuitToMenu(false, false);
    }

    #region Inherit
    public override void OnDetachView()
    {
        // On detach, stops listening to this table's event buffer and then removes the node.
        base.OnDetachView();
        if (this.IsNotNULL() && Session != null && Session.Table != null)
        {
            EventBuffer.FinishListenTable(Session.Table.ID);
        }
        if (this.IsNotNULL())
        {
            Remove();
        }
    }

    /// <summary>
    /// Keeps the device awake at non-tutorial tables, subscribes to server table events and builds
    /// the sticker pool; DoDestroy reverses the subscriptions and the sleep setting.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        if (!IsTutorial)
        {
            SystemSleepTimeout.SetWorking(true);
        }
        EventSink.TableClosed += EventSink_TableClosed;
        EventSink.ChatMessage += EventSink_ChatMessage;
        EventSink.CheckReady += EventSink_CheckReady;
        LeaveRequest = true;
        m_StickersPool = new UIElementsPool<UITreeLoader>(this);
    }

    /// <summary>
    /// Removes every handler added by DoAwake, CreateChat and the camera and session setters, and
    /// stops delayed game events and queued voices.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (!IsTutorial)
        {
            SystemSleepTimeout.SetWorking(false);
        }
        EventSink.TableClosed -= EventSink_TableClosed;
        EventSink.ChatMessage -= EventSink_ChatMessage;
        EventSink.CheckReady -= EventSink_CheckReady;
        UnsubscribeGUICameraEvents();
        if (DialogManager.instance != null)
        {
            DialogManager.instance.OnShowDialog -= OnShowChat;
            DialogManager.instance.Show();
        }
        if (MultiviewManager.Instance.IsNotNULL())
        {
            MultiviewManager.Instance.OnMultiviewChanged -= OnMultiviewChanged;
        }
        if (EventManager.Instance != null)
        {
            EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.StopAllVoicesAndCleanQueue();
        }
        if (m_Session != null)
        {
            m_Session.SpectateChanged -= OnSpectate;
        }
        // If the user is in a running MTT and this table is not the MTT, the MTT is resumed once
        // no table view with a session remains, apart from tutorials.
        if (!IsMTT && TournamentManager.Instance.MTTStatus == MTTStatus.IN_TOURNAMENT)
        {
            if (!TableManager.Instance.HasTableView(_Table => _Table.Session != null && !_Table.IsTutorial))
            {
                TableManager.Instance.PlayMTT();
            }
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);
        // Escape asks to leave with confirmation and a rate-me request, and the event is consumed
        // so no other handler acts on it.
        if ((_Event.Type == UIEventType.Input) && (_Event.KeyCode == KeyCode.Escape))
        {
            QuitToMenu(true, true);
            UseEvent(_Event);
        }
    }

    public override bool CanBeInterrupted()
    {
        // A table cannot be interrupted while its leave dialog is open.
        return base.CanBeInterrupted() && !HasQuitDialog;
    }
    #endregion

    #region UnityCallbacks

    /// <summary>
    /// Each start/finish overload only toggles m_CameraIsMoving; while it is true, CheckMessage
    /// skips LoadMessage.
    /// </summary>
    protected void OnStartChangeView(System.Enum _From, System.Enum _To)
    {
        m_CameraIsMoving = true;
    }

    protected void OnStartChangeView(System.Enum _View)
    {
        m_CameraIsMoving = true;
    }

    protected void OnFinishChangeView(System.Enum _View, System.Enum _To)
    {
        m_CameraIsMoving = false;
    }

    protected void OnFinishChangeView(System.Enum _View)
    {
        m_CameraIsMoving = false;
    }

    #endregion

    #region EventSink

    private void EventSink_ChatMessage(ChatMessageEventArgs _Args)
    {
        // Server chat lines go through the same filter as local ones and are also queued as
        // notifications.
        if (!this.CheckEvent(_Args)) return;

        Log($"{_Args.Timestamp} [CHAT] : {_Args.Text}");
        AddChatText(_Args.Text, true);
    }

    private void EventSink_TableClosed(TableClosedEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }
        // Party tables, boost tables and roulette sit-and-go tables show a closed-table dialog;
        // every other table leaves at once without confirmation.
        if (IsParty || IsBoost || (IsSitngo && GameID == GameID.ROULETTE))
        {
            UIDialogTableClosed.Instantiate(this);
        }
        else
        {
            QuitToMenu(false, false);
        }
    }

    private void EventSink_CheckReady(CheckReadyEventArgs _Args)
    {
        // Only the latest ready check is kept. DoUpdate answers it on the first frame in which
        // IsReady is true, so a newer check that arrives before then replaces the older one.
        if (!this.CheckEvent(_Args)) return;
        m_CheckReadyArgs = _Args;
    }
    #endregion

    #region PrivateMethods

    private void OnPlayerAdded(PlayerBase _Obj)
    {
        // Listeners are told first; then an entry line with the local short time and the player's
        // nick is added under the dealer name, without being queued as a notification.
        if (PlayerAdded != null)
        {
            PlayerAdded(_Obj);
        }

        AddChatText(
            new ChatText()
            {
                Text = Language.Format("POKER_CHAT_PLAYER_ENTERED_GAME", System.DateTime.Now.ToShortTimeString(), _Obj.Info.Nick),
                Nick = Language.Get("DEALER"),
            },
            false);
    }

    private void OnPlayerRemoved(PlayerBase _Obj)
    {
        // Mirrors OnPlayerAdded with a leave line.
        if (PlayerRemoved != null)
        {
            PlayerRemoved(_Obj);
        }
        AddChatText(
            new ChatText()
            {
                Text = Language.Format("POKER_CHAT_PLAYER_LEAVED_GAME", System.DateTime.Now.ToShortTimeString(), _Obj.Info.Nick),
                Nick = Language.Get("DEALER"),
            },
            false);
    }

    /// <summary>
    /// The pending ready check from the server, cleared once the PlayerReady reply has been sent.
    /// </summary>
    private CheckReadyEventArgs m_CheckReadyArgs;

    #endregion

    /// <summary>
    /// Unity calls Update each frame; the work is done in the virtual DoUpdate.
    /// </summary>
    private void Update()
    {
        DoUpdate();
    }

    protected virtual void DoUpdate()
    {
        CheckMessage();
        // Replies once, with the stored table and check IDs, and then clears the stored check.
        if (m_CheckReadyArgs != null && IsReady)
        {
            GameClient.instance.Send(new PlayerReady(m_CheckReadyArgs.TableID, m_CheckReadyArgs.CheckID));
            m_CheckReadyArgs = null;
        }
        // The loop has no body: each call handles one buffered event, and the loop ends when
        // EventBuffer.Update returns false.
        while (ProcessOneEvent())
        {
        }
    }

    protected void Initialize(GameID _GameID)
    {
        // Records the game type and logs a game-start statistic with the number of tables being
        // played and this slot.
        GameID = _GameID;
        StatisticManager.LogGameStartedOnTable(GameID, TableManager.Instance.GetPlayingTables().Count(), Slot);
    }

    protected void ShowDialogChipsBuyInGame(long _MinAmount, System.Action _Success = null, System.Action _Close = null)
    {
        // Opens the chips store when the user is spectating, the table is a tournament or there is
        // no account. The dialog's observer is the user's own seated player when present,
        // otherwise the table.
        if (!Session.Spectate && !Session.IsTournament && Account.instance != null)
        {
            var playerByID = GetPlayerByID(Account.instance.ID);
            UIDialogChipsBuyInGame.Instantiate(this, Session.Table, (UINodeObserver)playerByID ?? this, _MinAmount,
                (_Amount, _AutoRebuyEnabled) =>
                {
                    // On confirmation, stores the auto-rebuy choice and sends the pay-in packet
                    // for the game. _Success runs right after sending, without waiting for the
                    // server reply.
                    Session.AutoRebuyEnabled = _AutoRebuyEnabled;
                    var success = new System.Action(() =>
                    {
                        Session.Spectate = false;
                        DidBuyInThisRound = true;
                    });
                    var fail = new System.Action(() =>
                    {
                        UIProcessing.DestroyInstance();
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden);
                        StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
                    });
                    // The roulette packet gets no success or fail callbacks, so Spectate and
                    // DidBuyInThisRound are not changed by this path for roulette; a game ID that
                    // is not listed sends nothing.
                    switch (Session.Table.GameID)
                    {
                        case GameID.ROULETTE:
                            GameClient.instance.Send(new RoulettePayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled));
                            break;
                        case GameID.BLACKJACK:
                            GameClient.instance.Send(new BlackjackPayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                        case GameID.POKER:
                            GameClient.instance.Send(new SetPokerMoney(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                        case GameID.BACCARAT:
                            GameClient.instance.Send(new BaccaratPayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                        case GameID.TCPOKER:
                            GameClient.instance.Send(new TCPokerPayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                        case GameID.SLOTS:
                            GameClient.instance.Send(new SlotsPayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                        case GameID.SBPOKER:
                            GameClient.instance.Send(new SBPokerPayInTable(Session.Table.ID, _Amount, _AutoRebuyEnabled, success, fail));
                            break;
                    }
                    if (Session.GameInProcess)
                    {
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
                    }
                    if (_Success != null)
                    {
                        _Success();
                    }
                }, _Close, Session.AutoRebuyEnabled);
        }
        else
        {
            MenuStore.Instantiate(UIStore.PageType.Chips);
        }
    }

    /// <summary>
    /// Removes and returns the first queued notification that matches the condition (any entry when
    /// the condition is null), or null. The others stay queued in order. For example, with the
    /// queue [A, B, C] and a condition that matches only B, this returns B and leaves [A, C].
    /// </summary>
    protected ChatText DequeueChatMessage(System.Func<ChatText, bool> _ConditionFunc = null)
    {
        for (int i = 0; i < m_Notifications.Count; i++)
        {
            if (_ConditionFunc == null || _ConditionFunc(m_Notifications[i]))
            {
                ChatText ret = m_Notifications[i];
                m_Notifications.RemoveAt(i);
                return ret;
            }
        }
        return null;
    }

    protected void AddPlayer(PlayerBase _PlayerToAdd)
    {
        if (_PlayerToAdd == null)
        {
            return;
        }
        // Duplicates are found by reference, not by ID; adding the same player again only logs a
        // warning.
        PlayerBase playerInList = m_Players.FirstOrDefault(_PlayerInList => _PlayerInList == _PlayerToAdd);
        if (playerInList == null)
        {
            m_Players.Add(_PlayerToAdd);
            OnPlayerAdded(_PlayerToAdd);
        }
        else
        {
            LogWarning("An attempt to add a player with ID : " + _PlayerToAdd.Info.ID + " to the table but the table already contains him.");
        }
    }

    protected void RemovePlayer(PlayerBase _PlayerToRemove)
    {
        if (_PlayerToRemove == null)
        {
            return;
        }
        // Removal is also by reference; a player who is not in the list only produces a warning.
        PlayerBase playerInList = m_Players.FirstOrDefault(_PlayerInList => _PlayerInList == _PlayerToRemove);
        if (playerInList != null)
        {
            m_Players.Remove(_PlayerToRemove);
            OnPlayerRemoved(_PlayerToRemove);
        }
        else
        {
            LogWarning("An attempt to remove a player with ID : " + _PlayerToRemove.Info.ID + " from the table but the table does not contain him.");
        }
    }

    protected void RemoveAllPlayers()
    {
        // The list is cleared before the callbacks run, so listeners already see an empty table;
        // each removed player still gets a PlayerRemoved event and a leave line.
        var tmpPlayers = new List<PlayerBase>(m_Players);
        m_Players.Clear();
        foreach (PlayerBase player in tmpPlayers)
        {
            OnPlayerRemoved(player);
        }
    }

    private bool ProcessOneEvent()
    {
        // Works only once a session exists and IsInited is set, and returns whether the buffer
        // handled an event.
        if (Session != null && IsInited)
        {
            return EventBuffer.Update(Session.Table.ID);
        }
        return false;
    }

    /// <summary>
    /// Hooks multiview and dialog events so the chat can hide when another slot is chosen or a
    /// dialog appears. Builds the chat with a send callback that posts the text and hides the chat
    /// when the table is active, then starts the chat hidden with zero alpha.
    /// </summary>
    protected void CreateChat(Rect _Rect, bool _IsDark = false, bool _SmallButton = false)
    {
        if (MultiviewManager.Instance.IsNotNULL())
        {
            MultiviewManager.Instance.OnMultiviewChanged += OnMultiviewChanged;
        }
        if (DialogManager.instance != null)
        {
            DialogManager.instance.OnShowDialog += OnShowChat;
        }

        m_ChatView = UIChat.Create(this, "Chat", _Rect, 
                                   this, 
                                   0f,
                                   null,
                                   null,
                                   (_TextSent, _Text) =>
                                   {
                                       if (this.IsNotNULL())
                                       {
                                           SendMessageToChat(_Text);
                                           if (this.IsActiveSelf)
                                           {
                                               HideChat();
                                           }
                                       }
                                   },
                                   _IsDark,
                                   _SmallButton);
        m_ChatView.EnableAttribute(m_ChatColor = new UIAttributeColor(m_ChatView));
        EnableChat(false);
    }

    /// <summary>
    /// Mirrors ShowChat: stops any running fade and fades out, or deactivates at once when the
    /// table object is inactive. It leaves m_ChatMustBeShown unchanged.
    /// </summary>
    private void HideChat()
    {
        if (m_ChatView.IsNULL())
        {
            return;
        }
        if (m_ChatRoutine != null)
        {
            StopCoroutine(m_ChatRoutine);
        }
        m_ChatRoutine = null;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(m_ChatRoutine = FadeChat(false));
        }
        else
        {
            EnableChat(false);
        }
    }

    /// <summary>
    /// Moves the alpha toward the target at 10 units per second, so a full fade takes about 0.1 s,
    /// with the first step after one frame's wait. At 60 fps each frame adds about 0.167, so a fade
    /// from 0 to 1 takes six frames. Stops if the chat view is destroyed; otherwise it sets the
    /// final active state at the target.
    /// </summary>
    private IEnumerator FadeChat(bool _Enable)
    {
        var delta = _Enable ? 1 : -1;
        var target = _Enable ? 1.0f : 0;
        do
        {
            yield return null;
            if (m_ChatView.IsNULL())
            {
                yield break;
            }
            m_ChatColor.Alpha = Mathf.Clamp01(m_ChatColor.Alpha + delta * Time.deltaTime / 0.1f);
        } while (!Mathf.Approximately(m_ChatColor.Alpha, target));
        EnableChat(_Enable);
        m_ChatRoutine = null;
    }

    /// <summary>
    /// Snaps both the active state and the alpha, so a later fade starts from a known value.
    /// </summary>
    private void EnableChat(bool _Enable)
    {
        m_ChatView.gameObject.SetActive(_Enable);
        m_ChatColor.Alpha = _Enable ? 1 : 0;
    }

    private void OnShowChat(bool _Show)
    {
        if (m_ChatView.IsNULL())
        {
            return;
        }
        // With _Show true, a chat that was hidden by this handler is shown again; with _Show
        // false, an open chat is hidden and marked for restoring.
        if (_Show && m_ChatMustBeShown && !m_ChatView.gameObject.activeInHierarchy)
        {
            ShowChat();
        }
        else if (!_Show && m_ChatView.gameObject.activeInHierarchy)
        {
            m_ChatMustBeShown = true;
            HideChat();
        }
    }

    private void OnMultiviewChanged(MultiviewSlot _Slot)
    {
        // When another slot becomes active, this table's chat is hidden and is not marked for
        // restoring by OnShowChat.
        if (this.IsNotNULL() && Slot != _Slot)
        {
            m_ChatMustBeShown = false;
            HideChat();
        }
    }

    private void UnsubscribeGUICameraEvents()
    {
        if (m_GUICamera != null)
        {
            UnSubscribeForCameraMovingEvent();
        }
    }

    protected void CreateLeaveDialog(string _Title, string _Message, System.Action<bool> _Complete)
    {
        // The Yes button (also bound to Return) only sets a flag. The answer is sent when the
        // dialog is removed, so closing it any other way reports false. HasQuitDialog stays true
        // for the dialog's lifetime.
        HasQuitDialog = true;
        bool quit = false;

        var dialog = UIDialogText.Instantiate(
            "LEAVE_TABLE_DIALOG",
            _Title,
            _Message,
            new UIContentButton[]
            {
                new UIContentButton
                {
                    Text = Language.Get("DIALOG_QUIT_NO")
                },
                new UIContentButton
                {
                    Text = Language.Get("DIALOG_QUIT_YES"),
                    Type = UIContentButton.ButtonType.Positive,
                    Delegate = () =>
                    {
                        quit = true;
                    },
                    HotKey = KeyCode.Return
                }
            },
            true,
            UIPriority.Dialog,
            UIDialog.BehaviourType.Nothing,
            false);
        dialog.OnRemove += _Dialog =>
        {
            HasQuitDialog = false;
            if (_Complete != null)
            {
                _Complete(quit);
            }
        };
    }

    protected virtual void CloseTable(bool _RateMeRequest, bool _LeaveRequest)
    {
        // Marks the table as leaving first, so quit calls made during the close are ignored. It
        // then stores the request flags, detaches the view from its slot if it has one, opens the
        // return menus and shows queued popups.
        m_Leaved = true;
        RateMeRequest = _RateMeRequest;
        LeaveRequest = _LeaveRequest;
        var slot = MultiviewManager.Instance.GetSlotByView(this);
        if (slot != null)
        {
            MultiviewManager.Instance.DetachViewFromSlot(slot.Value);
        }
        ReturnFromTable();
        MenuMain.ShowPopupDialogs();
    }

    private bool NeedAddChatText(ulong _PlayerId)
    {
        // PlayerID 0 counts as the dealer and is hidden by AllMuted or DealerMuted.
        if (_PlayerId == 0)
        {
            return !(AllMuted || DealerMuted);
        }
        // A seated sender is hidden by AllMuted, by their own Muted flag, or by a behaviour or
        // trading complaint on their info.
        foreach (var player in Players)
        {
            if (player.Info.ID == _PlayerId)
            {
                return !(AllMuted || player.Muted || (player.Info != null && (player.Info.HasComplaint(ComplaintManager.ComplaintType.Behave) || player.Info.HasComplaint(ComplaintManager.ComplaintType.Trading))));
            }
        }
        // A sender who is not seated is hidden by a behaviour or trading complaint held by
        // ComplaintManager, or by ObserversMuted. For example, ID 7, not seated and without
        // complaints, is shown when ObserversMuted is false, even with AllMuted set.
        if (ComplaintManager.instance.HasComplaint(_PlayerId, ComplaintManager.ComplaintType.Behave) || ComplaintManager.instance.HasComplaint(_PlayerId, ComplaintManager.ComplaintType.Trading))
        {
            return false;
        }
        return !ObserversMuted;
    }

    /// <summary>
    /// Returns the message unchanged by default.
    /// </summary>
    protected virtual string PrefixLog(string _Log)
    {
        return _Log;
    }

    /// <summary>
    /// With multiview on, opens menus for the freed slot: in Mode2 they go to this slot, otherwise
    /// to all slots. In Mode2, if the slot is still empty afterwards, a second menu fills it, and
    /// the top-left slot also gets the main menu. The session's Return callback then runs if set.
    /// Otherwise, Mode1 temporary sessions reopen the tournaments menu with multiview on, and the
    /// main menu opens without multiview.
    /// </summary>
    private void ReturnFromTable()
    {
        if (Account.instance.EnableMultiview)
        {
            var slot = Slot;
            if (IsTutorial)
            {
                if (!AppConfig.IS_HD)
                {
                    MenuLobby.Instantiate(null, false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.ALL);
                }
                else
                {
                    PokerTutorial.Instantiate(false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.ALL);
                }
                if ((AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) && MultiviewManager.Instance.GetViewInSlot(slot).IsNULL())
                {
                    MenuTournaments.Instantiate(false, slot, MenuTournaments.TableType.TOURNAMENT);
                }
            }
            else if (Session.IsTemporal)
            {
                MenuTournaments.Instantiate(false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.ALL, MenuTournaments.TableType.TOURNAMENT);
                if ((AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) && MultiviewManager.Instance.GetViewInSlot(slot).IsNULL())
                {
                    if (!AppConfig.IS_HD)
                    {
                        MenuLobby.Instantiate(null, false, slot);
                    }
                    else
                    {
                        PokerTutorial.Instantiate(false, slot);
                    }
                }
            }
            else
            {
                if (!AppConfig.IS_HD)
                {
                    MenuLobby.Instantiate(null, false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.ALL);
                }
                else
                {
                    PokerTutorial.Instantiate(false, slot);
                    MenuMain.Instantiate(true);
                }
                if ((AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) && MultiviewManager.Instance.GetViewInSlot(slot).IsNULL())
                {
                    MenuTournaments.Instantiate(false, slot, MenuTournaments.TableType.TOURNAMENT);
                }
            }
            if (Slot == MultiviewSlot.TOP_LEFT)
            {
                MenuMain.Instantiate(false);
            }
        }

        if (Session.Return != null)
        {
            Session.Return();
        }
        else
        {
            if (Account.instance.EnableMultiview)
            {
                if ((AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1) && this.Session.IsTemporal)
                {
                    MenuTournaments.Instantiate(true, MultiviewSlot.ALL, MenuTournaments.TableType.TOURNAMENT);
                }
            }
            else
            {
                MenuMain.Instantiate();
            }
        }
    }

    protected virtual void OnSpectate(bool _Spectate)
    {
        // When the user stops spectating a non-tournament table, the table's buy-in is passed to
        // TryChangeMaximum of this game's desk categories.
        if (!_Spectate && !Session.IsTournament)
        {
            DeskCategoriesGroup.GetCategories(Session.Table.GameID).TryChangeMaximum(Session.Table.Buyin);
        }
    }

    private void CheckMessage()
    {
        // Skips loading while the camera moves; the load is retried on the next still frame.
        if (!m_CameraIsMoving)
        {
            LoadMessage();
        }
    }

    /// <summary>
    /// The GUICamera setter calls UnSubscribe and Subscribe around every camera swap, so overrides
    /// should add and remove the same handlers.
    /// </summary>
    protected virtual void SubscribeForCameraMovingEvent()
    {
        GUICamera.StartChangeView += OnStartChangeView;
        GUICamera.FinishChangeView += OnFinishChangeView;
    }

    protected virtual void UnSubscribeForCameraMovingEvent()
    {
        GUICamera.StartChangeView -= OnStartChangeView;
        GUICamera.FinishChangeView -= OnFinishChangeView;
    }
}
