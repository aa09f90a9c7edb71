/*
 * Runs a wish bonus where the player picks among shuffled items laid out in three lines beside a
 * genie image. CreateView builds the background and the items first. CreateContent then starts a
 * coroutine that seeds Payout and Reveals from BonusArgs, builds three info panels and opens them
 * in a timed sequence, and only then calls the base CreateContent. Each claimed reward adds to
 * Payout and replaces Reveals, and the property setters push these values to their labels once the
 * labels exist. Clicking an item selects its index and finishes the bonus.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISlotsBonusGenieWish : UISlotsBonusSelect
{
    private const float INFO_PANEL_HEIGHT = 100f;

    private long m_Payout;
    private int m_Reveals;
    private int[] m_Indices;

    private UINode m_ItemsNode = null;
    private UIText m_RevealsLabel = null;
    private UISlotsAmount m_PayoutLabel = null;

    private long Payout
    {
        get { return m_Payout;}
        // The setter keeps the stored amount and the on-screen label in step. Until the amount
        // panel has built its label, only the field changes.
        set
        {
            m_Payout = value;
            if (m_PayoutLabel.IsNotNULL())
            {
                m_PayoutLabel.SetAmount(m_Payout);
            }
        }
    }

    private int Reveals
    {
        get { return m_Reveals; }
        set
        {
            m_Reveals = value;
            if (m_RevealsLabel.IsNotNULL())
            {
                m_RevealsLabel.Text = m_Reveals.ToString();
            }
        }
    }

    protected override float FinishDelay
    {
        get { return 4; }
    }

    public override void CreateContent(UINode _Group, Action _OnContentCreated = null)
    {
        StartCoroutine(CreateContentCoroutine(() => { base.CreateContent(_Group, _OnContentCreated); }));
    }

    IEnumerator CreateContentCoroutine(Action _OnContentCreated)
    {
        // Set before the panels are built, so the reveals label is created from the current count.
        Payout = BonusArgs != null ? BonusArgs.InitialPayout : 0;
        Reveals = BonusArgs != null ? BonusArgs.Reveals : 0; 

        // Panels sit below the HD menu bar with a 10-unit gap. In SD only the gap applies.
        float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0)  + 10;
        UISlotsBonusInfoGenieWish revealsInfo = UISlotsBonusInfoGenieWish.Create(this, "reveals", new Rect(RectInLCS.x + 15, RectInLCS.y + verticalOffset, 240, INFO_PANEL_HEIGHT),
            (_Node, _Rect) =>
            {
                UIStyle labelStyle = UIRender.GetStyle("slots_genies_wish_bonus_rules_bottom");
                UIText.Create(_Node, "rules_label", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f), Language.Get("SLOTS_BONUS_ATTEMPTS"), labelStyle);
                
                UIStyle revealStyle = UIRender.GetStyle("slots_genies_wish_bonus_reveal");
                float h = _Rect.height * 0.6f;
                float w = h * revealStyle.SpriteSize.Aspect;
                UIImage.Create(_Node, "icon", new Rect(_Rect.width * 0.5f, _Rect.y + _Rect.height * 0.4f, w, h), revealStyle);
                // The label fills the left half of the lower 60% and the icon starts at the
                // horizontal middle, so the count and the icon sit side by side.
                m_RevealsLabel = UIText.Create(_Node, "reveals_label", new Rect(0, _Rect.y + _Rect.height * 0.4f, _Rect.width * 0.5f, h), Reveals.ToString(), revealStyle);
            }, 1.4f);

        // The right panel is 240 wide and starts 255 from the right edge, which mirrors the left
        // panel's 15-unit margin.
        UISlotsBonusInfoGenieWish amountInfo = UISlotsBonusInfoGenieWish.Create(this, "amount", new Rect(RectInLCS.xMax - 255, RectInLCS.y + verticalOffset, 240, INFO_PANEL_HEIGHT),
            (_Node, _Rect) =>
            {
                UIText.Create(_Node, "label", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f), Language.Get("SLOTS_BONUS_YOU_WIN"), UIRender.GetStyle("slots_genies_wish_bonus_rules_bottom"));
                m_PayoutLabel = UISlotsAmount.Create(_Node, "amount_label", new Rect(_Rect.x, _Rect.y + _Rect.height * 0.4f, _Rect.width, _Rect.height * 0.6f),
                    UIRender.GetStyle("slots_genies_wish_bonus_rules_top"), true, true); 
            }, 1.4f);

        // The middle panel fills the gap between the others. It starts at 265 (15 + 240 + 10) and
        // is width - 530 wide, leaving 10 units beside each neighbour, so on a 1136-wide rect it
        // is 606 wide.
        UISlotsBonusInfoGenieWish rulesInfo = UISlotsBonusInfoGenieWish.Create(this, "rules", new Rect(RectInLCS.x + 265, RectInLCS.y + verticalOffset, RectInLCS.width - 530, INFO_PANEL_HEIGHT), 
            (_Node, _Rect) =>
            {
                UIText.Create(_Node, "rules_label", _Rect, Language.Get("SLOTS_BONUS_GENIE_WISH_RULES"), UIRender.GetStyle("slots_genies_wish_bonus_rules_top"));
            }, 1f);

        // Panels open in order: rules first, then the items 0.45 s later, then the two counters
        // 0.75 s after that. Base content creation waits for all of it.
        rulesInfo.Open();
        yield return new WaitForSeconds(0.45f);

        ShowBonusItems();
        yield return new WaitForSeconds(0.75f);
        
        revealsInfo.Open();
        amountInfo.Open();
        
        if (_OnContentCreated != null)
            _OnContentCreated();
    }
    
    protected override void CreateView()
    {       
        CreateBackground();
        CreateItems();        
    }
    
    protected override void OnItemClaimed(SlotsRewardInfo _RewardInfo)
    {
        if (_RewardInfo == null) return;
        
        Payout += _RewardInfo.Payout;
        // Payout accumulates, but Reveals is overwritten with the reward's value rather than
        // counted down.
        Reveals = _RewardInfo.Reveals;
    }

    void CreateBackground()
    {
        string bgPath = AppConfig.IS_HD ? "Backgrounds/genies_bonus_background@hd" : "Backgrounds/genies_main_background";

        Sprite bgSprite = ResourceManager.LoadSprite(bgPath, "genie_wish_background");
        // A sprite that fails to load only skips the background. The genie is still drawn.
        if (bgSprite != null)
        {
            UISpriteImage.Create(this, "background", UICamera.ScreenRectOffset.Add(RectInLCS), bgSprite, UIScaleMode.ScaleToFillCrop, UIReflectType.None, true);
        }

        UIStyle genieStyle = UIRender.GetStyle("slots_genies_wish_bonus_genie");
        // The genie starts below the menu bar, the 100-high info panels and a 20-unit gap. It
        // fills the remaining height, takes its width from the sprite aspect, and is anchored at x
        // = 0.
        float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0) + INFO_PANEL_HEIGHT + 20;
        float height = RectInLCS.height - verticalOffset;
        float width = height * genieStyle.SpriteSize.Aspect;

        UIImage.Create(this, "genie", new Rect(0, verticalOffset, width, height), genieStyle);
    }

    void CreateItems()
    {
        // RectOffset takes left, right, top and bottom, so in HD the items area is inset 350 from
        // the left, 430 from the top and 45 from the bottom.
        RectOffset margin = (AppConfig.IS_HD ? new RectOffset(350, 0, 430, 45) : new RectOffset(300, 0, 250, 25));
        m_ItemsNode = UINode.Create(this, "items", margin.Remove(RectInLCS));
        m_ItemsNode.TouchOffset = new RectOffs(-300f, 0, -250f, 25);
        m_ItemsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Indices = new int[8];
        for (int i = 0; i < m_Indices.Length; i++)
        {
            m_Indices[i] = i;
        }

        // This is a Fisher–Yates shuffle. Random.Range with int bounds excludes the maximum, so
        // slot i swaps with a random slot from i to 7, giving an evenly random order of 0 to 7.
        for (int i = 0; i < m_Indices.Length; i++)
        {
            int random = UnityEngine.Random.Range(i, m_Indices.Length);
            int temp = m_Indices[i];
            m_Indices[i] = m_Indices[random];
            m_Indices[random] = temp;
        }

        // The three lines pass 0, 1 and 2 as the thickness of their items.
        SlotsUtils.CreateBonusItemsLine(m_ItemsNode, 0, 3, 2, true, new RectOffset(150, 150, -50, 0), 2, (_Group, _Rect) =>
        {
            CreateBonusItem(_Group, _Rect, 0);
        });
        SlotsUtils.CreateBonusItemsLine(m_ItemsNode, 1, 3, 3, true, new RectOffset(25, 25, -50, 0), 3, (_Group, _Rect) =>
        {
            CreateBonusItem(_Group, _Rect, 1);
        });

        SlotsUtils.CreateBonusItemsLine(m_ItemsNode, 2, 3, 3, true, new RectOffset(-100, 150, -50, 0), 3, (_Group, _Rect) =>
        {
            CreateBonusItem(_Group, _Rect, 2);
        });
    }

    void CreateBonusItem(UINode _Group, Rect _Rect, int _Thickness)
    {
        // Taken before Add, so the click callback's index matches the item's place in BonusItems.
        int itemIndex = BonusItems.Count;

        // An item beyond the array's eight entries, or any item when the array is null, falls back
        // to its own index.
        UISlotsBonusItem item = UISlotsGenieWishItem.Create(_Group, "bonus_item", _Rect, m_Indices != null && itemIndex < m_Indices.Length ? m_Indices[itemIndex] : itemIndex,
            () =>
            {
                DoSelect(itemIndex);
                DoFinish();
            });

        item.Thickness = _Thickness;

        BonusItems.Add(item);
    }
}
