/*
 * Builds a control-bar button on a centred root node. The root holds a background node with active
 * and inactive images, an optional caller-drawn layer, a content node with an icon and optional
 * localized text, and two overlapping tap buttons; only the "active" one calls the click handler.
 * Two resolver delegates decide whether the button is visible and whether it is active. Update
 * polls them each frame and calls CheckState when either changes, and CheckState switches which
 * children are shown. Touch events drive an optional zoom animation.
 */
using UnityEngine;

public class UIControlBarButton : UINode
{
    /// <summary>
    /// Resolvers are polled, not subscribed to, so a change is seen on the next Update or
    /// CheckState call.
    /// </summary>
    public delegate bool IsButtonActiveHandler();

    private const float INACTIVE_ALPHA = 0.7f;

    private UIStyle m_InactiveStyle;
    private UIStyle m_ActiveStyle;
    private UIStyle m_IconStyle;
    private UIStyle m_SpellStyle;
    private UIStyle m_TextStyle;
    private UIImage m_InactiveButtonBG;
    private UIImage m_ActiveButtonBG;
    private UIButton m_ActiveButton;
    private UIButton m_InactiveButton;
    private UINode m_Content;
    private UINode m_BGNode;
    private UINode m_Centered;
    private string m_TextID;
    private IsButtonActiveHandler m_ActiveResolver;
    private IsButtonActiveHandler m_VisibleResolver;
    private System.Action m_OnClick;

    private AnimationClip m_ZoomClip;

    private bool m_TransparentInactive;
    private bool m_Halo;
    private bool m_ZoomOnTap;

    private bool m_Pressed;

    /// <summary>
    /// These caches start true, so a resolver that returns false triggers a CheckState on the first
    /// Update.
    /// </summary>
    private bool m_PrevActiveState = true;
    private bool m_PrevVisibleResolver = true;

    /// <summary>
    /// Touch-down is always accepted. Touch-up and touch-move are added only while pressed, and
    /// OnProcessEvent calls InvalidateSupportEvents whenever m_Pressed changes.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get
        {
            UIEventType base_mask = base.SupportEvents | UIEventType.TouchDown;
            if (m_Pressed)
            {
                base_mask |= UIEventType.TouchUp | UIEventType.TouchMove;
            }
            return base_mask;
        }
    }

    public static UIControlBarButton Create(UINode _Group, string _ID, Vector2 _Pos, string _TextID, UIStyle _Icon, UIStyle _Active, 
        UIStyle _Inactive, UIStyle _Spell, UIStyle _Text, IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver, 
        System.Action _OnClick, UIButtonHoverModificator _HoverModificator = null, bool _TransparentInactive = false, bool _Halo = false, 
        bool _ZoomOnTap = false, System.Action<UINode, Rect> _BeforeContent = null)
    {
        UIControlBarButton _NewButton = UITools.CreateObject<UIControlBarButton>(_Group, _ID);
        _NewButton.Create(_Pos, _TextID, _Icon, _Active, _Inactive, _Spell, _Text, _ActiveResolver, _VisibilityResolver, _OnClick, 
            _HoverModificator, _TransparentInactive, _Halo, _ZoomOnTap, _BeforeContent);
        return _NewButton;
    }

    /// <summary>
    /// Centres the active sprite's size on m_Centered. With a centre of (50,50) and an 80x60 sprite
    /// this gives Rect(10,20,80,60).
    /// </summary>
    private Rect ButtonRect
    {
        get
        {
            return new Rect(m_Centered.RectInLCS.center.x - 0.5f*m_ActiveStyle.SpriteSize.width, m_Centered.RectInLCS.center.y - 0.5f*m_ActiveStyle.SpriteSize.height,
                m_ActiveStyle.SpriteSize.width, m_ActiveStyle.SpriteSize.height);
        }
    }

    /// <summary>
    /// The tap area is centred the same way but sized by the spell style's HoverSize, so it can be
    /// larger or smaller than the sprite.
    /// </summary>
    private Rect TapRect
    {
        get
        {
            return new Rect(m_Centered.RectInLCS.center.x - 0.5f*m_SpellStyle.HoverSize.width, m_Centered.RectInLCS.center.y - 0.5f*m_SpellStyle.HoverSize.height,
                m_SpellStyle.HoverSize.width, m_SpellStyle.HoverSize.height);
        }
    }

    /// <summary>
    /// Rebuilds only when the style reference changes. CheckState then applies the current active
    /// state and alpha to the content again.
    /// </summary>
    public UIStyle IconStyle
    {
        set
        {
            if (m_IconStyle != value)
            {
                m_IconStyle = value;
                CreateContent();
                CheckState();
            }
        }
    }

    /// <summary>
    /// CreateBG replaces both background images, so CheckState must run to show the correct one of
    /// the pair.
    /// </summary>
    public UIStyle ActiveButtonStyle
    {
        set
        {
            if (m_ActiveStyle != value)
            {
                m_ActiveStyle = value;
                CreateBG();
                CheckState();
            }
        }
    }

    public UINode ContentNode
    {
        get
        {
            return m_Content;
        }
    }

    public void CheckStateForce()
    {
        CheckState();
    }

    /// <summary>
    /// The cached value is a bool, so flipping it stores the new resolver result. The resolver runs
    /// again inside CheckState.
    /// </summary>
    void Update()
    {
        if (m_ActiveResolver != null && m_PrevActiveState != m_ActiveResolver())
        {
            m_PrevActiveState = !m_PrevActiveState;
            CheckState();
        }

        if (m_VisibleResolver != null && m_PrevVisibleResolver != m_VisibleResolver())
        {
            m_PrevVisibleResolver = !m_PrevVisibleResolver;
            CheckState();
        }
    }

    private void Create(Vector2 _Pos, string _TextID, UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, UIStyle _Spell, UIStyle _Text,
        IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver, System.Action _OnClick, UIButtonHoverModificator _HoverModificator, 
        bool _TransparentInactive, bool _Halo, bool _ZoomOnTap = false, System.Action<UINode, Rect> _BeforeContent = null)
    {
        // Centres a rect the size of the active sprite on _Pos. For example, (100,40) with a 64x64
        // sprite gives Rect(68,8,64,64). Without an active style or a normal image name, the rect
        // is zero-sized at the origin.
        Rect _StyleRect = _Active != null && _Active.StateNormal.ImageName != null ? new Rect(_Pos.x - _Active.SpriteSize.width * 0.5f, 
            _Pos.y - _Active.SpriteSize.height * 0.5f, _Active.SpriteSize.width, _Active.SpriteSize.height) : new Rect(0, 0, 0, 0);
        base.Create(_StyleRect);
        // The centred root must exist before anything reads ButtonRect or TapRect.
        m_Centered = UINode.Create(this, "root_for_button", RectInLCS, true);
        m_TextID = _TextID;
        m_VisibleResolver = _VisibilityResolver;
        m_ActiveResolver = _ActiveResolver;
        m_InactiveStyle = _Inactive;
        m_SpellStyle = _Spell;
        m_ActiveStyle = _Active;
        m_IconStyle = _Icon;
        m_TextStyle = _Text;
        m_OnClick = _OnClick;
        m_TransparentInactive = _TransparentInactive;
        m_Halo = _Halo;
        m_ZoomOnTap = _ZoomOnTap;

        if (m_ZoomOnTap)
        {
            m_ZoomClip = ResourceManager.Load("Animations/ControlBarButtonClickAnim") as AnimationClip;
        }

        // Children are created in a fixed order: background, optional _BeforeContent layer,
        // content, then the tap buttons. The background images must exist before CheckState, which
        // toggles them.
        m_BGNode = UINode.Create(m_Centered, "control_button_bg", ButtonRect, true);
        CreateBG();

        if (_BeforeContent != null)
        {
            _BeforeContent(m_Centered, ButtonRect);
        }

        m_Content = UINode.Create(m_Centered, "content", ButtonRect, true);
        CreateContent();

        m_ActiveButton = UIButton.Create(m_Centered, "active", TapRect, string.Empty, m_SpellStyle, ClickHandler, _HoverModificator);
        // The inactive tap button has no style and no handler; CheckState shows it in place of the
        // active one.
        m_InactiveButton = UIButton.Create(m_Centered, "inactive", TapRect, string.Empty, null, null, null);

        CheckState();
    }

    private void CreateBG()
    {
        m_BGNode.RemoveAllNodes();
        m_ActiveButtonBG = UIImage.Create(m_BGNode, "active_bg", m_BGNode.RectInLCS, m_ActiveStyle);
        m_InactiveButtonBG = UIImage.Create(m_BGNode, "inactive_bg", m_BGNode.RectInLCS, m_InactiveStyle);
        // Only the inactive background image is dimmed to INACTIVE_ALPHA, once, when it is
        // created.
        if (m_TransparentInactive)
        {
            m_InactiveButtonBG.SetAlpha(INACTIVE_ALPHA);
        }
    }
    
    private void CreateContent()
    {
        m_Content.RemoveAllNodes();
        UIImage.Create(m_Content, "icon", m_Content.RectInLCS, m_IconStyle);
        // Text is added only when there is both a non-empty text id and a text style.
        if (!string.IsNullOrEmpty(m_TextID) && m_TextStyle != null)
        {
            UIText.Create(m_Content, "text", m_Content.RectInLCS, Language.Get(m_TextID), m_TextStyle);
        }
    }

    private void ClickHandler()
    {
        // A null active resolver means the click callback never runs. The halo is created over the
        // whole button before the callback.
        if (m_OnClick != null && m_ActiveResolver != null && m_ActiveResolver())
        {
            if (m_Halo)
            {
                UIHalo.Create(this, RectInLCS);
            }
            m_OnClick();
        }

        // The state is re-evaluated after every click, because the callback may have changed what
        // the resolvers return.
        CheckState();
    }

    private void ZoomButtonBg(bool _in, bool _immediate)
    {
        // Zoom runs only for zoom-enabled buttons that are currently active. The sampler callback
        // copies the animated scale onto m_Centered and uses the animated z position as the active
        // background's alpha.
        if (m_ZoomOnTap && m_ActiveResolver != null && m_ActiveResolver())
        {
            AnimationSampler.AttachSampler(this.transform, (Transform _animTransform) =>
            {
                m_Centered.transform.localScale = _animTransform.localScale;
                m_ActiveButtonBG.Alpha = _animTransform.position.z;
            }, m_ZoomClip, _in, _immediate);
        }
    }

    private void CheckState()
    {
        bool _isTrueValue = true;

        // A null visibility resolver counts as visible. A null active resolver (see below) counts
        // as inactive.
        bool _isVisible = m_VisibleResolver == null || m_VisibleResolver() == _isTrueValue;

        if (_isVisible)
        {
            m_InactiveButtonBG.gameObject.SetActive(true);
            m_ActiveButtonBG.gameObject.SetActive(true);

            m_InactiveButton.gameObject.SetActive(true);
            m_ActiveButton.gameObject.SetActive(true);

            m_Content.gameObject.SetActive(true);
        }
        else
        {
            m_InactiveButtonBG.gameObject.SetActive(false);
            m_ActiveButtonBG.gameObject.SetActive(false);

            m_InactiveButton.gameObject.SetActive(false);
            m_ActiveButton.gameObject.SetActive(false);

            m_Content.gameObject.SetActive(false);
        }

        // When the button is visible, exactly one background-and-button pair stays on. Content
        // alpha changes only for transparent-inactive buttons: 1 when active, 0.7 when inactive.
        if (_isVisible)
        {
            bool _isActive = m_ActiveResolver != null && m_ActiveResolver() == _isTrueValue;

            if (_isActive)
            {
                m_InactiveButtonBG.gameObject.SetActive(false);
                m_ActiveButtonBG.gameObject.SetActive(true);

                m_InactiveButton.gameObject.SetActive(false);
                m_ActiveButton.gameObject.SetActive(true);

                if (m_TransparentInactive)
                {
                    m_Content.SetAlpha(1f);
                }
            }
            else
            {
                m_InactiveButtonBG.gameObject.SetActive(true);
                m_ActiveButtonBG.gameObject.SetActive(false);

                m_InactiveButton.gameObject.SetActive(true);
                m_ActiveButton.gameObject.SetActive(false);

                if (m_TransparentInactive)
                {
                    m_Content.SetAlpha(INACTIVE_ALPHA);
                }
            }
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        switch (_Event.Type)
        {
            case UIEventType.TouchDown:
                {
                    // Touch-down zooms in at once and marks the button pressed, which widens
                    // SupportEvents.
                    ZoomButtonBg(true, true);

                    m_Pressed = true;
                    InvalidateSupportEvents();
                }
                break;
            case UIEventType.TouchUp:
                {
                    if (m_Pressed)
                    {
                        // A release inside the button animates the zoom back out. A release
                        // outside resets it immediately.
                        ZoomButtonBg(false, !RectInLCS.Contains(_Event.GetLocalPosition(this.transform)));

                        m_Pressed = false;
                        InvalidateSupportEvents();
                    }
                }
                break;
            case UIEventType.TouchMove:
                {
                    // While pressed, moving out of the rect zooms out and moving back in zooms in,
                    // both immediately.
                    ZoomButtonBg(RectInLCS.Contains(_Event.GetLocalPosition(this.transform)), true);
                }
                break;
        }

        // Every event, handled here or not, is still passed on to the base node.
        base.OnProcessEvent(_Event);
    }
}
