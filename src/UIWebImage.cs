/*
 * Shows an image whose sprite may become valid later, with an optional background placeholder and
 * loader shown until it does. The real image raises OnSpriteStateChanged. UpdateImageView reacts
 * only when validity differs from the cached m_PrevImageValid. UpdateState then switches the
 * background and loader and may start a fade that Update advances each frame. While enabled, the
 * node listens to AtlasManager.OnPrepare and tells the real image whether it is on screen,
 * rechecking only after a move or a size change. Changing the style or reflect type reuses the
 * same real image.
 */
using System;

using UnityEngine;

public class UIWebImage : UINode
{
    public enum FadeAnimationType
    {
        NONE,
        FADE_IN,
        FADE_IN_FADE_OUT
    }

    /// <summary>
    /// Fade length in seconds. Alpha rises by deltaTime / 0.3 per frame, so at 60 frames per second
    /// a full fade takes about 18 frames.
    /// </summary>
    private const float FADE_ANIMATION_TIME = 0.3f;

    private UIStyle m_Style;
    private UIScaleMode m_ScaleMode;
    private UIReflectType m_ReflectType;
    private FadeAnimationType m_FadeAnimationType;

    private IImage m_RealImage;
    private IImage m_BackImage;
    private UINode m_Loader;

    /// <summary>
    /// Validity seen at the last UpdateState; it is compared with the real image to detect changes
    /// and is exposed through ImageIsValid.
    /// </summary>
    private bool m_PrevImageValid;
    /// <summary>
    /// Frame of creation; an image that becomes valid on that frame appears without a fade.
    /// </summary>
    private int m_StartFrameNumber;

    private bool m_PlayFadeAnimation;
    /// <summary>
    /// Starts true so the first OnPrepare computes the on-screen state even if the transform never
    /// moves.
    /// </summary>
    private bool m_HasChanged = true;
    public UIStyle ImageRequest { set { ChangeImageRequest(value); } }
    public UIReflectType ReflectType { get { return m_ReflectType; } }
    public bool ImageIsValid { get { return m_PrevImageValid; } }

    /// <summary>
    /// This overload defaults to fading in and out, while the style overload below defaults to no
    /// fade.
    /// </summary>
    public static UIWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None, FadeAnimationType _FadeAnimationType = FadeAnimationType.FADE_IN_FADE_OUT)
    {
        UIWebImage _object = UITools.CreateObject<UIWebImage>(_Group, _ID);
        _object.Create(_Rect, _Prefetch, _Background ? UIRender.GetStyle("background_web") : UIStyle.none, _Loader, _ScaleMode, _ReflectType, _FadeAnimationType);
        return _object;
    }

    public static UIWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, UIStyle _Background, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None, FadeAnimationType _FadeAnimationType = FadeAnimationType.NONE)
    {
        UIWebImage _object = UITools.CreateObject<UIWebImage>(_Group, _ID);
        _object.Create(_Rect, _Prefetch, _Background, _Loader, _ScaleMode, _ReflectType, _FadeAnimationType);
        return _object;
    }

    private UINode RealImage { get { return m_RealImage as UINode; } }
    private UINode BackImage { get { return m_BackImage as UINode; } }

    public event Action OnImageStateChanged;

    public void ChangeReflectType(UIReflectType _NewReflectType)
    {
        if (m_ReflectType != _NewReflectType)
        {
            m_ReflectType = _NewReflectType;
            // A new style built from the current one is passed on, and InitRealImage writes the
            // reflect type into its normal state.
            m_Style = new UIStyle(m_Style);
            InitRealImage(m_Style);
        }
    }

    public void ChangeBackgroundColor(Color _Color)
    {
        if(BackImage.IsNotNULL())
        {
            BackImage.Color = _Color;
        }
    }
    
    protected virtual void Update()
    {
        if (m_PlayFadeAnimation && RealImage.IsNotNULL() && BackImage.IsNotNULL())
        {
            if (!Mathf.Approximately(RealImage.Alpha, 1))
            {
                // Example: alpha 0.5 and a 0.1 second frame give 0.5 + 0.33 = 0.83.
                RealImage.Alpha = Mathf.Clamp01(RealImage.Alpha + (Time.deltaTime / FADE_ANIMATION_TIME));
                // With fade in and out, the background fades out as the image fades in; otherwise
                // it stays opaque until it is hidden.
                BackImage.Alpha = m_FadeAnimationType == FadeAnimationType.FADE_IN_FADE_OUT ? 1 - RealImage.Alpha : 1;
            }
            else
            {
                // Once alpha is about 1, it is set exactly, the background is hidden and the fade
                // ends.
                RealImage.Alpha = 1;
                BackImage.gameObject.SetActive(false);
                m_PlayFadeAnimation = false;
            }
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // The node is marked dirty so the next prepare recomputes its on-screen state after it is
        // enabled again.
        m_HasChanged = true;
        AtlasManager.instance.OnPrepare += UpdateSpriteStateState;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        m_HasChanged = true;
        // The handler is removed so no on-screen checks run while the node is disabled.
        AtlasManager.instance.OnPrepare -= UpdateSpriteStateState;
    }

    protected override void DoDestroy()
    {
        if (RealImage.IsNotNULL())
        {
            // Detaches the handler added in InitRealImage.
            m_RealImage.OnSpriteStateChanged -= UpdateImageView;
        }

        base.DoDestroy();
    }
    
    protected void Create(Rect _Rect, UIStyle _Style, UIStyle _Background, bool _Loader, UIScaleMode _ScaleMode, UIReflectType _ReflectType, FadeAnimationType _FadeAnimationType)
    {
        base.Create(_Rect);

        // Any size change forces a new on-screen check.
        OnChangeSize += () => m_HasChanged = true;

        m_Style = _Style;
        m_ScaleMode = _ScaleMode;
        m_ReflectType = _ReflectType;
        m_FadeAnimationType = _FadeAnimationType;
        m_StartFrameNumber = Time.frameCount;

        if (m_Style != null && m_Style != UIStyle.none)
        {
            // The scale mode is written into the style's normal state before the real image uses
            // it.
            m_Style.StateNormal.ScaleMode = _ScaleMode;
        }

        if (_Background != null && _Background != UIStyle.none)
        {
            // The background passes true for always-on-screen, and the real image passes false.
            m_BackImage = CreateImage(this, "back_img", RectInLCS, _Background, true);
        }

        if (_Loader)
        {
            m_Loader = CreateLoader(this, "loader", RectInLCS);
        }

        InitRealImage(m_Style);
    }

    private void UpdateSpriteStateState()
    {
        // Runs on each atlas prepare but does work only after a transform or size change; the
        // flags are cleared only when a real image exists.
        if (transform.hasChanged || m_HasChanged)
        {
            if (RealImage.IsNotNULL())
            {
                // Tests the real image's local rect, mapped through its transform, against the UI
                // camera.
                m_RealImage.SpriteOnScreen = UICamera.IsVisible(RealImage.transform.TransformBounds(new Bounds(RealImage.RectInLCS.center, RealImage.RectInLCS.GetSize())));
                m_HasChanged = false;
                transform.hasChanged = false;
            }
        }
    }

    private void InitRealImage(UIStyle _Style)
    {
        if (_Style != null && _Style != UIStyle.none)
        {
            _Style.StateNormal.ReflectType = m_ReflectType;
        }

        if (RealImage.IsNULL())
        {
            // The image is created and subscribed only once; later calls only swap its style.
            m_RealImage = CreateImage(this, "real_image", RectInLCS, _Style, false);            
            m_RealImage.OnSpriteStateChanged += UpdateImageView;
        }
        else
        {
            m_RealImage.ImageStyle = _Style;
        }

        // Re-evaluates the background, loader and fade for the new style.
        UpdateState();
    }

    protected virtual IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        return UIImage.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen, false);
    }

    private UINode CreateLoader(UINode _Group, string _ID, Rect _Rect)
    {
        return UILoader.Create(_Group, _ID, _Rect, string.Empty, null, null);
    }

    protected virtual void ChangeImageRequest(UIStyle _Style)
    {
        m_Style = _Style;
        if (m_Style != null && m_Style != UIStyle.none)
        {
            m_Style.StateNormal.ScaleMode = m_ScaleMode;
        }

        InitRealImage(m_Style);
    }

    private void UpdateImageView()
    {
        if (this.IsNULL())
        {
            return;
        }

        if (RealImage.IsNULL())
        {
            return;
        }

        if (m_PrevImageValid != m_RealImage.ImageIsValid)
        {
            StopAllCoroutines();
            UpdateState();
        }
    }

    private void UpdateState()
    {
        if (RealImage.IsNULL())
        {
            return;
        }

        m_PrevImageValid = m_RealImage.ImageIsValid;
        // Any running fade is cancelled here and restarted below only when the background is to be
        // hidden.
        m_PlayFadeAnimation = false;

        if (m_PrevImageValid)
        {
            RealImage.Color = Color.white;
        }

        // Listeners are notified on every state update, including the first one from Create, and
        // not only when validity changes.
        if (OnImageStateChanged != null)
        {
            OnImageStateChanged();
        }

        // The background is shown while the image is invalid or while there is no style to load.
        var _activeBack = !m_PrevImageValid || m_Style == null || m_Style == UIStyle.none;

        if (BackImage.IsNotNULL() && BackImage.gameObject.activeSelf != _activeBack)
        {
            // Hiding the background fades only after the creation frame and when a fade type is
            // set. Showing it, or any change on the creation frame, switches at once. During a
            // fade the background stays active until Update finishes.
            if (m_FadeAnimationType != FadeAnimationType.NONE && m_StartFrameNumber != Time.frameCount && !_activeBack)
            {
                RealImage.Alpha = 0;
                m_PlayFadeAnimation = true;
            }
            else
            {
                BackImage.gameObject.SetActive(_activeBack);
            }
        }

        // The loader is visible exactly while the image is invalid.
        if (m_Loader.IsNotNULL() && m_Loader.gameObject.activeSelf != !m_PrevImageValid)
        {
            m_Loader.gameObject.SetActive(!m_PrevImageValid);
        }
    }

    /// <summary>
    /// Keeps the real image, background and loader covering the whole node after a resize.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if (RealImage.IsNotNULL())
        {
            RealImage.Rect = RectInLCS;
        }

        if (BackImage.IsNotNULL())
        {
            BackImage.Rect = RectInLCS;
        }

        if (m_Loader.IsNotNULL())
        {
            m_Loader.Rect = RectInLCS;
        }
    }
}
