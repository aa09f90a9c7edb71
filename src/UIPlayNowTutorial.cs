/*
 * Shows a one-time animated hint that points at a casino button. The private Create builds a
 * dimmed full-screen overlay with a hole cut around the button, sets the node fully transparent
 * and starts ShowFingerCoroutine. That coroutine chains AnimateAlpha, MoveFingerToPoint and
 * FingerTouch, and FingerTouch runs ImitateButtonTouch alongside itself; at the end the node
 * removes itself. While the hint is up, touches outside the button's rect are consumed, so only
 * the highlighted button can react. A multiview change removes the hint early through the handler
 * that DoEnable subscribes and DoDisable releases.
 */
using System.Collections;
using UnityEngine;

public class UIPlayNowTutorial : UINode
{
    /// <summary>
    /// Used for the fade-in, for the fade-out and for the finger's final slide off screen.
    /// </summary>
    const float ALPHA_DURATION = 0.6f;
    
    #region Members

    static bool m_NeedToShow = false;
    UICasinoButton m_CasinoButton;
    UINode m_Finger;
    /// <summary>
    /// Null until FingerOffset is first read, which fills it from the finger style and reuses it
    /// afterwards.
    /// </summary>
    Vector2? m_FingerOffset;
    
    #endregion

    #region C-tor

    /// <summary>
    /// The node is created under _Parent and named before the private Create runs, so the overlay
    /// and finger are built as its children.
    /// </summary>
    public static UIPlayNowTutorial Create(UINode _Parent, UICasinoButton _PlayNowButton)
    {
        UIPlayNowTutorial _Tutoria = UITools.CreateObject<UIPlayNowTutorial>(_Parent, "playnow_tutorial");
        _Tutoria.Create(_PlayNowButton);
        return _Tutoria;
    }
    
    #endregion

    #region Properties

    public static bool NeedToShow
    {
        get { return m_NeedToShow; }
        set { m_NeedToShow = value; }
    }

    /// <summary>
    /// TouchDown is added so the node receives presses and can filter them in OnProcessEvent.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TouchDown; }
    }

    #endregion

    #region Unity functions

    /// <summary>
    /// Check-phase events go straight to base. Any other event except TouchDown is dropped without
    /// calling base. A TouchDown outside the button rect is marked used before base sees it, and
    /// one inside is passed on untouched so the button still gets it.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event)
    {
        if (this.IsNULL())
            return;

        if (_Event.IsCheck)
        {
            base.OnProcessEvent(_Event);
            return;
        }

        if (_Event.Type != UIEventType.TouchDown)
        {
            return;
        }

        // RectInLCS is in the button's own local space, so the touch has to be converted to the
        // same space before the containment test.
        Vector2 _LocalCoordS = _Event.GetLocalPosition(m_CasinoButton.transform);

        if (!m_CasinoButton.RectInLCS.Contains(_LocalCoordS))
        {
            UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }

    #endregion

    #region Implementation

    private void Create(UICasinoButton _PlayNowButton)
    {
        base.Create(UICamera.viewPort);
        m_CasinoButton = _PlayNowButton;


        // RectOffset takes left, right, top, bottom, so Add grows the button rect by 80 on each
        // side and 50 above and below; a 200×100 button gets a 360×200 hole.
        Rect _Hole = new RectOffset(80, 80, 50, 50).Add(m_CasinoButton.RectInWCS);
        _Hole.position -= UICamera.ScreenRect.position; // convert rect to local coords

        UINode _BG = UITutorialBlackScreen.Create(this, "blackscreen", UICamera.ScreenRect, UIRender.GetStyle("playnow_tutorial_bg"), UIRender.GetStyle("playnow_tutorial_selection"), new Rect[] { _Hole } );
        // The overlay ignores events, so it does not take touches itself and all filtering happens
        // in OnProcessEvent.
        _BG.IgnoreEvents = true;

        // Starting at zero lets the first AnimateAlpha fade everything in from invisible.
        Alpha = 0f;
        StartTutorial();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // Each subscription here is matched by the removal in DoDisable, so a disabled node is not
        // left attached to the manager's event.
        if (MultiviewManager.Instance.IsNotNULL())
            MultiviewManager.Instance.OnMultiviewChanged += HandleOnMultiviewChanged;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        if (MultiviewManager.Instance.IsNotNULL())
            MultiviewManager.Instance.OnMultiviewChanged -= HandleOnMultiviewChanged;
    }

    /// <summary>
    /// The slot argument is ignored: any multiview change dismisses the tutorial.
    /// </summary>
    void HandleOnMultiviewChanged (MultiviewSlot _Slot)
    {
        if (this.IsNotNULL())
            Remove();
    }

    /// <summary>
    /// Timeline: fade in 0.6s, slide to the button 1.3s, pause 0.2s, press 1.1s (0.4 down, 0.3
    /// hold, 0.4 up), pause 0.3s, slide off 0.6s, fade out 0.6s, which is about 4.7s in all.
    /// </summary>
    IEnumerator ShowFingerCoroutine(Vector2 _FromPos, Vector2 _TouchPos, Vector2 _ToPos)
    {
        //get Finger
        if (m_Finger.IsNULL())
        {
            // The finger is created only once, at the start point with its sprite's native size; a
            // finger that already exists is reused.
            var _FingerStyle = FingerStyle;
            m_Finger = UIImage.Create(this, "Finger", new Rect(_FromPos.x, _FromPos.y, _FingerStyle.SpriteSize.width, _FingerStyle.SpriteSize.height), _FingerStyle);
            m_Finger.IgnoreEvents = true;
        }

        yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 1f));
        yield return StartCoroutine(MoveFingerToPoint(_TouchPos, 1.3f));

        yield return new WaitForSeconds(0.2f);

        yield return StartCoroutine(FingerTouch(0.4f, 0.3f, 0.4f));

        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(MoveFingerToPoint(_ToPos, ALPHA_DURATION));
        yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 0f));

        // The node may already have been removed by a multiview change while the sequence was
        // running.
        if (this.IsNotNULL())
            Remove();
    }

    IEnumerator FingerTouch(float _TouchDownDuration, float _Delay, float _TouchUpDuration)
    {
        // Not awaited, so it runs in parallel with the press. Its delay is 0.4 × 0.55 = 0.22s, so
        // the button shows its hover state from 0.22s to 0.92s, spanning the finger's press, hold
        // and start of release.
        StartCoroutine(ImitateButtonTouch(_TouchDownDuration * 0.55f, 0.7f));

        float _Time = 0f;
        while (_Time < _TouchDownDuration)
        {
            float _NewScale = Mathf.SmoothStep(1f, 0.9f, _Time / _TouchDownDuration);
            m_Finger.transform.localScale = new Vector3(_NewScale, _NewScale, m_Finger.transform.localScale.z);

            yield return new WaitForEndOfFrame();
            // Time advances after the yield, so the first frame uses t = 0 and the scale starts
            // exactly at 1.
            _Time += Time.deltaTime;
        }

        m_Finger.transform.localScale = new Vector3(0.9f, 0.9f, m_Finger.transform.localScale.z); //just to make sure that final scale is OK

        yield return new WaitForSeconds(_Delay);
        _Time = 0;
        
        while (_Time < _TouchUpDuration)
        {
            float _NewScale = Mathf.SmoothStep(0.9f, 1f, _Time / _TouchUpDuration);
            m_Finger.transform.localScale = new Vector3(_NewScale, _NewScale, m_Finger.transform.localScale.z);
            
            yield return new WaitForEndOfFrame();
            _Time += Time.deltaTime;
        }

        m_Finger.transform.localScale = new Vector3(1f, 1f, m_Finger.transform.localScale.z);
    }
    
    UIStyle FingerStyle
    {
        get
        {
            return UIRender.GetStyle("hand_one_finger");
        }
    }

    /// <summary>
    /// Takes the style padding's left value as the x offset and its right value as the y offset,
    /// computed once and cached in m_FingerOffset.
    /// </summary>
    Vector2 FingerOffset
    {
        get
        {
            if (!m_FingerOffset.HasValue)
            {
                UIStyle _FingerStyle = FingerStyle;
                m_FingerOffset = new Vector2(_FingerStyle.Padding.left, _FingerStyle.Padding.right);
            }
            return m_FingerOffset.Value;
        }
    }

    IEnumerator ImitateButtonTouch(float _Delay, float _TouchDelay)
    {
        yield return new WaitForSeconds(_Delay);
        m_CasinoButton.HoverButton();

        yield return new WaitForSeconds(_TouchDelay);
        m_CasinoButton.NormalButton();
    }
    
    /// <summary>
    /// The target is the point shifted by FingerOffset. The start is captured once, then both axes
    /// are eased with SmoothStep over _Duration and snapped to the exact target at the end.
    /// </summary>
    IEnumerator MoveFingerToPoint(Vector2 _TargetPoint, float _Duration)
    {
        Vector2 _TargetPos = new Vector2(_TargetPoint.x + FingerOffset.x, _TargetPoint.y + FingerOffset.y);

        float _Time = 0f;
        Vector3 _FromPos = m_Finger.transform.localPosition;

        while (_Time < _Duration)
        {
            float _NewX = Mathf.SmoothStep(_FromPos.x, _TargetPos.x, _Time / _Duration);
            float _NewY = Mathf.SmoothStep(_FromPos.y, _TargetPos.y, _Time / _Duration);
            m_Finger.transform.localPosition = new Vector3(_NewX, _NewY, m_Finger.transform.localPosition.z);

            yield return new WaitForEndOfFrame();
            _Time += Time.deltaTime;
        }

        m_Finger.transform.localPosition = new Vector3(_TargetPos.x, _TargetPos.y, m_Finger.transform.localPosition.z); //just to make sure that final position is OK
    }
 
    /// <summary>
    /// Returns at once if the node already has the target alpha. Otherwise it adds (target − start)
    /// × deltaTime / duration each frame; for 0 → 1 over 0.6s at 60 fps that is about 0.028 per
    /// frame. It stops early if this node is gone.
    /// </summary>
    IEnumerator AnimateAlpha(UINode _Node, float _Delay, float _Alpha)
    {
        float _StartTime = Time.time;
        if (_Node.Alpha.CompareTo(_Alpha) == 0)
            yield break;

        float _AlphaDif = _Alpha - _Node.Alpha;
        while (Time.time < _StartTime + _Delay)
        {
            _Node.Alpha += _AlphaDif * Time.deltaTime / _Delay;
            yield return new WaitForEndOfFrame();
            
            if (this.IsNULL())
                yield break;
        }

        // Frame times rarely add up exactly to the duration, so the final alpha is set outright.
        _Node.Alpha = _Alpha;
    }

    
    void StartTutorial()
    {
        // For a 1024×768 camera the finger starts at (716.8, 778), 10 units past the camera
        // height, and ends at (1024 − offset x, 768).
        var _FromPos = new Vector2(UICamera.width * 0.7f, UICamera.height + 10);
        var _TouchPos = m_CasinoButton.RectInWCS.center;
        var _ToPos = new Vector2(UICamera.width - FingerOffset.x, UICamera.height * 1f);
        StartCoroutine(ShowFingerCoroutine(_FromPos, _TouchPos, _ToPos));
    }
    
    #endregion
}
