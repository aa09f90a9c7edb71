using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and help window of the table games without a help center of their own (blackjack,
/// baccarat): the general and push settings, support, the game's rules page from the help domain
/// and the privacy policy.
/// </summary>
public class UISettingsHelpSimple : UISettingsHelp
{
	public enum PageType
	{
		GENERAL,
		PUSH,
		SUPPORT,
		HELP,
		PRIVACY
	}

	/// <summary>
	/// {0} is the domain, {1} the game and {2} the current language.
	/// </summary>
	private const string HELP_URL = "{0}/{1}/help/rules/?lang={2}";

	public static UISettingsHelpSimple Create(UINode _Parent, string _ID, Rect _Rect, UISettingsHelp.WindowType _Type, Enum _Start, Action _CloseAction, bool _Preload, GameID _GameID)
	{
		UISettingsHelpSimple window = UITools.CreateObject<UISettingsHelpSimple>(_Parent, _ID);
		window.Create(_Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
		return window;
	}

	/// <summary>
	/// The rules page of a game.
	/// </summary>
	public static string GetHelpUrl(string _Domain, GameID _GameID, string _Language)
	{
		return string.Format(HELP_URL, _Domain, _GameID.ToString().ToLowerInvariant(), _Language);
	}

	protected override UITabbedWindow.DialogPage[] TabList
	{
		get
		{
			var tabs = new List<UITabbedWindow.DialogPage>();
			// As in the poker window: ALL shows the settings tabs, HELP the help tabs and
			// SETTINGS_HELP both.
			if (m_Type == UISettingsHelp.WindowType.ALL || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
			{
				tabs.Add(new UITabbedWindow.DialogPage { Type = PageType.GENERAL, Title = Language.Get("SETTINGS_GENERAL_PAGE") });
				if (RemoteNotificationManager.IsSupport)
					tabs.Add(new UITabbedWindow.DialogPage { Type = PageType.PUSH, Title = Language.Get("SETTINGS_PUSH_PAGE") });
			}

			if (m_Type == UISettingsHelp.WindowType.HELP || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
			{
				if (AppConfig.SUPPORT_SUPPORT)
					tabs.Add(new UITabbedWindow.DialogPage { Type = PageType.SUPPORT, Title = Language.Get("HELP_SUPPORT_PAGE") });
				tabs.Add(new UITabbedWindow.DialogPage { Type = PageType.HELP, Title = Language.Get("HELP_CENTER_PAGE") });
				tabs.Add(new UITabbedWindow.DialogPage { Type = PageType.PRIVACY, Title = Language.Get("HELP_PRIVACY_PAGE") });
			}

			return tabs.ToArray();
		}
	}

	protected override Enum Default
	{
		get
		{
			if (m_Type == UISettingsHelp.WindowType.ALL || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
				return PageType.GENERAL;
			return PageType.HELP;
		}
	}

	protected override UINode GetContent(UINode _Group, Rect _Rect, Enum _Page)
	{
		switch ((PageType)_Page)
		{
			case PageType.GENERAL: return UISettingsGeneral.Create(_Group, "general", _Rect, m_GameID);
			case PageType.PUSH: return UISettingsPush.Create(_Group, "push", _Rect);
			case PageType.SUPPORT: return UISupport.Create(_Group, "support", _Rect);
			case PageType.HELP: return UIHtmlViewPage.Create(_Group, "help", _Rect, GetHelpUrl(RemoteConfig.HelpFaqTermsDomain, m_GameID, Language.Current));
			case PageType.PRIVACY: return UIHtmlViewPage.Create(_Group, "privacy", _Rect, RemoteConfig.PrivacyPolicyUrl);
			default: return null;
		}
	}
}
