/*
 * Builds the player's profile window as a tabbed window of five pages. Create hands UITabbedWindow
 * the page list, the page type to show first, and CreatePage as the factory that maps each page
 * type to its view. The info page's icons call Open to switch tabs. Every close path runs the
 * caller's close action through Close. Open does nothing until Create has made the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's own profile window: info, achievements, property, collections and cups as tabs.
/// The info page's top icons open the other tabs.
/// </summary>
public class UIProfile : UINode
{
	/// <summary>
	/// These values go to the tabbed window as page types and come back to CreatePage as the boxed
	/// Enum.
	/// </summary>
	public enum PageType
	{
		Info,
		Achievements,
		Property,
		Collection,
		Cups
	}

	private UITabbedWindow m_Window;
	private Action m_CloseAction;

	public static UIProfile Create(UINode _Parent, string _ID, Rect _Rect, PageType _PageType, Action _CloseAction)
	{
		UIProfile window = UITools.CreateObject<UIProfile>(_Parent, _ID);
		window.Create(_Rect, _PageType, _CloseAction);
		return window;
	}

	public void Create(Rect _Rect, PageType _PageType, Action _CloseAction)
	{
		// The base Create must run first, because it sets RectInLCS, which the tabbed window is
		// then sized to.
		Create(_Rect);
		m_CloseAction = _CloseAction;

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>
		{
			new UITabbedWindow.DialogPage { Type = PageType.Info, Title = Language.Get("PROFILE_PAGE_INFO") },
			new UITabbedWindow.DialogPage { Type = PageType.Achievements, Title = Language.Get("PROFILE_PAGE_ACHIEVEMENTS") },
			new UITabbedWindow.DialogPage { Type = PageType.Property, Title = Language.Get("PROFILE_PAGE_PROPERTY") },
			new UITabbedWindow.DialogPage { Type = PageType.Collection, Title = Language.Get("PROFILE_PAGE_COLLECTIONS") },
			new UITabbedWindow.DialogPage { Type = PageType.Cups, Title = Language.Get("PROFILE_PAGE_CUPS") }
		};

		// The window opens on _PageType, and Close is its close callback.
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _PageType, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.WINDOW, false, Close);
	}

	public void Open(PageType _Page, bool _Immediate)
	{
		// Before Create has run, m_Window is unset and the call is ignored.
		if (m_Window.IsNotNULL())
			m_Window.SwitchToPage(_Page, _Immediate);
	}

	private void Close()
	{
		// A null close action makes closing a no-op here.
		if (m_CloseAction != null)
			m_CloseAction();
	}

	/// <summary>
	/// _Page arrives as an Enum, so each test uses Equals against a boxed PageType; any value not
	/// matched gives null.
	/// </summary>
	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		// The four callbacks switch tabs with an animated, non-immediate change, in the order
		// achievements, property, collections, cups.
		if (_Page.Equals(PageType.Info))
			return UIPlayerProfile.Create(_Node, "page_info", _Rect, Account.instance.Info, null, UIPlayerProfile.ActionBlock.Hide, true, false, null,
				() => Open(PageType.Achievements, false), () => Open(PageType.Property, false), () => Open(PageType.Collection, false), () => Open(PageType.Cups, false), Close);
		if (_Page.Equals(PageType.Achievements))
			return UIProfileAchievements.Create(_Node, "page_achievements", _Rect);
		if (_Page.Equals(PageType.Property))
			return UIPlayerPropertyList.Create(_Node, "page_property", _Rect, Account.instance.Info, true, Close);
		if (_Page.Equals(PageType.Collection))
			return UIPlayerCollections.Create(_Node, "page_collections", _Rect, Close);
		if (_Page.Equals(PageType.Cups))
			return UIProfileCups.Create(_Node, "page_cups", _Rect);
		return null;
	}
}
