/*
 * Abstract base for the menu bar. It keeps its buttons keyed by menu kind and supplies click
 * handlers for store, friends, messages, help and settings. Each handler logs the click and then
 * toggles: if its view is already current it returns to the main menu, if its dialog is open it
 * closes that dialog, and otherwise it opens the view.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIMenuBar : UINode
{
	public enum MenuKind
	{
		MAIN,
		STORE,
		FRIENDS,
		SIGNALS,
		HELP,
		SETTINGS,
		OTHER,
		// No menu selected.
		NON
	}

	protected readonly Dictionary<MenuKind, UINode> m_Buttons = new Dictionary<MenuKind, UINode>();

	protected static string ID
	{
		get
		{
			return "menu_bar";
		}
	}

	public Dictionary<MenuKind, UINode> Buttons
	{
		get
		{
			return m_Buttons;
		}
	}

	public UIMultiviewButton MultiviewButton { get; protected set; }

	public UIPopupButtons PopupButtons { get; protected set; }

	public UIButton SettingsButton
	{
		get
		{
			// Null when no settings entry exists or when the stored node is not a UIButton.
			return m_Buttons != null && m_Buttons.ContainsKey(MenuKind.SETTINGS) ? (m_Buttons[MenuKind.SETTINGS] as UIButton) : null;
		}
	}

	public abstract Rect GameSelectorRect { get; }

	protected void StoreButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_store");
		if (MultiviewManager.Instance.CurrentView is MenuStore)
		{
			MenuMain.Instantiate();
		}
		else if (MenuStore.HasDialog())
		{
			MenuStore.DestroyDialog();
		}
		else
		{
			// The store always opens on the chips page.
			MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
		}
	}

	protected void FriendsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_friends");
		if (MultiviewManager.Instance.CurrentView is MenuFriends)
		{
			MenuMain.Instantiate();
		}
		else if (MenuFriends.HasDialog())
		{
			MenuFriends.DestroyDialog();
		}
		else
		{
			MenuFriends.Instantiate(UIFriends.PageType.Friends);
		}
	}

	protected void SignalsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_messages");
		if (MultiviewManager.Instance.CurrentView is MenuSignals)
		{
			MenuMain.Instantiate();
		}
		else if (MenuSignals.HasDialog())
		{
			MenuSignals.DestroyDialog();
		}
		else
		{
			MenuSignals.Instantiate(UISignals.PageType.Messages);
		}
	}

	protected void HelpButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_help");
		// Help and settings share MenuSettingsHelp, so the current view counts as this menu only
		// when its type is HELP. The as-cast gives null for any other view.
		MenuSettingsHelp menuSettingsHelp = MultiviewManager.Instance.CurrentView as MenuSettingsHelp;
		if (menuSettingsHelp.IsNotNULL() && menuSettingsHelp.MenuType == MenuSettingsHelp.Type.HELP)
		{
			MenuMain.Instantiate();
		}
		else if (MenuSettingsHelp.HasDialog())
		{
			MenuSettingsHelp.DestroyDialog();
		}
		else
		{
			// Opens help for the account's current game.
			MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.HELP);
		}
	}

	protected void SettingsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_settings");
		// Same toggle as help, but matched on the SETTINGS type.
		MenuSettingsHelp menuSettingsHelp = MultiviewManager.Instance.CurrentView as MenuSettingsHelp;
		if (menuSettingsHelp.IsNotNULL() && menuSettingsHelp.MenuType == MenuSettingsHelp.Type.SETTINGS)
		{
			MenuMain.Instantiate();
		}
		else if (MenuSettingsHelp.HasDialog())
		{
			MenuSettingsHelp.DestroyDialog();
		}
		else
		{
			MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.SETTINGS);
		}
	}
}
