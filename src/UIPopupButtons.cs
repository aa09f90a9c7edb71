/*
 * Shows server events as a column of popup buttons stacked above a main toggle button, and
 * registers itself with EventManager as an event presenter while it is enabled. Menu toggles,
 * incoming events, multiview switches and reset signals all rebuild a ButtonsAnimationState. That
 * state lists which button types are visible and in what order, sorted by priority, and is put in
 * a queue. Update takes one state at a time, moves every button to its index in that order, and
 * waits for all movement to finish before applying the state's blinking, hide timeouts and
 * notifications. The EventManager lock and promote or conditional event are shared with other
 * presenters, so this node takes and releases them in step with the buttons it shows.
 */
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using NewsFeed;

public class UIPopupButtons : UINode, IEventPresenter {
    /// <summary>
    /// One target layout. Order gives each visible type's place (its index), and the other
    /// collections hold effects that Update applies to those types only after every button has
    /// stopped moving.
    /// </summary>
    private class ButtonsAnimationState {
        public ButtonsAnimationState(List<ServerEventType> _ButtonsOrder) {
            // A copy is taken, so the priority sort in EnqueueAnimationState does not reorder the
            // list the caller built.
            this.Order = new List<ServerEventType>(_ButtonsOrder);
            BlinkingButtons = new List<ServerEventType>();
            AnimatedNotifications = new Dictionary<ServerEventType, UIPopupNotification>();
            KeepingNotifications = new Dictionary<ServerEventType, UIPopupNotification>();
            HideTimeouts = new Dictionary<ServerEventType, float>();
        }

        public List<ServerEventType> Order { get; private set; }
        public List<ServerEventType> BlinkingButtons { get; private set; }
        public Dictionary<ServerEventType, UIPopupNotification> AnimatedNotifications { get; private set; }
        public Dictionary<ServerEventType, UIPopupNotification> KeepingNotifications { get; private set; }
        public Dictionary<ServerEventType, float> HideTimeouts { get; private set; }
    }

    /// <summary>
    /// Seconds for each button move and for the main button coroutine, which advances by
    /// Time.deltaTime divided by this value.
    /// </summary>
    private const float ANIMATION_DURATION = 0.3f;
    /// <summary>
    /// Seconds after OpenMenu before Update closes the menu by itself.
    /// </summary>
    private const float CLOSE_MENU_TIMEOUT = 7f;
    /// <summary>
    /// How far left a button's side waypoint sits when it slides in or out horizontally.
    /// </summary>
    private const float MOVE_TO_LEFT_OFFSET = 200f;
    /// <summary>
    /// Read from RemoteConfig in Create. Types missing from it get priority 100 in
    /// EnqueueAnimationState.
    /// </summary>
    private Dictionary<ServerEventType, int> m_ButtonPriorities;
    private ButtonsAnimationState m_CurrentAnimation;
    private ButtonsAnimationState m_PrevAnimation;

    public static UIPopupButtons Create(UINode _Group, string _ID, Func<UINode, Action, UIButton> _CreateMainButtonDelegate, Func<UINode, UINode> _CreateMainButtonAnimDelegate, MultiviewSlot? _Slot, Dictionary<ServerEventType, PopupShowType> _ButtonShowTypes = null, float _ButtonsTopOffset = 0, bool _ShowAnimatedNotifications = true) {
        UIPopupButtons popup = UITools.CreateObject<UIPopupButtons>(_Group, _ID);
        popup.Create(_Group, _CreateMainButtonDelegate, _CreateMainButtonAnimDelegate, _Slot, _ButtonShowTypes, _ButtonsTopOffset, _ShowAnimatedNotifications);
        return popup;
    }

    /// <summary>
    /// Vertical gap between stacked buttons. Together with BUTTON_SIZE it gives the spacing used by
    /// GetPositionByPlace.
    /// </summary>
    private float BUTTONS_OFFSET { get { return AppConfig.IS_HD ? 12 : 20; } }
    private float BUTTON_SIZE { get { return AppConfig.IS_HD ? 48 : 58; } }

    /// <summary>
    /// Returns null when no configured button has this type. SupportsEvent and PresentEvent rely on
    /// this to ignore event types that have no button here.
    /// </summary>
    public UIPopupButton GetButtonByType(ServerEventType _Type) {
        if (m_Buttons != null) {
            return m_Buttons.FirstOrDefault(_B => _B.ButtonType == _Type);
        } else {
            return null;
        }
    }

    public int GetFullBadgeCount() {
        return UISignals.GetUnreadCount();
    }

    public bool IsMinorBadge() {
        return UISignals.IsMinorBadge();
    }

    #region animation
    /// <summary>
    /// Filled once in Create, in GetConfig order. That order is the starting order of
    /// GetActualOrder before the priority sort.
    /// </summary>
    private readonly List<UIPopupButton> m_Buttons = new List<UIPopupButton>();
    private UINode m_ButtonsRoot;

    /// <summary>
    /// Types that stay visible while the menu is closed. ShowButton adds to it, HideButton removes
    /// from it, and DoEnable clears it.
    /// </summary>
    private readonly HashSet<ServerEventType> m_ButtonsInClosedMenu = new HashSet<ServerEventType>();

    /// <summary>
    /// States run one after another, so a layout change never starts while buttons are still moving
    /// to an earlier one.
    /// </summary>
    private readonly Queue<ButtonsAnimationState> m_AnimationQueue = new Queue<ButtonsAnimationState>();

    private void Update() {
        if (m_CurrentAnimation != null) {
            // Despite its name, isAnimating stays true only when no button is still moving. The
            // current state's effects are held back until then.
            bool isAnimating = true;
            foreach (UIPopupButton button in m_Buttons) {
                if (button.IsNotNULL() && button.Moving) {
                    isAnimating = false;
                }
            }
            if (isAnimating) {
                foreach (UIPopupButton button in m_Buttons) {
                    if (button.IsNotNULL() && m_CurrentAnimation.BlinkingButtons.Contains(button.ButtonType)) {
                        button.StartBlinking();
                    }
                    if (button.IsNotNULL() && m_CurrentAnimation.HideTimeouts.ContainsKey(button.ButtonType)) {
                        button.SetHideTimeout(m_CurrentAnimation.HideTimeouts[button.ButtonType]);
                    }
                    if (button.IsNotNULL() && m_CurrentAnimation.AnimatedNotifications.ContainsKey(button.ButtonType)) {
                        // The second argument tells the button whether it is the current
                        // conditional event's button. UpdateState is handed over so the layout can
                        // be rebuilt once that animation ends.
                        button.StartEventAnimation(m_CurrentAnimation.AnimatedNotifications[button.ButtonType], EventManager.Instance.ConditionalEvent != null && EventManager.Instance.ConditionalEvent.Type == button.ButtonType, UpdateState);
                    }
                }
                // Kept so StartAnimating can tell which buttons are newly entering the order.
                m_PrevAnimation = m_CurrentAnimation;
                m_CurrentAnimation = null;
            }
        }
        // A queued state can start on the same frame the previous one finishes.
        if (m_CurrentAnimation == null && m_AnimationQueue.Count > 0) {
            m_CurrentAnimation = m_AnimationQueue.Dequeue();
            StartAnimating();
        }
        // OpenMenu sets the deadline and CloseMenu clears it, so this fires at most once per
        // opening.
        if (m_TimeToCloseMenu != null && Time.time > m_TimeToCloseMenu) {
            CloseMenu();
        }
    }

    protected override void DoEnable() {
        EventManager.Instance.RegisterPresenter(this);
        MultiviewManager.Instance.OnMultiviewChanged += OnMultiviewChanged;
        EventManager.OnPromoteEventReseted += OnPromoteEventReseted;
        EventManager.OnConditionalEventReseted += OnConditionalEventReseted;
        EventSink.CollectionUpdated += OnCollectionUpdate;
        // A null slot means this presenter is active in every multiview slot.
        PresenterIsEnabled = m_Slot == null || MultiviewManager.Instance.CurrentSlot == m_Slot;
        m_ButtonsInClosedMenu.Clear();
        // Queues a layout so the buttons match the current events right after enabling.
        UpdateState();
    }

    protected override void DoDisable() {
        // Stops the main button animation and any WaitForNotification that is still waiting for an
        // image.
        StopAllCoroutines();
        if (EventManager.Instance != null) {
            EventManager.Instance.UnregisterPresenter(this);
        }
        MultiviewManager.Instance.OnMultiviewChanged -= OnMultiviewChanged;
        EventManager.OnPromoteEventReseted -= OnPromoteEventReseted;
        EventManager.OnConditionalEventReseted -= OnConditionalEventReseted;
        EventSink.CollectionUpdated -= OnCollectionUpdate;
        // The layout state CloseMenu queues is thrown away by the Clear below. Instead, the
        // buttons are snapped back to their start position at the end of this method.
        CloseMenu(false);
        // The lock is released only if this instance took it, through ShowEvent or
        // OnCollectionUpdate.
        if (m_LockButton != null) {
            m_LockButton = null;
            if (EventManager.Instance != null) {
                EventManager.Instance.Lock.SetLock(false);
            }
        }
        m_AnimationQueue.Clear();
        m_CurrentAnimation = m_PrevAnimation = null;
        m_IsLastPresenter = false;
        if (m_WaitingNotification.IsNotNULL()) {
            m_WaitingNotification.Remove(-1);
        }
        m_WaitingNotification = null;
        foreach (UIPopupButton button in m_Buttons) {
            button.InstantReset(Vector2.zero, 0);
        }
    }

    #endregion
    #region processing events

    /// <summary>
    /// Touch-up events are only requested while the menu is open, which is the only time
    /// OnProcessEvent uses them.
    /// </summary>
    public override UIEventType SupportEvents { get { return m_Opened ? base.SupportEvents | UIEventType.TouchUp : base.SupportEvents; } }

    public override void OnProcessEvent(UIEvent _Event) {
        if (_Event.Type == UIEventType.TouchUp && m_MainButton.IsNotNULL()) {
            // A touch-up inside this node but outside the main button closes an open menu. Touches
            // on the main button are handled by its own toggle action.
            if (RectInLCS.Contains(_Event.GetLocalPosition(transform))) {
                if (!m_MainButton.RectInLCS.Contains(_Event.GetLocalPosition(m_MainButton.transform))
                    && m_Opened) {
                    CloseMenu(true);
                }
            }
        }
        base.OnProcessEvent(_Event);
    }

    #endregion
    #region IEventPresenter Members

    public bool PresenterIsEnabled { get; private set; }

    /// <summary>
    /// An event is accepted only if a button of its type exists and it can build a Table-style
    /// view.
    /// </summary>
    public bool SupportsEvent(ServerEventArgs _Args) {
        return GetButtonByType(_Args.Type).IsNotNULL() && _Args.HasValidView(UIContentStyle.Table);
    }

    public void PresentEvent(ServerEventArgs _Args) {
        QuestUpdatedEventArgs questUpdatedEventArgs = _Args as QuestUpdatedEventArgs;
        // A quest update for a quest that is neither done nor claimed makes the DailyQuests button
        // blink, whatever the event's own type is.
        if (questUpdatedEventArgs != null && !questUpdatedEventArgs.Quest.Claimed && !questUpdatedEventArgs.Quest.Done) {
            ShowButton(ServerEventType.DailyQuests, true, RemoteConfig.PopupButtonQuestUpdateTimeout, null);
        }
        if (_Args.HasValidView(UIContentStyle.Table)) {
            UIPopupButton buttonToShown = GetButtonByType(_Args.Type);
            if (buttonToShown.IsNULL()) {
                return;
            }
            // Conditional events always get an animated notification, even when notifications are
            // turned off for this instance.
            if (m_ShowAnimatedNotifications || _Args is IConditionalEvent) {
                UIPopupNotification notification = _Args.CreateView(m_MainButton, buttonToShown.RectInLCS, UIContentStyle.Table) as UIPopupNotification;
                // The event is dropped if CreateView returns nothing or something that is not a
                // UIPopupNotification.
                if (notification.IsNULL()) {
                    return;
                }
                ShowEvent(_Args, notification);
            } else {
                // Without a notification, a NOT_CLICKABLE button would have nothing to show, so
                // the event is ignored.
                if (buttonToShown.ShowType == PopupShowType.NOT_CLICKABLE) {
                    return;
                }
                ShowEvent(_Args, null);
            }
        }
    }

    /// <summary>
    /// Builds the button definitions on each call. Their order here becomes the order in m_Buttons.
    /// </summary>
    private List<PopupButtonConfig> GetConfig() {
        List<PopupButtonConfig> buttonConfigs = new List<PopupButtonConfig>() {
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Message,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_mail_icon_hd") : UIRender.GetStyle("game_mail_icon"),
                Action = () => {
                    MenuSignals.Instantiate(UISignals.PageType.Messages);
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_messages");
                },
                GetCount = UIMessages.GetUnreadCount,
                ShowType = PopupShowType.PERMANENT
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.NewsFeed,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_newsfeed_icon_hd") : UIRender.GetStyle("game_newsfeed_icon"),
                Action = () => {
                    MenuSignals.Instantiate(UISignals.PageType.NewsFeed);
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_newsfeed");
                },
                GetCount = GetNewsFeedBadgeCount,
                IsMinor = GetNewsFeedIsMinor,
                ShowType = PopupShowType.PERMANENT
            }
        };

        // The quests button exists only when quests are supported, so for this button
        // GetButtonByType can return null.
        if (DailyQuestManager.Instance.QuestsSupported) {
            buttonConfigs.Add(new PopupButtonConfig() {
                ButtonType = ServerEventType.DailyQuests,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_dailyq_icon_hd") : UIRender.GetStyle("game_dailyq_icon"),
                Action = () => {
                    MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.DailyQuests);
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_quests");
                },
                GetCount = () => DailyQuestManager.Instance.GetBadgeCount(),
                IsMinor = () => DailyQuestManager.Instance.IsMinorBadge(),
                ShowType = PopupShowType.PERMANENT
            });
        }

        // Each news feed category button takes its badge count from the matching entry in
        // NewsFeedCategoryManager.Instance.Categories, looked up here at build time.
        buttonConfigs.AddRange(new List<PopupButtonConfig>() {
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Collections,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_collection_icon_hd") : UIRender.GetStyle("game_collection_icon"),
                GetCount = CollectionManager.Instance.GetUnreadCount,
                Action = () => {
                    // With multiview enabled, collections open as a profile page; otherwise they
                    // open as a dialog.
                    if (Account.instance.EnableMultiview) {
                        MenuProfile.Instantiate(UIProfile.PageType.Collection);
                    } else {
                        UIDialogCollection.Instantiate();
                    }
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_collections");
                }
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.MyFriends,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_my_friends_icon_hd") : UIRender.GetStyle("game_my_friends_icon"),
                Action = () => {
                    MenuFriends.Instantiate();
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_friends");
                },
                ShowType = PopupShowType.PERMANENT
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Sale,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_sale_hd") : UIRender.GetStyle("game_side_button_sale"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Sale].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Sale),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Tournaments,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_tournaments_hd") : UIRender.GetStyle("game_side_button_tournaments"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Tournaments].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Tournaments),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Achievements,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_achievements_hd") : UIRender.GetStyle("game_side_button_achievements"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Achievements].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Achievements),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Level,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_level_hd") : UIRender.GetStyle("game_side_button_level"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Level].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Level),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.WelcomeBonus,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_welcome_bonus_hd") : UIRender.GetStyle("game_side_button_welcome_bonus"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.WelcomeBonus].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.WelcomeBonus),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.SpecialOffers,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_event_icon_hd") : UIRender.GetStyle("game_side_button_event_icon"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.SpecialOffers].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.SpecialOffers),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Bonuses,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_bonus_hd") : UIRender.GetStyle("game_side_button_bonus"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Bonuses].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Bonuses),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Friends,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_friends_icon_hd") : UIRender.GetStyle("game_friends_icon"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Friends].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Friends),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Gifts,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_bonus_hd") : UIRender.GetStyle("game_side_button_bonus"),
                GetCount = NewsFeedCategoryManager.Instance.Categories[ServerEventType.Gifts].GetBadgeCountForCategory,
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Gifts),
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.Offers,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_offer_icon_hd") : UIRender.GetStyle("game_offer_icon"),
                ShowType = PopupShowType.NOT_CLICKABLE
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.TableCategory,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_newcategory_icon_hd") : UIRender.GetStyle("game_newcategory_icon"),
                Action = () => {
                    // Opens a table search for the last new-category event if there is one, and
                    // the lobby otherwise.
                    if (EventManager.Instance.LastNewTableCategoryEvent != null) {
                        EventManager.Instance.LastNewTableCategoryEvent.SearchTable();
                    } else {
                        MenuLobby.Instantiate();
                    }
                }
            },
            new PopupButtonConfig() {
                ButtonType = ServerEventType.MTT,
                Style = AppConfig.IS_HD ? UIRender.GetStyle("game_side_button_tournaments_hd") : UIRender.GetStyle("game_side_button_tournaments"),
                Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Tournaments),
            },
        });
        return buttonConfigs;
    }

    /// <summary>
    /// Sets up the node tree root, main button, optional animated node and buttons_root, then one
    /// UIPopupButton per config. It ends with a first UpdateState, because DoEnable's UpdateState
    /// returns early while m_Buttons is empty.
    /// </summary>
    private void Create(UINode _Group, Func<UINode, Action, UIButton> _CreateMainButtonDelegate, Func<UINode, UINode> _CreateMainButtonAnimDelegate, MultiviewSlot? _Slot, Dictionary<ServerEventType, PopupShowType> _ButtonShowTypes, float _ButtonsTopOffset, bool _ShowAnimatedNotifications) {
        this.Create(_Group.RectInLCS);

        m_ButtonPriorities = RemoteConfig.PopupButtonPriorities;
        m_ShowAnimatedNotifications = _ShowAnimatedNotifications;

        m_Slot = _Slot;
        PresenterIsEnabled = m_Slot == null || MultiviewManager.Instance.CurrentSlot == m_Slot;

        m_Root = UINode.Create(this, "root", RectInLCS, false);

        // The main button toggles the menu. A separate delegate may supply the node that is
        // animated; otherwise the button animates itself.
        m_MainButton = _CreateMainButtonDelegate.Invoke(m_Root, () => {
            if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_more");
            if (m_Opened) {
                CloseMenu();
            } else {
                OpenMenu();
            }
        });

        if (_CreateMainButtonAnimDelegate != null) {
            m_MainButtonAnim = _CreateMainButtonAnimDelegate.Invoke(m_Root);
        } else {
            m_MainButtonAnim = m_MainButton;
        }
        // The animated node starts 20 units below its parent origin, and that y offset becomes the
        // rest position MoveMainButton returns to.
        m_MainButtonAnim.RectInLCS = new Rect(new Vector2(0, -20), m_MainButton.RectInLCS.size);
        m_MainButtonAnimStartOffset = m_MainButtonAnim.Offset.y;

        // buttons_root starts half a button width left of the main button's centre, so place
        // offsets with x = 0 stack the buttons centred over it.
        m_ButtonsRoot = UINode.Create(m_Root, "buttons_root",
                                      new Rect(m_MainButton.Rect.center.x - BUTTON_SIZE / 2, m_Root.RectInLCS.y + _ButtonsTopOffset,
                                               m_Root.RectInLCS.width - m_MainButton.RectInLCS.center.x + BUTTON_SIZE / 2, m_Root.RectInLCS.height), false);

        List<PopupButtonConfig> l = GetConfig();
        foreach (PopupButtonConfig config in l) {
            // A caller-given show type replaces the config default for that button type.
            if (_ButtonShowTypes != null && _ButtonShowTypes.ContainsKey(config.ButtonType)) {
                config.ShowType = _ButtonShowTypes[config.ButtonType];
            }
            // The callback passed here runs HideButton for this button's type.
            UIPopupButton button = UIPopupButton.Create(m_ButtonsRoot, "button_" + config.ButtonType, new Rect(0, 0, BUTTON_SIZE, BUTTON_SIZE), config, (_Button) => HideButton(_Button.ButtonType));
            // Place -1 maps to the zero offset. Hidden buttons rest there and start inactive until
            // a layout moves them.
            button.Offset = GetPositionByPlace(-1);
            button.TouchOffset = new RectOffs(0, UICamera.width, 0, 0);
            button.gameObject.SetActive(false);
            m_Buttons.Add(button);
        }
        // Until this runs, UpdateState returns early because m_Buttons is still empty.
        UpdateState();
    }

    /// <summary>
    /// While the menu is closed the promote event does not affect GetActualOrder, so the layout is
    /// rebuilt only when the menu is open.
    /// </summary>
    private void OnPromoteEventReseted() {
        if (m_Opened) {
            UpdateState();
        }
    }

    private void OnConditionalEventReseted() {
        UpdateState();
    }

    /// <summary>
    /// Called through a button's callback. Dropping the type from the closed-menu set takes it out
    /// of the closed layout, and the lock is released if this button held it.
    /// </summary>
    private void HideButton(ServerEventType _Type) {
        m_ButtonsInClosedMenu.Remove(_Type);
        UpdateState();
        if (_Type == m_LockButton) {
            m_LockButton = null;
            EventManager.Instance.Lock.SetLock(false);
        }
    }

    /// <summary>
    /// Set when this presenter has just lost the active slot, so GetActualOrder keeps showing the
    /// conditional event here until the slot changes again while inactive.
    /// </summary>
    bool m_IsLastPresenter = false;
    private MultiviewSlot? m_Slot;
    /// <summary>
    /// The notification still waiting for its image, kept so DoDisable can remove it.
    /// </summary>
    private UIPopupNotification m_WaitingNotification;
    private void OnMultiviewChanged(MultiviewSlot _MultiviewSlot) {
        bool wasActive = PresenterIsEnabled;
        PresenterIsEnabled = m_Slot == null || _MultiviewSlot == m_Slot;
        // When the slot is lost, the menu closes without the main button animation, and a promoted
        // button shown in the closed menu gets a hide timeout of zero.
        if (wasActive && !PresenterIsEnabled) {
            m_IsLastPresenter = true;
            CloseMenu(false);
            if (EventManager.Instance.PromoteEvent != null) {
                if (m_ButtonsInClosedMenu.Contains(EventManager.Instance.PromoteEvent.Value)) {
                    UIPopupButton button = GetButtonByType(EventManager.Instance.PromoteEvent.Value);
                    if (button.IsNotNULL()) {
                        button.SetHideTimeout(0);
                    }
                }
            }
        }
        // A second change that leaves this presenter inactive ends its last-presenter role.
        if (!wasActive && !PresenterIsEnabled) {
            m_IsLastPresenter = false;
        }
        UpdateState();
    }

    /// <summary>
    /// The open menu shows PERMANENT buttons, IF_HAVE_BADGE buttons whose count is above zero,
    /// closed-menu buttons and the promoted type. The closed menu shows only the closed-menu set,
    /// in HashSet order, which the later sort replaces anyway.
    /// </summary>
    private List<ServerEventType> GetActualOrder() {
        List<ServerEventType> order = new List<ServerEventType>();
        if (m_Opened) {
            foreach (UIPopupButton b in m_Buttons) {
                if (b.ShowType == PopupShowType.PERMANENT ||
                    (b.ShowType == PopupShowType.IF_HAVE_BADGE && b.GetBadgeCount != null && b.GetBadgeCount() > 0) ||
                    m_ButtonsInClosedMenu.Contains(b.ButtonType) ||
                    b.ButtonType == EventManager.Instance.PromoteEvent) {
                    order.Add(b.ButtonType);
                }
            }
        } else {
            order.AddRange(m_ButtonsInClosedMenu);
        }
        // The conditional event's button is added once, and only for the active presenter or the
        // last one.
        if ((PresenterIsEnabled || m_IsLastPresenter) && EventManager.Instance.ConditionalEvent != null && !order.Contains(EventManager.Instance.ConditionalEvent.Type)) {
            order.Add(EventManager.Instance.ConditionalEvent.Type);
        }
        return order;
    }

    private void UpdateState() {
        // Guards the calls that DoEnable and event handlers can make before Create has filled the
        // buttons.
        if (m_Buttons == null || m_Buttons.Count == 0) {
            return;
        }

        List<ServerEventType> order = GetActualOrder();

        ButtonsAnimationState state = new ButtonsAnimationState(order);

        // A conditional button without a notification gets a keep view. It is hidden until
        // StartAnimating links it to the button.
        if (EventManager.Instance.ConditionalEvent != null && order.Contains(EventManager.Instance.ConditionalEvent.Type)) {
            UIPopupButton button = GetButtonByType(EventManager.Instance.ConditionalEvent.Type);
            if (button.IsNotNULL() && !button.HasNotification) {
                UIPopupNotification notification = EventManager.Instance.ConditionalEvent.CreateKeepView(m_MainButton, button.RectInLCS) as UIPopupNotification;
                if (notification.IsNotNULL()) {
                    state.KeepingNotifications.Add(EventManager.Instance.ConditionalEvent.Type, notification);
                    notification.gameObject.SetActive(false);
                }
            }
        }

        EnqueueAnimationState(state);
    }

    /// <summary>
    /// Makes a type visible in the closed menu as well and queues a layout that also blinks,
    /// animates or times it out. Types with no button are ignored.
    /// </summary>
    private void ShowButton(ServerEventType _Type, bool _Blink, float _HideTimeout, UIPopupNotification _Notification) {
        UIPopupButton button = GetButtonByType(_Type);
        if (button.IsNotNULL()) {
            m_ButtonsInClosedMenu.Add(_Type);

            List<ServerEventType> order = GetActualOrder();

            ButtonsAnimationState state = new ButtonsAnimationState(order);

            if (_Blink) {
                state.BlinkingButtons.Add(_Type);
            }
            if (_Notification.IsNotNULL()) {
                state.AnimatedNotifications.Add(_Type, _Notification);
            }
            // The timeout is always recorded, even when it is zero, which NOT_CLICKABLE and
            // conditional notifications pass from WaitForNotification.
            state.HideTimeouts.Add(button.ButtonType, _HideTimeout);

            EnqueueAnimationState(state);
        }
    }

    private void EnqueueAnimationState(ButtonsAnimationState _State) {
        // Priorities are computed at enqueue time. A new notification in this state is 10000, the
        // conditional event 5000, a button already holding a notification 7000, the promoted type
        // 1000, otherwise the remote value or 100.
        Func<ServerEventType, int> priority = (ServerEventType _Type) => {
            if (_State.AnimatedNotifications.ContainsKey(_Type)) {
                return 10000;
            } else {
                // This test comes before HasNotification, so a conditional event's button stays at
                // 5000 even when it holds a notification.
                if (EventManager.Instance.ConditionalEvent != null && EventManager.Instance.ConditionalEvent.Type == _Type) {
                    return 5000;
                } else {
                    UIPopupButton button = GetButtonByType(_Type);
                    if (button.IsNotNULL() && button.HasNotification) {
                        return 7000;
                    }
                    if (EventManager.Instance.PromoteEvent == _Type) {
                        return 1000;
                    } else {
                        return m_ButtonPriorities.ContainsKey(_Type) ? m_ButtonPriorities[_Type] : 100;
                    }
                }
            }
        };
        // Sorted descending, so index 0 is the lowest place above the main button. For example, a
        // Sale button at 7000 takes place 0 and the conditional button at 5000 takes place 1.
        // List.Sort is not stable, so equal priorities may not keep config order.
        _State.Order.Sort((_X, _Y) => priority(_Y).CompareTo(priority(_X)));
        m_AnimationQueue.Enqueue(_State);
    }

    /// <summary>
    /// Runs once when a state is dequeued. Every button either moves to its index in the new order
    /// or goes to place -1.
    /// </summary>
    private void StartAnimating() {
        foreach (UIPopupButton button in m_Buttons) {
            if (button.IsNULL()) {
                continue;
            }
            // Keep views made by UpdateState are attached now, at the time the layout is actually
            // applied.
            if (m_CurrentAnimation.KeepingNotifications.ContainsKey(button.ButtonType)) {
                button.LinkNotification(m_CurrentAnimation.KeepingNotifications[button.ButtonType]);
            }
            // A button with a notification moves sideways when it leaves the order, when there is
            // no previous state, or when it was absent from the previous order. Otherwise it moves
            // vertically.
            bool isListed = button.HasNotification && (!m_CurrentAnimation.Order.Contains(button.ButtonType) || m_PrevAnimation == null || !m_PrevAnimation.Order.Contains(button.ButtonType));
            MoveButtonToPlace(button, m_CurrentAnimation.Order.Contains(button.ButtonType) ? m_CurrentAnimation.Order.IndexOf(button.ButtonType) : -1, isListed);
        }
    }

    /// <summary>
    /// Builds the start, middle and end waypoints and the easing for one button's move. A button
    /// already at its target is left alone.
    /// </summary>
    private void MoveButtonToPlace(UIPopupButton _Button, int _Place, bool _Horizontal) {
        Vector2 newPos = GetPositionByPlace(_Place);
        if (Mathf.Approximately(_Button.Offset.x, newPos.x) && Mathf.Approximately(_Button.Offset.y, newPos.y)) {
            return;
        }
        // When sliding in, the button first jumps MOVE_TO_LEFT_OFFSET left of its target and then
        // slides right into place. Otherwise the move starts from where the button is.
        Vector2 middle = _Horizontal && _Place >= 0 ? new Vector2(newPos.x - MOVE_TO_LEFT_OFFSET, newPos.y) : _Button.Offset;
        // When sliding out, the button moves MOVE_TO_LEFT_OFFSET left of where it is before going
        // to place -1.
        Vector2 middleEnd = _Horizontal && _Place == -1 ? new Vector2(_Button.Offset.x - MOVE_TO_LEFT_OFFSET, _Button.Offset.y) : newPos;
        // For an inactive presenter the leftward slide out is skipped, and both waypoints stay at
        // the current offset.
        if (_Horizontal && _Place == -1 && !PresenterIsEnabled) {
            middleEnd = middle;
        }
        // Sideways moves are linear. Vertical moves use EaseOutBack when rising and EaseInOutBack
        // when lowering, and the last argument flags a move to the hidden place.
        _Button.StartMoving(middle, middleEnd, newPos, ANIMATION_DURATION, _Horizontal
                                    ? (UIPopupButton.OffsetCurve)Vector2.Lerp
                                    : _Button.Offset.y < newPos.y ? (UIPopupButton.OffsetCurve)Utility.EaseOutBack : (UIPopupButton.OffsetCurve)Utility.EaseInOutBack,
                                    (_Place == -1 && !_Horizontal) ? (Func<float, float, float, float>)Utility.EaseInOutBack : Mathf.Lerp,
                                    (_Place == -1));
    }

    /// <summary>
    /// m_Opened is cleared before UpdateState, so the queued layout keeps only closed-menu buttons
    /// and the conditional button.
    /// </summary>
    private void CloseMenu(bool _AnimateMainButton = true) {
        m_Opened = false;
        m_TimeToCloseMenu = null;
        UpdateState();
        if (_AnimateMainButton) {
            StartMainButtonAnimation(false);
        }
    }

    /// <summary>
    /// m_Opened is set first, so UpdateState includes every button the open menu should show.
    /// </summary>
    private void OpenMenu() {
        m_Opened = true;
        UpdateState();
        m_TimeToCloseMenu = Time.time + CLOSE_MENU_TIMEOUT;
        StartMainButtonAnimation(true);
    }

    /// <summary>
    /// Place -1 is the hidden origin, and place n sits 64 + n × (size + gap) up. For example, with
    /// non-HD sizes place 2 is at 64 + 78 × 2 = 220, and with HD sizes at 64 + 60 × 2 = 184.
    /// </summary>
    private Vector2 GetPositionByPlace(int _Place) {
        return _Place < 0  ? Vector2.zero :
                             new Vector2(0, 64 + (BUTTON_SIZE + BUTTONS_OFFSET) * _Place);
    }

    #endregion
    #region main button

    private UINode m_Root;
    private UINode m_MainButton;
    private UINode m_MainButtonAnim;
    /// <summary>
    /// Rest y offset that every main button animation starts from and ends on.
    /// </summary>
    private float m_MainButtonAnimStartOffset;
    /// <summary>
    /// Handle to the running coroutine, so a new animation can stop the old one before both write
    /// Offset.
    /// </summary>
    private IEnumerator m_MainButtonAnimation;

    private void StartMainButtonAnimation(bool _Down) {
        if (m_MainButtonAnimation != null) {
            StopCoroutine(m_MainButtonAnimation);
        }
        m_MainButtonAnimation = MoveMainButton(ANIMATION_DURATION, _Down);
        StartCoroutine(m_MainButtonAnimation);
    }

    /// <summary>
    /// t goes from 0 to 1 over _Duration seconds. The node is then snapped back to its rest offset
    /// and the handle cleared.
    /// </summary>
    IEnumerator MoveMainButton(float _Duration, bool _Down) {
        float t = 0;
        if (_Down) {
            while (t < 1) {
                // Only the part of the 0→90 curve above 90 moves the node, so it stays at rest
                // unless the easing goes past its end value.
                m_MainButtonAnim.Offset = new Vector2(m_MainButtonAnim.Offset.x, m_MainButtonAnimStartOffset + Mathf.Max(0, Utility.EaseOutBack(0, 90, t) - 90f));
                t += Time.deltaTime / _Duration;
                yield return null;
            }
        } else {
            while (t < 1) {
                // The offset is the gap between the eased and the linear 20→0 curves, so the node
                // returns to rest wherever the two meet.
                m_MainButtonAnim.Offset = new Vector2(m_MainButtonAnim.Offset.x, m_MainButtonAnimStartOffset + Utility.EaseInOutBack(20f, 0, t) - Mathf.Lerp(20f, 0, t));
                t += Time.deltaTime / _Duration;
                yield return null;
            }
        }
        m_MainButtonAnim.Offset = new Vector2(m_MainButtonAnim.Offset.x, m_MainButtonAnimStartOffset);
        m_MainButtonAnimation = null;
    }

    #endregion
    #region notification

    private bool m_Opened;
    /// <summary>
    /// Time.time deadline for the automatic close, null while closed.
    /// </summary>
    private float? m_TimeToCloseMenu;

    private bool m_ShowAnimatedNotifications;

    /// <summary>
    /// Type whose showing took the EventManager lock. It is released when that button hides or this
    /// node is disabled.
    /// </summary>
    private ServerEventType? m_LockButton;

    /// <summary>
    /// Takes the lock, updates the conditional or promote event, and then shows the button either
    /// straight away or after its notification image loads.
    /// </summary>
    private void ShowEvent(ServerEventArgs _Args, UIPopupNotification _Notification) {
        UIPopupButton buttonToShown = GetButtonByType(_Args.Type);
        if (buttonToShown.IsNULL()) {
            return;
        }

        EventManager.Instance.Lock.SetLock(true);
        m_LockButton = _Args.Type;

        // The layout queued here is built while ConditionalEvent is null, so it neither adds that
        // type through the conditional rule nor makes a keep view for it. The event is restored
        // right after.
        if (_Args is IConditionalEvent) {
            EventManager.Instance.ConditionalEvent = null;
            UpdateState();
            EventManager.Instance.ConditionalEvent = (IConditionalEvent)_Args;
        } else {
            // The previous promotion is reset before the new layout is built, so the old promoted
            // type drops out of it.
            EventManager.Instance.ResetPromoteEvent();
            UpdateState();
            if (buttonToShown.ShowType != PopupShowType.NOT_CLICKABLE) {
                Func<bool> conditionForPromote = null;
                // If the button already shows a badge, the promotion is given a condition that
                // turns true once the badge count falls to zero.
                if (buttonToShown.GetBadgeCount != null && buttonToShown.GetBadgeCount() > 0) {
                    conditionForPromote = () => buttonToShown.GetBadgeCount() == 0;
                }
                EventManager.Instance.SetPromoteEvent(_Args.Type, RemoteConfig.PopupButtonPromoteEventTimeout, conditionForPromote);
            }
        }

        // Notification buttons wait for the image to load. Otherwise the button appears right
        // away, without blinking, for the no-notification timeout.
        if (_Notification.IsNotNULL()) {
            StartCoroutine(WaitForNotification(_Notification, _Args));
        } else {
            ShowButton(_Args.Type, false, RemoteConfig.PopupButtonWithoutNotificationTimeout, null);
        }
    }

    private IEnumerator WaitForNotification(UIPopupNotification _Notification, ServerEventArgs _Args) {
        UIPopupButton buttonToShown = GetButtonByType(_Args.Type);
        if (buttonToShown.IsNULL()) {
            yield break;
        }

        // Remembered while waiting, so DoDisable can remove a notification that never got shown.
        m_WaitingNotification = _Notification;
        yield return StartCoroutine(_Notification.WaitUntilImageIsLoaded());
        m_WaitingNotification = null;

        // NOT_CLICKABLE and conditional notifications get a zero hide timeout. Others stay in the
        // closed menu for the remote-config timeout.
        ShowButton(_Args.Type, false, (buttonToShown.ShowType == PopupShowType.NOT_CLICKABLE || _Args is IConditionalEvent) ? 0 : RemoteConfig.PopupButtonInClosedMenuTimeout, _Notification);
    }

    /// <summary>
    /// Removes the counts already shown by other visible buttons (not NewsFeed or Message) from the
    /// news feed unread counts. For example, 5 unread major items minus a Sale badge of 3 gives 2.
    /// If the major remainder is 0 or less, the minor remainder is returned instead.
    /// </summary>
    private int GetNewsFeedBadgeCount() {
        if (m_Buttons == null) {
            return 0;
        }
        int majorCount = 0;
        int minorCount = 0;
        foreach (ServerEventType type in GetActualOrder()) {
            UIPopupButton button = GetButtonByType(type);
            if (button.IsNotNULL() && type != ServerEventType.NewsFeed && type != ServerEventType.Message && button.GetBadgeCount != null) {
                if (button.IsMinor == null || !button.IsMinor()) {
                    majorCount += button.GetBadgeCount();
                } else {
                    minorCount += button.GetBadgeCount();
                }
            }
        }
        majorCount = UINewsFeed.GetUnreadMajorCount() - majorCount;
        minorCount = UINewsFeed.GetUnreadMinorCount() - minorCount;
        // When no major items are left, the minor remainder is returned, and it can be zero or
        // below.
        return majorCount > 0 ? majorCount : minorCount;
    }

    /// <summary>
    /// Uses the same major subtraction as GetNewsFeedBadgeCount, so the badge is minor exactly when
    /// that method falls back to the minor count.
    /// </summary>
    private bool GetNewsFeedIsMinor() {
        if (m_Buttons == null) {
            return false;
        }
        int majorCount = 0;
        foreach (ServerEventType type in GetActualOrder()) {
            UIPopupButton button = GetButtonByType(type);
            if (button.IsNotNULL() && type != ServerEventType.NewsFeed && type != ServerEventType.Message && button.GetBadgeCount != null) {
                if (button.IsMinor == null || !button.IsMinor()) {
                    majorCount += button.GetBadgeCount();
                }
            }
        }
        majorCount = UINewsFeed.GetUnreadMajorCount() - majorCount;
        return majorCount <= 0;
    }

    /// <summary>
    /// Only the active presenter reacts, and only when no other event holds the lock. It then
    /// replaces any promotion with a blinking Collections button.
    /// </summary>
    private void OnCollectionUpdate(CollectionUpdatedEventArgs _Args) {
        if (PresenterIsEnabled && !EventManager.Instance.Lock.Locked) {
            if (EventManager.Instance.PromoteEvent != null) {
                EventManager.Instance.ResetPromoteEvent();
            }
            // The lock is recorded as Collections-owned, so HideButton on Collections releases it.
            m_LockButton = ServerEventType.Collections;
            EventManager.Instance.Lock.SetLock(true);
            ShowButton(ServerEventType.Collections, true, RemoteConfig.PopupButtonCollectionUpdateTimeout, null);
        }
    }

    #endregion
}
