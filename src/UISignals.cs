/*
 * Builds a tabbed window with a messages page, a news feed page and, when
 * AppConfig.SUPPORT_SUPPORT is on, a support page, and stores the chosen page on the account.
 * Create settles the start page through CheckPageType, registers page descriptors and gives
 * CreatePage to the window as the page factory. The player and news category held in fields are
 * used once, by the first page built or shown after Create or Open. Page switches pass through
 * OnWindowPageChanged, which shows or hides the messages page and hands the pending category to
 * the news feed. Static helpers add unread counts for badges.
 */
using UnityEngine;

public class UISignals : UINode
{
    public enum PageType
    {
        None,

        Messages,
        NewsFeed,
        Support
    }

    private UITabbedWindow m_Window;
    /// <summary>
    /// m_Player and m_Category are one-shot hand-offs: Create or Open sets them, and CreatePage or
    /// OnWindowPageChanged clears them to null or None when it reads them.
    /// </summary>
    private PlayerInfo m_Player;
    private ServerEventType m_Category;
    /// <summary>
    /// Set by OnShow and OnHide, so that in multiview a messages page reached by a tab switch
    /// starts shown only while this node is visible.
    /// </summary>
    private bool m_Shown;
    private System.Action m_CloseAction;

    /// <summary>
    /// Mirrors Account.instance.LastSignalsPage; UpdateLastPage writes to the account only when the
    /// value changes.
    /// </summary>
    private PageType m_LastPage;

    public static string ID { get { return "UISignals"; } }

    public UISignals()
    {
    }

    public static UISignals Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, PlayerInfo _Player, System.Action _CloseAction,
                                   UITabbedWindow.ViewMode _ViewMode, bool _Preload, MultiviewSlot? _Slot, ServerEventType _Category = ServerEventType.None)
    {
        UISignals node = UITools.CreateObject<UISignals>(_Parent, _ID);
        node.Create(_Rect, _Start, _Player, _CloseAction, _ViewMode, _Preload, _Slot, _Category);
        return node;
    }

    public static int GetUnreadCount()
    {
        return UIMessages.GetUnreadCount() +
               UINewsFeed.GetUnreadCount();
    }

    public static int GetUnreadMajorCount()
    {
        return UIMessages.GetUnreadCount() +
               UINewsFeed.GetUnreadMajorCount();
    }

    public static int GetUnreadMinorCount()
    {
        return UINewsFeed.GetUnreadMinorCount();
    }

    /// <summary>
    /// The badge is minor only when there are no unread messages and the news feed reports a minor
    /// badge; any unread message makes it major.
    /// </summary>
    public static bool IsMinorBadge()
    {
        return UIMessages.GetUnreadCount() <= 0 && UINewsFeed.IsMinorBadge();
    }

    public void Create(Rect _Rect, PageType _Start, PlayerInfo _Player, System.Action _CloseAction,
                       UITabbedWindow.ViewMode _ViewMode, bool _Preload, MultiviewSlot? _Slot, ServerEventType _Category)
    {
        base.Create(_Rect);

        m_Player = _Player;
        m_CloseAction = _CloseAction;
        m_Category = _Category;
        // The start page must be settled before the window exists, because m_LastPage is passed to
        // UITabbedWindow.Create as the first page. For example, None with unread major news
        // becomes NewsFeed.
        UpdateLastPage(CheckPageType(_Start));

        var Pages = new System.Collections.Generic.List<UITabbedWindow.DialogPage>();

        Pages.Add(new UITabbedWindow.DialogPage
                {
                    Type = PageType.Messages,
                    Title = Language.Get("MESSAGES_MESSAGES_PAGE"),
                    GetCount = UIMessages.GetUnreadCount
                });

        Pages.Add(new UITabbedWindow.DialogPage
                {
                    Type = PageType.NewsFeed,
                    Title = Language.Get("NEWS_FEED_TITLE"),
                    GetCount = UINewsFeed.GetUnreadCount,
                    IsMinorBadge = UINewsFeed.IsMinorBadge
                });

        // When this flag is off, CheckPageType turns requests for Support into NewsFeed, so a page
        // that has no tab is not passed to the window.
        if (AppConfig.SUPPORT_SUPPORT)
        {
            Pages.Add(new UITabbedWindow.DialogPage
                    {
                        Type = PageType.Support,
                        Title = Language.Get("MESSAGES_SUPPORT_PAGE")
                    });
        }

        // In multiview the window gets no close action; the close action still reaches the
        // messages page through CreatePage.
        m_Window = UITabbedWindow.Create(this, "tabbed_window", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height),
                                         m_LastPage, Pages.ToArray(), CreatePage, _ViewMode, _Preload, Account.instance.EnableMultiview ? null : _CloseAction);
        // DoDestroy unsubscribes this handler again.
        m_Window.OnPageChanged += OnWindowPageChanged;

        // The popup buttons, the badge and the multiview button are added only in multiview, on
        // non-HD builds, when a slot is given.
        if (Account.instance.EnableMultiview && !AppConfig.IS_HD && _Slot != null)
        {
            UINode Group = UINode.Create(this, "popups_node", new RectOffs(0f, 0f, -20f, 0f).Add(RectInLCS));

            var popupButtons = UIPopupButtons.Create(Group, "popup_buttons", delegate(UINode _Group, System.Action _Action)
            {
                var btn = UIButton.Create(_Group, "main_button", new Rect(13f, 0f, 65f, 67f), string.Empty,
                                          UIRender.GetStyle("menu_signals_events_button"), _Action);
                UIImage.Create(btn, "icon", new Rect(0f, 0f, btn.RectInLCS.size.x, btn.RectInLCS.size.y - 20f),
                               UIRender.GetStyle("game_menu_icon")).IgnoreEvents = true;
                return btn;
            }, null, _Slot, new System.Collections.Generic.Dictionary<ServerEventType, PopupShowType>
            {
                {ServerEventType.Message, PopupShowType.IF_HAVE_BADGE}
            });
            
            // The badge reads its count and its major or minor state from the popup buttons
            // through these delegates.
            UIBadge.Create(Group, "panel_count_store", new Vector2(73f, 39f),
                           popupButtons.GetFullBadgeCount,
                           () => popupButtons.IsMinorBadge() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR,
                           TextAnchor.MiddleRight);
            var btnStyle = UIRender.GetStyle("screens_button_frame");
            // For example, a sprite 90 high gives btnY = -(120 - 90) = -30.
            float btnY = -(120f - btnStyle.SpriteSize.height);
            UIMultiviewButton.Create(this, "view_signals_button_screens", new Rect(UICamera.width - 110f, btnY, 120f, 120f),
                                     UIRender.GetStyle("screens_button"));
            // Mathf.Min takes whichever offset is more negative, -20 for the popup group or btnY
            // for the button; btnY -30 gives -30.
            TouchOffset = new RectOffs(0f, 0f, Mathf.Min(-20f, btnY), 0f);
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // The window may already be gone during teardown, so it is checked before the handler is
        // removed.
        if (ExtensionUINode.IsNotNULL(m_Window))
        {
            m_Window.OnPageChanged -= OnWindowPageChanged;
        }
    }

    /// <summary>
    /// Reuses the existing window: it stores the player and category for the next page built or
    /// shown, then switches to the settled page. It does nothing once the window is gone.
    /// </summary>
    public void Open(PageType _Page, PlayerInfo _Player, ServerEventType _Category = ServerEventType.None)
    {
        if (ExtensionUINode.IsNotNULL(m_Window))
        {
            m_Player = _Player;
            m_Category = _Category;

            UpdateLastPage(CheckPageType(_Page));
            m_Window.SwitchToPage(m_LastPage, true);
        }
    }

    public void OnShow()
    {
        m_Shown = true;

        // Only the messages page reacts to visibility; any other active page is left alone.
        UIMessages Messages = m_Window.ActivePage.Root as UIMessages;
        if (ExtensionUINode.IsNotNULL(Messages))
        {
            Messages.OnShow();
        }
    }

    public void OnHide()
    {
        m_Shown = false;

        UIMessages Messages = m_Window.ActivePage.Root as UIMessages;
        if (ExtensionUINode.IsNotNULL(Messages))
        {
            Messages.OnHide();
        }
    }
    
    private UINode CreatePage(UINode _Node, Rect _Rect, System.Enum _Page)
    {
        // Player and category are read and then cleared, so only the first page built after Create
        // or Open gets them; a page built later lazily gets null and None.
        PlayerInfo Player = m_Player;
        m_Player = null;
        ServerEventType Category = m_Category;
        m_Category = ServerEventType.None;

        switch ((PageType)_Page)
        {
            case PageType.Messages: return UIMessages.Create(_Node, "messages", _Rect, Player, m_CloseAction);
            case PageType.NewsFeed: return UINewsFeed.Create(_Node, "news_feed", _Rect, Category);
            // The support page runs fullscreen only in multiview with no screen offset.
            case PageType.Support: return UISupport.Create(_Node, "support_inner", new RectOffset(0, 0, 0, -17).Add(_Rect), Account.instance.EnableMultiview && UICamera.ScreenRectOffset == RectOffs.zero);
        }

        return null;
    }

    private void OnWindowPageChanged(UITabbedWindow.DialogPage _PreviousPage, UITabbedWindow.DialogPage _NewPage)
    {
        // Leaving the messages page hides it, whatever page comes next.
        if (_PreviousPage != null && ExtensionUINode.IsNotNULL(_PreviousPage.Root) && _PreviousPage.Type.Equals(PageType.Messages))
        {
            ((UIMessages)_PreviousPage.Root).OnHide();
        }

        if (_NewPage != null && ExtensionUINode.IsNotNULL(_NewPage.Root))
        {
            if (_NewPage.Type.Equals(PageType.Messages))
            {
                // Outside multiview the messages page is shown on every switch; in multiview it is
                // shown only while m_Shown is true.
                if (m_Shown || !Account.instance.EnableMultiview)
                {
                    ((UIMessages)_NewPage.Root).OnShow();
                } else
                {
                    ((UIMessages)_NewPage.Root).OnHide();
                }
            }

            if (_NewPage.Type.Equals(PageType.NewsFeed))
            {
                // The pending category is used once; later switches to the news feed pass None.
                var category = m_Category;
                m_Category = ServerEventType.None;

                ((UINewsFeed)_NewPage.Root).SelectCategory(category);
            }

            // Only a switch to a page whose root has been built updates the remembered page.
            UpdateLastPage((PageType)_NewPage.Type);
        }
    }

    /// <summary>
    /// Turns None into the default page, then turns Support into NewsFeed when support is off. For
    /// example, None with no unread items and Support remembered, with support off, becomes
    /// NewsFeed.
    /// </summary>
    private PageType CheckPageType(PageType _PageType)
    {
        PageType CheckedType = _PageType;

        if (CheckedType == PageType.None)
        {
            CheckedType = GetDefaultPage();
        }

        if (!AppConfig.SUPPORT_SUPPORT && CheckedType == PageType.Support)
        { // skip support tab for this version of app
            CheckedType = PageType.NewsFeed;
        }

        return CheckedType;
    }

    /// <summary>
    /// Unread major news takes priority over unread messages; with neither, the page last saved on
    /// the account is returned.
    /// </summary>
    private PageType GetDefaultPage()
    {
        if (UINewsFeed.GetUnreadMajorCount() > 0)
        {
            return PageType.NewsFeed;
        } else if (UIMessages.GetUnreadCount() > 0)
        {
            return PageType.Messages;
        }

        return Account.instance.LastSignalsPage;
    }

    private void UpdateLastPage(PageType _PageType)
    {
        // Equal values return early, so the account setting is not written again.
        if (m_LastPage == _PageType)
        {
            return;
        }

        m_LastPage = _PageType;

        Account.instance.LastSignalsPage = m_LastPage;
    }
}
