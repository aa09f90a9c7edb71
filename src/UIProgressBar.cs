/*
 * A horizontal bar made of a full-width background image and a foreground image, both vertically
 * centered. The foreground width grows from a minimum width to the full width as progress goes
 * from 0 to 1. Styles left null fall back to the quest progress styles. The Progress setter clamps
 * the value and resizes the foreground only when the value actually changes.
 */
using UnityEngine;

public class UIProgressBar : UINode
{
    private float m_Progress;
    /// <summary>
    /// Width shown at progress 0.
    /// </summary>
    private float m_MinWidth;
    private Rect m_MaxRect;
    protected UINode m_Image;
    public UIProgressBar()
    {
    }
    public static UIProgressBar Create(UINode _Group, string _ID, Rect _Rect, float _Progress, float _MinWidth = 0)
    {
        UIProgressBar progressBar = UITools.CreateObject<UIProgressBar>(_Group, _ID);
        progressBar.Create(_Rect, _Progress, _MinWidth, null, null);
        return progressBar;
    }

    public static UIProgressBar Create(UINode _Group, string _ID, Rect _Rect, float _Progress, UIStyle _ProgressStyle, UIStyle _BackgroundStyle, float _MinWidth = 0)
    {
        UIProgressBar progressBar = UITools.CreateObject<UIProgressBar>(_Group, _ID);
        progressBar.Create(_Rect, _Progress, _MinWidth, _ProgressStyle, _BackgroundStyle);
        return progressBar;
    }

    public virtual float Progress
    {
        get
        {
            return m_Progress;
        }
        set
        {
            // Create stores its initial value as given, while this setter clamps it.
            // GetProgressRect clamps again in either case.
            float clampedValue = Mathf.Clamp01(value);
            if (!Mathf.Approximately(m_Progress, clampedValue))
            {
                m_Image.Rect = GetProgressRect(m_Progress = clampedValue);
            }
        }
    }

    public float ProgressWidth
    {
        get
        {
            // Reads the foreground's current width, including the minimum width.
            return m_Image.Rect.width;
        }
    }

    protected void Create(Rect _Rect, float _Progress, float _MinWidth = 0, UIStyle _ProgressStyle = null, UIStyle _BackgroundStyle = null)
    {
        Create(_Rect);
        m_MinWidth = _MinWidth;
        m_Progress = _Progress;

        UIStyle backgroundStyle = _BackgroundStyle ?? UIRender.GetStyle("dialog_quests_progress_bg");
        UIStyle progressStyle = _ProgressStyle ?? UIRender.GetStyle("dialog_quests_progress");
        // The bar's height comes from the progress sprite's Normal state, not from the node
        // height.
        float barHeight = progressStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).height;
        m_MaxRect = new Rect(0, (RectInLCS.height - barHeight) / 2, RectInLCS.width, barHeight);
        UIImage.Create(this, "progress_bg", m_MaxRect, backgroundStyle);
        m_Image = UIImage.Create(this, "progress", GetProgressRect(_Progress), progressStyle);
    }

    private Rect GetProgressRect(float _Progress)
    {
        // Example: with a width of 200, a minimum of 20 and progress 0.5, the width is 20 + 0.5 ×
        // 180 = 110.
        return new Rect(m_MaxRect.x, m_MaxRect.y, m_MinWidth + Mathf.Clamp01(_Progress)*(m_MaxRect.width-m_MinWidth), m_MaxRect.height);
    }
}
