/*
 * Supplies the grand-final skin for the slot view, with the same overrides as the genie skin plus
 * reel padding of 15 at the top and 10 at the bottom.
 */
using UnityEngine;

public class UISlotsViewGrandFinal : UISlotsView
{
    // GETTERS
    protected override RectOffset ReelsPadding { get { return (new RectOffset(0, 0, 15, 10)); } }
    protected override string     BackgroundPath{ get { return ("Backgrounds/grand_final_main_background"); } }

    // STYLES
    protected override UIStyle    FrameLeftStyle        { get { return (UIRender.GetStyle("slots_grand_final_frame_left")); } }
    protected override UIStyle    FrameRightStyle       { get { return (UIRender.GetStyle("slots_grand_final_frame_right")); } }
    protected override UIStyle    FrameTopStyle         { get { return (UIRender.GetStyle("slots_grand_final_frame_top")); } }
    protected override UIStyle    FrameBottomStyle      { get { return (UIRender.GetStyle("slots_grand_final_frame_bottom")); } }

    /// <summary>
    /// Unlike the genie frame, these sides are not symmetric, with 190 on the left against 183 on
    /// the right. The border exceeds the margin by 8 on each horizontal side, 11 at the top and 5
    /// at the bottom.
    /// </summary>
    protected override RectOffset FrameMargin           { get { return (new RectOffset(190, 183, 63, 78)); } }
    protected override RectOffset FrameBorder           { get { return (new RectOffset(198, 191, 74, 83)); } }

    protected override UIStyle    LinesCountStyle       { get { return (UIRender.GetStyle("slots_grand_final_lines_count")); } }
}
