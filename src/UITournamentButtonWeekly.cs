/*
 * Draws the weekly tournament button, with the tournament's title and cup icon. As a banner, a
 * click opens the poker tournaments list. Otherwise a click opens the rating dialog for this
 * tournament.
 */
using System;
using UnityEngine;

public class UITournamentButtonWeekly : UITournamentButtonBase<WeeklyTournamentInfo>
{
    //-------------------------------------------------------------------------
    public static UITournamentButtonWeekly Create(UINode _Group, string _ID, Rect _Rect, Action _Close,
        WeeklyTournamentInfo _Tournament, bool _ItIsBanner = false)
    {
        UITournamentButtonWeekly result = UITools.CreateObject<UITournamentButtonWeekly>(_Group, _ID);
        result.Create(_Rect, _Tournament, _ItIsBanner, _Close);
        return result;
    }

    //-------------------------------------------------------------------------

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_weekly");
    }
    
    protected override string GetCaptionLabelText()
    {
        // Reads m_Tournament directly, as GetIconStyle does, so a tournament must be set whenever
        // these are called.
        return m_Tournament.Title;
    }

    protected override UIStyle GetIconStyle()
    {
        return m_Tournament.GetCupIcon();
    }

    protected override string GetHelpButtonDesc()
    {
        return Language.Get("TOURNAMENTS_WEEKLY_DESCRIPTION");
    }

    protected override string GetHelpButtonTitle()
    {
        return Language.Get("TOURNAMENTS_WEEKLY_TITLE");
    }

    protected override float GetHelpNodeWidth()
    {
        return 630;
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("TOURNAMENTS_WEEKLY_TITLE");
    }

    protected override void OnPlayButtonClicked()
    {
        base.OnPlayButtonClicked();

        // The banner form logs the list open and shows the poker tournament table. The regular
        // form goes straight to this tournament's rating dialog.
        if (m_IsBanner)
        {
            StatisticManager.LogTournamentListOpen("tournament_button_weekly");
            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT, GameID.POKER);
        }
        else
        {
            UIDialogWeeklyTournamentRating.Instantiate(m_Tournament, false);
        }
    }
}
