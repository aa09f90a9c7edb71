/*
 * A button that shows one icon for each of the four multiview corner slots. It draws the current
 * slot's icon at full alpha and the others at 0.4, and pulses a warning icon for any other slot
 * whose view still has warning time left. Create builds the base button, an optional label and
 * frame, then a 55-wide group holding one ScreenDesc per slot, and applies the current slot.
 * OnMultiviewChanged is subscribed in DoAwake and removed in DoDestroy; it re-applies that
 * highlight. Every frame, Update lets each ScreenDesc switch between its normal and warning image.
 * Pressing the button calls SwitchToWarningOrAllView on the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMultiviewButton : UIButton
{
	/// <summary>
	/// Holds one slot's icon (Image) and its warning overlay (Node), both covering the whole group
	/// rect.
	/// </summary>
	private class ScreenDesc
	{
		private const float SPELL_ALPHA_MAX = 1f;

		private const float SPELL_ALPHA_MIN = 0.4f;

		private MultiviewSlot Slot { get; set; }

		private UINode Node { get; set; }

		private UINode Image { get; set; }

		public ScreenDesc(UINode _Group, MultiviewSlot _Slot)
		{
			Slot = _Slot;
			UIStyle style = GetStyle(_Slot);
			Image = UIImage.Create(_Group, "button_screens_top_left", _Group.RectInLCS, style);
			UIStyle warningStyle = new UIStyle(UIRender.GetStyle((!AppConfig.IS_HD) ? "screens_button_warning_spell" : "screens_button_warning_spell_hd"));
			// The warning icon takes the slot icon's ContentOffset so it lines up with that slot's
			// Image.
			warningStyle.ContentOffset = style.ContentOffset;
			Node = UIImage.Create(_Group, "warning", _Group.RectInLCS, warningStyle);
			Node.Color = Color.green;
			Node.gameObject.SetActive(value: false);
		}

		public void SpellActive(bool _Active)
		{
			Image.SetAlpha(_Active ? 1f : 0.4f);
		}

		public void Update()
		{
			MultiviewNode viewInSlot = MultiviewManager.Instance.GetViewInSlot(Slot);
			// A warning shows only for a slot that holds a view, is not the current slot, and
			// still has warning time left.
			bool isWarning = viewInSlot.IsNotNULL() && Slot != MultiviewManager.Instance.CurrentSlot && viewInSlot.TimeToEndOfWarningPhase() > 0f;
			// Image is restored once, on the frame the warning ends.
			if (!isWarning && Node.gameObject.activeSelf)
			{
				Node.gameObject.SetActive(value: false);
				Image.gameObject.SetActive(value: true);
			}
			if (isWarning)
			{
				Image.gameObject.SetActive(value: false);
				if (!Node.gameObject.activeSelf)
				{
					Node.gameObject.SetActive(value: true);
				}
				// The phase completes one cycle per second and |sin| peaks twice, so alpha swings
				// between 0.4 and 1.0; e.g. at t = 0.25 s the pulse is 1, giving alpha 1.0.
				float phase = (float)Math.PI * 2f * Time.time;
				float pulse = Mathf.Abs(Mathf.Sin(phase));
				Node.SetAlpha(SPELL_ALPHA_MIN + pulse * 0.6f);
			}
		}

		private UIStyle GetStyle(MultiviewSlot _Slot)
		{
			switch (_Slot)
			{
			case MultiviewSlot.TOP_LEFT:
				return UIRender.GetStyle((!AppConfig.IS_HD) ? "screens_button_top_left" : "screens_button_top_left_hd");
			case MultiviewSlot.TOP_RIGHT:
				return UIRender.GetStyle((!AppConfig.IS_HD) ? "screens_button_top_right" : "screens_button_top_right_hd");
			case MultiviewSlot.BOTTOM_LEFT:
				return UIRender.GetStyle((!AppConfig.IS_HD) ? "screens_button_bottom_left" : "screens_button_bottom_left_hd");
			case MultiviewSlot.BOTTOM_RIGHT:
				return UIRender.GetStyle((!AppConfig.IS_HD) ? "screens_button_bottom_right" : "screens_button_bottom_right_hd");
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Filled once in Create with one entry per corner slot.
	/// </summary>
	private readonly Dictionary<MultiviewSlot, ScreenDesc> m_ScreenMap = new Dictionary<MultiviewSlot, ScreenDesc>();

	public static UIMultiviewButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, UIButtonHoverModificator _HoverModificator = null, bool _WithLabel = false, bool _WithFrame = false)
	{
		UIMultiviewButton uIMultiviewButton = UITools.CreateObject<UIMultiviewButton>(_Group, _ID);
		uIMultiviewButton.Create(_Rect, _Condition: true, _Style, _HoverModificator, _WithLabel, _WithFrame);
		return uIMultiviewButton;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		MultiviewManager.Instance.OnMultiviewChanged += UpdateActiveScreens;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// This check lets destruction go ahead when no manager instance exists.
		if (MultiviewManager.Instance.IsNotNULL())
		{
			MultiviewManager.Instance.OnMultiviewChanged -= UpdateActiveScreens;
		}
	}

	protected override void Update()
	{
		base.Update();
		foreach (ScreenDesc value in m_ScreenMap.Values)
		{
			value?.Update();
		}
	}

	private void Create(Rect _Rect, bool _Condition, UIStyle _Style, UIButtonHoverModificator _HoverModificator, bool _WithLabel, bool _WithFrame)
	{
		// OnPress is the click handler for the base button.
		Create(_Rect, null, string.Empty, null, UIStyleStateType.Normal, _Condition, _Style, OnPress, KeyCode.None, _HoverModificator);
		if (_WithLabel)
		{
			UIStyle style = (!AppConfig.IS_HD) ? UIRender.GetStyle("panel_button_label") : UIRender.GetStyle("panel_button_label_hd");
			float height = (AppConfig.IS_HD ? 21 : 32);
			float labelOffset = (AppConfig.IS_HD ? 38 : 56);
			// The label's y is the negated button top plus an offset; e.g. non-HD with _Rect.yMin
			// = 10 gives -10 + 56 = 46, with height 32.
			UIText.Create(this, "button_screens_label", new Rect(RectInLCS.xMin, (0f - _Rect.yMin) + labelOffset, RectInLCS.width, height), Language.Get("SCREENS_MENU_TITLE"), style, false);
		}
		if (_WithFrame)
		{
			UIImage.Create(this, "button_screens_frame", RectInLCS, UIRender.GetStyle("screens_button_frame"));
		}
		// The icon group is 55 wide and centred; e.g. a 100-wide button at x 0 puts it at x 22.5.
		UINode group = UINode.Create(this, "button_screens", new Rect(RectInLCS.x + (RectInLCS.width - 55f) / 2f, RectInLCS.y, 55f, RectInLCS.height));
		m_ScreenMap.Add(MultiviewSlot.TOP_LEFT, new ScreenDesc(group, MultiviewSlot.TOP_LEFT));
		m_ScreenMap.Add(MultiviewSlot.TOP_RIGHT, new ScreenDesc(group, MultiviewSlot.TOP_RIGHT));
		m_ScreenMap.Add(MultiviewSlot.BOTTOM_LEFT, new ScreenDesc(group, MultiviewSlot.BOTTOM_LEFT));
		m_ScreenMap.Add(MultiviewSlot.BOTTOM_RIGHT, new ScreenDesc(group, MultiviewSlot.BOTTOM_RIGHT));
		// Sets the initial highlight before any change event arrives.
		UpdateActiveScreens(MultiviewManager.Instance.CurrentSlot);
	}

	private void UpdateActiveScreens(MultiviewSlot _Slot)
	{
		// _Slot is ignored: every slot is compared with CurrentSlot again.
		foreach (MultiviewSlot key in m_ScreenMap.Keys)
		{
			UpdateActiveScreen(key);
		}
	}

	private void UpdateActiveScreen(MultiviewSlot _Slot)
	{
		if (m_ScreenMap.ContainsKey(_Slot) && m_ScreenMap[_Slot] != null)
		{
			m_ScreenMap[_Slot].SpellActive(_Slot == MultiviewManager.Instance.CurrentSlot);
		}
	}

	private void OnPress()
	{
		MultiviewManager.Instance.SwitchToWarningOrAllView();
	}
}
