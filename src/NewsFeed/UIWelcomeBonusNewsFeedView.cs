/*
 * News-feed banner for the welcome bonus. The left block shows a title and a highlighted bonus
 * picture, plus a description while the bonus cannot be claimed. The right block lists chips, gold
 * and ticket rewards above an action button. Create builds both blocks and subscribes to
 * PaymentManager's OnWelcomeBonusUpdated, and DoDestroy unsubscribes. CheckForUpdate rebuilds the
 * blocks only when a new bonus flips CanClaim.
 */
using System;
using UnityEngine;
using System.Linq;

namespace NewsFeed
{
public class UIWelcomeBonusNewsFeedView : UINode
{
    /// <summary>
    /// The bonus last drawn. CheckForUpdate compares incoming bonuses against it, and the two node
    /// fields hold the blocks built from it.
    /// </summary>
    WelcomeBonus m_WelcomeBonus;
    UINode m_LeftNode;
    UINode m_RightNode;

    /// <summary>
    /// The static factory adds the component under _Group, then builds it from _Bonus.
    /// </summary>
    public static UIWelcomeBonusNewsFeedView Create(UINode _Group, string _ID, Rect _Rect, WelcomeBonus _Bonus)
    {
        UIWelcomeBonusNewsFeedView l_Banner = UITools.CreateObject<UIWelcomeBonusNewsFeedView>(_Group, _ID);
        l_Banner.Create(_Rect, _Bonus);

        return l_Banner;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Mirrors the null check made when subscribing, so teardown works when no PaymentManager
        // exists.
        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnWelcomeBonusUpdated -= CheckForUpdate;
        }
    }

    void Create(Rect _Rect, WelcomeBonus _Bonus)
    {
        base.Create(_Rect);

        m_WelcomeBonus = _Bonus;

        // The background and frame use fixed insets. The background starts 8 px in and 9 px down
        // and is 17 px smaller each way. The frame starts 3 px in and 6 px down. The horizontal
        // position follows _Rect.x, but the vertical offsets are constant.
        UIImage.Create(this, "background", new Rect(_Rect.x + 8.0f, 9.0f, _Rect.width - 17.0f,
                _Rect.height - 17.0f), UIRender.GetStyle("news_feed_offer_banner_background"));
        UIFrame.Create(this, "frame", new Rect(_Rect.x + 3.0f, 6.0f, _Rect.width - 7.0f,
                _Rect.height - 8.0f), UIRender.GetStyle("news_feed_background_no_header_offers"));

        m_LeftNode = CreateLeftBlock(m_WelcomeBonus);
        m_RightNode = CreateRightBlock(m_WelcomeBonus);

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnWelcomeBonusUpdated += CheckForUpdate;
        }
    }

    private void CheckForUpdate(WelcomeBonus _Bonus)
    {
        // Redraws only for a non-null, different bonus object whose CanClaim differs. A new object
        // with the same CanClaim but changed reward amounts is ignored and the old blocks stay.
        if(_Bonus != null && _Bonus != m_WelcomeBonus && _Bonus.CanClaim != m_WelcomeBonus.CanClaim)
        {
            m_WelcomeBonus = _Bonus;

            // Old blocks are removed before the new ones are built, so the view never holds two
            // copies of either block.
            m_LeftNode.Remove();
            m_RightNode.Remove();
            m_LeftNode = CreateLeftBlock(m_WelcomeBonus);
            m_RightNode = CreateRightBlock(m_WelcomeBonus);
        }
    }

    UINode CreateLeftBlock(WelcomeBonus _Desc)
    {
        // The left block is 386 px high, centred vertically, and half the width minus 32. Example:
        // a 900×400 view gives y = 7 and width 418.
        UINode l_ContentNode = UINode.Create(this, "left_block",
            new Rect(16.0f, (RectInLCS.height - 386.0f) * 0.5f,
                            RectInLCS.width * 0.5f - 32.0f,
                            386.0f), false);

        string l_Title = Language.Get(_Desc.CanClaim ? "NEWS_FEED_WELCOME_BONUS_TITLE_RECEIVED" : "NEWS_FEED_WELCOME_BONUS_TITLE");
        UIStyle l_TitleText = UIRender.GetStyle("news_feed_welcome_bonus_title_text");
        // The title height is measured at a 300 px wrap width and pushes everything below it down.
        float l_TitleHeight = l_TitleText.CalcHeight( l_Title, 300.0f, true );

        UIText.Create(l_ContentNode, "bonus_title",
            new Rect(16.0f, 8.0f, l_ContentNode.Rect.width - 32.0f,
            l_TitleHeight), l_Title, l_TitleText);

        // The highlight is 332×170 and starts 91 px below the picture's top, sitting behind the
        // lower part of the 232 px picture.
        UIImage.Create(l_ContentNode, "icon_highlight",
            new Rect((l_ContentNode.Rect.width - 232.0f) * 0.5f - 48.0f, l_TitleHeight + 29.0f + 91.0f,
                332.0f, 170.0f),
                UIRender.GetStyle("news_feed_offer_banner_highlight"));

        // Without a PaymentManager the picture falls back to UIStyle.none.
        UIImage.Create(l_ContentNode, "big_pic",
            new Rect((l_ContentNode.Rect.width - 232.0f) * 0.5f, l_TitleHeight + 29.0f,
                232.0f, 232.0f), PaymentManager.Instance != null ? PaymentManager.Instance.GetIcon(SpecialOfferType.WELCOME_BONUS) : UIStyle.none);

        if(!_Desc.CanClaim)
        {
            string l_Description = Language.Get("NEWS_FEED_WELCOME_BONUS_DESCR");
            UIStyle l_DescriptionText = UIRender.GetStyle("news_feed_welcome_bonus_desc_text");

            // The description height is capped at 60 px.
            float l_DescriptionHeight = Mathf.Min(l_DescriptionText.CalcHeight(l_Description, 220.0f, true) , 60.0f);

            // The description is centred vertically on the point 298 px plus the title height
            // below the block top. Example: title 40 and description 60 give y = 8 + 40 + 290 − 30
            // = 308.
            UIText.Create(l_ContentNode, "bonus_desc",
                    new Rect((l_ContentNode.Rect.width - 240.0f) * 0.5f,
                        8.0f +
                        l_TitleHeight + 24.0f + 232.0f + 14.0f + 20.0f -
                        l_DescriptionHeight * 0.5f,
                        240.0f, l_DescriptionHeight),
                    l_Description, l_DescriptionText);
        }

        return l_ContentNode;
    }

    /// <summary>
    /// Lays out one reward row around _Offset. The amount label sits at _Offset, the title 26 px
    /// above it, and the 64 px icon 8 px above it and further left.
    /// </summary>
    void CreateAward(UINode _Node, UIStyle _Icon, float _Offset, string _Title, string _Award)
    {
        UILabel.Create(_Node, "label_chips",
            new Rect(58.0f, _Offset, _Node.Rect.width - 28.0f - 58.0f,
                48.0f),
            _Award, UIRender.GetStyle("news_feed_welcome_bonus_label"));
        UIText.Create(_Node, "title_chips",
            new Rect(58.0f,
                _Offset - 26.0f,
                _Node.Rect.width - 16.0f - 58.0f,
                20.0f),
            _Title,
            UIRender.GetStyle("news_feed_welcome_bonus_small_title_text"));
        UIImage.Create(_Node, "icon_chips",
            new Rect(26.0f, _Offset - 8.0f, 64.0f, 64.0f), _Icon);
    }

    UINode CreateRightBlock(WelcomeBonus _Desc)
    {
        // The right block is 366 px high, centred vertically in the right half, and its shadow
        // image fills it entirely.
        UINode l_ContentNode = UINode.Create(this, "right_block",
            new Rect(RectInLCS.width * 0.5f + 16.0f, (RectInLCS.height - 366.0f) * 0.5f,
                RectInLCS.width * 0.5f - 32.0f,
                366.0f));
        UIImage l_BackShadow = UIImage.Create(l_ContentNode, "back_shadow",
            new Rect(0, 0,
                l_ContentNode.Rect.width,
                l_ContentNode.Rect.height), UIRender.GetStyle("news_feed_welcome_bonus_background_shadow"));

        // Rows start at 36 px and advance by 90 px even when a reward is missing, so each reward
        // keeps a fixed slot: chips at 36, gold at 126, tickets at 216.
        float l_OffsetTop = 36.0f;
        if (!string.IsNullOrEmpty(_Desc.Chips))
        {
            CreateAward(l_ContentNode, UIRender.GetStyle("news_feed_welcome_bonus_chips_icon"),
                l_OffsetTop, Language.Get("DAILY_BONUS_CHIPS").ToUpperInvariant(), _Desc.Chips);
        }
        l_OffsetTop += 90.0f;
        if (!string.IsNullOrEmpty(_Desc.Gold))
        {
            CreateAward(l_ContentNode, UIRender.GetStyle("news_feed_welcome_bonus_coins_icon"),
                l_OffsetTop, Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_COINS"), _Desc.Gold);
        }
        l_OffsetTop += 90.0f;
        if (!string.IsNullOrEmpty(_Desc.Tickets))
        {
            CreateAward(l_ContentNode, UIRender.GetStyle("news_feed_welcome_bonus_tickets_icon"), l_OffsetTop,
                Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_TICKETS"), _Desc.Tickets);
        }

        // The button sits 78 px above the shadow's bottom, and its label switches with CanClaim.
        UIButton.Create(l_ContentNode, "button_go_to", new Rect(36.0f, l_BackShadow.Rect.height - 78.0f,
                                         l_ContentNode.Rect.width - 72.0f, 54.0f), true, false, false,
            Language.Get(_Desc.CanClaim ? "LOTTERY_TICKET_COLLECT_BUTTON" : "POPUP_MENU_OPEN_URL").ToUpperInvariant(), null,
            UIRender.GetStyle("tournaments_window_button_play"), () =>
            {
                // _Desc is the bonus this block was built from. Because CheckForUpdate rebuilds
                // the blocks whenever CanClaim flips, the captured value matches what the button
                // shows.
                if (_Desc.CanClaim)
                {
                    StatisticManager.LogUIButtonClick("special_offer_welcome_bonus_newsfeed_claim");
                    if (PaymentManager.Instance != null)
                    {
                        PaymentManager.Instance.ClaimWelcomeBonus();
                    }
                }
                else
                {
                    StatisticManager.LogUIButtonClick("special_offer_welcome_bonus_newsfeed_goto");
                    // An empty Suitable list yields the enum's default value from FirstOrDefault,
                    // and FromItemType maps it like any other type.
                    MenuStore.Instantiate(FromItemType(_Desc.Suitable.FirstOrDefault()));
                }
            }, UIButtonHoverModificator.AppearingEffect);

        return l_ContentNode;
    }

    /// <summary>
    /// COINS opens the Coins page and VIP the Vip page; every other item type opens Chips.
    /// </summary>
    UIStore.PageType FromItemType(StoreItem.ItemType _Type)
    {
        switch (_Type)
        {
            case StoreItem.ItemType.COINS:
                return UIStore.PageType.Coins;
            case StoreItem.ItemType.VIP:
                return UIStore.PageType.Vip;
        }
        return UIStore.PageType.Chips;
    }
}
}
