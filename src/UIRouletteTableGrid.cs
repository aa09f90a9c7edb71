/*
 * Builds the roulette lobby's table grid. It has a header with multi-play and single-play toggles,
 * a roulette type selector and a full-table filter, a buy-in wheel in the footer, and rows that
 * show roulette table data. Create adds the grid to the controller's RouletteTableFilters list and
 * DoDestroy removes it, so the controller can call UpdateType, UpdateGameType and UpdateCategory
 * back on it. The header controls pass user choices to the controller's UpdateGameMode, UpdateType
 * and UpdateTableFullFlag. The Update methods only restyle the controls to match a given state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIRouletteTableGrid : UITableGrid, IUIRouletteTableFilter
{
    private UIButton m_FullFlag;
    /// <summary>
    /// The setter stores only a UILobbyControllerRoulettist. Any other value logs an error and
    /// leaves the previously stored controller, or null, in m_LobbyController, which every header
    /// callback below uses.
    /// </summary>
    override protected UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
        set
        {
            if (value is UILobbyControllerRoulettist)
            {
                m_LobbyController = (UILobbyControllerRoulettist)value;
            }
            else
            {
                Print.LogError("UIRouletteTableGrid only accepts UILobbyControllerRoulettist as LobbyController");
            }
        }
    }
    /// <summary>
    /// Same guard as Controller: only a UIRouletteBuyInWheel is stored, and other values are logged
    /// and dropped, leaving m_BuyInWheel as it was.
    /// </summary>
    override protected UIBuyInWheelLobby BetsWheel
    {
        get
        {
            return m_BuyInWheel;
        }
        set
        {
            if (value is UIRouletteBuyInWheel)
            {
                m_BuyInWheel = (UIRouletteBuyInWheel)value;
            }
            else
            {
                Print.LogError("UIRouletteTableGrid only accepts UIRouletteBuyInWheel as BetsWheel");
            }
        }
    }

    private UILobbyControllerRoulettist m_LobbyController;
    private UIRouletteBuyInWheel m_BuyInWheel;
    /// <summary>
    /// The popover and the two lists that back it are filled inside the header layout callback in
    /// Create. Position i in m_RouletteTypesNames describes position i in m_RouletteTypesValues.
    /// </summary>
    private UISelectButtonPopover m_RouletteType;
    private List<string> m_RouletteTypesNames;
    private List<RouletteType> m_RouletteTypesValues;

    /// <summary>
    /// Localization keys for the four column headers, in the same order as the row labels 0 to 3
    /// set in UIRouletteTableGridRow.TableInfo. Each get builds a new array.
    /// </summary>
    public override string[] Columns 
    {
        get 
        {
            string[] columnsStrings = {
                    "TABLE_GRID_COLUMN_BUY_IN",
                    "TABLE_GRID_COLUMN_BETS",
                    "TABLE_GRID_COLUMN_PLAYERS",
                    "TABLE_GRID_COLUMN_FRIENDS"
            };

            return columnsStrings;
        }
    }

    public override void Create(Rect _Rect, UILobbyController _Controller)
    {
        // A controller that is not the roulette type stops Create before base.Create runs, so no
        // header, rows or wheel are built.
        var lController = _Controller as UILobbyControllerRoulettist;
        if (lController == null)
        {
            Print.LogError("Expected UILobbyControllerRoulettist!");
            return;
        }

        base.Create(_Rect, _Controller);
        lController.RouletteTableFilters.Add(this);

        // The header width minus a margin on each side and two gaps is split among three controls:
        // game mode gets 45% and roulette type 36%, both rounded, and full table takes the exact
        // remainder. For example, a 400-wide header leaves 384, giving 173, 138 and 73.
        float buttonMargin = 4;
        // Button height is the header height minus the top and bottom margins and HEADER_SPLIT.
        float buttonSizeY = Header.RectInLCS.height - 2.0f * buttonMargin - HEADER_SPLIT;
        float buttonInterval = 4;
        float widthForEachButton = Header.RectInLCS.width - (buttonMargin * 2 + buttonInterval * 2);

        float gameModeWidth = Mathf.RoundToInt(widthForEachButton * 0.45f);
        float rouletteTypeWidth = Mathf.RoundToInt(widthForEachButton * 0.36f);
        float fullTableWidth = widthForEachButton - (gameModeWidth + rouletteTypeWidth);
        
        UIStyle frameStyle = UIRender.GetStyle("table_grid_button_frame");
        UIStyle buttonStyle = UIRender.GetStyle("table_grid_button_single");

        // All header layout runs inside this callback, which receives the resizable node, so
        // m_RouletteType, m_FullFlag and the type lists stay null until it has run.
        UIResizableNode.Create(Header, "ResizableNode", Header.RectInLCS,delegate(UINode _Node) { 
            Rect rect = new Rect(_Node.RectInLCS.x + buttonMargin, _Node.RectInLCS.y + buttonMargin, gameModeWidth, buttonSizeY);
            UIImage.Create(_Node, "back_game_mode", buttonStyle.AddPaddingToRect(rect, UIStyleStateType.Normal), buttonStyle, false).IgnoreEvents = true;
            
            // The second half gets gameModeWidth minus the rounded first half, so an odd width
            // such as 173 splits into 87 and 86 with no gap.
            float singleButtonWidth = Mathf.RoundToInt(gameModeWidth * 0.5f);
            Rect buttonRect1 = new Rect(_Node.RectInLCS.x + buttonMargin, _Node.RectInLCS.y + buttonMargin, singleButtonWidth, buttonSizeY);
            Rect buttonRect2 = new Rect(_Node.RectInLCS.x + buttonMargin + singleButtonWidth, _Node.RectInLCS.y + buttonMargin, gameModeWidth - singleButtonWidth, buttonSizeY);        

            // Toggles are stored in the base Buttons dictionary by game mode, where UpdateGameType
            // finds them. The bool argument is ignored, and each toggle always requests its own
            // mode.
            Buttons[RouletteGameMode.MultiPlay] = UIToggle.Create(_Node, "button_multiplay", buttonRect1, true, string.Empty, true, UIRender.GetStyle("table_grid_button_left"),
                delegate(bool _Value)
                {
                    m_LobbyController.UpdateGameMode(RouletteGameMode.MultiPlay);
                }, UIButtonHoverModificator.BelowTextAppearingEffect);
            Buttons[RouletteGameMode.SinglePlay] = UIToggle.Create(_Node, "button_singleplay", buttonRect2, true, string.Empty, true, UIRender.GetStyle("table_grid_button_right"),
                delegate(bool _Value)
                {
                    m_LobbyController.UpdateGameMode(RouletteGameMode.SinglePlay);
                }, UIButtonHoverModificator.BelowTextAppearingEffect);

            // The pattern, the labels and the frame are layered over the toggles. The pattern and
            // the frame ignore events, so clicks on them reach the toggles.
            UIImage.Create(_Node, "pattern_game_mode", rect, UIRender.GetStyle("table_grid_header_bg_pattern_hd"), false).IgnoreEvents = true;
            UIText.Create(_Node, "label_multiplay", buttonRect1, Language.Get("LOBBY_MULTI_PLAY"), UIRender.GetStyle("table_grid_button_left"), false);
            UIText.Create(_Node, "label_multiplay", buttonRect2, Language.Get("LOBBY_SINGLE_PLAY"), UIRender.GetStyle("table_grid_button_left"), false);

            UIFrame.Create(_Node, "frame_game_mode", frameStyle.AddPaddingToRect(rect, UIStyleStateType.Normal), frameStyle).IgnoreEvents = true;

            {
                Rect rouletteTypeRect = new Rect(_Node.RectInLCS.x + buttonMargin + gameModeWidth + buttonInterval, _Node.RectInLCS.y + buttonMargin, rouletteTypeWidth,
                    buttonSizeY);

                // Declared before the popover so its selection callback can capture it; it is
                // assigned further down once the label exists.
                UIText rouletteTypeLabel = null;

                // The order here must match m_RouletteTypesValues, because one popover index reads
                // both lists.
                m_RouletteTypesNames = new List<string>() {
                    Language.Get("LOBBY_FRANCE_ROULETTE_NR"),
                    Language.Get("LOBBY_AMERICAN_ROULETTE_NR"),
                    Language.Get("LOBBY_EUROPEAN_ROULETTE_NR")
                };
                m_RouletteTypesValues = new List<RouletteType>() {
                    RouletteType.French,
                    RouletteType.American,
                    RouletteType.European
                };

                UIStyle rButtonStyle = UIRender.GetStyle("table_grid_button_roulette");

                UIImage.Create(_Node, "back_game_mode", buttonStyle.AddPaddingToRect(rouletteTypeRect, UIStyleStateType.Normal), buttonStyle, false).IgnoreEvents = true;
                m_RouletteType = UISelectButtonPopover.Create(_Node, "button_roulette_type", rButtonStyle.AddPaddingToRect(rouletteTypeRect, UIStyleStateType.Normal), Language.Get("LOBBY_ROULETTE_MODE"),
                    m_RouletteTypesNames, rButtonStyle,
                    delegate(int _Index)
                    {
                        // European shows a white label; the other types use the same non-white
                        // color the label gets when created.
                        RouletteType rouletteType = m_RouletteTypesValues[_Index];
                        m_LobbyController.UpdateType(rouletteType);
                        rouletteTypeLabel.Text = m_RouletteTypesNames[_Index];
                        if(rouletteType == RouletteType.European) {
                            rouletteTypeLabel.Color = new Color(1, 1, 1, 1);
                        } else {
                            rouletteTypeLabel.Color = new Color(1, 0.7372549f, 0, 1);
                        }
                    }, UIButtonHoverModificator.BelowTextAppearingEffect);

                UIImage.Create(_Node, "pattern_roulette_type", rouletteTypeRect, UIRender.GetStyle("table_grid_header_bg_pattern_hd"), false).IgnoreEvents = true;
                // The label starts with the first name and the non-white color. UpdateType at the
                // end of this callback sets only the popover's CurrentState.
                rouletteTypeLabel = UIText.Create(_Node, "label_roulette_type", rouletteTypeRect, m_RouletteTypesNames[0], UIRender.GetStyle("table_grid_button_roulette_label"), false);
                rouletteTypeLabel.IgnoreEvents = true;
                rouletteTypeLabel.Color = new Color(1, 0.7372549f, 0, 1);

                UIFrame.Create(_Node, "frame_roulette_type", frameStyle.AddPaddingToRect(rouletteTypeRect, UIStyleStateType.Normal), frameStyle).IgnoreEvents = true;
            }

            // Zero-size arrow anchored 9 units inside the popover's right edge at its vertical
            // center, created as a child of the popover.
            UIImage.Create(m_RouletteType, "button_roulette_type_arrow", new Rect(m_RouletteType.RectInLCS.xMax - 9, m_RouletteType.RectInLCS.center.y, 0, 0), 
                UIRender.GetStyle("table_grid_column_button_arrow"), false).State = UIStyleStateType.Active;

            Rect fullTableRect = new Rect(_Node.RectInLCS.x + buttonMargin + gameModeWidth + rouletteTypeWidth + 2 * buttonInterval, 
                _Node.RectInLCS.y + buttonMargin, fullTableWidth, buttonSizeY);
            // Two-state filter, where index 0 is hide and 1 is show, starting from
            // RouletteSettings.ShowFullTables. The chosen index goes to the controller as is.
            m_FullFlag = CreateFilterButton(
                _Node, 
                "button_full_table", 
                fullTableRect,
                Language.Get("LOBBY_FULL_TABLE_MODE"), 
                new List<string> { "LOBBY_FULL_TABLE_HIDE", "LOBBY_FULL_TABLE_SHOW" },
                RouletteSettings.Instance.ShowFullTables ? 1 : 0, delegate(int _Value)
                {
                    m_LobbyController.UpdateTableFullFlag(_Value);
                });

            // Syncs the header with the saved settings. This has to come last in the callback,
            // because it reads m_RouletteTypesValues, m_RouletteType, Buttons and m_FullFlag.
            UpdateType(RouletteSettings.Instance.TypeChoose);
            UpdateGameType(RouletteSettings.Instance.GameMode);
        });

        // Goes through the BetsWheel setter, which keeps it in m_BuyInWheel for UpdateCategory.
        BetsWheel = UIRouletteBuyInWheel.Create(Footer, "wheel", Footer.RectInLCS, lController, AppConfig.IS_HD);
    }

    override protected void DoDestroy()
    {
        // Removes the grid from the controller's filter list before base teardown, so the
        // controller no longer calls into this grid.
        if (m_LobbyController != null)
        {
            m_LobbyController.RouletteTableFilters.Remove(this);
        }
        base.DoDestroy();
    }

    public void UpdateType(RouletteType _RouletteType)
    {
        // Turns the type into a popover index through m_RouletteTypesValues. A type missing from
        // the list gives IndexOf's -1, which is assigned as is.
        m_RouletteType.CurrentState = m_RouletteTypesValues.IndexOf(_RouletteType);
    }

    public void UpdateGameType(RouletteGameMode _GameType)
    {
        // While the friends view is shown, every toggle gets the inactive color, Normal state and
        // Condition false. Otherwise the selected mode is Active with Condition false, and the
        // others are Normal with Condition true. For example, SinglePlay without friends gives
        // SinglePlay Active and MultiPlay Normal with Condition true, and leaves the full-table
        // filter disabled.
        foreach (RouletteGameMode rouletteGameMode in Enum.GetValues(typeof(RouletteGameMode)))
        {
            if (Buttons.ContainsKey(rouletteGameMode))
            {
                UIUtils.SetActiveColor(Buttons[rouletteGameMode], !m_LobbyController.ShowFriends);
                Buttons[rouletteGameMode].State = (rouletteGameMode.Equals(_GameType) && !m_LobbyController.ShowFriends) ? UIStyleStateType.Active : UIStyleStateType.Normal;
                Buttons[rouletteGameMode].Condition = !rouletteGameMode.Equals(_GameType) && !m_LobbyController.ShowFriends;
            }
        }
        // m_FullFlag is null until the header callback has run. The filter is enabled only for
        // MultiPlay outside the friends view.
        if(m_FullFlag.IsNotNULL())
        {
            m_FullFlag.Condition = _GameType == RouletteGameMode.MultiPlay && !m_LobbyController.ShowFriends;
            UIUtils.SetActiveColor(m_FullFlag, m_FullFlag.Condition);
        }
    }

    public void UpdateCategory(string _CategoryID, bool _Instant)
    {
        // Forwards only once a buy-in wheel has been stored.
        if (m_BuyInWheel.IsNotNULL())
        {
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
        }
    }

    override protected UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
    {
        // Rows are parented to TablesView.Movable, named with a "table_" prefix, and report clicks
        // through SelectRow.
        return UIRouletteTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}

/// <summary>
/// One grid row showing a RouletteTableInfo in the four columns that the grid's Columns lists.
/// </summary>
public class UIRouletteTableGridRow : UIBaseTableGridRow
{
    public static UIRouletteTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
    {
        // Adds the row component under the group, then initializes it with its rect, table, select
        // action and grid.
        UIRouletteTableGridRow row = UITools.CreateObject<UIRouletteTableGridRow>(_Group, _ID);
        row.Create(_Rect, _Table, _SelectAction, _TableGrid);

        return row;
    }

    override public TableInfo TableInfo
    {
        get
        {
            return m_TableInfo;
        }

        set
        {
            // Only RouletteTableInfo is kept. Null or any other type logs a warning, clears the
            // labels, and makes the getter return null. Labels 0 to 3 hold buy-in, bets, players
            // and friends.
            m_TableInfo = value as RouletteTableInfo;
            if (m_TableInfo == null)
            {
                Print.LogWarning("Table is null or isn't RouletteTableInfo: " + value);
            }
            if (m_TableInfo != null)
            {
                SetLabel(0, m_TableInfo.Category.Buyin.ToString());
                SetLabel(1, m_TableInfo.Category.BetsString());
                SetLabel(2, PlayerAmount);
                SetLabel(3, FriendsPlaying);
            }
            else
            {
                ResetLabels();
            }
        }
    }

    private RouletteTableInfo m_TableInfo;
}
