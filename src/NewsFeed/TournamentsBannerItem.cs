/*
 * Base for tournament banners in the news feed, generic over the tournament info type and its
 * banner view. At construction and on each UpdateCurrentState call, it takes from the schedule the
 * current tournament, else the upcoming one, else the previous one if the subclass allows it. It
 * records the matching state, or NONE with no tournament. CreateView reads the schedule and passes
 * this item to the generic banner view's create method.
 */
using UnityEngine;

namespace NewsFeed
{
    public abstract class TournamentsBannerItem<T, V> : ITournamentsBannerItem
        where T : TournamentInfo
        where V : UITournamentBannerView<T, V>
    {
        public abstract int GroupId { get; }

        protected TournamentsBannerItem(TournamentSchedule<T> _Schedule)
        {
            Schedule = _Schedule;
            State = TournamentBannerState.NONE;
            // State starts as NONE before the first update, so it stays NONE when the schedule
            // offers nothing to pick.
            UpdateCurrentState();
        }

        #region IGroupItem
        public bool IsUnread
        {
            get
            {
                return false;
            }
        }
        #endregion

        public T Tournament { get; private set; }
        public TournamentBannerState State { get; private set; }
        public TournamentInfo Info
        {
            get
            {
                return Tournament;
            }
        }
        TournamentSchedule<T> Schedule { get; set; }

        public abstract string LogPlaceID { get; }
        public abstract bool HasPrevious { get; }

        public virtual float Size
        {
            get
            {
                return 326f;
            }
        }

        public bool HasValidView(UIContentStyle _Style)
        {
            return _Style == UIContentStyle.NewsFeed;
        }

        public UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Style, int _IndexInList)
        {
            if (!HasValidView(_Style))
                return null;

            // The schedule is read before every view creation, whatever state this item holds.
            Schedule.Read();

            var rect = _SuggestedRect;
            // The height comes from Size, 326 by default, not from the suggested rect.
            rect.height = Size;

            return UITournamentBannerView<T, V>.Create(_Group, "banner", rect, this);
        }

        public virtual void CreateContentView(UINode _Parent)
        {
            if (State == TournamentBannerState.NONE)
            {
                UIText.Create(_Parent, "banner_text", _Parent.RectInLCS,
                    "No tournaments",
                    UIRender.GetStyle("tournaments_weekly_short_descr"));
            }
        }

        public virtual void CreateTooltip(UINode _Parent, Rect _Rect, T _Tournament)
        {
        }

        public abstract UIStyle GetIconStyle(T _Tournament);

        public void UpdateCurrentState()
        {
            T tournament = Schedule.Current;
            if (tournament != null)
            {
                SetTournament(tournament, TournamentBannerState.ACTIVE);
                return;
            }

            tournament = Schedule.Soon;
            if (tournament != null)
            {
                SetTournament(tournament, TournamentBannerState.NEXT);
                return;
            }

            // A previous tournament is considered only when the subclass sets HasPrevious, and
            // only once both current and upcoming are absent.
            if (HasPrevious)
            {
                tournament = Schedule.Previous;
                if (tournament != null)
                {
                    SetTournament(tournament, TournamentBannerState.FINISHED);
                    return;
                }
            }

            SetTournament(null, TournamentBannerState.NONE);
        }

        void SetTournament(T _Tournament, TournamentBannerState _State)
        {
            if (_Tournament != Tournament || State != _State)
            {
                Tournament = _Tournament;
                State = _State;
            }
        }

        protected virtual void Play()
        {
            // Without a tournament, play logs nothing. The roulette subclass calls this before
            // opening its dialog.
            if (Tournament != null)
                Tournament.LogBannerStats(BannerStatsEventType.AREA_BTN_CLICKED, LogPlaceID);
        }
    }
}
