/*
 * Adds an on/off value on top of the mutable button. The protected Create wires the base click
 * action to OnChangeValue, so each click flips the value through SetToggled. SetToggled refreshes
 * the mark image and reports the new value to the callback. The mark is also refreshed whenever
 * the active state changes.
 */
using UnityEngine;

using Rect = UnityEngine.Rect;

public class UIMutableToggleButton : UIMutableButton {

    private System.Action<bool> m_Changed;
    private bool m_Toggled;
    private UIImage m_ToggleMark;

    //************************************************************************//

    public static UIMutableToggleButton Create(UINode _Group, string _ID, Rect _Rect, System.Action<bool> _Action, UIStyle _ActiveStyle,
                                               UIStyle _InactiveStyle, UIStyle _ContentImageStyle, UIStyle _ToggleMarkStyle, 
                                               bool _Toggled, string _Text) {
        var result = UITools.CreateObject<UIMutableToggleButton>(_Group, _ID);
        result.Create(_Rect, _Action, _ActiveStyle, _InactiveStyle, _ContentImageStyle, _ToggleMarkStyle, _Toggled, _Text);
        return result;
    }

    //************************************************************************//

    public void SetToggled(bool _Value) {
        if (m_Toggled == _Value) {
            return;
        }

        // Only a real change reaches this point; setting the current value neither updates the
        // mark nor calls the callback.
        m_Toggled = _Value;
        UpdateToggleMark();

        if (m_Changed != null) {
            m_Changed(m_Toggled);
        }
    }
    
    //************************************************************************//
    
    protected void Create(Rect _Rect, System.Action<bool> _Action, 
                          UIStyle _ActiveStyle, UIStyle _InactiveStyle, UIStyle _ContentImageStyle,
                          UIStyle _ToggleMarkStyle, bool _Toggled, string _Text) {
        m_Changed = _Action;
        // Stored directly so that the initial value does not fire the callback.
        m_Toggled = _Toggled;

        Create(_Rect, OnChangeValue, _ActiveStyle, _InactiveStyle, _ContentImageStyle, _Text);
        
        // The mark style is read without a null check, so callers must pass one.
        m_ToggleMark = UIImage.Create(this, "toggle_mark", 
                                      _ToggleMarkStyle.Padding.Remove(RectInLCS), 
                                      _ToggleMarkStyle, false);
        m_ToggleMark.IgnoreEvents = true;
        UpdateToggleMark();
    }

    //************************************************************************//
    
    private void OnChangeValue() {
        SetToggled(!m_Toggled);
    }

    private void UpdateToggleMark() {
        if (m_ToggleMark.IsNULL()) {
            return;
        }
        
        // A toggled button shows the mark in its Inactive state, and an untoggled one shows it in
        // Normal.
        m_ToggleMark.State = m_Toggled ? UIStyleStateType.Inactive : UIStyleStateType.Normal;
    }

    //************************************************************************//
    
    protected override void OnActiveChanged() {
        // The mark is refreshed before the base swaps the button style and the content image.
        UpdateToggleMark();
        base.OnActiveChanged();
    }
}
