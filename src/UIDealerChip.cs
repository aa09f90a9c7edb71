using UnityEngine;

/// <summary>
/// Ui dealer chip.
/// </summary>
public class UIDealerChip : UIImage
{
    /// <summary>
    /// The MOVIN g_ DURATION.
    /// </summary>
    private const float MOVING_DURATION = 0.6f;

    /// <summary>
    /// The m_ start rect.
    /// </summary>
    private Rect m_StartRect;

    /// <summary>
    /// The m_ target rect.
    /// </summary>
    private Rect m_TargetRect;

    /// <summary>
    /// The m_ phase.
    /// </summary>
    private float m_Phase = 1f;

    /// <summary>
    /// Create the specified ui node, _ID and _Rect.
    /// </summary>
    /// <param name="_Group">Group.</param>
    /// <param name="_ID">I d.</param>
    /// <param name="_Rect">_ rect.</param>
    public static UIDealerChip Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIDealerChip _UI = UITools.CreateObject<UIDealerChip>(_Group, _ID);
        _UI.Create(_Rect);
        return _UI;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Phase starts at 1, so nothing moves until MoveTo.
        if (m_Phase >= 1f)
        {
            return;
        }
        // The phase is clamped before easing so the last frame lands exactly on the target. Each
        // frame adds deltaTime/0.6, so at 60 fps it adds about 0.028 per frame and the slide takes
        // 0.6 s.
        Rect = EaseFunction.Default.Get(m_StartRect, m_TargetRect, m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime / MOVING_DURATION));
    }

    /// <summary>
    /// Create the specified _Rect.
    /// </summary>
    /// <param name="_Rect">_ rect.</param>
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect, UIStyleStateType.Normal, false, UIRender.GetStyle("dealer_chip"), true, false);
    }

    /// <summary>
    /// Moves to.
    /// </summary>
    /// <param name="_TargetPlace">_ target place.</param>
    public void MoveTo(UIPokerPlace _TargetPlace)
    {
        if (_TargetPlace.IsNULL())
        {
            return;
        }
        Rect _TargetRect = new Rect(_TargetPlace.PositionConfig.ChipRect.min + _TargetPlace.Offset, _TargetPlace.PositionConfig.ChipRect.size);
        // Repeated calls with the same seat return here, so an ongoing slide is not restarted.
        if (_TargetRect == m_TargetRect)
        {
            return;
        }
        m_TargetRect = _TargetRect;
        // Starting from the current Rect lets a retarget mid-slide continue from where the chip
        // is.
        m_StartRect = Rect;
        m_Phase = 0f;
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
