/*
 * Sets up a poker sit-and-go tournament tile by filling in the base tile's hooks: a fixed icon
 * size, background and icon styles, localized caption, short description and help text, and a play
 * handler. The factory first creates the object under the group, then passes it the rect and close
 * callback.
 */
using System;
using UnityEngine;

public class UITournamentButtonSitNGo : UITournamentButton
{
    //--------------------------------------------------------------------------

    public static UITournamentButtonSitNGo Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UITournamentButtonSitNGo result = UITools.CreateObject<UITournamentButtonSitNGo>(_Group, _ID);
        result.Create(_Rect, _Close);
        return result;
    }

    //--------------------------------------------------------------------------

    protected override float GetIconSize()
    {
        // Fixed size, unlike the big roulette tile, whose icon follows the tile height.
        return 210f;
    }

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_sitngo");
    }

    protected override string GetCaptionLabelText()
    {
        return Language.Get("TOURNAMENTS_SITNGO_TITLE");
    }

    protected override UIStyle GetIconStyle()
    {
        return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win");
    }

    protected override string GetHelpButtonDesc()
    {
        return Language.Get("TOURNAMENTS_SITNGO_DESCRIPTION");
    }

    protected override string GetHelpButtonTitle()
    {
        // Uses the same key as the caption, so the help title and the caption match.
        return Language.Get("TOURNAMENTS_SITNGO_TITLE");
    }

    protected override float GetHelpNodeWidth()
    {
        return 500;
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("TOURNAMENTS_SITNGO_DESCRIPTION_SHORT");
    }

    protected override void OnPlayButtonClicked()
    {
        // Runs the base handling before logging the buy-in open and opening the dialog.
        base.OnPlayButtonClicked();

        StatisticManager.LogTournamentBuyinOpen("tournament_button_sitngo");
        // Opens the same sit-and-go dialog as the roulette tile, but for poker.
        UIDialogSitnGo.Instantiate(GameID.POKER);
    }
}
