/*
 * Builds the tab set of a settings-and-help window from its window type and creates each tab's
 * page on demand. TabList and Default branch on m_Type the same way, so the default page is the
 * first tab that type produces. GetContent then turns a selected PageType into a page node, and
 * CreateHelpCenter leaves only the help-center page to each concrete subclass.
 */
using System;
using System.Collections.Generic;

public abstract class UISettingsHelpGarbetia : UISettingsHelp
{
    public enum PageType
    {
        GENERAL,
        PUSH,
        SUPPORT,
        HELP_CENTER,
        PRIVACY
    }

    protected UISettingsHelpGarbetia() { }

    protected abstract UINode CreateHelpCenter(UINode _Group, string _ID, UnityEngine.Rect _Rect);

    /// <summary>
    /// A fresh list is built on every read. ALL gives GENERAL, plus PUSH when remote notifications
    /// are supported. HELP gives SUPPORT when it is enabled in config, then HELP_CENTER and
    /// PRIVACY. SETTINGS_HELP gives both groups in that order.
    /// </summary>
    protected override UITabbedWindow.DialogPage[] TabList
    {
        get
        {
            List<UITabbedWindow.DialogPage> TabList = new List<UITabbedWindow.DialogPage>();
            if (m_Type == UISettingsHelp.WindowType.ALL || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
            {
                TabList.Add(new UITabbedWindow.DialogPage { Type = PageType.GENERAL, Title = Language.Get("SETTINGS_GENERAL_PAGE") });
                if (RemoteNotificationManager.IsSupport)
                    TabList.Add(new UITabbedWindow.DialogPage { Type = PageType.PUSH, Title = Language.Get("SETTINGS_PUSH_PAGE") });
            }

            if (m_Type == UISettingsHelp.WindowType.HELP || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
            {
                if (AppConfig.SUPPORT_SUPPORT)
                    TabList.Add(new UITabbedWindow.DialogPage { Type = PageType.SUPPORT, Title = Language.Get("HELP_SUPPORT_PAGE") });
                TabList.Add(new UITabbedWindow.DialogPage { Type = PageType.HELP_CENTER, Title = Language.Get("HELP_CENTER_PAGE") });
                TabList.Add(new UITabbedWindow.DialogPage { Type = PageType.PRIVACY, Title = Language.Get("HELP_PRIVACY_PAGE") });
            }

            return TabList.ToArray();
        }
    }

    protected override Enum Default
    {
        get
        {
            // Matches the first tab TabList would produce: GENERAL for the settings types,
            // otherwise SUPPORT, or HELP_CENTER when support is turned off.
            if (m_Type == UISettingsHelp.WindowType.ALL || m_Type == UISettingsHelp.WindowType.SETTINGS_HELP)
                return PageType.GENERAL;
            else
                return AppConfig.SUPPORT_SUPPORT ? PageType.SUPPORT : PageType.HELP_CENTER;
        }
    }

    protected override UINode GetContent(UINode _Group, UnityEngine.Rect _Rect, Enum _Page)
    {
        // _Page must be a PageType value, or the cast throws; a PageType value without a case here
        // returns null.
        switch ((PageType)_Page)
        {
            case PageType.GENERAL: return UISettingsGeneral.Create(_Group, "general", _Rect, m_GameID);
            case PageType.PUSH: return UISettingsPush.Create(_Group, "push", _Rect);
            case PageType.SUPPORT: return UISupport.Create(_Group, "support", _Rect);
            case PageType.HELP_CENTER: return CreateHelpCenter(_Group, "helpcenter", _Rect);
            case PageType.PRIVACY: return UIHtmlViewPage.Create(_Group, "help", _Rect, RemoteConfig.PrivacyPolicyUrl);
            default: return null;
        }
    }
}
