/*
 * A button whose icon shows whether WorkerManager reports work as started. It shows a white circle
 * when idle and a green circle that spins on a pivot node while work runs, with a like icon added
 * after both. Update polls that flag every frame, resets the spin whenever it changes and swaps
 * the two circles through UpdateVisibility. The HD flag picks the _hd style names and moves the
 * icons up.
 */
using System;
using UnityEngine;

public class UIStoreButton : UIButton {
    private UIImage m_Green;

    private UIImage m_White;

    private UINode m_Pivot;

    private float m_StartRotation;

    private float m_TargetRotation;

    private float m_DTime;

    private bool m_IsHD;

    private bool m_Working;

    public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _TextStyle, Action _Action, UIButtonHoverModificator _HoverModificator = null, bool _IsHD = false) {
        UIStoreButton button = UITools.CreateObject<UIStoreButton>(_Group, _ID);
        button.Create(_Rect, _Text, _TextStyle, _Action, _HoverModificator, _IsHD);
        return button;
    }

    private UIStyle WhiteIconStyle {
        get {
            return UIRender.GetStyle((!m_IsHD) ? "worker_store_icon_white" : "worker_store_icon_white_hd");
        }
    }

    private UIStyle GreenIconStyle {
        get {
            return UIRender.GetStyle((!m_IsHD) ? "worker_store_icon_green" : "worker_store_icon_green_hd");
        }
    }

    private UIStyle LikeIconStyle {
        get {
            return UIRender.GetStyle((!m_IsHD) ? "worker_store_icon_like" : "worker_store_icon_like_hd");
        }
    }

    private void Create(Rect _Rect, string _Text, UIStyle _TextStyle, Action _Action, UIButtonHoverModificator _HoverModifier, bool _IsHD) {
        // Set before the base Create, so it is ready whenever the content delegate and the style
        // properties read it.
        m_IsHD = _IsHD;
        this.Create(_Rect, null, _Text, delegate(UINode _Node) {
            Rect iconRect = _Node.RectInLCS;
            if (m_IsHD) {
                // HD moves all the icons 5 units up.
                iconRect = new Rect(_Node.RectInLCS.x, _Node.RectInLCS.y - 5f, _Node.RectInLCS.width, _Node.RectInLCS.height);
            }
            m_White = UIImage.Create(_Node, "circle.white.icon", iconRect, WhiteIconStyle, false);
            Rect pivotRect = iconRect;
            // The pivot rect is moved by half the icon size and the green image is placed at minus
            // half its size inside it, so the green circle lines up with the white one and turns
            // about its centre.
            pivotRect.center += new Vector2(0.5f * iconRect.width, 0.5f * iconRect.height);
            m_Pivot = UINode.Create(_Node, "pivot", pivotRect, false);
            m_Green = UIImage.Create(m_Pivot, "circle.green.icon", new Rect(-pivotRect.width * 0.5f, -pivotRect.height * 0.5f, iconRect.width, iconRect.height), GreenIconStyle, false);
            UIImage.Create(_Node, "like.icon", iconRect, LikeIconStyle, false);
        }, UIStyleStateType.Normal, true, _TextStyle, _Action, KeyCode.None, _HoverModifier);
        // m_Working is still false here, so the white circle starts visible.
        UpdateVisibility();
    }

    private void UpdateVisibility() {
        if (m_Green.IsNotNULL()) {
            m_Green.gameObject.SetActive(m_Working);
        }
        if (m_White.IsNotNULL()) {
            m_White.gameObject.SetActive(!m_Working);
        }
    }

    protected override void Update() {
        base.Update();
        // Each change of WorkIsStarted restarts a fresh 0 to 360 degree turn from a zero angle.
        if (WorkerManager.Instance.WorkIsStarted != m_Working) {
            m_Working = WorkerManager.Instance.WorkIsStarted;
            m_StartRotation = 0f;
            m_TargetRotation = 360f;
            m_DTime = 0f;
            if (m_Pivot.IsNotNULL()) {
                m_Pivot.transform.localEulerAngles = Vector3.zero;
            }
            UpdateVisibility();
        }
        if (!m_Working) {
            return;
        }
        if (m_Pivot.IsNotNULL()) {
            // One turn takes one second with ease-out. Once progress reaches 1 the timer jumps to
            // -0.3, and while it is negative no angle is set, which gives a 0.3 second rest at
            // 360, the same as 0, before the next turn.
            float progress = m_DTime / 1f;
            if (m_DTime >= 0f && m_Pivot.IsNotNULL()) {
                m_Pivot.transform.localEulerAngles = new Vector3(0f, 0f, EaseFunction.EaseOutQuad.Get(m_StartRotation, m_TargetRotation, progress));
            }
            m_DTime += Time.deltaTime;
            if (progress >= 1f) {
                m_DTime = -0.3f;
            }
        }
    }
}
