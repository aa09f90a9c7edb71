/// <summary>
/// The corner of a news feed banner that holds its button.
/// </summary>
public enum BannerButtonPosition
{
	BottomRight,
	BottomLeft
}
