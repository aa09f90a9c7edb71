/*
 * Builds a centred horizontal row of progress cards for one collection, one card per suit group
 * that the collection's type defines. Create stores the collection, looks up its CollectionInfo by
 * TypeID and then calls UpdateView. UpdateView lays out the row and hands each group to
 * CreateCardView, which draws a title, a card face for the collection's value, an optional green
 * frame, a progress bar and a count label. GetGroupTitle and GetCardSuiteStyle map a suit group to
 * its localized title and its card style.
 */
using UnityEngine;
using System.Linq;

public class UICollectionCards : UINode 
{
	private Collection m_Collection;
	private CollectionInfo m_CollectionInfo;
	public static UICollectionCards Create(UINode _Group, string _ID, Rect _Rect, Collection _Collection)
    {
		UICollectionCards newComponent = UITools.CreateObject<UICollectionCards>(_Group, _ID);
        newComponent.Create(_Rect, _Collection);
        return newComponent;
    }
	private void Create(Rect _Rect, Collection _Collection)
    {
		base.Create(_Rect);

		OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_Collection = _Collection;
		// The info must be fetched before UpdateView, which reads its Type, Value and Required.
		m_CollectionInfo = CollectionManager.Instance.GetCollectionInfo(m_Collection.TypeID);
		UpdateView();
    }
	private void UpdateView()
	{
		CardSuiteGroupType[] suiteTypes = CollectionManager.Instance.GetSuiteGroupsByType(m_CollectionInfo.Type);
		int cardCount = suiteTypes.Length;
		UISize cardSize = new UISize(98, 210);
		// The gap between cards is whatever width is left over, spread over the cardCount - 1 gaps
		// and capped at 42. For example, a width of 600 with 4 cards gives (600 - 392) / 3 ≈ 69.3,
		// which is capped to 42.
		float space = Mathf.Min((RectInLCS.width - cardCount * cardSize.width) / (cardCount - 1), 42.0f);
		float cardsWidth = cardCount * cardSize.width + (cardCount - 1) * space;
		// Centres the row: with the numbers above, cardsWidth = 392 + 126 = 518 and x starts at
		// (600 - 518) / 2 = 41.
		float x = (RectInLCS.width - cardsWidth) / 2;
		for(int i = 0; i < suiteTypes.Length; i++)
		{
			// Each card gets its own wrapper node, snapped to a whole pixel on x and centred
			// vertically in the 210-high slot.
			UINode root = UINode.Create(this, "card_root", new Rect(Mathf.Floor(x), (RectInLCS.height - cardSize.height) / 2, cardSize.width, cardSize.height));
			CardSuiteGroupType suiteType = suiteTypes[i];
			// The index suffix gives every card view a distinct ID under its wrapper.
			CreateCardView(root, "anim_Card" + i, root.RectInLCS, m_CollectionInfo.Value, suiteType, m_Collection.GetCount(suiteType), m_CollectionInfo.Required);
			x += cardSize.width + space;
		}
	}
	private void CreateCardView(UINode _Group, string _ID, Rect _Rect, CardValue _CardValue, CardSuiteGroupType _GroupType, int _Count, int _Required)
	{
		UINode root = (UINode) UINode.Create(_Group, _ID, _Rect, true);
		string title = GetGroupTitle(_GroupType).ToUpperInvariant();
		UIStyle titleStyle = UIRender.GetStyle(@"collection_card_group_title");
		UIText.Create(root, "anim_title", new Rect(root.RectInLCS.x, root.RectInLCS.y, root.RectInLCS.width, 28.0f), title, titleStyle);
		// The 96x124 card face is centred horizontally and starts 36 below the top, which leaves
		// room for the 28-high title.
		Rect cardRect = new Rect(root.RectInLCS.x + (root.RectInLCS.width - 96) / 2, root.RectInLCS.y + 36,  96, 124);
		// The green frame is added only when the count is exactly equal to the required amount.
		if(_Count == _Required)
		{
			UIStyle cardStyle = UIRender.GetStyle(@"collection_card_frame_green");
			// The style's padding enlarges the frame rect so that it surrounds the card face.
			UIImage.Create(root, "anim_shadow", cardStyle.Padding.Add(cardRect), cardStyle);
		}
		UILabel cardName = UILabel.Create(root, "anim_card", new Rect(cardRect.center.x, cardRect.center.y, cardRect.width, cardRect.height), ExtensionCardValue.GetShortName(_CardValue), GetCardSuiteStyle(_GroupType));
		// The label is placed at the card's centre and its local rect is then re-centred on its
		// own origin, so its content sits around that point.
		cardName.RectInLCS = new Rect(-cardRect.width / 2f, -cardRect.height / 2f, cardRect.width, cardRect.height);
		UIStyle progressbarStyle = UIRender.GetStyle("collection_card_progress");
		UINode progressbarRoot = UINode.Create(root, "anim_progressbar", new Rect(root.RectInLCS.x + (root.RectInLCS.width - 82) / 2, cardRect.yMax + 10, 82.0f, progressbarStyle.SpriteSize.height));
		// The fill fraction is count / required; for example, 3 of 5 gives 0.6.
		UIProgressBar progressbar = UIProgressBar.Create(progressbarRoot, "progressbar", progressbarRoot.RectInLCS, _Count / (float)_Required, progressbarStyle, UIRender.GetStyle("collection_card_progress_bg"), progressbarStyle.SpriteSize.height);
		UIImage.Create(progressbarRoot, "progressbar_frame", progressbarRoot.RectInLCS, UIRender.GetStyle(@"collection_card_progress_frame"));
		UIStyle progressLabelStyle = UIRender.GetStyle(@"collection_card_progress_label");
		// The label text comes from a format key filled with the count and the required amount.
		UIText.Create(root, "anim_progress_label", new Rect(root.RectInLCS.x,  cardRect.yMax + 22, root.RectInLCS.width, 34.0f), Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", _Count, _Required), progressLabelStyle);
	}
	private string GetGroupTitle(CardSuiteGroupType _GroupType)
	{
		switch (_GroupType) 
		{
	        case CardSuiteGroupType.ALL:
				return Language.Get("COLLECTION_GROUP_TITLE_ALL");

	        case CardSuiteGroupType.RED:
	            return Language.Get("COLLECTION_GROUP_TITLE_RED");

	        case CardSuiteGroupType.BLACK:
	            return Language.Get("COLLECTION_GROUP_TITLE_BLACK");

	        case CardSuiteGroupType.SPADES:
	            return Language.Get("COLLECTION_GROUP_TITLE_SPADES");

	        case CardSuiteGroupType.CLUBS:
				return Language.Get("COLLECTION_GROUP_TITLE_CLUBS");

	        case CardSuiteGroupType.HEARTS:
				return Language.Get("COLLECTION_GROUP_TITLE_HEARTS");

	        case CardSuiteGroupType.DIAMONDS:
				return Language.Get("COLLECTION_GROUP_TITLE_DIAMONDS");
        }
		// Any group not listed above gets an empty title.
		return string.Empty;
	}
	private UIStyle GetCardSuiteStyle(CardSuiteGroupType _GroupType)
	{
		switch (_GroupType) 
		{
	        case CardSuiteGroupType.ALL:
				return UIRender.GetStyle(@"collection_card_suite_group_all");

	        case CardSuiteGroupType.RED:
	            return UIRender.GetStyle(@"collection_card_suite_group_red");

	        case CardSuiteGroupType.BLACK:
	            return UIRender.GetStyle(@"collection_card_suite_group_black");

	        case CardSuiteGroupType.SPADES:
	            return UIRender.GetStyle(@"collection_card_suite_group_spades");

	        case CardSuiteGroupType.CLUBS:
				return UIRender.GetStyle(@"collection_card_suite_group_clubs");

	        case CardSuiteGroupType.HEARTS:
				return UIRender.GetStyle(@"collection_card_suite_group_hearts");

	        case CardSuiteGroupType.DIAMONDS:
				return UIRender.GetStyle(@"collection_card_suite_group_diamonds");
        }
		// Any group not listed above gets a null style.
		return null;
	}
}
