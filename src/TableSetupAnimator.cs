/*
 * Wraps a state-machine animation graph and exposes its string-named states as values of an enum
 * chosen by the subclass. Init must run first: it stores the table, loads the graph, subscribes to
 * its five callbacks and starts it in DefaultValue's state with an animation set picked from the
 * screen. Afterwards Update drives the graph each frame, GotoState requests states by enum name,
 * and graph callbacks become the public C# events until OnDestroy unsubscribes.
 */
using System;
using UnityEngine;


public abstract class TableSetupAnimator : MonoBehaviour
{
	protected ISMAnimGraph m_Graph = null;

	protected Table m_Table = null;

	/// <summary>
	/// Member names of this enum must match the graph's state names for GetMode to translate them.
	/// </summary>
	protected abstract Type EnumType { get; }

	/// <summary>
	/// Returned when a graph state is absent or its name is not a member of EnumType.
	/// </summary>
	protected abstract Enum InvalidValue { get; }

	protected abstract Enum DefaultValue { get; }

	protected abstract ISMAnimGraph LoadGraph();


	/// <summary>
	/// These getters read m_Graph directly, so they need Init to have run; InTransition is also
	/// true for a transition from a state to itself, which IsChanging excludes.
	/// </summary>
	public bool    InTransition { get { return m_Graph.CurTransition  != null; } }
	public bool    IsChanging   { get { return m_Graph.CurTransition  != null && m_Graph.CurTransition.Src != m_Graph.CurTransition.Dst; } }

	public Enum    CurState     { get { return m_Graph.CurState       != null ? GetMode( m_Graph.CurState      .Name ) : InvalidValue; } }
	public Enum    DestState    { get { return m_Graph.DestState      != null ? GetMode( m_Graph.DestState     .Name ) : InvalidValue; } }
	public Enum    FromState    { get { return m_Graph.CurTransition  != null ? GetMode( m_Graph.CurTransition .Src .Name ) : InvalidValue; } }
	public Enum    ToState      { get { return m_Graph.CurTransition  != null ? GetMode( m_Graph.CurTransition .Dst .Name ) : InvalidValue; } }

	public float?  AnimationPhase      { get { return m_Graph.AnimationPhase; } }
	public float?  AnimationDuration   { get { return m_Graph.AnimationDuration; } }
	public bool    InBlend             { get { return m_Graph.InBlend; } }
	public float?  BlendPhase          { get { return m_Graph.BlendPhase; } }
	public float?  BlendDuration       { get { return m_Graph.BlendDuration; } }


	//##############################################################################
	public event Action<Enum>                DestStateChanged;
	public event Action<Enum, Enum>          TransitionStarted;
	public event Action<Enum, Enum>          TransitionFinished;
	public event Action<Enum, Enum, float, float> SampleAnimation;
	public event Action<Enum, Enum, Enum, float, float> SampleBlending;


	//##############################################################################
	public void	Init(Table _Table)
	{
		m_Table = _Table;
		m_Graph = LoadGraph();

		m_Graph.OnDestStateChanged   += OnDestStateChanged;
		m_Graph.OnTransitionStart    += OnTransitionStart;
		m_Graph.OnTransitionFinish   += OnTransitionFinish;
		m_Graph.OnSampleAnimation    += OnSampleAnimation;
		m_Graph.OnSampleBlending     += OnSampleBlending;

		// Handlers are attached before the graph starts, so callbacks it raises while starting are
		// already forwarded.
		m_Graph.Init(gameObject, DefaultValue.ToString(), GetAnimSetName());

	}

	//----------------------------------------------------------------------------
	public void GotoState(Enum _State)
	{
		// Before Init the request is ignored; the enum value's name is used as the target state.
		if (m_Graph != null)
			m_Graph.Goto(_State.ToString());
	}

	//----------------------------------------------------------------------------
	void Update()
	{
		if (m_Graph != null) 
			m_Graph.DoUpdate();
	}

	//----------------------------------------------------------------------------
	void OnDestroy()
	{
		if (m_Graph == null)
			return;

		m_Graph.OnDestStateChanged   -= OnDestStateChanged;
		m_Graph.OnTransitionStart    -= OnTransitionStart;
		m_Graph.OnTransitionFinish   -= OnTransitionFinish;
		m_Graph.OnSampleAnimation    -= OnSampleAnimation;
		m_Graph.OnSampleBlending     -= OnSampleBlending;
	}

	//----------------------------------------------------------------------------
	void OnDestStateChanged(SMState _State)
	{
		// Each handler drops a null argument and fires only when its event has subscribers.
		if (_State != null && DestStateChanged != null)
			DestStateChanged(GetMode(_State.Name));
	}

	void OnTransitionStart(SMTransition _Transition)
	{
		if (_Transition != null && TransitionStarted != null)
			TransitionStarted(GetMode( _Transition.Src.Name), GetMode( _Transition.Dst.Name));
	}

	void OnTransitionFinish(SMTransition _Transition)
	{
		if (_Transition != null && TransitionFinished != null)
			TransitionFinished(GetMode(_Transition.Src.Name), GetMode(_Transition.Dst.Name));
	}

	void OnSampleAnimation(IAnimatableTransition _Transition)
	{
		if (_Transition != null && SampleAnimation != null)
			SampleAnimation(GetMode(_Transition.Src.Name), GetMode(_Transition.Dst.Name), _Transition.AnimPhase, _Transition.AnimDuration);
	}

	void OnSampleBlending(SMBlendTransition _Transition)
	{
		if (_Transition != null && SampleBlending != null)
			SampleBlending(GetMode(_Transition.Src.Name), GetMode(_Transition.Dst.Name), GetMode(_Transition.DstOld.Name), _Transition.BlendPhase.Value, _Transition.BlendDuration.Value);
	}

	//----------------------------------------------------------------------------
	protected virtual string GetAnimSetName()
	{
		if (AppConfig.IS_HD)
		{
			return "HD";
		}
		else
		{
			const float RATIO_MARGIN = 0.05f;
			const float RATIO_IPHONE_5 = 1136f / 640f;
			const float RATIO_IPHONE_X = 2436f / 1125f;

			float width = UICamera.ScreenRect.width;
			float height = UICamera.ScreenRect.height;
			// The 0.05 margin lifts near-threshold screens up a band: 1920x1080 gives 1.828, above
			// 1136/640 (1.775) but below 2436/1125 (2.165), so iPhone5; 960x640 gives 1.55, so
			// iPhone4; 1024x768 gives 1.383, so iPad.
			float ratio = width / height + RATIO_MARGIN;
			if (ratio > RATIO_IPHONE_X)
			{
				return "iPhoneX";
			}
			else if (ratio > RATIO_IPHONE_5)
			{
				return "iPhone5";
			}
			else if (ratio > 1.5f)
			{
				return "iPhone4";
			}
			else
			{
				return "iPad";
			}
		}
	}

	//----------------------------------------------------------------------------
	Enum GetMode(string _Name)
	{
		// Checking first avoids the exception Enum.Parse throws for an unknown name; the check is
		// case-sensitive.
		if (!Enum.IsDefined(EnumType, _Name))
			return InvalidValue;

		return (Enum)Enum.Parse(EnumType, _Name);
	}
}
