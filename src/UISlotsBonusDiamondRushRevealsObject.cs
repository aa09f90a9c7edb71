/*
 * A bonus pick item whose prefab is chosen by index. When claimed or opened, it shows the reward's
 * payout as glyph text on its label root: white for a claimed pick, gray for an opened one.
 */
using System;
using UnityEngine;

public class
UISlotsBonusDiamondRushRevealsObject : UISlotsBonusObject
{
	[SerializeField]
	private Transform		m_LabelRoot			= null;
	
	//-----------------------------------------------------
    // Public functions

    public static UISlotsBonusDiamondRushRevealsObject
    Create(UINode _Group, Rect _Rect, int _Index, Action _Action)
    {
        // The index is zero-based and the prefab names are one-based, so index 0..4 loads items
        // 1..5.
        string resourceName = string.Format("Bonus/DiamondRushReveals/slots_bonus_item_{0}", _Index + 1);
        var node = UITools.InstantiateNode<UISlotsBonusDiamondRushRevealsObject>(_Group, _Rect, resourceName, UITools.NodeScaleMode.Fit);
        // When the prefab cannot be instantiated, null is returned without initialising anything.
        if (node.IsNotNULL())
        {
            node.Create(_Rect, TextAnchor.MiddleCenter, _Action);
        }
        return node;
    }
	
	//-----------------------------------------------------
	//SlotsBonusItem members
	
	public override void
	Claim(SlotsRewardInfo _RewardInfo)
	{
		// A null reward shows a payout of 0.
		CreateLabel(_RewardInfo == null ? 0 : _RewardInfo.Payout, Color.white);
		
		base.Claim(_RewardInfo);
	}
	
	public override void
	Open(SlotsRewardInfo _RewardInfo)
	{
		CreateLabel(_RewardInfo == null ? 0 : _RewardInfo.Payout, Color.gray);
		
		base.Open(_RewardInfo);
	}
	
	//-----------------------------------------------------
	//Private functions
	
	private void
	CreateLabel(long _Payout, Color _Color)
	{
		var labelNode = UITools.AttachNode<UINode>(m_LabelRoot.gameObject);
		
        // The label rect is centred on the label root because its origin is minus half the item
        // size. Each glyph's style is looked up from its symbol name.
        var label = UIGlyphText.Create(labelNode, "payout", new Rect(-RectInLCS.size / 2, RectInLCS.size),
            _Payout.ToString(), true, TextAnchor.MiddleCenter,
            (_Symbol) =>
            {
                var symbolType = UICustomText.GetSymbolName(_Symbol);
                return UIRender.GetStyle("slots_bonus_gold_glyph_" + symbolType);
            }, ".1234567890$KMBTQ千萬億万亿", 0.0f, 1.5f);
	    label.Color = _Color;
	}
}
