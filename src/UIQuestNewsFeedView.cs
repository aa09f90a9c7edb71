using UnityEngine;

/// <summary>
/// The news feed row of a daily quest: its icon, name, description with the progress made, and
/// its reward; a done, unclaimed quest offers to claim the reward. The row follows the quest as
/// DailyQuestManager updates it (progress, done, claimed) and is built again when it changes.
/// </summary>
public class UIQuestNewsFeedView : UINewsFeedItemViewBase
{
	private QuestInfo m_Quest;
	private float m_SuggestedHeight;
	private int m_Progress;
	private bool m_Done;
	private bool m_Claimed;

	/// <summary>
	/// _Rect places the row in the group; _ContentRect is the row's content area inside it.
	/// </summary>
	public static UIQuestNewsFeedView Create(UINode _Group, string _ID, Rect _Rect, Rect _ContentRect, QuestInfo _Quest)
	{
		UIQuestNewsFeedView view = CreateObject<UIQuestNewsFeedView>(_Group, _ID);
		view.m_Quest = _Quest;
		view.m_SuggestedHeight = _Rect.height;
		view.Create(_Rect, ServerEventType.DailyQuests);
		return view;
	}

	/// <summary>
	/// The quest as the manager holds it now; the row's own copy once the manager no longer lists it.
	/// </summary>
	private QuestInfo Quest
	{
		get { return DailyQuestManager.Instance.GetFullQuestInfo(m_Quest.ID) ?? m_Quest; }
	}

	protected override bool CheckItem()
	{
		QuestInfo quest = Quest;
		return quest.CurrentProgress != m_Progress || quest.Done != m_Done || quest.Claimed != m_Claimed;
	}

	protected override void CreateContent(UINode _Content)
	{
		QuestInfo quest = m_Quest = Quest;
		m_Progress = quest.CurrentProgress;
		m_Done = quest.Done;
		m_Claimed = quest.Claimed;

		bool claimable = quest.Done && !quest.Claimed;
		RewardDescription reward = new RewardDescription
		{
			Chips = quest.RewardChips,
			Gold = quest.RewardGold,
			Tickets = quest.RewardTickets,
			WeeklyPoints = quest.RewardWeeklyPoints
		};

		UINode view = UINewsFeedUtility.CreateNewsFeedView(_Content, new Rect(0f, 0f, _Content.RectInLCS.width, m_SuggestedHeight), AtlasManager.instance.PrefetchQuestIcon(quest.Icon),
			_View =>
			{
				UIText titleText = UIText.Create(_View, "text", new Rect(0f, 13f, _View.RectInLCS.width, 28f), quest.Name.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
				string progress = string.Format("{0}/{1}", Mathf.Min(quest.CurrentProgress, quest.RequiredProgress), quest.RequiredProgress);
				UIText.Create(_View, "text_small", new Rect(0f, titleText.Rect.yMax + 2f, _View.RectInLCS.width, 50f), quest.Description + " " + progress, UIRender.GetStyle("news_feed_item_text_small"));
			},
			claimable ? Language.Get("GENERAL_OK") : null,
			claimable ? (System.Action)(() => DailyQuestManager.Instance.ClaimReward(quest.ID)) : null,
			reward);

		// The row is as high as its tile, so the list leaves room for the reward line; a rebuild
		// starts again from the height the list suggested.
		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, view.Rect.height);
	}
}
