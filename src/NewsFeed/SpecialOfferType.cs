/*
 * Lists special offer kinds, numbered implicitly from zero in declaration order.
 */
namespace NewsFeed
{
    public enum SpecialOfferType
    {
        WELCOME_BONUS,
        PERSONAL_OFFER,
        MARATHON,
        PURCHASE_BONUS
    }
}
