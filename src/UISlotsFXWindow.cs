using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides GUI representation class for window with FX.
/// </summary>
public class UISlotsFXWindow : UISlotsWindow
{
    private UISlotsFX m_FX;     // FX.

    // Constructors

    /// <summary>
    /// Create an instance of this class as a child of the given group.
    /// </summary>
    /// <param name="_Group">Group node.</param>
    /// <param name="_Rect">Rectangle in parents space.</param>
    /// <param name="_BlurTexture">Blur texture.</param>
    /// <param name="_CreateFX">Delegate creating FX for the dialog.</param>
    /// <param name="_OnShow">Triggered when window show.</param>
    /// <param name="_OnClose">Triggered when window closes.</param>
    public static UISlotsFXWindow Instantiate(UINode _Group, Rect _Rect, Texture2D _BlurTexture, Func<UINode, UISlotsFX> _CreateFX, Action _OnShow, Action _OnClose)
    {
        UISlotsFXWindow m = UITools.CreateObject<UISlotsFXWindow>(_Group, "bonus_window");
        m.Create(_Rect, _BlurTexture, _CreateFX, _OnShow, _OnClose);
        return m;
    }

    // Internal
    protected void Create(Rect _Rect, Texture2D _BlurTexture, Func<UINode, UISlotsFX> _CreateFX, Action _OnShow, Action _OnClose)
    {
        Create(_Rect, _BlurTexture, (_Node, _NodeRect) =>
        {
            // The effect is created before the view so it sits below the button and texts.
            m_FX = _CreateFX(_Node);
            CreateView(_Node, _NodeRect);
        },
        () =>
        {
            if (m_FX.IsNotNULL())
                m_FX.Play();

            if (_OnShow != null)
                _OnShow();
        }, _OnClose);
    }

    protected virtual void CreateView(UINode _Group, Rect _Rect)
    {
        UIButton.Create(_Group, "close", new Rect(_Rect.center.x - 150f, _Rect.yMax - 92f, 300f, 75f), Language.Get("GAME_RESUME_UPPER"), UIRender.GetStyle("slots_dialog_button"), () =>
        {
            // The window may have been destroyed before the click handler runs.
            if (this.IsNULL())
                return;

            if (gameObject.activeInHierarchy)
            {
                // Blocks further input so the button cannot trigger a second close during the
                // shrink animation.
                IgnoreEvents = true;

                float scaleTime = 0.3f;
                StartCoroutine(ScaleContentRoutine(scaleTime));

                // Close is given the same duration as the shrink so the window closes when the
                // effect reaches zero scale.
                Close(scaleTime);
            }
            else
            {
                Close(0f);
            }
        }, UIButtonHoverModificator.SoftDarkenColor);
    }

    private IEnumerator ScaleContentRoutine(float _Duration)
    {
        if (m_FX.IsNotNULL() && m_FX.FXNode.IsNotNULL())
        {
            Color sourceColor = BackgroundColor;
            Color targetColor = new Color(0.15f, 0.15f, 0.15f, sourceColor.a);
            Vector3 sourceScale = Vector3.one;
            Vector3 targetScale = Vector3.zero;

            float time = 0f;
            while (time < _Duration)
            {
                yield return null;

                time += Time.deltaTime;
                float phase = (time / _Duration);
                BackgroundColor = Color.Lerp(sourceColor, targetColor, phase);
                // Phase runs backwards through the ease, taking the effect from full size to zero
                // with an overshoot.
                m_FX.FXNode.transform.localScale = EaseFunction.EaseOutBack.Get(targetScale, sourceScale, 1f - phase);
            }
        }
    }
}
