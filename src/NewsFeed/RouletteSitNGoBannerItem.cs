/*
 * Shows the roulette sit-and-go schedule as a tournament banner. At construction the base class
 * picks the current tournament, else the upcoming one, else none, and this class draws the active
 * or upcoming banner with the roulette texts, tooltip and icon. A previous tournament is never
 * chosen because HasPrevious is false. Clicking play first logs the click through the base, then
 * opens the sit-and-go dialog for roulette.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NewsFeed
{
    public class RouletteSitNGoBannerItem : TournamentsBannerItem<RouletteSitNGoInfo, UIRouletteSitNGoBannerView>
    {
        /// <summary>
        /// The schedule is taken from the tournament manager singleton, so that instance must exist
        /// before this item is built.
        /// </summary>
        public RouletteSitNGoBannerItem()
            : base(TournamentManager.Instance.RouletteSitNGoSchedule)
        {
        }

        public override int GroupId { get { return (int) NewsFeed.GroupId.RouletteSitNGoBanner; } }

        public override string LogPlaceID { get { return "news_feed_roulette_sitngo"; } }
        public override bool HasPrevious { get { return false; } }

        public override float Size
        {
            get
            {
                return 366f;
            }
        }

        public override void CreateContentView(UINode _Parent)
        {
            switch (State)
            {
                case TournamentBannerState.ACTIVE:
                    UIActiveTournamentBannerView.Create(_Parent, "active_tournament",
                        _Parent.RectInLCS, Language.Get("ROULETTE_SITNGO_TITLE"),
                        Language.Get("ROULETTE_SITNGO_DESCRIPTION_SHORT"), null, Tournament, Play);
                    break;
                case TournamentBannerState.NEXT:
                    UISoonTournamentBannerView.Create(_Parent, "next_tournament",
                        _Parent.RectInLCS, Language.Get("ROULETTE_SITNGO_TITLE"),
                        Language.Get("ROULETTE_SITNGO_DESCRIPTION_SHORT"), Tournament);
                    break;
                default:
                    // Only the NONE state reaches here, since FINISHED is never set while
                    // HasPrevious is false. The base then shows its placeholder text.
                    base.CreateContentView(_Parent);
                    break;
            }
        }

        public override void CreateTooltip(UINode _Parent, Rect _Rect, RouletteSitNGoInfo _Tournament)
        {
            UITip.Instantiate(_Rect, Language.Get("ROULETTE_SITNGO_TITLE"),
                    UIRender.GetStyle("tournaments_window_text_header"),
                    Language.Get("ROULETTE_SITNGO_DESCRIPTION"),
                    UIRender.GetStyle("tournaments_window_text_body"),
                    UITip.ArrowAlignment.Right,
                    _Parent, false, false);
        }

        public override UIStyle GetIconStyle(RouletteSitNGoInfo _Tournament)
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette");
        }

        protected override void Play()
        {
            base.Play();
            UIDialogSitnGo.Instantiate(GameID.ROULETTE);
        }
    }

}
