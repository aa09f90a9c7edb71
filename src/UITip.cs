/*
 * Shows one shared popup tip at a time: a bordered panel of title and text entries or of
 * caller-built content, with an optional arrow toward a target node. The measuring Instantiate
 * works out the panel height and passes a layout delegate to the core overload. The core overload
 * closes the current tip, creates a new node and runs Create, which registers the node, fits it
 * into the viewport, picks the arrow side and builds the body. The static Instance holds the live
 * tip. A tip closes when its target moves or vanishes, or on a touch or input event outside an
 * interactive tip.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITip : UINode
{
    public enum ArrowAlignment
    {
        None,
        Top,
        Bottom,
        Right,
        Left,
    }

    /// <summary>
    /// Receives the body node and the area inside the background border, in coordinates relative to
    /// the arrow pivot.
    /// </summary>
    public delegate void CreateContentDelegate(UINode _Group, Rect _Rect);

    private const float FADE_DURATION = 0.3f;

    /// <summary>
    /// Panel rect including the border, after placement; interactive tips forward events that fall
    /// inside it to the body.
    /// </summary>
    private Rect m_Rect;
    /// <summary>
    /// The target's world rect, or the requested rect when there is no target; touches inside it
    /// are marked used before the tip closes.
    /// </summary>
    private Rect? m_UseRect;
    private UINode m_Observable;
    /// <summary>
    /// Target position recorded in Create; Update closes the tip once the target's position differs
    /// from it.
    /// </summary>
    private Vector2 m_ObservablePos;
    private bool m_ShouldObserve;
    private bool m_Interactable;
    private bool m_Animated;
    /// <summary>
    /// Zero-size node at the arrow pivot; the background, arrow, content and close button are its
    /// children.
    /// </summary>
    private UINode m_Body;
    private UIAttributeColor m_Color;

    private IEnumerator m_FadeRoutine;

    /// <summary>
    /// The one live tip; each Instantiate replaces it and DestroyInstance sets it to null.
    /// </summary>
    public static UITip Instance
    {
        get;
        private set;
    }

    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe; }
    }

    public static UITip Instantiate(Rect _Rect, string _Title, UIStyle _TitleStyle, string _Text, UIStyle _TextStyle, ArrowAlignment _ArrowAlignment = ArrowAlignment.Bottom,
        UINode _Observable = null, bool _Interactable = false, bool _Animated = false)
    {
        return Instantiate(_Rect, new Dictionary<string, string>{{_Title, _Text}}, _TitleStyle, _TextStyle, _ArrowAlignment, _Observable, _Interactable, _Animated);
    }

    public static UITip Instantiate(Rect _Rect, Dictionary<string, string> _Texts, UIStyle _TitleStyle, UIStyle _TextStyle, ArrowAlignment _ArrowAlignment = ArrowAlignment.Bottom,
        UINode _Observable = null, bool _Interactable = false, bool _Animated = false)
    {
        _TitleStyle = _TitleStyle ?? UIRender.GetStyle("tip_title_default");
        _TextStyle = _TextStyle ?? UIRender.GetStyle("tip_text_default");

        if (_Texts == null || _Texts.Count == 0)
        {
            return null;
        }

        // The caller's height is ignored and rebuilt from the entries: each adds 40 for a title,
        // its measured text height, 5 when it has both, and a 20 gap.
        _Rect.height = 0;

        foreach (KeyValuePair<string, string> text in _Texts)
        {
            bool titleExists = !string.IsNullOrEmpty(text.Key);
            bool textExists = !string.IsNullOrEmpty(text.Value);

            if (titleExists)
            {
                _Rect.height += 40;
            }

            if (textExists)
            {
                _Rect.height += _TextStyle.CalcScreenHeight(text.Value, _Rect.width);
            }

            if (titleExists && textExists)
            {
                _Rect.height += 5;
            }

            if (titleExists || textExists)
            {
                _Rect.height += 20;
            }
        }

        // Drops the gap after the last entry. Example: entries (title, text measuring 60) and (no
        // title, text measuring 30) give 125 + 50 − 20 = 155.
        _Rect.height -= 20;

        return Instantiate(_Rect, _ArrowAlignment, (_Group, _GroupRect) =>
        {
            // Lays the entries out with the same steps as the measurement: a 40-high title then 45
            // down, a text then its height plus 20, all at the captured _Rect.width the texts were
            // measured with.
            float topOffset = 0;
            foreach (KeyValuePair<string, string> text in _Texts)
            {
                if (!string.IsNullOrEmpty(text.Key))
                {
                    UIText.Create(_Group, "help_title", new Rect(_GroupRect.x, _GroupRect.y + topOffset, _Rect.width, 40), text.Key, _TitleStyle);
                    topOffset += 45;
                }

                if (!string.IsNullOrEmpty(text.Value))
                {
                    float height = _TextStyle.CalcScreenHeight(text.Value, _Rect.width);
                    UIText.Create(_Group, "help_text", new Rect(_GroupRect.x, _GroupRect.y + topOffset, _Rect.width, height), text.Value, _TextStyle);
                    topOffset += height + 20;
                }
            }
        }, _Observable, _Interactable, _Animated, UIPriority.Popup);
    }

    public static UITip Instantiate(Rect _Rect, ArrowAlignment _ArrowAlignment, CreateContentDelegate _Content, UINode _Observable, bool _Interactable = false,
        bool _Animated = false, UIPriority _Priority = UIPriority.Popup)
    {
        DestroyInstance();

        Instance = UITools.CreateObject<UITip>(null, "tip");
        Instance.Create(_Rect, _Observable.IsNotNULL() ? _Observable.RectInWCS : _Rect, _ArrowAlignment, _Content, _Observable, _Interactable, _Animated, _Priority);

        if (Instance.IsNotNULL() && Instance.m_Animated)
        {
            Instance.Fade(0, 1);
        }

        return Instance;
    }

    public static void DestroyInstance()
    {
        if (!Instance.IsNotNULL())
        {
            return;
        }

        if (Instance.m_Animated)
        {
            // Fades from the current alpha, so a fade-in that is still running is taken over
            // rather than restarted.
            Instance.Fade(Instance.m_Color.Alpha, 0);
        }

        // Animated tips delay removal by the fade duration so the fade-out can play; -1 is passed
        // otherwise.
        Instance.Remove(Instance.m_Animated ? FADE_DURATION : -1);
        Instance = null;
    }

    private void Update()
    {
        if (m_ShouldObserve)
        {
            // Also closes when the target node is gone.
            if (m_Observable.IsNULL() || m_Observable.RectInWCS.position != m_ObservablePos)
            {
                DestroyInstance();
            }
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.TouchDown || _Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe)
        {
            var worldPosition = _Event.GetLocalPosition(transform);

            // Interactive tips pass events inside the panel to the body so the close button and
            // content can react; every other case of these event types closes the tip.
            if (m_Interactable && m_Body.IsNotNULL() && m_Rect.Contains(worldPosition))
            {
                m_Body.OnProcessEvent(_Event);
            }
            else
            {
                if (m_UseRect != null)
                {
                    if (m_UseRect.Value.Contains(worldPosition))
                    {
                        UseEvent(_Event);
                    }
                }
                DestroyInstance();
            }
        }
        else
        {
            base.OnProcessEvent(_Event);
        }
    }

    private void Create(Rect _Rect, Rect? _UseRect, ArrowAlignment _ArrowAlignment, CreateContentDelegate _Content, UINode _Observable, bool _Interactable,
        bool _Animated, UIPriority _Priority)
    {
        // Registers the tip as its own render group over the viewport at the given priority;
        // DoDestroy unregisters it.
        UIRender.RegisterGroup(this, UICamera.viewPort, _Priority);

        EnableAttribute(m_Color = new UIAttributeColor(this));

        m_UseRect = _UseRect;
        m_Observable = _Observable;
        m_Interactable = _Interactable;
        m_Animated = _Animated;
        m_ShouldObserve = _Observable.IsNotNULL();
        if (_Observable.IsNotNULL()) m_ObservablePos = _Observable.RectInWCS.position;

        UIStyle background = UIRender.GetStyle("tip_background");
        RectOffset border = background.Border;

        // Grows the content rect by the background border, so the content keeps its requested size
        // inside the frame.
        m_Rect = border.Add(_Rect);

        Vector2 pivot = _Observable.IsNotNULL() ? _Observable.RectInWCS.center : _Rect.center;
        Vector2 offset = new Vector2(25, 25);

        Rect viewport = UICamera.viewPort;
        // Shifts the panel back inside the viewport on each axis. Example: a viewport xMin of 0
        // and a panel x of −30 give x += 30, so x becomes 0.
        if (m_Rect.xMin < viewport.xMin) m_Rect.x += viewport.xMin - m_Rect.xMin;
        if (m_Rect.xMax > viewport.xMax) m_Rect.x += viewport.xMax - m_Rect.xMax;
        if (m_Rect.yMin < viewport.yMin) m_Rect.y += viewport.yMin - m_Rect.yMin;
        if (m_Rect.yMax > viewport.yMax) m_Rect.y += viewport.yMax - m_Rect.yMax;

        UIStyle arrowStyle = null;
        UISize arrowSize = new UISize();

        if (_ArrowAlignment != ArrowAlignment.None)
        {
            _ArrowAlignment = GetArrowAlignment(m_Rect, _ArrowAlignment, pivot);

            arrowStyle = GetArrowStyle(_ArrowAlignment);
            arrowSize = arrowStyle.GetSpriteSize();

            // Clamps the panel position so that on each axis its extent still covers the pivot,
            // with margins taken from the border and half the arrow size.
            float ymin = pivot.y - m_Rect.height + border.vertical;
            float ymax = pivot.y - border.bottom - arrowSize.height / 2;
            m_Rect.y = Mathf.Clamp(m_Rect.y, ymin, ymax);

            float xmin = pivot.x - m_Rect.width + border.horizontal;
            float xmax = pivot.x - border.left - arrowSize.width / 2;
            m_Rect.x = Mathf.Clamp(m_Rect.x, xmin, xmax);

            // Moves the pivot 25 from the target's center toward the arrow side and sets the panel
            // beyond it by the arrow size, adding 14 and the border on the vertical sides; Top and
            // Left put the panel at greater y or x.
            switch (_ArrowAlignment)
            {
                case ArrowAlignment.Top:
                    pivot.y += offset.y;
                    m_Rect.y = pivot.y - background.Border.top + arrowSize.height + 14;
                    break;
                case ArrowAlignment.Bottom:
                    pivot.y -= offset.y;
                    m_Rect.y = pivot.y - m_Rect.height + background.Border.bottom - arrowSize.height - 14;
                    break;
                case ArrowAlignment.Left:
                    pivot.x += offset.x;
                    m_Rect.x = pivot.x + arrowSize.width;
                    break;
                case ArrowAlignment.Right:
                    pivot.x -= offset.x;
                    m_Rect.x = pivot.x - m_Rect.width - arrowSize.width;
                    break;
            }
        }

        // Converts the panel to coordinates relative to the pivot, because the body node sits at
        // the pivot with zero size.
        Rect bodyRect = new Rect(m_Rect.position.x - pivot.x, m_Rect.position.y - pivot.y, m_Rect.width, m_Rect.height);

        m_Body = Create(this, "body", new Rect(pivot, Vector2.zero), false);
        UIImage.Create(m_Body, "background", bodyRect, background, false);

        if (_ArrowAlignment != ArrowAlignment.None)
        {
            UIImage.Create(m_Body, "arrow", GetArrowRect(_ArrowAlignment, arrowSize), arrowStyle, false);
        }

        bodyRect = border.Remove(bodyRect);

        if (_Content != null)
        {
            _Content(m_Body, bodyRect);
        }

        if (m_Interactable)
        {
            // Close button at the top-right corner of the content, 5 lower on non-HD; it calls
            // DestroyInstance.
            UIButton.Create(m_Body, "close", new Rect(bodyRect.xMax - 30, bodyRect.yMin + (AppConfig.IS_HD ? 0 : 5), 20, 20), string.Empty, UIRender.GetStyle("casino_game_tooltip_close"), DestroyInstance, UIButtonHoverModificator.DarkenColor);
        }
    }

    /// <summary>
    /// A preferred side flips to its opposite when the panel is larger than the space between the
    /// arrow position and that viewport edge; for example, Bottom with y 100 and height 150 becomes
    /// Top. A Top or Bottom result then turns to Right or Left when the position lies within two
    /// arrow widths of the right or left edge; Left wins when both hold.
    /// </summary>
    private static ArrowAlignment GetArrowAlignment(Rect _Rect, ArrowAlignment _ArrowAlignment, Vector2 _ArrowPosition)
    {
        Rect viewport = UICamera.viewPort;
        UIStyle arrowStyle = GetArrowStyle(_ArrowAlignment);
        UISize arrowSize = arrowStyle.GetSpriteSize();

        switch (_ArrowAlignment)
        {
            case ArrowAlignment.Top:
                if (_Rect.height > viewport.height - _ArrowPosition.y)
                {
                    _ArrowAlignment = ArrowAlignment.Bottom;
                }
                break;
            case ArrowAlignment.Bottom:
                if (_Rect.height > _ArrowPosition.y)
                {
                    _ArrowAlignment = ArrowAlignment.Top;
                }
                break;
            case ArrowAlignment.Left:
                if (_Rect.width > viewport.width - _ArrowPosition.x)
                {
                    _ArrowAlignment = ArrowAlignment.Right;
                }
                break;
            case ArrowAlignment.Right:
                if (_Rect.width > _ArrowPosition.x)
                {
                    _ArrowAlignment = ArrowAlignment.Left;
                }
                break;
        }

        if (_ArrowAlignment == ArrowAlignment.Top || _ArrowAlignment == ArrowAlignment.Bottom)
        {
            if (arrowSize.width * 2 > viewport.width - _ArrowPosition.x)
            {
                _ArrowAlignment = ArrowAlignment.Right;
            }
            if (arrowSize.width * 2 > _ArrowPosition.x)
            {
                _ArrowAlignment = ArrowAlignment.Left;
            }
        }

        return _ArrowAlignment;
    }

    /// <summary>
    /// Bottom and Left reuse the Top and Right sprites in a new UIStyle reflected vertically or
    /// horizontally; None gets UIStyle.none.
    /// </summary>
    private static UIStyle GetArrowStyle(ArrowAlignment _ArrowAlignment)
    {
        switch (_ArrowAlignment)
        {
            case ArrowAlignment.Top:
                return UIRender.GetStyle("tip_triangle");
            case ArrowAlignment.Bottom:
                return new UIStyle(UIRender.GetStyle("tip_triangle")) {StateNormal = {ReflectType = UIReflectType.Vertical}};
            case ArrowAlignment.Right:
                return UIRender.GetStyle("tip_triangle_horizontal");
            case ArrowAlignment.Left:
                UIStyle arrowStyle = UIRender.GetStyle("tip_triangle_horizontal");
                arrowStyle = new UIStyle(arrowStyle){ StateNormal = {ReflectType = UIReflectType.Horizontal} };
                return arrowStyle;
        }

        return UIStyle.none;
    }

    /// <summary>
    /// Arrow rect with the pivot at the origin: it reaches from the pivot toward the panel side and
    /// is centered across that axis; None gives an empty rect.
    /// </summary>
    private Rect GetArrowRect(ArrowAlignment _ArrowAlignment, UISize _ArrowSize)
    {
        switch (_ArrowAlignment)
        {
            case ArrowAlignment.Top:
                return new Rect(-_ArrowSize.width / 2, 0, _ArrowSize.width, _ArrowSize.height);
            case ArrowAlignment.Bottom:
                return new Rect(-_ArrowSize.width / 2, -_ArrowSize.height, _ArrowSize.width, _ArrowSize.height);
            case ArrowAlignment.Left:
                return new Rect(0, -_ArrowSize.height / 2, _ArrowSize.width, _ArrowSize.height);
            case ArrowAlignment.Right:
                return new Rect(-_ArrowSize.width, -_ArrowSize.height / 2, _ArrowSize.width, _ArrowSize.height);
            default:
                return new Rect();
        }
    }

    /// <summary>
    /// Stops any running fade first so two fades never compete for the alpha, then lerps
    /// m_Color.Alpha from _Source to _Target by the value Coroutines.Update passes over
    /// FADE_DURATION.
    /// </summary>
    private void Fade(float _Source, float _Target)
    {
        if (m_FadeRoutine != null)
        {
            StopCoroutine(m_FadeRoutine);
            m_FadeRoutine = null;
        }

        m_FadeRoutine = Coroutines.Update(null, (_Time) => m_Color.Alpha = Mathf.Lerp(_Source, _Target, _Time), null, FADE_DURATION);
        StartCoroutine(m_FadeRoutine);
    }
}
