/*
 * Swaps the materials of the GUIButton on the same GameObject to match a history view type. A
 * click is forwarded to the GUIHistory found in the scene, which changes the type. Awake caches
 * both references, so SetType and ChangeType need it to have run.
 */
using UnityEngine;

public class GUIStatisticButton : MonoBehaviour
{
    public Material m_StatisticMat;
    public Material m_StatisticMatOver;
    public Material m_AllMat;
    public Material m_AllMatOver;
    public Material m_Hot;
    public Material m_HotOver;
    private GUIHistory m_Hystory;
    private GUIButton m_Button;

    //============================
    // Methods
    //============================
    private void Awake()
    {
        // FindObjectOfType returns the first active GUIHistory in the scene, or null if there is
        // none.
        m_Hystory = FindObjectOfType<GUIHistory>();
        m_Button = GetComponent<GUIButton>();
    }

    //============================

    public void SetType(GUIHistory.ViewType _Type)
    {
        switch (_Type)
        {
            case GUIHistory.ViewType.NORMAL:
                m_Button.m_Normal = m_StatisticMat;
                m_Button.m_Over = m_StatisticMatOver;
                break;
            case GUIHistory.ViewType.PERCENTAGE:
                m_Button.m_Normal = m_AllMat;
                m_Button.m_Over = m_AllMatOver;
                break;
            case GUIHistory.ViewType.TOTAL:
                m_Button.m_Normal = m_Hot;
                m_Button.m_Over = m_HotOver;
                break;
            default:
                break;
        }

        // Runs for every type, including ones the switch does not match, which keep their current
        // materials.
        m_Button.RefreshMaterial();
    }

    public void ChangeType(UIEvent _Event)
    {
        // The event argument is ignored, so any click simply asks the history to switch view.
        m_Hystory.ChangeType();
    }
}
