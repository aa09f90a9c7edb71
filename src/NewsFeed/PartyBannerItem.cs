/*
 * Party tournaments get their own news-feed banner, built on the generic tournament banner and fed
 * by the party schedule from TournamentManager. The banner's current State picks which content
 * view is built. The tooltip and icon are both looked up from the party's Type. Playing also opens
 * the party dialog.
 */
using UnityEngine;

namespace NewsFeed
{
    /// <summary>
    /// Adds no members; it only closes the generic banner view over PartyInfo and itself, so
    /// PartyBannerItem has a concrete view type.
    /// </summary>
    public class UIPartyBannerView : UITournamentBannerView<PartyInfo, UIPartyBannerView>
    {
    }

    /// <summary>
    /// Party tournament banner; custom views only for active and next states, others use the base
    /// banner.
    /// </summary>
    public class PartyBannerItem : TournamentsBannerItem<PartyInfo, UIPartyBannerView>
    {
        /// <summary>
        /// TournamentManager.Instance must already exist when this item is constructed, because its
        /// PartySchedule is read here.
        /// </summary>
        public PartyBannerItem()
            :base(TournamentManager.Instance.PartySchedule)
        {
        }

        public override int GroupId
        {
            get { return (int) NewsFeed.GroupId.PartyBanner; }
        }

        public override string LogPlaceID
        {
            get { return "news_feed_party"; }
        }

        public override bool HasPrevious { get { return false; } }

        public override void CreateContentView(UINode _Parent)
        {
            // Party data may be missing, so the tournament type name and empty description stand
            // in.
            PartyData _simpleData = TournamentManager.Instance.GetPartyData(Tournament.Type);
            switch (State)
            {
                case TournamentBannerState.ACTIVE:
                    UIActiveTournamentBannerView.Create(_Parent, "active_party", _Parent.RectInLCS, _simpleData != null ? _simpleData.FullTitle : Tournament.Type.ToString(), _simpleData != null ? _simpleData.ShortDescription : string.Empty, Tournament, Play);
                    break;
                case TournamentBannerState.NEXT:
                    // The NEXT state shows a fixed localized subtitle instead of the party's short
                    // description.
                    UISoonTournamentBannerView.Create(_Parent, "next_tournament", _Parent.RectInLCS, _simpleData != null ? _simpleData.FullTitle : Tournament.Type.ToString(), Language.Get("PARTY_SPECIAL_MODE"), Tournament);
                    break;
                default:
                    base.CreateContentView(_Parent);
                    break;
            }
        }

        public override void CreateTooltip(UINode _Parent, Rect _Rect, PartyInfo _Tournament)
        {
            // The tip is built from the given tournament's type and upcoming flag, not from the
            // banner's State, and its arrow points right.
            UIPartyTip.Instantiate(_Rect, _Tournament.Type, _Tournament.IsUpcoming, UITip.ArrowAlignment.Right, _Parent);
        }

        public override UIStyle GetIconStyle(PartyInfo _Tournament)
        {
            return TournamentManager.Instance.GetPartyIcon(_Tournament.Type);
        }

        /// <summary>
        /// Base play runs before the party dialog opens.
        /// </summary>
        protected override void Play()
        {
            base.Play();
            UIDialogParty.Instantiate();
        }
    }
}
