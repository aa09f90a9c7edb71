/*
 * Builds the collection flag banner: a right flag with suit icons, build progress and name; a top
 * reward flag; a crown title with state text; a left flag; and a movable card stack with glows, a
 * wreath and stars. Create registers each state-specific node under one or more CollectionState
 * values through SettingToState. UpdateState then shows the nodes of the current state and hides
 * the rest. Update refreshes the build progress bar every frame while it is visible. The
 * StarAnimation property starts and stops the star coroutine, UpdateState always switches it off,
 * and SetTarget forwards a position to the moving card node.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class UICollectionFlagNew : UINode
{
	[AnimationProperty("StarAnimation"), SerializeField]
	private bool m_StarAnimation;
    /// <summary>
    /// Setting the same value does nothing. Turning it off stops every coroutine on this behaviour,
    /// and turning it on starts a fresh StarsAnimation.
    /// </summary>
    public bool StarAnimation
    {
        get
        {
            return m_StarAnimation;
        }
        set
        {
            if (m_StarAnimation == value)
            {
                return;
            }
            if (m_StarAnimation)
            {
                StopAllCoroutines();
            }
            m_StarAnimation = value;
            if (m_StarAnimation)
            {
                StartCoroutine(StarsAnimation());
            }
        }
    }
	/// <summary>
	/// Twenty stars are created, and each burst lights a run of 2 to 9 of them.
	/// </summary>
	private const int STAR_RATE = 10;
	private UIProgressBar m_TimeProgressBar;
	private UIImage m_ProgressGlow;
	private UIMoveAnimationNode m_MovingNode;
	private UINode m_StarsRoot;
	private Collection m_Collection;
	private CollectionInfo m_CollectionInfo;
	/// <summary>
	/// Maps each state to the nodes visible in it. A node may appear under several states; the icon
	/// image, for example, is listed under three.
	/// </summary>
	private Dictionary<CollectionState, List<UINode>> m_GroupByState = new Dictionary<CollectionState, List<UINode>> ();
	public static UICollectionFlagNew Create(UINode _Group, string _ID, Rect _Rect, Collection _Collection)
    {
		UICollectionFlagNew newComponent = UITools.CreateObject<UICollectionFlagNew>(_Group, _ID);
        newComponent.Create(_Rect, _Collection);
        return newComponent;
    }
	/// <summary>
	/// Nodes from other states are hidden first and the current state's nodes are shown second.
	/// This order keeps a node that is listed under both the current state and another one visible.
	/// </summary>
	public void UpdateState(Collection _Collection)
    {
		m_Collection = _Collection;
		m_CollectionInfo = CollectionManager.Instance.GetCollectionInfo(m_Collection.TypeID);
		foreach(var each in m_GroupByState)
		{
			if(each.Value == null || each.Key == _Collection.State)
			{
				continue;
			}
			for(int i = 0; i < each.Value.Count; i++)
			{
				// Entries that fail IsNotNULL are skipped.
				if(each.Value[i].IsNotNULL())
				{
					each.Value[i].gameObject.SetActive(false);
				}
			}
		}
		if(m_GroupByState.ContainsKey(_Collection.State) && m_GroupByState[_Collection.State] != null)
		{
			List<UINode> nodes = m_GroupByState[_Collection.State];
			for(int i = 0; i < nodes.Count; i++)
			{
				if(nodes[i].IsNotNULL())
				{
					nodes[i].gameObject.SetActive(true);
				}
			}
		}
        // Any running star animation is stopped on every state change.
        StarAnimation = false;
	}
	public void SetTarget(Vector2 _Position)
    {
        if (m_MovingNode.IsNotNULL())
        {
            m_MovingNode.Target = _Position;
        }
	}
	private void Update()
    {
		if(m_TimeProgressBar.IsNotNULL() && m_TimeProgressBar.gameObject.activeInHierarchy)
		{
			// The fill is elapsed progress divided by BuildTime, so it is refreshed every frame
			// only while the bar is active in the hierarchy.
			m_TimeProgressBar.Progress = m_Collection.GetProgress() / (float)m_CollectionInfo.BuildTime;
			if(m_ProgressGlow.IsNotNULL())
			{
				// The glow's x offset follows the bar's ProgressWidth while its y offset is kept.
				m_ProgressGlow.Offset = new Vector2(m_TimeProgressBar.ProgressWidth, m_ProgressGlow.Offset.y);
			}
		}
	}
	private void Create(Rect _Rect, Collection _Collection)
    {
        base.Create(_Rect);

		m_Collection = _Collection;
		m_CollectionInfo = CollectionManager.Instance.GetCollectionInfo(m_Collection.TypeID);

		// The flag, top-flag, left-flag, crown and reward styles are all picked by collection
		// type, with UIStyle.none for types not listed.
		UIStyle flagRightStyle = GetRightFlagMainStyle(m_CollectionInfo.Type);
		UIStyle flagLeftStyle = GetLeftFlagStyle(m_CollectionInfo.Type);
		UIStyle flagRightBackStyle = UIRender.GetStyle("collection_flag_back");
		UIStyle flagRightTopStyle = GetRightFlagTopStyle(m_CollectionInfo.Type);
		UIStyle flagIconStyle = UIRender.GetStyle("collection_flag_suites_icons");
		UIStyle flagNameStyle = UIRender.GetStyle("collection_flag_name_text");

		Rect flagRect = new Rect(122, 100, 358, flagRightStyle.SpriteSize.height);
		// The back strip is anchored at a zero-size point near the flag's right end. Its rect then
		// extends from -108 to +32 around that point and is rotated 60 degrees about it.
		UIImage back = UIImage.Create(this, "anim_right_flag_back", new Rect(flagRect.xMax - 13, flagRect.y + 10, 0,0), flagRightBackStyle, true);
		back.RectInLCS = new Rect(-108, back.RectInLCS.y, 140, flagRightBackStyle.SpriteSize.height);
		back.transform.rotation = Quaternion.Euler(0, 0, 60);

		// 50 is trimmed on the left and 64 on the right of the flag for its icons, progress bar
		// and name.
		RectOffset flagPadding = new RectOffset(50, 64, 0, 0);
		UINode rightFlag = UINode.Create(this, "anim_right_flag_main", flagRect);
		UIImage.Create(rightFlag, "anim_right_flag_main_bg", rightFlag.RectInLCS, flagRightStyle, true);
		UIImage iconImage = UIImage.Create(rightFlag, "anim_right_flag_main_suites_icons", flagPadding.Remove(new Rect(rightFlag.RectInLCS.x, rightFlag.RectInLCS.y + (rightFlag.RectInLCS.height - flagIconStyle.SpriteSize.height) / 2, rightFlag.RectInLCS.width, flagIconStyle.SpriteSize.height)), flagIconStyle);
		// The suit icons show while collecting, once collected and during building.
		SettingToState(iconImage, CollectionState.Collecting, CollectionState.Collected, CollectionState.Building);

		UIStyle progressbarStyle = UIRender.GetStyle("collection_building_progress");
		// The bar is inset 46 on each side and then by the padding. On the 358-wide flag this
		// leaves 358 - 92 - 114 = 152, starting 96 from the left.
		UINode progressbarRoot = UINode.Create(rightFlag, "anim_right_flag_main_progress", flagPadding.Remove(new Rect(rightFlag.RectInLCS.x + 46, rightFlag.RectInLCS.y + (rightFlag.RectInLCS.height - progressbarStyle.SpriteSize.height) / 2, rightFlag.RectInLCS.width - 46 * 2, progressbarStyle.SpriteSize.height)));
		SettingToState(progressbarRoot, CollectionState.Building);
		m_TimeProgressBar = UIProgressBar.Create(progressbarRoot, "anim_right_flag_main_progress", progressbarRoot.RectInLCS, m_Collection.GetProgress() / (float)m_CollectionInfo.BuildTime, progressbarStyle, UIRender.GetStyle("collection_building_progress_bg"), progressbarStyle.SpriteSize.height);
		UIImage.Create(progressbarRoot, "anim_right_flag_main_progress_frame", progressbarRoot.RectInLCS, UIRender.GetStyle(@"collection_building_progress_frame"));
		UIStyle glowStyle = UIRender.GetStyle("collection_building_progress_glow");
		// The glow starts at the bar's current fill edge, vertically centred, and its rect is
		// re-centred on that point in the next line.
		m_ProgressGlow = UIImage.Create(progressbarRoot, "anim_progress_glow", new Rect(m_TimeProgressBar.RectInLCS.x + m_TimeProgressBar.Progress * m_TimeProgressBar.RectInLCS.width, m_TimeProgressBar.RectInLCS.y + m_TimeProgressBar.RectInLCS.height / 2, 0, 0), glowStyle);
		m_ProgressGlow.RectInLCS = new Rect(-glowStyle.SpriteSize.width / 2, -glowStyle.SpriteSize.height / 2, glowStyle.SpriteSize.width, glowStyle.SpriteSize.height);
		UIText text = UIText.Create(rightFlag, "anim_right_flag_main_name", flagPadding.Remove(rightFlag.RectInLCS), GetCollectionValueName(m_CollectionInfo.Value), flagNameStyle);
		SettingToState(text, CollectionState.Collecting, CollectionState.Collected);
		//right_top
		UINode rightFlagTop = UINode.Create(this, "anim_right_flag_top", new Rect(380, 2, 210, flagRightTopStyle.SpriteSize.height));
		UIImage.Create(rightFlagTop, "anim_right_flag_top_bg", rightFlagTop.RectInLCS, flagRightTopStyle, true);
		UINode rightFlagTopText = UINode.Create(rightFlagTop, "anim_right_flag_top_text", rightFlagTop.RectInLCS, true);
		// The label is trimmed 46 from the bottom and the amount 26 from the top, which stacks the
		// reward label above the amount.
		UIText.Create(rightFlagTopText, "reward", new RectOffset(0, 0, 0, 46).Remove(rightFlagTopText.RectInLCS), Language.Get("COLLECTION_REWARD").ToUpperInvariant(), GetRewardTextStyle(m_CollectionInfo.Type));
		UIText.Create(rightFlagTopText, "reward_amount", new RectOffset(0, 0, 26, 0).Remove(rightFlagTopText.RectInLCS), Utility.ToDisplayCurrencyString(m_CollectionInfo.Reward, true), GetRewardAmountStyle(m_CollectionInfo.Type));
		// The 208-wide description column is centred inside the padded right-flag rect, measured
		// in this node's space through Rect, and spans this node's full height.
		UINode desc = UINode.Create(this, "anim_text_desc_root", new Rect(flagPadding.Remove(rightFlag.Rect).x + (flagPadding.Remove(rightFlag.Rect).width - 208) / 2, 0, 208, this.RectInLCS.height), true);
		UIStyle crownStyle = GetCrownStyle(m_CollectionInfo.Type);
		UINode titleWithCrown = UINode.Create(desc, "anim_crown_title", new Rect(desc.RectInLCS.x, desc.RectInLCS.y - 10, desc.RectInLCS.width, 110), true);
		UIImage.Create(titleWithCrown, "crown", new Rect(titleWithCrown.RectInLCS.x + (titleWithCrown.RectInLCS.width - crownStyle.SpriteSize.width) / 2, titleWithCrown.RectInLCS.y - 2, crownStyle.SpriteSize.width, crownStyle.SpriteSize.height), crownStyle);
		UIText.Create(titleWithCrown, "title", new Rect(titleWithCrown.RectInLCS.x, titleWithCrown.RectInLCS.y + 82, titleWithCrown.RectInLCS.width, 28), ExtensionCollectionType.GetTypeName(m_CollectionInfo.Type, true).ToUpperInvariant(), UIRender.GetStyle("collection_flag_title"));

		//text
		UINode descText = UINode.Create(desc, "anim_descr", new Rect(desc.RectInLCS.x, desc.RectInLCS.y + 160, desc.RectInLCS.width, desc.RectInLCS.height - 158), true);
		UINode commonDescText = UINode.Create(descText, "anim_collection_descr_text", descText.RectInLCS);
		UIText.Create(commonDescText, "title", new RectOffset(0, 0, 0, 36).Remove(commonDescText.RectInLCS), Language.Get("COLLECTION_WIN_TO_COLLECT_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_decription_title"));
		UIText.Create(commonDescText, "text", new RectOffset(0, 0, 36, 0).Remove(commonDescText.RectInLCS), GetCollectionSuiteGroupsTitle(m_CollectionInfo.Type), UIRender.GetStyle("collection_decription_text"));
		SettingToState(commonDescText, CollectionState.Collecting);
		UIText collectedText = UIText.Create(descText, "anim_collected_text_green", descText.RectInLCS, Language.Get("COLLECTION_CARDS_COLLECTED_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_collected_text_green"));
		SettingToState(collectedText, CollectionState.Collected);
		UIText collectingText = UIText.Create(descText, "anim_collecting_text", descText.RectInLCS, Language.Get("COLLECTION_BUILDING_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_collecting_label"));
		SettingToState(collectingText, CollectionState.Building);
		UIText completeText = UIText.Create(descText, "anim_completed_text", descText.RectInLCS, Language.Get("COLLECTION_BUILT_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_completed_text"));
		SettingToState(completeText, CollectionState.Built);

		//left_flag
		Rect leftFlagRect = new Rect(-290, 100, 390, flagLeftStyle.SpriteSize.height);
		// The left flag is anchored at its right edge, x = 100. The next line extends its rect 390
		// to the left of that point.
		UINode leftFlag = UINode.Create(this, "anim_left_flag", new Rect(leftFlagRect.xMax, leftFlagRect.y, 0, 0));
		leftFlag.RectInLCS = new Rect(-leftFlagRect.width, leftFlag.RectInLCS.y, leftFlagRect.width, leftFlagRect.height);
		UIImage.Create(leftFlag, "anim_left_flag_image", leftFlag.RectInLCS, flagLeftStyle, true);
		UINode titleRoot = UINode.Create(leftFlag, "anim_left_flag_suites_title_root", new RectOffset(44, 84, 0, 0).Remove(leftFlag.RectInLCS));
		UIImage.Create(titleRoot, "anim_left_flag_suites_icons", new Rect(titleRoot.RectInLCS.x, titleRoot.RectInLCS.y + (titleRoot.RectInLCS.height - flagIconStyle.SpriteSize.height) / 2, titleRoot.RectInLCS.width, flagIconStyle.SpriteSize.height), flagIconStyle);
		UIText.Create(titleRoot, "anim_left_flag_name", titleRoot.RectInLCS, GetCollectionValueName(m_CollectionInfo.Value), flagNameStyle);
		// The left flag is shown only once the collection is built.
		SettingToState(leftFlag, CollectionState.Built);

		//cards
		UIStyle cardStyle = ExtensionCollectionType.GetCardStyle(m_CollectionInfo.Type);
		m_MovingNode = UIMoveAnimationNode.Create(this, "anim_cards_root", new Rect(0, 18, cardStyle.SpriteSize.width, cardStyle.SpriteSize.height), true);
		// Moving is enabled on the card root and on both cards, so SetTarget's target can drive
		// them.
		m_MovingNode.EnableAttribute(UIAttributeMoving.ID, true);
		UINode glowsRoot = UINode.Create(m_MovingNode, "anim_glows_root", m_MovingNode.RectInLCS, false);
		// The glows show only during building, and the wreath only when built.
		SettingToState(glowsRoot, CollectionState.Building);
		UIImage.Create(glowsRoot, "anim_glow_1", new Rect(glowsRoot.RectInLCS.center.x, glowsRoot.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_1")).RectInLCS = m_MovingNode.RectInLCS;
		UIImage.Create(glowsRoot, "anim_glow_2", new Rect(glowsRoot.RectInLCS.center.x, glowsRoot.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_2")).RectInLCS = m_MovingNode.RectInLCS;
		UIImage.Create(glowsRoot, "anim_glow_3", new Rect(glowsRoot.RectInLCS.center.x, glowsRoot.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_2")).RectInLCS = m_MovingNode.RectInLCS;
		UIImage wreath = UIImage.Create(m_MovingNode, "anim_wreath", new Rect(m_MovingNode.RectInLCS.center.x, m_MovingNode.RectInLCS.center.y, 0, 0), ExtensionCollectionType.GetWreathStyle(m_CollectionInfo.Type));
		wreath.RectInLCS = m_MovingNode.RectInLCS;
		SettingToState(wreath, CollectionState.Built);
		UIImage cardBG = UIImage.Create(m_MovingNode, "anim_background_card", new Rect(m_MovingNode.RectInLCS.center.x + 5, m_MovingNode.RectInLCS.center.y - 1, 0, 0), cardStyle);
		cardBG.RectInLCS = m_MovingNode.RectInLCS;
		cardBG.transform.rotation = Quaternion.Euler(0, 0, 10);
		cardBG.EnableAttribute(UIAttributeMoving.ID, true);
		UILabel cardFG = UILabel.Create(m_MovingNode, "anim_foreground_card", new Rect(m_MovingNode.RectInLCS.center.x, m_MovingNode.RectInLCS.center.y, 0, 0), ExtensionCardValue.GetShortName(m_CollectionInfo.Value), cardStyle);
		cardFG.RectInLCS = m_MovingNode.RectInLCS;
		cardFG.EnableAttribute(UIAttributeMoving.ID, true);
		//star_anim
		m_StarsRoot = UINode.Create(cardFG, "stars_root", new RectOffset(44, 50, 28, 36).Remove(cardFG.RectInLCS));

		// This must run after every SettingToState call, so the initial visibility matches the
		// collection's state.
		UpdateState(m_Collection);
	}
	/// <summary>
	/// Creates a state's list on first use and appends the node without checking for duplicates.
	/// </summary>
	private void SettingToState(UINode _Group, params CollectionState[] _States)
	{
		foreach(var each in _States)
		{
			if(!m_GroupByState.ContainsKey(each))
			{
				m_GroupByState.Add(each, new List<UINode>());
			}
			m_GroupByState[each].Add(_Group);
		}
	}
	/// <summary>
	/// Runs until StopAllCoroutines is called from the StarAnimation setter. It rebuilds the stars
	/// each time it starts, so a restart never reuses old stars.
	/// </summary>
	private IEnumerator StarsAnimation()
	{
		if(m_StarsRoot.IsNULL())
		{
			yield break;
		}
		float showTime = 1.0f;
		m_StarsRoot.RemoveAllNodes();
		UIStyle style = UIRender.GetStyle("collection_star");
		List<UIWinStar> stars = new List<UIWinStar>();
		for(int i = 0; i < (STAR_RATE * 2); i++)
		{
			// Integer Random.Range excludes its maximum, so the scale falls between 0.50 and 0.99.
			float scale = UnityEngine.Random.Range(50, 100) / 100.0f;
			UIWinStar star = UIWinStar.Create(m_StarsRoot, "star", m_StarsRoot.RectInLCS, new UISize(style.SpriteSize.width * scale, style.SpriteSize.height * scale), 0.1f, style, showTime);
			stars.Add(star);
		}
		while(true)
		{
			// count is 2 to 9. With count 5, for instance, start is 0 to 14, and stars start
			// through start + 4 are lit.
			int count = UnityEngine.Random.Range(2, STAR_RATE);
			int start = UnityEngine.Random.Range(0, STAR_RATE * 2 - count);
			for(int i = start; i < start + count; i++)
			{
				// Each lit star waits 0 to 0.99 of showTime before animating. A new burst begins
				// every 2 seconds.
				float delay = showTime * UnityEngine.Random.Range(0, 100) / 100.0f;
				stars[i].StartAnimation(delay);
			}
			yield return new WaitForSeconds(2 * showTime);
		}
	}
	private UIStyle GetRewardTextStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_reward_text_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_reward_text_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_reward_text_gold");
        }
		return UIStyle.none;
	}
	private UIStyle GetRewardAmountStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_reward_text_amount_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_reward_text_amount_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_reward_text_amount_gold");
        }
		return UIStyle.none;
	}
	private UIStyle GetLeftFlagStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_flag_left_bg_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_flag_left_bg_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_flag_left_bg_gold");
        }
		return UIStyle.none;
	}
	private UIStyle GetRightFlagMainStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_flag_right_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_flag_right_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_flag_right_gold");
        }
		return UIStyle.none;
	}
	private UIStyle GetRightFlagTopStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_flag_right_top_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_flag_right_top_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_flag_right_top_gold");
        }
		return UIStyle.none;
	}
	private UIStyle GetCrownStyle(CollectionType _Type)
	{
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				return UIRender.GetStyle(@"collection_crown_bronze");

	        case CollectionType.SILVER:
	            return UIRender.GetStyle(@"collection_crown_silver");

	        case CollectionType.GOLD:
	            return UIRender.GetStyle(@"collection_crown_gold");
        }
		return UIStyle.none;
	}
	private string GetCollectionValueName(CardValue _Value)
	{
		// The long card name is upper-cased for the flag text.
		return ExtensionCardValue.GetLongName(_Value).ToUpperInvariant();
	}
	private string GetCollectionSuiteGroupsTitle(CollectionType _Type)
	{
		string groups = string.Empty;
		switch (_Type) 
		{
	        case CollectionType.BRONZE:
				groups = Language.Get("COLLECTION_CARD_SUITES_GROUP_BRONZE");
				break;

	        case CollectionType.SILVER:
	            groups = Language.Get("COLLECTION_CARD_SUITES_GROUP_SILVER");
				break;

	        case CollectionType.GOLD:
	            groups = Language.Get("COLLECTION_CARD_SUITES_GROUP_GOLD");
				break;
        }
		// Types not listed give an empty string, which is upper-cased unchanged.
		return groups.ToUpperInvariant();
	}
}
