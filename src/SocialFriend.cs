/// <summary>
/// A friend of the player on a social network: its network ID, names and picture address.
/// </summary>
public class SocialFriend
{
    public string ID { get; private set; }

    public string FullName { get; private set; }

    public string ShortName { get; private set; }

    public string PictureUrl { get; private set; }

    public SocialFriend(string _ID, string _FullName, string _ShortName, string _PictureUrl)
    {
        ID = _ID;
        FullName = _FullName ?? string.Empty;
        ShortName = string.IsNullOrEmpty(_ShortName) ? FullName : _ShortName;
        PictureUrl = _PictureUrl;
    }

    public override string ToString()
    {
        return ID;
    }
}
