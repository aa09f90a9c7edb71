using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class SMBlendTransition : SMAnimTransition
{
	[SerializeField]
	AnimationCurve BlendCurve;

	AnimationState m_Clip2;

	float m_ClipStartTime;
	float m_Clip2StartTime;
	float m_ClipCoeff;
	float m_Clip2Coeff;

	AnimationCurve m_BlendCurve;
	float m_BlendDuration;
	float m_BlendTime;

	bool m_InBlend;

	SMState m_DstOld;
    private Action<SMBlendTransition> m_OnSampleBlending;
    


	public bool InBlend				{ get { return m_InBlend; } }
	public SMState DstOld			{ get { return InBlend ? m_DstOld : null; } }
	public float? BlendPhase		{ get { return m_InBlend ? (float?)(m_BlendTime / m_BlendDuration) : null; } }
	public float? BlendDuration	{ get { return m_InBlend ? (float?)m_BlendDuration : null; } }



	#region Overrides
	public override void OnStart(SMState _Src, SMState _Dst)
	{
		m_InBlend = false;
		base.OnStart(_Src, _Dst);
	}

	public override bool OnUpdate()
	{
		if (!InBlend)
		{
			return base.OnUpdate();
		}

		m_BlendTime += Time.deltaTime;
		bool isDone = m_BlendTime > m_BlendDuration;
		m_BlendTime = Mathf.Clamp(m_BlendTime, 0.0f, m_BlendDuration);
		SampleBlend();

		return isDone;
	}

	public override void OnFinish()
	{
		if (!m_InBlend)
		{
			base.OnFinish();
			return;
		}

		m_BlendTime = m_BlendDuration;
		SampleBlend();
		m_Clip.enabled = false;
		m_Clip2.enabled = false;
		m_InBlend = false;
	}
	#endregion


    public void Init(System.Action<SMBlendTransition> _OnSample)
    {
        m_OnSampleBlending = _OnSample;
    }

	public void StartBlend(SMState _Src, SMState _Dst, SMTransition _Target)
	{
		if (m_InBlend)
		{
			return;
		}

		var blendAnimTarget = _Target as SMBlendTransition;
		if (blendAnimTarget == null || blendAnimTarget.IsSingleFrame || blendAnimTarget.m_Clip == null)
		{
			return;
		}

		if (Src == Dst || _Src == _Dst || Dst != _Src)
		{
			return;
		}

		if (IsSingleFrame || m_Clip == null)
		{
			return;
		}

		m_Clip2 = blendAnimTarget.m_Clip;
		m_BlendCurve = blendAnimTarget.BlendCurve;

		m_BlendTime = 0.0f;
		m_BlendDuration = m_Clip2.length;
		m_ClipStartTime = m_Time;
		if (!IsPlayBack(Src, Dst))
		{
			m_ClipCoeff = (m_Clip.length - m_ClipStartTime) / m_BlendDuration;
		}
		else
		{
			m_ClipCoeff = -m_ClipStartTime / m_BlendDuration;
		}

		if (!blendAnimTarget.IsPlayBack(_Src, _Dst))
		{
			m_Clip2StartTime = 0;
			m_Clip2Coeff = 1.0f;
		}
		else
		{
			m_Clip2StartTime = m_Clip2.length;
			m_Clip2Coeff = -1.0f;
		}

		m_DstOld = m_Dst;
		m_Dst = _Dst;
		m_InBlend = true;

		m_Clip.enabled = true;
		m_Clip2.enabled = true;

		SampleBlend();
	}

	private void SampleBlend()
	{
		m_Clip.time = m_ClipStartTime + m_BlendTime * m_ClipCoeff;
		m_Clip2.time = m_Clip2StartTime + m_BlendTime * m_Clip2Coeff;
		
		float coeff = m_BlendCurve.Evaluate(m_BlendTime / m_BlendDuration);
		m_Clip.weight = 1.0f - coeff;
		m_Clip2.weight = coeff;

        if (m_OnSampleBlending != null)
        {
            m_OnSampleBlending(this);
        }
	}
}
