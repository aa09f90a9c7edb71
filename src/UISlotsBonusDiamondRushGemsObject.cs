/*
 * Loads a numbered gem prefab into a bonus slot and handles its claim. Show loops the idle
 * animation and re-enables taps. Claim turns taps off, then either shows the payout as glyph text
 * with the success animation or plays the fail animation.
 */
using System;
using UnityEngine;

public class
UISlotsBonusDiamondRushGemsObject : UISlotsBonusObject
{
	[SerializeField] 
	private Transform 		m_LabelRoot 			= null;

    public static UISlotsBonusDiamondRushGemsObject
    Create(UINode _Group, Rect _Rect, int _Index, Action _Action)
    {
        // Prefabs are numbered from 1, so index 0 loads slots_bonus_item_1.
        var resourceName = string.Format("Bonus/DiamondRushGems/slots_bonus_item_{0}", _Index + 1);
        var node = UITools.InstantiateNode<UISlotsBonusDiamondRushGemsObject>(_Group, _Rect, resourceName, UITools.NodeScaleMode.Fit);
        // If the prefab fails to instantiate, setup is skipped and the null node is returned.
        if (node.IsNotNULL())
        {
            node.Create(_Rect, TextAnchor.LowerCenter, _Action);
        }
        return node;
    }

	public override void
	Show(float _Delay = 0.0f)
	{
		PlayAnimation("bonus_item_idle", false, WrapMode.Loop, Time.time);
        IgnoreEvents = false;
    }

	public override void
	Claim(SlotsRewardInfo _RewardInfo)
	{
		// Blocks further taps once the gem has been claimed.
		IgnoreEvents = true;

		// A null reward counts as zero payout, so it takes the fail branch.
		long payout = (_RewardInfo != null) ? _RewardInfo.Payout : 0;
		if (payout > 0)
		{
			var labelNode = UITools.AttachNode<UINode>(m_LabelRoot.gameObject);
		    // The label rect is centred on the label root's origin, so a 200x100 item gives a rect
		    // from (-100,-50) sized 200x100.
		    UIGlyphText.Create(labelNode, "payout", new Rect(-RectInLCS.size / 2, RectInLCS.size),
		        Utility.ToDisplayCurrencyString(payout, true), true, TextAnchor.MiddleCenter,
		        (_Symbol) =>
		    {
		        var symbolType = UICustomText.GetSymbolName(_Symbol);
		        return UIRender.GetStyle("slots_bonus_gold_glyph_" + symbolType);
		    }, ".1234567890$KMBTQ千萬億万亿", 0.0f, 1.2f);
		    
		    PlayAnimation("bonus_item_claim_success", true, WrapMode.Default, 0.0f);
		}
		else
		{
		    PlayAnimation("bonus_item_claim_fail", true, WrapMode.Default, 0.0f);
		}
	}
}
