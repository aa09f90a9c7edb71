/*
 * Runs tutorial hints as keyed steps that each, after a delay, queue an animation into a pool that
 * plays one animation at a time on a dedicated child node. Each Unity Update first ticks all
 * steps, which may enqueue, and then advances the pool: a finished current animation is dropped
 * and the oldest queued one is started. An animation waits for its resolver, runs its enumerable
 * as a coroutine, then clears the root's nodes and reports whether it completed, so its step can
 * repeat or signal that the hint was shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUITutorialBase : UINode, GUITutorialBase.IAnimationPool
{
	/// <summary>
	/// One run of a hint: Start is ignored once the run has started or finished, and Finish acts
	/// only once, whether reached by completion or by Abort.
	/// </summary>
	public class TutorialAnimation
	{
		private readonly Func<bool> m_Resolver;

		private readonly Func<UINode, IEnumerable> m_Animation;

		private readonly Action<bool> m_OnFinished;

		private UINode m_Group;

		private Coroutine m_Coroutine;

		private bool m_Started;

		public bool Animating { get; private set; }

		public bool Finished { get; private set; }

		public TutorialAnimation(Func<bool> _Resolver, Func<UINode, IEnumerable> _Animation, Action<bool> _OnFinished)
		{
			m_Resolver = _Resolver;
			m_Animation = _Animation;
			m_OnFinished = _OnFinished;
		}

		public void Start(UINode _Group)
		{
			if (!m_Started && !Finished)
			{
				m_Started = true;
				m_Group = _Group;
				m_Coroutine = m_Group.StartCoroutine(Coroutine());
			}
		}

		public void Abort()
		{
			Finish(false);
		}

		private IEnumerator Coroutine()
		{
			// The resolver is polled once per frame; Animating stays false until it passes, so a
			// waiting hint does not count as showing.
			yield return WaitForResolve();
			Animating = true;
			yield return m_Animation(m_Group).GetEnumerator();
			Finish(true);
		}

		private IEnumerator WaitForResolve()
		{
			if (m_Resolver != null)
			{
				while (!m_Resolver())
				{
					yield return null;
				}
			}
		}

		private void Finish(bool _Comleted)
		{
			// A second call, such as an Abort after completion, does nothing. Nodes are removed
			// only if the run started, because m_Group is unset before then; an animation aborted
			// while still queued reports false.
			if (!Finished)
			{
				Finished = true;
				Animating = false;
				if (m_Started)
				{
					m_Group.StopCoroutine(m_Coroutine);
					m_Group.RemoveAllNodes();
				}
				if (m_OnFinished != null)
				{
					m_OnFinished(_Comleted);
				}
			}
		}
	}

	protected class TutorialStep
	{
		private readonly IAnimationPool m_Pool;

		private readonly Func<bool> m_AnimationResolver;

		private readonly Func<UINode, IEnumerable> m_AnimationCoroutine;

		private readonly Action m_OnAnimationShown;

		private float m_RepeatRate;

		private TutorialAnimation m_Animation;

		/// <summary>
		/// Time at which Update queues the animation; -1 disarms the step.
		/// </summary>
		private float m_FireTime = -1f;

		public TutorialStep(IAnimationPool _Pool, Func<bool> _Resolver, Func<UINode, IEnumerable> _Animation, Action _OnAnimationShown = null)
		{
			m_Pool = _Pool;
			m_AnimationResolver = _Resolver;
			m_AnimationCoroutine = _Animation;
			m_OnAnimationShown = _OnAnimationShown;
		}

		public void Start(float _Delay, float _RepeatRate = -1f)
		{
			Stop();
			m_FireTime = Time.time + _Delay;
			m_RepeatRate = _RepeatRate;
		}

		public void Stop()
		{
			// Both are cleared before Abort because Abort calls OnAnimationFinished, which would
			// otherwise reschedule a repeating step.
			m_FireTime = -1f;
			m_RepeatRate = -1f;
			if (m_Animation != null)
			{
				m_Animation.Abort();
				m_Animation = null;
			}
		}

		public void Update()
		{
			// Fire time is reset before queueing, so later frames past the same time do not
			// enqueue again; the new animation may wait behind others in the pool.
			if (m_FireTime > 0f && Time.time > m_FireTime)
			{
				m_FireTime = -1f;
				m_Animation = new TutorialAnimation(m_AnimationResolver, m_AnimationCoroutine, OnAnimationFinished);
				m_Pool.Add(m_Animation);
			}
		}

		private void OnAnimationFinished(bool _Completed)
		{
			m_Animation = null;
			if (_Completed && m_OnAnimationShown != null)
			{
				m_OnAnimationShown();
			}
			// Repeats count from the end of the previous run, e.g. rate 10 with an animation
			// ending at 42 s re-queues at 52 s.
			if (m_RepeatRate > 0f)
			{
				m_FireTime = Time.time + m_RepeatRate;
			}
		}
	}

	protected interface IAnimationPool
	{
		void Add(TutorialAnimation _Animation);
	}

	private TutorialAnimation m_CurrentAnimation;

	private UINode m_AnimationRoot;

	private readonly List<TutorialAnimation> m_AnimationPool = new List<TutorialAnimation>();

	private readonly Dictionary<Enum, TutorialStep> m_Steps = new Dictionary<Enum, TutorialStep>();

	public bool Animating
	{
		get
		{
			return m_CurrentAnimation != null && m_CurrentAnimation.Animating;
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		m_AnimationRoot = UINode.Create(this, "tutorial_animation_root", RectInLCS, false);
	}

	protected void NewStep(Enum _Key, TutorialStep _Step)
	{
		// Dictionary.Add throws on a duplicate key.
		m_Steps.Add(_Key, _Step);
	}

	protected TutorialStep GetStep(Enum _Key)
	{
		if (m_Steps.ContainsKey(_Key))
		{
			return m_Steps[_Key];
		}
		return null;
	}

	protected void StopAllSteps()
	{
		foreach (KeyValuePair<Enum, TutorialStep> step in m_Steps)
		{
			step.Value.Stop();
		}
	}

	protected void StopSteps(params Enum[] _Keys)
	{
		foreach (KeyValuePair<Enum, TutorialStep> step in m_Steps)
		{
			if (_Keys.Contains(step.Key))
			{
				step.Value.Stop();
			}
		}
	}

	protected void StartStep(Enum _Key, float _Delay, float _RepeatRate = -1f)
	{
		// Unknown keys and null steps are ignored.
		if (m_Steps.ContainsKey(_Key) && m_Steps[_Key] != null)
		{
			m_Steps[_Key].Start(_Delay, _RepeatRate);
		}
	}

	private void UpdateAnimationPool()
	{
		// Animations play in FIFO order, and one aborted while queued is removed without being
		// started.
		if (m_CurrentAnimation != null && m_CurrentAnimation.Finished)
		{
			m_CurrentAnimation = null;
		}
		if (m_CurrentAnimation == null && m_AnimationPool.Count > 0)
		{
			m_CurrentAnimation = m_AnimationPool[0];
			m_AnimationPool.RemoveAt(0);
			if (m_CurrentAnimation != null && !m_CurrentAnimation.Finished)
			{
				m_CurrentAnimation.Start(m_AnimationRoot);
			}
		}
	}

	public void Add(TutorialAnimation _Animation)
	{
		// The same animation object is queued at most once.
		if (!m_AnimationPool.Contains(_Animation))
		{
			m_AnimationPool.Add(_Animation);
		}
	}

	protected IEnumerable HandMoveAnimation(UINode _Root, bool _Finger, Func<Vector2> _Point, float _Delay = 0f)
	{
		// Finger style and size depend on AppConfig.IS_HD, while the open hand gets no size.
		UIFinger hand = UIFinger.Instantiate(_Root, _Finger ? (AppConfig.IS_HD ? UIRender.GetStyle("tcpoker_tutorial_finger_hd") : UIRender.GetStyle("tcpoker_tutorial_finger")) : UIRender.GetStyle("tcpoker_tutorial_hand"), _Finger ? ((Vector2?)(AppConfig.IS_HD ? new Vector2(180f, 300f) : new Vector2(220f, 340f))) : ((Vector2?)null));
		if (_Delay > 0f)
		{
			yield return new WaitForSeconds(_Delay);
		}
		// _Point is evaluated only after the delay, so it picks up the target's position at that
		// moment.
		yield return hand.MoveTouchRemove(_Point(), 1f, 0.3f, 1f);
		hand.Remove(-1f);
	}

	protected Vector2 GetNodePosition(UINode _Node)
	{
		// A null node yields Vector2.zero instead of throwing.
		if (_Node.IsNotNULL())
		{
			return _Node.RectInWCS.center;
		}
		return Vector2.zero;
	}

	private void Update()
	{
		foreach (TutorialStep value in m_Steps.Values)
		{
			value.Update();
		}
		UpdateAnimationPool();
	}
}
