/*
 * Builds a splash screen from a cover-scaled background, a two-part logo backdrop meeting at the
 * center, a centered progress bar, a logo and a suits image, then copies the splash progress into
 * the bar every frame.
 */
using UnityEngine;

public class UISplashPoker : UISplash
{
    UISplashProgress m_ProgressBar = null; // private

    protected override void CreateView()
    {
        UIStyle styleBackground = UIRender.GetStyle("garbetia_splash_background");
        UIStyle styleLogo = UIRender.GetStyle("garbetia_splash_logo");
        UIStyle styleSuits = UIRender.GetStyle("garbetia_splash_logo_suits");
        UIStyle styleLogoBGLeft = UIRender.GetStyle("garbetia_splash_logo_bg_left");
        UIStyle styleLogoBGRight = UIRender.GetStyle("garbetia_splash_logo_bg_right");
        UIStyle styleProgress = UIRender.GetStyle("garbetia_splash_progress");

        // Fits the height first; if the width falls short it is widened to the screen and the
        // height scaled by the same factor, and the rect is centered so the overflow is cropped
        // equally on both sides.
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

        // The left piece ends at the horizontal center and the right piece starts there, so the
        // halves meet in the middle whatever their widths.
        UIImage.Create(this, "logo_bg_left", new Rect(
            RectInLCS.width*0.5f - styleLogoBGLeft.SpriteSize.width,
            (RectInLCS.height - styleLogoBGLeft.SpriteSize.height) * 0.5f,
            styleLogoBGLeft.SpriteSize.width,
            styleLogoBGLeft.SpriteSize.height ), styleLogoBGLeft);

        UIImage.Create(this, "logo_bg_right", new Rect(
            RectInLCS.width*0.5f,
            (RectInLCS.height - styleLogoBGRight.SpriteSize.height) * 0.5f,
            styleLogoBGRight.SpriteSize.width,
            styleLogoBGRight.SpriteSize.height ), styleLogoBGRight);

        // The bar is twice the progress sprite's width and centered; it starts empty until
        // LateUpdate copies m_Progress into it.
        m_ProgressBar = UISplashProgress.Create(this, "splash_poker_progress",
            new Rect(
                (RectInLCS.width - styleProgress.SpriteSize.width*2) * 0.5f,
                (RectInLCS.height - styleProgress.SpriteSize.height) * 0.5f,
                styleProgress.SpriteSize.width*2,
                styleProgress.SpriteSize.height),
            UIStyleStateType.Normal,
            false,
            styleProgress
        );

        m_ProgressBar.Progress = 0;

        // The centered y is shifted according to two AppConfig flags: unchanged for the first,
        // moved by 35 the other way for the second (subtracting -35), otherwise 60 is subtracted.
        UIImage.Create(
            this,
            "logo",
            new Rect((
                RectInLCS.width - styleLogo.SpriteSize.width) * 0.5f,
                (RectInLCS.height - styleLogo.SpriteSize.height) * 0.5f -
                            (AppConfig.IS_TANGO ? 0 : AppConfig.IS_ODNOKLASSNIKI ? -35 : 60),
                styleLogo.SpriteSize.width,
                styleLogo.SpriteSize.height
            ),
            styleLogo
        );

        // Offset 260 from the vertical center.
        UIImage.Create(
            this,
            "logo_suits",
            new Rect(
                (RectInLCS.width - styleSuits.SpriteSize.width) * 0.5f,
                (RectInLCS.height - styleSuits.SpriteSize.height) * 0.5f + 260.0f,
                styleSuits.SpriteSize.width,
                styleSuits.SpriteSize.height
            ),
            styleSuits );


        base.CreateView();
    }

    /// <summary>
    /// Unity calls this after every Update of the frame, so the bar shows the progress value as it
    /// stands at the end of that frame.
    /// </summary>
    void LateUpdate()
    {
        if (m_ProgressBar.IsNotNULL())
        {
            m_ProgressBar.Progress = m_Progress;
        }
    }

    protected override void DoDestroy()
    {
        // Clearing the reference makes LateUpdate skip the bar once destruction has begun.
        m_ProgressBar = null;

        base.DoDestroy();
    }
}
