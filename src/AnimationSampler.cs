/*
 * Plays an animation clip on a hidden helper object and reports the helper's transform through a
 * callback, instead of animating the parent itself. AttachSampler adds and configures the
 * component. Start creates the helper child and takes the first sample, Update samples at the
 * elapsed time until the clip length is reached, and Stop jumps to the end and removes the
 * component.
 */
using System;
using UnityEngine;

public class AnimationSampler : MonoBehaviour
{
    public delegate void TransformSampleCallback(Transform _CurrPos);

    private AnimationSampler.TransformSampleCallback m_TransformCallback;

    private float m_StartTime;

    private GameObject _Sampler;

    private AnimationClip m_Clip;

    private bool m_Done;

    private bool m_Reverse;

    private bool m_Instant;

    private bool m_Started;

    public bool Done
    {
        get
        {
            return this.m_Done;
        }
    }

    public static AnimationSampler AttachSampler(Transform _Parent, AnimationSampler.TransformSampleCallback _Callback, AnimationClip _Clip, bool _Reverse = false, bool _Instant = false)
    {
        AnimationSampler animationSampler = _Parent.gameObject.AddComponent<AnimationSampler>();
        animationSampler.m_TransformCallback = _Callback;
        animationSampler.m_Clip = _Clip;
        animationSampler.m_Reverse = _Reverse;
        animationSampler.m_Instant = _Instant;
        return animationSampler;
    }

    private void Update()
    {
        this.InnerUpdate(Time.time - this.m_StartTime);
    }

    public void Start()
    {
        if (this.m_Started)
        {
            return;
        }
        this.m_Started = true;
        this.m_StartTime = Time.time;
        this._Sampler = new GameObject("_Sampler");
        this._Sampler.transform.parent = base.transform;
        // Instant mode samples the final pose straight away.
        this.Sample((!this.m_Instant) ? 0f : this.m_Clip.length);
    }

    public void Stop()
    {
        if (!this.m_Started)
        {
            this.Start();
        }
        this.InnerUpdate(this.m_Clip.length);
        UnityEngine.Object.DestroyImmediate(this);
    }

    private void InnerUpdate(float _Dt)
    {
        if (this.m_Done)
        {
            return;
        }
        if (this.m_Instant)
        {
            // Instant mode treats every update as the end, so the first Update finishes the run.
            _Dt = this.m_Clip.length;
        }
        this.Sample(_Dt);
        if (_Dt >= this.m_Clip.length)
        {
            this.m_Done = true;
            UnityEngine.Object.DestroyImmediate(this._Sampler);
        }
    }

    /// <summary>
    /// Time is clamped to the clip length and mirrored when reversed; for example, a 2 second
    /// reversed clip at 0.5 seconds samples at 1.5. The helper is detached and moved to the origin
    /// before sampling, then reparented after the callback.
    /// </summary>
    private void Sample(float _Dt)
    {
        _Dt = Mathf.Min(_Dt, this.m_Clip.length);
        if (this.m_Reverse)
        {
            _Dt = this.m_Clip.length - _Dt;
        }
        if (this._Sampler != null)
        {
            this._Sampler.transform.parent = null;
            this._Sampler.transform.position = Vector3.zero;
            this.m_Clip.SampleAnimation(this._Sampler, _Dt);
            if (this.m_TransformCallback != null)
            {
                this.m_TransformCallback(this._Sampler.transform);
            }
            this._Sampler.transform.parent = base.transform;
        }
    }
}
