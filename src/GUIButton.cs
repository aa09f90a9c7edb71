using UnityEngine;

/// <summary>
/// Control of the button, which use to start something action. It allows to immediately respond to user actions (press or release the button).
/// </summary>
public class GUIButton : MonoBehaviour
{
    /// <summary>
    /// Time between a click of the mouse and cause of channel FSM
    /// </summary>
    public float m_Delay = 0.2f;
    /// <summary>
    /// Receiver of messages - sender, that will call all methods associated with the button
    /// </summary>
    public GameObject m_Receiver;
    /// <summary>
    /// Name of the method, which will be called upon receipt of the message sender
    /// </summary>
    public string m_Method;
    /// <summary>
    /// Name of the method, which will be called upon receipt of the message sender when doing previous action (mouse over)
    /// </summary>
    public string m_DoOver;
    /// <summary>
    /// Material, which will be set to the button in normal state
    /// </summary>
    public Material m_Normal;
    /// <summary>
    /// Material, which will be set to the button, that currently over in state
    /// </summary>
    public Material m_Over;
    /// <summary>
    /// Level of draw queue (usefull to do shadow)
    /// </summary>
    public int m_RenderQueue = 0;
    /// <summary>
    /// Dont change material rendered for button on mouse over
    /// </summary>
    public bool m_DontChangeMaterial = false;

    /// <summary>
    /// Initialize 
    /// </summary>
    void Start()
    {
        // Starts in the normal look; hover swaps to m_Over.
        SetMaterial(m_Normal);
    }

    /// <summary>
    /// Move mouse over button
    /// </summary>
    public void OverButton(UIEvent _Event)
    {
        // The hover message is sent only when both a receiver and a method name are set. The
        // material changes either way.
        if (m_Receiver != null && string.IsNullOrEmpty(m_DoOver) == false)
        {
            m_Receiver.SendMessage(m_DoOver, _Event);
        }
        SetMaterial(m_Over);
    }

    /// <summary>
    /// Move mouse out from button
    /// </summary>
    public void OutButton(UIEvent _Event)
    {
        SetMaterial(m_Normal);
    }

    /// <summary>
    /// Pressed the button
    /// </summary>
    public void ProcessButton(UIEvent _Event)
    {
        if (m_Receiver != null && string.IsNullOrEmpty(m_Method) == false)
        {
            // SendMessage passes the event to a method by name, so renaming the receiver's method
            // silently breaks the button.
            m_Receiver.SendMessage(m_Method, _Event);
        }
        // Resets to the normal look after a press, because no OutButton may follow.
        SetMaterial(m_Normal);
        StatisticManager.LogButtonPressed(name, _Event.Position);
    }

    /// <summary>
    /// Refresh material
    /// </summary>
    public void RefreshMaterial()
    {
        SetMaterial(m_Normal);
    }
    /// <summary>
    /// Custom function to update material in button
    /// </summary>
    private void SetMaterial(Material _Material)
    {
        // Buttons without a renderer, or with m_DontChangeMaterial set, keep their material.
        if (GetComponent<Renderer>() != null && m_DontChangeMaterial == false)
        {
            GetComponent<Renderer>().material = _Material;
            // Zero means the material's own queue is kept. Assigning .material gives the renderer
            // its own instance, so the queue change does not affect the shared asset.
            if (m_RenderQueue != 0 && _Material != null)
            {
                GetComponent<Renderer>().material.renderQueue = m_RenderQueue;
            }
        }
    }
}
