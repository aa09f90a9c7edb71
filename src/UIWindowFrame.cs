/*
 * A dialog window that builds its content first and sizes its frame around what the content
 * reports. The static Create overloads differ only in the padding, frame, background, rays and
 * tile styles they pass to the instance Create. That method makes "window" and "content" child
 * nodes and lets the content callback lay out inside the padded rect. It then grows the returned
 * rect by the padding, lets UIUtils.CreateDialogFrame settle the final rect, and adds a close
 * button only when a close action is given. CreateCloseButton is virtual, so subclasses may
 * replace the button.
 */
using System;
using UnityEngine;

public class UIWindowFrame : UINode {
	public delegate Rect	CreateContentMethod(UINode _Group, Rect _Rect);

	/// <summary>
	/// Builds a new RectOffset on each read, so a caller changing it does not affect others.
	/// </summary>
	public static RectOffset STANDARD_PADDING { get { return new RectOffset(15, 15, 15, 15); } }

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction) {
		return Create(_Group, _ID, _Rect, _CreateContent, _CloseAction, STANDARD_PADDING, false);
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, bool _Dark) {
		var window = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		// The frame style depends on whether a close action exists; this overload uses neither
		// rays nor tile.
		window.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(_CloseAction != null),
			_Dark ? UIRender.GetStyle("dialog_background_dark") : UIRender.GetStyle("dialog_background"), UIStyle.none, UIStyle.none);
		return window;
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, UIStyle _Background, bool _Rays = false, bool _MiniTile = false) {
		// Rays appear only on request; the tile is "button_tile" for _MiniTile and "button_tile_2"
		// otherwise.
		return Create(_Group, _ID, _Rect, _CreateContent, _CloseAction, STANDARD_PADDING, UIUtils.GetWindowFrameStyle(_CloseAction != null),
			_Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTile ? UIRender.GetStyle("button_tile") : UIRender.GetStyle("button_tile_2"));

	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent,
	                                  System.Action _CloseAction, RectOffset _Padding, UIStyle _Frame, UIStyle _Background, UIStyle _Rays, UIStyle _Tile)
	{
		var window = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		window.Create(_Rect, _CreateContent, _CloseAction, _Padding, _Frame, _Background, _Rays, _Tile);
		return window;
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, UIStyle _Background, bool _Rays,
	                                   UIStyle _MiniTileStyle)
	{
		var window = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		window.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(_CloseAction != null), _Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTileStyle);
		return window;
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, UIStyle _Background, UIStyle _Frame) {
		var window = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		window.Create(_Rect, _CreateContent, _CloseAction, STANDARD_PADDING, _Frame, _Background, UIStyle.none, UIRender.GetStyle("button_tile"));

		return window;
	}

	public void Create(Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, UIStyle _Frame, UIStyle _Background, UIStyle _Rays, UIStyle _Tile) {
		base.Create(_Rect);
		var window = UINode.Create(this, "window", RectInLCS, false);
		var content = UINode.Create(this, "content", RectInLCS, false);
		if (_CreateContent != null) {
			// With a 300x200 rect at the origin and padding 15, the callback gets (15,15,270,170);
			// if it returns (15,15,200,100), the window shrinks to (0,0,230,130).
			RectInLCS = _Padding.Add(_CreateContent(content, _Padding.Remove(RectInLCS)));
		}
		// The frame helper returns the final rect, and both children are set to it so they match
		// the window.
		RectInLCS = UIUtils.CreateDialogFrame(window, "frame", RectInLCS, _Frame, _Background, _Rays, _Tile);
		window.RectInLCS = RectInLCS;
		content.RectInLCS = RectInLCS;
		CreateCloseButton(_CloseAction, _Frame);
	}

	protected virtual void CreateCloseButton(Action _CloseAction, UIStyle _Frame) {
		// No close action means no close button.
		if (_CloseAction == null)
			return;
		UIUtils.CreateDialogFrameButtonClose(this, this.RectInLCS, _Frame, _CloseAction);
	}
}
