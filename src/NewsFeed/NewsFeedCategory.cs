/*
 * Base for a news-feed category. It names a ServerEventType and, by default, reads that type's
 * entry in EventManager.Instance.History for enablement, badge count and list items. CreateView
 * builds a UIGrouppedEventsList from GetGroups, GetItems and CreateEvent, and RefreshView later
 * pushes fresh items into that same list. Subclasses override these hooks and reuse the protected
 * sort, divider, header and show-more helpers as group callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NewsFeed
{
    public abstract class NewsFeedCategory
    {
        protected NewsFeedCategory()
        {
        }

        public abstract ServerEventType Type { get; }

        public abstract UIStyle CategoryIcon { get; }

        public abstract string CategoryTitle { get; }
        
        public int Weight { get; set; }

        public bool IsBig { get; set; }

        public event Action CategoryUpdate;

        public virtual void Init()
        {
        }

        public virtual UIGrouppedEventsList CreateView(UINode _Group)
        {
            return UIGrouppedEventsList.Create(_Group, "list", _Group.RectInLCS, GetGroups(), CreateEvent, GetItems());
        }

        public virtual bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            // A null list is skipped, and this base version always returns false.
            if (ExtensionUINode.IsNotNULL(_List))
            {
                _List.SetItems(GetItems(), _Instant);
            }
            return false;
        }

        public virtual bool IsEnabled()
        {
            EventManager.EventsList _eventList;
            // False when the history has no entry for Type, the entry is null, or none of its
            // events has a news-feed view.
            if (EventManager.Instance.History.TryGetValue(Type, out _eventList) && _eventList != null)
            {
                foreach (ServerEventArgs _args in _eventList.List)
                {
                    if (_args.HasValidView(UIContentStyle.NewsFeed))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool IsMinorBadge()
        {
            return false;
        }

        public virtual int GetBadgeCountForCategory()
        {
            EventManager.EventsList _eventList;
            // Returns the history entry's Unread count, or 0 when Type has no entry.
            return EventManager.Instance.History.TryGetValue(Type, out _eventList) ? _eventList.Unread : 0;
        }

        protected virtual Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            return new Dictionary<int, UIGrouppedEventsList.GroupDescr>();
        }

        protected virtual List<UIGrouppedEventsList.IGroupItem> GetItems()
        {
            EventManager.EventsList _eventList;
            if (EventManager.Instance.History.TryGetValue(Type, out _eventList) && _eventList.List.Any())
            {
                // Keeps only events that have a news-feed view and also implement IGroupItem; each
                // call builds a new list.
                return _eventList.List.Where(x => x.HasValidView(UIContentStyle.NewsFeed)).OfType<UIGrouppedEventsList.IGroupItem>().ToList();
            }
            return new List<UIGrouppedEventsList.IGroupItem>();
        }

        public void InvokeCategoryUpdate()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var _update = CategoryUpdate;
            if (_update != null)
            {
                _update();
            }
        }

        protected int SortByDateOfLastChange(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
            // Unread state decides first. bool.CompareTo ranks false before true, so in an
            // ascending sort read items come before unread ones. On a tie the second item's date
            // is compared with the first's: if item 1 changed at 10:00 and item 2 at 12:00, the
            // result is positive and item 1 sorts after item 2.
            if (_Item1.IsUnread != _Item2.IsUnread)
            {
                return _Item1.IsUnread.CompareTo(_Item2.IsUnread);
            }
            return ((ServerEventArgs) _Item2).DateOfLastChange.CompareTo(((ServerEventArgs) _Item1).DateOfLastChange);
        }

        protected string DivideByDayOfLastChange(UIGrouppedEventsList.IGroupItem _Item)
        {
            return (_Item as ServerEventArgs).DateOfLastChange.ToLastActionString();
        }

        protected int SortByDate(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
            if (_Item1.IsUnread != _Item2.IsUnread)
            {
                return _Item1.IsUnread.CompareTo(_Item2.IsUnread);
            }
            // Same rule as SortByDateOfLastChange, but applied to Date.
            return ((ServerEventArgs) _Item2).Date.CompareTo(((ServerEventArgs) _Item1).Date);
        }

        protected string DivideByDay(UIGrouppedEventsList.IGroupItem _Item)
        {
            return (_Item as ServerEventArgs).Date.ToLastActionString();
        }

        protected UINode CreateLastEventDateHeader(UINode _Header)
        {
            // A 150-wide time-ago label placed 18 units from the header's right edge; it holds
            // default(DateTime) until RefreshEventDateHeader sets a real date.
            return UITimeAgo.Create(_Header, "time", new Rect(_Header.Rect.width - 150f - 18f, 0f, 150f, _Header.Rect.height), default(DateTime), UIRender.GetStyle("news_feed_item_time_ago"));
        }

        protected void RefreshEventDateHeader(UINode _DateNode, UIGrouppedEventsList.IGroupItem _Item)
        {
            UITimeAgo _dateNode = _DateNode as UITimeAgo;
            if (ExtensionUINode.IsNotNULL(_dateNode))
            {
                _dateNode.Date = ((ServerEventArgs) _Item).Date;
            }
        }

        protected void RefreshPlayersShowMore(UINode _ContentView, List<UIGrouppedEventsList.IGroupItem> _HiddenItems, string _LocaleKey)
        {
            // The old avatars and text are cleared first, because this callback redraws the whole
            // row.
            _ContentView.RemoveAllNodes();

            float _x = 22f;
            // At most the first five hidden items are drawn. Items that are not player providers
            // are skipped but still count in the text. Each avatar is 48 wide with a 5-unit gap,
            // so x moves by 53: three avatars leave x at 22 + 159 = 181, and the text starts at
            // 187.
            for (int i = 0; i < _HiddenItems.Count && i < 5; i++)
            {
                IPlayerInfoProvider _player = _HiddenItems[i] as IPlayerInfoProvider;
                if (_player == null)
                {
                    continue;
                }

                Rect _rect = new Rect(_x, 12f, 48f, 48f);
                _x += 53f;

                UIPlayerAvatar.Create(_ContentView, "avatar_" + i, _rect, _player.PlayerInfo, false);
                UIFrame.Create(_ContentView, "frame_" + i, _rect, UIRender.GetStyle("news_feed_friends_avatar_mini_frame"));
            }

            _x += 6;

            UIText.Create(_ContentView, "text", new Rect(_x, 0f, _ContentView.Rect.width - _x, _ContentView.Rect.height), Language.Format(_LocaleKey, _HiddenItems.Count).ToUpperInvariant(), UIRender.GetStyle("news_feed_friends_showmore_text"));
        }

        private UINode CreateEvent(float _Width, UIGrouppedEventsList.IGroupItem _Item, int _IndexInGroup)
        {
            if (_Item is INewsFeedView)
            {
                // Each item view gets the list's width, a fixed height of 120 and a (4, 2) offset;
                // items that are not INewsFeedView produce null.
                return (_Item as INewsFeedView).CreateView(null, new Rect(4, 2, _Width, 120), UIContentStyle.NewsFeed, _IndexInGroup);
            }
            return null;
        }
    }
}
