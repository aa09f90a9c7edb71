/*
 * Gives the slots view its own background, frame styles, frame margin and border, lines-count
 * style and jackpot star style, and its own reel effect for expanding wilds. PlayReelFX expands
 * every reel flagged ExpandingWild and calls _Finished once all of them have reported back. When
 * no reel is flagged, it defers to the base effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISlotsViewDiamondRush : UISlotsView
{
    public UISlotsViewDiamondRush() {}

    public override UIStyle JackpotStarStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_jackpot_blue_star"); }
    }

    protected override string BackgroundPath
    {
        get { return "Backgrounds/diamond_rush_main_background"; }
    }

    protected override UIStyle FrameLeftStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_frame_left"); }
    }

    protected override UIStyle FrameRightStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_frame_right"); }
    }

    protected override UIStyle FrameTopStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_frame_top"); }
    }

    protected override UIStyle FrameBottomStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_frame_bottom"); }
    }

    protected override RectOffset FrameMargin
    {
        get { return new RectOffset(39, 40, 39, 41); }
    }

    protected override RectOffset FrameBorder
    {
        get { return new RectOffset(57, 59, 42, 57); }
    }

    protected override UIStyle LinesCountStyle
    {
        get { return UIRender.GetStyle("slots_diamond_rush_lines_count"); }
    }
    
    public override void PlayReelFX(SlotsReelInfo[] _ReelInfos, Action _Finished)
    {
        var reelsToCollapse = new List<UISlotsReel>();
        
        if (_ReelInfos != null && _ReelInfos.Length > 0)
        {
            for (int i = 0; i < _ReelInfos.Length; i++)
            {
                // Reels are matched to infos by position, so info i drives reel i. Reels that are
                // missing or not flagged as expanding wilds are skipped.
                UISlotsReel reel = GetReel(i);
                SlotsReelInfo reelInfo = _ReelInfos[i];
                if (!reel.IsNotNULL() || !reelInfo.ExpandingWild) continue;
                reelsToCollapse.Add(reel);
            }
        }

        // The base effect is used only when no reel expands, which includes a null or empty array.
        if (reelsToCollapse.Count > 0)
        {
            // All callbacks share this countdown. With two reels it goes 2, 1, 0, and _Finished
            // fires only on the last callback; when _Finished is null, nothing is called.
            int reelsCount = reelsToCollapse.Count;
            Action onCollapsed = () =>
            {
                if (--reelsCount <= 0 && _Finished != null)
                    _Finished();
            };
            
            foreach (UISlotsReel reel in reelsToCollapse)
            {
                reel.ExpandWild(true, onCollapsed);
                // The sound plays once per expanding reel, so several reels start it several times
                // at once.
                if (SoundStore != null)
                    SoundStore.PlaySfx2D("slots_expanding_wild");
            }
        }
        else
            base.PlayReelFX(_ReelInfos, _Finished);
    }
}
