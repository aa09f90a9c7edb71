/*
 * Adapts the generic lobby menu to baccarat by supplying its own lobby controller, buy-in wheel
 * and filter panel. Initialize adds the controller before the base initialization, then registers
 * this menu as a table filter, table display and baccarat table filter, and pushes values.
 * UpdateCategory forwards category changes to the wheel once the wheel exists.
 */
using UnityEngine;

public class MenuLobbyBaccarat : MenuLobby, IUIBaccaratTableFilter
{
	//--------------------------------------------------------------
	private UILobbyControllerBaccarat m_LobbyController = null;
	public override UILobbyController Controller { get { return m_LobbyController; } }

	private UIBaccaratBuyInWheel m_BuyInWheel = null;
	protected override UIBuyInWheelLobby BetsWheel { get { return m_BuyInWheel; } }
	
	//--------------------------------------------------------------
	protected override void Initialize(PlayerInfo _SelectedFriend, bool _Switch)
	{
		// Added before base.Initialize so that Controller is already non-null while the base code
		// runs.
		m_LobbyController = gameObject.AddComponent<UILobbyControllerBaccarat>();
		
		base.Initialize(_SelectedFriend, _Switch);
		
		m_LobbyController.TableFilters.Add(this);
		m_LobbyController.TableDisplays.Add(this);
		m_LobbyController.BaccaratTableFilters.Add(this);

		// Called after the three registrations, so this menu is already in the controller's lists
		// when values are pushed.
		m_LobbyController.PushValues();
	}
	
	//--------------------------------------------------------------
	protected override void CreateWheel(UINode _ParentNode)
	{
		Rect rect = new Rect(55.0f, -2.0f, _ParentNode.RectInLCS.width, 145.0f);
		m_BuyInWheel = UIBaccaratBuyInWheel.Create(_ParentNode, "lobby_wheel", rect, m_LobbyController, AppConfig.IS_HD);
	}
	
	//--------------------------------------------------------------
	protected override void CreateFilterPanel(UINode _Panel)
	{
		Rect parentRect = _Panel.Rect;

		//Logo
		UIImage.Create(_Panel, "baccarat_image", new Rect(0.0f, 0.0f, 200, parentRect.height), LogoStyle);

		//Separator
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(200.0f, 0.0f, 4.0f, parentRect.height));

		// The width subtracts the two 200-wide side blocks and two 4-wide separators. For example,
		// a panel 1000 wide gives rules text 592 wide, from x 204 to 796, where the right
		// separator starts.
		UIText.Create(_Panel, "table_rules_text", new Rect(204.0f, 0.0f, parentRect.width - 400.0f - 8.0f, parentRect.height), Language.Get("BACCARAT_LOBBY_RULE_0"), UIRender.GetStyle("lobby_baccarat_rules"));

		//Separator
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(parentRect.width - 200.0f - 4.0f, 0.0f, 4.0f, parentRect.height));

		//Back
		CreateBackButton(_Panel, new Rect(parentRect.width - 200.0f, 0.0f , 200.0f, parentRect.height));
	}

	//------------------------------------------------------------------------------
	protected override void ChangeCategoryType(bool _IsProCategory) {}

	//--------------------------------------------------------------
	public void UpdateCategory(string _CategoryID, bool _Instant)
	{
		// The wheel is set only in CreateWheel, so calls before that do nothing.
		if(ExtensionUINode.IsNotNULL(m_BuyInWheel)) 
			m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
	}
}
