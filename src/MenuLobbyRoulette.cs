/*
 * Builds the roulette lobby menu. It creates a filter bar of game-mode toggles, roulette-type
 * toggles, a full-table selector and a back button, plus a buy-in wheel. It registers itself with
 * a roulettist lobby controller, which it creates, as a table filter and table display. Clicks on
 * the bar call the controller's Update methods. UpdateType, UpdateGameType and UpdateCategory then
 * restyle the buttons and the wheel. Initialize sets the order: add the controller, run base
 * setup, register, then push values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MenuLobbyRoulette : MenuLobby, IUIRouletteTableFilter
{
    private UIButton m_FullFlag;
    private UILobbyControllerRoulettist m_LobbyController;
    private UIRouletteBuyInWheel m_BuyInWheel;

    /// <summary>
    /// Stays null until Initialize adds the controller component.
    /// </summary>
    public override UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
    }
    protected override UIBuyInWheelLobby BetsWheel
    {
        get
        {
            return m_BuyInWheel;
        }
    }

    /// <summary>
    /// Read for ShowFullTables when the full-table selector is built or reset.
    /// </summary>
    private RouletteSettings Settings
    {
        get
        {
            return RouletteSettings.Instance;
        }
    }

    /// <summary>
    /// Each roulette type that has a filter button is restyled. The selected type is Pressed even
    /// in friends mode. Condition is true only for unselected types while friends are hidden, and
    /// the active colour is on only while friends are hidden.
    /// </summary>
    public void UpdateType(RouletteType _RouletteType)
    {
        foreach (RouletteType val in Enum.GetValues(typeof(RouletteType)))
        {
            UIButton _Button = GetFilterButton(val);
            if (_Button.IsNotNULL())
            {
                UIUtils.SetActiveColor(_Button, !m_LobbyController.ShowFriends);

                _Button.State = val.Equals(_RouletteType) ? UIStyleStateType.Pressed : UIStyleStateType.Normal;
                _Button.Condition = !val.Equals(_RouletteType) && !m_LobbyController.ShowFriends;
            }
        }
    }

    /// <summary>
    /// Unlike UpdateType, a selected mode shows Pressed only while friends are hidden. The
    /// full-table selector gets a true Condition, and its matching colour, only in MultiPlay
    /// outside friends mode.
    /// </summary>
    public void UpdateGameType(RouletteGameMode _GameType)
    {
        foreach (RouletteGameMode val in Enum.GetValues(typeof(RouletteGameMode)))
        {
            UIButton _Button = GetFilterButton(val);
            if (_Button.IsNotNULL())
            {
                UIUtils.SetActiveColor(_Button, !m_LobbyController.ShowFriends);

                _Button.State = val.Equals(_GameType) && !m_LobbyController.ShowFriends ? UIStyleStateType.Pressed : UIStyleStateType.Normal;
                _Button.Condition = !val.Equals(_GameType) && !m_LobbyController.ShowFriends;
            }
        }

        if (m_FullFlag.IsNotNULL())
        {
            m_FullFlag.Condition = _GameType == RouletteGameMode.MultiPlay && !m_LobbyController.ShowFriends;
            UIUtils.SetActiveColor(m_FullFlag, m_FullFlag.Condition);
        }
    }

    public void UpdateCategory(string _CategoryID, bool _Instant)
    {
        // The wheel exists only after CreateWheel, so calls that come earlier are dropped.
        if (m_BuyInWheel.IsNotNULL())
        {
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
        }
    }

    protected override void Initialize(PlayerInfo _SelectedFriend, bool _Switch)
    {
        // Adding the controller first means Controller and m_LobbyController are already non-null
        // while base.Initialize runs.
        m_LobbyController = gameObject.AddComponent<UILobbyControllerRoulettist>();
        base.Initialize(_SelectedFriend, _Switch);
        m_LobbyController.TableFilters.Add(this);
        m_LobbyController.TableDisplays.Add(this);
        m_LobbyController.RouletteTableFilters.Add(this);

        // PushValues is called only after this menu is in all three of the controller's listener
        // lists.
        m_LobbyController.PushValues();
    }

    protected override void CreateFilterPanel(UINode _Panel)
    {
        Rect PanelRect = _Panel.Rect;

        // There are seven equal slots: two modes, three roulette types, the full-table selector
        // and the back button.
        int nButtonsToCreate = 7;
        float Xoffset = 0.0f;

        // The slots share the panel width after six 4-unit gaps. For a 700-wide panel: (700 - 6 *
        // 4) / 7 = 96.57 per slot.
        float ButtonWidth = (PanelRect.width - (nButtonsToCreate - 1) * 4) / nButtonsToCreate;

        // Separator positions are gathered while the slots are laid out, and the separators are
        // created after every control.
        List<float> XOffsetForSeparator = new List<float>();

        UIStyle _LabelStyle = UIRender.GetStyle("lobby_menu_panel_label");

        // The first separator sits 2 units past the first slot. With the 96.57 width it starts at
        // 98.57. Each later one starts at the end of its slot, for example 197.14 for the second.
        XOffsetForSeparator.Add(Xoffset + ButtonWidth + 2);

        // The rects are nudged by a few units left and widened, so each toggle spreads over part
        // of the neighbouring gaps. The callback ignores _Value and always asks the controller to
        // select this mode.
        SetFilterButton(RouletteGameMode.MultiPlay, UIToggle.Create(_Panel, "btn_multiplayer", new Rect(Xoffset, 0, ButtonWidth + 3, PanelRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot_left"), (bool _Value) =>
            {
                m_LobbyController.UpdateGameMode(RouletteGameMode.MultiPlay);
            }, UIButtonHoverModificator.AppearingEffect));

        // Each label is a child of its toggle and fills the toggle's local rect.
        UIText.Create(GetFilterButton(RouletteGameMode.MultiPlay), "label_multiplayer", GetFilterButton(RouletteGameMode.MultiPlay).RectInLCS, Language.Get("LOBBY_MULTI_PLAY"), _LabelStyle);

        Xoffset += ButtonWidth + 4;
        XOffsetForSeparator.Add(Xoffset + ButtonWidth);

        SetFilterButton(RouletteGameMode.SinglePlay, UIToggle.Create(_Panel, "btn_singlplayer", new Rect(Xoffset - 1, 0, ButtonWidth + 2, PanelRect.height), true, string.Empty, true, UIRender.GetStyle("lobby_menu_panel_active_spot"), (bool _Value) =>
        {
            m_LobbyController.UpdateGameMode(RouletteGameMode.SinglePlay);
        }, UIButtonHoverModificator.AppearingEffect));

        UIText.Create(GetFilterButton(RouletteGameMode.SinglePlay), "label_singleplayer", GetFilterButton(RouletteGameMode.SinglePlay).RectInLCS, Language.Get("LOBBY_SINGLE_PLAY"), _LabelStyle);

        Xoffset += ButtonWidth + 4;
        XOffsetForSeparator.Add(Xoffset + ButtonWidth);

        // The type toggles pass their fixed RouletteType to the controller, whatever the toggled
        // value is.
        SetFilterButton(RouletteType.European, UIToggle.Create(_Panel, "btn_european", new Rect(Xoffset - 3, 0, ButtonWidth + 4, PanelRect.height), true, string.Empty, true, UIRender.GetStyle("lobby_menu_panel_active_spot"), (bool _Value) =>
        {
            m_LobbyController.UpdateType(RouletteType.European);
        }, UIButtonHoverModificator.AppearingEffect));

        UIText.Create(GetFilterButton(RouletteType.European), "label_european", GetFilterButton(RouletteType.European).RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.European), _LabelStyle);

        Xoffset += ButtonWidth + 4;
        XOffsetForSeparator.Add(Xoffset + ButtonWidth);

        SetFilterButton(RouletteType.French, UIToggle.Create(_Panel, "btn_french", new Rect(Xoffset - 2, 0, ButtonWidth + 4, PanelRect.height), true, string.Empty, true, UIRender.GetStyle("lobby_menu_panel_active_spot"), (bool _Value) =>
        {
            m_LobbyController.UpdateType(RouletteType.French);
        }, UIButtonHoverModificator.AppearingEffect));

        UIText.Create(GetFilterButton(RouletteType.French), "label_french", GetFilterButton(RouletteType.French).RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.French), _LabelStyle);

        Xoffset += ButtonWidth + 4;
        XOffsetForSeparator.Add(Xoffset + ButtonWidth);

        SetFilterButton(RouletteType.American, UIToggle.Create(_Panel, "btn_american", new Rect(Xoffset - 3, 0, ButtonWidth + 2, PanelRect.height), true, string.Empty, true, UIRender.GetStyle("lobby_menu_panel_active_spot"), (bool _Value) =>
        {
            m_LobbyController.UpdateType(RouletteType.American);
        }, UIButtonHoverModificator.AppearingEffect));

        UIText.Create(GetFilterButton(RouletteType.American), "label_french", GetFilterButton(RouletteType.American).RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.American), _LabelStyle);

        Xoffset += ButtonWidth + 4;
        XOffsetForSeparator.Add(Xoffset + ButtonWidth);

        // The selector has two options, hide at index 0 and show at index 1. It starts at 1 when
        // ShowFullTables is set. The chosen index goes straight to the controller, and the same
        // control is kept in m_FullFlag.
        SetFilterButton(UILobbyControllerRoulettist.FilterButtonType.FullTables, m_FullFlag = UISelectButtonHover.Create(_Panel, "select_button",
            new Rect(Xoffset - 2, 0, ButtonWidth + 2, PanelRect.height), Language.Get("LOBBY_FULL_TABLE_MODE"), new List<string>() {
                Language.Get("LOBBY_FULL_TABLE_HIDE"), Language.Get("LOBBY_FULL_TABLE_SHOW")
            }, Settings.ShowFullTables ? 1 : 0,
         UIRender.GetStyle("lobby_menu_select_button"), (int _Value) => { m_LobbyController.UpdateTableFullFlag(_Value); }, UIButtonHoverModificator.AppearingEffect));

        // After this step Xoffset is the start of the seventh slot, which the back button fills
        // with no separator after it.
        Xoffset += ButtonWidth + 4;

        CreateBackButton(_Panel, new Rect(Xoffset, 0, ButtonWidth, PanelRect.height));

        foreach (var _Offset in XOffsetForSeparator)
        {
            UIUtils.CreateVertBorderSeparator(_Panel, new Rect(_Offset, 0, 4, PanelRect.height));
        }
    }

    /// <summary>
    /// Resets the full-table selector to the stored setting after the base defaults. The as-cast
    /// yields null for a non-UISelectButton, and then nothing happens.
    /// </summary>
    protected override void UpdateValuesToDefault()
    {
        base.UpdateValuesToDefault();

        UISelectButton _FullFlag = GetFilterButton(UILobbyControllerRoulettist.FilterButtonType.FullTables) as UISelectButton;

        if (_FullFlag.IsNotNULL())
        {
            _FullFlag.CurrentState = Settings.ShowFullTables ? 1 : 0;
        }
    }

    protected override void CreateWheel(UINode _ParentNode)
    {
        // The wheel uses a fixed left offset of 55, a height of 145 and the parent's full width.
        var _RectForWheel = new Rect(55, -2, _ParentNode.RectInLCS.width, 145);
        // It is passed m_LobbyController, which holds a value only after Initialize has added the
        // component.
        m_BuyInWheel = UIRouletteBuyInWheel.Create(_ParentNode, "lobby_wheel", _RectForWheel, m_LobbyController, AppConfig.IS_HD);
    }

	/// <summary>
	/// Switching the category type has no effect on this lobby.
	/// </summary>
	protected override void ChangeCategoryType(bool _IsProCategory) { }
}
