/*
 * Builds one selectable game entry for a game selector as two sibling child groups, an active one
 * and an inactive one. Each group carries its own background, optional icon, title, full-size
 * button and badge, and only the group that matches m_Active is shown. Create takes the initial
 * active state from whether the game ID equals the account's current game, builds both groups and
 * then calls SwitchActive. Setting ExpandPhase stores a phase, and SetExpandPhase then
 * interpolates the active group from the item's own rect toward m_FullRect and repositions the
 * children that depend on it. The badge text and state come from delegates that query
 * DailyQuestManager counts.
 */
using System;
using UnityEngine;

public class UIGameSelectorItemButton : UIGameSelectorItem
{
    /// <summary>
    /// Creates the node under _Group through UITools and passes every argument to the private
    /// Create. _ExpandRect becomes m_FullRect, which is the target of the expand animation.
    /// </summary>
    public static UIGameSelectorItemButton Create(UINode _Group, string _ID, Rect _Rect, GameID _GameID, Action<GameID> _Select, bool _NewGame, bool _Big, bool _HideIcon, Rect _ExpandRect, Action<GameID, UINode> _BadgeAction)
    {
        UIGameSelectorItemButton _Node = UITools.CreateObject<UIGameSelectorItemButton>(_Group, _ID);
        _Node.Create(_Rect, _GameID, _Select, _NewGame, _Big, _HideIcon, _ExpandRect, _BadgeAction);
        return _Node;
    }

    public bool Active
    {
        set
        {
            // Assigning the current value again returns early, so SwitchActive runs only when the
            // state really changes.
            if (value == this.m_Active)
            {
                return;
            }
            this.m_Active = value;
            this.SwitchActive();
        }
    }

    public float ExpandPhase
    {
        get
        {
            return this.m_Phase;
        }
        set
        {
            // The value is not clamped here. SetExpandPhase uses it as the t of Unity's Lerp
            // calls, and those clamp t to 0..1.
            this.m_Phase = value;
            this.SetExpandPhase();
        }
    }

    public bool NewGame
    {
        // Setting this flag rebuilds nothing. The badge delegates read it through GetBadgeValue
        // and IsGameEventsMinor, and Update reads it every frame.
        private get
        {
            return this.m_NewGame;
        }
        set
        {
            this.m_NewGame = value;
        }
    }

    public bool Big
    {
        get
        {
            return this.m_Big;
        }
    }

    public bool HideTitleAndIcon
    {
        get
        {
            // This getter reads the active icon, or the active title when there is no icon; the
            // setter never touches the inactive icon.
            return !(this.m_ActiveIcon.IsNotNULL() ? this.m_ActiveIcon.gameObject : this.m_ActiveTitle.gameObject).activeSelf;
        }
        set
        {
            // The icons exist only when Create ran with _HideIcon false, so the active icon is
            // null-checked. The active title is always created.
            if (this.m_ActiveIcon.IsNotNULL())
            {
                this.m_ActiveIcon.gameObject.SetActive(!value);
            }
            this.m_ActiveTitle.gameObject.SetActive(!value);
        }
    }

    private Vector2 BadgePostion
    {
        get
        {
            // HD and non-HD screens use different insets. On non-HD the badge sits 11 left of the
            // right edge and 22 below the top (yMin - (-22)). A rect with xMax 300 and yMin 0
            // gives (289, 22).
            Vector2 _Offset = (!AppConfig.IS_HD) ? new Vector2(11f, -22f) : new Vector2(6f, -12f);
            // While the item is active, the badge follows the active group's rect, which grows
            // during expansion. Otherwise it uses the item's own rect.
            if (this.m_Active)
            {
                return new Vector2(this.m_ActiveGroup.RectInLCS.xMax - _Offset.x, this.m_ActiveGroup.RectInLCS.yMin - _Offset.y);
            }
            return new Vector2(this.RectInLCS.xMax - _Offset.x, this.RectInLCS.yMin - _Offset.y);
        }
    }

    private UIStyle TitleStyle
    {
        get
        {
            if (this.Big)
            {
                return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_game_title_select") : UIRender.GetStyle("casino_game_title_select_hd");
            }
            return (!AppConfig.IS_HD) ? UIRender.GetStyle("game_selector_title_select") : UIRender.GetStyle("game_selector_title_select_hd");
        }
    }

    private Rect ActiveTitleRect
    {
        get
        {
            if (this.Big)
            {
                return this.RectInLCS;
            }
            // Outside Big mode, the first offset lerps from the icon's right edge minus 12 down to
            // 0, and the second from -4 to 0, as the phase goes to 1. The title therefore takes
            // over the icon's space as the item expands. With icon xMax 60 and phase 0.5 the
            // offsets are 24 and -2.
            return new RectOffs(this.m_ActiveIcon.IsNotNULL() ? Mathf.Lerp(this.m_ActiveIcon.Rect.xMax - 12f, 0f, this.m_Phase) : 0f, Mathf.Lerp(-4f, 0f, this.m_Phase), 0f, 0f).Add(this.m_ActiveGroup.RectInLCS);
        }
    }

    private Rect TitleRect
    {
        get
        {
            if (this.Big)
            {
                return this.RectInLCS;
            }
            // Gives the same placement as ActiveTitleRect at phase 0, but it is fixed because the
            // inactive group never expands.
            return new RectOffs((!this.m_InactiveIcon.IsNotNULL()) ? 0f : (this.m_InactiveIcon.Rect.xMax - 12f), -4f, 0f, 0f).Add(this.RectInLCS);
        }
    }

    private UIStyle LabelStyle
    {
        get
        {
            if (AppConfig.IS_HD)
            {
                return (!VipManager.instance.VipSkinEnabled) ? UIRender.GetStyle("casino_game_selected_hd") : UIRender.GetStyle("casino_game_selected_hd_vip");
            }
            return (!VipManager.instance.VipSkinEnabled) ? UIRender.GetStyle("casino_game_selected") : UIRender.GetStyle("casino_game_selected_vip");
        }
    }

    private UIStyle ActiveBgStyle
    {
        get
        {
            return (!AppConfig.IS_HD) ? UIRender.GetStyle("game_selector_item_bg_active") : UIRender.GetStyle("game_selector_item_bg_active_hd");
        }
    }

    private UIStyle InactiveBgStyle
    {
        get
        {
            return (!AppConfig.IS_HD) ? UIRender.GetStyle("game_selector_item_bg_inactive") : UIRender.GetStyle("game_selector_item_bg_inactive_hd");
        }
    }

    private void Create(Rect _Rect, GameID _GameID, Action<GameID> _Select, bool _NewGame, bool _Big, bool _HideIcon, Rect _FullRect, Action<GameID, UINode> _BadgeAction)
    {
        base.Create(_Rect);
        this.m_GameID = _GameID;
        this.m_Select = _Select;
        // The initial active state comes from the account's current game, not from a parameter.
        this.m_Active = (this.m_GameID == Account.instance.CurrentGame);
        this.m_NewGame = _NewGame;
        this.m_Big = _Big;
        this.m_FullRect = _FullRect;
        this.m_BadgeAction = _BadgeAction;
        this.m_HideIcon = _HideIcon;
        // Both groups start at the item's own rect. Only the active group is later resized by
        // SetExpandPhase.
        this.m_InactiveGroup = UINode.Create(this, "inactive", this.RectInLCS, false);
        this.m_ActiveGroup = UINode.Create(this, "active", this.RectInLCS, false);
        UIStyle activeBgStyle = this.ActiveBgStyle;
        this.m_ActiveBg = UIImage.Create(this.m_ActiveGroup, "bg", activeBgStyle.Padding.Add(this.m_ActiveGroup.RectInLCS), activeBgStyle, false);
        UIStyle inactiveBgStyle = this.InactiveBgStyle;
        UIImage _Image = UIImage.Create(this.m_InactiveGroup, "bg", inactiveBgStyle.Padding.Add(this.m_InactiveGroup.RectInLCS), inactiveBgStyle, false);
        if (!this.m_HideIcon)
        {
            UIStyle activeIconStyle = this.ActiveIconStyle;
            UISize spriteSize = activeIconStyle.SpriteSize;
            // The icon is centered vertically. An item height of 80 and a sprite height of 40 give
            // y = 20. Both icons share this rect, so switching groups leaves the icon in place.
            Rect _IconSize = new Rect(this.IconHOffset, (this.RectInLCS.height - spriteSize.height) / 2f, spriteSize.width, spriteSize.height);
            this.m_ActiveIcon = UIImage.Create(this.m_ActiveGroup, "icon", _IconSize, activeIconStyle, false);
            this.m_ActiveIcon.IgnoreEvents = true;
            UIStyle inactiveIconStyle = this.InactiveIconStyle;
            this.m_InactiveIcon = UIImage.Create(this.m_InactiveGroup, "icon", _IconSize, inactiveIconStyle, false);
            this.m_InactiveIcon.IgnoreEvents = true;
        }
        UIText.Create(this.m_InactiveGroup, "title", this.TitleRect, this.TitleText, this.TitleStyle, false, default(int?));
        // ActiveTitleRect reads m_ActiveIcon and m_Phase, so it has to be read after the icons
        // exist.
        Rect titleRect = this.ActiveTitleRect;
        this.m_ActiveTitle = UIText.Create(this.m_ActiveGroup, "title", titleRect, this.TitleText, this.TitleStyle, false, default(int?));
        // The "selected" label takes the top half of the active title rect. SetExpandPhase
        // recomputes it the same way.
        this.m_LabelSelected = UIText.Create(this.m_ActiveGroup, "label", new Rect(titleRect.x, titleRect.y, titleRect.width, titleRect.height / 2f), Language.Get("GAME_SELECTOR_SELECTED").ToUpperInvariant(), this.LabelStyle, false, default(int?));
        // Each group gets its own transparent full-size button because only one group is enabled
        // at a time. Both buttons pass the same game ID to m_Select.
        UIButton.Create(this.m_ActiveGroup, "button", this.RectInLCS, string.Empty, UIStyle.none, delegate()
        {
            this.m_Select(this.m_GameID);
        }, null);
        UIButton.Create(this.m_InactiveGroup, "button", this.RectInLCS, string.Empty, UIStyle.none, delegate()
        {
            this.m_Select(this.m_GameID);
        }, null);
        this.m_ActiveBadge = this.CreateBadge(this.m_ActiveGroup);
        this.m_InactiveBadge = this.CreateBadge(this.m_InactiveGroup);
        // Runs last so that only the group matching the initial m_Active is visible.
        this.SwitchActive();
    }

    private UIBadge CreateBadge(UINode _Group)
    {
        // The value and state are passed as delegates, so the badge reads current quest counts
        // instead of a snapshot taken at creation.
        return UIBadge.Create(_Group, "badge", this.BadgePostion, () => this.GetBadgeValue(this.m_GameID), delegate()
        {
            UIBadge.StateType result;
            if (this.IsGameEventsMinor(this.m_GameID))
            {
                result = UIBadge.StateType.MINOR;
            }
            else
            {
                result = UIBadge.StateType.MAJOR;
            }
            return result;
        }, TextAnchor.MiddleRight, null, delegate()
        {
            if (this.m_BadgeAction != null)
            {
                // The node argument is always m_ActiveBadge, whichever badge was clicked.
                this.m_BadgeAction(this.m_GameID, this.m_ActiveBadge);
            }
        }, 0.8f, 0.2f);
    }

    /// <summary>
    /// Returns MINOR only for a game that is not new, has no new quests and still has incomplete
    /// quests. A new game, or a game with new quests, gets MAJOR.
    /// </summary>
    private bool IsGameEventsMinor(GameID _GameID)
    {
        bool result;
        if (this.NewGame)
        {
            result = false;
        }
        else
        {
            int _QuestsCountWithNotPostNews = DailyQuestManager.Instance.GetNewQuestsCount(_GameID);
            if (_QuestsCountWithNotPostNews > 0)
            {
                result = false;
            }
            else
            {
                result = (DailyQuestManager.Instance.GetIncompleteQuests(_GameID) > 0);
            }
        }
        return result;
    }

    /// <summary>
    /// A new game shows the localized new-game label in upper case. Otherwise the badge shows the
    /// count from GetNewEventsCount, or null when that count is 0. For example, 0 new and 3
    /// incomplete quests give "3".
    /// </summary>
    private string GetBadgeValue(GameID _GameID)
    {
        if (this.NewGame)
        {
            return Language.Get("MORE_GAMES_NEW_GAME_LABEL").ToUpperInvariant();
        }
        int newEventsCount = this.GetNewEventsCount(_GameID);
        return (newEventsCount != 0) ? newEventsCount.ToString() : null;
    }

    /// <summary>
    /// New quests take priority over incomplete ones. With 2 new and 5 incomplete the result is 2,
    /// and with 0 new it is 5.
    /// </summary>
    private int GetNewEventsCount(GameID _GameID)
    {
        int _QuestsCountWithNotPostNews = DailyQuestManager.Instance.GetNewQuestsCount(_GameID);
        int result;
        if (_QuestsCountWithNotPostNews > 0)
        {
            result = _QuestsCountWithNotPostNews;
        }
        else
        {
            result = DailyQuestManager.Instance.GetIncompleteQuests(_GameID);
        }
        return result;
    }

    private void SwitchActive()
    {
        // Enables exactly one of the two groups, so only that group's button and badge can be
        // used.
        this.m_ActiveGroup.gameObject.SetActive(this.m_Active);
        this.m_InactiveGroup.gameObject.SetActive(!this.m_Active);
    }

    private void SetExpandPhase()
    {
        // Shifts m_FullRect by the item's Rect position so it is relative to this item. A full
        // rect at x 0 with the item at x 100 gives x -100.
        Rect _FullRect = new Rect(this.m_FullRect.x - this.Rect.x, this.m_FullRect.y - this.Rect.y, this.m_FullRect.width, this.m_FullRect.height);
        // At phase 0 the active group matches RectInLCS, and at phase 1 it matches the shifted
        // full rect.
        this.m_ActiveGroup.Rect = new Rect(Vector2.Lerp(this.RectInLCS.position, _FullRect.position, this.m_Phase), Vector2.Lerp(this.RectInLCS.size, _FullRect.size, this.m_Phase));
        // Recomputed after the group rect changes. The background, the badge (BadgePostion) and
        // the title (ActiveTitleRect) all read m_ActiveGroup.RectInLCS, so this order matters.
        this.m_ActiveBg.Rect = this.ActiveBgStyle.Padding.Add(this.m_ActiveGroup.RectInLCS);
        this.m_ActiveBadge.Offset = this.BadgePostion;
        // The title is white at phase 0 and shifts to DefaultTitleColor as the item expands.
        this.m_ActiveTitle.Color = Color.Lerp(Color.white, this.DefaultTitleColor, this.m_Phase);
        Rect titleRect = this.ActiveTitleRect;
        this.m_ActiveTitle.Rect = titleRect;
        this.m_LabelSelected.Rect = new Rect(titleRect.x, titleRect.y, titleRect.width, titleRect.height / 2f);
    }

    protected override void OnVIPChanged()
    {
        base.OnVIPChanged();
        // Reapplies the VIP-dependent label style and the phase-dependent title color. Each node
        // is null-checked before use.
        if (this.m_LabelSelected.IsNotNULL())
        {
            this.m_LabelSelected.TextStyle = this.LabelStyle;
        }
        if (this.m_ActiveTitle.IsNotNULL())
        {
            this.m_ActiveTitle.Color = Color.Lerp(Color.white,this.DefaultTitleColor, this.m_Phase);
        }
    }

    private void Update()
    {
        // Only for new games. Each frame, both badges stop taking events while the game has no new
        // and no incomplete quests.
        if (this.NewGame)
        {
            this.m_ActiveBadge.IgnoreEvents = (this.GetNewEventsCount(this.m_GameID) == 0);
            this.m_InactiveBadge.IgnoreEvents = (this.GetNewEventsCount(this.m_GameID) == 0);
        }
    }

    private UINode m_ActiveGroup;

    private UINode m_InactiveGroup;

    private bool m_Active;

    private Action<GameID> m_Select;

    private bool m_Big;

    private bool m_NewGame;

    private bool m_HideIcon;

    private UIImage m_ActiveBg;

    private UIImage m_InactiveBg;

    private UIImage m_ActiveIcon;

    private UIImage m_InactiveIcon;

    private UIText m_LabelSelected;

    private UIText m_ActiveTitle;

    private UIBadge m_ActiveBadge;

    private UIBadge m_InactiveBadge;

    private Rect m_FullRect;

    private float m_Phase;

    private Action<GameID, UINode> m_BadgeAction;
}
