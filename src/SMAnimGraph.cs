using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


[Serializable]
public class SMAnimGraph : SMGraph, ISMAnimGraph
{
	public List<string> AnimSets = new List<string>();

	#region Animation

	private Animation m_Animation;

	public event Action<IAnimatableTransition> OnSampleAnimation;
	private void InvokeOnSampleAnimation(IAnimatableTransition _Transition)
	{
		if (_Transition != null && OnSampleAnimation != null)
		{
			OnSampleAnimation(_Transition);
		}
	}

	public float? AnimationPhase
	{
		get
		{
			var transition = CurTransition as IAnimatableTransition;
			return transition != null ? (float?)transition.AnimPhase : null;
		}
	}

	public float? AnimationDuration
	{
		get
		{
			var transition = CurTransition as IAnimatableTransition;
			return transition != null ? (float?)transition.AnimDuration : null;
		}
	}

	#endregion


	#region Blending

	public bool InBlend
	{
		get
		{
			var transition = CurTransition as SMBlendTransition;
			return transition != null && transition.InBlend;
		}
	}

	public float? BlendPhase
	{
		get
		{
			var transition = CurTransition as SMBlendTransition;
			return transition != null ? transition.BlendPhase : null;
		}
	}

	public float? BlendDuration
	{
		get
		{
			var transition = CurTransition as SMBlendTransition;
			return transition != null ? transition.BlendDuration : null;
		}
	}

	public override Type BaseTransitionType { get { return typeof(SMBlendTransition); } }


	public event Action<SMBlendTransition> OnSampleBlending;
	private void InvokeOnSampleBlending(SMBlendTransition _Transition)
	{
		if (_Transition != null && OnSampleBlending != null)
		{
			OnSampleBlending(_Transition);
		}
	}
	#endregion



	#region Overrides

	public void Init(GameObject _GameObj, string _StartStateName, string _CurrentAnimSet = null)
	{
		int curAnimSetIndex = 0;
		if (!string.IsNullOrEmpty(_CurrentAnimSet))
		{
			curAnimSetIndex = AnimSets.FindIndex(x => x == _CurrentAnimSet);
			if (curAnimSetIndex < 0)
			{
				curAnimSetIndex = 0;
			}
		}

		if (m_Animation != null)
		{
			UnityEngine.Object.Destroy(m_Animation);
		}

		m_Animation = _GameObj.AddComponent<Animation>();
		m_Animation.playAutomatically = false;
		m_Animation.cullingType = AnimationCullingType.AlwaysAnimate;

		foreach (var edge in Edges)
		{
			var animTransition = edge.Transition as IAnimatableTransition;
			if (animTransition != null)
			{
				animTransition.Init(m_Animation, curAnimSetIndex, InvokeOnSampleAnimation);
			}

			var blendTransition = edge.Transition as SMBlendTransition;
			if (blendTransition != null)
			{
				blendTransition.Init(InvokeOnSampleBlending);
			}
		}

		Init(_StartStateName);
	}

	public override void Goto(SMState _State)
	{
		bool possibleBlend =	CurState != null &&
								DestState != _State &&
								CurTransition != null &&
								CurTransition.Src != CurTransition.Dst &&
								CurTransition.Dst != _State;
		base.Goto(_State);

		if (!possibleBlend)
		{
			return;
		}

		var path = FindPath(CurTransition.Dst, DestState);
		if (path.Count > 0)
		{
			SMState firstState = path.Pop();
			var secondState = path.Pop();
			var edge = GetEdgeByStates(firstState, secondState);
			if (edge != null)
			{
				bool newTransition = false;
				if (edge.Transition == CurTransition)
				{
					var animTransition = CurTransition as SMAnimTransition;
					if (animTransition != null && edge.Src == animTransition.Dst && edge.Dst == animTransition.Src)
					{
						animTransition.ChangeDirection();
						path = FindPath(animTransition.Dst, DestState);
						if (path.Count > 0 && animTransition.Dst != DestState)
						{
							firstState = path.Pop();
							secondState = path.Pop();
							edge = GetEdgeByStates(firstState, secondState);
							if (edge != null && edge.Transition != animTransition)
							{
								newTransition = true;
							}
						}
					}
				}
				else
				{
					newTransition = true;
				}

				if (newTransition)
				{
					var transition = CurTransition as SMBlendTransition;
					var targetTransition = edge.Transition as SMBlendTransition;
					if (transition != null && targetTransition != null && transition != targetTransition)
					{
						transition.StartBlend(firstState, secondState, targetTransition);
					}
				}
			}
		}
	}
	#endregion
}
