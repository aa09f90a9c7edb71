/*
 * Builds the SD control bar for the SBPoker table from fixed rects computed once in Create: four
 * control-button rects sit between two 76-wide corner buttons, with combinations on the left and
 * chat on the right. Create computes those rects before calling CreateButtons, then adds the
 * corner buttons, a strength label over the combinations button, the screen and help buttons, and
 * a game menu with leave, stand-up and invite entries. UpdateCombination shows a number on the
 * combinations button for stronger hands and then passes the combination on to the base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIControlBarSBPokerSD : GUIControlBarSBPoker
{
	private UINode m_BetButtons;

	/// <summary>
	/// Set once in Create and returned by the four button-rect overrides; all four share the bottom
	/// row of the bar.
	/// </summary>
	private Rect m_R1;

	private Rect m_L1;

	private Rect m_R2;

	private Rect m_L2;

	private UILabel m_CombinationLabel;

	protected override UINode BetButtonsNode
	{
		get
		{
			return m_BetButtons;
		}
	}

	protected override Rect LeftButtonRect1
	{
		get
		{
			return m_L1;
		}
	}

	protected override Rect LeftButtonRect2
	{
		get
		{
			return m_L2;
		}
	}

	protected override Rect RightButtonRect1
	{
		get
		{
			return m_R1;
		}
	}

	protected override Rect RightButtonRect2
	{
		get
		{
			return m_R2;
		}
	}

	protected override Rect CombinationsDialogRect
	{
		get
		{
			return new Rect(2f, 2f, 346f, 564f);
		}
	}

	protected override UIStyle ControlButtonActiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_active");
		}
	}

	protected override UIStyle ControlButtonInactiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_inactive");
		}
	}

	protected override void Create(SBPoker _Table)
	{
		base.Create(_Table);
		// Button height comes from the active style's normal sprite, so every rect here sits flush
		// with the bottom of the UI camera.
		float spriteHeight = ControlButtonActiveStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).height;
		UISize cornerButtonSize = new UISize(76f, spriteHeight);
		Rect rect = new Rect(0f, UICamera.height - spriteHeight, cornerButtonSize.width, cornerButtonSize.height);
		Rect chatRect = new Rect(UICamera.width - cornerButtonSize.width, rect.y, cornerButtonSize.width, cornerButtonSize.height);
		// Space between the left and right 76-wide corner buttons, equal to chatRect.xMin -
		// rect.xMax.
		float middleWidth = (float)Screen.width - rect.xMax - ((float)Screen.width - chatRect.xMin);
		// Four equal buttons fill the middle minus a 140-unit centre gap; with UICamera.width
		// 1024, middleWidth is 872 and buttonWidth 183, placing L2 at 76, L1 at 259, R1 at 582 and
		// R2 at 765, ending at the chat button's 948.
		float buttonWidth = (middleWidth - 140f) / 4f;
		m_L2 = new Rect(rect.xMax, UICamera.height - spriteHeight, buttonWidth, spriteHeight);
		m_L1 = new Rect(m_L2.xMax, UICamera.height - spriteHeight, buttonWidth, spriteHeight);
		m_R1 = new Rect(m_L1.xMax + 140f, UICamera.height - spriteHeight, buttonWidth, spriteHeight);
		m_R2 = new Rect(m_R1.xMax, UICamera.height - spriteHeight, buttonWidth, spriteHeight);
		m_BetButtons = UINode.Create(this, "dec_buttons", RectInLCS);
		m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// Runs only after the four rects and the bet node exist.
		CreateButtons();
		ChatButton = UIControlBarButton2.Create(m_BetButtons, "chat", chatRect, string.Empty, UIRender.GetStyle("bcc_control_button_chat"), ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null, OpenChat, UIButtonHoverModificator.BelowTextAppearingEffect);
		ChatButton.SetAlpha(0.85f);
		CombinationButton = UIControlBarButton2.Create(m_BetButtons, "combinations_button", rect, string.Empty, UIRender.GetStyle("blackjack_control_button_help"), ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null, OnCombinationsButtonClick, UIButtonHoverModificator.BelowTextAppearingEffect);
		CombinationButton.SetAlpha(0.85f);
		// The label overlays the combinations button and is set to ignore events;
		// UpdateCombination(None) below hides it at start.
		m_CombinationLabel = UILabel.Create(CombinationButton, "combination_label", new Rect(-2f, 11f, rect.width + 3f, rect.height - 12f), string.Empty, UIRender.GetStyle("poker_button_highlighted"));
		m_CombinationLabel.IgnoreEvents = true;
		UpdateCombination(CardCombination.None);
		UINode parent = UINode.Create(this, "GUIMenuButtons", Rect);
		parent.OptimizeStrategy = UIOptimizeStrategy.Follow;
		GUIScreenButtonsWithHelpSD.Instantiate(parent, m_Table, TakeScreenshot, delegate
		{
			UIDialogSBPokerPaytable.Instantiate(m_Table);
		}, true);
		GUIGameMenuSD.Instantiate(parent, "menu", parent.RectInLCS, m_Table, UIRender.GetStyle("game_menu_button"), new List<UIMenu.ButtonConfig>
		{
			new UIMenu.ButtonConfig("GAME_MENU_LEAVE", delegate
			{
				m_Table.QuitToMenu(false, m_Table.IsNotNULL() && !m_Table.Spectate);
			}),
			new UIMenu.ButtonConfig("GAME_MENU_STANDUP", m_Table.StandupFromTable, () => !m_Table.Spectate),
			new UIMenu.ButtonConfig("GAME_MENU_INVITE", delegate
			{
				UIDialogTableInvite.Instantiate(m_Table);
			})
		});
		CreateCombinations();
	}

	/// <summary>
	/// Closes the combinations panel before handing chat to the table.
	/// </summary>
	private void OpenChat()
	{
		CloseCombinations();
		m_Table.ShowChat(null);
	}

	private void OnCombinationsButtonClick()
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

	private int GetCombinationStrength(CardCombination _Combination)
	{
		if (_Combination == CardCombination.RoyalFlush)
		{
			return 9;
		}
		if (_Combination == CardCombination.FiveOfKind)
		{
			return 10;
		}
		if (_Combination == CardCombination.None || _Combination == CardCombination.HighCard)
		{
			return 0;
		}
		// Royal flush maps to 9, five of a kind to 10, and None or HighCard to 0; any other value
		// gives 12 minus its enum number, so an enum value of 5 yields 7.
		return 12 - (int)_Combination;
	}

	public override void UpdateCombination(CardCombination _Combination)
	{
		// Before Create builds the label, only the base call runs.
		if (m_CombinationLabel.IsNotNULL())
		{
			int combinationStrength = GetCombinationStrength(_Combination);
			// Only strengths above 1 are shown; 0 and 1 clear the text and hide the label.
			if (combinationStrength > 1)
			{
				m_CombinationLabel.Text = combinationStrength.ToString();
				m_CombinationLabel.gameObject.SetActive(value: true);
			}
			else
			{
				m_CombinationLabel.Text = string.Empty;
				m_CombinationLabel.gameObject.SetActive(value: false);
			}
		}
		base.UpdateCombination(_Combination);
	}
}
