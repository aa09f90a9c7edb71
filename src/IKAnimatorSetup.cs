/*
 * Drives FinalIK InteractionSystem effectors from the Animator's layer 0 state. Each
 * HandAnimationStateData entry pairs a state name with a mask, and the reserved descriptor turns
 * that mask into the name of a child under the sibling "Modifiers" object. Init must run first,
 * ReserveModifier must supply a descriptor, and UpdateIK is then called each frame. UpdateIK
 * resets when the state hash changes and starts the matched state's object. During a transition
 * into another mapped state it routes effectors to a floating modifier whose pose and weights are
 * blended between the current and next objects. Finally it ticks the InteractionSystem with
 * elapsed state time in seconds.
 */
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;


public class IKAnimatorSetup : MonoBehaviour
{
    /// <summary>
    /// Callers supply this through ReserveModifier, and GetModiferName uses it to turn a state's
    /// mask into a key for m_TargetMap.
    /// </summary>
    public interface IModifierDescriptor
    {
        string GetDescStringForModifier(string _Mask);
    }

	/// <summary>
	/// StateName is matched with IsName against layer 0, and StateMask is handed to the descriptor;
	/// list order decides which entry wins when several match.
	/// </summary>
	[System.Serializable]
	public class HandAnimationStateData
	{
		public string		StateName;
		public string		StateMask;
	}

	private const string		MODIFERS = "Modifiers";
    /// <summary>
    /// Init fills this map, keyed by child name; Dictionary.Add throws on duplicate names, so
    /// children of Modifiers must be uniquely named.
    /// </summary>
    private Dictionary<string, IKModifier> m_TargetMap = new Dictionary<string, IKModifier>();

    [SerializeField]
    private InteractionObject m_CurrInteractionObject = null;
    /// <summary>
    /// Non-null only while a floating blend toward another state's object is in progress;
    /// CheckFloatingIK sets it and ResetModifier clears it.
    /// </summary>
    [SerializeField]
    private InteractionObject m_NextInteractionObject = null;
	[SerializeField]
	private List<HandAnimationStateData>		m_HandInteractionMap = null;
	private InteractionSystem					m_InteractionSystem = null;
	private Animator							m_Animator = null;
	private bool								m_InteractionStarted = false;
	/// <summary>
	/// Holds the fullPathHash of the state that started the interaction; UpdateIK resets everything
	/// when the live hash differs, and 0 is the cleared value.
	/// </summary>
	private int									CurrentState = 0;


	/// <summary>
	/// ResetModifier does not clear this, so it keeps the last object selected by
	/// CheckCurrentStateIK.
	/// </summary>
	public  Transform							LastModifier { get; private set; }
	public  IKModifier							Modifier { get; private set; }
	public InteractionSystem					InteractionSystem { get { return m_InteractionSystem; } }
	public IModifierDescriptor					ModifierDesc { get; private set; } 

	/// <summary>
	/// Effectors this component drives; each modifier's own list filters them, and an empty list
	/// accepts all.
	/// </summary>
	[SerializeField]
	FullBodyBipedEffector[]						m_Effectors = null;
	/// <summary>
	/// The "FloatingModifier" child, whose InteractionObject receives copied or blended curves
	/// during transitions.
	/// </summary>
	private IKModifier							m_FloatingMod;

	private void								Awake()
    {
    }

    public void Init()
    {
        // Find returns null if the parent lacks a Modifiers child or it lacks FloatingModifier,
        // and the next lines would then throw.
        Transform modifiers = transform.parent.Find(MODIFERS);
        m_FloatingMod = modifiers.Find("FloatingModifier").GetComponent<IKModifier>();
        // Its weight is driven from transition progress by UpdateFloatingIK instead of a fade.
        m_FloatingMod.InteractionObj.FadeInTime = 0.0f;
        m_FloatingMod.InteractionObj.NormalInterpolation = true;
        // FloatingModifier is itself a child, so it is mapped too.
        foreach (Transform _child in modifiers)
        {
            m_TargetMap.Add(_child.name, _child.GetComponent<IKModifier>());
        }
        m_Animator = GetComponent<Animator>();
        m_InteractionSystem = GetComponent<InteractionSystem>();
    }

	/// <summary>
	/// Order matters: start the current state's object, then possibly switch to the floating blend,
	/// then set weights for this frame.
	/// </summary>
	private void ProcessIk()
	{
		bool tmp = false;
		if (!tmp)
		{
			CheckCurrentStateIK();

			CheckFloatingIK();
			UpdateFloatingIK();
		}
	}

	private void CheckCurrentStateIK()
	{
		foreach (HandAnimationStateData it in m_HandInteractionMap)
		{
			if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName(it.StateName))
			{
				// Recorded even when already started, since UpdateIK compares the live hash
				// against it.
				CurrentState = m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
				if (!m_InteractionStarted)
				{
					// Every effector listed by the modifier starts the interaction; skipped effectors
					// are passed over.
					InteractionObject previousObject = m_CurrInteractionObject;
					// previousObject is captured before the loop, so after the first effector sets
					// m_CurrInteractionObject, later effectors still compare against the earlier
					// value and start too.
					foreach(FullBodyBipedEffector effector in m_Effectors)
					{ 
						if (ModifierDesc != null)
                        {
							string modName = GetModiferName(it.StateMask, ModifierDesc);
							if (m_TargetMap.ContainsKey(modName) == true )
							{
								IKModifier targetMod = m_TargetMap[modName];
								// should we process modifier thus effector
								if (targetMod.m_Effectors.Contains(effector) == false && targetMod.m_Effectors.Count > 0)
								{
									// An empty modifier effector list accepts every effector.
									continue;
								}
								InteractionObject target = targetMod.InteractionObj;

                                // Set before StartInteraction so that call uses the target's
                                // fade-in.
                                m_InteractionSystem.fadeInTime = target.FadeInTime;
                                // True only for the first accepted effector, so unbinding and
                                // reassignment happen once per target.
                                if (m_CurrInteractionObject != target)
                                {
                                    UnbindCurrentModifier();
                                    LastModifier = target.transform;
                                    Modifier = targetMod;
                                    // A newly chosen object starts at full weight;
                                    // UpdateFloatingIK lowers it during a later transition.
                                    target.CommonWeight = 1.0f;
                                }
                                if (previousObject != target)
                                {
                                    m_InteractionSystem.StartInteraction(effector, target, true);
                                }
                                m_CurrInteractionObject = target;
                                m_InteractionStarted = true;
                            }
                        }
						// Reached when there is no descriptor or the name is not mapped; the
						// return ends the scan of the remaining entries as well.
						if (!m_InteractionStarted)
						{
							return;
						}
					}
				}
            }
		}
	}

	private void CheckFloatingIK()
	{
		// Works only while layer 0 is transitioning and no blend has been set up yet, so it starts
		// a blend once per transition.
		if (!m_Animator.IsInTransition(0) || m_NextInteractionObject != null)
		{
			return;
		}
        AnimatorStateInfo nextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);
        // A zero hash means there is no next state.
        if( nextStateInfo.fullPathHash == 0 )
        {
            return;
        }

		HandAnimationStateData it = null;
		foreach (HandAnimationStateData _stateData in m_HandInteractionMap)
		{
			if (nextStateInfo.IsName(_stateData.StateName) )
			{
				it = _stateData;
				break;
			}
		}

		if (it == null)
		{
			return;
		}

        // Needs ModifierDesc set through ReserveModifier; without it no blend starts.
        if (ModifierDesc == null)
        {
            return;
        }
        string modName = GetModiferName(it.StateMask, ModifierDesc);
        IKModifier targetMod = m_TargetMap.ContainsKey(modName) ? m_TargetMap[modName] : null;
		// No blend is needed when the next state maps to the object already in use.
		if(targetMod == null || targetMod.InteractionObj == m_CurrInteractionObject)
		{
			return;
		}

		m_NextInteractionObject = targetMod.InteractionObj;
		// Stops every effector first, so effectors that the new modifier does not accept are left
		// stopped.
		foreach (FullBodyBipedEffector effector in m_Effectors)
		{
			m_InteractionSystem.StopInteraction(effector);
		}

		foreach (FullBodyBipedEffector effector in m_Effectors)
		{
			// should we process modifier thus effector
			if (targetMod.m_Effectors.Contains(effector) == false && targetMod.m_Effectors.Count > 0)
			{
				continue;
			}

			// Effectors are pointed at the floating object, not the next target; UpdateFloatingIK
			// writes its pose and curves each frame.
			m_InteractionSystem.StartInteraction(effector, m_FloatingMod.InteractionObj, true);
		}
	}

	private void UpdateFloatingIK()
	{
		// With no blend pending, the current object fades out with transition progress, for
		// example normalizedTime 0.25 gives weight 0.75.
		if (m_NextInteractionObject == null)
		{
			if (m_CurrInteractionObject != null)
			{
				if (m_Animator.IsInTransition(0))
				{
					m_CurrInteractionObject.CommonWeight = 1.0f - m_Animator.GetAnimatorTransitionInfo(0).normalizedTime;
				}
				else
				{
					m_CurrInteractionObject.CommonWeight = 1.0f;
				}
			}
			return;
		}

		// The transition has finished: the reset clears both objects and the hash, then the
		// now-current state's object is started in the same frame.
		if (m_Animator.IsInTransition(0) == false && m_NextInteractionObject != null)
		{
			ResetModifier();
			CheckCurrentStateIK();
			return;
		}

		// Move FloatingMod In Place
		if (m_CurrInteractionObject == null)
		{
			m_FloatingMod.transform.position = m_NextInteractionObject.transform.position;
			m_FloatingMod.transform.rotation = m_NextInteractionObject.transform.rotation;

			CopyInteractionObject(m_NextInteractionObject, m_FloatingMod.InteractionObj);
			m_FloatingMod.InteractionObj.CommonWeight = m_Animator.GetAnimatorTransitionInfo(0).normalizedTime;
		}
		else
		{
			m_FloatingMod.InteractionObj.CommonWeight = 1.0f;
			// Blending from one object to another: weight stays full while pose and curves are
			// interpolated.
			Lerp(m_FloatingMod.InteractionObj, m_CurrInteractionObject, m_NextInteractionObject, m_Animator.GetAnimatorTransitionInfo(0).normalizedTime);
		}
	}

	/// <summary>
	/// Pose uses the clamped t. The first curve pass covers types in _A, and the swapped pass adds
	/// only types found solely in _B, weighted by 1-(1-t)=t. For example, at t=0.3 a _B-only value
	/// is scaled by 0.3.
	/// </summary>
	private void Lerp(InteractionObject _Base, InteractionObject _A, InteractionObject _B, float _Time)
	{
		_Time = Mathf.Clamp01(_Time);
		_Base.transform.position = Vector3.Lerp(_A.transform.position, _B.transform.position, _Time);
		_Base.transform.rotation = Quaternion.Lerp(_A.transform.rotation, _B.transform.rotation, _Time);

		// Each side is evaluated at its own state's elapsed time.
		float TimeA = CurrentStateTime();
		float TimeB = NextStateTime();

		List<InteractionObject.WeightCurve> WeightCurves = new List<InteractionObject.WeightCurve>();
		List<InteractionObject.Multiplier> MultiCurves = new List<InteractionObject.Multiplier>();

		LerpCurves(WeightCurves, _A, _B, TimeA, TimeB, _Time);
		LerpCurves(WeightCurves, _B, _A, TimeB, TimeA, 1.0f - _Time);

		LerpMultipliers(MultiCurves, _A, _B, _Time);
		LerpMultipliers(MultiCurves, _B, _A, 1.0f - _Time);

		_Base.weightCurves = WeightCurves.ToArray();
		_Base.multipliers = MultiCurves.ToArray();

        _Base.Initiate();

	}

	/// <summary>
	/// Each type in _A that is not yet in the output is evaluated at its own time and lerped toward
	/// _B's matching value. For example, VA 0.8, VB 0.2 and t 0.25 give 0.65, or 0.8×0.75=0.6 if _B
	/// lacks the type. The result is baked into a constant curve because time has already been
	/// applied.
	/// </summary>
	private void LerpCurves(List<InteractionObject.WeightCurve> _WeightCurves, InteractionObject _A, InteractionObject _B, float _TimeA, float _TimeB, float _Time)
	{
		foreach (InteractionObject.WeightCurve WA in _A.weightCurves)
		{
			bool skip = false;
			// The first entry of a type wins, which also drops repeats within _A.
			foreach(InteractionObject.WeightCurve W in _WeightCurves)
			{
				if (W.type == WA.type)
				{
					skip = true;
					break;
				}
			}
			if(skip)
			{
				continue; // already has Weight Curve
			}
			float Value = 0f;
			bool valueFound = false;
			foreach (InteractionObject.WeightCurve WB in _B.weightCurves)
			{
				if (WB.type == WA.type)
				{
					float VA = WA.curve.Evaluate(_TimeA);
					float VB = WB.curve.Evaluate(_TimeB);
					Value = Mathf.Lerp(VA, VB, _Time);
					valueFound = true;
					break;
				}
			}
			if(!valueFound)
            {
                Value = WA.curve.Evaluate(_TimeA) * (1.0f - _Time);
            }

			InteractionObject.WeightCurve wc = new InteractionObject.WeightCurve();
			wc.type = WA.type;
			wc.curve = CrtInfiniteCurve(Value);

			_WeightCurves.Add(wc);
		}
	}
	/// <summary>
	/// Multipliers are matched on their (curve, result) pair, and only the factor is lerped; for
	/// example, 2 and 1 at t 0.5 give 1.5.
	/// </summary>
	private void LerpMultipliers(List<InteractionObject.Multiplier> _MultiCurves, InteractionObject _A, InteractionObject _B, float _Time)
	{
		foreach (InteractionObject.Multiplier MA in _A.multipliers)
		{
			bool toSkip = false;
			foreach (InteractionObject.Multiplier M in _MultiCurves)
			{
				if (M.curve == MA.curve && M.result == MA.result)
				{
					toSkip = true;
					break;
				}
			}
			if (toSkip)
			{
				continue;
			}

			float Value = 0f;
			bool valueFound = false;
			foreach (InteractionObject.Multiplier MB in _B.multipliers)
			{
				if (MB.curve == MA.curve && MB.result == MA.result)
				{
					float VA = MA.multiplier;
					float VB = MB.multiplier;
					Value = Mathf.Lerp(VA, VB, _Time);
					valueFound = true;
					break;
				}
			}
			if(!valueFound)
			{
				Value = MA.multiplier * (1.0f - _Time);
			}
			InteractionObject.Multiplier m = new InteractionObject.Multiplier();
			m.curve = MA.curve;
			m.result = MA.result;
			m.multiplier = Value;
			_MultiCurves.Add(m);
		}
	}

	/// <summary>
	/// Two keys with the same value and zero tangents give a flat curve, so evaluating between them
	/// returns _Value.
	/// </summary>
	private AnimationCurve CrtInfiniteCurve(float _Value)
	{
		AnimationCurve curve = new AnimationCurve();
		Keyframe kf1 = new Keyframe(0f, _Value, 0f, 0f);
		Keyframe kf2 = new Keyframe(55000f, _Value, 0f, 0f);
		curve.AddKey(kf1);
		curve.AddKey(kf2);
		return curve;
	}
	private void CopyInteractionObject(InteractionObject _From, InteractionObject _To)
	{
		List<InteractionObject.WeightCurve> _WeightCurves = new List<InteractionObject.WeightCurve>();

		foreach(InteractionObject.WeightCurve WC in _From.weightCurves)
		{
			InteractionObject.WeightCurve wc = new InteractionObject.WeightCurve();
			wc.type = WC.type;
			// A new curve built from the keys, so changes to _To's curves leave _From's curves
			// untouched.
			AnimationCurve curve = new AnimationCurve(WC.curve.keys);
			wc.curve = curve;

			_WeightCurves.Add(wc);
		}

		_To.weightCurves = _WeightCurves.ToArray();

		List<InteractionObject.Multiplier> _Mults = new List<InteractionObject.Multiplier>();
		foreach (InteractionObject.Multiplier M in _From.multipliers)
		{
			InteractionObject.Multiplier m = new InteractionObject.Multiplier();
			m.curve = M.curve;
			m.multiplier = M.multiplier;
			m.result = M.result;
			_Mults.Add(m);
		}
		_To.multipliers = _Mults.ToArray();

		_To.Initiate();
	}

	/// <summary>
	/// Virtual so subclasses can change the mask-to-name mapping; the default needs a non-null
	/// descriptor.
	/// </summary>
	protected virtual string GetModiferName(string _Mask, IModifierDescriptor _ModifierDesc)
	{
		return _ModifierDesc.GetDescStringForModifier(_Mask);
	}

	/// <summary>
	/// Converts normalized time to seconds scaled by speed, for example 1.5 on a 2 s clip at speed
	/// 1 gives 3.
	/// </summary>
	private float CurrentStateTime()
	{
		return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime * m_Animator.GetCurrentAnimatorStateInfo(0).length * m_Animator.speed;
	}
	/// <summary>
	/// Returns 0 when no next state exists.
	/// </summary>
	private float NextStateTime()
	{
        AnimatorStateInfo nextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);
        if( nextStateInfo.fullPathHash == 0 )
        {
            return 0.0f;
        }
        return nextStateInfo.normalizedTime * nextStateInfo.length * m_Animator.speed;
    }

    /// <summary>
    /// Ignores the current state and returns the first entry, in list order, whose name resolves.
    /// </summary>
    virtual public Transform GetModifier(IModifierDescriptor _ModifierDesc)
    {
		foreach (HandAnimationStateData it in m_HandInteractionMap)
		{
			string modName = GetModiferName(it.StateMask, _ModifierDesc);
			if (m_TargetMap.ContainsKey(modName))
            {
                return m_TargetMap[modName].InteractionObj.transform;
            }
        }
        return null;
    }

	virtual public Transform GetModifierForCurrentState(IModifierDescriptor _ModifierDesc)
	{
		IKModifier modifier = GetModifierForCurrentStateInternal(_ModifierDesc);
		if(modifier == null)
		{
			return null;
		}

		return modifier.InteractionObj.transform;
	}

	/// <summary>
	/// Returns null when no entry matches the current state or its name is not mapped.
	/// </summary>
	private IKModifier GetModifierForCurrentStateInternal(IKAnimatorSetup.IModifierDescriptor _ModifierDesc)
    {
		foreach (HandAnimationStateData it in m_HandInteractionMap)
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName(it.StateName))
            {
				string modName = GetModiferName(it.StateMask, _ModifierDesc);
				if (m_TargetMap.ContainsKey(modName))
				{
                    return m_TargetMap[modName];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// This has an effect only once CheckCurrentStateIK has set Modifier.
    /// </summary>
    public void BindCurrentModifierWithObject(GameObject _BindObject)
    {
        if (Modifier != null )
        {
            Modifier.BindWithObject(_BindObject);
        }
    }

    public void UnbindCurrentModifier()
    {
        if( Modifier != null )
        {
            Modifier.Unbind();
        }
    }

    public void UpdateIK()
    {
        // The Animator is null until Init runs, so nothing happens before then.
        if(m_Animator)
        {
            // A state change after an interaction has started forces a full reset before ProcessIk
            // evaluates again.
            if( m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash != CurrentState && m_InteractionStarted == true )
            {
                m_InteractionStarted = false;
                ResetModifier();
            }

            ProcessIk();

			// While blending in from nothing, the floating curves were copied from the next
			// object, so they are ticked with the next state's time.
			if(m_CurrInteractionObject == null && m_NextInteractionObject != null)
			{
				m_InteractionSystem.UpdateIK(NextStateTime());
			}
			else
			{
				m_InteractionSystem.UpdateIK(CurrentStateTime());
			}
        }
    }

    /// <summary>
    /// Starts the given modifier's object without updating m_CurrInteractionObject or Modifier, so
    /// the other paths do not track it.
    /// </summary>
    public void StartModifier(IKModifier _Mod)
    {
        foreach (FullBodyBipedEffector effector in m_Effectors)
        {
            // should we process modifier thus effector
            if (_Mod.m_Effectors.Count > 0 && _Mod.m_Effectors.Contains(effector) == false)
            {
                continue;
            }

            InteractionObject target = _Mod.InteractionObj;

            m_InteractionSystem.fadeInTime = target.FadeInTime;
            m_InteractionSystem.StartInteraction(effector, target, true);
        }
    }

    /// <summary>
    /// Acts only on the current object. The state fields stay set, so m_InteractionStarted keeps it
    /// from restarting until the state changes.
    /// </summary>
    public void StopInteraction(Transform _Obj)
    {
        if(_Obj == null)
        {
            return;
        }
        InteractionObject interactionObj = _Obj.GetComponent<InteractionObject>();
        if(interactionObj == null || interactionObj != m_CurrInteractionObject)
        {
            return;
        }
        foreach (FullBodyBipedEffector effector in m_Effectors)
        {
            m_InteractionSystem.StopInteraction(effector);
        }
    }

    /// <summary>
    /// Without a descriptor, neither CheckCurrentStateIK nor CheckFloatingIK starts anything.
    /// </summary>
    public void ReserveModifier(IModifierDescriptor _ModifierDescriptor)
    {
        ModifierDesc = _ModifierDescriptor;
    }

    /// <summary>
    /// LastModifier is left as is, and CurrentState returns to 0 so the next match records a fresh
    /// hash.
    /// </summary>
    public void ResetModifier()
    {
        foreach (FullBodyBipedEffector effector in m_Effectors)
        {
            m_InteractionSystem.StopInteraction(effector);
        }
        UnbindCurrentModifier();
        Modifier = null;
        m_InteractionStarted = false;
        m_CurrInteractionObject = null;
		m_NextInteractionObject = null;
        CurrentState = 0;
    }
}
