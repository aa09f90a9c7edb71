/*
 * Wraps win-effect sounds around an optional sound store. Initialize starts the money counter
 * loop, PlaySound resumes that loop before a one-shot clip, and PauseMoney pauses it and plays the
 * stop clip. Without a store, every call does nothing.
 */
using UnityEngine;

public class SlotsWinFX : MonoBehaviour {
    //************************************************************************//

    private SlotsSoundStore       m_SoundStore;
    /// <summary>
    /// Assigned in the inspector and exposed read-only through PayoutNode.
    /// </summary>
    [SerializeField] private GameObject m_PayoutNode;

    //************************************************************************//

    public GameObject PayoutNode {
        get { return m_PayoutNode; }
    }

    //************************************************************************//

    public void Initialize(SlotsSoundStore _SoundStore) {
        m_SoundStore = _SoundStore;

        if (m_SoundStore != null) {
            m_SoundStore.PlaySlotsCounterLoop("slots_money_climbing_up");
        }
    }

    public void PlaySound(string _Clip) {
        if (m_SoundStore == null) {
            return;
        }

        m_SoundStore.ResumeCounterLoop();
        m_SoundStore.PlaySfx2D(_Clip);
    }

    public void PauseMoney() {
        if (m_SoundStore == null) {
            return;
        }

        m_SoundStore.PauseCounterLoop();
        m_SoundStore.PlaySfx2D("slots_counter_stop");
    }
}
