/*
 * Enlarges a button by 1.2 while a touch on the table screen is over it, and restores unit scale
 * otherwise or on release. Init stores the table and subscribes the three touch handlers. Enabled
 * blocks them until Init has run and during tutorial mode. Pressed raycasts the touch against the
 * button and objects layers and accepts only hits on this component.
 */
using System;
using UnityEngine;

public class GUIButtonEnlargerBaccarat : MonoBehaviour
{
    private const float ENLARGE_FACTOR = 1.2f;
    private Baccarat m_Bcc;

    private bool Enabled
    {
        get
        {
            return ExtensionUINode.IsNotNULL(this.m_Bcc) && !this.m_Bcc.TutorialMode;
        }
    }

    /// <summary>
    /// Sliding a finger off the button shrinks it again while the touch is still down.
    /// </summary>
    public void OnTouchMove(UIEvent _Event)
    {
        if (!this.Enabled)
            return;
        if (this.Pressed(_Event.Position))
            this.Enlarge();
        else
            this.Dislarge();
    }

    public void OnTouchDown(UIEvent _Event)
    {
        if (!this.Enabled)
            return;
        if (this.Pressed(_Event.Position))
            this.Enlarge();
        else
            this.Dislarge();
    }

    public void OnTouchUp(UIEvent _Event)
    {
        if (!this.Enabled)
            return;
        this.Dislarge();
    }

    public void Init(Baccarat _Bcc)
    {
        this.m_Bcc = _Bcc;
        _Bcc.Screen.OnTouchUp += new Action<UIEvent>(this.OnTouchUp);
        _Bcc.Screen.OnTouchDown += new Action<UIEvent>(this.OnTouchDown);
        _Bcc.Screen.OnTouchMove += new Action<UIEvent>(this.OnTouchMove);
    }

    public void Enlarge()
    {
        this.transform.localScale = ENLARGE_FACTOR * Vector3.one;
    }

    public void Dislarge()
    {
        // Resets to unit scale, not to any scale the object had before Enlarge.
        this.transform.localScale = Vector3.one;
    }

    private bool Pressed(Vector2 _ScreenPos)
    {
        Vector2 screenPoint = (Vector2) UICamera.Camera.WorldToScreenPoint((Vector3) _ScreenPos);
        CollisionManager.HitInfo _Info = CollisionManager.Raycast(this.m_Bcc.GUICamera.Camera.ScreenPointToRay((Vector3) screenPoint), Layers.GetFlags(this.m_Bcc.LayerButton), Layers.GetFlags(this.m_Bcc.ObjectsLayer));
        // Only a button-layer hit whose collider carries this exact component counts.
        if (_Info != null && _Info.Layer == this.m_Bcc.LayerButton)
        {
            GUIButtonEnlargerBaccarat hitButton = _Info.Collision.gameObject.GetComponent<GUIButtonEnlargerBaccarat>();

            if ((UnityEngine.Object) hitButton != (UnityEngine.Object) null && (UnityEngine.Object) hitButton == (UnityEngine.Object) this)
                return true;
        }
        return false;
    }
}
