/// <summary>
/// A pop-up button: PopupButtonConfig carries the event type, click action, icon style and badge
/// callbacks, which Create turns into a button with an icon, a hidden glow and an optional badge.
/// Callers move it along a supplied curve with StartMoving, blink its glow with StartBlinking, and
/// attach a UIPopupNotification with StartEventAnimation or LinkNotification, which takes the small
/// button's place. Update deactivates the node once it is transparent and still, and counts the
/// hide timeout down only while it is neither moving nor animating, then calls the hide callback.
/// InstantReset stops all coroutines and returns it to a hidden state.
/// </summary>
public class PopupButtonConfig
{
	#region Properties

	public ServerEventType ButtonType { get; set; }

	public System.Action Action { get; set; }

	public UIStyle Style { get; set; }

	public System.Func<int> GetCount { get; set; }

	public System.Func<bool> IsMinor { get; set; }

	public PopupShowType ShowType { get; set; }

    #endregion
}

public class UIPopupButton : UINode
{
    /// <summary>
    /// Maps a start, an end and the elapsed fraction of the move (0 up to 1) to a position;
    /// MovingCoroutine calls it once per frame.
    /// </summary>
    public delegate UnityEngine.Vector2 OffsetCurve(UnityEngine.Vector2 _From, UnityEngine.Vector2 _To, float _Time);
    const float ANIMATION_DELAY = 0.3f;
    /// <summary>
    /// Keys are seconds from the blink's start and values are glow alphas. BlinkCoroutine fades to
    /// each value over the gap since the previous key, and the first gap counts from -0.3. So the
    /// glow reaches 0.5 after 0.3 s, then 0.75 after a further 0.25 s, and between keys 1 and 1.75
    /// it takes 0.75 s to fall to 0.5.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<float, float> BLINK_ANIMATION_KEY_FRAMES =
    new System.Collections.Generic.Dictionary<float, float>{
        {0f, 0.5f},
        {0.25f, 0.75f},
        {0.5f, 1f},
        {0.75f, 0.75f},
        {1f, 1f},
        {1.75f, 0.5f},
        {2f, 0.75f},
        {2.25f, 1f},
        {2.5f, 0.75f},
        {2.75f, 1f},
        {3.5f, 0.5f}
    };

    #region Members

    private System.Action<UIPopupButton> m_Hide;
    /// <summary>
    /// Seconds left before the hide callback runs; null means no hide is pending.
    /// </summary>
    private float? m_HideTimeout = null;

    private UINode m_SmallButtonContent;
    private UINode m_GlowImage;

    private UnityEngine.Coroutine m_MovingCoroutine;
    private UnityEngine.Coroutine m_HideNotificationCoroutine;
    private UnityEngine.Coroutine m_BlinkCoroutine;
    private UnityEngine.Coroutine m_EventAnimation;

    private UIPopupNotification m_Notification;

    /// <summary>
    /// Chooses the glow's resting alpha, 1 or 0, used at the end of a blink and when Update
    /// deactivates the node.
    /// </summary>
    private bool m_Glow;

    #endregion

    #region  C-tor

    public static UIPopupButton Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PopupButtonConfig _Config, System.Action<UIPopupButton> _Hide)
    {
        UIPopupButton _Button = UITools.CreateObject<UIPopupButton>(_Group, _ID);
        _Button.Create(_Rect, _Config, _Hide);
        return _Button;
    }

    #endregion

    #region Properties

    public ServerEventType ButtonType { get; private set; }

    public PopupShowType ShowType { get; private set; }

    public bool Animating { get; private set; }

    public bool Moving { get; private set; }

    public bool HasNotification
    {
        get { return m_Notification.IsNotNULL(); }
    }

    public System.Func<int> GetBadgeCount { get; private set; }

    public System.Func<bool> IsMinor { get; private set; }
    
    /// <summary>
    /// The margin added on each side of the node's rect to size the clickable button;
    /// RectOffset.Add enlarges the rect. A 60x60 node thus gets a 68x68 button on HD and a 72x72
    /// one otherwise.
    /// </summary>
    private UnityEngine.RectOffset BaseOffset
    {
        get
        {
            return AppConfig.IS_HD ? new UnityEngine.RectOffset(4, 4, 4, 4) : new UnityEngine.RectOffset(6, 6, 6, 6);
        }
    }
    
    /// <summary>
    /// The glow grows by 6 (HD) or 7 per side, which is more than the button's margin, so it shows
    /// around the button's edge.
    /// </summary>
    private UnityEngine.RectOffset GlowOffset
    {
        get
        {
            return AppConfig.IS_HD ? new UnityEngine.RectOffset(6, 6, 6, 6) : new UnityEngine.RectOffset(7, 7, 7, 7);
        }
    }
    #endregion

    #region Implementation

    public void StartBlinking()
    {
        // Stopping first keeps a single blink running, and a restart begins again from the first
        // keyframe.
        StopBlinking();
        m_BlinkCoroutine = StartCoroutine(BlinkCoroutine());
    }

    public void StartMoving(UnityEngine.Vector2 _Origin, UnityEngine.Vector2 _Target, UnityEngine.Vector2 _FinalPosition, float _Duration, OffsetCurve _Curve, System.Func<float, float, float, float> _CurveAlpha, bool _Hide)
    {
        // Stops the previous move so that two coroutines do not both write Offset and Alpha.
        if (m_MovingCoroutine != null)
        {
            StopCoroutine(m_MovingCoroutine);
        }

        m_MovingCoroutine = null;
        
        // Activated before StartCoroutine because Unity does not start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        m_MovingCoroutine = StartCoroutine(MovingCoroutine(_Origin, _Target, _FinalPosition, _Duration, _Curve, _CurveAlpha, _Hide));
    }

    /// <summary>
    /// A timeout of 0 fires the hide callback on the first frame with no move or animation, because
    /// Update subtracts deltaTime before testing for a value below zero.
    /// </summary>
    public void SetHideTimeout(float _Timeout)
    {
        m_HideTimeout = _Timeout;
    }

    public void StartEventAnimation(UIPopupNotification _Notification, bool _Keep, System.Action _OnAnimationEnd)
    {
        // Any earlier notification is removed first, so the button carries at most one.
        if (m_Notification.IsNotNULL())
            m_Notification.Remove();

        LinkChild(_Notification);

        if (m_EventAnimation != null)
        {
            StopCoroutine(m_EventAnimation);
        }

        m_EventAnimation = null;
        // The notification is stored before the coroutine starts, so HasNotification is true at
        // once, although the notification only appears after any running move and a 0.3 s delay.
        m_EventAnimation = StartCoroutine(EventAnimationCoroutine(m_Notification = _Notification, _Keep, _OnAnimationEnd));
    }

    public void LinkNotification(UIPopupNotification _Notification)
    {
        if (m_Notification.IsNotNULL())
            m_Notification.Remove();

        LinkChild(_Notification);
        // The small button vanishes at once, with no delay or fade. The notification stays until
        // it is removed or replaced.
        m_SmallButtonContent.Alpha = 0f;

        if (m_EventAnimation != null)
        {
            StopCoroutine(m_EventAnimation);
            m_EventAnimation = null;
            // Clearing Animating lets the hide timeout count again, since the stopped coroutine
            // never reaches its own reset.
            Animating = false;
        }

        m_Notification = _Notification;
        m_Notification.gameObject.SetActive(true);
    }

    public void InstantReset(UnityEngine.Vector2 _Target, float _Alpha)
    {
        StopBlinking();
        // StopAllCoroutines also ends moves, fades and event animations, so Moving and Animating
        // are cleared by hand below.
        StopAllCoroutines();
        if (m_Notification.IsNotNULL())
            m_Notification.Remove();
        
        Moving = false;
        Animating = false;

        m_SmallButtonContent.Color = UnityEngine.Color.white;
        m_Glow = false;
        m_HideTimeout = null;
        m_GlowImage.Alpha = 0f;

        // MovingCoroutine fades from the current Alpha, so the alpha set here is where the next
        // move's fade starts.
        Offset = _Target;
        Alpha = _Alpha;

        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Once the node is fully transparent and not moving, it is deactivated. The glow is set to
        // its resting alpha so that a partial blink alpha does not linger.
        if (!Moving && UnityEngine.Mathf.Approximately(Alpha, 0f) && gameObject.activeSelf)
        {
            StopBlinking();
            
            m_GlowImage.Alpha = m_Glow ? 1f : 0f;

            gameObject.SetActive(false);
        }

        // The timer pauses during moves and event animations. With a timeout of 0.5 and 0.2 s
        // frames, the third idle frame drops it below zero; the callback then runs once and the
        // timer clears.
        if (!Animating && !Moving && m_HideTimeout.HasValue) 
		{
			m_HideTimeout -= UnityEngine.Time.deltaTime;
			if (m_HideTimeout < 0)
			{
                if (m_Hide != null)
				    m_Hide(this);
				m_HideTimeout = null;
			}
		}
	}

    #endregion

    #region Implementation

    void Create(UnityEngine.Rect _Rect, PopupButtonConfig _Config, System.Action<UIPopupButton> _Hide)
    {
        base.Create(_Rect);
        
        ButtonType = _Config.ButtonType;
        ShowType = _Config.ShowType;
        m_Hide = _Hide;
        GetBadgeCount = _Config.GetCount;
        IsMinor = _Config.IsMinor;

        m_SmallButtonContent = Create(this, "content", RectInLCS, false);

        // A press runs the configured action, resets the promoted event when it is this button's
        // type, and then asks for a hide on the next idle frame.
        UIButton.Create(m_SmallButtonContent, "button", BaseOffset.Add(RectInLCS), string.Empty, PopupNotificationConfig.DefaultStyle, () => {
            if (_Config.Action != null)
				_Config.Action();
				
            if (ButtonType == EventManager.Instance.PromoteEvent)
                EventManager.Instance.ResetPromoteEvent();
            
            SetHideTimeout(0);
        });
        
        // The icon and the glow ignore events, leaving input to the button created before them.
        UIImage.Create(m_SmallButtonContent, "icon", RectInLCS, _Config.Style).IgnoreEvents = true;

        m_GlowImage = UIImage.Create(m_SmallButtonContent, "glow", GlowOffset.Add(RectInLCS), UIRender.GetStyle("game_popup_button_glow"));
        m_GlowImage.IgnoreEvents = true;
        m_GlowImage.Alpha = 0f;
        // The glow starts transparent and inactive; BlinkCoroutine activates it.
        m_GlowImage.gameObject.SetActive(false);

        if (_Config.GetCount != null)
        {
            // The badge is anchored near the content's top-right corner. It shows MINOR when
            // IsMinor returns true and MAJOR otherwise, including when IsMinor is null.
            UIBadge.Create(m_SmallButtonContent, "badge",
                AppConfig.IS_HD ? new UnityEngine.Vector2(RectInLCS.xMax, RectInLCS.yMin + 6) : new UnityEngine.Vector2(RectInLCS.xMax - 2f, RectInLCS.yMin + 10), _Config.GetCount,
                () => _Config.IsMinor != null && _Config.IsMinor() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR,
                UnityEngine.TextAnchor.MiddleRight, null, null,
                0.8f, 0.2f);
        }

        // The button starts transparent, so the first Update deactivates it until a move shows it.
        Alpha = 0f;
    }

    System.Collections.IEnumerator BlinkCoroutine()
    {
        m_GlowImage.gameObject.SetActive(true);

        float _LastTime = -ANIMATION_DELAY;
        foreach (var frame in BLINK_ANIMATION_KEY_FRAMES)
        {
            yield return StartCoroutine(FadeCoroutine(m_GlowImage, frame.Value, frame.Key - _LastTime));
            _LastTime = frame.Key;
        }

        float _EndAlpha = m_Glow ? 1f : 0f;
        yield return StartCoroutine(FadeCoroutine(m_GlowImage, _EndAlpha, ANIMATION_DELAY));
        // The glow stays active only if it ends with a non-zero alpha.
        m_GlowImage.gameObject.SetActive(!UnityEngine.Mathf.Approximately(m_GlowImage.Alpha, 0f));
    }

    System.Collections.IEnumerator FadeCoroutine(UINode _Node, float _To, float _Time)
    {
        float _RunningTime = 0f;
        float _Start = _Node.Alpha;
        _Node.gameObject.SetActive(true);

        while (_RunningTime < _Time)
        {
            if (_Node.IsNULL())
            {
                yield break;
            }
            
            yield return null;
            // The running time is clamped to _Time, so the last step lands exactly on _To. A _Time
            // of 0 or less skips the loop and leaves the alpha unchanged.
            _RunningTime = UnityEngine.Mathf.Clamp(_RunningTime + UnityEngine.Time.deltaTime, 0f, _Time);
            _Node.Alpha = UnityEngine.Mathf.Lerp(_Start, _To, _RunningTime / _Time);
        }

        _Node.gameObject.SetActive(!UnityEngine.Mathf.Approximately(_Node.Alpha, 0f));
    }

    System.Collections.IEnumerator MovingCoroutine(UnityEngine.Vector2 _Origin, UnityEngine.Vector2 _Target, UnityEngine.Vector2 _FinalPosition, float _Duration, OffsetCurve _Curve, System.Func<float, float, float, float> _CurveAlpha, bool _Hide)
    {
        if (_Curve == null)
        {
            Print.LogWarning("Can't start UIPopupButton moving animation because curve is null.");
            yield break;
        }

        Moving = true;
        
        var _From = _Origin;
        var _StartAlpha = Alpha;
        var _EndAlpha = _Hide ? 0f : 1f;
        var _RunningTime = 0f;
        
        while (_RunningTime < _Duration)
        {
            UnityEngine.Vector2 _Position = _Curve(_From, _Target, _RunningTime / _Duration);
            float _CurrentAlpha = _CurveAlpha(_StartAlpha, _EndAlpha, _RunningTime / _Duration);
            
            Offset = _Position;
            Alpha = _CurrentAlpha;
            
            yield return null;
            _RunningTime += UnityEngine.Time.deltaTime;
        }

        // Inside the loop the fraction stays below 1, so the final position and alpha are set
        // exactly here. _FinalPosition may differ from _Target, which makes the last step jump.
        Offset = _FinalPosition;
        Alpha = _EndAlpha;
            
        Moving = false;

        if (_Hide)
        {
            // A hiding move ends in InstantReset, which removes any notification and deactivates
            // the node.
            InstantReset(_FinalPosition, 0);
        }
    }

    void StopBlinking()
    {
        if (m_BlinkCoroutine != null)
        {
            StopCoroutine(m_BlinkCoroutine);
            m_BlinkCoroutine = null;
        }
    }

    System.Collections.IEnumerator EventAnimationCoroutine(UIPopupNotification _Notification, bool _Keep, System.Action _OnAnimationEnd)
    {
        // Waits for any move to end, then for ANIMATION_DELAY, before showing the notification.
        while (Moving)
        {
            yield return null;
        }

        Animating = true;
        yield return new UnityEngine.WaitForSeconds(ANIMATION_DELAY);

        _Notification.gameObject.SetActive(true);
        // A click on the notification behaves like a press of the button: it resets the promoted
        // event and then hides.
        _Notification.OnClick = () => {
            if (ButtonType == EventManager.Instance.PromoteEvent)
                EventManager.Instance.ResetPromoteEvent();
            
            SetHideTimeout(0);
        };
        // The small button fades out over 0.1 s while the notification plays its animation.
        StartCoroutine(Coroutines.ColorLerp(m_SmallButtonContent, UnityEngine.Color.white, new UnityEngine.Color(1, 1, 1, 0), 0.1f));
        
        yield return StartCoroutine(_Notification.AnimationCoroutine());
        
        Animating = false;
        
        // With _Keep the notification stays and the small button remains transparent. Otherwise
        // the button fades back in and the notification and both handles are cleared.
        if (!_Keep)
        {
            StartCoroutine(Coroutines.ColorLerp(m_SmallButtonContent, new UnityEngine.Color(1, 1, 1, 0), UnityEngine.Color.white, 0.1f));
            _Notification.Remove();
            m_Notification = null;
            m_EventAnimation = null;
        }

        if (_OnAnimationEnd != null)
        {
            // The callback runs after the animation in both cases.
            _OnAnimationEnd();
        }
    }

    #endregion
}
