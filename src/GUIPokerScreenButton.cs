/*
 * A poker-table panel button whose contents are chosen by ButtonType flags: a label, a toggle, an
 * icon or a mix of them, with optional disabled and darkened states. Each static Create overload
 * builds the object with UITools.CreateObject and passes a fixed flag set to the protected Create.
 * That method sets up the base UIButton with a callback that builds the children, stores the click
 * and toggle callbacks, adds a frame and applies the flags through SetState. Later changes go
 * through CurrentType, which calls SetState again, and clicks are routed through ButtonAction.
 */
using UnityEngine;

public class GUIPokerScreenButton : UIButton
{
    /// <summary>
    /// The flags are distinct powers of two, so they combine with |. For example, Icon | Disabled
    /// is 2 | 8 = 10, which SetState shows as an icon at half alpha that ignores clicks.
    /// </summary>
    [System.Flags]
    public enum ButtonType
    {
        Text = 1,
        Icon = 2,
        Toggle = 4,
        Disabled = 8,
        Darkened = 16,
    }

    #region Variables
    /// <summary>
    /// ButtonAction and ChangeControlImageState read this field. Only the CurrentType setter
    /// assigns it, while Create applies its type through SetState directly.
    /// </summary>
    private ButtonType m_CurrentType;

    /// <summary>
    /// Child nodes are created only for the flags passed to Create, so any of them may stay null,
    /// and the accessors below check before using them.
    /// </summary>
    private UIImage m_IconNode;
    private UIToggle m_ToggleNode;
    private UILabel m_TextNode;
    private UIImage m_ControlImage;

    /// <summary>
    /// This click callback runs when the type has no Toggle flag, while the deferred one receives
    /// the new toggle value.
    /// </summary>
    private System.Action m_InstantAction;
    private System.Action<bool> m_DeferedAction;
    #endregion

    #region Create instance
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _OnClick, string _text)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, null);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _OnClick, string _text, UIStyle _ControlImageStyle)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, _ControlImageStyle);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action<bool> _OnToggle, string _toggleText)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, null);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action<bool> _OnToggle, string _toggleText, UIStyle _ControlImageStyle)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, _ControlImageStyle);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _OnClick, UIStyle _iconStyle)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Icon, _OnClick, null, string.Empty, string.Empty, _iconStyle, null);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _OnClick, System.Action<bool> _OnToggle, string _text, string _toggleText)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, null);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _OnClick, System.Action<bool> _OnToggle, string _text, string _toggleText, UIStyle _ControlImageStyle)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, _ControlImageStyle);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, string _text)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, null);
        return _this;
    }
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, string _text, UIStyle _ControlImageStyle)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, _ControlImageStyle);
        return _this;
    }
    /// <summary>
    /// With no content arguments, the button is created Disabled and gets no label, toggle or icon
    /// child.
    /// </summary>
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect)
    {
        GUIPokerScreenButton _this = UITools.CreateObject<GUIPokerScreenButton>(_Group, _ID);
        _this.Create(_Group, _ID, _Rect, ButtonType.Disabled, null, null, string.Empty, string.Empty, null, null);
        return _this;
    }
    #endregion

    #region Properties

    public virtual ButtonType CurrentType
    {
        get
        {
            return m_CurrentType;
        }
        // Setting the type reapplies visibility, alpha, tint and hit state together, so assigning
        // the same value again also refreshes the children.
        set
        {
            m_CurrentType = value;
            SetState(value);
        }
    }

    public override string Text
    {
        // Returns an empty string when the button was built without the Text flag, and the setter
        // then does nothing.
        get
        {
            if (m_TextNode.IsNotNULL())
                return m_TextNode.Text;

            return string.Empty;
        }
        set
        {
            if (m_TextNode.IsNotNULL())
                m_TextNode.Text = value;
        }
    }

    public string ToggleText
    {
        get
        {
            if (m_ToggleNode.IsNotNULL())
                return m_ToggleNode.Text;

            return string.Empty;
        }
        set
        {
            if (m_ToggleNode.IsNotNULL())
                m_ToggleNode.Text = value;
        }
    }

    public bool Toggled
    {
        // Reports false for a button that has no toggle child.
        get
        {
            return m_ToggleNode.IsNotNULL() && m_ToggleNode.Toggled;
        }
        set
        {
            if (m_ToggleNode.IsNotNULL())
                m_ToggleNode.Toggled = value;
        }
    }

    public override Color TextColor
    {
        // Returns white when no label exists, so callers always get a usable color.
        get
        {
            if (m_TextNode.IsNotNULL())
                return m_TextNode.Color;

            return Color.white;
        }
        set
        {
            if (m_TextNode.IsNotNULL())
                m_TextNode.Color = value;
        }
    }
    #endregion

    #region Buttons styles

    /// <summary>
    /// HD builds use the "_hd" variants of the panel background and frame sprites.
    /// </summary>
    private static UIStyle ButtonStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_bg_hd" : "poker_panel_bg"); }
    }
    private static UIStyle FrameStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_frame_hd" : "poker_panel_frame"); }
    }

    public UIStyle TypeTextStyle
    {
        get { return m_TextNode.IsNotNULL() ? m_TextNode.Style : null; }
        set
        {
            if (m_TextNode.IsNotNULL())
                m_TextNode.Style = value;
        }
    }

    public UIStyle TypeToggleStyle
    {
        get { return m_ToggleNode.IsNotNULL() ? m_ToggleNode.Style : null; }
        set
        {
            if (m_ToggleNode.IsNotNULL())
                m_ToggleNode.Style = value;
        }
    }
    #endregion

    #region Create Post Content

    /// <summary>
    /// Each requested flag adds its own child covering the whole local rect. Text | Toggle
    /// therefore places a label and a toggle on top of each other, and SetState decides which of
    /// them show.
    /// </summary>
    private void CreatePostContent(ButtonType _Type, System.Action<bool> _OnToggle,
                                                    string _text, string _toggleText,
                                                    UIStyle _iconStyle, 
                                                    UIStyle _ControlImageStyle)
    {
        if ((_Type & ButtonType.Icon) != 0)
        {
            m_IconNode = UIImage.Create(this, "icon", RectInLCS, _iconStyle);
        }
        if ((_Type & ButtonType.Text) != 0)
        {
            m_TextNode = UILabel.Create(this, "button", RectInLCS, _text,
                                                    UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_button_hd" : "poker_panel_button"));
        }
        Rect rectControls = RectInLCS;
        if ((_Type & ButtonType.Toggle) != 0)
        {
            m_ToggleNode = UIToggle.Create(this, "toggle", rectControls,
                                                           false,
                                                           _toggleText, UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_toggle_hd" : "poker_panel_toggle"),
                                                           _OnToggle);
        }
        // The control image keeps the button's height but takes the width of its style's Normal
        // sprite. ShowButton later moves it to the left of the label.
        if (_ControlImageStyle != null)
        {
            Rect rect = RectInLCS;
            rect.width = _ControlImageStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).width;

            m_ControlImage = UIImage.Create(this, "control_image", rect, _ControlImageStyle);
        }
    }

    /// <summary>
    /// Each child is shifted by the change in the button's origin and grown by the change in its
    /// size, so its offset and margins are kept. Example: when the button goes from (0,0,100,40) to
    /// (10,0,120,40), a child at (5,5,20,30) becomes (15,5,40,30).
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        foreach (var child in GetChilds())
        {
            child.Rect = new Rect(child.Rect.x - _Prev.x + _New.x,
                                  child.Rect.y - _Prev.y + _New.y,
                                  child.Rect.width - _Prev.width + _New.width,
                                  child.Rect.height - _Prev.height + _New.height);
        }
    }
    #endregion

    #region Virtuals

    protected void Create(UINode _Group, string _ID, Rect _Rect, ButtonType _Type, 
                                                                 System.Action _OnClick, System.Action<bool> _OnToggle,
                                                                 string _text, string _toggleText, 
                                                                 UIStyle _iconStyle, 
                                                                 UIStyle _ControlImageStyle)
    {
       
       // Passes the panel background style, ButtonAction as the click handler and a darkening
       // hover modifier to the base Create, with CreatePostContent as the callback that adds the
       // child nodes.
       Create(_Rect, null, string.Empty, (UINode node) =>
        { 
            CreatePostContent(_Type, _OnToggle, _text, _toggleText, _iconStyle, _ControlImageStyle); 
        }, 
                UIStyleStateType.Normal, true, ButtonStyle, ButtonAction, KeyCode.None, UIButtonHoverModificator.DarkeningEffectForHoverImage);
        SetActions(_OnClick, _OnToggle);

        // The frame and state are applied after the callbacks are stored, and SetState acts on
        // whichever children exist.
        CreateFrame(FrameStyle);
        SetState(_Type);
    }
    #endregion

    #region Control

    /// <summary>
    /// Shown nodes get full alpha when enabled and half alpha when disabled. For a label, the
    /// control image is placed one and a half of its own widths to the left of the label's bounds:
    /// a label xMin of 100 and an image width of 20 give x = 70.
    /// </summary>
    private void ShowButton(UINode _node, bool _Enabled)
    {
        if (_node.IsNotNULL())
        {
            _node.gameObject.SetActive(true);
            _node.Alpha = _Enabled ? 1.0f : 0.5f;
            if(_node is UILabel)
            {
                UILabel label = _node as UILabel;
                if (label.IsNotNULL() && m_ControlImage.IsNotNULL())
                {
                    var rect = m_ControlImage.Rect;
                    rect.x = label.Bounding.xMin - 1.5f * rect.width;
                    m_ControlImage.Rect = rect;
                }
            }
        }
    }

    private void HideButton(UINode _node)
    {
        if (_node.IsNotNULL())
            _node.gameObject.SetActive(false);
    }

    /// <summary>
    /// The Disabled flag controls every part: the children dim, the control image hides, Condition
    /// turns off and any hover is ended so a disabled button does not stay highlighted.
    /// </summary>
    private void SetState(ButtonType _Type)
    {
        bool _State = (_Type & ButtonType.Disabled) != 0;

        if ((_Type & ButtonType.Text) == 0)
            HideButton(m_TextNode);
        else
            ShowButton(m_TextNode, !_State);

        if ((_Type & ButtonType.Toggle) == 0)
            HideButton(m_ToggleNode);
        else
            ShowButton(m_ToggleNode, !_State);

        if ((_Type & ButtonType.Icon) == 0)
            HideButton(m_IconNode);
        else
            ShowButton(m_IconNode, !_State);

        if (m_ControlImage.IsNotNULL())
            m_ControlImage.gameObject.SetActive(!_State);

        // Darkened tints the whole button to 65% grey, and without the flag the tint is reset to
        // white, so clearing the flag undoes the darkening.
        Color = ((_Type & ButtonType.Darkened) != 0) ? new Color(0.65f, 0.65f, 0.65f, 1.0f) : Color.white;
        Condition = !_State;
        if (_State)
            AreaHoverEnded();
    }
    #endregion

    #region Actions
    private void SetActions(System.Action _instant, System.Action<bool> _defered)
    {
        m_InstantAction = _instant;
        m_DeferedAction = _defered;
    }

    /// <summary>
    /// Does nothing while the type has Disabled. With Toggle, the toggle value is flipped first and
    /// the new value is passed on, so a toggle showing false calls the callback with true.
    /// Otherwise the plain click callback runs if one was given.
    /// </summary>
    private void ButtonAction()
    {
        if ((CurrentType & ButtonType.Disabled) == 0)
        if ((CurrentType & ButtonType.Toggle) != 0)
            m_DeferedAction(Toggled = !Toggled);
        else
            if (m_InstantAction != null)
            m_InstantAction();
    }
    #endregion

    #region Get Bounding

    /// <summary>
    /// Text is checked first when both Text and Toggle are passed, and a type with neither flag
    /// yields an empty rect at the origin.
    /// </summary>
    public Rect GetBoundingForType(ButtonType _Type)
    {
        if ((_Type & ButtonType.Text) != 0)
            return m_TextNode.Bounding;
        if ((_Type & ButtonType.Toggle) != 0)
            return m_ToggleNode.Bounding;
        return new Rect(0, 0, 0, 0);
    }
    #endregion

    #region Mecanics
    /// <summary>
    /// The image stays hidden while the current type has Disabled, whatever is requested.
    /// </summary>
    public void ChangeControlImageState(bool _Enable)
    {
        if (m_ControlImage.IsNotNULL())
            m_ControlImage.gameObject.SetActive(_Enable && ((CurrentType & ButtonType.Disabled) == 0));
    }
    #endregion
}
