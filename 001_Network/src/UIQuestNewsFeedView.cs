using UnityEngine;

/// <summary>
/// The news feed row of a daily quest: its icon, name, description with the progress made, and
/// its reward; a done, unclaimed quest offers to claim the reward.
/// </summary>
public static class UIQuestNewsFeedView
{
	/// <summary>
	/// _Rect places the row in the group; _ContentRect is the row's content area inside it.
	/// </summary>
	public static UINode Create(UINode _Group, string _ID, Rect _Rect, Rect _ContentRect, QuestInfo _Quest)
	{
		bool claimable = _Quest.Done && !_Quest.Claimed;
		RewardDescription reward = new RewardDescription
		{
			Chips = _Quest.RewardChips,
			Gold = _Quest.RewardGold,
			Tickets = _Quest.RewardTickets,
			WeeklyPoints = _Quest.RewardWeeklyPoints
		};

		UINode view = UINewsFeedUtility.CreateNewsFeedView(_Group, _Rect, AtlasManager.instance.PrefetchQuestIcon(_Quest.Icon),
			_View =>
			{
				UIText titleText = UIText.Create(_View, "text", new Rect(0f, 13f, _View.RectInLCS.width, 28f), _Quest.Name.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
				string progress = string.Format("{0}/{1}", Mathf.Min(_Quest.CurrentProgress, _Quest.RequiredProgress), _Quest.RequiredProgress);
				UIText.Create(_View, "text_small", new Rect(0f, titleText.Rect.yMax + 2f, _View.RectInLCS.width, 50f), _Quest.Description + " " + progress, UIRender.GetStyle("news_feed_item_text_small"));
			},
			claimable ? Language.Get("GENERAL_OK") : null,
			claimable ? (System.Action)(() => DailyQuestManager.Instance.ClaimReward(_Quest.ID)) : null,
			reward);
		view.name = _ID;
		return view;
	}
}
