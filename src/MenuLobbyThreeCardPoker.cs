/*
 * Three-card poker lobby menu: it supplies its own lobby controller and buy-in wheel to the
 * MenuLobby base, registers itself with that controller as a table filter and table display, and
 * lays out the filter panel.
 */
using System;
using UnityEngine;

public class MenuLobbyThreeCardPoker : MenuLobby, IUIThreeCardPokerTableFilter
{
    private UILobbyControllerThreeCardPoker    m_LobbyController;
    private UIThreeCardPokerBuyInWheel         m_BuyInWheel;

    public override UILobbyController Controller
    {
        get { return m_LobbyController; }
    }

    protected override UIBuyInWheelLobby BetsWheel
    {
        get { return m_BuyInWheel; }
    }

    /// <summary>
    /// Ignored until the wheel has been created.
    /// </summary>
    public void UpdateCategory(String _CategoryID, Boolean _Instant)
    {
        if (m_BuyInWheel.IsNotNULL())
        {
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
        }
    }

    /// <summary>
    /// The controller is added before base.Initialize so the Controller property already returns it
    /// then; registration and PushValues follow.
    /// </summary>
    protected override void Initialize(PlayerInfo _SelectedFriend, Boolean _Switch)
    {
        m_LobbyController = gameObject.AddComponent<UILobbyControllerThreeCardPoker>();

        base.Initialize(_SelectedFriend, _Switch);

        m_LobbyController.TableFilters.Add(this);
        m_LobbyController.TableDisplays.Add(this);
        m_LobbyController.ThreeCardPokerTableFilter.Add(this);
        m_LobbyController.PushValues();
    }

    /// <summary>
    /// For a 1000-wide panel: logo 0–200, separator 200–204, rules text 204–796 (width minus 408),
    /// separator 796–800, back button 800–1000.
    /// </summary>
    protected override void CreateFilterPanel(UINode _Panel)
    {
        var rect = _Panel.Rect;

        UIImage.Create(_Panel, "tcpoker_image", new Rect(0f, 0f, 200f, rect.height), LogoStyle);
        UIUtils.CreateVertBorderSeparator(_Panel, new Rect(200f, 0f, 4f, rect.height));
        UIText.Create(_Panel, "table_rules_text", new Rect(204f, 0f, rect.width - 400f - 8f, rect.height), Language.Get("TCPOKER_LOBBY_RULE"), UIRender.GetStyle("lobby_tcpoker_rules"));
        UIUtils.CreateVertBorderSeparator(_Panel, new Rect(rect.width - 200f - 4f, 0f, 4f, rect.height));
        CreateBackButton(_Panel, new Rect(rect.width - 200f, 0f, 200f, rect.height));
    }

    protected override void CreateWheel(UINode _ParentNode)
    {
        var rect = new Rect(55f, -2f, _ParentNode.RectInLCS.width, 145f);

        m_BuyInWheel = UIThreeCardPokerBuyInWheel.Create(_ParentNode, "lobby_wheel", rect, m_LobbyController, AppConfig.IS_HD);
    }
    /// <summary>
    /// This lobby has no pro category handling.
    /// </summary>
    protected override void ChangeCategoryType(Boolean _IsProCategory)
    {
    }
}
