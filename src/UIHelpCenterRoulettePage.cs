/*
 * Roulette help page built on the shared help center page. Create passes the URL template and the
 * BETS tab to the base Create. CreateTabButtons stacks three buttons, and each one calls OpenTab
 * with its tab. GetTabLink turns a tab into a link by putting the tab's path part into m_Url.
 */
using UnityEngine;
using System;

/// <summary>
/// Roulette help center page: the bets, payouts and table rules of roulette from the help domain.
/// </summary>
public class UIHelpCenterRoulettePage : UIHelpCenterPage
{
    #region Enum
    private enum RouletteHelpTab
    {
        BETS,
        PAYOUTS,
        RULES,
    }
    #endregion

    /// <summary>
    /// {0} is the domain, {1} the tab name and {2} the current language.
    /// </summary>
    private const string HELP_URL = "{0}/roulette/help/{1}/?lang={2}";

    #region General
    public static UIHelpCenterRoulettePage Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIHelpCenterRoulettePage instance = UITools.CreateObject<UIHelpCenterRoulettePage>(_Group, _ID);
        instance.Create(_Rect, HELP_URL, RouletteHelpTab.BETS);
        return instance;
    }
    #endregion

    #region Override
    protected override void CreateTabButtons(UINode _Group)
    {
        Rect buttonRect = new Rect(0, 0, _Group.RectInLCS.width, 70);
        UIHelpCenterButton.Create(_Group, "button_bets", buttonRect, Language.Get("HELP_CENTER_TAB_BETS"), RouletteHelpTab.BETS, OpenTab);
        // Each button sits its height plus 2 below the previous one, so the tops are at 0, 72 and
        // 144.
        buttonRect.y += buttonRect.height + 2;
        UIHelpCenterButton.Create(_Group, "button_payouts", buttonRect, Language.Get("HELP_CENTER_TAB_PAYOUTS"), RouletteHelpTab.PAYOUTS, OpenTab);
        buttonRect.y += buttonRect.height + 2;
        UIHelpCenterButton.Create(_Group, "button_rules", buttonRect, Language.Get("HELP_CENTER_TAB_RULES"), RouletteHelpTab.RULES, OpenTab);

        _Group.ApplyBoundChildRectToSelf();
    }

    protected override string GetTabLink(Enum _Tab)
    {
        switch ((RouletteHelpTab)_Tab)
        {
            case RouletteHelpTab.BETS:
                return GetUrl("bets");
            case RouletteHelpTab.PAYOUTS:
                return GetUrl("payouts");
            case RouletteHelpTab.RULES:
                return GetUrl("rules");
            default:
                // Any value other than the three tabs gives an empty link.
                return String.Empty;
        }
    }
    #endregion

    private string GetUrl(String _TabRef)
    {
        // m_Url is filled with the domain, the tab part and the current language. With HELP_URL,
        // domain D, tab "rules" and language L, the result is "D/roulette/help/rules/?lang=L".
        return String.Format(m_Url, RemoteConfig.HelpFaqTermsDomain, _TabRef, Language.Current);
    }
}
