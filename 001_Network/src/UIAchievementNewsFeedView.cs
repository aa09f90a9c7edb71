using UnityEngine;

/// <summary>
/// The news feed row of an achievement: its icon, its group's name and description and its
/// reward; an achieved, unclaimed one offers to claim the reward.
/// </summary>
public static class UIAchievementNewsFeedView
{
	public static UINode Create(UINode _Group, string _ID, Rect _Rect, Achievement _Achievement)
	{
		AchievementDescr description = _Achievement.Description;
		AchievementGroup group = AchievementManager.Instance.GetAchievementGroup(description.GroupID);
		string title = group != null ? group.Name : string.Empty;
		string text = group != null ? group.Description : string.Empty;
		bool claimable = _Achievement.Achieved && !_Achievement.Claimed;

		UINode view = UINewsFeedUtility.CreateNewsFeedView(_Group, _Rect, AtlasManager.instance.PrefetchAchievementIcon(description.Icon),
			_View =>
			{
				UIText titleText = UIText.Create(_View, "text", new Rect(0f, 13f, _View.RectInLCS.width, 28f), title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
				UIText.Create(_View, "text_small", new Rect(0f, titleText.Rect.yMax + 2f, _View.RectInLCS.width, 50f), text, UIRender.GetStyle("news_feed_item_text_small"));
			},
			claimable ? Language.Get("GENERAL_OK") : null,
			claimable ? (System.Action)(() => AchievementManager.Instance.ClaimReward(_Achievement.ID)) : null,
			new RewardDescription { Chips = (long)description.Reward });
		view.name = _ID;
		return view;
	}
}
