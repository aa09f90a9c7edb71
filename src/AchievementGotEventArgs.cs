using UnityEngine;

/// <summary>
/// Callback raised when an achievement is earned.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);

/// <summary>
/// The player earned an achievement. The history keeps its ID and whether its reward was
/// claimed; Achievement is the earned achievement built once from them, and follows Claimed.
/// </summary>
public class AchievementGotEventArgs : ServerEventArgs
{
	public AchievementGotEventArgs()
	{
	}

	public AchievementGotEventArgs(bool _Offline, System.DateTime _Date, ulong _ID, Achievement _Achievement) : base(_Offline, _Date, _ID)
	{
		AchievementID = _Achievement.ID;
		Claimed = _Achievement.Claimed;
	}

	private Achievement m_Achievement;
	private bool m_Claimed;

	public ulong AchievementID { get; set; }

	/// <summary>
	/// Set on the achievement built from the event too, so its news feed row drops the claim.
	/// </summary>
	public bool Claimed
	{
		get { return m_Claimed; }
		set
		{
			m_Claimed = value;
			if (m_Achievement != null)
				m_Achievement.Claimed = value;
		}
	}

	[System.Xml.Serialization.XmlIgnore]
	public Achievement Achievement
	{
		get { return m_Achievement ?? (m_Achievement = new Achievement(AchievementID, true, Claimed)); }
	}

	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Achievements; }
	}

	/// <summary>
	/// The achievements category's groups: earned and waiting for the claim, or collected.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public override int GroupId
	{
		get { return Claimed ? 1 : 0; }
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.NewsFeed && Achievement.Description != null;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
			return null;
		return UIAchievementNewsFeedView.Create(_Group, "achievement_view", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height + 44f - 8f), Achievement);
	}
}
