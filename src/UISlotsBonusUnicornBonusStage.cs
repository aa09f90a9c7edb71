/*
 * One stage of the pick bonus. CreateView lays out eight items in two lines of four. Each item
 * gets a display index from a shuffled permutation, and tapping an item selects it and finishes.
 * OnItemClaimed forwards rewards to ItemClaimedAction. OpenReward notifies ItemsOpenedAction and,
 * when HideItemsAfterFail is set, hides every item after HideDelay. A guess is good only when its
 * payout is positive.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;


public class UISlotsBonusUnicornBonusStage : UISlotsBonusSelect
{
    private const float HIDE_DELAY = 3f;
    private const float FINISH_DELAY = 4.5f;

    public bool HideItemsAfterFail { get; set; }

    public Action ItemsOpenedAction { get; set; }
    public Action<SlotsRewardInfo> ItemClaimedAction { get; set; }

    private int[] m_Indices;


    public UISlotsBonusUnicornBonusStage()    {    }

    protected override float FinishDelay
    {
        // Both delays grow by 0.2 s for each item beyond three that is still unselected.
        get { return FINISH_DELAY + this.GetExtraDelay(); }
    }

    private float HideDelay
    {
        get { return HIDE_DELAY + this.GetExtraDelay(); }
    }


    public override void CreateContent(UINode _Group, Action _OnContentCreated = null)
    {
        // The items are shown before the base content creation runs.
        this.ShowBonusItems();
        
        base.CreateContent(_Group, _OnContentCreated);
    }

    protected override void CreateView()
    {
        this.CreateItems();
    }

    protected override void OnItemClaimed(SlotsRewardInfo _RewardInfo)
    {
        if (this.ItemClaimedAction != null)
        {
            this.ItemClaimedAction(_RewardInfo);
        }
    }

    protected override void OpenReward()
    {
        base.OpenReward();

        if (this.ItemsOpenedAction != null)
        {
            this.ItemsOpenedAction();
        }

        if (!this.HideItemsAfterFail)
        {
            return;
        }

        for (int i = 0; i < this.BonusItems.Count; i++)
        {
            int temp = i;

            var item = this.BonusItems[temp] as UISlotsUnicornBonusItem;
            if (item.IsNotNULL())
            {
                item.Hide(this.HideDelay);
            }
        }
    }

    protected override bool IsGoodGuess(SlotsRewardInfo _RewardInfo)
    {
        return (_RewardInfo != null && _RewardInfo.Payout > 0);
    }

    private void CreateItems()
    {
        RectOffset itemOffset = AppConfig.IS_HD ? new RectOffset(250, 50, 150, 45) : new RectOffset(250, 100, 150, 50);
        UINode items = UINode.Create(this, "items", UICamera.ScreenRectOffset.Remove(itemOffset.Remove(RectInLCS)), false);
        // The touch area extends 300 units left, 250 up and 25 down beyond the item rect.
        items.TouchOffset = new RectOffs(-300.0f, 0.0f, -250.0f, 25.0f);

        UINode lineTop = UINode.Create(items, "line_top", items.RectInLCS, false);
        lineTop.Thickness = 150;
        lineTop.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        UINode lineBottom = UINode.Create(items, "line_bottom", items.RectInLCS, false);
        lineBottom.Thickness = 150;
        lineBottom.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // This builds the identity permutation 0..7, one entry per item across both lines.
        this.m_Indices = new int[8];
        for (int i = 0; i < this.m_Indices.Length; i++)
        {
            this.m_Indices[i] = i;
        }
        // This is a Fisher–Yates shuffle. Each position swaps with a random one from i up to 7,
        // because the int Random.Range excludes its max, so every ordering of 0..7 can occur.
        for (int i = 0; i < this.m_Indices.Length; i++)
        {
            int t = Random.Range(i, this.m_Indices.Length);
            int temp = this.m_Indices[i];
            this.m_Indices[i] = this.m_Indices[t];
            this.m_Indices[t] = temp;
        }
        
        // Each line holds four items. The delegate tags top-line items with thickness 0 and
        // bottom-line items with 1.
        SlotsUtils.CreateBonusItemsLine(lineTop, 0, 2, 4, true, new RectOffset(25, 0, 0, 0), 4, delegate(UINode _Group, Rect _Rect)
        {
            this.CreateBonusItem(_Group, _Rect, 0);
        });
        SlotsUtils.CreateBonusItemsLine(lineBottom, 1, 2, 4, true, new RectOffset(0, 25, 0, 0), 4, delegate(UINode _Group, Rect _Rect)
        {
            this.CreateBonusItem(_Group, _Rect, 1);
        });
    }

    private void CreateBonusItem(UINode _Group, Rect _Rect, int _Thickness)
    {
        // The creation order gives 0..7. It picks the shuffled display index, falling back to the
        // index itself if the permutation is missing or too short. The tap still selects by
        // creation index.
        int index = this.BonusItems.Count;
        UISlotsUnicornBonusItem item = UISlotsUnicornBonusItem.Create(_Group, _Rect, this.m_Indices != null && index < this.m_Indices.Length ? this.m_Indices[index] : index, delegate()
        {
            DoSelect(index);
            DoFinish();
        });
        item.Thickness = _Thickness;
        BonusItems.Add(item);
    }

    private float GetExtraDelay()
    {
        if (this.BonusItems == null)
        {
            return 0;
        }
        
        // With 8 items and 1 selected, the extra is max(8 - 1 - 3, 0) * 0.2 = 0.8 s. That makes
        // FinishDelay 5.3 s and HideDelay 3.8 s.
        return Mathf.Max(this.BonusItems.Count - SelectedItemsCount - 3, 0) * 0.2f;
    }
}
