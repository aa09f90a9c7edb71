/*
 * Cleopatra slot view: supplies the background, frame styles and frame metrics, and adds two
 * effect anchors to the frame.
 */
using UnityEngine;

public class UISlotsViewCleopatra : UISlotsView
{
	protected override string BackgroundPath { get { return "Backgrounds/cleopatra_main_background"; } }

	protected override UIStyle FrameLeftStyle { get { return UIRender.GetStyle("slots_cleopatra_frame_left"); } }
	protected override UIStyle FrameRightStyle { get { return UIRender.GetStyle("slots_cleopatra_frame_right"); } }
	protected override UIStyle FrameTopStyle { get { return UIRender.GetStyle("slots_cleopatra_frame_top"); } }
	protected override UIStyle FrameBottomStyle { get { return UIRender.GetStyle("slots_cleopatra_frame_bottom"); } }
	/// <summary>
	/// The left side is much wider here (101/135) than the right (39/50), unlike the Buffalo frame.
	/// </summary>
	protected override RectOffset FrameMargin { get { return new RectOffset(101, 39, 44, 59); } }
	protected override RectOffset FrameBorder { get { return new RectOffset(135, 50, 60, 85); } }
	protected override UIStyle LinesCountStyle { get { return UIRender.GetStyle("slots_cleopatra_lines_count"); } }

	/// <summary>
	/// The base frame is built first, so FrameNode exists before the effects are attached. Both
	/// effects use zero-size rects, so only their position relative to the frame matters.
	/// </summary>
	protected override void CreateFrame()
	{
		base.CreateFrame();

		UISlotsFX.Create(this.FrameNode, "hand_fx", new Rect(new Vector2(-423.0f, 75.0f), Vector2.zero), "slots_cleopatra_frame_fx", 1.0f, 1);
		UISlotsFX.Create(this.FrameNode, "staff_fx", new Rect(new Vector2(-377.0f, -9.0f), Vector2.zero), "slots_cleopatra_frame_fx", 1.0f, 1);
	}
}
