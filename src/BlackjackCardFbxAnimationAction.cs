/// <summary>
/// Poses a card or other object from a named clip of a Unity Animation by sampling the clip at the
/// elapsed time each frame, instead of letting it play. Start falls back to the card's own
/// animation when none was passed and clears Static. Stop snaps to the clip's last frame, halts the
/// clip, sets Static again and runs the finish callback.
/// </summary>
public class BlackjackCardFbxAnimationAction : GameActions.GameAction
{
	private bool m_Instant;

	private float m_StartTime;

	private string m_Name;

	private UnityEngine.Animation m_Animation;

	private UnityEngine.Vector3 m_Offset;

	private Card m_Card;

	private System.Action m_OnStart;

	private System.Action m_OnFinish;

	public BlackjackCardFbxAnimationAction(Card _Card, UnityEngine.Animation _Animation, string _Name, bool _Instant, System.Action _OnFinish, System.Action _OnStart = null)
	{
		m_Instant = _Instant;
		m_Name = _Name;
		m_Animation = _Animation;
		m_Offset = UnityEngine.Vector3.zero;
		m_Card = _Card;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
	}

	public override void Start()
	{
		if (m_Card != null)
		{
			m_Card.Static = false;
			if (m_Animation == null)
			{
				m_Animation = m_Card.AnimationCard.Animation;
			}
		}
		m_StartTime = UnityEngine.Time.time;
		SetPhase(0f);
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
		SetPhase(m_Animation[m_Name].length);
		m_Animation.Stop();
		if (m_Card != null)
		{
			m_Card.Static = true;
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Update()
	{
		// Elapsed time is clamped to the clip length, so a late frame samples the final pose
		// rather than running past it.
		SetPhase(UnityEngine.Mathf.Clamp(UnityEngine.Time.time - m_StartTime, 0f, m_Animation[m_Name].length));
		if (m_StartTime + m_Animation[m_Name].length <= UnityEngine.Time.time)
		{
			Pop();
		}
	}

	public override void Abort()
	{
	}

	/// <summary>
	/// Play with StopAll, then setting time and calling Sample, poses the object at _Phase.
	/// Stopping the clip afterwards keeps it from advancing by itself, so only this method moves
	/// the pose.
	/// </summary>
	private void SetPhase(float _Phase)
	{
		m_Animation.Play(m_Name, UnityEngine.PlayMode.StopAll);
		m_Animation[m_Name].time = _Phase;
		m_Animation.Sample();
		m_Animation.Stop(m_Name);
		m_Animation.transform.position += UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, m_Offset, _Phase / m_Animation[m_Name].length);
	}
}
