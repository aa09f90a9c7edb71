/*
 * Provides a toggle button whose label and click action follow one flag. While Spin is true, the
 * button shows the spin text and a click calls the spin action; otherwise it shows the stop text
 * and calls the stop action. SetSpin changes the flag now or after a delay, cancelling any pending
 * delayed change first so the latest call wins. A new button starts in the spin state.
 */
using System;
using System.Collections;

using UnityEngine;

/*===========================================================================*/
/*===========================================================================*/
public class UISlotsSpinButton : UIMutableButton {
    /*=======================================================================*/
    /* FIELDS                                                                */
    /*=======================================================================*/
    private bool m_Spin = false;
    /// <summary>
    /// The pending delayed change, kept so a later SetSpin can cancel it.
    /// </summary>
    private IEnumerator m_SetSpinRoutine = null;
    
    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    public static UISlotsSpinButton Create(UINode _Group, string _ID, Rect _Rect, Action _SpinAction, Action _StopAction) {
        UISlotsSpinButton instance = UITools.CreateObject<UISlotsSpinButton>(_Group, _ID);
        instance.Create(_Rect, _SpinAction, _StopAction);
        return instance;
    }
    
    /*=======================================================================*/
    /* PROPERTIES                                                            */
    /*=======================================================================*/
    private bool Spin {
        get { return m_Spin; }
        set {
            // An unchanged value skips the label refresh.
            if (value == m_Spin) {
                return;
            }
            m_Spin = value;

            Text = SpinText;
        }
    }

    /// <summary>
    /// The label names the action the next click will take.
    /// </summary>
    private string SpinText { get { return Spin ? Language.Get("SLOTS_SPIN") : Language.Get("SLOTS_STOP"); } }
    
    /*=======================================================================*/
    /* INTERFACE                                                             */
    /*=======================================================================*/
    public void SetSpin(bool _Value, float _Delay = 0f) {
        if (m_SetSpinRoutine != null) {
            StopCoroutine(m_SetSpinRoutine);
            m_SetSpinRoutine = null;
        }

        // The delay is used only when the object is active in the hierarchy, since Unity cannot
        // start coroutines on an inactive object; otherwise the value applies at once.
        if (gameObject.activeInHierarchy && _Delay > float.Epsilon) {
            StartCoroutine(m_SetSpinRoutine = Coroutines.Delay(() => {
                Spin = _Value;
            }, _Delay));
        }
        else {
            Spin = _Value;
        }
    }

    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    private void Create(Rect _Rect, Action _SpinAction, Action _StopAction) {
        // Set on the field, not through Spin, so SpinText yields the spin label for the base
        // Create without writing Text before the button exists.
        m_Spin = true;
        Create(_Rect, () => {
            // The flag is read at click time, so the same click handler serves both states; null
            // actions are ignored.
            if (Spin) {
                if (_SpinAction != null) {
                    _SpinAction();
                }
            }
            else {
                if (_StopAction != null) {
                    _StopAction();
                }
            }
        }, UIRender.GetStyle("slots_control_button_spin_active"), UIRender.GetStyle("slots_control_button_spin_inactive"), UIStyle.none, SpinText);
    }
}
