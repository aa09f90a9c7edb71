using System;
using UnityEngine;

/// <summary>
/// Tile for the current or upcoming party tournament: its kind's title, description and icon from
/// the party data; play opens the party dialog.
/// </summary>
public class UITournamentButtonParty : UITournamentButtonBase<PartyInfo>
{
    //-------------------------------------------------------------------------
    public static UITournamentButtonParty Create(UINode _Group, string _ID, Rect _Rect, Action _Close,
        PartyInfo _Tournament, bool _ItIsBanner = false)
    {
        UITournamentButtonParty result = UITools.CreateObject<UITournamentButtonParty>(_Group, _ID);
        result.Create(_Rect, _Tournament, _ItIsBanner, _Close);
        return result;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// Party data may be missing for a kind; the kind's name stands in for its title then.
    /// </summary>
    private PartyData Data
    {
        get { return TournamentManager.Instance.GetPartyData(m_Tournament.Type); }
    }

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_party");
    }

    protected override string GetCaptionLabelText()
    {
        PartyData data = Data;
        return data != null ? data.FullTitle : m_Tournament.Type.ToString();
    }

    protected override UIStyle GetIconStyle()
    {
        return TournamentManager.Instance.GetPartyIcon(m_Tournament.Type, false);
    }

    protected override string GetHelpButtonDesc()
    {
        PartyData data = Data;
        return data != null ? data.ShortDescription : string.Empty;
    }

    protected override string GetHelpButtonTitle()
    {
        return GetCaptionLabelText();
    }

    protected override float GetHelpNodeWidth()
    {
        return 630;
    }

    protected override string GetShortDescLabelText()
    {
        PartyData data = Data;
        return data != null ? data.ShortTitle : string.Empty;
    }

    protected override void OnPlayButtonClicked()
    {
        base.OnPlayButtonClicked();

        // As a banner, the tile opens the tournament list at the party card; otherwise the party
        // dialog.
        if (m_IsBanner)
        {
            StatisticManager.LogTournamentListOpen("tournament_button_party");
            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT, GameID.POKER, UITournamentsList.ButtonType.PARTY);
        }
        else
        {
            UIDialogParty.Instantiate();
        }
    }
}
