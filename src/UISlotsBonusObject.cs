using System;
using UnityEngine;

/// <summary>
/// A bonus item made from a prefab with an Animation: a tap on its rect picks it, and its looks
/// (idle, claim, open) are the prefab's animation clips. The prefab is instantiated by the
/// subclass's Create; Create here lays out the rect around the prefab's pivot and keeps the action.
/// </summary>
public class UISlotsBonusObject : UINode, IUISlotsBonusItem
{
	#region -------------------------------------------- Fields

	private Action m_Action;
	private Animation m_Animation;

	#endregion

	#region -------------------------------------------- Properties

	public int Index { get; private set; }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp; }
	}

	#endregion

	#region -------------------------------------------- IUISlotsBonusItem

	public virtual void Reset(int _Index)
	{
		Index = _Index;
	}

	/// <summary>
	/// The object can be picked from now on.
	/// </summary>
	public virtual void Show(float _Delay = 0f)
	{
		IgnoreEvents = false;
	}

	public virtual void Claim(SlotsRewardInfo _RewardInfo)
	{
		IgnoreEvents = true;
		PlayAnimation(_RewardInfo != null && _RewardInfo.Payout > 0 ? "bonus_item_claim_success" : "bonus_item_claim_fail");
	}

	public virtual void Open(SlotsRewardInfo _RewardInfo)
	{
		IgnoreEvents = true;
		PlayAnimation(_RewardInfo != null && _RewardInfo.Payout > 0 ? "bonus_item_open" : "bonus_item_open_fail");
	}

	#endregion

	#region -------------------------------------------- Animation

	/// <summary>
	/// Plays a clip of the prefab; a missing clip leaves the object as it is.
	/// </summary>
	protected void PlayAnimation(string _Name)
	{
		PlayAnimation(_Name, true, WrapMode.Default, 0f);
	}

	/// <summary>
	/// _CrossFade blends from the clip playing; _Time is where the clip starts, so objects that
	/// start together need not move together.
	/// </summary>
	protected void PlayAnimation(string _Name, bool _CrossFade, WrapMode _WrapMode, float _Time)
	{
		if (m_Animation == null)
			m_Animation = GetComponentInChildren<Animation>();
		if (m_Animation == null)
			return;

		AnimationState state = m_Animation[_Name];
		if (state == null)
		{
			Print.LogWarning("Bonus object has no animation: " + _Name);
			return;
		}

		state.wrapMode = _WrapMode;
		if (_CrossFade)
			m_Animation.CrossFade(_Name);
		else
			m_Animation.Play(_Name);
		state.time = state.length > 0f ? _Time % state.length : 0f;
	}

	#endregion

	#region -------------------------------------------- Internal

	/// <summary>
	/// The rect is _Rect's size around the prefab's pivot, which sits at _Alignment's point of
	/// the rect; the object waits for Show before it can be picked.
	/// </summary>
	protected virtual void Create(Rect _Rect, TextAnchor _Alignment, Action _Action)
	{
		m_Action = _Action;
		int anchor = (int)_Alignment;
		float pivotX = (anchor % 3) * 0.5f;
		float pivotY = (anchor / 3) * 0.5f;
		RectInLCS = new Rect(-_Rect.width * pivotX, -_Rect.height * pivotY, _Rect.width, _Rect.height);
		IgnoreEvents = true;
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
				{
					SetHotControlAndFocusControl();
					UseEvent(_Event);
				}
				break;
			case UIEventType.TouchUp:
				if (UIRender.HotControl == UniqueID)
				{
					UIRender.HotControl = 0;
					if (!IgnoreEvents && RectInLCS.Contains(_Event.GetLocalPosition(transform)) && m_Action != null)
						m_Action();
					UseEvent(_Event);
				}
				break;
		}
		base.OnProcessEvent(_Event);
	}

	#endregion
}
