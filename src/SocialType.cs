/// <summary>
/// Social network kinds, with NONE first so it is the zero value.
/// </summary>
public enum SocialType
{
    NONE,
    FB,
    PSN,
    OD,
    VK,
    TANGO,
    VIBER,
}
