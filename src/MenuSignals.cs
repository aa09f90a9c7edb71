/*
 * Opens the messages and signals content either as a panel dialog or as a single attached menu in
 * the top-right slot. Every overload funnels into the full Instantiate, which closes any dialog
 * and removes the current panel first. It tries a panel only when the display is not both HD and
 * multiview. The static dialog and menu references record which form is live, and OnShow and
 * OnHide are forwarded to the content.
 */
using System;
using UnityEngine;

public class MenuSignals : MenuBase
{
	private static UIDialogModal m_DialogInstance;

	/// <summary>
	/// The single cached attached menu; later opens reuse it and only change its page.
	/// </summary>
	private static MenuSignals m_MenuInstance;

	private UISignals m_Signals;

	private static UITabbedWindow.ViewMode ViewMode
	{
		get
		{
			// Without multiview it is a window; with multiview it is a multiview node when the
			// screen has an offset, and otherwise full screen in SD or HD form.
			if (!Account.instance.EnableMultiview)
			{
				return UITabbedWindow.ViewMode.WINDOW;
			}
			if (UICamera.ScreenRectOffset != RectOffs.zero)
			{
				return UITabbedWindow.ViewMode.MULTIVIEW_NODE;
			}
			if (!AppConfig.IS_HD)
			{
				return UITabbedWindow.ViewMode.FULL_SCREEN;
			}
			return UITabbedWindow.ViewMode.HD_FULL_SCREEN;
		}
	}

	public static void Preload()
	{
		// Preloads without switching to the view.
		MenuSignals.Instantiate(UISignals.PageType.None, null, false, true, ServerEventType.None);
	}

	public static void Instantiate()
	{
		MenuSignals.Instantiate(UISignals.PageType.None, null, true, false, ServerEventType.None);
	}

	public static void Instantiate(PlayerInfo _Player)
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, _Player, true, false, ServerEventType.None);
	}

	public static void Instantiate(UISignals.PageType _Start)
	{
		MenuSignals.Instantiate(_Start, null, true, false, ServerEventType.None);
	}

	public static void Instantiate(UISignals.PageType _Start, PlayerInfo _Player, bool _Switch = true, bool _Preload = false, ServerEventType _Category = ServerEventType.None)
	{
		MenuSignals.DestroyDialog();
		MenuBase.CreateContent create = (Rect _DialogRect, bool _IsDialog) => UISignals.Create(null, "friends", _DialogRect, _Start, _Player, new Action(MenuSignals.DestroyDialog), MenuSignals.ViewMode, false, null, _Category);
		try
		{
			MenuBase.RemovePanel();
			// On HD with multiview, no panel is tried, so m_DialogInstance stays null and the
			// attached menu is always used.
			if (!AppConfig.IS_HD || !Account.instance.EnableMultiview)
			{
				MenuSignals.m_DialogInstance = MenuBase.TryInstantiatePanel(create, UIMenuBar.MenuKind.SIGNALS, null);
			}
			if (MenuSignals.m_DialogInstance.IsNULL())
			{
				if (MenuSignals.m_MenuInstance.IsNULL())
				{
					MenuSignals.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSignals>(MultiviewSlot.TOP_RIGHT, _Switch);
					MenuSignals.m_MenuInstance.Create(_Start, _Player, _Preload, _Category);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TOP_RIGHT, MenuSignals.m_MenuInstance, _Switch);
					// When the menu already exists, its content is reopened on the requested page,
					// player and category without being rebuilt.
					if (!MenuSignals.m_MenuInstance.m_Signals.IsNULL())
					{
						MenuSignals.m_MenuInstance.m_Signals.Open(_Start, _Player, _Category);
					}
				}
			}
		}
		catch (NullReferenceException exception)
		{
			Print.LogException(exception);
		}
	}

	public static bool HasDialog()
	{
		return !MenuSignals.m_DialogInstance.IsNULL();
	}

	public static void DestroyDialog()
	{
		if (!MenuSignals.m_DialogInstance.IsNULL())
		{
			MenuSignals.m_DialogInstance.Remove(false);
		}
		MenuSignals.m_DialogInstance = null;
	}

	public static void DestroyInstance()
	{
		if (!MenuSignals.m_MenuInstance.IsNULL())
		{
			MenuSignals.m_MenuInstance.Remove(-1f);
		}
		MenuSignals.m_MenuInstance = null;
	}

	public override void OnShow()
	{
		base.OnShow();
		// m_Signals is null until Create runs, so showing and hiding are forwarded only once the
		// content exists.
		if (!this.m_Signals.IsNULL())
		{
			this.m_Signals.OnShow();
		}
	}

	public override void OnHide()
	{
		base.OnHide();
		if (!this.m_Signals.IsNULL())
		{
			this.m_Signals.OnHide();
		}
	}

	protected override string Title
	{
		get
		{
			return Language.Get("MESSAGES_MENU_TITLE", false, null);
		}
	}

	protected override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.SIGNALS;
		}
	}

	private void Create(UISignals.PageType _Start, PlayerInfo _Player, bool _Preload, ServerEventType _Category)
	{
		base.OnCreateMenu();
		// The rect follows the same cases as ViewMode: standard pages without multiview, the
		// viewport less 30 units when the screen has an offset, and otherwise the SD or HD
		// full-screen rect.
		UnityEngine.Rect rect = (!Account.instance.EnableMultiview) ? MenuUtils.STANDART_PAGES_VIEW : ((!(UICamera.ScreenRectOffset == RectOffs.zero)) ? new UnityEngine.Rect(0f, 20f, UICamera.viewPort.width, UICamera.viewPort.height - 30f) : ((!AppConfig.IS_HD) ? MenuUtils.FULLSCREEN_PAGE_VIEW_SD : MenuUtils.FULLSCREEN_PAGE_VIEW_HD));
		this.m_Signals = UISignals.Create(this.m_MenuNode, "signals", rect, _Start, _Player, delegate
		{
			MenuMain.Instantiate();
		}, MenuSignals.ViewMode, _Preload, new MultiviewSlot?(this.Slot), _Category);
	}
}
