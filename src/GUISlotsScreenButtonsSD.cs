/*
 * SD screen-button panel for a slots table: it is 100 units high, turns indicators off, and is
 * created over the parent's full rect with the screenshot callback passed through to the base
 * class.
 */
using System;
using UnityEngine;

public class GUISlotsScreenButtonsSD : GUIScreenButtonsBaseSD
{
	protected override float PanelHeight
	{
		get
		{
			return 100f;
		}
	}

	protected override bool ShowIndicators
	{
		get
		{
			return false;
		}
	}

	public GUISlotsScreenButtonsSD()
	{
	}

	public static GUISlotsScreenButtonsSD Instantiate(UINode _Group, Table _Table, Action<Vector2> _OnTakeScreenshot)
	{
		GUISlotsScreenButtonsSD gUISlotsScreenButtonsSD = UITools.CreateObject<GUISlotsScreenButtonsSD>(_Group, "screen_buttons");
		gUISlotsScreenButtonsSD.Create(_Group.RectInLCS, _Table, _OnTakeScreenshot, false, false);
		return gUISlotsScreenButtonsSD;
	}
}
