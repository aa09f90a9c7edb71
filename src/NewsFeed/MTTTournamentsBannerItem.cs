/*
 * Builds the news-feed banner for the MTT tournament schedule, which TournamentManager supplies to
 * the base banner item. The subclass chooses a view for the current banner state, supplies the MTT
 * tooltip and icon, and opens the MTT dialog after the base play action. Active tournaments get a
 * view with a play button and upcoming ones get a countdown view. Every other state falls back to
 * the base view.
 */
using UnityEngine;

namespace NewsFeed
{
    public class MTTTournamentsBannerItem : TournamentsBannerItem<MTTTournamentInfo, UIMTTTournamentsBannerView>
    {
        public MTTTournamentsBannerItem() : base(TournamentManager.Instance.MTTSchedule)
        {
        }

        public override int GroupId { get { return (int) NewsFeed.GroupId.MTTBanner; } }
        public override string LogPlaceID { get { return "news_feed_mtt"; } }
        public override bool HasPrevious { get { return false; } }

        public override float Size { get { return 366.0f; } }

        public override void CreateContentView(UINode _Parent)
        {
            switch (State)
            {
                case TournamentBannerState.ACTIVE:
                    // The active view gets null for its extra content delegate and this item's
                    // Play as its button action, so pressing play runs both the base play logic
                    // and the MTT dialog.
                    UIMTTActiveTournamentBannerView.Create(_Parent, "active_tournament", _Parent.RectInLCS
                        , Language.Get("TOURNAMENTS_MTT_TITLE_SHORT"), Language.Get("TOURNAMENTS_MTT_DESCRIPTION_SHORT"), null, Tournament, Play);
                    break;
                case TournamentBannerState.NEXT:
                    UIMTTSoonTournamentBannerView.Create(_Parent, "next_tournament", _Parent.RectInLCS
                        , Language.Get("TOURNAMENTS_MTT_TITLE_SHORT"), Language.Get("TOURNAMENTS_MTT_DESCRIPTION_SHORT"), Tournament);
                    break;
                default:
                    // Any state other than ACTIVE or NEXT, including NONE, is left to the base
                    // item to draw.
                    base.CreateContentView(_Parent);
                    break;
            }
        }
        
        public override void CreateTooltip( UINode _Parent, Rect _Rect, MTTTournamentInfo _Tournament )
        {
            UITip.Instantiate( _Rect, Language.Get("TOURNAMENTS_MTT_TITLE"),
                UIRender.GetStyle( "tournaments_window_text_header" ), Language.Get("TOURNAMENTS_MTT_DESCRIPTION"),
                UIRender.GetStyle( "tournaments_window_text_body" ), UITip.ArrowAlignment.Right, _Parent);
        }

        public override UIStyle GetIconStyle(MTTTournamentInfo _Tournament)
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt");
        }
        
        protected override void Play()
        {
            // The base play logic runs first and the MTT dialog opens only after it returns.
            base.Play();
            UIDialogMTTTournament.Instantiate();
        }
    }
}
