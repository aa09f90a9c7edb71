/*
 * Gives the multi-table kind its parts of the tournament tile. It sets the MTT background style,
 * the short and full titles, the short and long descriptions from language keys, and the MTT
 * notification icon. The base tile reads each getter once while it is built, after
 * UITournamentButtonBase has stored the tournament and banner flag that play later checks.
 */
using System;
using UnityEngine;

/// <summary>
/// Tile for the current or upcoming multi-table tournament; play opens the multi-table tournament dialog.
/// </summary>
public class UITournamentButtonMTT : UITournamentButtonBase<MTTTournamentInfo>
{
    //-------------------------------------------------------------------------
    public static UITournamentButtonMTT Create(UINode _Group, string _ID, Rect _Rect, Action _Close,
        MTTTournamentInfo _Tournament, bool _ItIsBanner = false)
    {
        UITournamentButtonMTT result = UITools.CreateObject<UITournamentButtonMTT>(_Group, _ID);
        result.Create(_Rect, _Tournament, _ItIsBanner, _Close);
        return result;
    }

    //-------------------------------------------------------------------------

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_mtt");
    }

    protected override string GetCaptionLabelText()
    {
        // Shown in the caption strip between the help button's width on each side.
        return Language.Get("TOURNAMENTS_MTT_TITLE_SHORT");
    }

    protected override UIStyle GetIconStyle()
    {
        return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt", false);
    }

    protected override string GetHelpButtonDesc()
    {
        return Language.Get("TOURNAMENTS_MTT_DESCRIPTION");
    }

    protected override string GetHelpButtonTitle()
    {
        return Language.Get("TOURNAMENTS_MTT_TITLE");
    }

    protected override float GetHelpNodeWidth()
    {
        // Panel width; with the base's 20-unit side insets the description wraps in 590.
        return 630;
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("TOURNAMENTS_MTT_DESCRIPTION_SHORT");
    }

    protected override void OnPlayButtonClicked()
    {
        // Closing first means the list or dialog opens after the opener has been told to close.
        base.OnPlayButtonClicked();

        // As a banner, the tile opens the tournament list at the MTT card; otherwise the MTT
        // dialog.
        if (m_IsBanner)
        {
            // The tag tells this tile's list opening apart from the boost and party tiles.
            StatisticManager.LogTournamentListOpen("tournament_button_mtt");
            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT, GameID.POKER, UITournamentsList.ButtonType.MTT);
        }
        else
        {
            UIDialogMTTTournament.Instantiate();
        }
    }
}
