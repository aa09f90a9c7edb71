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
	/// <summary>
	/// A title text at the top of a notification's content, as high as its wrapped lines.
	/// </summary>
	public static UIText CreateTitle(UINotification _Notification, string _Text)
	{
		UINode content = _Notification.Content;
		UIStyle style = UIRender.GetStyle("notification_title");
		float width = Mathf.Max(content.RectInLCS.width, _Notification.MaxSize.width - 2f * UINotification.PADDING);
		return UIText.Create(content, "title", new Rect(0f, 0f, width, style.CalcHeight(_Text, width, true)), _Text, style);
	}

	/// <summary>
	/// Sizes the notification to its content and centres the content block vertically.
	/// </summary>
	public static void AlignContent(UINotification _Notification)
	{
		_Notification.Fit();

		UINode content = _Notification.Content;
		float bottom = 0f;
		foreach (UINode child in content.GetChilds())
		{
			bottom = Mathf.Max(bottom, child.Rect.yMax);
		}

		float offset = 0.5f * (content.RectInLCS.height - bottom);
		foreach (UINode child in content.GetChilds())
		{
			Rect rect = child.Rect;
			rect.y += offset;
			child.Rect = rect;
		}
	}
}
