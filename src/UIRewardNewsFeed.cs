using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A news-feed row of rewards: for each of chips, gold, tickets and weekly points that the reward
/// holds, an icon and its amount, then the property names, left to right. A rect of zero width
/// takes the width of what it shows.
/// </summary>
public class UIRewardNewsFeed : UINode
{
	#region Constants
	private const float ITEM_GAP = 12f;
	private const float ICON_GAP = 4f;
	#endregion

	#region Fields
	private readonly List<UINode> m_Items = new List<UINode>();
	#endregion

	#region Properties
	/// <summary>
	/// The icon and text nodes of each shown reward, in order.
	/// </summary>
	public List<UINode> Items
	{
		get { return m_Items; }
	}
	#endregion

	#region Static methods
	public static UIRewardNewsFeed Create(UINode _Parent, string _ID, Rect _Rect, RewardDescription _Reward)
	{
		var view = CreateObject<UIRewardNewsFeed>(_Parent, _ID);
		view.Create(_Rect, _Reward);
		return view;
	}

	/// <summary>
	/// The texts the row shows for a reward, with the icon style name of each (null for none).
	/// </summary>
	public static List<KeyValuePair<string, string>> Describe(RewardDescription _Reward)
	{
		var result = new List<KeyValuePair<string, string>>();
		if (_Reward == null)
		{
			return result;
		}

		if (_Reward.Chips > 0)
		{
			result.Add(new KeyValuePair<string, string>("news_feed_reward_chips", ((double)_Reward.Chips).ToDisplayCurrencyString(true)));
		}
		if (_Reward.Gold > 0)
		{
			result.Add(new KeyValuePair<string, string>("news_feed_reward_gold", ((double)_Reward.Gold).ToDisplayCurrencyString(true)));
		}
		if (_Reward.Tickets > 0)
		{
			result.Add(new KeyValuePair<string, string>("news_feed_reward_tickets", _Reward.Tickets.ToString()));
		}
		if (_Reward.WeeklyPoints > 0)
		{
			result.Add(new KeyValuePair<string, string>("news_feed_reward_points", ((double)_Reward.WeeklyPoints).ToDisplayCurrencyString(true, false, false, false, true)));
		}
		if (_Reward.Properties != null)
		{
			foreach (string property in _Reward.Properties)
			{
				if (!string.IsNullOrEmpty(property))
				{
					result.Add(new KeyValuePair<string, string>(null, property));
				}
			}
		}
		return result;
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, RewardDescription _Reward)
	{
		base.Create(_Rect);

		UIStyle textStyle = UIRender.GetStyle("news_feed_reward_text");
		float height = _Rect.height;
		float x = 0f;

		foreach (var item in Describe(_Reward))
		{
			if (item.Key != null)
			{
				m_Items.Add(UIImage.Create(this, "icon_" + m_Items.Count, new Rect(x, 0f, height, height), UIRender.GetStyle(item.Key)));
				x += height + ICON_GAP;
			}

			float width = Mathf.Max(textStyle.CalcWidth(item.Value), 1f);
			m_Items.Add(UIText.Create(this, "text_" + m_Items.Count, new Rect(x, 0f, width, height), item.Value, textStyle));
			x += width + ITEM_GAP;
		}

		if (_Rect.width <= 0f)
		{
			Rect = new Rect(_Rect.x, _Rect.y, Mathf.Max(0f, x - ITEM_GAP), _Rect.height);
		}
	}
	#endregion
}
