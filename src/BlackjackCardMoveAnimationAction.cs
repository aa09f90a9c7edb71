/// <summary>
/// Animates any change over a fixed duration by handing a phase from 0 to 1 to an interpolation
/// delegate. Update passes the clamped fraction of m_AnimationLength that has elapsed, and pops the
/// action once the full length has passed. Stop passes 1, so the end state is reached even when
/// frames skipped past it. The two static factories build such delegates from matrices, and either
/// callback may be null.
/// </summary>
public class BlackjackCardMoveAnimationAction : GameActions.GameAction
{
	public delegate void InterpolateMethod(float _Phase);

	private bool m_Instant;

	private float m_StartTime;

	private float m_AnimationLength;

	private InterpolateMethod m_Interpolate;

	private System.Action m_OnStart;

	private System.Action m_OnFinish;

	public BlackjackCardMoveAnimationAction(float _AnimationLength, InterpolateMethod _Interpolation, System.Action _OnStart = null, System.Action _OnFinish = null, bool _Instant = false)
	{
		m_Instant = _Instant;
		m_AnimationLength = _AnimationLength;
		m_Interpolate = _Interpolation;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
	}

	/// <summary>
	/// Position, rotation and scale are lerped separately from the two matrices. _Local switches
	/// position and rotation between local and world space, but scale is always written to
	/// localScale.
	/// </summary>
	public static InterpolateMethod DefaultInterpolateMethod(UnityEngine.Matrix4x4 _Source, UnityEngine.Matrix4x4 _Target, UnityEngine.Transform _Transform, bool _Local)
	{
		return delegate(float _Phase)
		{
			if (!_Local)
			{
				_Transform.position = UnityEngine.Vector3.Lerp(_Source.GetPosition(), _Target.GetPosition(), _Phase);
				_Transform.rotation = UnityEngine.Quaternion.Lerp(_Source.GetRotation(), _Target.GetRotation(), _Phase);
				_Transform.localScale = UnityEngine.Vector3.Lerp(_Source.GetScale(), _Target.GetScale(), _Phase);
			}
			else
			{
				_Transform.localPosition = UnityEngine.Vector3.Lerp(_Source.GetPosition(), _Target.GetPosition(), _Phase);
				_Transform.localRotation = UnityEngine.Quaternion.Lerp(_Source.GetRotation(), _Target.GetRotation(), _Phase);
				_Transform.localScale = UnityEngine.Vector3.Lerp(_Source.GetScale(), _Target.GetScale(), _Phase);
			}
		};
	}

	/// <summary>
	/// The start matrix is captured when this factory is called, not when the action starts, so any
	/// move of the card in between is overwritten on the first frame. The Unclamped lerps let an
	/// ease function that returns values outside 0 to 1 carry the card past its end points.
	/// </summary>
	public static InterpolateMethod CardMoveInterpolateMethod(Card _Card, UnityEngine.Matrix4x4 _EndPoint, EaseFunction _EaseFunction)
	{
		UnityEngine.Matrix4x4 startPoint = _Card.transform.GetMatrix();
		return delegate(float _Phase)
		{
			_Phase = _EaseFunction.Get(_Phase);
			_Card.transform.position = UnityEngine.Vector3.LerpUnclamped(startPoint.GetPosition(), _EndPoint.GetPosition(), _Phase);
			_Card.transform.rotation = UnityEngine.Quaternion.LerpUnclamped(startPoint.GetRotation(), _EndPoint.GetRotation(), _Phase);
			_Card.transform.localScale = UnityEngine.Vector3.LerpUnclamped(startPoint.GetScale(), _EndPoint.GetScale(), _Phase);
		};
	}

	public override void Start()
	{
		m_StartTime = UnityEngine.Time.time;
		if (m_OnStart != null)
		{
			m_OnStart();
		}
		if (m_Instant)
		{
			Pop();
		}
	}

	public override void Stop()
	{
		if (m_Interpolate != null)
		{
			m_Interpolate.Invoke(1f);
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Update()
	{
		if (m_Interpolate != null)
		{
			// With m_AnimationLength 0.5 and 0.2 s elapsed, the delegate gets 0.4.
			m_Interpolate.Invoke(UnityEngine.Mathf.Clamp01((UnityEngine.Time.time - m_StartTime) / m_AnimationLength));
		}
		if (m_StartTime + m_AnimationLength <= UnityEngine.Time.time)
		{
			Pop();
		}
	}

	public override void Abort()
	{
	}
}
