/*
 * Upcoming-MTT banner view that keeps the typed tournament so the line below its timer can state
 * the registration window length in minutes. Everything else comes from the base soon-banner.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public class UIMTTSoonTournamentBannerView : UISoonTournamentBannerView
    {
        MTTTournamentInfo m_Tournament;
        public static UIMTTSoonTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, string _Title
                                                          , string _Description, MTTTournamentInfo _Tournament, Action _OnPrevious = null)
        {
            UIMTTSoonTournamentBannerView l_Banner = UITools.CreateObject<UIMTTSoonTournamentBannerView>(_Parent, _ID);

            l_Banner.Create(_Rect, _Title, _Description, _Tournament, _OnPrevious);

            return l_Banner;
        }

        void Create(Rect _Rect, string _Title, string _Description, MTTTournamentInfo _Tournament
                    , Action _OnPrevious)
        {
            // Set before base.Create so the tournament is available if the base asks for the timer
            // texts while building.
            m_Tournament = _Tournament;

            base.Create(_Rect, _Title, _Description, _Tournament, _OnPrevious);
        }

        protected override string GetAboveTimerText()
        {
            return Language.Get("TOURNAMENTS_MTT_START_SOON");
        }

        protected override string GetBelowTimerText()
        {
            // Window length is TimeToFinish minus TimeToStart in minutes, rounded to the nearest
            // integer by Convert.ToInt32. Example: start in 10 minutes and finish in 40 gives 30.
            // A half value such as 30.5 rounds to the even 30.
            return Language.Format("TOURNAMENTS_MTT_REGISTRATION_TIME", new object[] { Language.Numeric("MINUTES", Convert.ToInt32((m_Tournament.TimeToFinish - m_Tournament.TimeToStart).TotalMinutes)) });
        }
    }
}
