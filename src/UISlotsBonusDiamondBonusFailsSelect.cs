/*
 * Builds a pick screen that lays out three clickable items, each drawn from a different one of
 * five visuals in random order, and ends the bonus as soon as one is picked. CreateView makes a
 * full-screen window node and a content node. CreateContent builds the slots window. Its callback
 * opens the rules banner, creates the items and only then calls the base CreateContent, so the
 * caller's callback runs once the items exist. A zero show delay makes the items appear together.
 */
using System;
using System.Linq;
using UnityEngine;

public class
UISlotsBonusDiamondBonusFailsSelect : UISlotsBonusSelect
{
    private const float     ITEM_SIZE       = 150f;

    private UINode          m_ContentNode;
    private UINode			m_WindowNode;
    private UISlotsWindow 	m_BonusWindow;
    
    //-----------------------------------------------------
    // Auxiliary properties

    protected override float    FinishDelay     { get { return 4.5f; } }
    
    //-----------------------------------------------------
    // Overriden functions
	
	protected override void
	CreateView()
	{
        m_WindowNode = UINode.Create(this, "window", UICamera.ScreenRectOffset.Add(RectInLCS));
        m_ContentNode = UINode.Create(this, "content", RectInLCS, true);
    }

    public override void 
    CreateContent(UINode _Group, Action _OnContentCreated = null)
    {
        // Everything placed in the content node is built inside this callback, and the base
        // CreateContent is called from there too.
        m_BonusWindow = CreateSlotsWindow(m_WindowNode, m_WindowNode.RectInLCS, () =>
        {
            // Leaves room for the HD menu bar when present, plus a 5-unit margin.
            float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0.0f) + 5;
            var rect = m_ContentNode.RectInLCS;

            var reavel = UISlotsBonusInfoDiamondRush.Create(m_ContentNode, "rules",
                new Rect(rect.x + 255, rect.y + verticalOffset, rect.width-510, 85), (_Node, _Rect) =>
                {
                    UIText.Create(_Node, "rules_label", _Rect,
                        Language.Get("SLOTS_BONUS_DIAMOND_FAILS_RULES"),
                        UIRender.GetStyle("slots_diamond_bonus_rules_top"));
                }, false, 0.5f);

            reavel.Open();
            
            CreateItems(m_ContentNode);
            base.CreateContent(_Group, _OnContentCreated);
        });

        m_BonusWindow.Show(0.2f);
    }

    private void
    CreateItems(UINode _Group)
    {
        var items = UINode.Create(_Group, "items", _Group.RectInLCS);
        items.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Shuffle values from 0 to 4
        int[] randomOrder = Enumerable.Range(0, 5).ToArray();
        // Fisher–Yates shuffle: position i swaps with a random index in [i, 5), since the integer
        // Random.Range excludes its upper bound. The result is a permutation of 0..4, so the three
        // items used below always get distinct visuals.
        for (int i = 0; i < randomOrder.Length; ++i)
        {
            int r = UnityEngine.Random.Range(i, randomOrder.Length);
            int temp = randomOrder[i];
            randomOrder[i] = randomOrder[r];
            randomOrder[r] = temp;
        }

        for (var i = 0; i < 3; ++i)
        {
            // The for-loop variable is shared by every iteration, so without this copy each click
            // callback would see i == 3.
            var index = i;
            // The x offset is 150 × (1.5i − 2), giving −300, −75 and +150 from the centre. With
            // 150-wide items that makes three items spaced 75 apart and symmetric about the
            // centre; y centres them vertically.
            IUISlotsBonusItem item = UISlotsBonusDiamondRushRevealsObject.Create(items, new Rect(items.RectInLCS.center.x + ITEM_SIZE * ((1.5f) * i - 2), items.RectInLCS.center.y - ITEM_SIZE/2, ITEM_SIZE, ITEM_SIZE), randomOrder[index],
                () =>
                {
                    DoSelect(index);
                    DoFinish();
                });
            BonusItems.Add(item);
        }

        if (SoundStore != null)
        {
            SoundStore.PlaySfx2D("slots_bonus_select_fails",-1);
        }
        
        ShowBonusItems();
    }

    protected override float 
    GetDelayForShowItem()
    {
        return 0f;
    }
}
