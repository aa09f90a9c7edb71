/*
 * Builds the menu bar for a slots game as a UI node, with a layout chosen by AppConfig.IS_HD. The
 * static Create makes the node, and the private Create then stores the Slots instance before
 * building either menu. The HD layout has a single leave button. The SD layout has screen buttons
 * whose screenshot callback captures the slots node, plus a game menu with leave and invite
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUISlotsMenuBar : UINode
{
	private Slots m_Slots;

	public GUISlotsMenuBar()
	{
	}

	public static GUISlotsMenuBar Create(UINode _Group, Rect _Rect, Slots _Slots)
	{
		GUISlotsMenuBar gUISlotsMenuBar = UITools.CreateObject<GUISlotsMenuBar>(_Group, "SlotsMenuBar");
		gUISlotsMenuBar.Create(_Rect, _Slots);
		return gUISlotsMenuBar;
	}

	private void Create(Rect _Rect, Slots _Slots)
	{
		base.Create(_Rect);
		// This must be set before CreateMenuHD or CreateMenuSD runs, because both bind the Slots
		// instance's methods into button callbacks.
		this.m_Slots = _Slots;
		if (AppConfig.IS_HD)
		{
			this.CreateMenuHD();
		}
		else
		{
			this.CreateMenuSD();
		}
	}

	private void CreateMenuHD()
	{
		// The button is 186 wide and sits 2 units in from the bar's right edge and 10 units below
		// MenuBarHD.ViewHeight.
		UIButton.Create(this, "leave_button", new Rect(base.RectInLCS.xMax - 186f - 2f, MenuBarHD.ViewHeight + 10f, 186f, 60f), Language.Get("GAME_MENU_LEAVE_SLOTS", false, null), UIRender.GetStyle("slots_menu_button"), new Action(this.m_Slots.Leave), UIButtonHoverModificator.SoftDarkenColor);
	}

	private void CreateMenuSD()
	{
		GUISlotsScreenButtonsSD.Instantiate(this, this.m_Slots, new Action<Vector2>(this.TakeScreenshot));
		GUIGameMenuSD.Instantiate(this, "game_menu", base.RectInLCS, this.m_Slots, UIRender.GetStyle("game_menu_button"), new List<UIMenu.ButtonConfig> { new UIMenu.ButtonConfig("GAME_MENU_LEAVE_SLOTS", new Action(this.m_Slots.Leave), null, null, string.Empty, false), new UIMenu.ButtonConfig("GAME_MENU_INVITE", () => UIDialogTableInvite.Instantiate(this.m_Slots), null, null, string.Empty, false) });
	}

	private void TakeScreenshot(Vector2 _Pivot)
	{
		ScreenshotManager.Instance.TakeNodeScreenshot(this.m_Slots, _Pivot, false, null, null);
	}
}
