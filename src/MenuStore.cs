/*
 * Opens the store either as a modal dialog or as a menu view in the top-left multiview slot.
 * Instantiate first removes any existing dialog and asks TryInstantiatePanel for a new one. Only
 * when that yields no dialog does it fall back to the shared static menu instance, rebuilding it
 * for a different giftee and otherwise reattaching and reopening it. Preload runs the same path
 * with _Preload set, which is passed negated as the attach flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuStore : MenuBase
{
	private static UIDialogModal m_DialogInstance;
	private static MenuStore m_MenuInstance;
	private PlayerInfo m_CurrentGiftee;
	private UIStore m_Store;
	private bool m_VipAvailable;

	public MenuStore()
	{
	}

	public static void Preload()
	{
		MenuStore.Instantiate(UIStore.PageType.None, null, null, true);
	}

	public static void Instantiate(UIStore.PageType _Start, StoreItem.Select _Select = null, PlayerInfo _Giftee = null, bool _Preload = false)
	{
		DestroyDialog();
		try
		{
			// The dialog's close action is DestroyDialog, so closing it also clears the static
			// field.
			m_DialogInstance = TryInstantiatePanel((_Rect, _IsDialog) => UIStore.Create(null, "store", _Rect, _Start, _Select, new Action(DestroyDialog), _Giftee, false), UIMenuBar.MenuKind.STORE, new UISize(UIDialogModal.DEFAULT_SIZE.width, 500f));
			if (m_DialogInstance.IsNULL())
			{
				// Giftees are compared with != on PlayerInfo, so a different giftee discards the
				// old menu and it is rebuilt below.
				if (m_MenuInstance.IsNotNULL() && m_MenuInstance.m_CurrentGiftee != _Giftee)
				{
					DestroyInstance();
				}
				if (m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuStore>(MultiviewSlot.TOP_LEFT, !_Preload);
					m_MenuInstance.Create(_Start, _Select, _Giftee, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TOP_LEFT, m_MenuInstance, !_Preload);
					m_MenuInstance.Open(_Start, _Select, _Giftee, _Preload);
				}
				// Recorded after create or open so the next call can compare against it.
				m_MenuInstance.m_CurrentGiftee = _Giftee;
			}
		}
		catch (NullReferenceException ex)
		{
			// Only a NullReferenceException is logged and swallowed; other exceptions propagate to
			// the caller.
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (m_DialogInstance.IsNotNULL())
		{
			m_DialogInstance.Remove(false);
		}
		m_DialogInstance = null;
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove(-1f);
		}
		m_MenuInstance = null;
	}

	protected override string Title
	{
		get
		{
			return Language.Get("STORE_MENU_TITLE");
		}
	}

	protected override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.STORE;
		}
	}

	private void Create(UIStore.PageType _Start, StoreItem.Select _Select, PlayerInfo _Giftee, bool _Preload)
	{
		OnCreateMenu();
		this.Open(_Start, _Select, _Giftee, _Preload);
	}

	private void Open(UIStore.PageType _Start, StoreItem.Select _Select, PlayerInfo _Giftee, bool _Preload)
	{
		// The inner store is rebuilt when it is missing or VIP availability has changed since it
		// was built; otherwise only its page changes.
		if (this.m_Store.IsNULL() || this.m_VipAvailable != VipManager.instance.VipAvailable)
		{
			if (this.m_Store.IsNotNULL())
			{
				this.m_Store.Remove(-1f);
			}
			// Unlike the dialog, closing this menu store opens the main menu.
			this.m_Store = UIStore.Create(this.m_MenuNode, "store", MenuUtils.STANDART_PAGES_VIEW, _Start, _Select, new Action(MenuMain.Instantiate), _Giftee, _Preload);
			this.m_VipAvailable = VipManager.instance.VipAvailable;
		}
		else
		{
			this.m_Store.Open(_Start, _Select, _Giftee);
		}
	}

}
