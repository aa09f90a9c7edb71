/*
 * Blackjack lobby screen. It adds its own lobby controller, builds the buy-in wheel and the rules
 * panel, and registers itself with the controller as a table filter and table display. The
 * controller's PushValues is called only after these registrations. UpdateCategory forwards
 * category changes to the wheel once CreateWheel has built it.
 */
using UnityEngine;

public class MenuLobbyBlackjack : MenuLobby, IUIBlackjackTableFilter
{
	
	private	UILobbyControllerBlackjack		m_LobbyController 	= null;
	
	private UIBlackjackBuyInWheel			m_BuyInWheel			= null;
	public MenuLobbyBlackjack() : base() { }

	public override	UILobbyController		Controller { get { return m_LobbyController; } }
	
	protected 	override	UIBuyInWheelLobby	BetsWheel			{ get { return m_BuyInWheel; } }	
	
	/// <summary>
	/// The controller is added before base.Initialize, so Controller already returns it while the
	/// base setup runs. The three registrations come after the base setup and before PushValues, so
	/// the pushed values reach this menu.
	/// </summary>
	protected override void Initialize(PlayerInfo _SelectedFriend, bool _Switch)
	{
		m_LobbyController 		= gameObject.AddComponent<UILobbyControllerBlackjack>();
	
		base.Initialize(_SelectedFriend, _Switch);

		m_LobbyController.TableFilters.Add(this);
		m_LobbyController.TableDisplays.Add(this);
		m_LobbyController.BlackjackTableFilters.Add(this);
	
		m_LobbyController.PushValues();
	}
	
	protected override void CreateWheel (UINode _ParentNode)
	{
		Rect nodeRect = new Rect(55, -2, _ParentNode.RectInLCS.width, 145);
		m_BuyInWheel = UIBlackjackBuyInWheel.Create(_ParentNode, "lobby_wheel", nodeRect, m_LobbyController, AppConfig.IS_HD);
	}
	
	protected override void CreateFilterPanel(UINode _Panel)
	{
		Rect panelRect = _Panel.Rect;
		
		UIImage.Create(_Panel, "blackjack_image", new Rect(0, 0, 200, panelRect.height), LogoStyle);
		
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(200, 0, 4, panelRect.height));
		
		// The panel layout is a 200-wide logo, a 4-wide separator, the rules text, another
		// separator and a 200-wide back button. For example, a width of 1000 gives text from x 204
		// with width 592, a separator at 796 and the back button at 800.
		UIText.Create(_Panel, "table_rules_text", new Rect(200 + 4, 0, panelRect.width - 200 * 2 - 4*2, panelRect.height), Language.Get("BLACKJACK_LOBBY_RULE_0"), UIRender.GetStyle("lobby_blackjack_rules"));
		
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(panelRect.width - 200 - 4, 0, 4, panelRect.height));
		
		CreateBackButton(_Panel, new Rect(panelRect.width - 200, 0, 200, panelRect.height));
	}
	
	protected 	override	void					ChangeCategoryType(bool _IsProCategory)
	{
		
	}
	
	/// <summary>
	/// Does nothing until CreateWheel has assigned m_BuyInWheel.
	/// </summary>
	public void UpdateCategory(string _CategoryID, bool _Instant)
	{
		if (m_BuyInWheel.IsNotNULL())
			m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
	}
}
