/*
 * Builds the bottom control bar for the SD layout of this poker table. Create computes a row of
 * four equal-width action-button rects that sits between a combinations button at the left edge
 * and a chat button at the right edge. Those rects and the bet-buttons node are handed to the base
 * class through the overridden properties. Create also builds the screen buttons, the game menu
 * and the combinations dialog. The combinations button toggles the dialog, and opening chat closes
 * the dialog first. UpdateCombination shows the hand's strength index on the combinations button
 * before passing the combination to the base class.
 */
using UnityEngine;

public class GUIControlBarTCPokerSD : GUIControlBarTCPoker
{
	UINode						m_BetButtons;

	Rect						m_R1;
	Rect						m_L1;
	Rect						m_R2;
	Rect						m_L2;

	UILabel						m_CombinationLabel;

	protected override UINode BetButtonsNode { get { return m_BetButtons; } }
	protected override Rect LeftButtonRect1 { get { return m_L1; } }
	protected override Rect LeftButtonRect2	{ get { return m_L2; } }
	protected override Rect RightButtonRect1	{ get { return m_R1; } }
	protected override Rect RightButtonRect2	{ get { return m_R2; } }
	protected override Rect CombinationsDialogRect { get { return new Rect(0+2, 0+2, 346f, 564f); } }
	protected override UIStyle ControlButtonActiveStyle	{ get { return UIRender.GetStyle("bcc_control_button_2_active"); } }
	protected override UIStyle ControlButtonInactiveStyle	{ get { return UIRender.GetStyle("bcc_control_button_2_inactive"); } }

	protected override void Create(TCPoker _TCPoker)
	{
		base.Create(_TCPoker);

		// Height comes from the normal-state sprite of the active control style, so the whole row
		// follows that art; the width of the two edge buttons is fixed at 76.
		float buttonHeight = ControlButtonActiveStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).height;
		UISize buttonSize = new UISize(76, buttonHeight);

		// Buttons
		Rect buttKRect = new Rect(0, UICamera.height - buttonHeight, buttonSize.width, buttonSize.height); 
		Rect buttIRect = new Rect(UICamera.width - buttonSize.width, buttKRect.y, buttonSize.width, buttonSize.height);

		// Screen.width cancels out, so this is just the space between the two edge buttons. With
		// UICamera.width 960, fullSpace is 884 - 76 = 808 and each of the four buttons is (808 -
		// 140) / 4 = 167 wide.
		var fullSpace = Screen.width-(buttKRect.xMax+(Screen.width-buttIRect.xMin));
		var widthButtons = (fullSpace-140)/4f;

		// L2 starts where the help button ends and L1 follows it. R1 starts after the same
		// 140-unit gap that was subtracted above, and R2 follows. With a width of 960 they sit at
		// x 76, 243, 550 and 717, and R2 ends exactly at the chat button's x of 884.
		m_L2 = new Rect(buttKRect.xMax, UICamera.height - buttonHeight, widthButtons, buttonHeight);
		m_L1 = new Rect(m_L2.xMax, UICamera.height - buttonHeight, widthButtons, buttonHeight);

		m_R1 = new Rect(m_L1.xMax+140, UICamera.height - buttonHeight, widthButtons, buttonHeight);
		m_R2 = new Rect(m_R1.xMax, UICamera.height - buttonHeight, widthButtons, buttonHeight);

		// Bet buttons
		m_BetButtons = UINode.Create(this, "dec_buttons", RectInLCS, false);
		m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Runs only after m_BetButtons and the four rects are assigned, because the overridden
		// properties return those fields as stored and would give a null node and zero rects
		// before this point.
		CreateButtons();

		ChatButton = UIControlBarButton2.Create(	m_BetButtons,
													"chat",
													buttIRect,
													string.Empty,
													UIRender.GetStyle("bcc_control_button_chat"),
													ControlButtonActiveStyle,
													ControlButtonInactiveStyle,
													() => { return true; },
													null,
													OpenChat);
		ChatButton.SetAlpha(0.85f);

		CombinationButton = UIControlBarButton2.Create(	m_BetButtons,
														"combinations_button",
														buttKRect,
														string.Empty,
														UIRender.GetStyle("blackjack_control_button_help"),
														ControlButtonActiveStyle,
														ControlButtonInactiveStyle,
														() => { return true; },
														null,
														OnCombinationsButtonClick);
		CombinationButton.SetAlpha(0.85f);

		// Combination hands
		m_CombinationLabel = UILabel.Create(CombinationButton, "combination_label", new Rect(-2, 11f, buttKRect.width+3, buttKRect.height-12), string.Empty, UIRender.GetStyle("poker_button_highlighted"));
		// The label is a child of the combinations button, and ignoring events keeps it from
		// taking the button's input.
		m_CombinationLabel.IgnoreEvents = true;
		// Sets the label from the None combination. This also calls base.UpdateCombination, and it
		// happens before CreateCombinations runs at the end of Create.
		UpdateCombination(CardCombination.None);

		// Menu
		UINode menuButtonsNode = UINode.Create(this, "GUIMenuButtons", Rect, false);
		menuButtonsNode.OptimizeStrategy = UIOptimizeStrategy.Follow;

		GUIScreenButtonsWithHelpSD.Instantiate(	menuButtonsNode,
												m_TCPoker,
												TakeScreenshot,
												delegate() 
												{
													UIDialogTCPokerPaytable.Instantiate(m_TCPoker);
												});

		// Stand up is offered only while not spectating. Leave passes whether the table object
		// exists and the user is seated.
		GUIGameMenuSD.Instantiate(menuButtonsNode, "menu", menuButtonsNode.RectInLCS, m_TCPoker, UIRender.GetStyle("game_menu_button"), new System.Collections.Generic.List<UIMenu.ButtonConfig>()
		{
			new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => m_TCPoker.QuitToMenu(false, ExtensionUINode.IsNotNULL(m_TCPoker) && !m_TCPoker.Spectate)),
			new UIMenu.ButtonConfig("GAME_MENU_STANDUP", m_TCPoker.StandupFromTable, () => !m_TCPoker.Spectate),
			new UIMenu.ButtonConfig("GAME_MENU_INVITE", () => UIDialogTableInvite.Instantiate(m_TCPoker))
		});

		// Comes last so that the dialog is built after the combinations button and the menu.
		CreateCombinations();
	}

	void OpenChat()
	{
		// Closes the combinations dialog so it does not stay open under the chat.
		CloseCombinations();

		m_TCPoker.ShowChat(null);
	}

	void OnCombinationsButtonClick()
	{
		if (Combinations.IsShown)
		{
			CloseCombinations();
		}
		else
		{
			OpenCombinations();
		}
	}

	/// <summary>
	/// The label is checked for null because it exists only after Create. For example, a strength
	/// index of 3 shows "3", while 0 or 1 clears and hides the label. The base call runs in every
	/// case.
	/// </summary>
	public override void UpdateCombination(CardCombination _Combination)
	{
		if (ExtensionUINode.IsNotNULL(m_CombinationLabel))
		{
			int index = m_TCPoker.GetCombinationStrength(_Combination);
			if (index > 1)
			{
				m_CombinationLabel.Text = index.ToString();
				m_CombinationLabel.gameObject.SetActive(true);
			}
			else
			{
				m_CombinationLabel.Text = string.Empty;
				m_CombinationLabel.gameObject.SetActive(false);
			}
		}

		base.UpdateCombination(_Combination);
	}
}
