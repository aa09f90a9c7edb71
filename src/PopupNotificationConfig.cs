using System;

/// <summary>
/// What a slide-in notification shows: background, icon or avatar, the name and secondary texts
/// with their styles, an optional result label and countdown, and the action of a tap.
/// </summary>
public class PopupNotificationConfig
{
	#region Types

	public enum IconType
	{
		// A plain icon image.
		DEFAULT,
		ROUNDED_ICON,
		ROUNDED_AVATAR,
		INLINE_ICON,
		INLINE_AVATAR
	}

	#endregion

	#region Styles

	public static UIStyle DefaultStyle { get { return UIRender.GetStyle("popup_notification_back"); } }

	public static UIStyle BlueStyle { get { return UIRender.GetStyle("popup_notification_back_blue"); } }

	public static UIStyle VioletStyle { get { return UIRender.GetStyle("popup_notification_back_violet"); } }

	public static UIStyle GreenStyle { get { return UIRender.GetStyle("popup_notification_back_green"); } }

	public static UIStyle SpecialsStyle { get { return UIRender.GetStyle("popup_notification_back_specials"); } }

	public static UIStyle NameTextStyleDefault { get { return UIRender.GetStyle("popup_notification_name"); } }

	public static UIStyle NameTextStyleLeft { get { return UIRender.GetStyle("popup_notification_name_left"); } }

	public static UIStyle SecondaryTextStyleDefault { get { return UIRender.GetStyle("popup_notification_secondary"); } }

	public static UIStyle SecondaryTextStyleLeftGray { get { return UIRender.GetStyle("popup_notification_secondary_left_gray"); } }

	public static UIStyle SecondaryTextStyleLeftOrange { get { return UIRender.GetStyle("popup_notification_secondary_left_orange"); } }

	#endregion

	#region Properties

	public ServerEventType EventType { get; set; }

	public Action Action { get; set; }

	public UIStyle BackgroundStyle { get; set; }

	/// <summary>
	/// A second background laid over the first, shown by the notification's animation.
	/// </summary>
	public UIStyle AdditionalBackground { get; set; }

	public IconType ImageType { get; set; }

	public UIStyle Icon { get; set; }

	public PlayerInfo PlayerInfo { get; set; }

	public string NameText { get; set; }

	public UIStyle NameTextStyle { get; set; }

	public string SecondaryText { get; set; }

	public UIStyle SecondaryTextStyle { get; set; }

	/// <summary>
	/// Puts the secondary text above the name.
	/// </summary>
	public bool SwapTexts { get; set; }

	public string ResultText { get; set; }

	/// <summary>
	/// Time left of a countdown shown at the right; none without it.
	/// </summary>
	public Func<TimeSpan> GetTime { get; set; }

	/// <summary>
	/// A plain timer in place of the clock.
	/// </summary>
	public bool UseSimpleTimer { get; set; }

	/// <summary>
	/// A static notification stays in place and is not removed by a tap.
	/// </summary>
	public bool Static { get; set; }

	#endregion
}
