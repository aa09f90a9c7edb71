using System.Collections.Generic;

namespace NewsFeed
{
    /// <summary>
    /// The news feed's categories by their event type. They are made once, on the first login;
    /// each login then takes their weight and size from the remote config ("rc_news_feed_categories"),
    /// where a category the config leaves out keeps its place in the list below and stays small.
    /// </summary>
    public class NewsFeedCategoryManager
    {
        private static NewsFeedCategoryManager m_Instance;

        public static NewsFeedCategoryManager Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new NewsFeedCategoryManager();
                return m_Instance;
            }
        }

        public Dictionary<ServerEventType, NewsFeedCategory> Categories { get; private set; }

        public NewsFeedCategoryManager()
        {
            Categories = new Dictionary<ServerEventType, NewsFeedCategory>();
        }

        public void Init()
        {
            if (Categories.Count == 0)
            {
                NewsFeedCategory[] categories =
                {
                    new CustomEventCategory(),
                    new SalesCategory(),
                    new SpecialOffersCategory(),
                    new WelcomeBonusCategory(),
                    new TournamentsCategory(),
                    new DailyQuestsCategory(),
                    new AchievementCategory(),
                    new CollectionsCategory(),
                    new LevelCategory(),
                    new BonusesCategory(),
                    new FriendsCategory(),
                    new GiftsCategory()
                };
                foreach (NewsFeedCategory category in categories)
                    Categories[category.Type] = category;
            }

            Dictionary<ServerEventType, NewsFeedCategoryDesc> config = RemoteConfig.NewsFeedCategories;
            int order = Categories.Count;
            foreach (NewsFeedCategory category in Categories.Values)
            {
                NewsFeedCategoryDesc desc;
                config.TryGetValue(category.Type, out desc);
                category.Weight = desc.Weight ?? order;
                category.IsBig = desc.IsBig ?? false;
                order--;
                category.Init();
            }
        }
    }
}
