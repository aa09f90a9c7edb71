/*
 * Builds the buttons shown over a game table. The base class creates a popup button group with its
 * badge and a store button, plus screenshot, multiview, chat-block, party-rules and
 * tournament-rating buttons when their conditions hold, and it can also add status indicators.
 * Subclasses supply the bottom panel height and say whether indicators show. Create stores the
 * table and callbacks before CreateButtons runs, because the setup and its click handlers read
 * them. GUIScreenButtonsWithHelpSD adds a help button, uses a panel height of 80 and turns
 * indicators off.
 */
using UnityEngine;
using System;
using ChipsSystem;
using Kingdoms.UIExtensions;

public abstract class GUIScreenButtonsBaseSD : UINode
{
    protected enum SideButtonPlace
    {
        TOP,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Read for the popup group's slot, by the chat-block dialog and by the party and tournament
    /// checks.
    /// </summary>
    Table m_Table;

    /// <summary>
    /// Passed unchanged to UIDialogChatBlock; the help subclass always passes false.
    /// </summary>
    bool m_OnPlayerRowMode;

    UIPopupButtons m_PopupButtons;

    /// <summary>
    /// Called with the screenshot button's centre in world coordinates when that button is clicked.
    /// </summary>
    Action<Vector2> m_OnTakeScreenshot;

    public const float SIDE_BUTTON_SIZE = 60f;
    protected const float TOP_BUTTON_HEIGHT = 47f;
    protected const float ELEMENT_OFFSET = 4f;
    protected const float SIDE_BUTTONS_TRANSPARENCY = 0.8f;
    protected const float SCREEN_BOTTOM_OFFSET = 7f;

    const float TOP_BUTTONS_OFFSET = 6f;
    const float TOP_BUTTONS_INIT_OFFSET = 11f;

    protected Table Table
    {
        get
        {
            return m_Table;
        }
    }

    /// <summary>
    /// Top-row slots: the store at x 77 and the screenshot at x 143, which is 66 apart, the 60
    /// button width plus 6.
    /// </summary>
    Rect ShopButtonRect
    {
        get
        {
            return new Rect(77f, 0f, SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);
        }
    }

    Rect ScreenshotButtonRect
    {
        get
        {
            return new Rect(143f, 0f, SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);
        }
    }

    /// <summary>
    /// Fields are assigned before CreateButtons because it reads Table.Slot and m_Table directly,
    /// and the click lambdas use these fields later.
    /// </summary>
    protected void Create(Rect _Rect, Table _Table, Action<Vector2> _OnTakeScreenshot, bool _CreateControls, bool _OnPlayerRowMode)
    {
        base.Create(_Rect);

        m_Table = _Table;
        m_OnTakeScreenshot = _OnTakeScreenshot;
        m_OnPlayerRowMode = _OnPlayerRowMode;
        CreateButtons(_CreateControls);

        if (ShowIndicators)
        {
            CreateIndicators();
        }
    }

    /// <summary>
    /// Overrides that call this base keep the shared buttons, and GetCollectionsButton depends on
    /// m_PopupButtons being set here.
    /// </summary>
    protected virtual void CreateButtons(bool _CreateControls)
    {
        // Factory for each popup's main button, 60 wide and 67 tall at x 11. Its icon covers all
        // but the bottom 20 units and ignores events, so taps reach the button.
        m_PopupButtons = UIPopupButtons.Create(this, "popup_buttons", (_Group, _Action) =>
        {
            var button = UIButton.Create(_Group, "main_button", new Rect(TOP_BUTTONS_INIT_OFFSET, 0, SIDE_BUTTON_SIZE, 67f), string.Empty, UIRender.GetStyle("game_side_button_top_stretch"), _Action);

            var iconContainer = UIImage.Create(button, "icon", new Rect(0, 0, button.RectInLCS.size.x, button.RectInLCS.size.y - 20), UIRender.GetStyle("game_menu_icon"));
            iconContainer.IgnoreEvents = true;

            return button;
        }, null, Table.Slot);

        // The badge at (69, 39) gets its count and its minor or major state through delegates from
        // the popup buttons, not as fixed values.
        UIBadge.Create(this, "panel_count_store", new Vector2(69, 39), () => m_PopupButtons.GetFullBadgeCount(), () => m_PopupButtons.IsMinorBadge() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR, TextAnchor.MiddleRight, null, null, SIDE_BUTTONS_TRANSPARENCY);

        CreateStoreButton("side_button_store", ShopButtonRect, SideButtonPlace.TOP, () =>
        {
            StatisticManager.LogUIButtonClick("side_button_store");
            MenuStore.Instantiate(UIStore.PageType.Chips);
        });

        if (UIScreenshot.IsSupport)
        {
            // Declared before it is assigned so the click lambda can capture it and use its
            // centre; the IsNotNULL check covers the variable still being null.
            UIButton screenshotButton = null;

            screenshotButton = CrtSideButton("side_button_screenshot", ScreenshotButtonRect, SideButtonPlace.TOP, () =>
            {
                if (m_OnTakeScreenshot != null && screenshotButton.IsNotNULL())
                {
                    m_OnTakeScreenshot(screenshotButton.RectInWCS.center);
                }

                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_screenshot");
                }
            });
            UIImage.Create(screenshotButton, "icon", screenshotButton.RectInLCS, UIRender.GetStyle("game_screenshot_icon"));
        }

        if (Account.instance.EnableMultiview)
        {
            // Placed at the right edge (x = width − 60 − 1) as a 47 by 47 square.
            UIMultiviewButton.Create(this, "multiview.Button", new Rect(RectInLCS.width - SIDE_BUTTON_SIZE - 1f, 0f, TOP_BUTTON_HEIGHT, TOP_BUTTON_HEIGHT), Place2Style(SideButtonPlace.TOP), null);
        }

        if (_CreateControls)
        {
            // Example: with the help subclass (PanelHeight 80) on a rect 768 high, y = 768 − 80 −
            // 60 − 7 = 621. The button's bottom then sits 7 above the panel, flush with the right
            // edge.
            var ChatButtonRect = new Rect(
                RectInLCS.width - SIDE_BUTTON_SIZE,
                RectInLCS.height - PanelHeight - SIDE_BUTTON_SIZE - SCREEN_BOTTOM_OFFSET,
                SIDE_BUTTON_SIZE, SIDE_BUTTON_SIZE);

            UIButton open_chat_button = CrtSideButton("side_button_lock", ChatButtonRect, SideButtonPlace.RIGHT, () =>
            {
                UIDialogChatBlock.Instantiate(m_OnPlayerRowMode, m_Table);

                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_block");
                }
            });
            open_chat_button.SetAlpha(SIDE_BUTTONS_TRANSPARENCY);
            // The icon variant depends on whether the right screen offset is positive.
            UIImage.Create(open_chat_button, "icon", open_chat_button.RectInLCS, UIRender.GetStyle(UICamera.ScreenRectOffset.right <= 0 ? "game_block_icon" : "game_block_icon_iphonex"));

            if (m_Table.IsNotNULL() && m_Table.IsParty)
            {
                CreateTextSideButton("side_button_rules", Language.Get("HELP_STRATEGY_PAGE").ToUpperInvariant(),
                    UIRender.GetStyle(UICamera.ScreenRectOffset.left >= 0 ? "party_rules_label" : "party_rules_label_iphonex"), (_RulesButton) =>
                    {
                        // The rules tip is a 600 by 400 rect centred in this node, with the
                        // clicked button passed along.
                        UIPartyTip.Instantiate(new Rect(RectInLCS.width / 2 - 300, RectInLCS.height / 2 - 200, 600, 400), Table.PartyType, false, UITip.ArrowAlignment.None, _RulesButton);
                    });

            }

            if (m_Table.IsNotNULL() && m_Table.IsMTT)
            {
                CreateTextSideButton("side_button_rating_mtt", Language.Get("TOURNAMENT_MTT_RATING"), UIRender.GetStyle(UICamera.ScreenRectOffset.left >= 0 ? "party_rules_label" : "party_rules_label_iphonex"), (_Button) =>
                {
                    UIDialogMTTTournamentRating.Instantiate(null, Table);
                });
            }
        }
    }

    /// <summary>
    /// Returns the popup button for ServerEventType.Collections; it can only be used after
    /// CreateButtons has run.
    /// </summary>
    public UIPopupButton GetCollectionsButton()
    {
        return m_PopupButtons.GetButtonByType(ServerEventType.Collections);
    }

    protected abstract float PanelHeight { get; }

    protected abstract bool ShowIndicators { get; }

    protected void CreateStoreButton(string _ID, Rect _Rect, SideButtonPlace _Place, Action _Action)
    {
        UIStoreButton.Create(this, _ID, _Rect, string.Empty, Place2Style(_Place), _Action);
    }

    protected UIButton CrtSideButton(string _ID, Rect _Rect, SideButtonPlace _Place, Action _Action)
    {
        return UIButton.Create(this, _ID, _Rect, string.Empty, Place2Style(_Place), _Action);
    }

    /// <summary>
    /// LEFT and RIGHT use the side style only when their screen offset is left ≥ 0 or right ≤ 0,
    /// and otherwise the popup style. TOP always uses the top style, and any other value gives
    /// null.
    /// </summary>
    UIStyle Place2Style(SideButtonPlace _Place)
    {
        switch (_Place)
        {
            case SideButtonPlace.LEFT:
                return UIRender.GetStyle(UICamera.ScreenRectOffset.left >= 0 ? "game_side_button_left" : "game_popup_button");
            case SideButtonPlace.RIGHT:
                return UIRender.GetStyle(UICamera.ScreenRectOffset.right <= 0 ? "game_side_button_right" : "game_popup_button");
            case SideButtonPlace.TOP:
                return UIRender.GetStyle("game_side_button_top");
        }

        return null;
    }

    void CreateIndicators()
    {
        var fullTextStyle = UIRender.GetStyle("indicator_clock");
        // The clock width is measured once from a fixed sample time in the current short time
        // pattern, so it does not depend on the time at creation.
        var maxTime = new DateTime(9999, 12, 31, 23, 59, 59);
        var maxWidth = fullTextStyle.CalcScreenWidth(maxTime.ToString(CultureManager.ShortTimePattern));
        // Example with width 1024: the clock starts at 532 and the battery follows at 532 plus the
        // clock width. The signal bars sit at 436, left of centre.
        var timeOffset = RectInLCS.width / 2 + 20f;

        UITimeIndicator.Create(this, "indicator_clock", new Rect(timeOffset, 0f, maxWidth, 24), fullTextStyle);
        UISignalIndicator.Create(this, "indicator_connection", new Rect(RectInLCS.width / 2 - 76f, 7f, 40f, 8f));
        UIChargeIndicator.Create(this, "indicator_battery", new Rect(timeOffset + maxWidth, 0f, 32f, 24f));
    }

    /// <summary>
    /// Makes a button at x 0 on the same row as the chat-block button, wide enough for its text but
    /// never under 60. The button is declared first so the click handler can pass the button itself
    /// to _Action.
    /// </summary>
    void CreateTextSideButton(string _Name, string _Text, UIStyle _TextStyle, Action<UIButton> _Action)
    {
        UIButton button = null;
        button = CrtSideButton(_Name, new Rect(0f, RectInLCS.height - PanelHeight - SIDE_BUTTON_SIZE - SCREEN_BOTTOM_OFFSET,
            Mathf.Max(SIDE_BUTTON_SIZE, _TextStyle.CalcScreenWidth(_Text)), SIDE_BUTTON_SIZE),
            SideButtonPlace.LEFT, () => { _Action(button); });
        button.SetAlpha(SIDE_BUTTONS_TRANSPARENCY);

        UIText.Create(button, "label", button.RectInLCS, _Text, _TextStyle);
    }
}

/// <summary>
/// Adds a help button to the top row and runs m_OnHelpClicked when it is clicked.
/// </summary>
public class GUIScreenButtonsWithHelpSD : GUIScreenButtonsBaseSD
{
    Action m_OnHelpClicked;

    public static GUIScreenButtonsWithHelpSD Instantiate(UINode _Group, Table _Table, Action<Vector2> _OnTakeScreenshot, Action _OnHelpClicked, bool _CreateControls = true)
    {
        GUIScreenButtonsWithHelpSD group = UITools.CreateObject<GUIScreenButtonsWithHelpSD>(_Group, "screen_buttons");
        group.Create(_Group.RectInLCS, _Table, _OnTakeScreenshot, _OnHelpClicked, _CreateControls, false);

        return group;
    }

    protected override float PanelHeight
    {
        get
        {
            return 80;
        }
    }

    protected override bool ShowIndicators
    {
        get
        {
            return false;
        }
    }

    protected override void CreateButtons(bool _CreateControls)
    {
        base.CreateButtons(_CreateControls);

        // Example with width 1024: x = 812, or 751 with multiview on, where the extra 61 leaves
        // room for the multiview button.
        var helpButtonRect = new Rect(RectInLCS.width - 212f - (Account.instance.EnableMultiview ? 61 : 0),
            0, SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);

        UIButton helpButton = CrtSideButton("side_button_paytable", helpButtonRect, SideButtonPlace.TOP, () =>
          {
              if (m_OnHelpClicked != null)
              {
                  m_OnHelpClicked();
              }
          });
        UIImage.Create(helpButton, "icon", helpButton.RectInLCS, UIRender.GetStyle("game_side_button_help"));
    }

    /// <summary>
    /// Stores the help callback, then runs the base Create, which builds the buttons through the
    /// overridden CreateButtons.
    /// </summary>
    void Create(Rect _Rect, Table _Table, Action<Vector2> _OnTakeScreenshot, Action _OnHelpClicked, bool _CreateControls, bool _OnPlayerRowMode)
    {
        m_OnHelpClicked = _OnHelpClicked;

        Create(_Rect, _Table, _OnTakeScreenshot, _CreateControls, _OnPlayerRowMode);
    }
}
