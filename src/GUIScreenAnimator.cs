/*
 * Moves a screen's controls between per-mode layouts with queued animations. Subclasses register
 * controls by button type with AddControl and supply ButtonRect, a function per type that returns
 * a rect for each screen mode, or null when the control is absent in that mode. Each
 * ChangeScreenMode call records the source and target rects of every control and enqueues an
 * Animation. The per-frame Update runs the queued animations one after another, and each calls
 * OnAnimationEnd with its target mode when it completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScreenMode switches to the new mode as soon as ChangeScreenMode is called, while the visible
/// controls are still animating.
/// </summary>
public abstract class GUIScreenAnimator<TScreenMode, TButtonType> : UINode where TScreenMode : struct
                                                                           where TButtonType : struct
{
    private const float ANIMATION_TIME = 0.3f;

    protected abstract TScreenMode SettingsScreenMode { get; set; }
    
    /// <summary>
    /// One mode transition. It moves controls present in both modes, fades in controls that appear,
    /// fades out controls that disappear, and blocks input on the affected controls until it ends.
    /// </summary>
    private class Animation
    {
        private Dictionary<UINode, Rect?> m_SourceRects;
        private Dictionary<UINode, Rect?> m_TargetRects;

        private List<UINode> m_Nodes;

        /// <summary>
        /// Remains null until the first Update, so timing starts when the animation is first run
        /// rather than when it is enqueued.
        /// </summary>
        private float? m_StartTime;
        private float  m_Duration;

        private Action m_EndAction;

        public Animation(Dictionary<UINode, Rect?> _SourceRects, Dictionary<UINode, Rect?> _TargetRects, List<UINode> _Nodes, float _Duration, Action _EndAction = null)
        {
            this.m_Duration = _Duration;
            this.m_SourceRects = _SourceRects;
            this.m_TargetRects = _TargetRects;
            this.m_Nodes = _Nodes;
            this.m_EndAction = _EndAction;
        }

        public bool Done { get { return Mathf.Approximately(Phase, 1f); } }
        /// <summary>
        /// Elapsed time divided by duration, clamped to 0..1. For example, 0.15 s into a 0.3 s
        /// animation gives 0.5.
        /// </summary>
        private float Phase
        {
            get
            {
                if (!m_StartTime.HasValue)
                {
                    return 0;
                }

                // A zero duration, used for instant changes, finishes on the first Update.
                if (Mathf.Approximately(this.m_Duration, 0f))
                {
                    return 1f;
                }

                return Mathf.Clamp01((Time.time - m_StartTime.Value) / m_Duration);
            }
        }

        private void Start()
        {
            foreach (UINode node in m_Nodes)
            {
                Rect? targetRect = m_TargetRects[node];
                Rect? sourceRect = m_SourceRects[node];

                if (sourceRect.HasValue || targetRect.HasValue)
                {
                    if (!sourceRect.HasValue)
                    {
                        // A control that is appearing is placed at its target rect at once and
                        // then only fades in.
                        node.Rect = targetRect.Value;
                    }
                    
                    // Only controls present in at least one of the two modes are made to ignore
                    // input.
                    node.IgnoreEvents = true;
                }
            }                    
        }
        private void Progress(float _Phase)
        {
            foreach (UINode node in m_Nodes)
            {
                Rect? targetRect = m_TargetRects[node];
                Rect? sourceRect = m_SourceRects[node];

                // A control with only a source rect fades out and one with only a target rect
                // fades in, without moving. Rects are interpolated only when both are present.
                if (!targetRect.HasValue && sourceRect.HasValue)
                {
                    node.Color = new Color(1f, 1f, 1f, 1f - this.Phase);
                    continue;
                }
                else if (!sourceRect.HasValue && targetRect.HasValue)
                {
                    node.Color = new Color(1f, 1f, 1f, this.Phase);
                    continue;
                }
                else if (!sourceRect.HasValue && !targetRect.HasValue)
                {
                    continue;
                }

                node.Rect = new Rect(Mathf.Lerp(sourceRect.Value.x, targetRect.Value.x, this.Phase),
                                     Mathf.Lerp(sourceRect.Value.y, targetRect.Value.y, this.Phase),
                                     Mathf.Lerp(sourceRect.Value.width, targetRect.Value.width, this.Phase),
                                     Mathf.Lerp(sourceRect.Value.height, targetRect.Value.height, this.Phase));
            }
        }
        /// <summary>
        /// Turns input back on for every control in the animation, then runs the end callback.
        /// </summary>
        private void Stop()
        {
            foreach (UINode node in m_Nodes)
            {
                node.IgnoreEvents = false;
            }

            if (m_EndAction != null)
            {
                m_EndAction();
            }
        }

        public void Update()
        {
            if (!m_StartTime.HasValue)
            {
                m_StartTime = Time.time;
                this.Start();
            }

            this.Progress(this.Phase);
            
            if (this.Done)
            {
                this.Stop();
            }
        }
    }

    private Queue<Animation> m_AnimationQueue = new Queue<Animation>();
    private Animation m_CurrentAnimation;

    private TScreenMode m_ScreenMode;

    public TScreenMode ScreenMode
    {
        get { return m_ScreenMode; }
        private set { m_ScreenMode = value; }
    }
    
    /// <summary>
    /// Filled by subclasses. AddAnimation indexes it directly, so every type that has controls
    /// needs an entry here.
    /// </summary>
    protected Dictionary<TButtonType, Func<TScreenMode, Rect?>> ButtonRect { get; private set; }
    protected Dictionary<TButtonType, List<UINode>> Buttons { get; private set; }

    /// <summary>
    /// Buttons and ButtonRect are created here, so AddControl and mode changes must come after
    /// Create. The starting mode is read from the saved setting.
    /// </summary>
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        this.Buttons = new Dictionary<TButtonType, List<UINode>>();
        this.ButtonRect = new Dictionary<TButtonType, Func<TScreenMode, Rect?>>();

        this.m_ScreenMode = this.SettingsScreenMode;
    }

    public void AddControl(TButtonType _Type, UINode _Control)
    {
        if (!Buttons.ContainsKey(_Type))
        {
            this.Buttons.Add(_Type, new List<UINode>());
        }

        this.Buttons[_Type].Add(_Control);
    }
    /// <summary>
    /// Returns an empty rect when the type has no rect function or the function returns null for
    /// the current mode.
    /// </summary>
    public Rect GetRectForCurrentMode(TButtonType _ButtonType)
    {
        if (!this.ButtonRect.ContainsKey(_ButtonType) || !this.ButtonRect[_ButtonType](this.ScreenMode).HasValue)
        {
            return new Rect(0, 0, 0, 0);
        }
        return this.ButtonRect[_ButtonType](this.ScreenMode).Value;
    }
    /// <summary>
    /// Does nothing when the mode is unchanged. An instant change still goes through the queue,
    /// with a duration of 0.
    /// </summary>
    protected void ChangeScreenMode(TScreenMode _Value, bool _SaveInPrefs, bool _Instant)
    {
        if (this.ScreenMode.Equals(_Value))
        {
            return;
        }
        
        if (_SaveInPrefs)
        {
            this.SettingsScreenMode = _Value;
        }

        this.AddAnimation(this.ScreenMode, _Value, _Instant ? 0f : GUIScreenAnimator<TScreenMode, TButtonType>.ANIMATION_TIME);
        this.ScreenMode = _Value;
    }

    /// <summary>
    /// Records both rects for each non-null control when the animation is enqueued. A queued second
    /// change therefore starts from the first change's target layout.
    /// </summary>
    private void AddAnimation(TScreenMode _SourceMode, TScreenMode _TargetMode, float _Duration)
    {
        Dictionary<UINode, Rect?> sourceRects = new Dictionary<UINode, Rect?>();
        Dictionary<UINode, Rect?> targetRects = new Dictionary<UINode, Rect?>();

        List<UINode> nodes = new List<UINode>();

        foreach (KeyValuePair<TButtonType, List<UINode>> pair in this.Buttons)
        {
            List<UINode> controlList = pair.Value;

            if (controlList == null)
            {
                continue;
            }

            TButtonType buttonType = pair.Key;
            
            foreach (UINode control in controlList)
            {
                if (control.IsNotNULL())
                {
                    sourceRects[control] = this.ButtonRect[buttonType](_SourceMode);
                    targetRects[control] = this.ButtonRect[buttonType](_TargetMode);
                    nodes.Add(control);
                }
            }                    
        }

        m_AnimationQueue.Enqueue(new Animation(sourceRects, targetRects, nodes, _Duration, () => { this.OnAnimationEnd(_TargetMode); }));
    }
    protected virtual void OnAnimationEnd(TScreenMode _ScreenMode)
    {

    }
    /// <summary>
    /// Each frame advances the current animation. Once it is done, or if there is none, the next
    /// queued animation is taken, and it starts running on the following frame.
    /// </summary>
    private void Update()
    {
        if (this.m_CurrentAnimation != null)
        {
            this.m_CurrentAnimation.Update();
        }

        if ((this.m_CurrentAnimation != null && this.m_CurrentAnimation.Done) || this.m_CurrentAnimation == null)
        {
            if (m_AnimationQueue.Count > 0)
            {
                this.m_CurrentAnimation = this.m_AnimationQueue.Dequeue();
            }
            else
            {
                this.m_CurrentAnimation = null;
            }
        }
    }
}
