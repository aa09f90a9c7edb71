using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


public class SMAnimTransition : SMTransition, IAnimatableTransition
{
	public List<AnimationClip> Clips = new List<AnimationClip>();

	public bool IsBackward;
	public bool IsSingleFrame;

	private bool m_PlayBack;
	protected float m_Time;
	protected AnimationState m_Clip;
    private Action<IAnimatableTransition> m_OnSampleAnimation;


    #region IAnimatableTransition
    public virtual float AnimPhase
	{
		get { return m_Clip != null ? (m_PlayBack ? m_Clip.length - m_Time : m_Time) / m_Clip.length : 1.0f; }
	}

	public virtual float AnimDuration
	{
		get { return m_Clip != null ? m_Clip.length : 0.0f; }
	}

    #endregion



    #region Overrides

    public override void OnStart(SMState _Src, SMState _Dst)
	{
		base.OnStart(_Src, _Dst);

		if (m_Clip == null)
		{
			return;
		}

		m_Clip.enabled = true;
		m_Clip.weight = 1.0f;
		
		m_PlayBack = IsPlayBack(_Src, _Dst);
		m_Time = m_PlayBack ? m_Clip.length : 0.0f;

		SampleAnimation();
	}

	public override bool OnUpdate()
	{
		base.OnUpdate();

		if (m_Clip == null || IsSingleFrame)
		{
			return true;
		}

		if (m_PlayBack)
		{
			m_Time -= Time.deltaTime;
		}
		else
		{
			m_Time += Time.deltaTime;
		}
		bool isDone = m_Time < 0.0f || m_Time > m_Clip.length;

		m_Time = Mathf.Clamp(m_Time, 0.0f, m_Clip.length);

		SampleAnimation();

		return isDone;
	}

	public override void OnFinish()
	{
		base.OnFinish();

		if (m_Clip == null)
		{
			return;
		}

		if (!IsSingleFrame)
		{
			m_Time = m_PlayBack ? 0.0f : m_Clip.length;
			SampleAnimation();
		}

		m_Clip.enabled = false;
	}
	#endregion


	public void Init(Animation _Animation, int _AnimSetIndex, System.Action<IAnimatableTransition> _OnSampleAnimation)
	{
		m_OnSampleAnimation = _OnSampleAnimation;

		if (_Animation != null)
		{
			for (int i = 0; i < Clips.Count; i++)
			{
				var clip = Clips[i];
				if (clip != null && _Animation.GetClip(clip.name) == null)
				{
					_Animation.AddClip(clip, clip.name);
					_Animation[clip.name].enabled = false;
					_Animation[clip.name].speed = 0.0f;
				}
			}
		}

		var newClip = (_AnimSetIndex >= 0 && _AnimSetIndex < Clips.Count) ? Clips[_AnimSetIndex] : (Clips.Count > 0 ? Clips[0] : null);
		m_Clip = newClip != null && _Animation != null && _Animation.GetClip(newClip.name) ? _Animation[newClip.name] : null;
	}

	public void ChangeDirection()
	{
		SMState state = m_Src;
		m_Src = m_Dst;
		m_Dst = state;
		m_PlayBack = !m_PlayBack;
	}

    private void SampleAnimation()
	{
		m_Clip.time = m_Time;
        if (m_OnSampleAnimation != null)
        {
            m_OnSampleAnimation(this);
        }
	}

	protected bool IsPlayBack(SMState _Src, SMState _Dst)
	{
		bool playBack = IsBackward;
		if (Edges.Count == 2 && Edges[0].Src == Edges[1].Dst && Edges[0].Dst == Edges[1].Src && Edges[1].Src == _Src && Edges[1].Dst == _Dst)
		{
			playBack = !playBack;
		}
		return playBack;
	}
}
