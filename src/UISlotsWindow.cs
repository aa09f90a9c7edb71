/*
 * A modal window drawn over a blurred screenshot of the view behind it. Create builds an HD top
 * bar, a darkened texture background and the caller's content, then deactivates itself at alpha 0.
 * Show captures the multiview slot under the window centre, blurs it and fades in, running the
 * show callback once. Hide fades out and deactivates, and Close fades out and removes. Remove runs
 * the close callback. Fade keeps a single fade coroutine, and input is ignored while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class UISlotsWindow : UINode
{
    public delegate void CreateContentHandler(UINode _Group, Rect _Rect);

    private const float DEFAULT_FADE_DURATION = 0.2f;

    /// <summary>
    /// m_Shown pairs Show with Hide, and m_Closing makes Close run once.
    /// </summary>
    private bool m_Shown;
    private bool m_Closing;

    private Texture2D m_BlurTexture;

    private UINode m_TopBar;
    private UITextureImage m_Background;
    private UIAttributeColor m_Color;

    private Action m_OnShow;
    private Action m_OnClose;

    /// <summary>
    /// This is kept so a new Fade can stop the running one.
    /// </summary>
    private IEnumerator m_FadeRoutine;

    public UISlotsWindow() { }


    public static UISlotsWindow Create(UINode _Group, string _ID, Rect _Rect, Texture2D _BlurTexture, CreateContentHandler _Content, Action _OnShow, Action _OnClose)
    {
        UISlotsWindow result = UITools.CreateObject< UISlotsWindow >(_Group, _ID);
        result.Create(_Rect, _BlurTexture, _Content, _OnShow, _OnClose);
        return result;
    }


    protected Color BackgroundColor
    {
        get { return (m_Background.IsNotNULL() ? m_Background.Color : Color.white); }
        set
        {
            if(m_Background.IsNotNULL())
            {
                m_Background.Color = value;
            }
        }
    }

    private Color TopBarColor
    {
        get
        {
            if(MenuBarHD.Instance.IsNULL())
            {
                return Color.black;
            }
            else
            {
                // Dividing by 0.5 doubles each colour channel of the menu bar mask, so 0.2 becomes
                // 0.4. Alpha is left as is.
                Color color = MenuBarHD.Instance.BgMask;
                color.r /= 0.5f;
                color.g /= 0.5f;
                color.b /= 0.5f;
                return color;
            }
        }
    }


    protected override void DoAwake()
    {
        base.DoAwake();

        // The handler is subscribed here and removed in DoDestroy, so the top bar is recoloured
        // whenever the VIP skin is enabled.
        VipManager.instance.OnVipSkinEnable += VipManager_OnVipSkinEnable;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        VipManager.instance.OnVipSkinEnable -= VipManager_OnVipSkinEnable;
    }

    private void VipManager_OnVipSkinEnable()
    {
        if (m_TopBar.IsNotNULL())
            m_TopBar.Color = TopBarColor;
    }

    public void Show(float _Duration = DEFAULT_FADE_DURATION)
    {
        if(m_Shown)
        {
            return;
        }

        m_Shown = true;
        // This captures the view in the multiview slot that contains the window's centre.
        ScreenshotManager.Instance.TakeNodeScreenshot(MultiviewManager.Instance.GetViewInSlot(MultiviewManager.Instance.GetMultiviewSlot(this.RectInWCS.center)), Vector2.zero, false, delegate(Texture2D _Texture)
        {
            // The screenshot callback can arrive after the window was destroyed.
            if(this.IsNULL())
            {
                return;
            }

            m_BlurTexture = _Texture;
            // If Hide ran before the capture finished, the texture is kept but the window is not
            // shown.
            if(!m_Shown)
            {
                return;
            }
            UIUtils.BlurTextureNonAlloc(m_BlurTexture, 1, false);

            gameObject.SetActive(true);
            Fade(1.0f, _Duration, delegate()
            {
                if(m_OnShow != null)
                {
                    m_OnShow();
                }
                // m_OnShow is cleared so it runs once. Close runs it if it is still pending.
                m_OnShow = null;
            });
        }, m_BlurTexture);
    }

    public virtual void Hide(float _Duration = DEFAULT_FADE_DURATION)
    {
        if(!m_Shown)
        {
            return;
        }

        m_Shown = false;

        // When the window is inactive, only the flag changes and no fade is started.
        if(gameObject.activeInHierarchy)
        {
            Fade(0f, _Duration, delegate()
            {
                gameObject.SetActive(false);
            });
        }
    }

    public void Close(float _Duration = DEFAULT_FADE_DURATION)
    {
        if(m_Closing)
        {
            return;
        }

        m_Closing = true;

        if(m_OnShow != null)
        {
            m_OnShow();
        }

        // Coroutines cannot start on an inactive object, so an inactive or zero-duration close
        // removes at once.
        if(_Duration > float.Epsilon && gameObject.activeInHierarchy)
        {
            Fade(0f, _Duration, delegate()
            {
                Remove();
            });
        }
        else
        {
            Remove();
        }
    }

    public void Close(float _Delay, float _Duration)
    {
        // The delay uses a coroutine, so it is skipped when the object is inactive.
        if(_Delay > float.Epsilon && gameObject.activeInHierarchy)
        {
            StartCoroutine(Coroutines.Delay(delegate()
            {
                Close(_Duration);
            }, _Delay));
        }
        else
        {
            Close(_Duration);
        }
    }

    public override void Remove(float _Delay = -1f)
    {
        if(m_OnClose != null)
        {
            m_OnClose();
        }

        base.Remove(_Delay);
    }

    protected void Create(Rect _Rect, Texture2D _BlurTexture, CreateContentHandler _Content, Action _OnShow = null, Action _OnClose = null)
    {
        this.Create(_Rect);

        m_BlurTexture = _BlurTexture;
        m_OnShow = _OnShow;
        m_OnClose = _OnClose;

        // Enable color attribute
        EnableAttribute(m_Color = new UIAttributeColor(this));
        m_Color.Alpha = 0f;

        // In HD the top bar takes the menu bar height, and the background starts below it.
        // Otherwise the background fills the whole rect.
        float height = AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0f;

        /// Create top bar
        if (AppConfig.IS_HD)
        {
            m_TopBar = UIImage.Create(this, "panel", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, height), UIRender.GetStyle("white_pattern"));
            m_TopBar.Color = TopBarColor;
        }

        /// Create background
        Rect backgroundRect = new Rect(RectInLCS.x, RectInLCS.y + height, RectInLCS.width, RectInLCS.height - height);
        m_Background = UITextureImage.Create(this, "background", backgroundRect, m_BlurTexture, UIScaleMode.StretchToFill, UIReflectType.None);

        // The 64/255 tint darkens the blurred backdrop to about a quarter brightness.
        m_Background.Color = new Color32(64, 64, 64, 255);

        /// Invoke content creation
        if(_Content != null)
        {
            // The content receives the background rect minus the screen offset.
            _Content(this, UICamera.ScreenRectOffset.Remove(backgroundRect));
        }

        gameObject.SetActive(false);

    }

    private void Fade(float _Alpha, float _Duration, Action _Finished = null)
    {
        if(m_FadeRoutine != null)
        {
            // Stopping an unfinished fade also drops its _Finished callback. A Hide during Show's
            // fade-in therefore leaves m_OnShow pending.
            StopCoroutine(m_FadeRoutine);
            m_FadeRoutine = null;
        }

        m_FadeRoutine = FadeRoutine(_Alpha, _Duration, _Finished);
        StartCoroutine(m_FadeRoutine);
    }

    private IEnumerator FadeRoutine(float _Alpha, float _Duration, Action _Finished)
    {
        // Input is ignored until the fade completes. A replacing fade sets the flag again and
        // clears it when it completes.
        IgnoreEvents = true;

        float source = m_Color.Alpha;
        float target = Mathf.Clamp01(_Alpha);
        float time = 0f;
        while(time < _Duration)
        {
            yield return null;
            time += Time.deltaTime;
            m_Color.Alpha = Mathf.Lerp(source, target, time / _Duration);
        }
        m_Color.Alpha = target;

        IgnoreEvents = false;

        if(_Finished != null)
        {
            _Finished();
        }
    }
}
