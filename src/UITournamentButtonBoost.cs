/*
 * Supplies the boost kind's parts of the tournament tile: language keys for the caption, short
 * text and help panel, a fixed background style, a notification icon from the atlas manager, and
 * the help panel's width. The base Create calls these getters while it builds the tile, after the
 * banner flag is stored. Play closes the opener and then branches on that flag.
 */
using System;
using UnityEngine;

/// <summary>
/// Tile for the current or upcoming boost tournament; play opens the boost tournament dialog.
/// </summary>
public class UITournamentButtonBoost : UITournamentButtonBase<BoostTournamentInfo>
{
    //-------------------------------------------------------------------------
    public static UITournamentButtonBoost Create(UINode _Group, string _ID, Rect _Rect, Action _Close,
        BoostTournamentInfo _Tournament, bool _ItIsBanner = false)
    {
        UITournamentButtonBoost result = UITools.CreateObject<UITournamentButtonBoost>(_Group, _ID);
        result.Create(_Rect, _Tournament, _ItIsBanner, _Close);
        return result;
    }

    //-------------------------------------------------------------------------

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_boost");
    }

    protected override string GetCaptionLabelText()
    {
        // The short title heads the tile, while the full title from GetHelpButtonTitle heads the
        // help panel.
        return Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT");
    }

    protected override UIStyle GetIconStyle()
    {
        return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", false);
    }

    protected override string GetHelpButtonDesc()
    {
        return Language.Get("TOURNAMENTS_BOOST_DESCRIPTION");
    }

    protected override string GetHelpButtonTitle()
    {
        return Language.Get("TOURNAMENTS_BOOST_TITLE");
    }

    protected override float GetHelpNodeWidth()
    {
        // ToggleHelp centres a panel of this width over the tile and wraps the description in 630
        // - 40 = 590.
        return 630;
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("TOURNAMENTS_BOOST_DESCRIPTION_SHORT");
    }

    protected override void OnPlayButtonClicked()
    {
        // The base runs the close action given at creation, if there is one, before anything new
        // opens.
        base.OnPlayButtonClicked();

        // As a banner, the tile opens the tournament list at the boost card; otherwise the boost
        // dialog.
        if (m_IsBanner)
        {
            StatisticManager.LogTournamentListOpen("tournament_button_boost");
            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT, GameID.POKER, UITournamentsList.ButtonType.BOOST);
        }
        else
        {
            UIDialogBoostTournament.Instantiate();
        }
    }
}
