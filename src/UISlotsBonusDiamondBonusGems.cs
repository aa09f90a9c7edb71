/*
 * Runs a gem conveyor bonus. A locked horizontal circular list holds one container per slot, each
 * with a randomly chosen gem. Update steps the centred slot every 1.5 s while no reward has been
 * applied yet or the latest reward still has reveals. Each step swaps a new gem into the slot half
 * a loop away from the centre. CreateView must run its steps in order: the scroll sets m_ItemsNode
 * and m_ItemsCount, the containers need both, and the items need the containers. The Payout and
 * Fails setters keep the header labels in sync with ApplyReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISlotsBonusDiamondBonusGems : UISlotsBonusConveyer
{
	private const float			INFO_PANEL_HEIGHT	= 85f;
    private const int			ITEM_PADDING		= 30;
    private const float			ITEM_WIDTH			= 260f;
    private const float			RECENTER_TIMEOUT	= 1.5f;
    private const int			ADDITIONAL_ITEMS_COUNT	= 3;
    
    private long        m_Payout;
    private int         m_Fails;
   
	/// <summary>
	/// Number of slots in the loop: visible slots plus ADDITIONAL_ITEMS_COUNT. For example, a width
	/// of 1280 gives floor(4.92) + 3 = 7.
	/// </summary>
	private int		    m_ItemsCount;
    private int			m_CenteredItem;
    /// <summary>
    /// Time.time before which Update does not advance the conveyor again.
    /// </summary>
    private float		m_RecenterTime;
    
    private UIDraggable     m_ItemsNode;
    private UIText          m_FailsLabel;
    private UISlotsAmount   m_PayoutLabel;
	private UINode[]	    m_Containers;
	
	//-----------------------------------------------------
	// Auxiliary properties

	private long
	Payout
	{
        get 
        {
            return m_Payout;
        }
		set
		{
            m_Payout = value;
            // The label is built later by the content coroutine, so setting the value before then
            // only stores it, and the label takes the stored value when it is created.
            if (m_PayoutLabel.IsNotNULL())
            {
                m_PayoutLabel.SetAmount(m_Payout, true);
            }
		}
	}
	
	private int
	Fails
	{
        get 
        {
            return m_Fails;
        }
		set
		{
            m_Fails = value;
            if (m_FailsLabel.IsNotNULL())
            {
                m_FailsLabel.Text = m_Fails.ToString();
            }
		}
    }

    protected override float 
    FinishDelay
    {
        get
        {
            return 2.0f;
        }
    }
	
	//-----------------------------------------------------
	// Auxiliary inherited functions
	
	void
	Update()
	{
		// Does nothing until the timeout passes, while there are no reward infos, or once
		// LastRewardInfoIndex has moved past the last entry.
		if (Time.time < m_RecenterTime ||
            RewardInfos == null || RewardInfos.Length <= LastRewardInfoIndex)
		{
			return;
		}
		
		// A negative index means no reward has been applied yet. Otherwise the conveyor keeps
		// moving only while the latest reward still has reveals left.
		if (LastRewardInfoIndex < 0 || RewardInfos[LastRewardInfoIndex].Reveals > 0)
		{
			m_RecenterTime = Time.time + RECENTER_TIMEOUT;

            // Wraps around the loop; with 7 slots, 6 advances to 0.
            m_CenteredItem = (m_CenteredItem + 1) % m_ItemsCount;
            
            if (m_ItemsNode.IsNotNULL())
            {
                m_ItemsNode.Recenter(m_CenteredItem);
            }
            
            // Picks the slot half a loop away from the new centre. With 7 slots and centre 3, that
            // is (3 + 3) % 7 = 6, and its gem is replaced with a new random one.
            int containerIndex = (m_CenteredItem + m_ItemsCount / 2) % m_ItemsCount;
			
			CreateItem(containerIndex);
		}
	}
	
	//-----------------------------------------------------
	// Overriden functions

	public override void
	CreateContent(UINode _Group, Action _OnContentCreated = null)
	{
		// The base CreateContent, and with it the caller's callback, runs only when the coroutine
		// reaches its end, after the header panels are open.
		StartCoroutine(CreateContentCoroutine(_Group, () => { base.CreateContent(_Group, _OnContentCreated); }));
	}

	protected override void
    CreateView()
    {
        // Both are set through the setters, which skip label updates while the labels do not exist
        // yet.
        Fails = (BonusArgs as SlotsDiamondBonusRoundEventArgs).GemsFailConut;
        Payout = BonusArgs.InitialPayout;
		
		CreateBackground();
		CreateShowсase();
    	CreateScroll();
    	CreateContainers();
    	CreateItems();

        // Starts centred on slot 0, the default value of m_CenteredItem.
        m_ItemsNode.Recenter(m_CenteredItem, true);
	}
	
	private void
	CreateBackground()
	{
		var backgroundSprite = ResourceManager.LoadSprite("Backgrounds/diamond_rush_main_background", "diamond_bonus_background");
		if (backgroundSprite != null)
		{
			UISpriteImage.Create(this, "background", UICamera.ScreenRectOffset.Add(RectInLCS), 
				backgroundSprite, UIScaleMode.ScaleToFillCrop, UIReflectType.None);
		}
	}
	
	private void
	CreateShowсase()
	{
		var showcaseLeftSprite = ResourceManager.LoadSprite("Backgrounds/diamond_rush_bonus_foreground", "showcase_left");
		var showcaseRightSprite = ResourceManager.LoadSprite("Backgrounds/diamond_rush_bonus_foreground", "showcase_right");
		if (showcaseLeftSprite == null || showcaseRightSprite == null)
		{
			return;
		}
		
		var backgroundRectInLCS = UICamera.ScreenRectOffset.Add(RectInLCS);
		
		// The showcase takes the bottom third of the screen rect.
		float 		height = backgroundRectInLCS.height / 3;
		Rect 		rect = new Rect(backgroundRectInLCS.x, backgroundRectInLCS.yMax - height, backgroundRectInLCS.width, height);
		UINode 		container = UINode.Create(this, "showcase", rect);
        container.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        UISize 		showcaseLeftSpriteSize = showcaseLeftSprite.rect.size;
		// Each half is limited to half the container width and to the width that keeps the
		// sprite's aspect at this height. For example, a 400×200 sprite at height 300 wants 600,
		// but a 1000-wide container caps it at 500.
		float 		width = Mathf.Min(container.RectInLCS.width / 2, height * showcaseLeftSpriteSize.Aspect);
		// Converts the on-screen width back into sprite pixels at the height's scale: 500 × 200 /
		// 300 ≈ 333 px, so the sprite is cropped when the width was capped.
		showcaseLeftSpriteSize.width = width * showcaseLeftSpriteSize.height / height;
        // The texture rect starts at the sprite's right edge minus the cropped width, so the left
        // half keeps its inner edge and loses its outer side. All values are normalised by texture
        // size and clamped to 0..1.
        var        imageLeft = UISpriteImage.Create(container, "left",
            new Rect(container.RectInLCS.center.x - width, container.RectInLCS.y, width, height), 
            showcaseLeftSprite, showcaseLeftSpriteSize,
            new Rect(Mathf.Clamp01((showcaseLeftSprite.rect.x + showcaseLeftSprite.rect.width - showcaseLeftSpriteSize.width) / showcaseLeftSprite.texture.width), 
            	Mathf.Clamp01(showcaseLeftSprite.rect.y / showcaseLeftSprite.texture.height), 
            	Mathf.Clamp01(showcaseLeftSpriteSize.width / showcaseLeftSprite.texture.width), 
            	Mathf.Clamp01(showcaseLeftSpriteSize.height / showcaseLeftSprite.texture.height)), 
            	UIScaleMode.ScaleToFillCrop, UIReflectType.None);
        imageLeft.DisablePixelPerfect();

		// It mirrors the left half: it sits right of centre and its texture rect starts at the
		// sprite's left edge, so the inner edge is kept. It reuses the left half's cropped size.
		var 		imageRight = UISpriteImage.Create(container, "right",
		    new Rect(container.RectInLCS.center.x, container.RectInLCS.y, width, height), 
		    showcaseRightSprite, showcaseLeftSpriteSize,
		    new Rect(Mathf.Clamp01(showcaseRightSprite.rect.x / showcaseRightSprite.texture.width), 
		    	Mathf.Clamp01(showcaseRightSprite.rect.y / showcaseRightSprite.texture.height), 
		    	Mathf.Clamp01(showcaseLeftSpriteSize.width / showcaseRightSprite.texture.width), 
		    	Mathf.Clamp01(showcaseLeftSpriteSize.height / showcaseRightSprite.texture.height)), 
		    	UIScaleMode.ScaleToFillCrop, UIReflectType.None);
        imageRight.DisablePixelPerfect();
	}

    private void
    CreateScroll()
    {
        var backgroundRectInLCS = UICamera.ScreenRectOffset.Add(RectInLCS);
        // The scroll area is the middle half of the screen height, at full width.
        var rect = new Rect(0, backgroundRectInLCS.height / 4, backgroundRectInLCS.width, backgroundRectInLCS.height / 2);

        m_ItemsNode = UIDraggable.Create(this, "items", rect, Vector2.right, UIDraggable.DraggableBehavior.None);
        m_ItemsNode.Lock = true;
        m_ItemsNode.Effect = UIDraggable.DragEffect.None;

        // Must be set here, because CreateContainers, CreateItems and the modulo in Update all
        // depend on it.
        m_ItemsCount = Mathf.FloorToInt(m_ItemsNode.RectInLCS.width / ITEM_WIDTH) + ADDITIONAL_ITEMS_COUNT;

        // The circular list is exactly one slot width per slot; 7 slots make it 1820 wide.
        m_ItemsNode.Movable = UICircleList.Create(m_ItemsNode, "movable", 
            new Rect(0.0f, 0.0f, ITEM_WIDTH * m_ItemsCount, m_ItemsNode.RectInLCS.height));
    }

    private void
    CreateContainers()
    {
        if (m_ItemsNode.IsNULL() || m_ItemsCount <= 0)
        {
            return;
        }
        
        m_Containers = new UINode[m_ItemsCount];
        var containerSize = new Vector2(ITEM_WIDTH, m_ItemsNode.Movable.RectInLCS.height);
        for (int i = 0; i < m_ItemsCount; ++i)
        {
            // Slot i sits at x = 260 × i, at the full height of the list.
            m_Containers[i] = UINode.Create(m_ItemsNode.Movable, "container_" + i, 
                new Rect(containerSize.x * i, 0, containerSize.x, containerSize.y));
        }
    }

    private void
    CreateItems()
    {
        if (m_ItemsCount <= 0)
        {
            return;
        }
        
        for (int i = 0; i < m_ItemsCount; ++i)
        {
            CreateItem(i);
        }
    }

    private void
    CreateItem(int _Index)
    {
        if (BonusItems == null || _Index < 0)
        {
            return;
        }

        var container = m_Containers[_Index];
        // Clears the previous gem so a refilled slot holds only the new one.
        container.RemoveAllNodes();
        // Padding of 30 on each side leaves a 200-wide gem. The visual index is 0..4 because the
        // integer Random.Range excludes 5.
        IUISlotsBonusItem item = UISlotsBonusDiamondRushGemsObject.Create(container, 
            new RectOffset(ITEM_PADDING, ITEM_PADDING, 0, 0).Remove(container.RectInLCS),
            UnityEngine.Random.Range(0, 5),
            () =>
            {
                DoSelect(_Index);
                DoFinish();
            });

        if (item != null)
        {
            item.Show();
        }

        // Replacing in place keeps BonusItems indexed like m_Containers. The first pass from
        // CreateItems appends in slot order, so each index lines up.
        if (_Index < BonusItems.Count)
        {
            BonusItems[_Index] = item;
        }
        else
        {
            BonusItems.Add(item);
        }
    }

    private IEnumerator
	CreateContentCoroutine(UINode _Group, Action _OnContentCreated)
	{
    	float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0.0f) + 5;
		// Panels are laid out in the inner screen rect, unlike the background, which uses the
		// offset-expanded rect.
		var rect = UICamera.ScreenRectOffset.Remove(RectInLCS);
    	var group = (_Group ?? this);
    	
    	// The fails panel sits at the left edge and the amount panel at the right, each 250 wide.
    	// The rules panel fills the gap between them: at width 1280 it is 770 wide.
    	var fails = UISlotsBonusInfoDiamondRush.Create(group, "fails", 
    	    new Rect(rect.x + 5, rect.y + verticalOffset, 250, INFO_PANEL_HEIGHT), (_Node, _Rect) =>
    	    {
    	    	var normalStyle = UIRender.GetStyle("slots_diamond_bonus_rules_bottom");
    	    	UIText.Create(_Node, "fails_label", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f), 
                    Language.Get("SLOTS_BONUS_FAKES_LEFT"), normalStyle);
    	        m_FailsLabel = UIText.Create(_Node, "fails_label_count", 
    	            new Rect(_Rect.x, _Rect.y + _Rect.height * 0.4f, _Rect.width, _Rect.height * 0.6f), 
                    Fails.ToString(), UIRender.GetStyle("slots_diamond_bonus_rules_top"));
    	    }, true, 0.7f);
    	
    	var amount = UISlotsBonusInfoDiamondRush.Create(group, "amount", 
    		new Rect(rect.xMax - 255, rect.y + verticalOffset, 250, INFO_PANEL_HEIGHT), (_Node, _Rect) =>
    		{
    			var normalStyle = UIRender.GetStyle("slots_diamond_bonus_rules_bottom");
                UIText.Create(_Node, "rules_label", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f), 
                    Language.Get("SLOTS_BONUS_YOU_WIN"), normalStyle);

                m_PayoutLabel = UISlotsAmount.Create(_Node, "amount_label",
                    new Rect(_Rect.x, _Rect.y + _Rect.height * 0.4f, _Rect.width, _Rect.height * 0.6f), 
                    Payout, UIRender.GetStyle("slots_diamond_bonus_rules_top"), true, true);
    		}, true, 0.7f);
    	
    	var rules = UISlotsBonusInfoDiamondRush.Create(group, "rules", 
    		new Rect(rect.x + 255, rect.y + verticalOffset, rect.width - 510, INFO_PANEL_HEIGHT), (_Node, _Rect) =>
    		{
				UIText.Create(_Node, "rules_label", 
                    new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.6f), 
                    Language.Get("SLOTS_BONUS_DIAMOND_GEMS_RULES"),
                    UIRender.GetStyle("slots_diamond_bonus_rules_top"));
                UIText.Create(_Node, "rules_label", 
					new Rect(_Rect.x, _Rect.y + _Rect.height * 0.6f, _Rect.width, _Rect.height * 0.4f), 
					Language.Get("SLOTS_BONUS_DIAMOND_GEMS_HINT"),
					UIRender.GetStyle("slots_diamond_bonus_rules_bottom"));
			}, false, 0.5f);
    	
		rules.Open();
		
		// The rules banner opens first. The side panels open about 1.2 s later, and only after
		// that does the callback run.
		yield return new WaitForSeconds(0.45f);
		
		yield return new WaitForSeconds(0.75f);
		
		fails.Open();
		amount.Open();

		if (_OnContentCreated != null)
		{
			_OnContentCreated();
		}
	}
	
	protected override void
    ApplyReward(SlotsRewardInfo _RewardInfo)
    {
        // Payouts accumulate, but the fails count is replaced by the reward's value, and becomes 0
        // for rewards that are not gems rewards.
        Payout += _RewardInfo.Payout;
        Fails = (_RewardInfo as SlotsRewardInfoDiamondRushGems) == null 
            ? 0 : (_RewardInfo as SlotsRewardInfoDiamondRushGems).Fails;
    }

    protected override  bool 
    IsGoodGuess(SlotsRewardInfo _RewardInfo)
    {
        return (_RewardInfo != null) && (_RewardInfo.Payout > 0);
    }
}
