/*
 * Cleopatra scroll panel: it supplies the three scroll styles and a small centre offset, and adds
 * a horizontal stretch pulse to the base open animation.
 */
using UnityEngine;

public class UISlotsBonusInfoCleopatra : UISlotBonusInfo
{
	/// <summary>
	/// A factory that creates the component under _Group and then runs the base Create with the
	/// content delegate and duration.
	/// </summary>
	public static UISlotsBonusInfoCleopatra Create(UINode _Group, string _ID, Rect _Rect, UISlotBonusInfo.CreateContentDelegate _CreateContentDelegate, float _AnimationDuration = 0.75f)
	{
		UISlotsBonusInfoCleopatra infoPanel = UITools.CreateObject<UISlotsBonusInfoCleopatra>(_Group, _ID);
		infoPanel.Create(_Rect, _CreateContentDelegate, _AnimationDuration);
		return infoPanel;
	}

	protected override UIStyle LeftStyle { get { return UIRender.GetStyle("slots_cleopatra_scroll_left"); } }
	protected override UIStyle CenterStyle { get { return UIRender.GetStyle("slots_cleopatra_scroll_center"); } }
	protected override UIStyle RightStyle { get { return UIRender.GetStyle("slots_cleopatra_scroll_right"); } }

	protected override float GetCenterVerticalOffset()
	{
		// The centre piece is shifted by a tenth of the panel height.
		return RectInLCS.height * 0.1f;
	}

	/// <summary>
	/// The base animation is squeezed into phase 0 to DEFAULT_ANIMATION_DURATION by Remap01. While
	/// opening (target 1), the scale grows along X toward 1.2 from phase 0.5 up to that point, then
	/// eases back to 1 by phase 1. Closing, or any phase outside those ranges, resets the scale to
	/// one.
	/// </summary>
	protected override void UpdateContent(float _Phase, float _TargetPhase)
	{
		base.UpdateContent(_Phase.Remap01(0.0f, DEFAULT_ANIMATION_DURATION), _TargetPhase);

		if (_TargetPhase >= 1.0f)
		{
			if (0.5f <= _Phase && _Phase < DEFAULT_ANIMATION_DURATION)
			{
				this.ScaleNode.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one + Vector3.right * 0.2f, _Phase.Remap01(0.5f, DEFAULT_ANIMATION_DURATION));
			}
			else if (DEFAULT_ANIMATION_DURATION <= _Phase && _Phase < 1.0f)
			{
				this.ScaleNode.transform.localScale = Vector3.Lerp(Vector3.one + Vector3.right * 0.2f, Vector3.one, _Phase.Remap01(DEFAULT_ANIMATION_DURATION, 1.0f));
			}
			else
			{
				this.ScaleNode.transform.localScale = Vector3.one;
			}
		}
		else
		{
			this.ScaleNode.transform.localScale = Vector3.one;
		}
	}
}
