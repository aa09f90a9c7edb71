/// <summary>
/// Waits a set time without animating anything. Start records the time and runs the start callback.
/// Update pops the action once m_WaitTime has passed, and Stop, which Abort also uses, runs the
/// finish callback.
/// </summary>
public class BlackjackChipIdleAnimation : GameActions.GameAction
{
	private float m_WaitTime;

	private float m_StartTime;

	private bool m_Instant;

	private System.Action m_OnStart;

	private System.Action m_OnFinish;

	public BlackjackChipIdleAnimation(float _WaitTime, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
	{
		m_Instant = _Instant;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_WaitTime = _WaitTime;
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

	public override void Update()
	{
		if (Finished())
		{
			Pop();
		}
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Abort()
	{
		Stop();
	}

	public bool Finished()
	{
		// The comparison is strict, so a zero wait still needs a later frame.
		return UnityEngine.Time.time - m_StartTime > m_WaitTime;
	}
}
