/*
 * A button that switches between an active and an inactive style. The static Create builds the
 * object and runs the protected Create, which starts the button active. SetActive changes the
 * state either now or after a delay. Each real change goes through OnActiveChanged, which sets the
 * base Condition, swaps the style and updates the optional content image; subclasses can override
 * that method.
 */
using System.Collections;
using UnityEngine;

using Rect = UnityEngine.Rect;

public class UIMutableButton : UIButton {

    private UIImage m_ContentImage;
    private bool m_IsActive;
    private UIStyle m_ActiveStyle;
    private UIStyle m_InactiveStyle;
    /// <summary>
    /// Holds the pending delayed change so that a later SetActive can stop it before it applies.
    /// </summary>
    private IEnumerator m_SetActiveRoutine;
    
    public static UIMutableButton Create(UINode _Group, string _ID, Rect _Rect, System.Action _Action, UIStyle _ActiveStyle,
                                         UIStyle _InactiveStyle, UIStyle _ContentImageStyle, string _Text = null) {
        var result = UITools.CreateObject<UIMutableButton>(_Group, _ID);
        result.Create(_Rect, _Action, _ActiveStyle, _InactiveStyle, _ContentImageStyle, _Text);
        return result;
    }

    public bool IsActive {
        get { return m_IsActive; }
        private set {
            if (value == m_IsActive) {
                return;
            }
            m_IsActive = value;
            OnActiveChanged();
        }
    }

    public void SetActive(bool _Active, float _Delay = 0f) {
        if (m_SetActiveRoutine != null) {
            StopCoroutine(m_SetActiveRoutine);
            m_SetActiveRoutine = null;
        }

        // The delay is used only while the object is active in the hierarchy, because Unity cannot
        // start a coroutine on an inactive object. A delay at or below float.Epsilon, or an
        // inactive object, applies the value at once.
        if (gameObject.activeInHierarchy && _Delay > float.Epsilon) {
            StartCoroutine(m_SetActiveRoutine = Coroutines.Delay(() => IsActive = _Active, _Delay));
        } else {
            IsActive = _Active;
        }
    }

    public void SetActiveStyle(UIStyle _Style) {
        if (m_ActiveStyle == _Style) {
            return;
        }

        m_ActiveStyle = _Style;

        // Only the active style is refreshed while it is shown. While the button is inactive, the
        // new style takes effect at the next activation.
        if (m_IsActive) {
            OnActiveChanged();
        }
    }

    //************************************************************************//
    
    protected void Create(Rect _Rect, System.Action _Action, 
                          UIStyle _ActiveStyle, UIStyle _InactiveStyle, 
                          UIStyle _ContentImageStyle, string _Text) {
        // Set directly rather than through IsActive, so OnActiveChanged does not run during
        // construction. The base button receives the active state and active style as its starting
        // values.
        m_IsActive = true;
        m_ActiveStyle = _ActiveStyle;
        m_InactiveStyle = _InactiveStyle;

        Create(_Rect, null, _Text, null, UIStyleStateType.Normal, m_IsActive, _ActiveStyle, _Action, KeyCode.None, null);

        // The content image is optional. A null or UIStyle.none style skips it, and
        // UpdateImageState then returns early.
        if (_ContentImageStyle != null && _ContentImageStyle != UIStyle.none) {
            m_ContentImage = UIImage.Create(this, "icon", _ContentImageStyle.RemovePaddingFromRect(RectInLCS,
                                                        UIStyleStateType.Normal), _ContentImageStyle, false);
            m_ContentImage.IgnoreEvents = true;
            UpdateImageState();
        }
    }

    //************************************************************************//

    protected virtual void OnActiveChanged() {
        Condition = m_IsActive;
        Style = m_IsActive ? m_ActiveStyle : m_InactiveStyle;
        UpdateImageState();
    }

    private void UpdateImageState() {
        if (m_ContentImage.IsNULL()) {
            return;
        }

        m_ContentImage.State = m_IsActive ? UIStyleStateType.Normal : UIStyleStateType.Inactive;
    }
}
