/*
 * Supplies the daily-quest section of the news feed from DailyQuestManager instead of the server
 * event history the base category reads. Init subscribes once to quest updates and re-raises each
 * one as CategoryUpdate. Building or refreshing the view also calls UpdateQuests, which passes
 * every configured game, plus GameID.INVALID, that has a positive new-quest count to
 * UpdateNewQuestsCount. Items are wrapped quests in one group, ordered by game and then ID, split
 * by game title, with a countdown to the manager's Timeout in the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NewsFeed
{
    public class DailyQuestsCategory : NewsFeedCategory
    {
        /// <summary>
        /// Guards Init so the quest-update handler is attached only once; without it each extra
        /// Init call would add another handler and raise CategoryUpdate again for the same update.
        /// </summary>
        private bool m_Inited;

        public DailyQuestsCategory()
        {
        }

        public override ServerEventType Type
        {
            get { return ServerEventType.DailyQuests; }
        }

        public override UIStyle CategoryIcon
        {
            get { return UIRender.GetStyle("news_feed_category_icon_quests"); }
        }

        public override string CategoryTitle
        {
            get { return Language.Get("DAILY_QUESTS_TITLE"); }
        }

        public override void Init()
        {
            if (m_Inited)
            {
                return;
            }

            // The event arguments are ignored; any quest update just tells listeners that this
            // category changed.
            DailyQuestManager.Instance.OnUpdateQuest += (QuestUpdatedEventArgs a) => { InvokeCategoryUpdate(); };
            m_Inited = true;
        }

        public override bool IsMinorBadge()
        {
            return DailyQuestManager.Instance.IsMinorBadge();
        }

        public override int GetBadgeCountForCategory()
        {
            // Badge data comes from the quest manager, not from the unread count in the event
            // history.
            return DailyQuestManager.Instance.GetBadgeCount();
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            UIGrouppedEventsList _view = base.CreateView(_Group);
            // The list is filled from the current quests before UpdateQuests runs.
            UpdateQuests();
            return _view;
        }

        public override bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            UpdateQuests();
            return base.RefreshView(_List, _Instant);
        }

        public override bool IsEnabled()
        {
            // Enabled as soon as the manager holds one quest; the event history plays no part.
            return DailyQuestManager.Instance.Quests.Count > 0;
        }

        protected override List<UIGrouppedEventsList.IGroupItem> GetItems()
        {
            return DailyQuestManager.Instance.Quests.Select(x => (UIGrouppedEventsList.IGroupItem) new QuestItemNewsFeedWrapper(x)).ToList();
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            return new Dictionary<int, UIGrouppedEventsList.GroupDescr>
            {
                {
                    0, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 0,
                        Name = Language.Get("DAILY_QUESTS_TITLE"),
                        SortOrder = SortByGameAndID,
                        GetDividerBlock = DivideByGame,
                        CreateHeaderAdditionalView = CreateUITimerInHeader,
                        DividerInHeader = false,
                        DividerOnLeftSide = true
                    }
                }
            };
        }

        private UINode CreateUITimerInHeader(UINode _Header)
        {
            UINode _block = UINode.Create(_Header, "timer_block", new Rect(0f, 0f, _Header.RectInLCS.width, _Header.RectInLCS.height));
            // The timer's x is 150 units in from the header's right edge, and the label below
            // fills everything to its left.
            float _timerX = _Header.RectInLCS.xMax - 150f;

            // The timer's top is (yMax - 36) / 2, so a header with yMax 60 puts it at 12. The
            // delegate computes Timeout minus DateTime.Now on each call, so the value goes
            // negative once Timeout has passed.
            UITimer.Create(_block, "timer", new Rect(new Vector2(_timerX, (_Header.RectInLCS.yMax - 36f)/2f), Vector2.zero), new UISize(20f, 36f), () => DailyQuestManager.Instance.Timeout - DateTime.Now);
            UIText.Create(_block, "timer_text", new Rect(0f, 0f, _timerX, _Header.RectInLCS.height), Language.Get("NEWS_FEED_QUEST_UPDATE_AVAILABLE_IN").ToUpperInvariant(), UIRender.GetStyle("news_feed_header_timer_text"));

            return _block;
        }

        private void UpdateQuests()
        {
            foreach (GameID id in AppConfig.GAMES_ID)
            {
                if (DailyQuestManager.Instance.GetNewQuestsCount(id) > 0)
                {
                    DailyQuestManager.Instance.UpdateNewQuestsCount(id);
                }
            }
            // GameID.INVALID is checked separately, after the configured games.
            if (DailyQuestManager.Instance.GetNewQuestsCount(GameID.INVALID) > 0)
            {
                DailyQuestManager.Instance.UpdateNewQuestsCount(GameID.INVALID);
            }
        }

        /// <summary>
        /// Both items must be QuestItemNewsFeedWrapper, as GetItems produces. Quests of the same
        /// game compare by ID, and a GameID.INVALID quest always sorts after one with a real game.
        /// Otherwise the order in AppConfig.GAMES_ID decides: with GAMES_ID [A, B], a B quest
        /// compared to an A quest gives index 1 against 0 and sorts after it.
        /// </summary>
        private int SortByGameAndID(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
            QuestItemNewsFeedWrapper _quest1 = _Item1 as QuestItemNewsFeedWrapper;
            QuestItemNewsFeedWrapper _quest2 = _Item2 as QuestItemNewsFeedWrapper;
            if (_quest1.Quest.GameID == _quest2.Quest.GameID)
            {
                return _quest1.Quest.ID.CompareTo(_quest2.Quest.ID);
            }
            if (_quest1.Quest.GameID == GameID.INVALID)
            {
                return 1;
            }
            if (_quest2.Quest.GameID == GameID.INVALID)
            {
                return -1;
            }
            return AppConfig.GAMES_ID.IndexOf(_quest1.Quest.GameID).CompareTo(AppConfig.GAMES_ID.IndexOf(_quest2.Quest.GameID));
        }

        private string DivideByGame(UIGrouppedEventsList.IGroupItem _Item)
        {
            var _wrapper = _Item as QuestItemNewsFeedWrapper;
            if (_wrapper == null)
            {
                return string.Empty;
            }
            GameID _gameID = _wrapper.Quest.GameID;
            // Non-quest items get an empty label, GameID.INVALID quests share a common short
            // title, and the rest show the account's title for their game.
            return _gameID == GameID.INVALID ? Language.Get("ACHIEVEMENTS_COMMON_TITLE_SHORT") : Account.instance.GetTitleByGameID(_gameID);
        }
    }
}
