/*
 * Wraps one quest so it can appear as a news feed entry, building a view only for the news feed
 * style and returning null for any other. Wrappers compare equal when they hold the same quest.
 */
using UnityEngine;

namespace NewsFeed
{
    public class QuestItemNewsFeedWrapper : INewsFeedView, UIGrouppedEventsList.IGroupItem
    {
        public QuestItemNewsFeedWrapper(QuestInfo _Quest)
        {
            Quest = _Quest;
        }

        public QuestInfo Quest { get; private set; }

        #region INewsFeedView
        public bool HasValidView(UIContentStyle _Style)
        {
            return _Style == UIContentStyle.NewsFeed;
        }

        public UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Style, int _IndexInList)
        {
            if (_Style != UIContentStyle.NewsFeed)
                return null;

            // The node rect grows by a net 36 units over the suggested height, so a suggestion 100
            // high yields 136. The inner rect keeps the suggested size but is moved to the origin.
            Rect nodeRect = new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, _SuggestedRect.height + 44f - 8f);
            _SuggestedRect.x = _SuggestedRect.y = 0f;
            return UIQuestNewsFeedView.Create(_Group, "quest_notification_item", nodeRect, _SuggestedRect, Quest);
        }
        #endregion
        
        #region UIGrouppedEventsList.IGroupItem
        public int GroupId { get { return 0; } }

        public bool IsUnread { get { return false; } }
        #endregion

        public override bool Equals(object obj)
        {
            var other = obj as QuestItemNewsFeedWrapper;
            if (other == null)
                return false;

            return this.Quest == other.Quest;
        }

        public override int GetHashCode()
        {
            return Quest.GetHashCode();
        }
    }
}
