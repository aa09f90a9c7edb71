/*
 * Gives UIRaiseBet its SD geometry and styles as overrides. Each rect is computed again on every
 * read from RectInLCS, AllinButtonExtension and the thumb's current PercentValue, so the transfer
 * balloon follows the thumb. Styles are fetched by name from UIRender.GetStyle, which caches them.
 * The slider's own style is built once and kept in m_SliderStyle.
 */
using UnityEngine;

/// <summary>
/// The raise control of standard-definition screens: the layout of the HD control with the SD
/// styles.
/// </summary>
public class UIRaiseBetSD : UIRaiseBet
{
    /// <summary>
    /// This is the max label's left inset; its width shrinks by 10, which is this inset on both
    /// sides.
    /// </summary>
    private const float LABEL_MARGIN = 5.0f;
    /// <summary>
    /// This is the height of the min and max labels; the slider also starts this far down, plus
    /// AllinButtonExtension.
    /// </summary>
    private const float LABEL_HEIGHT = 20.0f;
    /// <summary>
    /// The min label is inset this far, and its width loses 86 (twice this), so it stays centred.
    /// </summary>
    private const float MIN_RAISE_MARGIN_X = 43.0f;

    private UIStyle m_SliderStyle;

    protected override Rect SliderRect
    {
        // The slider spans the full width and ends at the bottom; its top is below the max label.
        get { return Rect.MinMaxRect(RectInLCS.xMin, LABEL_HEIGHT + AllinButtonExtension, RectInLCS.xMax, RectInLCS.yMax); }
    }

    protected override Rect TransferPressedRect
    {
        get
        {
            // The thumb centre is SliderRect.y + ThumbHeight/2 + padding top + travel *
            // PercentValue, where travel = height − ThumbHeight − vertical padding. For example, y
            // 20, thumb 30, padding 5/10, height 200, percent 0.5 gives 120, so with a zero offset
            // the 142-wide box's top is at 32.
            return new Rect(
                RectInLCS.center.x - 71,
                SliderRect.y + ThumbHeight / 2.0f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 88.0f,
            142, 75
            );
        }
    }

    protected override Rect TransferUnpressedRect
    {
        get
        {
            // This uses the same top as the pressed rect but is 60 high instead of 75.
            return new Rect(
                RectInLCS.center.x - 71,
                SliderRect.y + ThumbHeight / 2.0f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 88.0f,
            142, 60
            );
        }
    }

    protected override Rect MinValueRect
    {
        get { return new Rect(RectInLCS.x + MIN_RAISE_MARGIN_X, RectInLCS.yMax - 25, RectInLCS.width - 86, LABEL_HEIGHT); }
    }

    protected override Rect MaxValueRect
    {
        get { return new Rect(RectInLCS.x + LABEL_MARGIN, RectInLCS.y + 5 + AllinButtonExtension, RectInLCS.width - 10, LABEL_HEIGHT); }
    }

    protected override Rect ValueRectLeft
    {
        // The left half takes half the pressed rect plus 16, and the right half gets the rest; for
        // width 142 that is 87 and 55.
        get { return new Rect(TransferPressed.RectInLCS.x, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width / 2 + 16, TransferPressed.RectInLCS.height); }
    }

    protected override Rect ValueRectRight
    {
        get { return new Rect(TransferPressed.RectInLCS.x + ValueRectLeft.width, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width - ValueRectLeft.width, TransferPressed.RectInLCS.height); }
    }

    protected override UIStyle RaiseBackgroundStyle
    {
        get { return UIRender.GetStyle("raise_background"); }
    }

    protected override UIStyle MinMaxValueStyle
    {
        get { return UIRender.GetStyle("dialog_transfer_minmax_value"); }
    }

    protected override UIStyle SliderStyle
    {
        get
        {
            // The style is built on first read, and later reads return this same object.
            if (m_SliderStyle == null)
            {
                //To avoid drawing style bottom offset, create custom style for Slider control, based on existing style
                m_SliderStyle = new UIStyle(UIRender.GetStyle("raise_mark_empty"));
                m_SliderStyle.StateNormal.ImageName = null;     //Disable state drawing
            }

            return m_SliderStyle;
        }
    }

    protected override UIStyle SliderThumbStyle
    {
        get { return UIRender.GetStyle("raise_thumb"); }
    }

    protected override UIStyle ValueLeftStyle
    {
        get { return UIRender.GetStyle("dialog_transfer_value_left"); }
    }

    protected override UIStyle ValueRightStyle
    {
        get { return UIRender.GetStyle("dialog_transfer_value_right"); }
    }

    protected override UIStyle BalloonStyle
    {
        get { return UIRender.GetStyle("raise_balloon"); }
    }

    protected override UIStyle UnpressedBackgroundStyle
    {
        get { return UIRender.GetStyle("raise_button_background"); }
    }

    protected override UIStyle UnpressedLabelStyle
    {
        get { return UIRender.GetStyle("raise_button"); }
    }

    protected override UIStyle AllinBalloonStyle
    {
        get { return UIRender.GetStyle("raise_balloon_allin_text"); }
    }

    protected override UIStyle SliderFullStyle { get { return UIRender.GetStyle("raise_mark_filled"); } }
    protected override UIStyle SliderEmptyStyle { get { return UIRender.GetStyle("raise_mark_empty"); } }
}
