using System;
using UnityEngine;

/// <summary>
/// Base of the tabbed settings and help window. Subclasses list the tabs for the window type and
/// build each tab's content; Create picks the subclass of the game.
/// </summary>
public abstract class UISettingsHelp : UINode
{
	public enum WindowType
	{
		// The settings tabs only.
		ALL,
		SETTINGS = ALL,
		// The help tabs only.
		HELP,
		// Both groups of tabs.
		SETTINGS_HELP
	}

	protected WindowType m_Type;
	protected GameID m_GameID;
	private UITabbedWindow m_Window;
	private Action m_CloseAction;

	/// <summary>
	/// The close button of the window last built, which the multiview tutorial points at.
	/// </summary>
	public static UIButton MenuCloseButton { get; private set; }

	protected abstract UITabbedWindow.DialogPage[] TabList { get; }

	protected abstract Enum Default { get; }

	protected abstract UINode GetContent(UINode _Group, Rect _Rect, Enum _Page);

	public static UISettingsHelp Create(UINode _Parent, string _ID, Rect _Rect, WindowType _Type, Enum _Start, Action _CloseAction, bool _Preload, GameID _GameID)
	{
		switch (_GameID)
		{
		case GameID.OMAHA:
			return UISettingsHelpOmaha.Create(_Parent, _ID, _Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
		case GameID.ROULETTE:
			return UISettingsHelpRoulettist.Create(_Parent, _ID, _Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
		case GameID.BLACKJACK:
		case GameID.BACCARAT:
			return UISettingsHelpSimple.Create(_Parent, _ID, _Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
		default:
			return UISettingsHelpTexas.Create(_Parent, _ID, _Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
		}
	}

	protected virtual void Create(Rect _Rect, WindowType _Type, Enum _Start, Action _CloseAction, bool _Preload, GameID _GameID)
	{
		Create(_Rect);
		m_Type = _Type;
		m_GameID = _GameID;
		m_CloseAction = _CloseAction;

		UITabbedWindow.DialogPage[] tabs = TabList;
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, PageOrDefault(_Start, tabs), tabs, GetContent, UITabbedWindow.ViewMode.WINDOW, _Preload, () =>
		{
			if (m_CloseAction != null)
				m_CloseAction();
		});
		MenuCloseButton = m_Window.CloseButton;
	}

	public void Open(Enum _Page)
	{
		if (m_Window.IsNotNULL())
			m_Window.SwitchToPage(PageOrDefault(_Page, TabList), true);
	}

	/// <summary>
	/// The asked page when it is one of the tabs, else the window's default page.
	/// </summary>
	protected Enum PageOrDefault(Enum _Page, UITabbedWindow.DialogPage[] _Tabs)
	{
		if (_Page != null)
		{
			foreach (UITabbedWindow.DialogPage tab in _Tabs)
			{
				if (_Page.Equals(tab.Type))
					return _Page;
			}
		}
		return Default;
	}
}
