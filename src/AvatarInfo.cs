/// <summary>
/// Pairs an avatar's UI style with the text shown alongside it.
/// </summary>
public struct AvatarInfo
{
    public UIStyle Style;
    public string  Text;
}
