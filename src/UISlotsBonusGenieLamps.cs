/*
 * Runs a lamp-picking bonus on top of the reels. A slots window is created and shown, and when its
 * first callback fires, lamp items are placed over the cells holding the bonus symbol and slid
 * into a row, and the title effect is scheduled. Clicking any lamp selects its index and finishes
 * the bonus, and OpenReward then closes the window and shrinks the content after FinishDelay. Item
 * indices are read from BonusItems.Count at creation, so each index matches its position in that
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISlotsBonusGenieLamps : UISlotsBonusSelect
{
    protected override float FinishDelay
    {
        get { return 3.5f; }
    }

    private UINode m_ContentNode = null;
    private UINode m_WindowNode;
    private UISlotsWindow m_BonusWindow = null;
    
    protected override void CreateView()
    {
        // Both nodes cover the full local rect. The window node holds the slots window and the
        // content node holds the items and title, so HideRoutine can scale the content on its own.
        m_WindowNode = UINode.Create(this, "window", RectInLCS);
        m_ContentNode = UINode.Create(this, "content", RectInLCS, true);
    }

    public override void CreateContent(UINode _Group, Action _OnContentCreated = null)
    {
        // Base CreateContent runs inside the first callback, so the caller's _OnContentCreated
        // only runs after the items exist. The second callback removes this view if it still
        // exists.
        m_BonusWindow = CreateSlotsWindow(m_WindowNode, m_WindowNode.RectInLCS,
            () =>
            {
                CreateItems(m_ContentNode);
                Invoke("ShowTitle", 0.95f);
                base.CreateContent(_Group, _OnContentCreated);            
            },
            () =>
            {
                if (this.IsNotNULL()) Remove();
            }
        );
        m_BonusWindow.Show();        
    }

    private void CreateItems(UINode _Group)
    {
        if (Items == null || Items.Length == 0) return;
        
        UINode itemsGroup = UINode.Create(_Group, "items", _Group.RectInLCS);
        itemsGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        char bonusSymbol = SlotsUtils.GetBonusSymbol(BonusType);
        // Lamps come from the items showing the bonus symbol. If none match, the items in row 1
        // with even columns are used instead, for example columns 0, 2 and 4 of a five-column
        // grid.
        UISlotsItem[] bonusItems = Items.Where(_Item => _Item.IsNotNULL() && _Item.ItemSymbol == bonusSymbol).ToArray();

        if (bonusItems.Length == 0)
        {
            bonusItems = Items.Where(_SlotsItem => _SlotsItem.Row == 1 && _SlotsItem.Col % 2 == 0).ToArray();
        }

        List<Vector2> _targetPositions = new List<Vector2>();
        
        foreach (UISlotsItem bonusItem in bonusItems)
        {
            // Read before Add, so the click callback's index equals the item's position in
            // BonusItems.
            int itemIndex = BonusItems.Count;
            Rect itemRect = bonusItem.Rect;
            UISlotsBonusItem item = UISlotsGenieLampsItem.Create(
                itemsGroup, 
                "bonus_item",
                new Rect(itemsGroup.RectInLCS.x + ReelsRect.x + itemRect.width * bonusItem.Col,
                    itemsGroup.RectInLCS.y + ReelsRect.y + itemRect.height * bonusItem.Row,
                    itemRect.width,
                    itemRect.height),
                () =>
                {
                    DoSelect(itemIndex);
                    DoFinish();
                });

            BonusItems.Add(item);
            
            // (2-Col)/4 is integer division, so it is 0 for columns 0 to 5. For Col 2 the lamp
            // heads to the group's horizontal center, minus half the reels width, plus two cell
            // widths. All targets share one y, which centers a cell-high item vertically in the
            // group.
            _targetPositions.Add(new Vector2(itemsGroup.RectInLCS.center.x - ReelsRect.width/2 + itemRect.width * (bonusItem.Col + (2-bonusItem.Col)/4),
                                   itemsGroup.RectInLCS.center.y - itemRect.height/2));
        }

        ShowBonusItems();
        MoveBonusItems(_targetPositions);
    }
    
    void ShowTitle()
    {
        UISlotsGenieLampsTitleFX.Create(m_ContentNode, "title_fx", m_ContentNode.RectInLCS, "bonus_text_fx", 
            Language.Get("SLOTS_BONUS_GENIES_LAMPS_TITLE"));
    }

    void MoveBonusItems(List<Vector2> _TargetPositions)
    {
        if (BonusItems == null) return;
        
        // Targets are read by the same index i, which needs BonusItems and _TargetPositions to
        // have been filled together in CreateItems.
        for (int i = 0; i < BonusItems.Count; i++)
        {
            UISlotsGenieLampsItem item = BonusItems[i] as UISlotsGenieLampsItem;
            if (item.IsNotNULL())
            {
                item.MoveTo(0.6f, _TargetPositions[i]);
            }
        }
    }

    protected override void OpenReward()
    {
        base.OpenReward();
        // The window closes and the content shrinks after the same FinishDelay of 3.5 s, over 0.7
        // s and 0.6 s respectively.
        m_BonusWindow.Close(FinishDelay, 0.7f);
        StartCoroutine(HideRoutine(FinishDelay, 0.6f));                
    }

    IEnumerator HideRoutine(float _Delay, float _Duration)
    {
        // Stops early if the content node is already gone, since there is nothing left to scale.
        if (m_ContentNode.IsNULL()) yield break;        
        
        if (_Delay > 0f)
        {
            yield return new WaitForSeconds(_Delay);
        }
        
        yield return Coroutines.ScaleCustom(m_ContentNode.transform, Vector3.one, Vector3.zero, _Duration, EaseFunction.EaseInBack);
    }

    protected override float GetDelayForShowItem()
    {
        // Zero asks for no extra wait before the items are shown.
        return 0f;
    }
}
