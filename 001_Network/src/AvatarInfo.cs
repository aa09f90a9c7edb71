/// <summary>
/// What a player's avatar shows: the picture's style and, over it, a text (empty for none).
/// </summary>
public class AvatarInfo
{
	public UIStyle Style;
	public string Text;
}
