using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides GUI representation class for slots effect.
/// </summary>
public class UISlotsFX : UIModel
{
    private Animation m_Animation;      // Animaton component.

    private Action m_Finished;          // Finished handler.

    private UINode m_BackgroundNode;    // Node behind the effect.

    // Constructors

    /// <summary>
    /// Create an instance of this class as a child of the given group.
    /// </summary>
    /// <param name="_Group">Group node.</param>
    /// <param name="_ID">Instance ID.</param>
    /// <param name="_Rect">Rectangle in parents space.</param>
    /// <param name="_FXID">FX identifier.</param>
    /// <param name="_Scale">Element scale.</param>
    /// <param name="_Thickness">Z-order.</param>
    public static UISlotsFX Create(UINode _Group, string _ID, Rect _Rect, string _FXID, float _Scale = 1f, int _Thickness = 1)
    {
        UISlotsFX m = UITools.CreateObject<UISlotsFX>(_Group, _ID);
        m.Create(_Rect, _FXID, _Scale, _Thickness);
        return m;
    }

    // Properties

    // Animation is playing.
    private bool IsAnimationPlaying { get { return (m_Animation != null && m_Animation.isPlaying); } }
    // Can play animation. Returns <c>true</c> if animation component presents and has animation clip to play.
    private bool CanPlayAnimation { get { return (m_Animation != null && m_Animation.clip != null); } }

    /// <summary>
    /// Gets the effect node. This can be used to attach other nodes to the effect.
    /// </summary>
    /// <value>The FX node.</value>
    public UINode FXNode { get; private set; }

    /// <summary>
    /// Gets the node behind the effect, covering the effect's rect (made on first use). Backdrops
    /// such as dimmers go here, so they fade with the effect and stay under the model.
    /// </summary>
    public UINode BackgroundNode
    {
        get
        {
            if (m_BackgroundNode.IsNULL())
                m_BackgroundNode = UINode.Create(this, "background_node", RectInLCS);
            return m_BackgroundNode;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the package should be looped, when triggered.
    /// </summary>
    /// <value><c>true</c> to loop animation; <c>false</c> otherwise.</value>
    public bool IsLoop { get { return (CanPlayAnimation && m_Animation.wrapMode == WrapMode.Loop); } set { if (CanPlayAnimation) m_Animation.wrapMode = (value ? WrapMode.Loop : WrapMode.Once); } }

    /// <summary>
    /// Starts playing the package.
    /// </summary>
    /// <param name="_Finished">Optional delegate called for animation finish event.</param>
    public void Play(Action _Finished = null)
    {
        // Stopping first calls any previous finished handler, so each Play call gets at most one
        // callback.
        Stop();
        m_Finished = _Finished;
        StartCoroutine(PlayRoutine());
    }

    /// <summary>
    /// Stops the FX.
    /// </summary>
    public virtual void Stop()
    {
        StopAllCoroutines();
        if (IsAnimationPlaying)
            m_Animation.Stop();

        // Called on every stop, so the handler fires even when the effect is interrupted; it is
        // cleared as it fires and never fires twice.
        InvokeFinished();
    }

    // Internal
    protected void Create(Rect _Rect, string _FXID, float _Scale, int _Thickness = 1)
    {
        Create(_Rect, "FX/" + _FXID, null, null, Vector3.one * _Scale);
        if (Model != null)
        {
            // The rect is divided by the scale because the node lives inside the scaled model;
            // size 200 at scale 2 gives a local 100.
            Vector2 rect = _Rect.size / _Scale;
            FXNode = UITools.AttachNode<UINode>(Model);
            FXNode.Thickness = _Thickness;
            FXNode.RectInLCS = new Rect(-rect / 2f, rect);
            FXNode.OptimizeStrategy = UIOptimizeStrategy.None;

            // Without a model neither FXNode nor the animation exist and playback finishes
            // immediately.
            m_Animation = Model.GetComponent<Animation>();
        }
    }

    // Coroutines

    private IEnumerator PlayRoutine()
    {
        yield return AnimationRoutine();

        // Waits for the clip itself after the scripted part so the finished handler runs only once
        // the visuals end.
        if (IsAnimationPlaying)
            yield return new WaitWhile(() => IsAnimationPlaying);

        yield return PostAnimationRoutine();

        InvokeFinished();
    }

    /// <summary>
    /// Animation routine. Override this method in order to implement custom animations.
    /// </summary>
    protected virtual IEnumerator AnimationRoutine()
    {
        if (CanPlayAnimation)
            m_Animation.Play();

        yield break;
    }

    /// <summary>
    /// Post-animation routine. Override this method in order to implement custom post-animations.
    /// </summary>
    protected virtual IEnumerator PostAnimationRoutine()
    {
        yield break;
    }

    private void InvokeFinished()
    {
        Action finished = m_Finished;

        // Cleared before the call so a later Stop does not invoke the same handler again.
        m_Finished = null;

        if (finished != null)
            finished();
    }
}
