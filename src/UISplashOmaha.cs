/*
 * Builds a splash screen: a background scaled to cover the screen, a centered logo, and a thin
 * progress strip whose clipping node is resized from the splash progress on every update.
 */
using UnityEngine;

public class UISplashOmaha : UISplash
{
    float m_ProgressWidth = 0.0f; // private
    UINode m_ProgressClippingNode = null; // private

    protected override void CreateView()
    {
        UIStyle styleBackground = UIRender.GetStyle("omaha_splash_background");
        UIStyle styleLogo = UIRender.GetStyle("omaha_splash_logo");
        UIStyle styleProgress = UIRender.GetStyle("omaha_splash_progress");

        // Fits the height first, then widens if the width falls short: a 1000×500 sprite on a
        // 1600×600 screen gives width 1200, so the scale becomes 1.333, width 1600 and height 800,
        // and the rect starts 100 before yMin so equal parts are cropped on each side.
        float scale = UICamera.ScreenRect.height / styleBackground.SpriteSize.height;
        float backgroundWidth = styleBackground.SpriteSize.width * scale;
        float backgroundHeight = UICamera.ScreenRect.height;

        if (backgroundWidth < UICamera.ScreenRect.width)
        {
            scale = UICamera.ScreenRect.width / backgroundWidth;
            backgroundWidth = UICamera.ScreenRect.width;
            backgroundHeight *= scale;
        }

        Rect backgroundRect = new Rect(
            UICamera.ScreenRect.xMin + (UICamera.ScreenRect.width - backgroundWidth) * 0.5f,
            UICamera.ScreenRect.yMin + (UICamera.ScreenRect.height - backgroundHeight) * 0.5f,
            backgroundWidth,
            backgroundHeight
            );

        UIImage.Create(this, "background", backgroundRect, styleBackground);
        UIImage.Create(
            this,
            "logo",
            new Rect(
                (RectInLCS.width - styleLogo.SpriteSize.width) * 0.5f,
                (RectInLCS.height - styleLogo.SpriteSize.height) * 0.5f,
                styleLogo.SpriteSize.width,
                styleLogo.SpriteSize.height
            ),
            styleLogo
        );

        // The strip is 340 wide and 3 high, centered horizontally and offset 229 from the vertical
        // center.
        m_ProgressWidth = 340.0f;
        Rect progressClippingRect = new Rect(
            (RectInLCS.width - m_ProgressWidth) * 0.5f,
            RectInLCS.center.y + 229.0f,
            m_ProgressWidth,
            3.0f
        );

        m_ProgressClippingNode = UINode.Create(this, "progress_clip", progressClippingRect);
        // The image inside keeps its full width; clipping the node shows only the part within the
        // node's rect.
        m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID, true);
        UIImage.Create(
            m_ProgressClippingNode,
            "splash_progress",
            new Rect(
                0.0f,
                0.0f,
                progressClippingRect.width,
                progressClippingRect.height
            ),
            styleProgress
        );

        base.CreateView();

        // for initial state
        SetProgressWidth();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        SetProgressWidth();
    }

    /// <summary>
    /// Width is max(10, 340 × m_Progress): progress 0.5 gives 170, and progress 0 still shows 10.
    /// </summary>
    private void SetProgressWidth()
    {
        if (m_ProgressClippingNode.IsNotNULL())
        {
            Rect r = m_ProgressClippingNode.Rect;
            r.width = Mathf.Max(10.0f, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = r;
        }
    }
}
