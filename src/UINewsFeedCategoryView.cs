/*
 * Shows one news-feed category as a selectable row in a UIObjectsList. The row has an icon, an
 * upper-cased title and a badge whose count and style are read from the category through
 * callbacks. The static Create builds the node, and the private Create then lays out its parts. A
 * touch is handled by the inherited UIObjectsListItem logic, which calls the list's selector first
 * and then OnItemClick. OnItemClick logs an analytics button name that is derived from the
 * category type.
 */
using NewsFeed;
using UnityEngine;

public class UINewsFeedCategoryView : UIObjectsListItemSelective
{
    /// <summary>
    /// Set once in Create and read only by GetCategoryViewName, to pick the analytics name for a
    /// click.
    /// </summary>
    private NewsFeedCategory m_Category;

    public UINewsFeedCategoryView() { }

    public static UINewsFeedCategoryView Create(UINode _Group, string _ID, Rect _Rect, NewsFeedCategory _Category, string _Background)
    {
        UINewsFeedCategoryView view = UITools.CreateObject<UINewsFeedCategoryView>(_Group, _ID);
        view.Create(_Rect, _Category, _Background);
        return view;
    }

    void Create(Rect _Rect, NewsFeedCategory _Category, string _Background)
    {
        base.Create(_Rect, _Background);
        m_Category = _Category;

        // Layout runs left to right: a 100-wide icon, a 7-unit gap, the title, and 48 units kept
        // free at the right for the badge. For a 400-wide row the title starts at x + 107 and is
        // 400 - 155 = 245 wide.
        UIImage.Create(this, "icon", new Rect(RectInLCS.x, RectInLCS.y, 100, RectInLCS.height), _Category.CategoryIcon);
        UIText.Create(this, "title", new Rect(RectInLCS.x + 100 + 7, RectInLCS.y, RectInLCS.width - 100 - 7 - 48, RectInLCS.height), _Category.CategoryTitle.ToUpperInvariant(), UIRender.GetStyle("news_feed_category_title"));
        // The count and the minor flag are passed as lambdas over the category, so the badge reads
        // them when it evaluates them and not once at creation. A minor badge maps to state 1,
        // anything else to state 0. The badge is placed 28 units in from the right edge and is
        // centred vertically.
        UIBadge.Create(this, "badge", new Vector2(RectInLCS.width - 28, 0.5f * RectInLCS.height), () => _Category.GetBadgeCountForCategory(), () => (UIBadge.StateType)(_Category.IsMinorBadge() ? 1 : 0), TextAnchor.MiddleRight, UINotificationUtility.GetBadgeStyle(false));
    }

    string GetCategoryViewName()
    {
        switch (m_Category.Type)
        {
            case ServerEventType.Sale:
                return "newsfeed_category_button_sale";
            case ServerEventType.Tournaments:
                return "newsfeed_category_button_tournaments";
            case ServerEventType.DailyQuests:
                return "newsfeed_category_button_dailyquests";

            case ServerEventType.Updates:
                return "newsfeed_category_button_updates";
            case ServerEventType.Friends:
                return "newsfeed_category_button_friends";

            case ServerEventType.Achievements:
                return "newsfeed_category_button_achievements";
            case ServerEventType.Collections:
                return "newsfeed_category_button_collections";
            case ServerEventType.Gifts:
                return "newsfeed_category_button_gifts";
            case ServerEventType.Level:
                return "newsfeed_category_button_level";


            case ServerEventType.Bonuses:
                return "newsfeed_category_button_bonuses";
            case ServerEventType.Custom:
                return "newsfeed_category_button_custom_event";
            case ServerEventType.Attention:
                return "newsfeed_category_button_attention";
            case ServerEventType.WelcomeBonus:
                return "newsfeed_category_button_welcome_bonus";
            case ServerEventType.SpecialOffers:
                return "newsfeed_category_button_special_offers";
        }

        // Any category type without a case above is logged under this fallback name.
        return "not_specified";
    }

    protected override void OnItemClick()
    {
        StatisticManager.LogUIButtonClick(GetCategoryViewName(), null);
    }
}
