/*
 * Keeps one full-screen splash that survives scene loads, swallows input and animates a progress
 * value toward targets set by SetProgressRange. DestroyInstance either removes it at once, running
 * queued callbacks newest first, or, when finishing, drives progress to 1 over a second. DoUpdate
 * then calls DestroyInstance again with finishing cleared, so the immediate path runs. Instance is
 * the shared handle and is cleared on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class UISplash : UINode
{
	private const float REST_TIME = 1f;

	public static UISplash Instance;

	protected float m_Progress;

	/// <summary>
	/// A negative value means there is no target, so DoUpdate leaves progress alone.
	/// </summary>
	private float m_TargetProgress = -1f;

	private float m_Speed;

	private float m_SlowDownRange;

	private float m_FinalProgress;

	private bool m_Finishing;

	private UIText m_Label;

	private string m_Message = string.Empty;

	/// <summary>
	/// Callbacks to run when the splash goes away; they are popped last-in, first-out.
	/// </summary>
	private readonly Stack<Action> m_Finished = new Stack<Action>();

	public static event Action OnSplashRemoved;

	public static UISplash Instantiate()
	{
		return Instantiate(string.Empty);
	}

	public static UISplash Instantiate(string _Msg)
	{
		Print.Log("LoginSplash Instantiate");
		if (Instance.IsNotNULL())
			DestroyInstance();
		GameObject gameObject = new GameObject("Processing");
		Instance = gameObject.AddComponent(AppConfig.SPLASH_TYPE) as UISplash;
		Instance.m_Progress = 0f;
		Instance.Message = _Msg;
		return Instance;
	}

	public static void HardRemove()
	{
		if (!Instance.IsNULL())
		{
			Print.Log("Splash HardRemove");
			// Destroys at once, without animating and without running queued callbacks.
			UnityEngine.Object.DestroyImmediate(Instance.gameObject);
		}
	}

	public static void DestroyInstance(bool _Finishing = false, Action _Finished = null)
	{
		if (Instance.IsNULL())
		{
			Print.LogWarning("Trying to remove null Splash");
			if (_Finished != null)
				_Finished();
			return;
		}
		Print.Log("Splash Remove");
		// A second call while a finishing animation runs does not restart it; its callback just
		// joins the queue.
		if (!Instance.m_Finishing)
		{
			Instance.m_Finishing = _Finishing;
			Instance.m_FinalProgress = 1f;
		}
		if (_Finished != null)
			Instance.m_Finished.Push(_Finished);
		if (!Instance.m_Finishing)
		{
			UISplash splash = Instance;
			while (splash.m_Finished.Count > 0)
			{
				Action item = splash.m_Finished.Pop();
				item();
			}
			splash.Remove(-1f);
		}
		else
		{
			SetProgressRange(Instance.m_FinalProgress, 1f);
		}
	}

	public static void SetProgressRange(float _TargetPhase, float _TargetTime, float _SlowDownRange = -1f)
	{
		if (!Instance.IsNULL())
		{
			Instance.m_TargetProgress = _TargetPhase;
			Instance.m_SlowDownRange = _SlowDownRange;
			// Speed covers the distance in the given time: progress 0.2, target 1 and time 1 give
			// 0.8 per second. A time of zero or less gives speed 0.
			Instance.m_Speed = ((_TargetTime <= 0f) ? 0f : (Mathf.Abs(_TargetPhase - Instance.m_Progress) / _TargetTime));
		}
	}

	private string Message
	{
		set
		{
			m_Message = value;
			if (m_Label.IsNotNULL())
			{
				UIStyle style = UIRender.GetStyle("splash_label");
				Vector2 vector = style.CalcSize(m_Message);
				m_Label.Rect = new Rect((float)RectInLCS.width - 20f - vector.x, (float)RectInLCS.height - 10f - vector.y, vector.x, vector.y);
				m_Label.Text = m_Message;
			}
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
		}
	}

	private void Update()
	{
		DoUpdate();
	}

	protected virtual void DoUpdate()
	{
		if (m_TargetProgress >= 0f)
		{
			float num = m_TargetProgress - m_Progress;
			float velocity = Mathf.Sign(num) * m_Speed;
			// Inside the slow-down range, speed scales linearly with the remaining distance, so a
			// range of 0.2 with 0.1 left halves it.
			if (m_SlowDownRange > 0f && Mathf.Abs(num) < m_SlowDownRange)
				velocity = Mathf.Sign(num) * Mathf.Lerp(0f, m_Speed, Mathf.Abs(num) / m_SlowDownRange);
			// Clamping at the target stops overshoot in either direction.
			m_Progress = Mathf.Clamp(m_Progress + velocity * Time.deltaTime, (num < 0f) ? m_TargetProgress : 0f, (num > 0f) ? m_TargetProgress : 1f);
			if (m_Progress == m_TargetProgress || (m_Finishing && m_Progress == m_FinalProgress))
			{
				m_TargetProgress = -1f;
				if (m_Finishing)
				{
					m_Finishing = false;
					DestroyInstance();
				}
			}
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		UnityEngine.Object.DontDestroyOnLoad(this);
		ResetHotControlAndFocusControl();
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Splash);
		CreateView();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		if (UISplash.OnSplashRemoved != null)
			UISplash.OnSplashRemoved();
		Instance = null;
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		// These event types are passed to UseEvent before base handling.
		if (_Event.Type == UIEventType.Input || _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe || _Event.Type == UIEventType.Scroll)
			UseEvent(_Event);
		base.OnProcessEvent(_Event);
	}

	protected virtual void CreateView()
	{
		UIStyle style = UIRender.GetStyle("splash_label");
		Vector2 vector = style.CalcSize(m_Message);
		m_Label = UIText.Create(this, "splash_label", new Rect((float)RectInLCS.width - 20f - vector.x, (float)RectInLCS.height - 10f - vector.y, vector.x, vector.y), m_Message, style);
	}
}
