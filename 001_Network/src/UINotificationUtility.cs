using UnityEngine;

/// <summary>
/// Shared looks of notifications and badges.
/// </summary>
public static class UINotificationUtility
{
	/// <summary>
	/// A notification of text only.
	/// </summary>
	public const NotificationStyle ContentStyle = NotificationStyle.Content;

	/// <summary>
	/// The two ends of the gradient behind a notification's icon.
	/// </summary>
	public static readonly Color32 DefaultNotificationBgStartColor = new Color32(45, 72, 120, 255);
	public static readonly Color32 DefaultNotificationBgEndColor = new Color32(20, 34, 62, 255);

	public static UIStyle GetBadgeStyle()
	{
		return GetBadgeStyle(AppConfig.IS_HD);
	}

	public static UIStyle GetBadgeStyle(bool _IsHD)
	{
		return UIRender.GetStyle(_IsHD ? "notification_badge_hd" : "notification_badge");
	}
}
