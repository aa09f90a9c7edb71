/*
 * State graph whose transitions play animations: events for animation and blend sampling, nullable
 * phases and durations, and an Init taking a GameObject, a start state and an animation set name.
 */
using System;
using UnityEngine;



public interface ISMAnimGraph : ISMGraph
{
	event Action<IAnimatableTransition> OnSampleAnimation;
	event Action<SMBlendTransition> OnSampleBlending;

	float? AnimationPhase  { get; }
	float? AnimationDuration { get; }

	bool InBlend { get; }
	float? BlendPhase  { get; }
	float? BlendDuration { get; }

	//---------------------------------------------------------------------------
	void Init(GameObject _GameObj, string _StartStateName, string _AnimationSet);
}
