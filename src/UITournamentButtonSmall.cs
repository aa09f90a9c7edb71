/*
 * Draws the small tournaments entry button. It shows a live card for the priority tournament when
 * one is announced, and a plain casino-style button otherwise. A UICasinoButton is built with
 * three callbacks: a factory that makes the node for a variant number, a selector that picks the
 * variant, and a click handler that opens the tournaments menu. The factory records the game,
 * tournament and upcoming flag it was built with. Update compares these against fresh values every
 * frame and rebuilds when they differ. The card layout is shared by all tournament kinds through
 * the private CreateButton overload.
 */
using System;
using UnityEngine;

public class UITournamentButtonSmall : UINode
{
    //--------------------------------------------------------------------------
    private UICasinoButton m_Button = null;

    /// <summary>
    /// Snapshot written by the factory callback on each build. Update compares against it to detect
    /// changes.
    /// </summary>
    private GameID m_GameID;
    private TournamentInfo m_Tournament = null;
    private bool m_IsUpcoming = false;

    //--------------------------------------------------------------------------

    public static UITournamentButtonSmall Create(UINode _Group, string _ID, Rect _Rect)
    {
        UITournamentButtonSmall result = UITools.CreateObject<UITournamentButtonSmall>(_Group, _ID);
        result.Create(_Rect);
        return result;
    }

    //--------------------------------------------------------------------------

    public void ChangeGame(GameID _GameID)
    {
        // Game switches are forwarded to the casino button rather than causing a rebuild here.
        if (m_Button.IsNotNULL())
        {
            m_Button.ChangeGame(_GameID);
        }
    }

    //--------------------------------------------------------------------------

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        CreateButton();
    }

    private void Update()
    {
        TournamentInfo priorityTournament = GetPriorityTournament();
        bool isUpcoming = priorityTournament != null && priorityTournament.IsUpcoming;

        // Rebuilds only while the current game matches the one recorded at the last build, and
        // only if the priority tournament or its upcoming state has changed.
        if (m_GameID == Account.instance.CurrentGame
            && (priorityTournament != m_Tournament || isUpcoming != m_IsUpcoming))
        {
            CreateButton();
        }
    }

    //--------------------------------------------------------------------------

    private void CreateButton()
    {
        Print.Log("Rebuild tournament button");

        // Removes the previous button so repeated rebuilds do not stack nodes.
        if (m_Button.IsNotNULL())
        {
            m_Button.Remove();
        }

        string tournamentsText = Language.Get("MAIN_TOURNAMENTS");
        UIStyle tournamentsIconStyle = UIRender.GetStyle("button_tournaments_icon_hd");

        m_Button = UICasinoButton.Create(this, "button_tournament", RectInLCS,
            (_Container, _CasinoButtonNumber, _Action) =>
            {
                // Recorded at build time so Update can tell when the shown state is stale.
                m_GameID = Account.instance.CurrentGame;
                m_Tournament = GetPriorityTournament();
                m_IsUpcoming = m_Tournament != null && m_Tournament.IsUpcoming;

                // Variant 0 is the live tournament card. Variant 1 is the large tournaments
                // button. Variant 2 is the scroll-style tournaments button.
                switch (_CasinoButtonNumber)
                {
                    case 0:
                        return UIButton.Create(_Container, "default_button", _Container.RectInLCS, true, false, false, string.Empty, (_Content) =>
                        {
                            CreateTournamentButton(_Content, m_Tournament);
                        }, UIStyle.none, _Action, UIButtonHoverModificator.AppearingEffect);
                    case 1: return UICasinoButton.CreateCustomButton(_Container, _Container.RectInLCS,
                            tournamentsText, tournamentsIconStyle, UIRender.GetStyle("casino_tournament_large_button_hd"), _Action);
                    case 2: return UICasinoButton.CreateDefaultButton(_Container, _Container.RectInLCS,
                            tournamentsText, tournamentsIconStyle, UIRender.GetStyle("scroll_button_tournaments_hd"), _Action);
                }
                return null;
            }, () =>
            {
                // An announced tournament for the current game, or for poker, selects the live
                // card. Otherwise the app's own game gets variant 2 and any other game gets
                // variant 1.
                if (TournamentManager.Instance.HasAnnouncedTournament(Account.instance.CurrentGame) ||
                    TournamentManager.Instance.HasAnnouncedTournament(GameID.POKER))
                    return 0;
                return Account.instance.CurrentGame == AppConfig.APP_ID ? 2 : 1;
            }, () =>
            {
                StatisticManager.LogTournamentListOpen("tournament_button_small");
                MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT);
            });
    }

    private TournamentInfo GetPriorityTournament()
    {
        // Prefers the current game's priority tournament and falls back to poker's. Returns null
        // if neither has one.
        return TournamentManager.Instance.GetPriorityTournamentInfo(Account.instance.CurrentGame) ??
               TournamentManager.Instance.GetPriorityTournamentInfo(GameID.POKER);
    }

    private void CreateTournamentButton(UINode _Root, TournamentInfo _Info)
    {
        // Separate type checks rather than a chain. A null or unknown info matches none of them
        // and leaves the content empty.
        if (_Info is WeeklyTournamentInfo)
            CreateWeeklyButton(_Root, _Info as WeeklyTournamentInfo);

        if (_Info is PartyInfo)
            CreatePartyButton(_Root, _Info as PartyInfo);

        if (_Info is BoostTournamentInfo)
            CreateBoostButton(_Root, _Info as BoostTournamentInfo);

        if (_Info is MTTTournamentInfo)
            CreateMTTButton(_Root, _Info as MTTTournamentInfo);

        if (_Info is RouletteSitNGoInfo)
            CreateRouletteSitNGoButton(_Root, _Info as RouletteSitNGoInfo);
    }

    private void CreateBoostButton(UINode _Root, BoostTournamentInfo _BoostTournament)
    {
        CreateButton(_Root, _BoostTournament,
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost"),
            UIRender.GetStyle("tournaments_background_boost"),
            Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"),
            Language.Get("TOURNAMENTS_BOOST_DESCRIPTION_SHORT"),
            _BoostTournament != null && _BoostTournament.IsActive
                ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS")
                : Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT"));
    }

    private void CreateMTTButton(UINode _Root, MTTTournamentInfo _MTTTournament)
    {
        string description = null;

        // Before an MTT starts, the registration length goes below the timer. For example, start
        // in 10 minutes and finish in 70 gives 60 minutes. Convert.ToInt32 rounds the minute count
        // to the nearest integer.
        if (_MTTTournament != null && !_MTTTournament.IsActive)
        {
            description = Language.Format("TOURNAMENTS_MTT_REGISTRATION_TIME",
                Language.Numeric("MINUTES", Convert.ToInt32((_MTTTournament.TimeToFinish - _MTTTournament.TimeToStart).TotalMinutes)));
        }

        CreateButton(_Root, _MTTTournament,
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt"),
            UIRender.GetStyle("tournaments_background_mtt"),
            Language.Get("TOURNAMENTS_MTT_TITLE_SHORT"),
            _MTTTournament == null || _MTTTournament.IsActive ? Language.Get("TOURNAMENTS_MTT_DESCRIPTION_SHORT") : null,
            _MTTTournament != null && _MTTTournament.IsActive
                ? Language.Get("TOURNAMENTS_MTT_START_SOON")
                : Language.Get("TOURNAMENTS_MTT_REGISTRATION_SOON"),
            description);
    }

    private void CreateRouletteSitNGoButton(UINode _Root, RouletteSitNGoInfo _RouletteSitNGoTournament)
    {
        CreateButton(_Root, _RouletteSitNGoTournament,
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette"),
            UIRender.GetStyle("tournaments_background_roulette_sitngo_button_small"),
            Language.Get("NOTIFICATION_MESSAGE_INVITE_TOPLAY_IN_GAME_ROULETTE"),
            Language.Get("TOURNAMENTS_BUTTON"),
            _RouletteSitNGoTournament != null && _RouletteSitNGoTournament.IsActive
                ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS")
                : Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT"));
    }

    private void CreatePartyButton(UINode _Root, PartyInfo _PartyInfo)
    {
        // Without party info, PokerPartyType.None is used to look up the icon and data.
        var type = _PartyInfo != null ? _PartyInfo.Type : PokerPartyType.None;

        PartyData partyData = TournamentManager.Instance.GetPartyData(type);

        CreateButton(_Root, _PartyInfo,
            TournamentManager.Instance.GetPartyIcon(type),
            UIRender.GetStyle("party_menu_banner_background"),
            partyData != null ? partyData.FullTitle : string.Empty,
            Language.Get("PARTY_SPECIAL_MODE"),
            _PartyInfo != null && _PartyInfo.IsActive
                ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS")
                : Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT"));
    }

    private void CreateWeeklyButton(UINode _Root, WeeklyTournamentInfo _WeeklyTournament)
    {
        CreateButton(_Root, _WeeklyTournament,
            _WeeklyTournament != null ? _WeeklyTournament.GetCupIcon() : UIStyle.none,
            UIRender.GetStyle("tournaments_background_weekly_hd"),
            _WeeklyTournament != null ? _WeeklyTournament.Title : string.Empty,
            Language.Get("TOURNAMENTS_WEEKLY_TITLE"),
            _WeeklyTournament != null && _WeeklyTournament.IsActive
                ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS")
                : Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT"));
    }

    private void CreateButton(UINode _Root, TournamentInfo _Tournament, UIStyle _IconStyle, UIStyle _BackgroundStyle,
                              string _Title, string _Description, string _AboveTimerText, string _BelowTimerText = null)
    {
        // Clipping on this node cuts the icon, which runs from 0.64 to 1.14 of the width, at the
        // card's right edge.
        UINode clip = UINode.Create(_Root, "clip", _Root.RectInLCS);
        clip.EnableAttribute(UIAttributeClipping.ID);

        UIImage.Create(clip, "bg", clip.RectInLCS, _BackgroundStyle);

        UIWebImage.Create(clip, "icon", new Rect(0.64f * clip.RectInLCS.width, 0, 0.5f * clip.RectInLCS.width, clip.RectInLCS.height), _IconStyle);

        // Text occupies the left 70% of the card, so it partly overlaps the icon area.
        UINode info = UINode.Create(clip, "info_block", new Rect(1, 0, clip.RectInLCS.width * 0.7f, clip.RectInLCS.height));

        Rect titleRect = new Rect(0, 4, info.RectInLCS.width, 32);
        UIText.Create(info, "titile", titleRect, _Title.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_title_hd"));

        // The description goes directly under the 32-high title, at y 36.
        if (!string.IsNullOrEmpty(_Description))
        {
            UIText.Create(info, "desc", new Rect(0, titleRect.yMax, info.RectInLCS.width, 16), _Description.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_short_descr_hd"));
        }

        if (_Tournament != null)
        {
            // When text is shown below the timer, the whole timer block moves up 16. The
            // above-timer label moves from 62 to 46 and the clock from 76 to 60.
            var timerOffset = string.IsNullOrEmpty(_BelowTimerText) ? 0 : -16;

            UIText.Create(info, "above_timer", new Rect(0, 62 + timerOffset, info.RectInLCS.width, 12), _AboveTimerText, UIRender.GetStyle("tournaments_weekly_time_remains_hd"));

            // The time source and the highlight check are read on each clock update. The dot and
            // digit styles are fixed at build time, green before the tournament starts.
            var clock = UIClock.Create(info, "timer", new Rect(0, 76 + timerOffset, info.RectInLCS.width, 38), new UISize(20, 38),
                () => _Tournament.IsActive ? _Tournament.TimeToFinish : _Tournament.TimeToStart,
                UIRender.GetStyle("tournaments_weekly_time_start_long_hd"), "DAYS_LEFT",
                _Tournament.IsActive ? UIRender.GetStyle("timer_dots") : UIRender.GetStyle("timer_dots_green"),
                _Tournament.IsActive ? UIRender.GetStyle("timer_digits")  : UIRender.GetStyle("timer_digits_green"),
                (_X) => _Tournament.IsActive ? _Tournament.IsFinishedSoon : _Tournament.IsSoon);

            if (!string.IsNullOrEmpty(_BelowTimerText))
            {
                UIText.Create(info, "below_timer",
                    new Rect(0, clock.Rect.yMax, info.RectInLCS.width, 12),
                    _BelowTimerText, UIRender.GetStyle("tournaments_weekly_time_remains_hd"));
            }
        }
    }
}
