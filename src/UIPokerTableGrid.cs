/*
 * Abstract lobby grid for poker tables, which adds filter buttons, a buy-in wheel and a panel for
 * pro tables. Create accepts only a UILobbyControllerGarbetia controller and registers this grid
 * in that controller's PokerTableFilters. It then calls the subclass's CreatePanel, puts the
 * buy-in wheel in the footer and applies the default sort. Each filter button starts from the
 * stored PokerSettings, and its state index goes back to the controller through a callback. The
 * controller can push changes back through the IUIPokerTableFilter methods. The VIP filter is
 * forced to DoNotShowVIP while VipManager reports VIP as disabled; a change that arrives while the
 * grid is inactive waits in m_IsDirtyVip until DoEnable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIPokerTableGrid : UITableGrid, IUIPokerTableFilter
{
    protected UINode m_FiltersPanel;
    protected UIText m_ProPanel;

    // OTHER
    UIPokerBuyInWheel m_BuyInWheel;

    /// <summary>
    /// Set by SetVipDirty and cleared by UpdateVip, so a VIP change that happens while the grid is
    /// inactive is applied on the next DoEnable.
    /// </summary>
    bool m_IsDirtyVip = false;

    /// <summary>
    /// Read fresh from GameSettings on each access, keyed by GameID, so subclasses that override
    /// GameID get their own settings.
    /// </summary>
    protected PokerSettings PokerSettings
    {
        get { return GameSettings.Get<PokerSettings>(GameID); }
    }
    
    /// <summary>
    /// Also chooses the game passed to the buy-in wheel in Create.
    /// </summary>
    protected virtual GameID GameID { get { return global::GameID.POKER; } }

    /// <summary>
    /// The cast holds because Create returns before doing anything when the controller has a
    /// different type.
    /// </summary>
    UILobbyControllerGarbetia PokerController
    {
        get { return (UILobbyControllerGarbetia)Controller; }
    }

    /// <summary>
    /// Only a UIPokerBuyInWheel is stored; any other value is logged and the previous wheel is
    /// kept.
    /// </summary>
    protected override UIBuyInWheelLobby BetsWheel
    {
        get { return m_BuyInWheel; }
        set
        {
            if (value is UIPokerBuyInWheel)
                m_BuyInWheel = (UIPokerBuyInWheel)value;
            else
                Print.LogError("UIPokerTableGrid only accepts UIRouletteBuyInWheel as BetsWheel");
        }
    }

    public override void Create(Rect _Rect, UILobbyController _Controller)
    {
        // On the wrong controller type nothing is built: base.Create, registration, the panel and
        // the wheel are all skipped.
        if (!(_Controller is UILobbyControllerGarbetia))
        {
            Print.LogError("Expected UILobbyController!");
            return;
        }

        base.Create(_Rect, _Controller);

        // Registration lets the controller push filter changes such as UpdateCategory and
        // UpdateEmptyFlag to this grid.
        PokerController.PokerTableFilters.Add(this);
        
        CreatePanel();

        // Create bet buttons
        BetsWheel = UIPokerBuyInWheel.Create(Footer,
                                             "wheel",
                                             Footer.RectInLCS,
                                             PokerController,
                                             Account.instance.Info.PokerDesksSelectionType,
                                             AppConfig.IS_HD,
                                             GameID);
        
        SortTableDefault();
    }

    /// <summary>
    /// Implemented by subclasses and called from Create after registration and before the wheel is
    /// built; the protected CreateButton helpers below add entries to Buttons.
    /// </summary>
    protected abstract void CreatePanel();

    /// <summary>
    /// Button state indices follow the label list order (any, five, nine), and the enum is cast to
    /// and from int, so PokerTableSeats values must match these positions.
    /// </summary>
    protected void CreateButtonSeats(UINode _Node, Rect _Rect)
    {
        Buttons[UILobbyControllerGarbetia.FilterButtonType.Seats] = CreateFilterButton(_Node,
                                                                               "button_seats",
                                                                               _Rect,
                                                                               Language.Get("LOBBY_POKER_TABLE_SEATS_COUNT"),
                                                                               new List<string>
                                                                                   {
                                                                                       "LOBBY_POKER_TABLE_ANY_SEATS",
                                                                                       "LOBBY_POKER_TABLE_FIVE_SEATS",
                                                                                       "LOBBY_POKER_TABLE_NINE_SEATS"
                                                                                   },
                                                                               (int)PokerSettings.TableSeats,
                                                                               _State => PokerController.UpdateSeats((PokerTableSeats)_State));
    }

    /// <summary>
    /// Same index-to-enum mapping as the seats button, using PokerTableSpeed in label order: any,
    /// normal, fast.
    /// </summary>
    protected void CreateButtonSpeed(UINode _Node, Rect _Rect)
    {
        Buttons[UILobbyControllerGarbetia.FilterButtonType.Speed] = CreateFilterButton(_Node,
                                                                               "button_speed",
                                                                               _Rect,
                                                                               Language.Get("LOBBY_POKER_TABLE_SPEED"),
                                                                               new List<string>
                                                                                   {
                                                                                       "LOBBY_POKER_TABLE_ANY_SPEED",
                                                                                       "LOBBY_POKER_TABLE_NORMAL",
                                                                                       "LOBBY_POKER_TABLE_FAST"
                                                                                   },
                                                                               (int)PokerSettings.TableSpeed,
                                                                               _State => PokerController.UpdateSpeed((PokerTableSpeed)_State));
    }

    /// <summary>
    /// Two states map to a bool: 0 means hide and 1 means show; for example, ShowFullTables true
    /// starts the button at 1, and picking state 0 calls UpdateFullFlag(false).
    /// </summary>
    protected void CreateButtonFull(UINode _Node, Rect _Rect)
    {
        Buttons[UILobbyControllerGarbetia.FilterButtonType.FullTables] = CreateFilterButton(_Node,
                                                                                            "button_full",
                                                                                            _Rect,
                                                                                            Language.Get("LOBBY_FULL_TABLE_MODE"),
                                                                                            new List<string>
                                                                                                {
                                                                                                    "LOBBY_FULL_TABLE_HIDE",
                                                                                                    "LOBBY_FULL_TABLE_SHOW"
                                                                                                },
                                                                                            PokerSettings.ShowFullTables ? 1 : 0,
                                                                                            _State => PokerController.UpdateFullFlag(_State == 1));
    }

    /// <summary>
    /// States follow the label order, cast to and from PokerTableVIP.
    /// </summary>
    protected void CreateButtonVIP(UINode _Node, Rect _Rect)
    {
        Buttons[UILobbyControllerGarbetia.FilterButtonType.VIPTables] = CreateFilterButton(_Node,
                                                                                           "button_vip",
                                                                                           _Rect,
                                                                                           Language.Get("LOBBY_POKER_TABLE_VIPS"),
                                                                                           new List<string>
                                                                                               {
                                                                                                   "LOBBY_POKER_TABLE_REGULAR",
                                                                                                   "LOBBY_POKER_TABLE_VIP",
                                                                                                   "LOBBY_POKER_TABLE_VIP_ANY"
                                                                                               },
                                                                                           (int)PokerSettings.TableVIP,
                                                                                           _State => {
																															// The choice is sent first; when VIP is disabled and
																															// the choice is OnlyVIP or All, the button is reset
																															// and DoNotShowVIP is sent as well, so the
																															// controller ends on DoNotShowVIP.
																															PokerController.UpdateVIP((PokerTableVIP)_State);
																															if(VipManager.instance.VipEnabled == false)
																															{
																																if(_State == (int)PokerTableVIP.OnlyVIP || _State == (int)PokerTableVIP.All)
																																{
																																	((UISelectButtonHover)Buttons[UILobbyControllerGarbetia.FilterButtonType.VIPTables]).CurrentState=(int)PokerTableVIP.DoNotShowVIP;
																																	PokerController.UpdateVIP(PokerTableVIP.DoNotShowVIP);
																																}
																															}
																														  });
    }

    /// <summary>
    /// Reuses the full-table hide and show labels with the same 0/1 bool mapping.
    /// </summary>
    protected void CreateButtonEmpty(UINode _Node, Rect _Rect)
    {
        Buttons[UILobbyControllerGarbetia.FilterButtonType.EmptyTables] = CreateFilterButton(_Node,
                                                                                             "button_empty",
                                                                                             _Rect,
                                                                                             Language.Get("LOBBY_EMPTY_TABLE_MODE"),
                                                                                             new List<string>
                                                                                                 {
                                                                                                     "LOBBY_FULL_TABLE_HIDE",
                                                                                                     "LOBBY_FULL_TABLE_SHOW"
                                                                                                 },
                                                                                             PokerSettings.ShowEmptyTables ? 1 : 0,
                                                                                             _State => PokerController.UpdateEmptyFlag(_State == 1));
    }

    /// <summary>
    /// While VIP is disabled, forces both the controller and the VIP button to DoNotShowVIP; while
    /// it is enabled, this only clears the dirty flag.
    /// </summary>
    void UpdateVip()
    {
        if(VipManager.instance.VipEnabled == false)
        {
            PokerController.UpdateVIP(PokerTableVIP.DoNotShowVIP);

			// Buttons and the VIP entry are checked first because this can run before a subclass
			// panel has created the button.
			if(Buttons!=null)
			{
				UIButton button;
				if( Buttons.TryGetValue(UILobbyControllerGarbetia.FilterButtonType.VIPTables, out button) )
                	((UISelectButtonHover)button).CurrentState=(int)PokerTableVIP.DoNotShowVIP;
			}

           
        }

        m_IsDirtyVip=false;
    }

    /// <summary>
    /// Handler for VipManager.OnVipEnable; it applies the change at once when the grid is active in
    /// the hierarchy, otherwise the flag stays set until DoEnable.
    /// </summary>
    void SetVipDirty ()
     {

		 m_IsDirtyVip=true;
         if(gameObject.activeInHierarchy)
         {
            UpdateVip();
          
         }

     }

    /// <summary>
    /// A pro table shows the pro panel and hides the filters panel, and any other table does the
    /// reverse.
    /// </summary>
    public override void SelectTable(TableInfo _Table, bool _Immediate)
    {
        base.SelectTable(_Table, _Immediate);

        if (m_ProPanel.IsNotNULL())
            m_ProPanel.gameObject.SetActive(_Table.IsPro);
        if (m_FiltersPanel.IsNotNULL())
            m_FiltersPanel.gameObject.SetActive(!_Table.IsPro);

        // Fill pro
        if (_Table.IsPro)
        {
            var pokerTable = _Table as PokerTableInfo;
            if (pokerTable != null)
            {
                if (m_ProPanel.IsNotNULL())
                    m_ProPanel.Text = Language.Format("POKER_LOBBY_RULE_PRO", pokerTable.Rake * 100).ToUpperInvariant();
            }
        }
    }

    public void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant)
    {
    }

    /// <summary>
    /// Forwards the controller's category change to the buy-in wheel, if the wheel exists.
    /// </summary>
    public void UpdateCategory(string _CategoryID, bool _Instant)
    {
        if (m_BuyInWheel.IsNotNULL())
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
    }

    public void UpdateEmptyFlag(bool _Value)
    {
        Print.LogWarning("UpdateEmptyFlag: " + _Value);
        var selectButton = Buttons[UILobbyControllerGarbetia.FilterButtonType.EmptyTables] as UISelectButton;
        // 1 means show, matching the label order used by CreateButtonEmpty.
        int value = _Value ? 1 : 0;
        if (selectButton.IsNotNULL() && selectButton.CurrentState != value)
        {
            selectButton.CurrentState = value;
        }
        else
            Print.LogWarning("No button for empty table filter!");
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Subscribed here and removed in DoDestroy, so VipManager keeps no handler for a destroyed
        // grid.
        VipManager.instance.OnVipEnable += SetVipDirty;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        VipManager.instance.OnVipEnable -= SetVipDirty;
    }
    protected override void DoEnable()
    {
        base.DoEnable();
        // Applies a VIP change that arrived while the grid was inactive.
        if(m_IsDirtyVip)
            UpdateVip();
    }
}
