/*
 * Contract for a state transition driven by an animation: source and destination states, animation
 * phase and duration, and an Init taking a sampling callback.
 */
using System;
using UnityEngine;

public interface IAnimatableTransition
{
	//---------------------------------------------------------------------------
	SMState Src { get; }
	SMState Dst { get; }
	float AnimPhase { get; }
	float AnimDuration { get; }
	//---------------------------------------------------------------------------
	void Init(Animation _Animation, int _AnimSetIndex, Action<IAnimatableTransition> _OnSample);
}
