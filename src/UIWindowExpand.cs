/*
 * A panel that slides and grows between a collapsed and an expanded rect, with a thumb button on
 * one side for tapping or dragging. ExpandPhase, from 0 to 1, is the state that drives all layout:
 * setting it interpolates the window rect, re-places every child and calls the expand delegate.
 * Toggle eases the phase to 0 or 1 in a coroutine. Dragging the thumb past a threshold sets the
 * phase from the pointer, and release snaps open or closed. Tease opens and closes once after
 * fixed waits, then calls back.
 */
using System.Collections;
using UnityEngine;


public class UIWindowExpand : UINode
{
	public delegate void	CreateContentDelegate(UINode _Group, Rect _Rect);
	public delegate void	ExpandContentDelegate(Rect _Rect, float _Phase);

	public enum ThumbAlignment
	{
		Left,
		Right
	}

	#region Properties
	public float ExpandPhase {
		get { return m_ExpandPhase; }
		set {
			// Compares before clamping; because the field starts at 0, setting 0 on a fresh window
			// changes nothing.
			if (Mathf.Approximately(value, m_ExpandPhase))
				return;
			m_ExpandPhase = Mathf.Clamp01(value);
			var position = Vector2.Lerp(m_MinRect.position, m_MaxRect.position, m_ExpandPhase);
			var size = Vector2.Lerp(m_MinRect.size, m_MaxRect.size, m_ExpandPhase);
			// Children sit at the window's local origin with the interpolated size; with 100x50
			// collapsed, 300x150 expanded and phase 0.5 that size is 200x100.
			var rect = new Rect(Vector2.zero, size);
			this.Rect = new Rect(position, size);
			if (m_Background.IsNotNULL())
				m_Background.Rect = rect;
			if (m_Content.IsNotNULL())
				m_Content.Rect = rect;
			if (m_Frame.IsNotNULL())
				m_Frame.Rect = m_FramePadding.Add(rect);
			if (m_Button.IsNotNULL())
				m_Button.Offset = size + m_ButtonOffset;
			if (m_Thumb.IsNotNULL())
				m_Thumb.Rect = this.ThumbRect;
			if (m_Expand != null)
				m_Expand(this.Rect, m_ExpandPhase);
		}
	}

	UIStyle ThumbStyle {
		get {
			// The Left alignment mirrors the thumb sprite horizontally; Right leaves it
			// unmirrored.
			var style = new UIStyle(UIRender.GetStyle("dialog_window_thumb"));
			switch (m_ThumbAlignment) {
			case ThumbAlignment.Left:
				style.StateNormal.ReflectType = UIReflectType.Horizontal;
				break;
			case ThumbAlignment.Right:
				style.StateNormal.ReflectType = UIReflectType.None;
				break;
			}
			return style;
		}
	}

	/// <summary>
	/// The thumb sits just outside the window edge on its side and is centred vertically: with
	/// height 100 and a 40x30 thumb, y is 35.
	/// </summary>
	Rect ThumbRect {
		get {
			switch (m_ThumbAlignment) {
			case ThumbAlignment.Left:
				return new Rect(this.RectInLCS.xMin - m_ThumbSize.width, 0.5f * (this.RectInLCS.height - m_ThumbSize.height), m_ThumbSize.width, m_ThumbSize.height);
			case ThumbAlignment.Right:
				return new Rect(this.RectInLCS.xMax, 0.5f * (this.RectInLCS.height - m_ThumbSize.height), m_ThumbSize.width, m_ThumbSize.height);
			}
			return Rect.zero;
		}
	}
	#endregion

	#region Methods
	public static UIWindowExpand Create(UINode _Group, string _ID, Rect _MinRect, Rect _MaxRect, CreateContentDelegate _Content, ExpandContentDelegate _Expand, System.Action _Close = null, ThumbAlignment _ThumbAlignment = ThumbAlignment.Right)
	{
		var window = UITools.CreateObject<UIWindowExpand>(_Group, _ID);
		window.Create(_MinRect, _MaxRect, _Content, _Expand, _Close, _ThumbAlignment);
		return window;
	}

	/// <summary>
	/// Passing null flips the current state. Any running toggle is stopped first. Duration scales
	/// with the remaining distance: opening from phase 0.25 takes 0.6 × 0.75 = 0.45 s. Content
	/// ignores events while the animation runs and accepts them when it finishes, open or closed.
	/// The returned Coroutine lets TeaseRoutine wait on it.
	/// </summary>
	public Coroutine Toggle(bool? _Toggle = null)
	{
		if (m_ToggleRoutine != null)
		{
			StopCoroutine(m_ToggleRoutine);
			m_ToggleRoutine = null;
		}
		m_Toggle = _Toggle ?? !m_Toggle;
		var source = this.ExpandPhase;
		var target = m_Toggle ? 1f : 0f;
		m_ToggleRoutine = Coroutines.Update(
			() => { if (m_Content.IsNotNULL()) m_Content.IgnoreEvents = true; },
			(time) => { this.ExpandPhase = EaseFunction.EaseInOut.Get(source, target, time); },
			() => { if (m_Content.IsNotNULL()) m_Content.IgnoreEvents = false; },
			0.6f * (m_Toggle ? (1f - source) : (source))
		);
		return StartCoroutine(m_ToggleRoutine);
	}

	public void Tease(System.Action _Callback = null) {
		// Cancels any running toggle or earlier tease before starting.
		StopAllCoroutines();
		StartCoroutine(TeaseRoutine(_Callback));
	}
	#endregion

	void Create(Rect _MinRect, Rect _MaxRect, CreateContentDelegate _Content, ExpandContentDelegate _Expand, System.Action _Close, ThumbAlignment _ThumbAlignment)
	{
		m_MinRect = _MinRect;
		m_MaxRect = _MaxRect;
		m_Expand = _Expand;
		m_Close = _Close;
		m_ThumbAlignment = _ThumbAlignment;
		// The window starts at the collapsed rect, matching phase 0.
		this.Create(m_MinRect);
		m_Background = UIImage.Create(this, "background", this.RectInLCS, UIRender.GetStyle("dialog_background"));
		if (_Content != null) {
			m_Content = UINode.Create(this, "content", this.RectInLCS, false);
			// Content starts ignoring events, as the window starts collapsed.
			m_Content.IgnoreEvents = true;
			_Content(m_Content, m_Content.RectInLCS);
		}
		var frame = UIUtils.GetWindowFrameStyle(m_Close != null);
		m_FramePadding = frame.Padding;
		m_Frame = UIFrame.Create(this, "frame", m_FramePadding.Add(this.RectInLCS), frame);
		m_Frame.IgnoreEvents = true;
		var tstyle = this.ThumbStyle;
		m_ThumbSize = tstyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
		m_Thumb	= UIButton.Create(this, "thumb", this.ThumbRect, string.Empty, tstyle);
		m_Thumb.TouchOffset = new RectOffs(-15, 15, -15, 15);
		m_Thumb.TouchDown += this.TouchDown;
		m_Thumb.TouchMove += this.TouchMove;
		m_Thumb.TouchCancel += this.TouchCancel;
		if (m_Close != null) {
			m_Button = UIUtils.CreateDialogFrameButtonClose(this, m_Frame.Rect, frame, m_Close);
			// Stored relative to the size corner so ExpandPhase can re-place the button as the
			// window grows.
			m_ButtonOffset = m_Button.Offset - this.RectInLCS.size;
		}
		// The thumb lies outside the window rect, so this node's touch area is extended on the
		// thumb's side by the thumb width plus 15.
		TouchOffset = TouchOffset.EnlargeAround(m_ThumbAlignment == ThumbAlignment.Left ? new RectOffs(-m_ThumbSize.width - 15f, 0f, 0f, 0f) : new RectOffs(0f, m_ThumbSize.width + 15f, 0f, 0f));
	}

	void TouchDown(UIEvent _Event)
	{
		// A touch on the thumb halts any toggle or tease so the finger takes over.
		StopAllCoroutines();
	}

	void TouchMove(UIEvent _Event)
	{
		var position = _Event.Position;
		m_MoveDelta = _Event.Delta;
		// Only horizontal movement counts; a drag starts once it adds up to more than 15 either
		// way, otherwise release is treated as a tap.
		if (!m_Move && Mathf.Abs(m_MoveThreshold) < 15f) {
			m_MoveThreshold += m_MoveDelta.x;
			if (Mathf.Abs(m_MoveThreshold) > 15f) {
				m_Move = true;
				m_Toggle = true;
				// Pivot is the thumb edge touching the window; recording where the finger grabbed
				// keeps the window from jumping.
				var pivot = (m_ThumbAlignment == ThumbAlignment.Left ? m_Thumb.RectInWCS.xMax : m_Thumb.RectInWCS.xMin);
				m_MoveOffset = position.x - pivot;
			}
		}
		if (m_Move) {
			// Maps the pointer between the moving edge's collapsed and expanded x. For Right with
			// xMax 100 and 300 and offset 10, pointer 210 gives (210-110)/(310-110) = 0.5.
			var xMin = (m_ThumbAlignment == ThumbAlignment.Left ? m_MinRect.xMin : m_MinRect.xMax);
			var xMax = (m_ThumbAlignment == ThumbAlignment.Left ? m_MaxRect.xMin : m_MaxRect.xMax);
			xMin += m_MoveOffset;
			xMax += m_MoveOffset;
			this.ExpandPhase = Mathf.Clamp01((position.x - xMin) / (xMax - xMin));
		}
	}

	void TouchCancel(UIEvent _Event)
	{
		if (m_Move) {
			// After a drag, a last step over 30 decides by direction (opening toward the thumb
			// side); a slower release opens when phase exceeds 0.4. Without a drag it is a tap and
			// just flips.
			Toggle(Mathf.Abs(m_MoveDelta.x) > 30f ? (m_ThumbAlignment == ThumbAlignment.Left ? m_MoveDelta.x < 0f : m_MoveDelta.x > 0f) : this.ExpandPhase > 0.4f);
		} else {
			Toggle();
		}
		// Clears the drag state so the next touch starts from zero.
		m_Move = false;
		m_MoveDelta = Vector2.zero;
		m_MoveOffset = 0f;
		m_MoveThreshold = 0f;
	}

	IEnumerator TeaseRoutine(System.Action _Callback)
	{
		// Waits 1 s, opens, holds 2.5 s, closes, waits 0.5 s, then calls back; each Toggle is
		// awaited until done.
		yield return new WaitForSeconds(1f);
		yield return Toggle(true);
		yield return new WaitForSeconds(2.5f);
		yield return Toggle(false);
		yield return new WaitForSeconds(0.5f);
		if (_Callback != null)
			_Callback();
	}

	Rect					m_MinRect;
	Rect					m_MaxRect;
	ExpandContentDelegate	m_Expand;
	System.Action			m_Close;
	ThumbAlignment			m_ThumbAlignment;
	UINode					m_Background;
	UINode					m_Content;
	UINode					m_Frame;
	RectOffset				m_FramePadding;
	UINode					m_Button;
	Vector2					m_ButtonOffset;
	UIButton				m_Thumb;
	UISize					m_ThumbSize;
	bool					m_Toggle;
	/// <summary>
	/// Kept so a new Toggle can stop the one still running.
	/// </summary>
	IEnumerator				m_ToggleRoutine;
	bool					m_Move;
	float					m_ExpandPhase;
	float					m_MoveThreshold;
	float					m_MoveOffset;
	/// <summary>
	/// Last per-event drag step, used on release to detect a flick.
	/// </summary>
	Vector2					m_MoveDelta;
}
