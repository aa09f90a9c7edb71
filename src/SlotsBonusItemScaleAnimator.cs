/*
 * Coroutine that pops a UI node into view. It collapses the node's rect to a zero-size point at
 * the original horizontal centre and yMax edge, waits an optional delay, and then grows the rect
 * back over the duration with a squash-and-stretch curve. At the end it restores the exact
 * original rect and invokes the optional callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class SlotsBonusItemScaleAnimator 
{
    public static IEnumerator AnimateRoutine(UINode _Target, float _Delay, float _Duration, Action _Finished = null)
    {
        if (_Target.IsNULL())
            yield break;
        
        var orig = _Target.Rect;
        
        _Target.Rect = new Rect(orig.center.x, orig.yMax, 0, 0);
        
        // The delay is waited only when it is positive.
        if (_Delay > Single.Epsilon)
            yield return new WaitForSeconds(_Delay);
        
        var time = 0.0f;
        
        while (time < _Duration)
        {
            yield return null;
            
            time += Time.deltaTime;
            var phase = time / _Duration;

            var rectWidth = orig.width;
            var rectHeight = orig.height;
            // Three segments: width goes 0→0.6 and height 0→1.15 of the original, then width
            // 0.6→1.3 and height 1.15→1, then width 1.3→1 with height unchanged.
            if (phase < 0.45f)
            {
            	float transition = phase.Remap01(0.0f, 0.45f);
            	rectWidth *= Mathf.Lerp(0.0f, 0.6f, transition);
            	rectHeight *= Mathf.Lerp(0.0f, 1.15f, transition);
            }
            else if(phase < 0.67f)
            {
            	float transition = phase.Remap01(0.45f, 0.67f);
            	rectWidth *= Mathf.Lerp(0.6f, 1.3f, transition);
            	rectHeight *= Mathf.Lerp(1.15f, 1f, transition);
            }
            else
            {
            	float transition = phase.Remap01(0.67f, 1f);
            	rectWidth *= Mathf.Lerp(1.3f, 1f, transition);
            }
            // Rebuilds the rect so that its horizontal centre and its yMax edge stay at their
            // original values while it grows.
            _Target.Rect = new Rect(orig.center.x - rectWidth / 2, orig.yMax - rectHeight, rectWidth, rectHeight);
        }
        
        // The last frame can push time past the duration, so the rect is snapped back to the
        // original. A duration of zero or less skips the loop and restores the rect at once.
        _Target.Rect = orig;

        if (_Finished != null)
            _Finished();
    }
}
