/*
 * Opens the settings or help content either as a panel dialog or as an attached menu in the
 * top-left slot. Instantiate first closes any existing dialog and then asks MenuBase for a panel.
 * When no panel is returned, it reuses or creates one cached menu per window type. The window type
 * depends on whether multiview is enabled: combined settings-help when it is, and otherwise
 * separate settings or help windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuSettingsHelp : MenuBase
{
	public enum Type
	{
		SETTINGS,
		HELP
	}

	/// <summary>
	/// One cached menu per window type, null until first opened; entries are reused on later opens
	/// and cleared only by DestroyInstances.
	/// </summary>
	private static readonly Dictionary<UISettingsHelp.WindowType, MenuSettingsHelp> m_MenuInstances = new Dictionary<UISettingsHelp.WindowType, MenuSettingsHelp>
	{
		{
			UISettingsHelp.WindowType.HELP,
			null
		},
		{
			UISettingsHelp.WindowType.SETTINGS,
			null
		},
		{
			UISettingsHelp.WindowType.SETTINGS_HELP,
			null
		}
	};

	private static UIDialogModal m_DialogInstance;

	private UISettingsHelp m_SettingsHelp;

	private GameID? m_GameID;

	private MenuSettingsHelp.Type m_Type;

	protected override string Title
	{
		get
		{
			// Without multiview a HELP menu gets the help title; every other case, including any
			// type under multiview, uses the settings title.
			return (!Account.instance.EnableMultiview && this.m_Type != MenuSettingsHelp.Type.SETTINGS) ? Language.Get("HELP_MENU_TITLE", false, null) : Language.Get("SETTINGS_MENU_TITLE", false, null);
		}
	}

	protected override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return MenuSettingsHelp.TypeToMenuKind(this.m_Type);
		}
	}

	public MenuSettingsHelp.Type MenuType
	{
		get
		{
			return this.m_Type;
		}
	}

	public static void Instantiate(GameID _GameID, MenuSettingsHelp.Type _Type, Enum _Start = null, bool _Preload = false)
	{
		MenuSettingsHelp.DestroyDialog();
		UISettingsHelp.WindowType windowType = MenuSettingsHelp.TypeToUISettingsHelpType(_Type);
		MenuBase.CreateContent create = (Rect _DialogRect, bool _IsDialog) => UISettingsHelp.Create(null, "help", _DialogRect, windowType, _Start, new Action(MenuSettingsHelp.DestroyDialog), false, _GameID);
		try
		{
			// A null result means no panel was made, so the attached-view path below is used
			// instead.
			MenuSettingsHelp.m_DialogInstance = MenuBase.TryInstantiatePanel(create, MenuSettingsHelp.TypeToMenuKind(_Type), null);
			if (MenuSettingsHelp.m_DialogInstance.IsNULL())
			{
				if (MenuSettingsHelp.m_MenuInstances[windowType].IsNULL())
				{
					MenuSettingsHelp.m_MenuInstances[windowType] = MenuUtils.CreateAndAttachView<MenuSettingsHelp>(MultiviewSlot.TOP_LEFT, true);
					MenuSettingsHelp.m_MenuInstances[windowType].Create(_Type, _Start, _Preload, _GameID);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TOP_LEFT, MenuSettingsHelp.m_MenuInstances[windowType], true);
					MenuSettingsHelp.m_MenuInstances[windowType].Open(_Type, _Start, _Preload, _GameID);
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
		return !MenuSettingsHelp.m_DialogInstance.IsNULL();
	}

	public static void DestroyDialog()
	{
		if (!MenuSettingsHelp.m_DialogInstance.IsNULL())
		{
			MenuSettingsHelp.m_DialogInstance.Remove(false);
		}
		MenuSettingsHelp.m_DialogInstance = null;
	}

	public static void DestroyInstances()
	{
		// Iterates over a copy of the keys, so the null entries assigned during the loop leave the
		// enumeration intact.
		using (List<UISettingsHelp.WindowType>.Enumerator enumerator = MenuSettingsHelp.m_MenuInstances.Keys.ToList<UISettingsHelp.WindowType>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UISettingsHelp.WindowType current = enumerator.Current;
				UINode node = MenuSettingsHelp.m_MenuInstances[current];
				if (!node.IsNULL())
				{
					node.Remove(-1f);
				}
				MenuSettingsHelp.m_MenuInstances[current] = null;
			}
		}
	}

	private void Create(MenuSettingsHelp.Type _Type, Enum _Start, bool _Preload, GameID _GameID)
	{
		this.m_Type = _Type;
		this.OnCreateMenu();
		this.Open(_Type, _Start, _Preload, _GameID);
	}

	private void Open(MenuSettingsHelp.Type _Type, Enum _Page, bool _Preload, GameID _GameID)
	{
		// Content is rebuilt when it is missing or the game ID differs. m_GameID starts null, so
		// the first call always rebuilds, and a repeat call with the same game only switches the
		// page.
		if (this.m_SettingsHelp.IsNULL() || this.m_GameID != (GameID?)_GameID)
		{
			if (!this.m_SettingsHelp.IsNULL())
			{
				this.m_SettingsHelp.Remove(-1f);
			}
			// The content's back action goes to the main menu, unlike the dialog form, whose close
			// action only destroys the dialog.
			this.m_SettingsHelp = UISettingsHelp.Create(this.m_MenuNode, "help", MenuUtils.STANDART_PAGES_VIEW, MenuSettingsHelp.TypeToUISettingsHelpType(_Type), _Page, new Action(MenuMain.Instantiate), _Preload, _GameID);
			this.m_GameID = new GameID?(_GameID);
		}
		else
		{
			this.m_SettingsHelp.Open(_Page);
		}
	}

	private static UISettingsHelp.WindowType TypeToUISettingsHelpType(MenuSettingsHelp.Type _Type)
	{
		// Multiview maps both types to SETTINGS_HELP; otherwise SETTINGS stays SETTINGS and HELP
		// becomes HELP.
		return (!Account.instance.EnableMultiview) ? ((_Type != MenuSettingsHelp.Type.SETTINGS) ? UISettingsHelp.WindowType.HELP : UISettingsHelp.WindowType.SETTINGS) : UISettingsHelp.WindowType.SETTINGS_HELP;
	}

	private static UIMenuBar.MenuKind TypeToMenuKind(MenuSettingsHelp.Type _Type)
	{
		return (_Type != MenuSettingsHelp.Type.SETTINGS) ? UIMenuBar.MenuKind.HELP : UIMenuBar.MenuKind.SETTINGS;
	}
}
