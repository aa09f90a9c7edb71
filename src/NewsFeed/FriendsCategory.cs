/*
 * Shows friend-related server events in four groups, and falls back to a stub screen when the
 * player has no friends and the social provider cannot supply them. ShouldUseSocialManager decides
 * the fallback. While it applies, the category stays enabled and CreateView draws the stub and
 * returns null. RefreshView returns true once real events exist behind that null list. Player
 * groups collapse their hidden items into a row of small avatars.
 */
using System;
using System.Collections.Generic;

namespace NewsFeed
{
    public class FriendsCategory : NewsFeedCategory
    {
        public FriendsCategory()
        {
        }

        public override ServerEventType Type
        {
            get { return ServerEventType.Friends; }
        }

        public override UIStyle CategoryIcon
        {
            get { return UIRender.GetStyle("news_feed_category_icon_friends"); }
        }

        public override string CategoryTitle
        {
            get { return Language.Get("FRIENDS_MENU_TITLE"); }
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            // The stub appears only while the fallback applies and the history holds no event with
            // a news-feed view; the null return means there is no list to refresh later.
            if (ShouldUseSocialManager() && !base.IsEnabled())
            {
                UINewsFeedFriendsStub.Create(_Group, "friends_stub", _Group.RectInLCS);
                return null;
            }
            return base.CreateView(_Group);
        }

        public override bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            // This is the only path that returns true, since the base RefreshView always returns
            // false. It is reached when the stub is on screen but events now exist, so CreateView
            // would now build a real list.
            if (ExtensionUINode.IsNULL(_List) && base.IsEnabled())
            {
                return true;
            }
            return base.RefreshView(_List, _Instant);
        }

        public override bool IsEnabled()
        {
            return ShouldUseSocialManager() || base.IsEnabled();
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            // Dictionary keys differ from Position, so the displayed order is invites (key 3),
            // requests (key 0), accepted (key 2), declined (key 1).
            Dictionary<int, UIGrouppedEventsList.GroupDescr> _groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr>();
            // Requests hide unread markers, so they sort purely by the newest last change.
            _groups.Add(0, new UIGrouppedEventsList.GroupDescr
            {
                Position = 2,
                Name = Language.Get("NEWS_FEED_FRIENDS_HEADER_REQUESTS"),
                SortOrder = SortByDateOfLastChangeIgnoreUnread,
                CreateHeaderAdditionalView = CreateLastEventDateHeader,
                RefreshHeaderView = (RefreshEventDateHeader),
                RefreshShowMoreView = RefreshFriendsShowMore,
                HideUnreadMessages = true
            });
            _groups.Add(2, new UIGrouppedEventsList.GroupDescr
            {
                Position = 3,
                Name = Language.Get("NEWS_FEED_FRIENDS_HEADER_ACCEPTED"),
                SortOrder = SortByDateOfLastChange,
                CreateHeaderAdditionalView = CreateLastEventDateHeader,
                RefreshHeaderView = (RefreshEventDateHeader),
                RefreshShowMoreView = RefreshFriendsShowMoreResult
            });
            _groups.Add(1, new UIGrouppedEventsList.GroupDescr
            {
                Position = 4,
                Name = Language.Get("NEWS_FEED_FRIENDS_HEADER_DECLINED"),
                SortOrder = SortByDateOfLastChange,
                CreateHeaderAdditionalView = CreateLastEventDateHeader,
                RefreshHeaderView = (RefreshEventDateHeader),
                RefreshShowMoreView = RefreshFriendsShowMoreResult
            });
            // Invites have no date header and use the base ordering: unread state first, then
            // Date.
            _groups.Add(3, new UIGrouppedEventsList.GroupDescr
            {
                Position = 1,
                Name = Language.Get("NEWS_FEED_TOURNAMENTS_INVITES_TITLE"),
                SortOrder = SortByDate,
                RefreshShowMoreView = RefreshInvitesShowMore
            });


            return _groups;
        }

        private bool ShouldUseSocialManager()
        {
            FriendListProviderSocialManager _friendsManager = SocialManager.Instance as FriendListProviderSocialManager;
            // True only when no friends are loaded, the social manager is a
            // FriendListProviderSocialManager, and either its login is invalid or it cannot get
            // friends. Any other SocialManager type never triggers the stub.
            return FriendManager.instance.Friends.Count == 0 && _friendsManager != null && (!_friendsManager.IsLoginValid || !_friendsManager.CanGetFriends);
        }

        private void RefreshFriendsShowMore(UINode _ContentView, List<UIGrouppedEventsList.IGroupItem> _HiddenItems)
        {
            RefreshPlayersShowMore(_ContentView, _HiddenItems, "NEWS_FEED_FRIENDS_SHOWMORE");
        }

        private void RefreshFriendsShowMoreResult(UINode _ContentView, List<UIGrouppedEventsList.IGroupItem> _HiddenItems)
        {
            RefreshPlayersShowMore(_ContentView, _HiddenItems, "NEWS_FEED_FRIENDS_RESULT_SHOWMORE");
        }

        private int SortByDateOfLastChangeIgnoreUnread(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
            // Puts the newest DateOfLastChange first whatever the unread state; both items must be
            // ServerEventArgs.
            return ((ServerEventArgs)_Item2).DateOfLastChange.CompareTo(((ServerEventArgs)_Item1).DateOfLastChange);
        }

        private void RefreshInvitesShowMore(UINode _ContentView, List<UIGrouppedEventsList.IGroupItem> _HiddenItems)
        {
            RefreshPlayersShowMore(_ContentView, _HiddenItems, "NEWS_FEED_TOURNAMENTS_INVITES_SHOWMORE");
        }
    }
}
