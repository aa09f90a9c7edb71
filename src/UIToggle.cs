/*
 * A button that flips between the On and Normal style states and reports the new value. Both
 * static Create overloads build the object through UITools and call the instance Create, with the
 * shorter overload fixing _Condition to true. The instance Create stores the callback and initial
 * state and hands OnChangeValue to the base button as its action. OnChangeValue inverts Toggled,
 * which also updates State, then calls Changed with the result.
 */
using System;
using UnityEngine;
 
public class UIToggle : UIButton
{
    public const float DEFAULT_TOGGLE_WIDTH = 144.0f;
    public const float DEFAULT_TOGGLE_HEIGHT = 44.0f;
    private Action<bool> m_Changed;
    private bool m_Toggled;
    public static UIToggle Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        bool _Enabled,
        string _Text,
        bool _Condition,
        UIStyle _Style,
        Action<bool> _Changed,
        UIButtonHoverModificator _HoverModificator = null)
    {
        UIToggle icon = UITools.CreateObject<UIToggle>(_Group, _ID);
        // The _Enabled argument lands in the instance Create's _Toggled parameter, so it sets the
        // initial toggled state.
        icon.Create(_Rect, _Enabled, _Text, _Condition, _Style, _Changed, _HoverModificator);
        return icon;
    }
    public static UIToggle Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        bool _Enabled,
        string _Text,
        UIStyle _Style,
        Action<bool> _Changed = null,
        UIButtonHoverModificator _HoverModificator = null)
    {
        return UIToggle.Create(_Group, _ID, _Rect, _Enabled, _Text, true, _Style, _Changed, _HoverModificator);
    }
    public bool Toggled
    {
        get { return m_Toggled; }
        set
        {
            m_Toggled = value;
            // Setting Toggled directly changes the style state but does not call Changed.
            State = m_Toggled ? UIStyleStateType.On : UIStyleStateType.Normal;
        }
    }
    public Action<bool> Changed { get { return m_Changed; } set { m_Changed = value; } }
    public void Create(
        Rect _Rect,
        bool _Toggled,
        string _Text,
        bool _Condition,
        UIStyle _Style,
        Action<bool> _Changed,
        UIButtonHoverModificator _HoverModificator)
    {
        m_Changed = _Changed;
        m_Toggled = _Toggled;
        Create(_Rect,
            null,
            _Text,
            null,
            _Toggled ? UIStyleStateType.On : UIStyleStateType.Normal,
            _Condition,
            _Style,
            OnChangeValue,
            KeyCode.None,
            _HoverModificator);
    }
    void OnChangeValue()
    {
        Toggled = !Toggled;
        if (m_Changed != null)
        {
            m_Changed(Toggled);
        }
    }
}
