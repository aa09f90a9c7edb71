/*
 * Implements a clickable label for the UI tree. Static Create overloads and a JSON factory build
 * it, optionally layering pre-content, a hover image and hover text, post-content, a frame and a
 * decorated background. OnProcessEvent then turns touch, move and hot-key events into press state,
 * hover animation and the click callback. A press inside the bounds makes the button the hot
 * control and sets Pressed, which widens SupportEvents so the matching TouchUp and TouchMove
 * arrive; a release inside the enlarged touch area fires Action. Hover is a Smoother phase
 * advanced in Update and pushed to the image and text layers through SetImagesPhase according to
 * the UIButtonHoverModificator, while a coroutine started on press fires Deferred if the press is
 * still held after a fixed delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[UIPool.PoolType]
public class UIButton : UILabel
{
    /// <summary>
    /// The deferred action fires once, this long after a press, and only if the button is then
    /// still pressed and hovered.
    /// </summary>
    private const float DEFERRED_ACTION_TIME = 0.3f;    // Как долго нажатие на кнопку будет считаться "Кликом"
    private const float HOVER_UP_ANIMATION_TIME = 0.1f; // Как долго проигрывается анимация при приближании или отдалении курсора от кнопки

    /// <summary>
    /// Hover-out time, twice the hover-in time, so the highlight appears faster than it fades.
    /// </summary>
    private const float HOVER_DOWN_ANIMATION_TIME = 0.2f;

    public const int TOUCH_OFFSET = 35;                 // Размер области обнаружения кнопки

    /// <summary>
    /// Built with -TOUCH_OFFSET for the first and third sides and +TOUCH_OFFSET for the others;
    /// OnProcessEvent adds it to the bounds to get the area checked on release and move, while a
    /// press must land inside the bounds themselves.
    /// </summary>
    protected readonly RectOffs TOUCH_AREA_OFFSET = new RectOffs(-TOUCH_OFFSET, TOUCH_OFFSET, -TOUCH_OFFSET, TOUCH_OFFSET);

    private object m_Tags;                              // Произвольный объект, ассоциированный с кнопкой

    private UIStyle m_Style;                            // Стиль кнопки (не обязателен)
    /// <summary>
    /// Defaults to false, but every Create path assigns it, so a built button is enabled unless the
    /// caller says otherwise.
    /// </summary>
    private Boolean m_Condition = false;                // Состояние (нажимаема или нет)
    private Action m_Action = null;                     // Действие, выполняемое при нажатии
    private Action m_Deferred = null;                   // Действие, выполняемое при затянутом нажатии
    private Action<UIEvent> m_TouchDown = null;         // Действие, выполняемое при наступлении события TouchDown
    private Action<UIEvent> m_TouchUp = null;           // Действие, выполняемое при наступлении события TouchUp
    private Action<UIEvent> m_TouchCancel = null;       // Действие, выполняемое при наступлении события TouchCancel
    private Action<UIEvent> m_TouchMove = null;         // Действие, выполняемое при наступлении события TouchMove
    private Color m_StartAlphaChangeImageColor;

    private UIImage m_HoverAlphaChangeImage = null;         // Изображение, которая будет изменяться по прозрачности при наведении
    private UIImage m_HoverImage = null;            // Изображение, которая будет появляться и исчезать при наведении
    private UIText m_HoverText = null;
    private Smoother m_HoverPhase = null;           // Фаза Hover'а (от 0 к 1 = от наведения к ненаведению)

		
    /// <summary>
    /// UpdateHoverPhase compares the Smoother phase against this so the layers are only rewritten
    /// when the phase actually moves; OnHovered reapplies it when hover starts.
    /// </summary>
    private float m_PreviousPhase = 0f;             // Предыдущая примененная фаза
    private Boolean m_Hovered = false;              // True если курсор находится над кнопкой
    private UIButtonHoverModificator m_HoverModificator = null; // Модификация цвета, формы и прозрачности при наведении в текущем состоянии
    private UIButtonShape m_Shape = null;           // Интересующаяся кнопка форма
    /// <summary>
    /// Stays Normal until the first hover, then Hover until the phase falls back to exactly 0.
    /// </summary>
    private UIStyleStateType m_HoverStateType = UIStyleStateType.Normal; // Текущий вид кнопки
    Boolean m_Pressed = false;                      // Нажата ли кнопка в данный момент
    KeyCode m_HotKey = 0;                      // Горячая клавиша, закрепленная за кнопкой

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect, String _Text, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _HoverModificator = null)
    {
        // Routes to the overload that takes a Condition, passing true, with no frame and no extra
        // view.
        return Create(_Group, _ID, _Rect, _Text, true, _Style, _Action, _HoverModificator);
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect, String _Text, UIStyle _Style, UIStyleStateType _StyleState, Action _Action, UIButtonHoverModificator _HoverModificator = null)
    {
        UIButton result = UITools.CreateObject<UIButton>(_Group, _ID);
        // Unlike the other paths, this one passes the caller's style state through, so the
        // button's image can start in a state other than Normal.
        result.Create(_Rect, null, _Text, null, _StyleState, true, _Style, _Action, 0, _HoverModificator);
        return result;
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    String _Text,
                                    Boolean _Condition,
                                    UIStyle _Style,
                                    Action _Action,
                                    UIButtonHoverModificator _HoverModificator = null,
                                    UIStyle _FrameStyle = null,
                                    Action<UINode> _MoreView = null)
    {
        // The literal 0 converts to KeyCode.None, so this path never sets a hot key.
        UIButton result = Create(_Group, _ID, _Rect, null, _Text, null, _Condition, _Style, _Action, 0, _HoverModificator);

        // Both helpers return without creating anything when given null, so the frame and the
        // extra view layers are added only on request and sit above the label content.
        result.CreateFrame(_FrameStyle);
        result.CreateMoreView(_MoreView);

        return result;
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect, Action<UINode> _PreContent,
                                    String _Text, Action<UINode> _PostContent,
                                    Boolean _Condition,
                                    UIStyle _Style,
                                    Action _Action, UIButtonHoverModificator _HoverModificator = null)
    {
        // Fills in KeyCode.None, which leaves SupportEvents without the Input flag.
        return Create(_Group, _ID, _Rect, _PreContent, _Text, _PostContent, _Condition, _Style, _Action, KeyCode.None, _HoverModificator);
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect, Action<UINode> _PreContent,
                                    String _Text, Action<UINode> _PostContent,
                                    Boolean _Condition,
                                    UIStyle _Style,
                                    Action _Action, KeyCode _HotKey, UIButtonHoverModificator _HoverModificator = null)
    {
        UIButton result = UITools.CreateObject<UIButton>(_Group, _ID);
        result.Create(_Rect, _PreContent, _Text, _PostContent, UIStyleStateType.Normal, _Condition, _Style, _Action, _HotKey, _HoverModificator);
        return result;
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    Boolean _Shadow,
                                    Boolean _Shine,
                                    Boolean _MiniTile,
                                    String _Text,
                                    UIStyle _Style,
                                    Action _Action = null,
                                    UIButtonHoverModificator _HoverModificator = null,
                                    UIStyle _ShineStyle = null)
    {
        // Passes null as the extra view and KeyCode.None, then continues through the overload that
        // adds the hot key.
        return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, null, _Style, _Action, KeyCode.None, _HoverModificator, _ShineStyle);
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    Boolean _Shadow,
                                    Boolean _Shine,
                                    Boolean _MiniTile,
                                    String _Text,
                                    UIStyle _Style,
                                    Action _Action,
                                    KeyCode _HotKey,
                                    UIButtonHoverModificator _HoverModificator = null,
                                    UIStyle _ShineStyle = null)
    {
        return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, null, _Style, _Action, _HotKey, _HoverModificator, _ShineStyle);
    }


    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    Boolean _Shadow,
                                    Boolean _Shine,
                                    Boolean _MiniTile,
                                    String _Text,
                                    Action<UINode> _MoreView,
                                    UIStyle _Style,
                                    Action _Action,
                                    UIButtonHoverModificator _HoverModificator = null,
                                    UIStyle _ShineStyle = null)
    {
        // The null before _ShineStyle is the frame style, so the full overload falls back to
        // GetFrameStyle.
        return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, _MoreView, _Style, _Action, 0, _HoverModificator, null, _ShineStyle);
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    Boolean _Shadow,
                                    Boolean _Shine,
                                    Boolean _MiniTile,
                                    String _Text,
                                    Action<UINode> _MoreView,
                                    UIStyle _Style,
                                    Action _Action,
                                    KeyCode _HotKey,
                                    UIButtonHoverModificator _HoverModificator = null,
                                    UIStyle _ShineStyle = null)
    {
        return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, _MoreView, _Style, _Action, _HotKey, _HoverModificator, null, _ShineStyle);
    }

    public static UIButton Create(UINode _Group, String _ID, Rect _Rect,
                                    Boolean _Shadow,
                                    Boolean _Shine,
                                    Boolean _MiniTile,
                                    String _Text,
                                    Action<UINode> _MoreView,
                                    UIStyle _Style,
                                    Action _Action,
                                    KeyCode _HotKey,
                                    UIButtonHoverModificator _HoverModificator,
                                    UIStyle _FrameStyle,
                                    UIStyle _ShineStyle)
    {
        // Works on a copy so the shared style is untouched; clearing the Normal and Active sprite
        // names leaves the original sprite to the "background" image built below from the uncopied
        // _Style.
        UIStyle resultStyle = new UIStyle(_Style);
        resultStyle.StateNormal.ImageName = resultStyle.StateActive.ImageName = null;


        // The decoration is passed as pre-content, so it is created before the label's own image
        // and text, while _MoreView is passed as post-content and created after them.
        UIButton result = Create(_Group, _ID, _Rect,
            _Node =>
            {
                UIResizableNode.Create(_Node, "ResizableNode", _Node.RectInLCS, _ResNode =>
                {
                    UIImage.Create(_ResNode, "background", _ResNode.RectInLCS, _Style);
                    // _MiniTile only chooses between the two tile styles; a tile layer is added
                    // either way.
                    UIImage.Create(_ResNode, "tile", _ResNode.RectInLCS, _MiniTile ? UIRender.GetStyle("button_tile") : UIRender.GetStyle("button_tile_2"));

                    if (_Shine)
                    {
                        // Assigning the captured parameter means the default shine style is looked
                        // up once and reused if this lambda runs again.
                        if (_ShineStyle == null)
                            _ShineStyle = UIRender.GetStyle("button_shine");

                        UIImage.Create(_ResNode, "shinene", _ResNode.RectInLCS, _ShineStyle);
                    }

                });
            },
            _Text, _MoreView, true, resultStyle, _Action, _HotKey, _HoverModificator);

        // An explicit frame style wins; otherwise the frame is derived from the button style and
        // the shadow flag.
        UIStyle frame = _FrameStyle ?? GetFrameStyle(_Style, _Shadow);

        result.CreateFrame(frame);

        return result;
    }
    [FactoryMethod]
    public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, object> _Json)
    {
        string href = _Json.GetJson<string>("Href");
        // A non-empty Href becomes the click action, opening the link through UrlProcessor;
        // otherwise the button has no action.
        Action act = string.IsNullOrEmpty(href) ? (Action)null : () => UrlProcessor.Open(href);
        // Any of these keys, or a true Frame value, selects the decorated overload that adds tile,
        // shine and frame layers; everything else builds a plain label button.
        if (_Json.ContainsKey("Shadow") || _Json.ContainsKey("Shine") || _Json.ContainsKey("Minitile") || _Json.GetJson<bool>("Frame"))
        {
            return Create(_Parent, _Json.GetJson<string>("Name"),
                _Json.GetJsonRect("Rect"),
                _Json.GetJson<bool>("Shadow"),
                _Json.GetJson<bool>("Shine"), _Json.GetJson<bool>("MiniTile"), _Json.GetTextOrLocale("LocalizationKey", "Text"),
                null,
                _Json.GetStyleFromJson(_Loader.BaseUrl), act, _Json.GetJsonHoverModificator("HoverModificator"), null);
        }
        // Plain path: no decoration, no frame, and the Condition overload with an enabled button.
        UIButton b = Create(_Parent, _Json.GetJson<string>("Name"),
            _Json.GetJsonRect("Rect"), _Json.GetTextOrLocale("LocalizationKey", "Text"),
            _Json.GetStyleFromJson(_Loader.BaseUrl), act, _Json.GetJsonHoverModificator("HoverModificator"));
        return b;
    }

    public Boolean Condition
    {
        get { return m_Condition; }
        set { m_Condition = value; }
    }

    public Action Action
    {
        get { return m_Action; }
        set { m_Action = value; }
    }

    public Action Deferred
    {
        get { return m_Deferred; }
        set { m_Deferred = value; }
    }

    public Action<UIEvent> TouchDown
    {
        get { return m_TouchDown; }
        set { m_TouchDown = value; }
    }

    public Action<UIEvent> TouchUp
    {
        get { return m_TouchUp; }
        set { m_TouchUp = value; }
    }

    public Action<UIEvent> TouchCancel
    {
        get { return m_TouchCancel; }
        set { m_TouchCancel = value; }
    }

    public Action<UIEvent> TouchMove
    {
        get { return m_TouchMove; }
        set { m_TouchMove = value; }
    }

    public KeyCode HotKey
    {
        get { return m_HotKey; }
        set { m_HotKey = value; }
    }

    UIStyleStateType HoverImageState
    {
        set { m_HoverStateType = value; }
        get { return m_HoverStateType; }
    }

    public override String Text
    {
        set
        {
            // Both captions are updated so the hover copy always shows the same text as the normal
            // caption.
            if (m_Text.IsNotNULL())
                m_Text.Text = value;
            if (m_HoverText.IsNotNULL())
                m_HoverText.Text = value;
        }
        // Returns an empty string, never null, when no caption was created.
        get { return m_Text.IsNotNULL() ? m_Text.Text : String.Empty; }
    }

    /// <summary>
    /// The colour of the caption (and of its hover copy).
    /// </summary>
    public override Color TextColor
    {
        // Falls back to white when there is no caption, so callers always get a colour.
        get { return m_Text.IsNotNULL() ? m_Text.Color : Color.white; }
        set
        {
            if (m_Text.IsNotNULL())
                m_Text.Color = value;
            if (m_HoverText.IsNotNULL())
                m_HoverText.Color = value;
        }
    }

    // Нажата ли данная кнопка
    public Boolean Pressed
    {
        get { return m_Pressed; }
        protected set
        {
            // The guard keeps InvalidateSupportEvents from running when the value does not change.
            if (m_Pressed == value) return;
            m_Pressed = value;
            // SupportEvents depends on Pressed, so the event mask must be refreshed whenever it
            // flips.
            InvalidateSupportEvents();
        }
    }

    public override UIEventType SupportEvents
    {
        get
        {
            // A press is always listened for; for example, a pressed button with hot key Space
            // asks for TouchDown, TouchUp, TouchMove and Input, while an idle one without a hot
            // key asks only for TouchDown plus the base events.
            UIEventType se = base.SupportEvents | UIEventType.TouchDown;
            if (Pressed)
                se |= UIEventType.TouchUp | UIEventType.TouchMove;
            if (m_HotKey != 0)
                se |= UIEventType.Input;
            return se;
        }
    }

    // Произвольный тэг кнопки, часто нужен для идентификации кнопки или для опознации нескольких кнопок, обрабатываемых одним делегатом
    public object Tag
    {
        get { return m_Tags; }
        set { m_Tags = value; }
    }

    /**
     * @param _Enable = true - нормальное, false - серое
     */
    public void SetState(Boolean _Enable)
    {
        Condition = _Enable;
        // A disabled button is drawn at half alpha and its presses are ignored by OnProcessEvent.
        SetAlpha(_Enable ? 1 : 0.5f);
    }

    /**
     * @brief Установка формы кнопки для настройки попадания по кнопке
     */
    public void SetShape(UIButtonShape _Shape)
    {
        m_Shape = _Shape;
    }

    /**
     * @brief Вызывается когда курсор находится в пределах кнопки
     */
    public void AreaHovered()
    {
        // Repeated calls while already hovered do nothing, so OnHovered runs once per hover.
        if (m_Hovered) return;
        m_Hovered = true;
        if (m_HoverPhase != null)
        {
            // Speed is the reciprocal of the animation time: 1 / 0.1 = 10 here and 1 / 0.2 = 5 on
            // hover-out.
            m_HoverPhase.Speed = 1f / HOVER_UP_ANIMATION_TIME;
            m_HoverPhase.Enable = true;
        }
        // Switches the layers into the hover state before the phase begins to move.
        OnHovered(m_Hovered);
    }

    /**
     * @brief Вызывается когда курсор перестает находится в пределах кнопки
     */
    public void AreaHoverEnded()
    {
        // Mirrors AreaHovered: leaving starts the slower fade-out and is a no-op if not hovered.
        if (!m_Hovered) return;
        m_Hovered = false;
        if (m_HoverPhase != null)
        {
            m_HoverPhase.Speed = 1f / HOVER_DOWN_ANIMATION_TIME;
            m_HoverPhase.Enable = false;
        }
        OnHovered(m_Hovered);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Presses are tested against these bounds, while release and move use the larger touchArea
        // derived from them.
        Rect bounds = TouchOffset.Add(RectInLCS);
        Rect touchArea = TOUCH_AREA_OFFSET.Add(bounds);
        switch (_Event.Type)
        {
            case UIEventType.TouchDown:
            // Check events take hot and focus control and are consumed, but they never press the
            // button or call TouchDown.
            case UIEventType.TouchDown | UIEventType.Check:
                {
                    Vector2 lpos = _Event.GetLocalPosition(transform);
                    if (bounds.Contains(lpos))
                    {

                        // A miss on the custom shape returns at once, so base.OnProcessEvent is
                        // skipped for that event too.
                        if (m_Shape != null && !m_Shape.Intersect(lpos))
                            return;

                        SetHotControlAndFocusControl();
                        // A disabled button still captures and consumes the press, so the event
                        // does not fall through to nodes beneath it.
                        if (m_Condition && !_Event.IsCheck)
                        {
                            Pressed = true;
                            ProcessTouchDown(_Event);
                            AreaHovered();
                        }
                        UseEvent(_Event);
                    }
                    break;
                }
            case UIEventType.TouchUp:
                {
                    // Any release ends the hover, whether or not this button owns the touch.
                    AreaHoverEnded();
                    // Only the button that took hot control on TouchDown can complete a click, so
                    // releasing over a button pressed elsewhere does nothing.
                    if (UIRender.HotControl == UniqueID)
                    {
                        UIRender.HotControl = 0;
                        ProcessTouchUp(_Event);
                        Vector2 lpos = _Event.GetLocalPosition(transform);
                        // The enlarged area lets a release up to TOUCH_OFFSET outside the bounds
                        // still count as a click, provided the shape also accepts the point.
                        if (touchArea.Contains(lpos))
                        {
                            if (m_Condition && (m_Shape == null || m_Shape.Intersect(lpos)))
                            {
                                PlaySound();
                                if (m_Action != null)
                                    m_Action();
                            }
                        }
                    }
                    // TouchCancel is raised after every release of a pressed button, including one
                    // that just fired Action, and it also stops the deferred timer.
                    Boolean wasPressed = Pressed;
                    Pressed = false;
                    if (wasPressed)
                        ProcessTouchCancel(_Event);
                    break;
                }
            case UIEventType.TouchMove:
                {
                    // Move callbacks go only to the button holding the touch.
                    if (UIRender.HotControl == UniqueID)
                    {
                        ProcessTouchMove(_Event);
                    }
                    // Hover follows the pointer only while this button is the hot control; moving
                    // outside touchArea or off the shape starts the fade-out.
                    Vector2 lpos = _Event.GetLocalPosition(transform);
                    if (touchArea.Contains(lpos) && UIRender.HotControl == UniqueID)
                    {
                        if (m_Shape == null || m_Shape.Intersect(lpos))
                            AreaHovered();
                        else AreaHoverEnded();
                    }
                    else
                        AreaHoverEnded();
                    break;
                }
            case UIEventType.Input:
                {
                    // A matching key fires the click directly without consulting Condition, clears
                    // hot control and releases the press.
                    if (m_HotKey != 0 && _Event.KeyCode == m_HotKey)
                    {
                        AreaHoverEnded();
                        UIRender.HotControl = 0;
                        PlaySound();
                        if (m_Action != null)
                            m_Action();
                        Pressed = false;
                        UseEvent(_Event);
                    }
                    break;
                }
        }
        // The base handler runs after every case, except the shape miss on TouchDown that returned
        // early.
        base.OnProcessEvent(_Event);
    }

    protected virtual void Update()
    {
        // Buttons without a hover modificator have no Smoother, so they skip hover animation
        // entirely.
        if (m_HoverPhase != null)
        {
            m_HoverPhase.Update();
            UpdateHoverPhase();
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        // Resets hover instantly instead of animating it out, so a re-enabled button starts
        // unhovered with phase 0.
        AreaHoverCanceled();
        Pressed = false;
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        
        if (m_Shape != null)
            m_Shape.DrawGizmos(this);
    }

    private void ProcessTouchMove(UIEvent _Event)
    {
        if (m_TouchMove != null)
            m_TouchMove(_Event);
    }

    private void ProcessTouchDown(UIEvent _Event)
    {
        if (m_TouchDown != null)
            m_TouchDown(_Event);
        // Started by name so ProcessTouchUp and ProcessTouchCancel can stop it with the same
        // string.
        StartCoroutine("StartCountingTouchTime");
    }

    private void ProcessTouchUp(UIEvent _Event)
    {
        if (m_TouchUp != null)
            m_TouchUp(_Event);
        StopCoroutine("StartCountingTouchTime");
    }

    private void ProcessTouchCancel(UIEvent _Event)
    {
        if (m_TouchCancel != null)
            m_TouchCancel(_Event);
        StopCoroutine("StartCountingTouchTime");
    }

    private IEnumerator StartCountingTouchTime()
    {
        // Pressing again restarts the timer; a release before 0.3 s stops it, so Deferred never
        // fires for a quick click.
        yield return new WaitForSeconds(DEFERRED_ACTION_TIME);

        // The IsNotNULL check covers a button destroyed while the timer was running.
        if (this.IsNotNULL() && m_Deferred != null && m_Hovered && Pressed)
            m_Deferred();
    }

    // Создание кнопки
    protected void Create(Rect _Rect,
                            Action<UINode> _PreContent,
                            String _Text,
                            Action<UINode> _PostContent,
                            UIStyleStateType _StyleState,
                            Boolean _Condition,
                            UIStyle _Style,
                            Action _Action,
                            KeyCode _HotKey = KeyCode.None,
                            UIButtonHoverModificator _HoverModificator = null)
    {
        // The base label node must exist before children are attached to it.
        base.Create(_Rect);
        if (_PreContent != null)
        {
            // Pre-content ignores events so touches reach the button rather than its decoration.
            UINode preContent = UINode.Create(this, "pre_content", RectInLCS);
            preContent.IgnoreEvents = true;
            _PreContent(preContent);
        }
        m_Condition = _Condition;
        m_Style = _Style;
        m_Action = _Action;
        m_HotKey = _HotKey;
        m_HoverModificator = _HoverModificator;

        // A separate hover layer is only built when the style defines a Hover state.
        Boolean exsistsHoverImage = _Style != null && _Style.StateHover != null;

        Boolean exsistsModificator = m_HoverModificator != null;
        // Only buttons with a modificator get a Smoother, which also means Update and the hover
        // methods animate nothing for the rest.
        if (exsistsModificator)
        {
            // Starting at phase 0 means the button begins unhovered.
            m_HoverPhase = new Smoother(0);

            if (exsistsHoverImage)
            {
                // The order of these calls sets the order the image and text layers are created;
                // BELOW_LABEL puts the hover image before the normal image, while the other two
                // orders both place it after.
                switch (_HoverModificator.HoverOrder)
                {
                    case UIHoverOrder.BELOW_LABEL:
                        CreateHoverImage(_Style);
                        CreateImage(_StyleState, _Style);
                        CreateText(_Text, _Style, false);
                        CreateHoverText(_Text, _Style, false);
                        break;
                    case UIHoverOrder.BETWEEN_CONTENT:
                        CreateImage(_StyleState, _Style);
                        CreateHoverImage(_Style);
                        CreateText(_Text, _Style, false);
                        CreateHoverText(_Text, _Style, false);
                        break;
                    case UIHoverOrder.ABOVE_LABEL:
                        CreateImage(_StyleState, _Style);
                        CreateHoverImage(_Style);
                        CreateText(_Text, _Style, false);
                        CreateHoverText(_Text, _Style, false);
                        break;
                    // For an unrecognised order only a warning is logged, and no image or text is
                    // created.
                    default:
                        {
                            Print.LogWarning("Unknown UIHoverOrder value passed to UIButton : " + _HoverModificator.HoverOrder);
                            break;
                        }
                }

            }
            else
            {
                // With a modificator but no Hover style, the plain label is built, yet the
                // Smoother still drives SetImagesPhase on the normal image and text.
                Create(_Rect, _Text, _StyleState, _Style);
            }
        }
        else
        {
            Create(_Rect, _Text, _StyleState, _Style);
        }
        

        // Post-content is created last, after the label's image and text.
        if (_PostContent != null)
        {
            UINode postContent = UINode.Create(this, "post_content", RectInLCS);
            postContent.IgnoreEvents = true;
            _PostContent(postContent);
        }
    }

    private void CreateHoverImage(UIStyle _Style)
    {
        // Guards against a second hover layer if this is called again.
        if (m_HoverImage.IsNotNULL())
            return;

        m_HoverImage = UIImage.Create(this, "hover_image", RectInLCS, UIStyleStateType.Hover, false, _Style);
        m_HoverImage.IgnoreEvents = true;
        // Hover layers start fully transparent, and SetImagesPhase raises their alpha with the
        // phase.
        m_HoverImage.Alpha = 0f;
    }

    private void CreateHoverText(string Text, UIStyle _Style, bool _UseMetaText)
    {
        if (m_HoverText.IsNotNULL())
            return;

        m_HoverText = UIText.Create(this, "hover_text", RectInLCS, Text, UIStyleStateType.Hover, _Style, _UseMetaText);
        m_HoverText.IgnoreEvents = true;
        m_HoverText.Alpha = 0f;
    }

    private void CreateMoreView(Action<UINode> _MoreView)
    {
        if (_MoreView != null)
        {
            // Like the other overlay nodes, it ignores events so it never steals a press from the
            // button.
            UINode moreView = UINode.Create(this, "button_more_view", RectInLCS);
            moreView.IgnoreEvents = true;
            _MoreView(moreView);
        }
    }

    protected void CreateFrame(UIStyle _FrameStyle)
    {
        if (_FrameStyle != null)
        {
            UIResizableNode.Create(this, "ResizableNode", RectInLCS, _Node =>
            {
                // The frame rect is inset by the frame style's Normal-state padding, so the frame
                // hugs the button according to that style.
                UIFrame.Create(_Node, "button_frame", _FrameStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), _FrameStyle);
            });
        }
    }

    protected virtual void UsedEvent()
    {
        // Derived buttons can override this to react when an event is consumed elsewhere; by
        // default it just starts the hover fade-out.
        AreaHoverEnded();
    }


    void AreaHoverCanceled()
    {
        AreaHoverEnded();
        // Replacing the Smoother drops the animation in progress, and UpdateHoverPhase then pushes
        // phase 0 to the layers at once if the previous phase was non-zero.
        if (m_HoverPhase != null)
        {
            m_HoverPhase = new Smoother(0);
            UpdateHoverPhase();
        }
    }

    /// <summary>
    /// Просиходит когда курсор мыши оказывается в области кнопки.
    /// </summary>
    void OnHovered(Boolean _Hovered)
    {
        // Entering hover from Normal first reapplies the last phase, so the layers jump to the
        // current point of the animation before the state switches.
        if (_Hovered && HoverImageState != UIStyleStateType.Hover)
        {
            SetImagesPhase(m_PreviousPhase);
            HoverImageState = UIStyleStateType.Hover;
        }
    }
    /// <summary>
    /// Происходит когда изменяется эфект наведения курсора мышки на кнопку.
    /// </summary>
    void OnHoverPhaseChanged(Single _HoverPhase)
    {
        SetImagesPhase(_HoverPhase);
        // Only an exact return to 0 ends the hover state, so the look stays Hover during the whole
        // fade-out.
        if (_HoverPhase == 0f && HoverImageState == UIStyleStateType.Hover)
        {
            HoverImageState = UIStyleStateType.Normal;
        }
    }

    /// <summary>
    /// Пересчитывает эффект наведения мыши на кнопку.
    /// </summary>
    void UpdateHoverPhase()
    {
        Single newPhase = m_HoverPhase.Phase;
        // Pushing only on change keeps the layers untouched on frames where the phase is steady.
        if (newPhase != m_PreviousPhase)
        {
            m_PreviousPhase = newPhase;
            OnHoverPhaseChanged(newPhase);
        }
    }

    /// <summary>
    /// Устанавливает эффект наведения мыши на кнопку в соответсвии со стилями.
    /// </summary>
    void SetImagesPhase(Single _NewPhase)
    {
        // Without a modificator there is nothing to map the phase through, so the layers keep
        // their style values.
        if (m_HoverModificator == null)
            return;

        // Each channel maps the same raw phase through its own parameter, so colour, alpha and
        // size can follow different curves.
        Single normalImagePhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.NormalSpriteChangeParameter);
        Single hoverImagePhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.HoverSpriteChangeParameter);
        Single normalTextPhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.NormalTextChangeParameter);
        Single hoverTextPhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.HoverTextChangeParameter);
        Single sizePhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.SizeChangeParameter);
           

        if (m_Image.IsNotNULL())
        {
            // Colour becomes a grey level equal to the phase; for example, 0.5 gives (0.5, 0.5,
            // 0.5).
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Color) != 0)
                m_Image.Color = new Color(normalImagePhase, normalImagePhase, normalImagePhase);
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Alpha) != 0)
                m_Image.Alpha = normalImagePhase;
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Size) != 0)
            {
                // Scaling is paired with an offset of half the lost size: width 200 at phase 0.9
                // gives x = 200 × 0.1 / 2 = 10, which keeps the image centred.
                m_Image.transform.localScale = new Vector3(sizePhase, sizePhase, 1f);
                m_Image.Rect = new Rect(
                    m_Image.Rect.width * (1f - sizePhase) / 2f,
                    m_Image.Rect.height * (1f - sizePhase) / 2f,
                    m_Image.Rect.width, 
                    m_Image.Rect.height);
            }
        }
        if (m_HoverImage.IsNotNULL())
        {
            if ((m_HoverModificator.HoverHoverMask & UIHoverMask.Color) != 0)
                m_HoverImage.Color = new Color(normalImagePhase, normalImagePhase, normalImagePhase);
            if ((m_HoverModificator.HoverHoverMask & UIHoverMask.Alpha) != 0)
                m_HoverImage.Alpha = hoverImagePhase;
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Size) != 0)
            {
                m_HoverImage.transform.localScale = new Vector3(normalImagePhase, normalImagePhase, 1f);
                // The hover image, and below it both captions, take the centring offset and size
                // from m_Image's rect.
                m_HoverImage.Rect = new Rect(
                    m_Image.Rect.width * (1f - sizePhase) / 2f,
                    m_Image.Rect.height * (1f - sizePhase) / 2f,
                    m_Image.Rect.width,
                    m_Image.Rect.height);
            }
        }
        if (m_Text.IsNotNULL())
        {
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Color) != 0)
                m_Text.Color = new Color(normalImagePhase, normalImagePhase, normalImagePhase);
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Alpha) != 0)
                m_Text.Alpha = normalTextPhase;
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Size) != 0)
            {
                m_Text.transform.localScale = new Vector3(normalImagePhase, normalImagePhase, 1f);
                m_Text.Rect = new Rect(
                    m_Image.Rect.width * (1f - sizePhase) / 2f,
                    m_Image.Rect.height * (1f - sizePhase) / 2f,
                    m_Image.Rect.width,
                    m_Image.Rect.height);
            }
        }
        if (m_HoverText.IsNotNULL())
        {
            if ((m_HoverModificator.HoverHoverMask & UIHoverMask.Color) != 0)
                m_HoverText.Color = new Color(normalImagePhase, normalImagePhase, normalImagePhase);
            if ((m_HoverModificator.HoverHoverMask & UIHoverMask.Alpha) != 0)
                m_HoverText.Alpha = hoverTextPhase;
            if ((m_HoverModificator.NormalHoverMask & UIHoverMask.Size) != 0)
            {
                m_HoverText.transform.localScale = new Vector3(normalImagePhase, normalImagePhase, 1f);
                m_HoverText.Rect = new Rect(
                    m_Image.Rect.width * (1f - sizePhase) / 2f,
                    m_Image.Rect.height * (1f - sizePhase) / 2f,
                    m_Image.Rect.width,
                    m_Image.Rect.height);
            }
        }
    }

    /// <summary>
    /// Проигрывает звук нажатия кнопки.
    /// </summary>
    protected void PlaySound()
    {
        // The cast makes this a reference comparison with the shared none style, so only a real
        // style with a click sound plays one.
        if (m_Style != null && (object)m_Style != (object)UIStyle.none && !String.IsNullOrEmpty(m_Style.ClickSfx))
        {
            SoundManager.instance.PlaySfx2D(m_Style.ClickSfx, -1f);
        }
    }

    /// <summary>
    /// Создает стиль рамки вокруг кнопки.
    /// </summary>
    static UIStyle GetFrameStyle(UIStyle _OriginStyle, Boolean _Shadow)
    {
        // Picks one of four shared frame styles; for example, a shadowed button on an HD build
        // uses "button_frame_shadow_hd", and a plain one on a non-HD build uses "button_frame".
        String name = String.Format("button_frame{0}{1}", _Shadow ? "_shadow" : String.Empty, AppConfig.IS_HD ? "_hd" : String.Empty);
        // Copying means the override below never changes the shared frame style.
        UIStyle result = new UIStyle(UIRender.GetStyle(name));

        // A Focused sprite on the button style replaces the frame's Normal sprite, so each button
        // style can bring its own frame.
        if (_OriginStyle != null && !String.IsNullOrEmpty(_OriginStyle.StateFocused.ImageName))
            result.StateNormal.ImageName = _OriginStyle.StateFocused.ImageName;
        return result;
    }
}
