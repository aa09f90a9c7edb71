/// <summary>
/// The part of the screen the system keeps for itself (notch, home indicator, status bar).
/// </summary>
public static partial class HWUtils
{
	/// <summary>
	/// The host's window is all the game's: no edge is kept, whatever the game prefers.
	/// </summary>
	public static RectOffs GetScreenOffset()
	{
		return new RectOffs(0f, 0f, 0f, 0f);
	}
}
