/*
 * Defines the Omaha lobby. The lobby reports the Omaha game id, and its common filter panel has a
 * rules caption between two separators, with a full-width button on the left and a back button on
 * the right.
 */
using UnityEngine;

public class MenuLobbyOmaha : MenuLobbyPoker 
{
	protected override GameID GameID
	{
		get
		{
			return global::GameID.OMAHA;
		}
	}

	protected override void CreatePanelCommon() {
		var panelRect = m_CommonFilterPanel.RectInLCS;
		// The left button and the right back button are both BACK_BUTTON_WIDTH wide. The rules
		// text takes the middle, which is the panel width minus two button-plus-separator widths.
		CreateButtonFull(new Rect(0.0f, 0.0f, BACK_BUTTON_WIDTH, panelRect.height));
		UIUtils.CreateVertBorderSeparator(m_CommonFilterPanel, new Rect(BACK_BUTTON_WIDTH, 0.0f, SEPARATOR_WIDTH, panelRect.height));
		UIText.Create(m_CommonFilterPanel, "table_rules_text",
			new UnityEngine.Rect(BACK_BUTTON_WIDTH + SEPARATOR_WIDTH, 0, panelRect.width - (BACK_BUTTON_WIDTH + SEPARATOR_WIDTH) * 2, panelRect.height),
			Language.Get("OMAHA_LOBBY_RULE_0").ToUpperInvariant(), UIRender.GetStyle("lobby_omaha_rules"));
		UIUtils.CreateVertBorderSeparator(m_CommonFilterPanel, new Rect(panelRect.width - BACK_BUTTON_WIDTH - SEPARATOR_WIDTH, 0.0f, SEPARATOR_WIDTH, panelRect.height));

		CreateBackButton(m_CommonFilterPanel, new Rect(panelRect.xMax - BACK_BUTTON_WIDTH, 0.0f, BACK_BUTTON_WIDTH, panelRect.height));
	}
}
