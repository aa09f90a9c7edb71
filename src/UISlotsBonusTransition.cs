using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The change from one stage of a bonus to the next: the machine's transition effect plays while
/// the screen darkens, the next stage is built while it is covered, and the screen clears again.
/// The node ignores touches except while it covers the screen.
/// </summary>
public class UISlotsBonusTransition : UINode
{
	#region -------------------------------------------- Constants

	private const float FADE_IN_DURATION = 0.4f;
	private const float FADE_OUT_DURATION = 0.5f;

	#endregion

	#region -------------------------------------------- Fields

	private SlotsType m_SlotsType;
	private UIImage m_Cover;
	private bool m_Running;

	#endregion

	#region -------------------------------------------- Constructors

	public static UISlotsBonusTransition Create(UINode _Group, Rect _Rect, SlotsType _SlotsType)
	{
		UISlotsBonusTransition transition = UITools.CreateObject<UISlotsBonusTransition>(_Group, "transition");
		transition.Create(_Rect, _SlotsType);
		return transition;
	}

	#endregion

	#region -------------------------------------------- Properties

	public bool IsRunning { get { return m_Running; } }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown; }
	}

	#endregion

	#region -------------------------------------------- Transition

	/// <summary>
	/// _OnCovered runs once the screen is dark; a transition already running is not restarted.
	/// </summary>
	public void Transition(Action _OnCovered)
	{
		if (m_Running)
			return;
		m_Running = true;
		gameObject.SetActive(true);
		StartCoroutine(TransitionRoutine(_OnCovered));
	}

	private IEnumerator TransitionRoutine(Action _OnCovered)
	{
		IgnoreEvents = false;

		UISlotsFX fx = UISlotsFX.Create(this, "fx", RectInLCS, string.Format("{0}_transition_fx", m_SlotsType.ToString().ToLowerInvariant()));
		fx.Play(() => { if (fx.IsNotNULL()) fx.Remove(); });

		yield return Coroutines.Update(_Phase => m_Cover.SetAlpha(_Phase), FADE_IN_DURATION);
		m_Cover.SetAlpha(1f);

		if (_OnCovered != null)
			_OnCovered();

		yield return Coroutines.Update(_Phase => m_Cover.SetAlpha(1f - _Phase), FADE_OUT_DURATION);
		m_Cover.SetAlpha(0f);

		IgnoreEvents = true;
		m_Running = false;
	}

	/// <summary>
	/// Touches on the covered screen go nowhere.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (m_Running && _Event.Type == UIEventType.TouchDown)
		{
			UseEvent(_Event);
			return;
		}
		base.OnProcessEvent(_Event);
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, SlotsType _SlotsType)
	{
		base.Create(_Rect);
		m_SlotsType = _SlotsType;

		m_Cover = UIImage.Create(this, "cover", RectInLCS, UIRender.GetStyle("blank_image"), false);
		m_Cover.Color = Color.black;
		m_Cover.SetAlpha(0f);
		IgnoreEvents = true;
	}

	#endregion
}
