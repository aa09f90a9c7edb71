/*
 * Shows a tutorial hand that slides in from below the screen to a target point and back in a loop,
 * with pulsing tap circles at the target. Create builds two hidden sets: a one-finger hand with
 * one tap circle and a two-finger hand with two. ShowAnnoyingTap hides both sets, picks one as
 * m_ActiveSet and starts its tweens. iTween drives every animation by calling the On... methods
 * named in the tween arguments, which apply the tweened value to the active set's hand or taps.
 * DoDestroy stops those tweens along with the node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHand : UINode
{
    private class HandSet
    {
        public UINode Hand;

        public List<UINode> Taps;
    }

    private const float MOVE_TIME = 1f;

    private const float MOVE_DELAY = 1f;

    private const float TAP_TIME = 0.8f;

    private UIHand.HandSet m_OneFingerSet;

    private UIHand.HandSet m_TwoFIngerSet;

    /// <summary>
    /// The set the tween callbacks act on; ShowAnnoyingTap assigns it before any tween starts.
    /// </summary>
    private UIHand.HandSet m_ActiveSet;

    private UIStyle OneFingerStyle
    {
        get
        {
            bool flag = false;
            UIStyle result;
            if (flag)
            {
                result = UIRender.GetStyle("tutorial_cursor");
            }
            else
            {
                result = UIRender.GetStyle("hand_one_finger");
            }
            return result;
        }
    }

    private UIStyle TwoFingerStyle
    {
        get
        {
            return UIRender.GetStyle("hand_two_finger");
        }
    }

    private UIStyle TapStyle
    {
        get
        {
            return UIRender.GetStyle("multiview_tutorial_touch");
        }
    }

    /// <summary>
    /// Parking point for the hand, 70% across the camera width and 100 units beyond its height; it
    /// is also where each slide-in starts.
    /// </summary>
    private Vector2 OutOfScreen
    {
        get
        {
            return new Vector2(0.7f * UICamera.width, UICamera.height + 100f);
        }
    }

    private Vector3 HandTapScale
    {
        get
        {
            return new Vector3(0.9f, 0.9f, 1f);
        }
    }

    private Vector3 TapScale
    {
        get
        {
            return new Vector3(0.7f, 0.7f, 1f);
        }
    }

    /// <summary>
    /// Reads the one-finger style's left and right padding as the x and y position of the hand
    /// image within its node; the two-finger property below does the same with its own style.
    /// </summary>
    private Vector2 OneFingerHandTapStyleOffset
    {
        get
        {
            UIStyle oneFingerStyle = this.OneFingerStyle;
            Vector2 result;
            result.x = (float)oneFingerStyle.Padding.left;
            result.y = (float)oneFingerStyle.Padding.right;
            return result;
        }
    }

    private Vector2 TwoFingerHandTapStyleOffset
    {
        get
        {
            UIStyle twoFingerStyle = this.TwoFingerStyle;
            Vector2 result;
            result.x = (float)twoFingerStyle.Padding.left;
            result.y = (float)twoFingerStyle.Padding.right;
            return result;
        }
    }

    /// <summary>
    /// Step between consecutive tap circles of the two-finger set, read from the style's top and
    /// bottom padding.
    /// </summary>
    private Vector2 FingerTwoTapOffset
    {
        get
        {
            UIStyle twoFingerStyle = this.TwoFingerStyle;
            Vector2 result;
            result.x = (float)twoFingerStyle.Padding.top;
            result.y = (float)twoFingerStyle.Padding.bottom;
            return result;
        }
    }

    public UIHand()
    {
    }

    public static UIHand Create(UINode _Parent, string _ID)
    {
        UIHand uIHand = UITools.CreateObject<UIHand>(_Parent, _ID);
        uIHand.Create();
        return uIHand;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        iTween.Stop(base.gameObject);
    }

    /// <summary>
    /// Safe to call repeatedly: both sets are hidden and parked first, so switching between one and
    /// two fingers never leaves the other hand visible.
    /// </summary>
    public void ShowAnnoyingTap(Vector2 _Crd, bool _TwoFinger = false)
    {
        this.SetActiveHand(this.m_OneFingerSet, false);
        this.SetActiveHand(this.m_TwoFIngerSet, false);
        if (_TwoFinger)
        {
            this.m_ActiveSet = this.m_TwoFIngerSet;
        }
        else
        {
            this.m_ActiveSet = this.m_OneFingerSet;
        }
        this.AnimateHandMovement(_Crd);
    }

    /// <summary>
    /// Each tween is stopped by name before it is restarted, so a new call replaces the running
    /// animation instead of stacking a second one.
    /// </summary>
    private void AnimateHandMovement(Vector2 _Crd)
    {
        this.SetActiveHand(this.m_ActiveSet, true);
        string movementName = "hand_movement";
        iTween.StopByName(base.gameObject, movementName);
        // Slides the hand linearly from OutOfScreen to the target over 1 s after a 1 s delay, then
        // back again without end; during the delay the hand sits where SetActiveHand parked it.
        Hashtable movementArgs = new Hashtable
        {
            { "name", movementName },
            { "easetype", iTween.EaseType.linear },
            { "looptype", iTween.LoopType.pingPong },
            { "time", MOVE_TIME },
            { "delay", MOVE_DELAY },
            { "onupdate", "OnHandPosUpdate" },
            { "oncomplete", "OnHandMovementComplete" },
            { "from", this.OutOfScreen },
            { "to", _Crd }
        };
        iTween.ValueTo(base.gameObject, movementArgs);
        for (int i = 0; i < this.m_ActiveSet.Taps.Count; i++)
        {
            UINode tap = this.m_ActiveSet.Taps[i];
            // Tap i is placed at the target plus i steps, so the first circle sits on the target
            // and the second one FingerTwoTapOffset away.
            tap.Offset = _Crd + (float)i * this.FingerTwoTapOffset;
        }
        string tapName = "tap1_scale";
        iTween.StopByName(base.gameObject, tapName);
        // Pulses the circles between full size and 0.7 every 0.3 s, independently of the hand's
        // position.
        Hashtable tapArgs = new Hashtable
        {
            { "name", tapName },
            { "easetype", iTween.EaseType.linear },
            { "looptype", iTween.LoopType.pingPong },
            { "time", 0.3f },
            { "delay", 0.1f },
            { "onupdate", "OnUpdateTapScale" },
            { "from", Vector3.one },
            { "to", this.TapScale }
        };
        iTween.ValueTo(base.gameObject, tapArgs);
    }

    /// <summary>
    /// Presses the hand down to 0.9 scale and lets it go: with the 0.1 s delay, the press runs from
    /// 0.1 to 0.5 s and the release from 0.5 to 0.9 s. Both tweens share the name hand_tap, so the
    /// StopByName at the top cancels either of them on the next call.
    /// </summary>
    private void AnimateHandTap()
    {
        if (this.IsNULL())
        {
            return;
        }
        float delay = 0.099999994f;
        string tapName = "hand_tap";
        iTween.StopByName(base.gameObject, tapName);
        Hashtable pressArgs = new Hashtable
        {
            { "name", tapName },
            { "easetype", iTween.EaseType.linear },
            { "time", 0.4f },
            { "delay", delay },
            { "onupdate", "OnHandScaleUpdate" },
            { "from", Vector3.one },
            { "to", this.HandTapScale }
        };
        Hashtable releaseArgs = new Hashtable
        {
            { "name", tapName },
            { "easetype", iTween.EaseType.linear },
            { "time", 0.4f },
            { "delay", 0.4f + delay },
            { "onupdate", "OnHandScaleUpdate" },
            { "from", this.HandTapScale },
            { "to", Vector3.one }
        };
        iTween.ValueTo(base.gameObject, pressArgs);
        iTween.ValueTo(base.gameObject, releaseArgs);
    }

    private void OnUpdateTapScale(Vector3 _Scale)
    {
        // Tween callbacks can still arrive after the node has been removed, so each callback
        // returns early in that case.
        if (this.IsNULL())
        {
            return;
        }
        foreach (UINode current in this.m_ActiveSet.Taps)
        {
            if (current.IsNotNULL())
            {
                current.transform.localScale = _Scale;
            }
        }
    }

    private void OnHandScaleUpdate(Vector3 _Scale)
    {
        if (this.IsNULL())
        {
            return;
        }
        if (this.m_ActiveSet.Hand.IsNotNULL())
        {
            this.m_ActiveSet.Hand.transform.localScale = _Scale;
        }
    }

    private void OnHandPosUpdate(Vector2 _Value)
    {
        if (this.IsNULL())
        {
            return;
        }
        if (this.m_ActiveSet.Hand.IsNotNULL())
        {
            this.m_ActiveSet.Hand.Offset = _Value;
        }
    }

    private void OnHandMovementComplete()
    {
        this.AnimateHandTap();
    }

    /// <summary>
    /// Hiding also moves the hand off screen, so the next time it is shown it starts outside the
    /// view; the taps are only toggled.
    /// </summary>
    private void SetActiveHand(UIHand.HandSet _Set, bool _Active)
    {
        if (!_Active)
        {
            _Set.Hand.Offset = this.OutOfScreen;
        }
        _Set.Hand.gameObject.SetActive(_Active);
        foreach (UINode current in _Set.Taps)
        {
            current.gameObject.SetActive(_Active);
        }
    }

    private void Create()
    {
        // Zero-size root that ignores events; the hands and taps are positioned through their
        // Offset.
        base.Create(new Rect(0f, 0f, 0f, 0f));
        base.IgnoreEvents = true;
        UIStyle tapStyle = this.TapStyle;
        UISize tapSize = tapStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        Rect tapRect = new Rect(0f, 0f, tapSize.width, tapSize.height);
        // The image is offset by half its size, so it is centered on its node's local origin.
        Rect tapImageRect = new Rect(-0.5f * tapRect.width, -0.5f * tapRect.height, tapSize.width, tapSize.height);
        UINode oneFingerTap = UINode.Create(this, "tap", tapRect, true);
        UIImage.Create(oneFingerTap, "tap", tapImageRect, tapStyle, false);
        UIStyle oneFingerStyle = this.OneFingerStyle;
        UISize oneFingerSize = oneFingerStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        UINode oneFingerHand = UINode.Create(this, "one_finger", new Rect(0f, 0f, oneFingerSize.width, oneFingerSize.height), false);
        Vector2 oneFingerHandTapStyleOffset = this.OneFingerHandTapStyleOffset;
        UIImage.Create(oneFingerHand, "one_finger", new Rect(oneFingerHandTapStyleOffset.x, oneFingerHandTapStyleOffset.y, oneFingerSize.width, oneFingerSize.height), oneFingerStyle, false);
        this.m_OneFingerSet = new UIHand.HandSet
        {
            Hand = oneFingerHand,
            Taps = new List<UINode>
            {
                oneFingerTap
            }
        };
        UINode firstTap = UINode.Create(this, "tap", tapRect, true);
        UIImage.Create(firstTap, "tap", tapImageRect, tapStyle, false);
        UINode secondTap = UINode.Create(this, "tap", tapRect, true);
        UIImage.Create(secondTap, "tap", tapImageRect, tapStyle, false);
        UIStyle twoFingerStyle = this.TwoFingerStyle;
        UISize twoFingerSize = twoFingerStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        UINode twoFingerHand = UINode.Create(this, "two_finger", new Rect(0f, 0f, twoFingerSize.width, twoFingerSize.height), false);
        Vector2 twoFingerHandTapStyleOffset = this.TwoFingerHandTapStyleOffset;
        UIImage.Create(twoFingerHand, "two_finger", new Rect(twoFingerHandTapStyleOffset.x, twoFingerHandTapStyleOffset.y, twoFingerSize.width, twoFingerSize.height), twoFingerStyle, false);
        this.m_TwoFIngerSet = new UIHand.HandSet
        {
            Hand = twoFingerHand,
            Taps = new List<UINode>
            {
                firstTap,
                secondTap
            }
        };
        // Both sets start hidden and off screen until ShowAnnoyingTap is called.
        this.SetActiveHand(this.m_OneFingerSet, false);
        this.SetActiveHand(this.m_TwoFIngerSet, false);
    }
}
