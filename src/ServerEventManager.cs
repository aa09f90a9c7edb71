/// <summary>
/// Declares server event categories, the server message handler type, shader and shadow level
/// types, and shop class kinds.
/// </summary>
public enum ServerEventType
{
    Sale,
    Tournaments,
    DailyQuests,
    Updates,
    Friends,
    Achievements,
    Collections,
    Gifts,
    Attention,
    Level,
    Bonuses,
    Custom,
    WelcomeBonus,
    SpecialOffers,
    Offers,
    TableCategory,
    MTT,
    None,
    Message,
    Work,
    NewsFeed,
    MyFriends,
}
public delegate void ServerMessageEventHandler(ServerMessageEventArgs _Args);
public enum ShaderLevelType
{
    UNKNOWN = int.MaxValue,
    LOW = 150,
    HIGH = 250
}
public enum ShadowLevelType
{
    /// <summary>
    /// Here UNKNOWN is 0, unlike ShaderLevelType, so an unset value reads as UNKNOWN.
    /// </summary>
    UNKNOWN = 0,
    NO_SHADOW = 1,
    HARD_SHADOWS = 2,
    SOFT_SHADOWS_4 = 3,
    SOFT_SHADOWS_8 = 4,
    SOFT_SHADOWS_12 = 5,
}
public enum ShopClassType
{
    None,
    Property,
    Gift
}
