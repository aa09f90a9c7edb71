using System;
using UnityEngine;

/// <summary>
/// The window frame of the table's tablet dialogs (statistics, pay table): the content is fitted
/// inside the tablet frame style, on the tablet background, with no rays or tile, and a close
/// button when a close action is given.
/// </summary>
public class UITabletFrame : UIWindowFrame
{
	public static new UITabletFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction)
	{
		UITabletFrame frame = UITools.CreateObject<UITabletFrame>(_Group, _ID);
		frame.Create(_Rect, _CreateContent, _CloseAction, STANDARD_PADDING, UIRender.GetStyle("tablet_frame"), UIRender.GetStyle("tablet_background"), UIStyle.none, UIStyle.none);
		return frame;
	}
}
