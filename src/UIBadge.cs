/*
 * Shows a button-based badge whose text comes from a polled delegate, drawn over a style sprite
 * whose state follows a MAJOR or MINOR type. Each Update reads both delegates into a snapshot.
 * When that snapshot differs from the target state and no change is in progress, it becomes the
 * new target and a timed transition starts. During the transition the temp text and image carry
 * the state being faded, then FinishChangeState commits the target as current and hides the temp
 * nodes. Null or empty text hides the badge and makes it ignore events.
 */
using System;
using System.Linq;
using UnityEngine;

[UIPool.PoolType]
public class UIBadge : UIButton
{
	public enum StateType
	{
		MAJOR,
		MINOR,
	}

	/// <summary>
	/// An immutable snapshot of text and type. Equality compares the text (invariant culture) and
	/// the type only, because visibility follows from the text: it is visible only when the text is
	/// non-empty.
	/// </summary>
	private struct BadgeState
	{
		private readonly string m_Text;
		private readonly StateType m_Type;
		private readonly bool m_IsVisible;

		public BadgeState(string _Text, StateType _Type) : this()
		{
			m_Text = _Text;
			m_Type = _Type;
			m_IsVisible = !string.IsNullOrEmpty(_Text);
		}

		public string Text { get { return m_Text; } }
		public StateType Type { get { return m_Type; } }
		public bool IsVisible { get { return m_IsVisible; } }
		
		public bool Equals(BadgeState _Other)
		{
			return string.Equals(m_Text, _Other.m_Text, StringComparison.InvariantCulture) && m_Type == _Other.m_Type;
		}

		public override bool Equals(object _Obj)
		{
			if (ReferenceEquals(null, _Obj)) return false;
			return _Obj is BadgeState && Equals((BadgeState) _Obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the text hash with the type by a 397 multiplier. Null text contributes
				// 0.
				return ((m_Text != null ? StringComparer.InvariantCulture.GetHashCode(m_Text) : 0) * 397) ^ (int) m_Type;
			}
		}
	}
	
	/// <summary>
	/// With the defaults the old look holds for 0.8 s and then fades over 0.2 s, so a change
	/// settles about 1 s after it is detected.
	/// </summary>
	private const float STATE_CHANGE_DURATION = 0.2f;
	private const float STATE_CHANGE_DELAY = 0.8f;

	private Vector2 m_Pivot;
	
	private Func<string> m_GetValue;
	private Func<StateType> m_GetState;

	/// <summary>
	/// The latest values read from the delegates.
	/// </summary>
	private BadgeState m_ActualState;
	/// <summary>
	/// The state the main text and image are committed to; when it equals the target, no transition
	/// is running.
	/// </summary>
	private BadgeState m_CurrentState;
	/// <summary>
	/// The state the running transition is heading toward.
	/// </summary>
	private BadgeState m_TargetState;
	
	private float m_TransitionDelay;
	private float m_TransitionDuration;

	private UIImage m_TempImage;
	private UIText m_TempText;

	/// <summary>
	/// Null means no timed transition is running. AnimateStateChanging then jumps straight to the
	/// target without fading.
	/// </summary>
	private float? m_StartChangeTime;

	public UIBadge() { }
	
	public static UIBadge Create(UINode _Group, string _ID, Vector2 _Position, Func<int> _GetValue, 
		TextAnchor _Alignment = TextAnchor.MiddleRight, UIStyle _Style = null, Action _Action = null,
		float _TransitionDelay = STATE_CHANGE_DELAY, float _TransitionDuration = STATE_CHANGE_DURATION)
	{
		UIBadge badge = UITools.CreateObject<UIBadge>(_Group, _ID);
		// ConvertCountToString turns a zero count into null text, so a count of 0 hides the badge.
		badge.Create(_Position, ConvertCountToString(_GetValue), _Alignment, () => StateType.MAJOR, _Action, _Style, _TransitionDelay,
			_TransitionDuration);
		
		return badge;
	}

	public static UIBadge Create(UINode _Group, string _ID, Vector2 _Position, Func<string> _GetValue,
		TextAnchor _Alignment = TextAnchor.MiddleRight, UIStyle _Style = null, Action _Action = null,
		float _TransitionDelay = STATE_CHANGE_DELAY, float _TransitionDuration = STATE_CHANGE_DURATION)
	{
		UIBadge badge = UITools.CreateObject<UIBadge>(_Group, _ID);
		badge.Create(_Position, _GetValue, _Alignment, () => StateType.MAJOR, _Action, _Style, _TransitionDelay, _TransitionDuration);
		
		return badge;
	}

	public static UIBadge Create(UINode _Group, string _ID, Vector2 _Position, Func<string> _GetValue,
		Func<StateType> _GetState, TextAnchor _Alignment = TextAnchor.MiddleRight,
		UIStyle _Style = null, Action _Action = null, float _TransitionDelay = STATE_CHANGE_DELAY,
		float _TransitionDuration = STATE_CHANGE_DURATION)
	{
		UIBadge badge = UITools.CreateObject<UIBadge>(_Group, _ID);
		badge.Create(_Position, _GetValue, _Alignment, _GetState, _Action, _Style, _TransitionDelay, _TransitionDuration);

		return badge;
	}

	public static UIBadge Create(UINode _Group, string _ID, Vector2 _Position, Func<int> _GetValue,
			Func<StateType> _GetState, TextAnchor _Alignment = TextAnchor.MiddleRight,
			UIStyle _Style = null, Action _Action = null, float _TransitionDelay = STATE_CHANGE_DELAY,
			float _TransitionDuration = STATE_CHANGE_DURATION)
	{
		UIBadge badge = UITools.CreateObject<UIBadge>(_Group, _ID);
		badge.Create(_Position, ConvertCountToString(_GetValue), _Alignment, _GetState, _Action, _Style, _TransitionDelay,
			_TransitionDuration);
		
		return badge;
	}

	protected override void Update()
	{
		base.Update();
		
		UpdateState();
		// UpdateState runs first so that a newly detected change starts its timing in the same
		// frame.
		AnimateStateChanging();
	}
	
	protected override void DoEnable()
	{
		base.DoEnable();
		
		// Re-enabling snaps to the current values without animating.
		InitState();
	}


	private void Create(Vector2 _Position, Func<string> _GetValue, TextAnchor _Alignment, Func<StateType> _GetState, Action _Action,
		UIStyle _Style, float _TransitionDelay, float _TransitionDuration)
	{
		UIStyle DefaultBadgeStyle = UINotificationUtility.GetBadgeStyle(AppConfig.IS_HD);
		UIStyle style = _Style ?? DefaultBadgeStyle;

		m_GetValue = _GetValue;
		m_GetState = _GetState;
		// The pivot taken from the alignment decides in CalcRect how the text rect sits around
		// _Position.
		m_Pivot = _Alignment.GetPivot();
		
		// Starts as a zero-size rect at _Position; UpdateBadge resizes it later. Hover darkening
		// is only applied when there is an action.
		Create(new Rect(_Position, Vector2.zero), null, string.Empty, null, UIStyleStateType.Normal,
			true, style, _Action, KeyCode.None, _Action != null ? UIButtonHoverModificator.DarkenColor : null);
		
		m_TransitionDelay = _TransitionDelay;
		m_TransitionDuration = _TransitionDuration;
		
		// The temp nodes reuse the main image and text rects and the same style, so a fading state
		// lines up with the main one.
		m_TempImage = UIImage.Create(this, "temp_image", m_Image.RectInLCS, style, false);
		m_TempText = UIText.Create(this, "temp_text", m_Text.RectInLCS, string.Empty, style, false);
		
		InitState();
	}

	private void InitState()
	{
		// Sets the target and commits it at once. The start time is not set here, so no fade
		// happens.
		m_ActualState = new BadgeState(m_GetValue != null ? m_GetValue() : string.Empty,
			(m_GetState != null ? m_GetState() : StateType.MAJOR));
		SetTargetState(m_ActualState);

		FinishChangeState();
	}

	private void UpdateState()
	{
		m_ActualState = new BadgeState(m_GetValue != null ? m_GetValue() : string.Empty,
			(m_GetState != null  ? m_GetState() : StateType.MAJOR));
		// Returns when nothing changed or while a transition is still running. A change seen
		// mid-transition is picked up on the first Update after it finishes, because the actual
		// state then still differs from the target.
		if (m_ActualState.Equals(m_TargetState) || !m_CurrentState.Equals(m_TargetState))
		{
			return;
		}

		// The start time must be set before a target exists, otherwise AnimateStateChanging would
		// see a null time and finish immediately.
		m_StartChangeTime = Time.time;
		SetTargetState(m_ActualState);
	}
	
	private void SetCurentState(BadgeState _State)
	{
		if (m_CurrentState.Equals(_State))
			return;
		
		m_CurrentState = _State;
		
		UpdateBadge(m_Text, m_Image, m_CurrentState);
		UpdateVisibility(m_Text, m_Image, m_CurrentState.IsVisible);
		UpdateVisibility(m_TempText, m_TempImage, false);

		// Clicks are ignored when there is no action or when the committed state is hidden.
		IgnoreEvents = Action == null || !m_CurrentState.IsVisible;
	}

	private void SetTargetState(BadgeState _State)
	{
		if (m_TargetState.Equals(_State))
			return;
		
		m_TargetState = _State;
		
		// If the badge was visible, the main nodes already show the new state and the temp nodes
		// keep the old one for fading. If it was hidden, only the temp nodes show the new state
		// until the change finishes.
		if (m_CurrentState.IsVisible)
		{
			UpdateBadge(m_Text, m_Image, m_TargetState);
			UpdateVisibility(m_Text, m_Image, m_TargetState.IsVisible);
			
			UpdateBadge(m_TempText, m_TempImage, m_CurrentState);
		}
		else
		{
			UpdateBadge(m_TempText, m_TempImage, m_TargetState);
		}
		UpdateVisibility(m_TempText, m_TempImage, true);
	}

	private void UpdateBadge(UIText _Text, UIImage _Image, BadgeState _State)
	{
		Rect textRect = CalcRect(_State.Text);
		// Sets the badge's own rect to the text rect widened by 5 on each side, so 16 wide becomes
		// 26. The last UpdateBadge call decides the badge's size.
		RectInLCS = new RectOffset(5, 5, 0, 0).Add(textRect);
		
		if (_Text.IsNotNULL())
		{
			_Text.Text = _State.Text;
			_Text.Rect = textRect;
		}
		
		if (_Image.IsNotNULL())
		{
			UIStyleStateType spriteState = GetStyleSpriteState(_State.Type);
			_Image.State = spriteState;
			
			UISize spriteSize = Style.GetSpriteSize(spriteState);
			// Grows the image to at least the sprite size, centered on the text. For example, a
			// 20x20 sprite over 16x18 text gives deltas of 4 and 2, and an image at (x-2, y-1)
			// sized 20x20.
			float deltaX = Mathf.Max(spriteSize.width - textRect.width, 0);
			float deltaY = Mathf.Max(spriteSize.height - textRect.height, 0);

			_Image.Rect = new Rect(textRect.x - deltaX / 2, textRect.y - deltaY / 2, textRect.width + deltaX, textRect.height + deltaY);
		}
	}

	private void UpdateVisibility(UIText _TextNode, UIImage _ImageNode, bool _IsVisible)
	{
		// The XOR is true only when the current active flag differs from the wanted one, so
		// SetActive runs only on a real change.
		if (_TextNode.IsNotNULL() && _TextNode.gameObject.activeSelf ^ _IsVisible)
		{
			_TextNode.gameObject.SetActive(_IsVisible);
		}
		
		if (_ImageNode.IsNotNULL() && _ImageNode.gameObject.activeSelf ^ _IsVisible)
		{
			_ImageNode.gameObject.SetActive(_IsVisible);
		}
	}

	private void AnimateStateChanging()
	{
		if (m_CurrentState.Equals(m_TargetState))
			return;

		if (m_StartChangeTime == null)
		{
			FinishChangeState();
			return;
		}

		float time = Time.time - m_StartChangeTime.Value;
		// Once more time has passed than delay plus duration, the change is committed.
		if (m_TransitionDelay + m_TransitionDuration < time)
		{
			FinishChangeState();
			return;
		}

		float startAlpha = 1;
		float endAlpha = 0;
		// The temp nodes fade in only when going from hidden to visible; in every other case they
		// fade out.
		if (!m_CurrentState.IsVisible && m_TargetState.IsVisible)
		{
			startAlpha = 0;
			endAlpha = 1;
		}
			
		// Alpha holds at the start value through the delay, then eases. For example, with a delay
		// of 0.8 and a duration of 0.2, a time of 0.9 feeds a progress of 0.5 into the ease
		// function.
		float curAlpha = time < m_TransitionDelay
			? startAlpha
			: Mathf.Lerp(startAlpha, endAlpha, EaseFunction.Default.Get((time - m_TransitionDelay) / m_TransitionDuration));

		m_TempImage.SetAlpha(curAlpha);
		m_TempText.SetAlpha(curAlpha);
	}

	private void FinishChangeState()
	{
		m_StartChangeTime = null;
		
		SetCurentState(m_TargetState);
		HideTargetStateNodes();
	}

	private void HideTargetStateNodes()
	{
		if (m_TempImage.IsNotNULL())
		{
			m_TempImage.SetAlpha(0f);
			m_TempImage.gameObject.SetActive(false);
		}
		if (m_TempText.IsNotNULL())
		{
			m_TempText.SetAlpha(0f);
			m_TempText.gameObject.SetActive(false);
		}
	}

	private Rect CalcRect(string _Text)
	{
		// Without a style there is nothing to measure, so the rect collapses to zero.
		if (UIStyle.IsNullOrNone(Style))
		{
			return Rect.zero;
		}

		// Non-HD text of width 15 gives a width of max(16, 15) = 16 and a height of 18. Half the
		// text size (7.5) minus its ceiling (8) adds -0.5, so a pivot x of 1 puts x at -16.5.
		UISize minSize = AppConfig.IS_HD ? new UISize(8f, 8f) : new UISize(16f, 18f);

		Vector2 size = Style.CalcSize(_Text);
		float width = Mathf.Max(minSize.width, size.x);
		size /= 2;
		
		Rect result = Style.AddPaddingToRect(
			new Rect(-width * m_Pivot.x + size.x - Mathf.Ceil(size.x), -minSize.height * m_Pivot.y + size.y - Mathf.Ceil(size.y), width, minSize.height));

		return result;
	}

	private static UIStyleStateType GetStyleSpriteState(StateType _State)
	{
		switch (_State)
		{
			case StateType.MAJOR:
				return UIStyleStateType.Normal;
			case StateType.MINOR:
				return UIStyleStateType.Active;
			default:
				// Any type outside MAJOR and MINOR throws.
				throw new ArgumentOutOfRangeException("_State", _State, null);
		}
	}

	/// <summary>
	/// Returns null for a null delegate or a zero count, which hides the badge; a count of 3 gives
	/// "3".
	/// </summary>
	private static Func<string> ConvertCountToString(Func<int> _GetValue)
	{
		return (() =>
		{
			if (_GetValue != null)
			{
				int count = _GetValue();
				if (count != 0)
				{
					return count.ToString();
				}
			}

			return null;
		});
	}
}
