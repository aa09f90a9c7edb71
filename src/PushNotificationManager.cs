/// <summary>
/// Push token states and push kinds; PushType starts at 1, so zero matches no member.
/// </summary>
public enum PushTokenType { Unknown, None, Request, Exist }
public enum PushType
{
    DailyBonus = 1,
    Gifts,
    Friends,
    Invites,
    Messages
}
