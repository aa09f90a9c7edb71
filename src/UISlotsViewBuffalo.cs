/*
 * Buffalo slot view: supplies the background path, the four frame styles, the frame margin and
 * border, and the lines-count style that the base view uses.
 */
using UnityEngine;

public class UISlotsViewBuffalo : UISlotsView
{
	protected override string BackgroundPath { get { return "Backgrounds/buffalo_main_background"; } }

	protected override UIStyle FrameLeftStyle { get { return UIRender.GetStyle("slots_buffalo_frame_left"); } }
	protected override UIStyle FrameRightStyle { get { return UIRender.GetStyle("slots_buffalo_frame_right"); } }
	protected override UIStyle FrameTopStyle { get { return UIRender.GetStyle("slots_buffalo_frame_top"); } }
	protected override UIStyle FrameBottomStyle { get { return UIRender.GetStyle("slots_buffalo_frame_bottom"); } }
	/// <summary>
	/// The order is left, right, top, bottom. Margin and border are asymmetric, with more space on
	/// the right than on the left.
	/// </summary>
	protected override RectOffset FrameMargin { get { return new RectOffset(57, 87, 25, 33); } }
	protected override RectOffset FrameBorder { get { return new RectOffset(80, 110, 45, 65); } }
	protected override UIStyle LinesCountStyle { get { return UIRender.GetStyle("slots_buffalo_lines_count"); } }
}
