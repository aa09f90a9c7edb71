/*
 * Supplies the genie skin for the slot view: background path, the four frame piece styles, frame
 * spacing and the lines-count style.
 */
using UnityEngine;

public class UISlotsViewGenies : UISlotsView
{
    // GETTERS
    protected override string BackgroundPath { get { return ("Backgrounds/genies_main_background"); } }

    // STYLES
    protected override UIStyle    FrameLeftStyle        { get { return (UIRender.GetStyle("slots_genies_frame_left")); } }
    protected override UIStyle    FrameRightStyle       { get { return (UIRender.GetStyle("slots_genies_frame_right")); } }
    protected override UIStyle    FrameTopStyle         { get { return (UIRender.GetStyle("slots_genies_frame_top")); } }
    protected override UIStyle    FrameBottomStyle      { get { return (UIRender.GetStyle("slots_genies_frame_bottom")); } }

    /// <summary>
    /// Margin and border are symmetric left and right. Each border side exceeds the matching margin
    /// side, by 12, 12, 10 and 21.
    /// </summary>
    protected override RectOffset FrameMargin           { get { return (new RectOffset(58, 58, 44, 33)); } }
    protected override RectOffset FrameBorder           { get { return (new RectOffset(70, 70, 54, 54)); } }

    protected override UIStyle    LinesCountStyle       { get { return (UIRender.GetStyle("slots_genies_lines_count")); } }
}
