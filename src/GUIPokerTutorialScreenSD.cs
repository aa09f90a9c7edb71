/*
 * Adds the exit button and the multiview button to the top right of the poker tutorial screen. The
 * position depends on whether multiview is enabled on the account. Instantiate sizes the node to
 * its group and stores a callback that the exit button runs before it leaves for the lobby or the
 * main menu.
 */
using System;

using UnityEngine;

public class GUIPokerTutorialScreenSD : UINode 
{
	#region Constants
	private const float SIDE_BUTTON_SIZE = 60.0f;
	private const float TOP_BUTTON_HEIGHT = 47.0f;
	private const float TOP_BUTTONS_OFFSET = 6.0f;
	private const float TOP_BUTTONS_INIT_OFFSET = 11.0f;
	private const float POKER_MENU_OFFSET_MULTIVIEW = 55f;
	private const float POKER_MENU_OFFSET = 20f;
	private const float MENU_MAIN_BUTTON_WIDTH = 130.0f;
	private const float MENU_MAIN_BUTTON_HEIGHT = 50.0f;
	#endregion
	
	#region Fields
	private const float PANEL_HEIGHT = 60f;

	private UIMultiviewButton m_MultiviewButton;
	private Vector2 m_TopRightPosition;

	private Action m_Action;
	#endregion
	
	#region Factory
	public static GUIPokerTutorialScreenSD Instantiate(UINode _Group, Action _Action)
	{
		GUIPokerTutorialScreenSD screen = UITools.CreateObject<GUIPokerTutorialScreenSD>(_Group, "GUIPokerTutorialScreenSD");
		screen.Create(_Group.RectInLCS, _Action);
		return screen;
	}

	public void Create(Rect _Rect, Action _Action) 
	{
		Create(_Rect);
		m_Action = _Action;
		CreateButtons();
	}
	#endregion
	
	#region Handlers
	private void CreateButtons()
	{
		// When multiview is enabled, the top-right anchor moves 55 units further left to make room
		// for the multiview button; otherwise the offset is 0.
		var wishDice = POKER_MENU_OFFSET_MULTIVIEW * (Account.instance.EnableMultiview ? 1 : 0);
		m_TopRightPosition = new Vector2(RectInLCS.width - POKER_MENU_OFFSET - wishDice, 0f);
		
		// The exit button ends at the anchor. At width 1024 with multiview, the anchor is at 1024
		// - 20 - 55 = 949, so the button spans 819 to 949.
		Rect exitButtonRect = new Rect(m_TopRightPosition.x - MENU_MAIN_BUTTON_WIDTH, 0, MENU_MAIN_BUTTON_WIDTH, MENU_MAIN_BUTTON_HEIGHT);
		UIButton.Create(this, "ExitButton", exitButtonRect, Language.Get("POKER_TUTORIAL_BUTTON_EXIT"), UIRender.GetStyle("game_menu_button"), () => 
        {
			// The stored callback runs first, and then a new menu is opened. The menu is the lobby
			// under multiview and the main menu otherwise.
			if (m_Action != null)
			{
				m_Action();
			}
			
			if (Account.instance.EnableMultiview)
			{
				MenuLobby.Instantiate();
			}
			else
			{
				MenuMain.Instantiate();
			}
		});
		
		// This button sits 15 units right of the anchor and 5 units above the top. It is always
		// created but is hidden unless multiview is enabled.
		var wishRect = new Rect(m_TopRightPosition.x + 15	, -5, MENU_MAIN_BUTTON_HEIGHT, MENU_MAIN_BUTTON_HEIGHT);
        m_MultiviewButton = UIMultiviewButton.Create(this, "MultiviewButton", wishRect, UIRender.GetStyle("game_side_button_top"));
		m_MultiviewButton.gameObject.SetActive(Account.instance.EnableMultiview);
	}
	#endregion
}
