/// <summary>
/// An on/off choice as the settings store it (0 hides, 1 shows).
/// </summary>
public enum ShowHideMode
{
	Hide,
	Show
}
