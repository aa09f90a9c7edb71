/*
 * Lists collections in the news feed with one pooled Wrapper per collection type, from 0 up to the
 * latest collection's TypeID. Types before the latest show as claimed, the latest uses the
 * manager's live collection, and types without info are skipped. m_Pool reuses wrappers across
 * calls, and a category update is raised when a reused wrapper's collection changes. Items sort by
 * collection ID, highest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NewsFeed
{
    public class CollectionsCategory : NewsFeedCategory
    {
        public class Wrapper : INewsFeedView
        {
            public Collection Collection { get; set; }
            public CollectionInfo CollectionInfo { get; set; }

            /// <summary>
            /// Every wrapper sits in group 0, the only group GetGroups defines.
            /// </summary>
            public int GroupId { get { return 0; } }
            public bool IsUnread { get { return false; } }

            public bool HasValidView(UIContentStyle _Style)
            {
                return _Style == UIContentStyle.NewsFeed;
            }

            public UINode CreateView(UINode _Group, UnityEngine.Rect _SuggestedRect, UIContentStyle _Style, int _IndexInList)
            {
                if (_Style != UIContentStyle.NewsFeed)
                {
                    return null;
                }
                // Height is fixed at 164 whatever height is suggested.
                _SuggestedRect = new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, 164f);
                return UICollectionNewsFeedView.Create(_Group, "collection_view_" + CollectionInfo.Value.GetShortName(), _SuggestedRect, this);
            }

            public override bool Equals(object _Obj)
            {
                if (!(_Obj is Wrapper))
                {
                    return false;
                }

                // Equality and the hash code both use CollectionInfo.ID only.
                return CollectionInfo.ID.Equals((_Obj as Wrapper).CollectionInfo.ID);
            }

            public override int GetHashCode()
            {
                return CollectionInfo.ID.GetHashCode();
            }

        }

        /// <summary>
        /// Keyed by collection type index. No code here removes entries, so a wrapper is reused on
        /// every later GetItems call.
        /// </summary>
        private Dictionary<ulong, Wrapper> m_Pool = new Dictionary<ulong, Wrapper>();

        public override ServerEventType Type { get { return ServerEventType.Collections; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_collections"); } }

        public override string CategoryTitle { get { return Language.Get("COLLECTION"); } }

        public override int GetBadgeCountForCategory()
        {
            return CollectionManager.Instance.GetUnreadCount();
        }

        public override bool IsEnabled()
        {
            return CollectionManager.Instance.LatestCollection != null;
        }

        protected override List<UIGrouppedEventsList.IGroupItem> GetItems()
        {
            bool invokeChanged = false;
            List<UIGrouppedEventsList.IGroupItem> items = new List<UIGrouppedEventsList.IGroupItem>();
            if (CollectionManager.Instance.LatestCollection == null)
            {
                return items;
            }
            // Inclusive bound: latest TypeID 3 visits 0, 1, 2 and 3.
            for (ulong i = 0; i <= CollectionManager.Instance.LatestCollection.TypeID; i++)
            {
                var info = CollectionManager.Instance.GetCollectionInfo(i);
                if (info == null)
                {
                    continue;
                }

                Wrapper wrapper;
                if (!m_Pool.TryGetValue(i, out wrapper))
                {
                    m_Pool.Add(i, wrapper = new Wrapper { CollectionInfo = info });
                }

                // E.g. with latest TypeID 3, types 0–2 each get a new Claimed collection on every
                // call, and type 3 gets LatestCollection itself.
                var collection = i < CollectionManager.Instance.LatestCollection.TypeID ? new Collection { TypeID = i, State = CollectionState.Claimed } : CollectionManager.Instance.LatestCollection;
                // A category update is raised when a pooled wrapper already holds a collection and
                // SameInfoAs returns false for the new one.
                if (wrapper.Collection != null && !wrapper.Collection.SameInfoAs(collection))
                {
                    invokeChanged = true;
                }

                wrapper.Collection = collection;

                items.Add(wrapper);
            }

            // Raised once after the loop, however many wrappers changed.
            if (invokeChanged)
            {
                InvokeCategoryUpdate();
            }

            return items;
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            return new Dictionary<int, UIGrouppedEventsList.GroupDescr>() { { 0, new UIGrouppedEventsList.GroupDescr
                        {
                            Position = 1,
                            Name = Language.Get("COLLECTION"),
                            ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                            SortOrder = this.SortByTypeID
                        } } };
        }

        private int SortByTypeID(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
            // Item2 is compared against Item1, so higher IDs come first.
            return (_Item2 as Wrapper).CollectionInfo.ID.CompareTo((_Item1 as Wrapper).CollectionInfo.ID);
        }
    }

}
