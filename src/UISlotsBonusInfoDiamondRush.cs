/*
 * A header panel for the Diamond Rush bonus screens with its own left, centre and right label
 * styles. The mirrored flag switches the left style to an alternative one. When opening, it also
 * stretches the panel sideways and back. The base animation is compressed into the first
 * DEFAULT_ANIMATION_DURATION of the phase, and the rest of the phase drives the stretch.
 */
using UnityEngine;

public class
UISlotsBonusInfoDiamondRush : UISlotBonusInfo
{
    private bool m_Mirrored;

	public static UISlotsBonusInfoDiamondRush
	Create(UINode _Group, string _ID, Rect _Rect, CreateContentDelegate _CreateContentDelegate, bool _Mirrored = false,
		float _AnimationDuration = 0.75f)
	{
		var node = UITools.CreateObject<UISlotsBonusInfoDiamondRush>(_Group, _ID);
		node.Create(_Rect, _CreateContentDelegate, _Mirrored, _AnimationDuration);
		return node;
	}

	//-----------------------------------------------------
	// Auxiliary properties
	
    protected override UIStyle LeftStyle
    {
        get { return m_Mirrored ? UIRender.GetStyle("slots_diamond_rush_label_left_alternative") : UIRender.GetStyle("slots_diamond_rush_label_left"); }
    }
    
    protected override UIStyle CenterStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_label_center"); }
    }
    
    protected override UIStyle RightStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_label_right"); }
    }

    //-----------------------------------------------------
    // Overriden functions

    protected virtual void
	Create(Rect _Rect, CreateContentDelegate _CreateContentDelegate, bool _Mirrored, float _AnimationDuration)
	{
	    // Assigned before base.Create so that any use of LeftStyle during creation already sees
	    // the mirrored choice.
	    m_Mirrored = _Mirrored;

		base.Create(_Rect, _CreateContentDelegate, _AnimationDuration);
	}

    protected override void
    UpdateContent(float _Phase, float _TargetPhase)
    {
        // The base animation runs over the phase range 0..DEFAULT_ANIMATION_DURATION rather than
        // 0..1.
        base.UpdateContent(Utility.Remap01(_Phase, 0.0f, DEFAULT_ANIMATION_DURATION, true), _TargetPhase);

        // The stretch applies only when opening (target phase 1). Between phase 0.5 and
        // DEFAULT_ANIMATION_DURATION, x scale grows from 1 to 1.2, and from there to 1 it shrinks
        // back to 1.
        if (_TargetPhase >= 1.0f)
        {
            if (0.5f <= _Phase && _Phase < DEFAULT_ANIMATION_DURATION)
            {
                ScaleNode.transform.localScale =
                    Vector3.Lerp(Vector3.one, Vector3.one + Vector3.right * 0.2f,
                        Utility.Remap01(_Phase, 0.5f, DEFAULT_ANIMATION_DURATION, true));
            }
            else if (DEFAULT_ANIMATION_DURATION <= _Phase && _Phase < 1.0f)
            {
                ScaleNode.transform.localScale =
                    Vector3.Lerp(Vector3.one + Vector3.right * 0.2f, Vector3.one,
                        Utility.Remap01(_Phase, DEFAULT_ANIMATION_DURATION, 1.0f, true));
            }
            else
            {
                ScaleNode.transform.localScale = Vector3.one;
            }
        }
        else
        {
            // When closing, the panel keeps its normal scale.
            ScaleNode.transform.localScale = Vector3.one;
        }
    }
}
