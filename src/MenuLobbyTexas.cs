/*
 * Texas hold'em lobby that lays out the common filter panel as five equal columns (seats, speed,
 * full tables, VIP or empty tables, and a back button), with a separator after each column.
 */
using UnityEngine;

public class MenuLobbyTexas : MenuLobbyPoker {
	public MenuLobbyTexas() {
	}

	protected override GameID GameID {
		get { return GameID.POKER; }
	}

	protected override void CreatePanelCommon() {
		Rect rect = m_CommonFilterPanel.RectInLCS;
		const int COLUMNS = 5;
		float RECT_Y = -1.0f;
		float offsetX = 0.0f;
		// Four gaps sit between five columns; if the panel were 1000 wide and SPACING 10, each
		// column would be (1000 - 40) / 5 = 192.
		float width = (rect.width - (COLUMNS - 1) * SPACING) / COLUMNS;
		System.Collections.Generic.List<float> listOfOffsets = new System.Collections.Generic.List<float>();

		// Each entry is the x of the separator after the column about to be placed; only the first
		// is shifted by half a spacing.
		listOfOffsets.Add(offsetX + width + SPACING / 2);
		// Buttons are widened by SPACING - 1 to reach into the following gap and sit at y -1.
		CreateButtonSeats(new Rect(offsetX, RECT_Y, width + (SPACING - 1), rect.height));
		offsetX += width + SPACING;

		listOfOffsets.Add(offsetX + width);
		CreateButtonSpeed(new Rect(offsetX, RECT_Y, width + (SPACING - 1), rect.height));
		offsetX += width + SPACING;

		listOfOffsets.Add(offsetX + width);
		CreateButtonFull(new Rect(offsetX, RECT_Y, width + (SPACING - 1), rect.height));
		offsetX += width + SPACING;

		listOfOffsets.Add(offsetX + width);
		if (AppConfig.SUPPORT_VIP) {
			CreateButtonVIP(new Rect(offsetX, RECT_Y, width + (SPACING - 1), rect.height));
		} else {
			CreateButtonEmpty(new Rect(offsetX, RECT_Y, width + (SPACING - 1), rect.height));
		}
		offsetX += width + SPACING;

		listOfOffsets.Add(offsetX + width);
		CreateBackButton(m_CommonFilterPanel, new Rect(offsetX, 0.0f, width, rect.height));

		// Separators are created after all the buttons, at the recorded offsets.
		foreach (float x in listOfOffsets) {
			UIUtils.CreateVertBorderSeparator(m_CommonFilterPanel, new Rect(x, 0.0f, SPACING, rect.height));
		}
	}
}
