/*
 * Mayan Jungle slots view. It supplies the background path, the frame styles and margins, and no
 * combination cap. When the free-spin count changes, it holds reel 2 with a sound as spins begin,
 * releases held reels when they end, and then runs the base handling after a delay.
 */
using System;
using UnityEngine;

public class UISlotsViewMayanJungle : UISlotsView
{
    protected override bool    HasCombinationCap { get { return false; } } 
    protected override string  BackgroundPath { get { return "Backgrounds/mayan_jungle_main_background"; } }
    
    protected override UIStyle FrameLeftStyle   { get { return UIRender.GetStyle("slots_mayan_jungle_frame_left"); } }
    protected override UIStyle FrameRightStyle  { get { return UIRender.GetStyle("slots_mayan_jungle_frame_right"); } }
    protected override UIStyle FrameTopStyle    { get { return UIRender.GetStyle("slots_mayan_jungle_frame_top");  } }
    protected override UIStyle FrameBottomStyle { get { return UIRender.GetStyle("slots_mayan_jungle_frame_bottom"); } }
    
    protected override RectOffset FrameMargin { get { return new RectOffset(77, 80, 60, 50); } }
    protected override RectOffset FrameBorder { get { return new RectOffset(150, 150, 84, 63); } }

    protected override UIStyle LinesCountStyle
    {
        get { return UIRender.GetStyle("slots_mayan_jungle_lines_count"); }
    }

    public override void FreeSpinsCountChanged(int _Count, Action _Finished)
    {
        var delay = 0.0f;

        // The hold starts only when reel 2 exists and is not held yet. Only then does the base
        // call wait 0.5 s; otherwise the delay stays 0.
        if (_Count > 0)
        {
            var reel = GetReel(2);
            
            if (reel.IsNotNULL() && !reel.IsHolded)
            {
                StartHoldReels(2);
                delay = 0.5f;
                
                if (SoundStore != null)
                    SoundStore.PlaySfx2D("slots_wild_reel_appear");
            }
        }
        else
        {
            // A count of zero or below releases every held reel.
            StopHoldReels();
        }
		
        // The base handling, including _Finished, goes through Coroutines.Delay, so a new hold
        // gets its 0.5 s before it.
        StartCoroutine(Coroutines.Delay(() =>
        {
            base.FreeSpinsCountChanged(_Count, _Finished);
        }, delay)); 
    }
}
