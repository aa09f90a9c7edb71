/*
 * Blackjack splash screen. It shows a background scaled to cover the screen, a centred logo, and a
 * progress bar. The bar is a full-width image inside a clipping node whose width follows
 * m_Progress at creation and on every DoUpdate.
 */
#region

using UnityEngine;

#endregion

public class UISplashBlackjack : UISplash {
    private float m_ProgressWidth;
    private UINode m_ProgressClippingNode;

    protected override void CreateView() {
        UIStyle style = UIRender.GetStyle("blackjack_splash_background");
        UIStyle styleLogo = UIRender.GetStyle("blackjack_splash_logo");
        UIStyle styleProgress = UIRender.GetStyle("blackjack_splash_progress");

        // Scales to the screen height, then to the width if that is not enough. Example: a
        // 1000×500 sprite on a 2400×1080 screen gives a width of 2160, which is short, so the
        // scale becomes 2400/2160 and the height 1200. The background is centred, so the overflow
        // is cropped equally on each side.
        float scale = UICamera.ScreenRect.height / style.SpriteSize.height;
        float width = style.SpriteSize.width * scale;
        float height = UICamera.ScreenRect.height;

        if (width < UICamera.ScreenRect.width) {
            scale = UICamera.ScreenRect.width / width;
            width = UICamera.ScreenRect.width;
            height *= scale;
        }

        UIImage.Create(this, "background", new Rect(
            UICamera.ScreenRect.xMin + (UICamera.ScreenRect.width - width) * 0.5f,
            UICamera.ScreenRect.yMin + (UICamera.ScreenRect.height - height) * 0.5f,
            width,
            height), style, false);

        UIImage.Create(this, "logo", new Rect(
            (RectInLCS.width - styleLogo.SpriteSize.width) * 0.5f,
            (RectInLCS.height - styleLogo.SpriteSize.height) * 0.5f,
            styleLogo.SpriteSize.width,
            styleLogo.SpriteSize.height),
            styleLogo, false);

        m_ProgressWidth = 340.0f;
        Rect rectProgress = new Rect(
            (RectInLCS.width - m_ProgressWidth) * 0.5f,
            RectInLCS.center.y + 229f,
            m_ProgressWidth, 3);
        m_ProgressClippingNode = UINode.Create(this, "progress_clip", rectProgress, false);
        m_ProgressClippingNode.EnableAttribute<UIAttributeClipping>(UIAttributeClipping.ID, true);
        // The image keeps its full width, and only the clip node is resized to reveal it.
        UIImage.Create(m_ProgressClippingNode, "splash_progress", new Rect(0, 0, rectProgress.width, rectProgress.height), styleProgress, false);


        base.CreateView();

        SetProgressWidth();
    }

    protected override void DoUpdate() {
        base.DoUpdate();

        SetProgressWidth();
    }

    private void SetProgressWidth() {
        if (m_ProgressClippingNode.IsNotNULL()) {
            Rect rect = m_ProgressClippingNode.Rect;
            // The clip is never narrower than 10. A progress of 0.5 gives 170.
            rect.width = Mathf.Max(10, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = rect;
        }
    }
}
