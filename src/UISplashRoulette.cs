/*
 * Builds the roulette splash screen: a background scaled to cover the whole screen, a line, a logo
 * and a progress bar, after which the base class builds its own view. The bar is an image inside a
 * clipping node whose width follows m_Progress; it is set once after creation and again on every
 * DoUpdate, so the image is revealed from the left as progress grows.
 */
using UnityEngine;

public class UISplashRoulette : UISplash
{
    #region Protected Variables

    /// <summary>
    /// Full width of the bar in local units, set in CreateView.
    /// </summary>
    private float m_ProgressWidth = 0;
    private UINode m_ProgressClippingNode;

    #endregion Protected Variables

    #region Protected Methods

    protected override void CreateView()
    {
        var bgStyle = UIRender.GetStyle("roulettist_splash_background");
        var lineStyle = UIRender.GetStyle("roulettist_splash_line");
        var logoStyle = UIRender.GetStyle("roulettist_splash_logo");
        var progressStyle = UIRender.GetStyle("roulettist_splash_progress");

        var backgroundScale = UICamera.ScreenRect.height / bgStyle.SpriteSize.height;
        var backgroundWidth = bgStyle.SpriteSize.width * backgroundScale;
        var backgroundHeigth = UICamera.ScreenRect.height;
        // The image is scaled to the screen height first, then enlarged further if the width falls
        // short, so it covers the screen and is cropped around the centre. On a 1920x1080 screen
        // with a 1024x768 sprite, height scaling gives a width of 1440, and a further factor of
        // 1.333 gives 1920 by 1440, with y starting 180 below yMin.
        if (backgroundWidth < UICamera.ScreenRect.width)
        {
            backgroundScale = UICamera.ScreenRect.width / backgroundWidth;
            backgroundWidth = UICamera.ScreenRect.width;
            backgroundHeigth *= backgroundScale;
        }

        UIImage.Create(this, "background",
                new Rect(UICamera.ScreenRect.xMin + (UICamera.ScreenRect.width - backgroundWidth) * 0.5f,
                    UICamera.ScreenRect.yMin + (UICamera.ScreenRect.height - backgroundHeigth) * 0.5f,
                    backgroundWidth,
                    backgroundHeigth
                )
        , bgStyle); 
        // The line and the progress bar are placed from the logo's centred position using fixed
        // offsets.
        UIImage.Create(this, "line",
            new Rect(0, (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f - 76f + 395f,
                RectInLCS.width, lineStyle.SpriteSize.height
            )
            , lineStyle);
        UIImage.Create(this, "logo", 
            new Rect((RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f, 
                (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f - 76f, 
                logoStyle.SpriteSize.width, logoStyle.SpriteSize.height
            ), logoStyle);

        // progress (constant part)
        m_ProgressWidth = 408f;
        var progressOrigin = new Vector2((RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f + 237f,
            (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f + 457f);
        var progressRect = new Rect(progressOrigin.x, progressOrigin.y, m_ProgressWidth, progressStyle.SpriteSize.height);
        m_ProgressClippingNode = UINode.Create(this, "progress_clip", progressRect);
        // Clipping hides whatever part of the full-width image lies outside the node, so narrowing
        // the node shortens the visible bar.
        m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID, true);
        UIImage.Create(m_ProgressClippingNode, "splash_progress",
            new Rect(0, 0, progressRect.width, progressRect.height),
            progressStyle);

        // The bar width is set only after the base has built its view.
        base.CreateView();
        SetProgressWidth();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        SetProgressWidth();
    }

    #endregion Protected Methods

    #region Private Methods

    private void SetProgressWidth()
    {
        if (m_ProgressClippingNode.IsNotNULL())
        {
            var rect = m_ProgressClippingNode.Rect;
            // At least 10 units stay visible: progress 0.5 gives 204, and progress 0 gives 10.
            rect.width = Mathf.Max(10f, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = rect;
        }
    }

    #endregion Private Methods
}
