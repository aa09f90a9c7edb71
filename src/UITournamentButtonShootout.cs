/*
 * Draws the shootout tournament button. When shootout is not enabled, it shows a localized
 * restriction text in place of the play button. Clicks go to the shootout dialog or, if it cannot
 * open yet, to the multiview tutorial.
 */
using System;
using UnityEngine;

public class UITournamentButtonShootout : UITournamentButton
{
    //--------------------------------------------------------------------------

    public static UITournamentButtonShootout Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UITournamentButtonShootout result = UITools.CreateObject<UITournamentButtonShootout>(_Group, _ID);
        result.Create(_Rect, _Close);
        return result;
    }

    //--------------------------------------------------------------------------

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_shootout");
    }

    protected override void CreatePlayButton(UINode _Group, Action _Action, UIStyle _Style, string _Text)
    {
        // ShootoutEnabled decides whether a button is drawn at all. ShootoutCanOpen, checked on
        // click, decides where a click leads.
        if (TournamentManager.ShootoutEnabled)
        {
            base.CreatePlayButton(_Group, _Action, _Style, _Text);
        }
        else
        {
            string playText = Language.Get("MULTIVIEW_RESTRICTION_LABEL").ToUpperInvariant();
            UIStyle style = UIRender.GetStyle("tournaments_shotout_needlevel_text");
            // The warning is inset 40 from each side and sits 70 above the bottom edge, 50 high.
            // Its width is the root width minus 80.
            UIText.Create(Root, "shootout_level_warning",
                new Rect(Root.RectInLCS.x + 40f, Root.RectInLCS.yMax - 70f, Root.RectInLCS.width - 80f, 50f), playText, style);
        }
    }

    protected override float GetIconSize()
    {
        return 210f;
    }

    protected override string GetCaptionLabelText()
    {
        return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE");
    }

    protected override UIStyle GetIconStyle()
    {
        return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win");
    }

    protected override string GetHelpButtonDesc()
    {
        return Language.Get("TOURNAMENTS_SHOOTOUT_DESCRIPTION");
    }

    protected override string GetHelpButtonTitle()
    {
        return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE");
    }

    protected override float GetHelpNodeWidth()
    {
        return 500;
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("TOURNAMENTS_SHOOTOUT_DESCRIPTION_SHORT");
    }

    protected override void OnPlayButtonClicked()
    {
        // Opens the shootout dialog only when allowed, and otherwise shows the multiview tutorial.
        if (TournamentManager.ShootoutCanOpen)
        {
            UIDialogShootout.Instantiate();
        }
        else
        {
            UIMultiviewTutorial.Create();
        }
    }
}
