/*
 * A scrolling container that owns one child node, the movable, and moves its Offset in response to
 * touch drags, scroll-wheel input, decaying momentum and springs. OnProcessEvent turns input into
 * offset changes and momentum. LateUpdate runs each frame to advance a running spring, integrate
 * momentum and re-apply bounds when the content rect changes. In Auto and AutoConstraint modes,
 * releasing, coasting, resizing and scrolling all end in Recenter, which springs the nearest child
 * to the viewport center. Every offset change goes through UpdateOffset, which pairs OnBegin with
 * a later OnFinish through m_Fired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIDraggable : UINode {
    public delegate void FinishEventHalder(bool _Instant);
    /// <summary>
    /// _Scrolled is true only for the free scroll-wheel path in OnProcessEvent, which is the only
    /// caller passing it to UpdateOffset.
    /// </summary>
    public delegate void UpdateEventHandler(bool _Instant, bool _Scrolled);
    public delegate void BeginEventHandler(bool _Instant);

    /// <summary>
    /// With MomentumAndSpring, bounds corrections after release are animated through Spring. With
    /// any other value, the content is clamped instantly while dragging and RestrictWithinBounds
    /// applies corrections directly.
    /// </summary>
    public enum DragEffect {
        None,
        Momentum,
        MomentumAndSpring,
    }

    /// <summary>
    /// Auto and AutoConstraint recenter on the nearest child after release, momentum and resize.
    /// Constraint always adds a bounds correction in Recenter, and AutoConstraint adds it only when
    /// the content is wider than the viewport.
    /// </summary>
    public enum DraggableBehavior {
        None,
        Auto,
        Constraint,
        AutoConstraint
    }


    /// <summary>
    /// Offsets with a smaller magnitude count as no movement. This is also the lowest completion
    /// threshold a spring may get.
    /// </summary>
    private const float MOVEMENT_TRESHOLD = 0.001f;
    /// <summary>
    /// Scaled distance a press must travel before it becomes a drag, so taps do not move the
    /// content.
    /// </summary>
    private const float MIN_MOVEMENT_OFFSET = 3.0f;
    /// <summary>
    /// Scroll-wheel step on the normalized m_ScrollTarget, per unit of wheel delta, before it is
    /// divided by the active child count.
    /// </summary>
    private const float SCROLL_WHEEL_SPEED_FOR_RECENTER = 0.001f;

    /// <summary>
    /// Last RectInLCS seen for the movable. It starts as an inverted min/max rect, so the first
    /// LateUpdate always sees a change and restricts.
    /// </summary>
    private Rect m_MovableRect;
    /// <summary>
    /// Bounding box of the centers of active children in the movable's space, rebuilt by
    /// UpdateRects.
    /// </summary>
    private Rect m_OriginsRect;
    /// <summary>
    /// Number of active children counted by UpdateRects. Scroll-target logic only runs when it is
    /// above 1.
    /// </summary>
    private int m_ChildsNum;

    private UINode m_Movable;
    /// <summary>
    /// Velocity built up while dragging. LateUpdate decays it and turns it into offset after
    /// release.
    /// </summary>
    private Vector2 m_Momentum = Vector2.zero;
    /// <summary>
    /// Local position of the press, compared with later moves against MIN_MOVEMENT_OFFSET.
    /// </summary>
    private Vector2 m_TouchPos = Vector2.zero;
    private UINode m_Target;

    /// <summary>
    /// True after OnBegin fired and before the matching OnFinish, so each event fires once per
    /// movement.
    /// </summary>
    private bool m_Fired;
    /// <summary>
    /// Set once the press has passed MIN_MOVEMENT_OFFSET. Only then do TouchMove events move the
    /// content.
    /// </summary>
    private bool m_Moving;
    private bool m_Pressed;
    private float m_Scroll;

    private bool m_Spring;
    private float m_LastChangeTime;
    /// <summary>
    /// Position of the current target among the child centers, projected on m_Scale, that the
    /// scroll wheel moves in Auto modes.
    /// </summary>
    private float m_ScrollTarget;

    private bool m_Restrict = true;
    private DragEffect m_DragEffect = DragEffect.MomentumAndSpring;
    /// <summary>
    /// Per-axis multiplier for drag, scroll and recenter movement. A zero component freezes that
    /// axis.
    /// </summary>
    private Vector2 m_Scale = Vector2.one;

    private float m_MomentumAmount = 110.0f;

    /// <summary>
    /// Absolute offset the running spring moves toward.
    /// </summary>
    private Vector2 m_SpringTarget = Vector2.zero;
    private float m_SpringStrength = 10.0f;
    private DraggableBehavior m_Behavior;
    /// <summary>
    /// Zero means "not computed yet": UpdateSpring derives it on its next run.
    /// </summary>
    private float m_SpringThreshold;

    /// <summary>
    /// When true, touch and scroll input is ignored, but springs and momentum already running
    /// continue.
    /// </summary>
    private bool m_Lock;
    /// <summary>
    /// When true, UpdateSizes shifts the content vertically as this node's height changes.
    /// </summary>
    private bool m_CanMoveWithRect = true;

    private float m_RecenterSprintForce = 8.0f;

    public UIDraggable() {
    }

    public static UIDraggable Create(UINode _Group, string _ID, Rect _Rect, Vector2 _Scale, DraggableBehavior _Behavior) {
        var draggable = UITools.CreateObject<UIDraggable>(_Group, _ID);

        draggable.Create(_Rect, _Scale, _Behavior);

        return draggable;
    }

    public event FinishEventHalder OnFinish;
    public event BeginEventHandler OnBegin;
    public event UpdateEventHandler OnUpdate;

    public bool Restrict {
        get {
            return m_Restrict;
        }
        set {
            m_Restrict = value;
        }
    }

    public DragEffect Effect {
        get {
            return m_DragEffect;
        }
        set {
            m_DragEffect = value;
        }
    }

    public DraggableBehavior Behaviour {
        get {
            return m_Behavior;
        }
        set {
            m_Behavior = value;
        }
    }

    public float RecenterSpringForce {
        get {
            return m_RecenterSprintForce;
        }
        set {
            m_RecenterSprintForce = value;
        }
    }

    public bool Lock {
        get {
            return m_Lock;
        }
        set {
            m_Lock = value;
        }
    }

    public bool CanMoveWithRect {
        get {
            return m_CanMoveWithRect;
        }
        set {
            m_CanMoveWithRect = value;
        }
    }

    public bool Pressed {
        get {
            return m_Pressed;
        }
        // Assigns only on a real change and refreshes supported events, because SupportEvents
        // depends on Pressed.
        private set {
            if(m_Pressed == value) {
                return;
            }

            m_Pressed = value;
            InvalidateSupportEvents();
        }
    }

    public float LastChangeTime {
        get {
            return m_LastChangeTime;
        }

        set {
            m_LastChangeTime = value;
        }
    }

    public UINode Target {
        get {
            return m_Target;
        }
    }

    /// <summary>
    /// Passed to UITools.SpringDampen each frame along with the momentum.
    /// </summary>
    public Vector2 DefaultVelocity {
        get;
        set;
    }

    public UINode Movable {
        get {
            return m_Movable;
        }

        // The new movable must be a direct child transform of this node. The previous movable
        // loses its size handler and is removed. The rect cache is inverted so the next LateUpdate
        // restricts again.
        set {
            if(ExtensionUINode.IsEqual(m_Movable, value)) {
                return;
            }

            if(ExtensionUINode.IsNULL(value) || value.transform.parent != transform) {
                Print.LogError("Linked movable node must be child as this draggable node");
                return;
            }

            if(ExtensionUINode.IsNotNULL(m_Movable)) {
                m_Movable.OnChangeSize -= UpdateRects;
                m_Movable.Remove();
            }

            m_Movable = value;
            m_Movable.OnChangeSize += UpdateRects;
            m_Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;

            m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
            m_LastChangeTime = Time.time;

            m_Movable.EnableAttribute(UIAttributeMoving.ID);

            UpdateRects();
        }
    }

    public override UIEventType SupportEvents {
        get {
            // TouchUp and TouchMove are requested only while pressed, so a drag receives moves
            // without every hover reaching this node.
            UIEventType result = base.SupportEvents | UIEventType.TouchDown | UIEventType.Scroll;

            if(Pressed) {
                result |= UIEventType.TouchUp | UIEventType.TouchMove;
            }

            return result;
        }
    }

    public bool IsSpring {
        get {
            return m_Spring;
        }
    }

    /// <summary>
    /// Builds a zero-sized child named "movable" to hold the content. Its size changes rebuild the
    /// child-center rect through UpdateRects.
    /// </summary>
    public void Create(Rect _Rect, Vector2 _Scale, DraggableBehavior _Behavior) {
        base.Create(_Rect);

        m_Scale = _Scale;
        m_Behavior = _Behavior;
        m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

        m_Movable = UINode.Create(this, "movable", new Rect(0.0f, 0.0f, 0.0f, 0.0f));

        m_Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_Movable.OnChangeSize += UpdateRects;
        m_Movable.EnableAttribute(UIAttributeMoving.ID);
    }

    /// <summary>
    /// Halts all motion where it is without moving the content. No OnFinish is fired, so m_Fired
    /// keeps its value.
    /// </summary>
    public void Stop() {
        Pressed = false;
        m_Momentum = Vector2.zero;
        m_Scroll = 0.0f;
        m_LastChangeTime = Time.time;
        m_Moving = false;
        m_Spring = false;
    }

    /// <summary>
    /// Removes all content children, refits the movable to its children's bounds, then clears
    /// motion state.
    /// </summary>
    public void Reset() {
        m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

        m_Movable.RemoveAllNodes();
        m_Movable.ApplyBoundChildRectToSelf();

        ResetMoves();
    }

    public void ResetMoves() {
        // Snaps the offset to zero instantly, which may fire OnUpdate and OnBegin. The OnFinish at
        // the end closes that movement.
        UpdateOffset(Vector2.zero, true);

        Pressed = false;
        m_Moving = false;
        m_Momentum = Vector2.zero;
        m_Scroll = 0.0f;
        m_Spring = false;
        m_LastChangeTime = Time.time;
        m_Target = null;
        // Restores the same defaults that the fields are declared with.
        m_MomentumAmount = 110.0f;
        m_SpringTarget = Vector2.zero;
        m_SpringStrength = 10.0f;
        m_SpringThreshold = 0.0f;

        FireFinishEvent(true);
    }

    public void Recenter(bool _Instant) {
        // Picks the child nearest the viewport center at the current offset, biased by momentum
        // when not pressed.
        Recenter(GetClosestChild(), _Instant);
    }

    public void Recenter(int _Index, bool _Instant = false) {
        List<UINode> childs = m_Movable.GetChilds();
        // An out-of-range index, including -1, falls back to the nearest child.
        UINode target = _Index >= 0 && _Index < childs.Count ? childs[_Index] : GetClosestChild();

        Recenter(target, _Instant);
    }

    /// <summary>
    /// Stops all motion, then moves the content so the target's center meets the viewport center.
    /// The move is applied at once with OnFinish, or sprung at RecenterSpringForce. A null target
    /// clears m_Target and m_ScrollTarget without moving.
    /// </summary>
    public void Recenter(UINode _Closest, bool _Instant) {
        if(ExtensionUINode.IsNotNULL(_Closest)) {
            Pressed = false;
            m_Target = _Closest;
            m_Momentum = Vector2.zero;
            m_Scroll = 0.0f;
            m_Spring = false;
            m_LastChangeTime = Time.time;
            m_Moving = false;
            m_MovableRect = m_Movable.RectInLCS;

            Vector2 offset = OffsetToTarget(_Closest);

            // CalculateConstrainOffset is evaluated with the planned offset, so the correction
            // applies to where the content will end up.
            if(m_Behavior == DraggableBehavior.Constraint || (m_Behavior == DraggableBehavior.AutoConstraint && m_MovableRect.width > RectInLCS.width)) {
                Vector2 constrainOffset = CalculateConstrainOffset(offset);

                if(m_Scale.x == 0.0f) {
                    constrainOffset.x = 0.0f;
                }

                if(m_Scale.y == 0.0f) {
                    constrainOffset.y = 0.0f;
                }

                offset += constrainOffset;
            }

            if(_Instant) {
                UpdateOffset(m_Movable.Offset + offset, true);
                FireFinishEvent(true);
            } else {
                Spring(offset, RecenterSpringForce);
            }

            // The target center, taken relative to the child-centers rect and scaled by its
            // GetSafeInvSize, is projected on m_Scale. The scroll handler maps it back with
            // GetSize, so both stay in the same units. With one child or none it is 0.
            m_ScrollTarget = m_ChildsNum > 1 ? Vector2.Dot(Vector2.Scale(_Closest.Rect.center - m_OriginsRect.GetMin(), m_OriginsRect.GetSafeInvSize()), m_Scale) : 0.0f;
        } else {
            m_Target = null;
            m_ScrollTarget = 0.0f;
        }
    }

    //--- Selector in the reference system of the Movable
    public UINode GetClosestChild(Func<UINode, bool> _Selector = null) {
        // Measures at the movable's current offset.
        return GetClosestChild(m_Movable.Offset, _Selector);
    }

    /// <summary>
    /// Aligns max edges when the content overhangs the viewport's max edge or is larger than the
    /// viewport, otherwise aligns min edges. Example: viewport 0..100 and content 0..300 give
    /// offset.x -200, while content 0..60 gives 0.
    /// </summary>
    public void MoveToEnd(bool _Instant = false) {
        Rect movableRect = m_Movable.Rect;

        Vector2 rectMax = new Vector2(movableRect.xMax, movableRect.yMax);
        Vector2 boundRectMax = new Vector2(RectInLCS.xMax, RectInLCS.yMax);

        Vector2 rectMin = new Vector2(movableRect.xMin, movableRect.yMin);
        Vector2 boundRectMin = new Vector2(RectInLCS.xMin, RectInLCS.yMin);

        Vector2 offset = Vector2.zero;

        if(rectMax.x > boundRectMax.x) {
            offset.x = boundRectMax.x - rectMax.x;
        } else {
            offset.x = movableRect.width > RectInLCS.width ? boundRectMax.x - rectMax.x : boundRectMin.x - rectMin.x;
        }

        if(rectMax.y > boundRectMax.y) {
            offset.y = boundRectMax.y - rectMax.y;
        } else {
            offset.y = movableRect.height > RectInLCS.height ? boundRectMax.y - rectMax.y : boundRectMin.y - rectMin.y;
        }

        if(offset.magnitude > MOVEMENT_TRESHOLD) {
            Pressed = false;
            m_MovableRect = m_Movable.RectInLCS;
            m_Target = null;
            m_Momentum = Vector2.zero;
            m_Scroll = 0.0f;
            m_Spring = false;
            m_LastChangeTime = Time.time;
            m_Moving = false;

            if(_Instant) {
                UpdateOffset(m_Movable.Offset + offset, true);
                m_Momentum = Vector2.zero;
                m_Scroll = 0.0f;
                FireFinishEvent(true);
            } else {
                // Uses the same fixed strength as bounds restriction, not RecenterSpringForce.
                Spring(offset, 13.0f);
            }
        }
    }

    public void MoveBy(Vector2 _Movement, bool _Instant = false) {
        // Moves smaller than a pixel on both axes are dropped without touching any state.
        if(Mathf.Abs(_Movement.x) < UICamera.pixelSize && Mathf.Abs(_Movement.y) < UICamera.pixelSize) {
            return;
        }

        Pressed = false;
        m_Momentum = Vector2.zero;
        m_Scroll = 0.0f;
        m_Spring = false;
        m_LastChangeTime = Time.time;
        m_Moving = false;
        m_MovableRect = m_Movable.RectInLCS;
        m_Target = null;

        if(_Movement.magnitude > MOVEMENT_TRESHOLD) {
            if(_Instant) {
                UpdateOffset(m_Movable.Offset + _Movement, true);
                FireFinishEvent(true);
            } else {
                Spring(_Movement, RecenterSpringForce);
            }
        }
    }

    /// <summary>
    /// Scrolls only enough to bring the child fully into view, without centering it.
    /// </summary>
    public void MoveTo(UINode _Closest, bool _Instant = false) {
        if(ExtensionUINode.IsNotNULL(_Closest)) {
            Vector2 movement = OffsetToTarget(_Closest, false);

            MoveBy(movement, _Instant);
            // Set after MoveBy, which clears m_Target.
            m_Target = _Closest;
        } else {
            m_Target = null;
        }
    }

    public bool IsVisible(UINode _Child) {
        // Any overlap in world space counts as visible, even partial.
        return RectInWCS.Overlaps(_Child.RectInWCS);
    }

    /// <summary>
    /// Turns the target's rect into movable space by adding the positions of each node from the
    /// target up to, but excluding, the movable. Example: a child at (10,20) inside a group at
    /// (100,0) gives (110,20). A target that is not under the movable logs an error and yields
    /// zero.
    /// </summary>
    public Vector2 OffsetToTarget(UINode _Target, bool _Center = true) {
        UINode child = _Target;

        if(ExtensionUINode.IsNULL(child)) {
            return Vector2.zero;
        }

        Rect rect = _Target.Rect;
        rect.x = 0;
        rect.y = 0;

        do {
            rect = new Rect(rect.x + child.Rect.x, rect.y + child.Rect.y, rect.width, rect.height);
            child = child.Parent;
        }  while (ExtensionUINode.IsNotEqual(child, m_Movable) && ExtensionUINode.IsNotNULL(child));

        if(ExtensionUINode.IsNULL(child)) {
            Print.LogError("UIDraggable.MoveTo can only be called to childs of the movable!");
            return Vector2.zero;
        }

        return OffsetToTarget(rect, _Center);
    }

    public Vector2 OffsetToTarget(Rect _TargetRect, bool _Center) {
        // Example: viewport center x 50, offset -100 and target center 300 give a content center
        // of 200, so the movement is -150.
        if(_Center) {
            Vector2 rectCenter = m_Movable.Offset + _TargetRect.center;
            Vector2 boundRectCenter = RectInLCS.center;
            Vector2 movement = boundRectCenter - rectCenter;

            if(m_Scale.x == 0.0f) {
                movement.x = 0.0f;
            }

            if(m_Scale.y == 0.0f) {
                movement.y = 0.0f;
            }

            return movement;
        }

        // Minimal move. A target smaller than the viewport gets its overflowing edge pulled
        // inside, and the min edge wins if both overflow. A target at least viewport-sized has its
        // min edge aligned. Example: viewport 0..100 and target 120..160 at offset 0 give -60.
        Vector2 offset = m_Movable.Offset;

        Vector2 rectMax = new Vector2(_TargetRect.xMax + offset.x, _TargetRect.yMax + offset.y);
        Vector2 rectMin = new Vector2(_TargetRect.xMin + offset.x, _TargetRect.yMin + offset.y);

        Vector2 boundRectMax = new Vector2(RectInLCS.xMax, RectInLCS.yMax);
        Vector2 boundRectMin = new Vector2(RectInLCS.xMin, RectInLCS.yMin);

        Vector2 result = Vector2.zero;

        if(_TargetRect.width < RectInLCS.width) {
            if(rectMax.x > boundRectMax.x) {
                result.x = boundRectMax.x - rectMax.x;
            }

            if(rectMin.x < boundRectMin.x) {
                result.x = boundRectMin.x - rectMin.x;
            }
        } else {
            result.x = boundRectMin.x - rectMin.x;
        }

        if(_TargetRect.height < RectInLCS.height) {
            if(rectMax.y > boundRectMax.y) {
                result.y = boundRectMax.y - rectMax.y;
            }

            if(rectMin.y < boundRectMin.y) {
                result.y = boundRectMin.y - rectMin.y;
            }
        } else {
            result.y = boundRectMin.y - rectMin.y;
        }

        return result;
    }

    /// <summary>
    /// Shifts the offset and the spring target together, so a running spring keeps its destination
    /// relative to the content. OnUpdate and OnBegin are not raised.
    /// </summary>
    public void UpdateOffsetWithSpringTarget(Vector2 _Delta, bool _FireEvents = false) {
        if(ExtensionUINode.IsNotNULL(m_Movable)) {
            m_Movable.Offset += _Delta;
            m_SpringTarget += _Delta;

            if(_FireEvents) {
                Print.LogError("It is not implement");
            }
        }
    }

    /// <summary>
    /// Returns whether a correction beyond MOVEMENT_TRESHOLD was needed. A non-instant call with
    /// MomentumAndSpring springs at strength 13. Otherwise the correction is applied directly and
    /// momentum is dropped.
    /// </summary>
    public bool RestrictWithinBounds(bool _Instant = false) {
        Vector2 constraint = CalculateConstrainOffset();

        if(constraint.magnitude > MOVEMENT_TRESHOLD) {
            if(!_Instant && m_DragEffect == DragEffect.MomentumAndSpring) {
                Spring(constraint, 13.0f);
            } else {
                UpdateOffset(m_Movable.Offset + constraint, _Instant);
                m_Momentum = Vector2.zero;
                m_Scroll = 0.0f;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Per-frame order: re-restrict if the movable rect changed, step any spring, then apply
    /// momentum. The momentum branch returns early after moving.
    /// </summary>
    public void LateUpdate() {
        if(ExtensionUINode.IsNULL(m_Movable)) {
            return;
        }

        if(m_Movable.RectInLCS != m_MovableRect) {
            m_MovableRect = m_Movable.RectInLCS;

            if(!Pressed && m_Restrict) {
                RestrictWithinBounds(false);
            }
        }

        if(m_Spring) {
            UpdateSpring(Time.deltaTime);
        }

        if(!Pressed) {
            m_Momentum -= m_Scale * (m_Scroll * 0.05f);

            if(m_Momentum.magnitude > 0.0001f) {
                m_Scroll = UITools.SpringLerp(m_Scroll, 0.0f, 20.0f, Time.deltaTime);
                // SpringDampen decays m_Momentum in place, and the value it returns is used as
                // this frame's displacement.
                Vector2 offset = UITools.SpringDampen(ref m_Momentum, 9.0f, Time.deltaTime, DefaultVelocity);

                UpdateOffset(m_Movable.Offset + offset, false);

                if(m_Restrict) {
                    RestrictWithinBounds(false);
                }

                if(m_Behavior == DraggableBehavior.Auto || m_Behavior == DraggableBehavior.AutoConstraint) {
                    // Recenter clears m_Momentum, so in Auto modes coasting lasts one frame. It
                    // then becomes a spring toward the child nearest the momentum-projected
                    // center.
                    Recenter(false);
                }

                return;
            } else {
                m_Scroll = 0.0f;
                m_Momentum = Vector2.zero;
            }
        } else {
            m_Scroll = 0.0f;
            m_LastChangeTime = Time.time;
        }

        // The result is discarded here. While pressed, this keeps decaying the drag momentum, so
        // the momentum left at release reflects recent drag speed.
        UITools.SpringDampen(ref m_Momentum, 9.0f, Time.deltaTime, DefaultVelocity);
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        if(ExtensionUINode.IsNotNULL(m_Movable)) {
            // Unsubscribes so the movable no longer calls UpdateRects on this destroyed node.
            m_Movable.OnChangeSize -= UpdateRects;
        }
    }

    protected override void DoDisable() {
        base.DoDisable();

        // Drops the press so a disabled node stops requesting TouchUp and TouchMove.
        Pressed = false;
    }

    public override void OnProcessEvent(UIEvent _Event) {
        // TouchDown is handled before the base call, so press state is already set when base
        // processing runs. Other events are handled after it.
        if(ExtensionUINode.IsNotNULL(m_Movable) && !m_Lock && _Event.Type == UIEventType.TouchDown) {
            Vector2 relPos = _Event.GetLocalPosition(this.transform);

            // Only presses inside the area built from TouchOffset and RectInLCS start a press.
            if(TouchOffset.Add(RectInLCS).Contains(relPos)) {
                Pressed = true;
                m_Momentum = Vector2.zero;
                m_Scroll = 0.0f;
                m_Spring = false;
                m_LastChangeTime = Time.time;
                m_TouchPos = relPos;
                m_Moving = false;
            }
        }

        base.OnProcessEvent(_Event);

        if(ExtensionUINode.IsNotNULL(m_Movable) && !m_Lock) {
            if(_Event.Type == UIEventType.TouchUp && Pressed) {
                Pressed = false;
                m_LastChangeTime = Time.time;
                m_Moving = false;

                // Only spring mode corrects on release, because the other effects were already
                // clamped during the drag.
                if(m_Restrict && m_DragEffect == DragEffect.MomentumAndSpring) {
                    RestrictWithinBounds(false);
                }

                if(m_Behavior == DraggableBehavior.Auto || m_Behavior == DraggableBehavior.AutoConstraint) {
                    Recenter(false);
                }
            }

            // Example: with scale (1,0), a finger move of (2,5) scales to (2,0), magnitude 2, so
            // no drag starts, and vertical motion never counts.
            if(_Event.Type == UIEventType.TouchMove && !m_Moving && Pressed) {
                Vector2 relPos = _Event.GetLocalPosition(this.transform);
                Vector2 diff = relPos - m_TouchPos;

                diff.Scale(m_Scale);

                if(diff.magnitude > MIN_MOVEMENT_OFFSET) {
                    m_Moving = true;
                }
            }

            if(_Event.Type == UIEventType.TouchMove && m_Moving && Pressed) {
                Vector2 delta = _Event.GetLocalDelta(this.transform);

                delta.Scale(m_Scale);

                if(delta.magnitude > 0) {
                    // Claims hot control while content actually moves.
                    UIRender.HotControl = UniqueID;
                }

                // Blends 30% toward momentum plus 1.1 times the delta. Example: momentum 0 and
                // delta 10 give 3.3.
                m_Momentum = Vector2.Lerp(m_Momentum, m_Momentum + delta * (0.01f * m_MomentumAmount), 0.3f);

                Vector3 constraint = CalculateConstrainOffset();

                constraint.Scale(m_Scale);

                // Rubber band: past the bounds by more than one unit, the content follows the
                // finger at half speed and momentum is halved.
                if(m_Restrict && constraint.magnitude > 1.0f) {
                    UpdateOffset(m_Movable.Offset + (delta * 0.5f), false);
                    m_Momentum *= 0.5f;
                } else {
                    UpdateOffset(m_Movable.Offset + delta, false);
                }

                // Without spring recovery, the content is clamped instantly on each move.
                if (m_Restrict && m_DragEffect != DragEffect.MomentumAndSpring) {
                    RestrictWithinBounds(true);
                }
            }

            if(_Event.Type == UIEventType.Scroll) {
                // Only wheel events over this node's world rect are handled, and they cancel an
                // ongoing press.
                if(RectInWCS.Contains(_Event.Position)) {
                    if(Pressed) {
                        Pressed = false;
                        m_Moving = false;
                        m_LastChangeTime = Time.time;
                    }

                    Vector2 delta = _Event.GetLocalDelta(this.transform);
                    // Folds both wheel axes into one signed value.
                    float change = delta.x - delta.y;

                    if(m_Behavior == DraggableBehavior.Auto || m_Behavior == DraggableBehavior.AutoConstraint) {
                        if(m_ChildsNum > 1) {
                            // Example: 4 children and change 100 lower the target by 0.001*100/4 =
                            // 0.025. The target is clamped to 0..1 when restricted.
                            m_ScrollTarget = m_ScrollTarget - SCROLL_WHEEL_SPEED_FOR_RECENTER * change / m_ChildsNum;

                            if (m_Restrict) {
                                m_ScrollTarget = Mathf.Clamp01(m_ScrollTarget);
                            }

                            UINode prev = GetClosestChild(m_Movable.Offset);
                            // Finds the child nearest the offset the target value maps to. A
                            // recenter starts only when that child differs from the current
                            // nearest one, so small wheel steps accumulate.
                            UINode closest = GetClosestChild(RectInLCS.center - m_OriginsRect.GetMin() - Vector2.Scale(m_OriginsRect.GetSize() * m_ScrollTarget, m_Scale));

                            if(ExtensionUINode.IsNotEqual(prev, closest)) {
                                Recenter(closest, false);
                            }
                        }
                    } else {
                        m_Momentum = Vector2.zero;
                        m_Scroll = 0.0f;
                        m_Spring = false;
                        // Free scroll moves the content directly, with OnUpdate reporting
                        // _Scrolled as true.
                        UpdateOffset(m_Movable.Offset + m_Scale * change, false, true);

                        if(m_Restrict) {
                            RestrictWithinBounds(true);
                        }
                    }

                    UseEvent(_Event);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the content's vertical placement sensible when this node's height changes. The spring
    /// target is shifted too, so a running spring stays consistent. Afterwards bounds and
    /// recentering are re-applied unless pressed.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New) {
        base.UpdateSizes(_Prev, _New);

        if(ExtensionUINode.IsNotNULL(m_Movable)) {
            if(m_CanMoveWithRect) {
                float prevHeight = _Prev.height;
                float newHeight = _New.height;

                // Shrink example: previous height 200, new 150 and content yMax 180 give under1
                // false and under2 true, so the content moves by -30. A yMax already past 200
                // would move it by the full -50.
                if(newHeight < prevHeight) {
                    bool under1 = m_Movable.Rect.yMax > prevHeight;
                    bool under2 = m_Movable.Rect.yMax > newHeight;

                    if(under2) {
                        Vector2 movement = Vector2.zero;

                        if(under1) {
                            movement.y = newHeight - prevHeight;
                        } else {
                            movement.y = newHeight - m_Movable.Rect.yMax;
                        }

                        m_SpringTarget += movement;
                        m_Movable.Offset += movement;
                    }
                } else if(newHeight > prevHeight) {
                    // Growth moves the content down by at most how far it sits above the top.
                    // Example: yMin -40 with 100 extra height moves it by 40.
                    float maxMovement = Mathf.Max(0.0f - m_Movable.Rect.yMin, 0.0f);
                    Vector2 movement = new Vector2(0.0f, Mathf.Min(maxMovement, newHeight - prevHeight));

                    m_SpringTarget += movement;
                    m_Movable.Offset += movement;
                }
            }

            if(!Pressed) {
                if(m_Restrict) {
                    RestrictWithinBounds(false);
                }

                if(m_Behavior == DraggableBehavior.Auto || m_Behavior == DraggableBehavior.AutoConstraint) {
                    Recenter(false);
                }
            }
        }
    }

    /// <summary>
    /// Compares squared distances from each active child's center, shifted by _Offset, to the
    /// viewport center. When not pressed, that center is moved against the momentum by 11 times it.
    /// Ties keep the earlier child, and the result is null if no active child passes _Selector.
    /// </summary>
    UINode GetClosestChild(Vector2 _Offset, Func<UINode, bool> _Selector = null) {
        if(_Selector == null) {
            _Selector = (node) => { return true; };
        }

        Vector2 center = RectInLCS.center;

        if(!Pressed) {
            center = center - m_Momentum * (m_MomentumAmount * 0.1f);
        }

        float minDist = float.MaxValue;
        UINode closest = null;
        List<UINode> childs = m_Movable.GetChilds();

        foreach(var child in childs) {
            if(!child.IsActiveSelf) {
                continue;
            }

            float dist = Vector2.SqrMagnitude(_Offset + child.Rect.center - center);

            // The selector is called only for children closer than the best so far.
            if(dist < minDist && _Selector(child)) {
                minDist = dist;
                closest = child;
            }
        }

        return closest;
    }

    /// <summary>
    /// Fires OnBegin only for the first offset change since the last finish.
    /// </summary>
    void FireBeginEvent(bool _Instant) {
        if(!m_Fired && OnBegin != null) {
            OnBegin(_Instant);
        }

        m_Fired = true;
    }

    /// <summary>
    /// Fires OnFinish only if a begin is open, then closes it in any case.
    /// </summary>
    void FireFinishEvent(bool _Instant) {
        if(m_Fired && OnFinish != null) {
            OnFinish(_Instant);
        }

        m_Fired = false;
    }

    /// <summary>
    /// LastChangeTime is updated even when nothing moved. OnUpdate and OnBegin fire only when the
    /// offset really changed, OnUpdate first.
    /// </summary>
    void UpdateOffset(Vector2 _Offset, bool _Instant, bool _Scrolled = false) {
        var offsetChanged = m_Movable.Offset != _Offset;

        m_Movable.Offset = _Offset;
        m_LastChangeTime = Time.time;

        if(offsetChanged && OnUpdate != null) {
            OnUpdate(_Instant, _Scrolled);
        }

        if(offsetChanged) {
            FireBeginEvent(_Instant);
        }
    }

    void UpdateSpring(float _Delta) {
        // An infinite offset or target ends the spring without moving and without OnFinish.
        if(float.IsInfinity(m_Movable.Offset.x) || float.IsInfinity(m_Movable.Offset.y) || float.IsInfinity(m_SpringTarget.x) || float.IsInfinity(m_SpringTarget.y) || float.IsNegativeInfinity(m_Movable.Offset.x) || float.IsNegativeInfinity(m_Movable.Offset.y) || float.IsNegativeInfinity(m_SpringTarget.x) || float.IsNegativeInfinity(m_SpringTarget.y)) {
            m_Spring = false;
            return;
        }

        bool complete = false;

        if(m_SpringThreshold == 0.0f) {
            // Computed once per spring as 0.5% of the remaining distance, but at least
            // MOVEMENT_TRESHOLD. Example: a distance of 200 gives 1.
            m_SpringThreshold = (m_SpringTarget - m_Movable.Offset).magnitude * 0.005f;

            if(m_SpringThreshold < MOVEMENT_TRESHOLD) {
                m_SpringThreshold = MOVEMENT_TRESHOLD;
            }
        }

        Vector2 val = UITools.SpringLerp(m_Movable.Offset, m_SpringTarget, m_SpringStrength, _Delta);

        // Once within the threshold, the spring snaps exactly onto the target and fires OnFinish
        // after the final update.
        if(m_SpringThreshold >= ((Vector3)(val - m_SpringTarget)).magnitude) {
            val = m_SpringTarget;
            m_Spring = false;
            complete = true;
        }

        UpdateOffset(val, false);

        if(complete) {
            FireFinishEvent(false);
        }
    }

    Vector2 CalculateConstrainOffset() {
        return CalculateConstrainOffset(Vector2.zero);
    }

    /// <summary>
    /// _TargetOffset tests a planned move without applying it. In Auto mode, and in AutoConstraint
    /// with content narrower than this node, the child-centers rect at the current offset is
    /// constrained against the viewport center. Otherwise the content rect is constrained against
    /// the viewport through UITools.ConstrainRect.
    /// </summary>
    Vector2 CalculateConstrainOffset(Vector2 _TargetOffset) {
        if(m_Behavior == DraggableBehavior.Auto || (m_Behavior == DraggableBehavior.AutoConstraint && m_Movable.Rect.width < Rect.width)) {
            Rect result = m_OriginsRect;

            result.x += m_Movable.Offset.x + _TargetOffset.x;
            result.y += m_Movable.Offset.y + _TargetOffset.y;

            return UITools.ConstrainRect(result, RectInLCS.center);
        } else {
            float width = RectInLCS.width;
            float height = RectInLCS.height;

            Rect movableRect = new Rect(m_Movable.Rect.position + _TargetOffset, m_Movable.Rect.size);

            Vector2 rectMax = new Vector2(movableRect.x, movableRect.y);
            // The content extent is taken as at least the viewport size, so smaller content is
            // treated as viewport-sized.
            Vector2 rectMin = new Vector2(movableRect.x + Mathf.Max(width, movableRect.width), movableRect.y + Mathf.Max(height, movableRect.height));

            Vector2 boundRectMax = new Vector2(RectInLCS.xMin, RectInLCS.yMin);
            Vector2 boundRectMin = new Vector2(RectInLCS.xMax, RectInLCS.yMax);

            return UITools.ConstrainRect(rectMax, rectMin, boundRectMax, boundRectMin);
        }
    }

    void Spring(Vector2 _Constraint, float _Strength) {
        m_Spring = true;
        // The target is relative to the current offset. Resetting the threshold makes UpdateSpring
        // recompute it for this distance.
        m_SpringTarget = m_Movable.Offset + _Constraint;
        m_SpringStrength = _Strength;
        m_SpringThreshold = 0.0f;
    }

    void UpdateRects() {
        // Seeded with infinities so the first active child sets both corners. Inactive children
        // are skipped for both the count and the rect.
        var minCenter = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        var maxCenter = new Vector2(float.NegativeInfinity, float.NegativeInfinity);

        m_ChildsNum = 0;

        List<UINode> childs = m_Movable.GetChilds();

        foreach(var child in childs) {
            if(!child.IsActiveSelf) {
                continue;
            }

            m_ChildsNum++;

            minCenter = Vector2.Min(minCenter, child.Rect.center);
            maxCenter = Vector2.Max(maxCenter, child.Rect.center);
        }

        m_OriginsRect = new Rect(minCenter.x, minCenter.y, maxCenter.x - minCenter.x, maxCenter.y - minCenter.y);
    }
}
