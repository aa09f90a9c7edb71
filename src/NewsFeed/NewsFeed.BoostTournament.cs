/*
 * Shows the boost tournament as a news feed banner built on the generic tournament banner types,
 * using TournamentManager's boost schedule. In the ACTIVE state it draws a live top-players strip
 * and a play action. In the NEXT state it draws an upcoming view, and in any other state the base
 * item draws the content. The top strip fills in asynchronously: a GetBoostTop request returns the
 * best players, up to three are laid out left to right with avatar and amount, and the strip is
 * then centred.
 */
using UnityEngine;

namespace NewsFeed
{
    public class UIBoostTournamentsBannerView : UITournamentBannerView<BoostTournamentInfo, UIBoostTournamentsBannerView>
    {

    }

    public class BoostTournamentsBannerItem : TournamentsBannerItem<BoostTournamentInfo, UIBoostTournamentsBannerView>
    {
        public BoostTournamentsBannerItem()
            : base(TournamentManager.Instance.BoostSchedule)
        {

        }

        /// <summary>
        /// Places this banner in the boost banners' feed group.
        /// </summary>
        public override int GroupId { get { return (int) NewsFeed.GroupId.BoostBanner; } }
        public override string LogPlaceID { get { return "news_feed_boost"; } }

        public override bool HasPrevious { get { return false; } }

        public override float Size { get { return 366f; } }

        public override void CreateContentView(UINode _Parent)
        {
            switch (this.State)
            {
                case TournamentBannerState.ACTIVE:
                    {
                        UIActiveTournamentBannerView.Create(_Parent, "active_party", _Parent.RectInLCS, Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"), Language.Get("TOURNAMENTS_BOOST_DESCRIPTION_SHORT"), CreateTopView, Tournament, Play);
                    }
                    break;

                case TournamentBannerState.NEXT:
                    {
                        UISoonTournamentBannerView.Create(_Parent, "next_tournament", _Parent.RectInLCS, Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"), Language.Get("TOURNAMENTS_BOOST_DESCRIPTION_SHORT"), Tournament);
                    }
                    break;
                default:
                    base.CreateContentView(_Parent);
                    break;
            }
        }

        public override void CreateTooltip(UINode _Parent, Rect _Rect, BoostTournamentInfo _Tournament)
        {
            UITip.Instantiate(_Rect, Language.Get("TOURNAMENTS_BOOST_TITLE"), UIRender.GetStyle("tournaments_window_text_header"), Language.Get("TOURNAMENTS_BOOST_DESCRIPTION"), UIRender.GetStyle("tournaments_window_text_body"), UITip.ArrowAlignment.Right, _Parent, false, false);
        }

        public override UIStyle GetIconStyle(BoostTournamentInfo _Tournament)
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost");
        }


        private void CreateTopView(UINode _Group, Rect _Rect)
        {
            // Created empty first so the reply has a parent; the reply can arrive after the node
            // is destroyed, hence the IsNULL check.
            var avatars = UINode.Create(_Group, "avatars", _Rect);

            avatars.OptimizeStrategy = UIOptimizeStrategy.Parallel;

            GameClient.instance.Send(new Network.Packets.GetBoostTop((_BestPlayers, _Categories) =>
            {
                if(avatars.IsNULL() == true)
                {
                    return;
                }

                if(_BestPlayers == null || _BestPlayers.Length == 0)
                {
                    return;
                }

                float offset = 0;
                // At most three players are tried, and CreatePlayer skips any that would not fit
                // in the rect width.
                for (int i = 0; i < Mathf.Min(_BestPlayers.Length, 3); i++)
                {
                    CreatePlayer(avatars, ref offset, _Rect.width, _BestPlayers[i]);
                }

                // Narrows the strip to the used width and shifts it by half the leftover; e.g.
                // width 400 and offset 250 give x = xMin + 75.
                avatars.Rect = new Rect(_Rect.xMin + (_Rect.width - offset) / 2, _Rect.yMin, offset, _Rect.height);
            }));
        }

        /// <summary>
        /// Each entry takes a 66-unit slot holding a 52-unit avatar inset by 7. A non-null player
        /// adds its text width plus 7. An entry that would pass _MaxOffset is skipped entirely, and
        /// _Offset advances by reference for the next call.
        /// </summary>
        void CreatePlayer(UINode _Group, ref float _Offset, float _MaxOffset, PlayerInfo _Player)
        {
            var moneyStyle = UIRender.GetStyle("news_feed_boost_top_amount");
            var text = _Player != null ? _Player.Amount.ToDisplayCurrencyString(true, false, false, true, false) : string.Empty;
            
            var textWidth = moneyStyle.CalcWidth(text);
            var width = 66f;
            if (_Player != null)
            {
                width += textWidth + 7f;
            }

            if (_Offset + width > _MaxOffset)
            {
                return;
            }

            // Centred vertically in the strip.
            UIPlayerAvatar2.Create(_Group, "avatar", new Rect(
                _Offset + 7f,
                (_Group.RectInLCS.height - 52f) / 2,
                52f,
                52f),
                Color.white, _Player, false);

            _Offset += 66f;

            if (_Player != null)
            {
                UIText.Create(_Group, "money", new Rect(_Offset, 0, textWidth, _Group.RectInLCS.height), text, moneyStyle);

                _Offset += textWidth + 7f;
            }
        }

        protected override void Play()
        {
            base.Play();
            // The base Play runs before the boost dialog opens.
            UIDialogBoostTournament.Instantiate();
        }

    }

}
