/*
 * Builds the news-feed banner for the weekly tournament schedule. The base class is given
 * TournamentManager.Instance.WeeklySchedule and supplies State and Tournament. CreateContentView
 * picks a view from State, and any state other than active, next or finished falls back to the
 * base view. Play is the active banner's callback: it runs the base Play and then opens
 * UIDialogSitnGo for GameID.POKER. The tooltip and cup icon complete what the base needs to draw
 * the banner.
 */
using System;

namespace NewsFeed
{
    public class WeeklyTournamentsBannerItem : TournamentsBannerItem<WeeklyTournamentInfo, UIWeeklyTournamentsBannerView>
    {
        public WeeklyTournamentsBannerItem() : base(TournamentManager.Instance.WeeklySchedule)
        {
        }

        public override int GroupId
        {
            get
            {
                return (int)NewsFeed.GroupId.WeeklyBanner;
            }
        }

        public override string LogPlaceID
        {
            get
            {
                return "news_feed_tournaments";
            }
        }

        /// <summary>
        /// Returns true unconditionally, even when WeeklySchedule.Previous is null; the NEXT branch
        /// checks that case itself.
        /// </summary>
        public override bool HasPrevious
        {
            get
            {
                return true;
            }
        }

        public override void CreateContentView(UINode _Parent)
        {
            var state = State;
            switch (state)
            {
                case TournamentBannerState.ACTIVE:
                    // The active banner gets the localized "started" title as its subtitle and
                    // Play as its action.
                    UIActiveTournamentBannerView.Create(_Parent,
                                                        "active_tournament",
                                                        _Parent.RectInLCS,
                                                        Tournament.Title,
                                                        Language.Get("NOTIFICATION_WEEKLY_TOURNAMENT_STARTED_TITLE"),
                                                        Tournament,
                                                        Play);
                    break;
                case TournamentBannerState.NEXT:
                {
                    // Previous may be null, and then the soon banner receives a null action, so it
                    // offers no rating dialog for a past tournament.
                    var previous = TournamentManager.Instance.WeeklySchedule.Previous;

                    UISoonTournamentBannerView.Create(_Parent,
                                                      "next_tournament",
                                                      _Parent.RectInLCS,
                                                      Tournament.Title,
                                                      Language.Get("TOURNAMENTS_WEEKLY_TITLE"),
                                                      Tournament,
                                                      previous != null ? (Action)(() => UIDialogWeeklyTournamentRating.Instantiate(previous, false)) : null);
                    break;
                }

                case TournamentBannerState.FINISHED:
                    // The finished view needs only the tournament; it gets no title strings or
                    // callback.
                    UIFinishedWeeklyTournamentBannerView.Create(_Parent,
                                                                "finished_tournament",
                                                                _Parent.RectInLCS,
                                                                Tournament);
                    break;
                default:
                    // Any state not handled here uses the base class's default content.
                    base.CreateContentView(_Parent);
                    break;
            }
        }

        public override void CreateTooltip(UINode _Parent, UnityEngine.Rect _Rect, WeeklyTournamentInfo _Tournament)
        {
            // The tooltip ignores _Tournament and always shows the same weekly title and
            // description, with the arrow on the right.
            UITip.Instantiate(_Rect,
                              Language.Get("TOURNAMENTS_WEEKLY_TITLE"),
                              UIRender.GetStyle("tournaments_window_text_header"),
                              Language.Get("TOURNAMENTS_WEEKLY_DESCRIPTION"),
                              UIRender.GetStyle("tournaments_window_text_body"),
                              UITip.ArrowAlignment.Right, _Parent);
        }

        public override UIStyle GetIconStyle(WeeklyTournamentInfo _Tournament)
        {
            // The icon comes from the tournament itself, so different weekly tournaments can show
            // different cups.
            return _Tournament.GetCupIcon();
        }

        protected override void Play()
        {
            // Base Play runs first, so its work is done before the dialog opens.
            base.Play();

            UIDialogSitnGo.Instantiate(GameID.POKER);
        }
    }
}
