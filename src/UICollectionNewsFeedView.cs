/*
 * Renders a news-feed tile for one card collection, with a layout chosen by the collection's
 * state. The type icon sits on the left and a jump button or a completed badge on the right, with
 * a two-line text block between them. Along the bottom it shows either the chip reward or a count
 * for each suit group. Create stores the wrapper and hands off to the base class with the
 * Collections event type. CheckItem reports a change when the live collection no longer has the
 * same info as m_Collection, the snapshot taken by the last CreateContent.
 */
using System;
using UnityEngine;

public class UICollectionNewsFeedView : UINewsFeedItemViewBase
{
	/// <summary>
	/// Collection as it stood when the content was last built; CheckItem compares the live
	/// collection against it.
	/// </summary>
	Collection m_Collection;
	
	NewsFeed.CollectionsCategory.Wrapper Info { get; set; }

	public static UICollectionNewsFeedView Create(UINode _Parent, string _ID, Rect _Rect, NewsFeed.CollectionsCategory.Wrapper _ViewModel)
	{
		var view = CreateObject<UICollectionNewsFeedView>(_Parent, _ID);
		view.Create(_Rect, _ViewModel);
		return view;
	}
	
	protected override bool CheckItem()
	{
		return !Info.Collection.SameInfoAs(m_Collection);
	}
	
	protected override void CreateContent(UINode _Content)
	{
		m_Collection = Info.Collection;
		
		// Building, Built and Claimed show the reward row; Collecting and Collected show per-suit
		// progress. Any other state shows neither.
		bool built = Info.Collection.State == CollectionState.Building || Info.Collection.State == CollectionState.Built || Info.Collection.State == CollectionState.Claimed;
		bool inProgress = Info.Collection.State == CollectionState.Collecting || Info.Collection.State == CollectionState.Collected;
		
		UIStyle typeStyle = Info.CollectionInfo.Type.GetIconStyle();
		Rect typeRect = new Rect(Vector2.zero, typeStyle.SpriteSize) {center = new Vector2(60f, 60f)};
		UILabel.Create(_Content, "image", typeRect, Info.CollectionInfo.Value.GetShortName(), typeStyle);
		
		float buttonWidth = 0;
		
		if (Info.Collection.State != CollectionState.Claimed)
		{
			string text = Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant();
			UIStyle style = UIRender.GetStyle("events_box_decline_button");
			float width = style.CalcWidth(text);
			// The button width is the text width plus 100, clamped to 100–208. For example, text
			// 60 wide gives 160, and text 150 wide gives 208.
			buttonWidth = Mathf.Clamp(100f + width, 100f, 208f);
			
			// The rect is 14 wider than buttonWidth and its right edge sits 11 units in from the
			// content's right edge.
			UIButton.Create(_Content, "button", new Rect(_Content.Rect.width - buttonWidth - 14f - 11f, 31f, buttonWidth + 14f, 62f), 
							text, style, OpenCollections, UIButtonHoverModificator.BelowTextAppearingEffect);
		}
		else
		{
			UIStyle style = UIRender.GetStyle("dialog_quests_label_completed");
			buttonWidth = style.SpriteSize.width;
			
			// A claimed collection puts a completed badge in the same slot, sized from its sprite
			// width.
			UIImage.Create(_Content, "button", new Rect(_Content.Rect.width - buttonWidth - 14f - 11f, 31f, buttonWidth + 14f, 62f), style, false);
		}
		
		// The text block starts at x 120, past the icon centred at 60, and its width leaves room
		// for the button slot and margins. For example, a content width of 700 and a buttonWidth
		// of 160 give 700 - 120 - 184 - 18 = 378.
		UINode infoNode = UINode.Create(_Content, "content", new Rect(120f, 10f, _Content.Rect.width - 120f - (24f + buttonWidth) - 18f, 100f), false);
		float infoWidth = infoNode.RectInLCS.width;
		
		string mainText;
		UIStyle mainTextStyle;
		
		// Built and Collected get the coloured congratulations headline; every other state shows
		// the collection type name.
		if (Info.Collection.State == CollectionState.Built || Info.Collection.State == CollectionState.Collected)
		{
			mainTextStyle = UIRender.GetStyle("news_feed_item_text_colored");
			mainText = Language.Get("NOTIFICATION_CONGRATULATIONS");
		}
		else
		{
			mainTextStyle = UIRender.GetStyle("news_feed_item_text");
			mainText = Info.CollectionInfo.Type.GetTypeName(true);
		}
		
		string smallText;
		UIStyle smallTextStyle = UIRender.GetStyle("news_feed_item_text_small");
		
		if (Info.Collection.State == CollectionState.Built)
		{
			smallText = Language.Get("NOTIFICATION_COLLECTION_BUILT_TEXT");
		}
		else if (Info.Collection.State == CollectionState.Collected)
		{
			smallText = Language.Get("NOTIFICATION_COLLECTION_COLLECTED_TEXT");
		}
		else if (Info.Collection.State == CollectionState.Building)
		{
			smallText = Language.Get("COLLECTION_BUILDING_LABEL");
		}
		else
		{
			smallText = Info.CollectionInfo.Value.GetLongName();
		}

		// In Building the headline is dropped and the small text moves up, with a countdown to
		// completion below it.
		if (Info.Collection.State != CollectionState.Building)
		{
			UIText.Create(infoNode, "text", new Rect(0f, 26f, infoWidth, 28f), mainText, mainTextStyle);
			UIText.Create(infoNode, "text_small", new Rect(0f, 56f, infoWidth, 24f), smallText, smallTextStyle);
		}
		else
		{
			UIText.Create(infoNode, "text_small", new Rect(0f, 12f, infoWidth, 24f), smallText, smallTextStyle);
			UIClock.Create(infoNode, "counter", new Rect(0f, 46f, 170f, 50f), new UISize(24f, 48f), GetTimeUntilBuilt,
						   UIRender.GetStyle("collection_days_expired_label"));
		}
		
		if (built)
		{
			// The reward row is 30 high and sits 37 above the content's bottom; the reward is cast
			// to long and shown as chips.
			UIRewardNewsFeed.Create(_Content, "reward", new Rect(3f, _Content.RectInLCS.yMax - 37f, 0f, 30f), new RewardDescription() { Chips = (long)Info.CollectionInfo.Reward});
		}
		else if (inProgress)
		{
			UIText.Create(_Content, "progress_text", new Rect(8f, 120f, 115f, 44f), Language.Get("NEWS_FEED_COLLECTIONS_PROGRESS"), UIRender.GetStyle("news_feed_reward_text"));
			
			// x moves past each group's icons (34 per icon) and then past its count text plus 12,
			// so all groups form one left-to-right row starting at 130.
			float x = 130f;
			UIStyle textStyle = UIRender.GetStyle("news_feed_collections_progress_text");
			
			foreach (CardSuiteGroupType group in CollectionManager.Instance.GetSuiteGroupsByType(Info.CollectionInfo.Type))
			{
				UIStyle[] iconStyles = GetCardSuiteIconStyles(group);
				
				// The count reads as held/required, for example "3/5".
				string text = Info.Collection.GetCount(group) + "/" + Info.CollectionInfo.Required;
				float width = textStyle.CalcScreenWidth(text);
				
				foreach (UIStyle iconStyle in iconStyles)
				{
					UIImage.Create(_Content, "suite_group_" + group + "_icon", new Rect(x, _Content.RectInLCS.yMax - 30f - 7f, 30f, 30f), iconStyle, false);
					x += 34f;
				}
				
				UIText.Create(_Content, "suite_group_" + group + "_text", new Rect(x, _Content.RectInLCS.yMax - 30f - 7f, width, 30f), text, textStyle);
				x += width + 12f;
			}
		}
	}
	
	void Create(Rect _Rect, NewsFeed.CollectionsCategory.Wrapper _Item)
	{
		Info = _Item;
		Create(_Rect, ServerEventType.Collections);
	}
	
	void OpenCollections()
	{
		CollectionManager.Instance.OpenCollections();
		StatisticManager.LogUIButtonClick("newsfeed_collections_open_collections_button");
	}
	
	/// <summary>
	/// Maps a suit group to the icons drawn before its count: ALL gives four, RED and BLACK give
	/// two each, and each single suit gives one. Any other value returns null.
	/// </summary>
	UIStyle[] GetCardSuiteIconStyles(CardSuiteGroupType _GroupType)
	{
		switch (_GroupType)
		{
		case CardSuiteGroupType.ALL:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_spades"), UIRender.GetStyle("news_feed_suite_hearts"), UIRender.GetStyle("news_feed_suite_clubs"), UIRender.GetStyle("news_feed_suite_diamonds")
			};

		case CardSuiteGroupType.RED:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_hearts"), UIRender.GetStyle("news_feed_suite_diamonds")
			};

		case CardSuiteGroupType.BLACK:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_spades"), UIRender.GetStyle("news_feed_suite_clubs")
			};

		case CardSuiteGroupType.SPADES:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_spades")
			};

		case CardSuiteGroupType.CLUBS:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_clubs")
			};

		case CardSuiteGroupType.HEARTS:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_hearts")
			};

		case CardSuiteGroupType.DIAMONDS:
			return new[]
			{
				UIRender.GetStyle("news_feed_suite_diamonds")
			};
		}
		
		return null;
	}

	private TimeSpan GetTimeUntilBuilt()
	{
		// The remaining time is BuildTime minus progress, read as milliseconds. For example, 90000
		// minus 30000 shows 60 seconds. Outside Building the clock gets zero.
		if (Info.Collection.State == CollectionState.Building)
		{
			return TimeSpan.FromMilliseconds(Info.CollectionInfo.BuildTime - Info.Collection.GetProgress());
		}
		
		return TimeSpan.Zero;
	}
}
