/*
 * Shows two tabs, game tables and friends' tables, above a table grid, and rebuilds every child
 * node whenever the active tab changes. The object registers itself as a table filter on the
 * controller; the controller switches tabs through SwitchDisplayFriend. Tab clicks do not switch
 * directly but call the controller's UpdateShowFriend. A FriendManager list-update subscription,
 * added in Create and removed in DoDestroy, dims the friends tab while the friend list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class UITableGridTabs : UINode, IUIFriendsFilter {
    private enum Tab {
        GAME = 0,
        FRIENDS
    }

    public UITableGridTabs() {
    }

    public static UITableGridTabs Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller) {
        UITableGridTabs result = UITools.CreateObject<UITableGridTabs>(_Group, _ID);
        result.Create(_Rect, _Controller);
        return result;
    }

    private UIButton m_GameTab;
    private UIButton m_FriendTab;
    private UITableGridTabs.Tab m_CurrentTab;
    private UILobbyController m_Controller;

    /// <summary>
    /// The height of the tab strip. The grid starts right below it.
    /// </summary>
    private float GridOffsetY {
        get { return 32f; }
    }

    private float TabOffset {
        get { return 4f; }
    }

    private float ButtonVerticalOffset {
        get { return 12f; }
    }

    private Rect TableGridRect {
        get {
            return Rect.MinMaxRect(
                RectInLCS.xMin,
                RectInLCS.yMin + GridOffsetY,
                RectInLCS.xMax,
                RectInLCS.yMax
            );
        }
    }

    /// <summary>
    /// The two tabs split the width, with an 8 px gap in the middle. Example: a width of 600 gives
    /// a left tab from 0 to 296 and a right tab from 304 to 600.
    /// </summary>
    private Rect LeftTabFrame {
        get {
            return Rect.MinMaxRect(
                0,
                0,
                RectInLCS.width / 2 - TabOffset,
                GridOffsetY
            );
        }
    }

    private Rect RightTabFrame {
        get {
            return Rect.MinMaxRect(
                RectInLCS.width / 2 + TabOffset,
                0,
                RectInLCS.xMax,
                GridOffsetY
            );
        }
    }

    /// <summary>
    /// A 12 px strip directly above each tab, at negative y, that receives clicks for the tab.
    /// </summary>
    private Rect LeftTabExtraButtonFrame {
        get {
            return Rect.MinMaxRect(
                LeftTabFrame.xMin,
                LeftTabFrame.yMin - ButtonVerticalOffset,
                LeftTabFrame.xMax,
                LeftTabFrame.yMin
            );
        }
    }

    private Rect RightTabExtraButtonFrame {
        get {
            return Rect.MinMaxRect(
                RightTabFrame.xMin,
                RightTabFrame.yMin - ButtonVerticalOffset,
                RightTabFrame.xMax,
                RightTabFrame.yMin
            );
        }
    }

    /// <summary>
    /// Fully opaque when there is at least one friend, and half transparent otherwise.
    /// </summary>
    private Color FriendTabColor {
        get {
            return FriendManager.instance.Friends.Any() ? Color.white : new Color(1, 1, 1, 0.5f);
        }
    }

    /// <summary>
    /// Unsubscribes so that FriendManager no longer calls this destroyed node.
    /// </summary>
    protected override void DoDestroy() {
        base.DoDestroy();
        FriendManager.OnUpdateList -= UpdateFriendList;
    }

    #region IUIFriendsFilter
    public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend) {
    }

    /// <summary>
    /// Only _Value is used: true shows the friends tab, false shows the game tab.
    /// </summary>
    public void SwitchDisplayFriend(bool _Value, bool _UpdateCategory) {
        SwitchTab(_Value ? Tab.FRIENDS : Tab.GAME);
    }
    #endregion

    private void Create(Rect _Rect, UILobbyController _Controller) {
        base.Create(_Rect);
        m_Controller = _Controller;

        m_Controller.TableFilters.Add(this);

        // Forced, because m_CurrentTab already starts as GAME (enum value 0) and the same-tab
        // check would otherwise skip the first build.
        SwitchTab(Tab.GAME, true);

        FriendManager.OnUpdateList += UpdateFriendList;
    }

    private void UpdateFriendList() {
        if (m_FriendTab.IsNotNULL()) {
            m_FriendTab.Color = FriendTabColor;
        }
    }

    /// <summary>
    /// Removes all children and rebuilds them. The unselected tab is created first, then the grid
    /// for the selected tab, then the selected tab. For the game tab the grid type depends on the
    /// controller's GameID, and an unsupported game gets no grid.
    /// </summary>
    private void SwitchTab(UITableGridTabs.Tab _Tab, bool _Forced = false) {
        if (_Tab == m_CurrentTab && !_Forced)
            return;

        m_CurrentTab = _Tab;

        RemoveAllNodes();

        if (m_CurrentTab == Tab.GAME) {
            CreateFriendTab();
            UITableGrid.Create(
                this,
                "table_grid_game",
                TableGridRect,
                m_Controller
            );
            CreateGameTab();
        } else {
            CreateGameTab();
            UICommonTableGrid.Create(
                this,
                "table_grid_friends",
                TableGridRect,
                m_Controller
            );
            CreateFriendTab();
        }

        // Button states are set only after both tabs exist, since each rebuild replaces m_GameTab
        // and m_FriendTab.
        m_GameTab.State = _Tab == Tab.GAME ? UIStyleStateType.Selected : UIStyleStateType.Normal;
        m_FriendTab.State = _Tab != Tab.GAME ? UIStyleStateType.Selected : UIStyleStateType.Normal;
    }

    private void CreateGameTab() {
        UINode tab = UINode.Create(this, "GameTab", LeftTabFrame, false);
        {
            Rect tabRect = tab.RectInLCS;

            UIStyle tabStyle = UIRender.GetStyle("table_grid_tab_left");

            UIImage.Create(
                tab,
                "tab_common_background",
                tabRect,
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_header_bg_main_hd") : UIRender.GetStyle("table_grid_header_bg_dark_hd"),
                false
            );
            UIImage.Create(
                tab,
                "tab_common_pattern",
                tabRect,
                UIRender.GetStyle("table_grid_header_bg_pattern_hd"),
                false
            );

            // A strip along the tab's bottom edge, overlapping it by 1 px and reaching down by the
            // style's bottom padding and across by its right padding, so that the tab's fill
            // continues into the frame padding.
            Rect cornerRect = new Rect(
                tabRect.x,
                tabRect.yMax - 1f,
                tabRect.width + tabStyle.Padding.right,
                tabStyle.Padding.bottom + 1f
            );
            UIImage.Create(
                tab,
                "tab_corner_background",
                cornerRect,
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_header_bg_main_hd") : UIRender.GetStyle("table_grid_header_bg_dark_hd"),
                false
            );
            UIImage.Create(
                tab,
                "tab_corner_pattern",
                cornerRect,
                UIRender.GetStyle("table_grid_header_bg_pattern_hd"),
                false
            );

            // The click goes through the controller, which owns the show-friends setting, instead
            // of calling SwitchTab here.
            Action tabClickAction = () => {
                m_Controller.UpdateShowFriend(false, true, true);
            };

            if (ButtonVerticalOffset > 0) {
                //To avoid clicking through particals outside this size
                UIButton.Create(
                    tab,
                    "tab_game_extra_button",
                    LeftTabExtraButtonFrame,
                    string.Empty,
                    UIStyle.none,
                    tabClickAction
                );
            }

            UIResizableNode.Create(tab, "ResizableNode", tabRect, _Node => {
                UIFrame.Create(
                    _Node,
                    "tab_game_frame",
                    tabStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal),
                    tabStyle
                );
            });

            m_GameTab = UIButton.Create(
                tab,
                "tab_game",
                tabRect,
                Language.Get("TABLE_GRID_TAB_MAIN"),
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_tab_label_selected") : UIRender.GetStyle("table_grid_tab_label_unselected"),
                tabClickAction,
                UIButtonHoverModificator.DarkeningEffect
            );
        }
    }

    private void CreateFriendTab() {
        UINode tab = UINode.Create(this, "FriendTab", RightTabFrame, false);
        {
            Rect tabRect = tab.RectInLCS;

            UIStyle tabStyle = UIRender.GetStyle("table_grid_tab_right");

            UIImage.Create(
                tab,
                "tab_common_background",
                tabRect,
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_header_bg_dark_hd") : UIRender.GetStyle("table_grid_header_bg_main_hd"),
                false
            );
            UIImage.Create(
                tab,
                "tab_common_pattern",
                tabRect,
                UIRender.GetStyle("table_grid_header_bg_pattern_hd"),
                false
            );

            // Like the game tab's corner strip, but shifted left by the style's left padding.
            Rect cornerRect = new Rect(
                tabRect.x - tabStyle.Padding.left,
                tabRect.yMax - 1f,
                tabRect.width + tabStyle.Padding.right,
                tabStyle.Padding.bottom + 1f
            );
            UIImage.Create(
                tab,
                "tab_corner_background",
                cornerRect,
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_header_bg_dark_hd") : UIRender.GetStyle("table_grid_header_bg_main_hd"),
                false
            );
            UIImage.Create(
                tab,
                "tab_corner_pattern",
                cornerRect,
                UIRender.GetStyle("table_grid_header_bg_pattern_hd"),
                false
            );

            Action tabClickAction = () => {
                m_Controller.UpdateShowFriend(true, true, true);
            };

            if (ButtonVerticalOffset > 0) {
                //To avoid clicking through particals outside this size
                UIButton.Create(
                    tab,
                    "tab_game_extra_button",
                    RightTabExtraButtonFrame,
                    string.Empty,
                    UIStyle.none,
                    tabClickAction
                );
            }

            UIResizableNode.Create(tab, "ResizableNode", tabRect, _Node => {
                UIFrame.Create(
                    _Node,
                    "tab_common_frame",
                    tabStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal),
                    tabStyle
                );
            });

            m_FriendTab = UIButton.Create(
                tab,
                "tab_common",
                tabRect,
                Language.Get("TABLE_GRID_TAB_FRIENDS"),
                m_CurrentTab == Tab.GAME ? UIRender.GetStyle("table_grid_tab_label_unselected") : UIRender.GetStyle("table_grid_tab_label_selected"),
                tabClickAction,
                UIButtonHoverModificator.DarkeningEffect
            );
        }
        // Applied on every rebuild, so the friends-tab dimming persists after a tab switch.
        m_FriendTab.Color = FriendTabColor;
    }
}
