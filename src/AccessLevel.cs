/// <summary>
/// Access tiers ordered from None up to Admin, numbered 0 to 3.
/// </summary>
public enum AccessLevel {
    None,
    User,
    Moderator,
    Admin,
}
