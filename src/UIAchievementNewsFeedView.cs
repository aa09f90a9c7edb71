using UnityEngine;

/// <summary>
/// The news feed row of an achievement: its icon, its group's name and description and its
/// reward; an achieved, unclaimed one offers to claim the reward. The row follows the achievement
/// as AchievementManager holds it: after a claim the manager's next achievements are stale and
/// offer no claim until its next answer says what the achievement is now.
/// </summary>
public class UIAchievementNewsFeedView : UINewsFeedItemViewBase
{
	private Achievement m_Achievement;
	private float m_SuggestedHeight;
	private bool m_Claimable;

	public static UIAchievementNewsFeedView Create(UINode _Group, string _ID, Rect _Rect, Achievement _Achievement)
	{
		UIAchievementNewsFeedView view = CreateObject<UIAchievementNewsFeedView>(_Group, _ID);
		view.m_Achievement = _Achievement;
		view.m_SuggestedHeight = _Rect.height;
		view.Create(_Rect, ServerEventType.Achievements);
		return view;
	}

	/// <summary>
	/// The achievement as the manager's next achievements hold it now; the row's own copy once they
	/// no longer list it.
	/// </summary>
	private Achievement Achievement
	{
		get
		{
			Achievement[] next = AchievementManager.Instance.NextAchievements;
			if (next != null)
			{
				foreach (Achievement achievement in next)
				{
					if (achievement != null && achievement.ID == m_Achievement.ID)
					{
						return achievement;
					}
				}
			}
			return m_Achievement;
		}
	}

	private bool IsClaimable(Achievement _Achievement)
	{
		return AchievementManager.Instance.NextAchievementValid && _Achievement.Achieved && !_Achievement.Claimed;
	}

	protected override bool CheckItem()
	{
		return IsClaimable(Achievement) != m_Claimable;
	}

	protected override void CreateContent(UINode _Content)
	{
		Achievement achievement = m_Achievement = Achievement;
		m_Claimable = IsClaimable(achievement);

		AchievementDescr description = achievement.Description;
		AchievementGroup group = AchievementManager.Instance.GetAchievementGroup(description.GroupID);
		string title = group != null ? group.Name : string.Empty;
		string text = group != null ? group.Description : string.Empty;

		UINode view = UINewsFeedUtility.CreateNewsFeedView(_Content, new Rect(0f, 0f, _Content.RectInLCS.width, m_SuggestedHeight), AtlasManager.instance.PrefetchAchievementIcon(description.Icon),
			_View =>
			{
				UIText titleText = UIText.Create(_View, "text", new Rect(0f, 13f, _View.RectInLCS.width, 28f), title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
				UIText.Create(_View, "text_small", new Rect(0f, titleText.Rect.yMax + 2f, _View.RectInLCS.width, 50f), text, UIRender.GetStyle("news_feed_item_text_small"));
			},
			m_Claimable ? Language.Get("GENERAL_OK") : null,
			m_Claimable ? (System.Action)(() => AchievementManager.Instance.ClaimReward(achievement.ID)) : null,
			new RewardDescription { Chips = (long)description.Reward });

		// The row is as high as its tile, so the list leaves room for the reward line; a rebuild
		// starts again from the height the list suggested.
		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, view.Rect.height);
	}
}
