/*
 * Builds a full-screen top menu bar with two framed side panels, a row of menu buttons, two
 * unread-count badges, and either a centred title button or a game title label with an online
 * counter. The static Create makes the node and the private Create lays everything out using the
 * camera width, so positions shift with screen size. Each button is tinted by
 * SelectColorForTopBar, which compares it with the selected menu stored before any button exists.
 * While enabled, the bar listens to the VIP skin event and re-runs UpdateOnlineCounter, which
 * hides the counter whenever one was created.
 */
using System;
using UnityEngine;

public class UIMenuBarSD : UIMenuBar
{
    public const float LABEL_HEIGHT = 32f;

    public const float LABEL_OFFSET = 56f;

    private const float PANEL_HEIGHT = 76f;

    private const float PANEL_OFFSET_Y = 12f;

    private const float PANEL_OFFSET_X = 12f;

    private const float PANEL_LEFT_WIDTH = 282f;

    private const float PANEL_RIGHT_WIDTH = 312f;

    /// <summary>
    /// Half alpha: buttons other than the selected menu are drawn at 50% opacity.
    /// </summary>
    private readonly Color DISABLE_BUTTON_COLOR = new Color(1f, 1f, 1f, 0.5f);

    private readonly Color ENABLE_BUTTON_COLOR = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// MenuKind.NON means no menu is selected, which leaves every button at full colour.
    /// </summary>
    private MenuKind m_SelectedMenu;

    private UINode m_OnlineCounter;

    public static UIMenuBarSD Create(UINode _Group, MenuKind _SelectedMenu, string _Title, MultiviewSlot _Slot)
    {
        UIMenuBarSD uIMenuBarSD = UITools.CreateObject<UIMenuBarSD>(_Group, ID);
        uIMenuBarSD.Create(_SelectedMenu, _Title, _Slot);
        return uIMenuBarSD;
    }

    /// <summary>
    /// The selector fills the gap between the two side panels; at width 960 it spans x 320 to 610,
    /// while the left panel ends at 294 and the right one starts at 636.
    /// </summary>
    public override Rect GameSelectorRect => new Rect(320f, 12f, UICamera.width - 670f, 76f);

    private void Create(MenuKind _SelectedMenu, string _Title, MultiviewSlot _Slot)
    {
        base.Create(new Rect(0f, 0f, UICamera.viewPort.width, UICamera.viewPort.height));
        // This must be set before the buttons below are built, because each one reads it through
        // SelectColorForTopBar.
        m_SelectedMenu = _SelectedMenu;
        UIImage.Create(this, "panel_frame_left", new Rect(PANEL_OFFSET_X, PANEL_OFFSET_Y, PANEL_LEFT_WIDTH, PANEL_HEIGHT), UIRender.GetStyle("frame"));
        // The right panel is anchored to the right edge, so at width 960 it starts at 960 - 312 -
        // 12 = 636.
        UIImage.Create(this, "panel_frame_right", new Rect(UICamera.width - PANEL_RIGHT_WIDTH - PANEL_OFFSET_X, PANEL_OFFSET_Y, PANEL_RIGHT_WIDTH, PANEL_HEIGHT), UIRender.GetStyle("frame"));
        UINode uINode = UINode.Create(this, "buttons", RectInLCS);
        uINode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        // Captured by both factory lambdas below: the text button sits at y -20 and its icon at
        // imageY + 20 = 0.
        float imageY = -20f;
        // The first factory builds the clickable text button and the second builds its icon, which
        // is set to ignore events. The dictionary shows Message events only when they carry a
        // badge and shows MyFriends events as not clickable.
        PopupButtons = UIPopupButtons.Create(uINode, "popup_buttons", delegate (UINode _Group, Action _Action)
        {
            UIButton uIButton = UIButton.Create(_Group, "main_button", new Rect(0f, imageY, 120f, 120f), Language.Get("NEWS_FEED_TITLE"), UIRender.GetStyle("menu_bar_button_events_text"), _Action);
            uIButton.Color = SelectColorForTopBar(MenuKind.MAIN);
            return uIButton;
        }, delegate (UINode _Group)
        {
            UINode iconImage = UIImage.Create(_Group, "main_button", new Rect(0f, imageY + 20f, 120f, 120f), UIRender.GetStyle("menu_bar_button_events"));
            iconImage.Color = SelectColorForTopBar(MenuKind.MAIN);
            iconImage.IgnoreEvents = true;
            return iconImage;
        }, _Slot, new System.Collections.Generic.Dictionary<ServerEventType, PopupShowType>
        {
            { ServerEventType.Message, PopupShowType.IF_HAVE_BADGE },
            { ServerEventType.MyFriends, PopupShowType.NOT_CLICKABLE }
        }, 38f, _ShowAnimatedNotifications: true);
        // The left buttons step by 94: the popup button at 0, store at 94, messages at 188.
        m_Buttons[MenuKind.STORE] = UIStoreButton.Create(uINode, "panel_button_store", new Rect(94f, imageY, 120f, 120f), Language.Get("STORE_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_store_text"), StoreButtonDelegate);
        m_Buttons[MenuKind.STORE].Color = SelectColorForTopBar(MenuKind.STORE);
        m_Buttons[MenuKind.SIGNALS] = UIButton.Create(uINode, "panel_button_messages", new Rect(188f, imageY, 120f, 120f), Language.Get("MESSAGES_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_messages"), SignalsButtonDelegate);
        m_Buttons[MenuKind.SIGNALS].Color = SelectColorForTopBar(MenuKind.SIGNALS);
        // The right buttons use the same 94 step from the right edge; at width 960 they land at
        // 634, 728 and 822.
        m_Buttons[MenuKind.FRIENDS] = UIButton.Create(uINode, "panel_button_friends", new Rect(UICamera.width - 313f - 13f, imageY, 120f, 120f), Language.Get("FRIENDS_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_friends"), FriendsButtonDelegate);
        m_Buttons[MenuKind.FRIENDS].Color = SelectColorForTopBar(MenuKind.FRIENDS);
        // With multiview, the middle slot holds settings (using a combined settings/help style)
        // and the last slot holds the screens button. Without it, help takes the middle slot and
        // settings the last. In that branch no HELP entry is added to m_Buttons.
        if (Account.instance.EnableMultiview)
        {
            m_Buttons[MenuKind.SETTINGS] = UIButton.Create(uINode, "panel_button_settings", new Rect(UICamera.width - 219f - 13f, imageY, 120f, 120f), Language.Get("SETTINGS_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_settings_help"), SettingsButtonDelegate);
            m_Buttons[MenuKind.SETTINGS].Color = SelectColorForTopBar(MenuKind.SETTINGS);
            MultiviewButton = UIMultiviewButton.Create(uINode, "panel_button_screens", new Rect(UICamera.width - 125f - 13f, imageY, 120f, 120f), UIRender.GetStyle("screens_button"));
        }
        else
        {
            m_Buttons[MenuKind.HELP] = UIButton.Create(uINode, "panel_button_help", new Rect(UICamera.width - 219f - 13f, imageY, 120f, 120f), Language.Get("HELP_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_help"), HelpButtonDelegate);
            m_Buttons[MenuKind.HELP].Color = SelectColorForTopBar(MenuKind.HELP);
            m_Buttons[MenuKind.SETTINGS] = UIButton.Create(uINode, "panel_button_settings", new Rect(UICamera.width - 125f - 13f, imageY, 120f, 120f), Language.Get("SETTINGS_MENU_TITLE"), UIRender.GetStyle("menu_bar_button_settings"), SettingsButtonDelegate);
            m_Buttons[MenuKind.SETTINGS].Color = SelectColorForTopBar(MenuKind.SETTINGS);
        }
        // Sits over the messages button's area and shows the unread message count at 0.8 scale.
        UIBadge.Create(this, "panel_count_messages", new Vector2(280f, 32f), () => UIMessages.GetUnreadCount(), TextAnchor.MiddleRight, null, null, 0.8f);
        // Over the popup button: the badge state is 1 when PopupButtons reports a minor badge,
        // otherwise 0.
        UIBadge.Create(this, "panel_count_events", new Vector2(92f, 32f), PopupButtons.GetFullBadgeCount, () => (UIBadge.StateType)(PopupButtons.IsMinorBadge() ? 1 : 0), TextAnchor.MiddleRight, null, null, 0.8f);
        if (!string.IsNullOrEmpty(_Title))
        {
            // The title width grows with the screen but is capped at 354; at width 960 it is 960 -
            // 673 = 287, centred at x 336.5.
            float titleWidth = Mathf.Min(354f, UICamera.width - 960f + 287f);
            UIButton.Create(this, "menu_title", new Rect((UICamera.width - titleWidth) * 0.5f, 25f, titleWidth, 50f), true, true, false, _Title, UIRender.GetStyle("menu_title"), MenuMain.Instantiate);
            // A title takes the place of the game title and the online counter, so neither is
            // built.
            return;
        }
        // The game title and counter only appear for a single-game build.
        if (AppConfig.GAMES_ID.Count == 1)
        {
            // The VIP skin uses a 186-wide block centred at the top; otherwise the label spans
            // from x 293 and is 615 narrower than the screen.
            Rect rect = ((!VipManager.instance.VipSkinEnabled) ? new Rect(293f, 20f, UICamera.width - 615f, 76f) : new Rect((UICamera.width - 186f) / 2f, 0f, 186f, 112f));
            UIStyle titleStyle = GetTitleStyle();
            UILabel.Create(this, "game_title", rect, string.Empty, titleStyle);
            Rect playerCountRect;
            switch (AppConfig.APP_ID)
            {
                case GameID.ROULETTE:
                    // Every game shares the same centred x, at width 960 that is 312.5; only the y
                    // offset differs per game.
                    playerCountRect = new Rect((UICamera.width - 307f) * 0.5f - 14f, 59f, 307f, 24f);
                    break;
                case GameID.BLACKJACK:
                    playerCountRect = new Rect((UICamera.width - 307f) * 0.5f - 14f, 80f, 307f, 24f);
                    break;
                case GameID.BACCARAT:
                    playerCountRect = new Rect((UICamera.width - 307f) * 0.5f - 14f, 85f, 307f, 24f);
                    break;
                case GameID.OMAHA:
                    playerCountRect = new Rect((UICamera.width - 307f) * 0.5f - 14f, 67f, 307f, 24f);
                    break;
                default:
                    playerCountRect = new Rect((UICamera.width - 307f) * 0.5f - 14f, 62f, 307f, 24f);
                    break;
            }
            m_OnlineCounter = UIOnlineCounter.Create(this, "player_online_counter", playerCountRect);
            // Called right away so the counter starts hidden.
            UpdateOnlineCounter();
        }
    }

    /// <summary>
    /// Picks the title style from the app's game ID. For POKER the VIP check happens only once,
    /// when the bar is created. Any other ID gives a null style.
    /// </summary>
    private UIStyle GetTitleStyle()
    {
        switch (AppConfig.APP_ID)
        {
            case GameID.ROULETTE:
                return UIRender.GetStyle("roulettist_title");
            case GameID.BLACKJACK:
                return UIRender.GetStyle("blackjack_title");
            case GameID.BACCARAT:
                return UIRender.GetStyle("baccarat_title");
            case GameID.OMAHA:
                return UIRender.GetStyle("omaha_title");
            case GameID.POKER:
                if (VipManager.instance.VipSkinEnabled)
                {
                    return UIRender.GetStyle("garbetia_title_vip");
                }
                return UIRender.GetStyle("garbetia_title");
            case GameID.TCPOKER:
                return UIRender.GetStyle("tcpoker_title");
            case GameID.SBPOKER:
                return UIRender.GetStyle("sbpoker_title");
            case GameID.SLOTS:
                return UIRender.GetStyle("slots_title");
            default:
                return null;
        }
    }

    private Color SelectColorForTopBar(MenuKind _BarItem)
    {
        // For example, with STORE selected, STORE stays at full colour and FRIENDS is dimmed. With
        // NON selected, every item stays at full colour.
        if (m_SelectedMenu != MenuKind.NON && m_SelectedMenu != _BarItem)
        {
            return DISABLE_BUTTON_COLOR;
        }
        return ENABLE_BUTTON_COLOR;
    }

    private void UpdateOnlineCounter()
    {
        // m_OnlineCounter stays null when a title was given or several game IDs exist, so this
        // check skips the hide.
        if (m_OnlineCounter.IsNotNULL())
        {
            m_OnlineCounter.gameObject.SetActive(false);
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Subscribing here and unsubscribing in DoDisable keeps exactly one handler attached per
        // enable cycle, and no handler while the bar is disabled.
        VipManager.instance.OnVipSkinEnable += UpdateOnlineCounter;
        UpdateOnlineCounter();
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        VipManager.instance.OnVipSkinEnable -= UpdateOnlineCounter;
    }
}
