/*
 * Lays out up to four MultiviewNode views in a 2x2 grid of slot buckets, and switches between two
 * modes: all four quadrants scaled down (slot ALL) or one slot full screen. AttachViewToSlot and
 * DetachViewFromSlot fill m_Views. SwitchToView updates m_Slot and pairs the OnShow/OnHide calls,
 * then RepositionViews computes target positions and scale, which Update animates over
 * VIEW_TRANSITION_TIME. LateUpdate narrows the UI camera culling mask to the current slot's layer.
 * OnProcessEvent maps taps, two-finger gestures and keys to slot changes, and WarningViewSlot
 * queues slots that UpdateWarnings switches to after WARNING_DELAY. Init must run before attaching
 * or switching, because both index the buckets and the lock button that Init creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MultiviewManager : UINode
{
    /// <summary>
    /// Assigned in DoAwake and cleared in DoDestroy, so it is null before the node wakes and after
    /// it is destroyed.
    /// </summary>
    public static MultiviewManager Instance;

    /// <summary>
    /// Written only while in ALL mode, when a touch-down event in its check phase arrives;
    /// PosToSlot maps the position to a quadrant, or to ALL when the touch falls outside the screen
    /// rect.
    /// </summary>
    public MultiviewSlot CheckedSlot
    {
        get;
        private set;
    }

    /// <summary>
    /// Half the gap left when a quadrant is scaled to MultiviewScale instead of exactly 0.5, in
    /// pixels. Example: scale x 0.498 gives 0.5 * (0.5 - 0.498) = 0.001 of the viewport width, so
    /// about 2 px on a 2048-wide viewport.
    /// </summary>
    private UnityEngine.Vector2 MultiviewPadding
    {
        get
        {
            // Reading MultiviewScale also overwrites m_ToScale as a side effect; the Vector3
            // result is narrowed to a Vector2 here, dropping z.
            UnityEngine.Vector2 _res = 0.5f * (0.5f * UnityEngine.Vector3.one - MultiviewScale);
            _res.x *= UICamera.viewPort.width;
            // In HD the top bar is excluded, because the quadrants share only the area below it.
            _res.y *= AppConfig.IS_HD ? UICamera.viewPort.height - TopBarHeight : UICamera.viewPort.height;
            return _res;
        }
    }

    /// <summary>
    /// Raised at the end of every SwitchToView call that gets past its empty-slot and lock checks,
    /// with the new slot.
    /// </summary>
    public event Action<MultiviewSlot>    OnMultiviewChanged;
    /// <summary>
    /// Raised from WarningViewSlot once for each slot entry in m_Views whose view equals the warned
    /// view.
    /// </summary>
    public event Action<MultiviewSlot>    OnMultiviewWarning;
    /// <summary>
    /// Relays the lock button's OnLockedChanged; wired in Init.
    /// </summary>
    public event Action<bool>             OnMultiviewLockedChanged;

    public MultiviewNode CurrentView
    {
        get
        {
            // In ALL mode this goes through GetViewInSlot(ALL), which logs a warning and returns
            // null.
            return GetViewInSlot(m_Slot);
        }
    }

    public MultiviewSlot CurrentSlot
    {
        get
        {
            return m_Slot;
        }
    }

    /// <summary>
    /// Returns the bucket centre in world coordinates; a slot with no bucket (ALL) yields the far
    /// screen corner (UICamera.width, UICamera.height).
    /// </summary>
    public UnityEngine.Vector2 SlotCenter(MultiviewSlot _Slot)
    {
        if (m_SlotBuckets.ContainsKey(_Slot))
            return m_SlotBuckets[_Slot].RectInWCS.center;
        return new UnityEngine.Vector2(UICamera.width, UICamera.height);
    }

    /// <summary>
    /// Classifies a position against a split point that depends on the current slot, using prime
    /// products so each of the four left/right and top/bottom combinations gets a distinct value.
    /// Without multiview every position maps to TOP_LEFT.
    /// </summary>
    public MultiviewSlot GetMultiviewSlot(UnityEngine.Vector2 _Position)
    {
        if (!Account.instance.EnableMultiview)
            return MultiviewSlot.TOP_LEFT;

        float center_x;
        float center_y;

        // When the current slot is TOP_LEFT, the split point is (width, height), so any on-screen
        // position is left of it and above it and maps to TOP_LEFT. The other corner cases push
        // the split to the opposite edges in the same way; only ALL uses the screen centre.
        switch (CurrentSlot)
        {
            case MultiviewSlot.TOP_LEFT:        center_x = UICamera.width; center_y = UICamera.height; break;
            case MultiviewSlot.TOP_RIGHT:       center_x = 0f; center_y = UICamera.height; break;
            case MultiviewSlot.BOTTOM_LEFT:     center_x = UICamera.width; center_y = 0f; break;
            case MultiviewSlot.BOTTOM_RIGHT:    center_x = 0f; center_y = 0f; break;
            default: center_x = UICamera.halfWidth; center_y = UICamera.halfHeight; break;
        }

        const int binary_x1 = 2;
        const int binary_x2 = 3;
        const int binary_x3 = 5;
        const int binary_y1 = 7;
        const int binary_y2 = 11;

        // Example: x left of centre gives 2*3 = 6; y below centre_y then gives 6*7 = 42, which
        // matches the TOP_LEFT case. Right and lower gives 2*5*11 = 110, which matches
        // BOTTOM_RIGHT.
        int binary_x = binary_x1 * (_Position.x < center_x ? binary_x2 : binary_x3);
        int binary_y = binary_x * (_Position.y < center_y ? binary_y1 : binary_y2);
        switch (binary_y)
        {
            case binary_x1 * binary_x2 * binary_y1: return MultiviewSlot.TOP_LEFT;
            case binary_x1 * binary_x3 * binary_y1: return MultiviewSlot.TOP_RIGHT;
            case binary_x1 * binary_x2 * binary_y2: return MultiviewSlot.BOTTOM_LEFT;
            case binary_x1 * binary_x3 * binary_y2: return MultiviewSlot.BOTTOM_RIGHT;
            default: return MultiviewSlot.ALL;
        }
    }

    public void Init()
    {
        // Registers this node as a full-screen render group; DoDestroy unregisters it.
        UIRender.RegisterGroup(this, UICamera.ScreenRect, UIPriority.Normal);
        // Buckets must exist before any AttachViewToSlot, which indexes m_SlotBuckets directly and
        // would throw KeyNotFoundException otherwise.
        InitViewBuckets();
        m_LockButton = UIMultiScreenLockButton.Create(this, "lock_button", RectInLCS);
        m_LockButton.OnLockedChanged += _State =>
        {
            if (OnMultiviewLockedChanged != null)
                OnMultiviewLockedChanged(_State);
        };
    }

    /// <summary>
    /// Detached slots keep their key with a null value, so the array can contain nulls.
    /// </summary>
    public MultiviewNode[] Views
    {
        get
        {
            return m_Views.Values.ToArray();
        }
    }

    public MultiviewNode GetViewInSlot(MultiviewSlot _Slot)
    {
        // ALL is a display mode, not a storage slot, so it never holds a view.
        if (_Slot == MultiviewSlot.ALL)
        {
            Print.LogWarning(string.Format("Can't return view in slot {0}", _Slot));
            return null;
        }

        MultiviewNode _node;
        // TryGetValue leaves _node null when the slot key is absent.
        m_Views.TryGetValue(_Slot, out _node);
        return _node;
    }

    public MultiviewSlot? GetSlotByView(MultiviewNode _View)
    {
        // Matching uses IsEqual rather than reference equality. With no match, FirstOrDefault
        // yields the default pair, which the next line turns into a null slot.
        var _result = m_Views.FirstOrDefault(_Slot => _Slot.Value.IsEqual(_View));
        return _result.Equals(default(KeyValuePair<MultiviewSlot, MultiviewNode>)) ? default(MultiviewSlot?) : _result.Key;
    }

    public UINode GetBucketBySlot(MultiviewSlot _Slot)
    {
        return m_SlotBuckets.ContainsKey(_Slot) ? m_SlotBuckets[_Slot] : null;
    }

    /// <summary>
    /// Falls back to the whole viewport when the node is not attached to any slot.
    /// </summary>
    public UnityEngine.Rect GetBucketRect(MultiviewNode _Node)
    {
        var _slot = GetSlotByView(_Node);
        if (_slot != null)
        {
            if (m_SlotBuckets.ContainsKey((MultiviewSlot)_slot))
                return m_SlotBuckets[(MultiviewSlot)_slot].RectInWCS;
        }

        return UICamera.viewPort;
    }

    /// <summary>
    /// Replaces whatever is in the slot, attaches the view to that slot's bucket, shows it if the
    /// slot is currently visible, sets its render layer, and snaps all views to their current
    /// layout without animation.
    /// </summary>
    public void AttachViewToSlot(MultiviewSlot _Slot, MultiviewNode _View)
    {
        if (_Slot == MultiviewSlot.ALL)
        {
            Print.LogError("Invalid slot");
            return;
        }

        // The previous occupant receives OnHide (if visible) and OnDetachView before the new view
        // is wired in.
        DetachViewFromSlot(_Slot);


        // For a MenuLobby going into a bottom slot, the buckets are relinked when the target
        // bucket's Order is higher than its bottom neighbour's. The target is linked first, then
        // the other bottom bucket, then the two top buckets, and the black lines last.
        if (_View is MenuLobby)
        {
            if (_Slot == MultiviewSlot.BOTTOM_LEFT || _Slot == MultiviewSlot.BOTTOM_RIGHT)
            {
                int _left_order = m_SlotBuckets[MultiviewSlot.BOTTOM_LEFT].Order;
                int _right_order = m_SlotBuckets[MultiviewSlot.BOTTOM_RIGHT].Order;
                if ((_right_order < _left_order && _Slot == MultiviewSlot.BOTTOM_LEFT) || (_left_order < _right_order && _Slot == MultiviewSlot.BOTTOM_RIGHT))
                {
                    foreach (var _item in m_SlotBuckets.Values)
                        m_BucketsNode.UnlinkChild(_item);

                    // The black lines are unlinked and relinked last as well, so they stay after
                    // every bucket among m_BucketsNode's children.
                    m_BucketsNode.UnlinkChild(m_BlackLines);

                    m_BucketsNode.LinkChild(m_SlotBuckets[_Slot]);
                    m_BucketsNode.LinkChild(m_SlotBuckets[_Slot == MultiviewSlot.BOTTOM_LEFT ? MultiviewSlot.BOTTOM_RIGHT : MultiviewSlot.BOTTOM_LEFT]);
                    m_BucketsNode.LinkChild(m_SlotBuckets[MultiviewSlot.TOP_LEFT]);
                    m_BucketsNode.LinkChild(m_SlotBuckets[MultiviewSlot.TOP_RIGHT]);
                    m_BucketsNode.LinkChild(m_BlackLines);

                    Print.Log("Reorder multiview slots");
                }
            }
        }

        // The view is parented under the slot's bucket here; RepositionViews later moves and
        // scales that parent transform.
        _View.OnAttachView(_Slot, m_SlotBuckets[_Slot]);

        // OnShow is called under the same visibility rule DetachViewFromSlot uses for OnHide: the
        // slot is current, or all slots are shown.
        if (_Slot == m_Slot || m_Slot == MultiviewSlot.ALL)
        {
            _View.OnShow();
        }

        // Cancels the screen rect's left/top offset and the top-bar height, so the view content
        // lines up with the bucket's rect.
        _View.Offset = new UnityEngine.Vector2(-UICamera.ScreenRectOffset.left, -UICamera.ScreenRectOffset.top - TopBarHeight);

        m_Views[_Slot] = _View;

        if (Account.instance.EnableMultiview)
        {
            // Enum.GetValues also yields ALL, for which GetViewInSlot logs a warning and returns
            // null, so that entry is skipped.
            var _slots = (MultiviewSlot[])Enum.GetValues(typeof(MultiviewSlot));
            foreach (var _item in _slots)
            {
                var _current_view = GetViewInSlot(_item);
                if (_current_view.IsNotNULL())
                    _current_view.SetLayer(GetLayerBySlot(_item));
            }
        }

        RepositionViews(false);
    }

    /// <summary>
    /// If warnings are pending and the first live warning slot is not the current one, this
    /// backdates the warning phase so UpdateWarnings acts at once. Otherwise it toggles between ALL
    /// and the last single view.
    /// </summary>
    public void SwitchToWarningOrAllView()
    {
        if (m_WarningList.Count > 0)
        {
            var _warning_slot = GetWarningSlot();
            if (_warning_slot != CurrentSlot || !_warning_slot.HasValue)
            {
                // Subtracting WARNING_DELAY makes the elapsed-time check in UpdateWarnings pass on
                // this same call.
                m_WarningPhaseStartTime = UnityEngine.Time.time - WARNING_DELAY;
                UpdateWarnings();
                return;
            }
        }

        SwitchToView(CurrentSlot == MultiviewSlot.ALL ? m_LastSingleView : MultiviewSlot.ALL);
    }

    /// <summary>
    /// Central mode switch. It validates the target, honours the lock, and fires OnHide/OnShow only
    /// for views whose visibility actually changes. It then lays the views out, animated by
    /// default, and raises OnMultiviewChanged.
    /// </summary>
    public void SwitchToView(MultiviewSlot _Slot, bool _Animated = true)
    {
        if (_Slot != MultiviewSlot.ALL && GetViewInSlot(_Slot).IsNULL())
        {
            Print.LogWarning(string.Format("There is no any view in {0} slot", _Slot));
            return;
        }

        // While locked in multiview, a request for a single slot only calls Spell on that slot's
        // bucket; no switch happens.
        if (Account.instance.EnableMultiview && Locked)
        {
            if (m_Slot == MultiviewSlot.ALL && _Slot != MultiviewSlot.ALL)
                m_SlotBuckets[_Slot].Spell();

            return;
        }

        UIKeyboard.instance.Hide();

        // The lock button shows only on HD with multiview enabled, when going to ALL or when
        // staying locked in ALL.
        m_LockButton.Visible = Account.instance.EnableMultiview && AppConfig.IS_HD && (_Slot == MultiviewSlot.ALL || (m_Slot == MultiviewSlot.ALL && Locked));

        var _last_slot = m_Slot;
        m_Slot = _Slot;

        if (_Slot != MultiviewSlot.ALL)
        {//single view

            // Single to single, for example TOP_LEFT to TOP_RIGHT: only the old slot is hidden
            // here and the new slot is shown below.
            if (_last_slot != m_Slot && _last_slot != MultiviewSlot.ALL)
            {
                CallOnHideForViewInSlot(_last_slot);
            }

            // ALL to single: the other three were visible and are hidden. The target was already
            // shown, so it gets no second OnShow.
            if (_last_slot == MultiviewSlot.ALL)
            {
                if (m_Slot != MultiviewSlot.TOP_LEFT)
                    CallOnHideForViewInSlot(MultiviewSlot.TOP_LEFT);
                if (m_Slot != MultiviewSlot.TOP_RIGHT)
                    CallOnHideForViewInSlot(MultiviewSlot.TOP_RIGHT);
                if (m_Slot != MultiviewSlot.BOTTOM_LEFT)
                    CallOnHideForViewInSlot(MultiviewSlot.BOTTOM_LEFT);
                if (m_Slot != MultiviewSlot.BOTTOM_RIGHT)
                    CallOnHideForViewInSlot(MultiviewSlot.BOTTOM_RIGHT);
            }

            var _view = GetViewInSlot(_Slot);

            if (_view.IsNotNULL())
            {
                // Animation runs only when the slot actually changes and multiview is enabled; a
                // repeat switch to the same slot snaps.
                bool _animated = _Animated && Account.instance.EnableMultiview && !(m_Slot == _last_slot);
                ShowSingleView(_animated);

                if (_last_slot != m_Slot && _last_slot != MultiviewSlot.ALL)
                {
                    CallOnShowForViewInSlot(m_Slot);
                }
            }

            // Remembered so Escape or SwitchToWarningOrAllView can return here from ALL.
            m_LastSingleView = _Slot;
        }
        else
        {//multiview

            // Single to ALL: the three slots that were not visible receive OnShow. Empty slots are
            // skipped by CallOnShowForViewInSlot.
            ShowMultiview(_Animated);

            if (_last_slot != MultiviewSlot.TOP_LEFT)
                CallOnShowForViewInSlot(MultiviewSlot.TOP_LEFT);
            if (_last_slot != MultiviewSlot.TOP_RIGHT)
                CallOnShowForViewInSlot(MultiviewSlot.TOP_RIGHT);
            if (_last_slot != MultiviewSlot.BOTTOM_LEFT)
                CallOnShowForViewInSlot(MultiviewSlot.BOTTOM_LEFT);
            if (_last_slot != MultiviewSlot.BOTTOM_RIGHT)
                CallOnShowForViewInSlot(MultiviewSlot.BOTTOM_RIGHT);
        }
       
        if (OnMultiviewChanged != null)
            OnMultiviewChanged(m_Slot);
    }

    /// <summary>
    /// Removes the view from a slot. It calls OnHide only if the view was visible, then
    /// OnDetachView, and leaves the key in m_Views mapped to null.
    /// </summary>
    public void DetachViewFromSlot(MultiviewSlot _Slot)
    {
        if (_Slot == MultiviewSlot.ALL)
        {
            Print.LogError("Invalid slot");
            return;
        }

        var _node = GetViewInSlot(_Slot);
        if (_node.IsNotNULL())
        {
            if (_Slot == m_Slot || m_Slot == MultiviewSlot.ALL)
            {
                _node.OnHide();
            }

            _node.OnDetachView();
            m_Views[_Slot] = null;
        }
    }

    public void DetachAllViews()
    {
        // Iterates a copy so the loop does not enumerate the dictionary that DetachViewFromSlot
        // writes to.
        var _buff = new Dictionary<MultiviewSlot, MultiviewNode>(m_Views);
        foreach (var _item in _buff)
            DetachViewFromSlot(_item.Key);
    }

    /// <summary>
    /// Chooses the default menu set from two settings: whether multiview is enabled, and whether
    /// the app is HD.
    /// </summary>
    public void InstantiateDefaultViews()
    {
        if (Account.instance.EnableMultiview)
        {
            if (AppConfig.IS_HD)
            {
                InstantiateDefaultViewsHDCoroutine();
            }
            else
            {
                InstantiateDefaultViewsSDCoroutine();                
            }
        }
        else
        {
            InstantiateDefaultViewsCoroutine();
        }
    }

    public override UIEventType SupportEvents
    {
        // Adds two-finger tap and swipe, touch down and up, and key input to the base events, so
        // OnProcessEvent receives them.
        get { return base.SupportEvents | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.Input; }
    }

    public bool Locked
    {
        // Reads as unlocked when no lock button exists yet; the setter is then ignored.
        get { return m_LockButton.IsNotNULL() && m_LockButton.ScreenLocked; }
        set
        {
            if (m_LockButton.IsNotNULL())
                m_LockButton.ScreenLocked = value;
        }
    }

    public UIMultiScreenLockButton LockButton
    {
        get { return m_LockButton; }
    }

    /// <summary>
    /// Bit mask covering the four per-slot UI layers assigned in AttachViewToSlot.
    /// </summary>
    public int AllViewsFlags { get { return Layers.GetFlags(Layers.LT_UI, Layers.RT_UI, Layers.LB_UI, Layers.RB_UI); } }
    protected override void DoAwake()
    {
        base.DoAwake();
        Instance = this;
    }
    protected override void DoDestroy()
    {
        base.DoDestroy();
        Instance = null;
        UIRender.UnregisterGroup(this);

        if (UICamera.instance != null)
        {
            // XOR flips the four slot layer bits; after a LateUpdate that left them all set, as in
            // ALL mode or mid-switch, this clears them.
            UICamera.Camera.cullingMask ^= AllViewsFlags;
        }
    }

    /// <summary>
    /// The lock button always sees the event first. Slot navigation then applies only with
    /// multiview enabled and unlocked. Locked multiview handles just Escape, and every path
    /// forwards the event to the base class.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event)
    {
        m_LockButton.ProcessEvent(_Event);

        if (Account.instance.EnableMultiview && !Locked)
        {
            if (m_Slot == MultiviewSlot.ALL)
            {
                switch (_Event.Type)
                {
                    // A combined TouchDown|Check value is the check phase: it records the slot
                    // under the finger. A plain TouchDown arms m_Pressed for the matching TouchUp.
                    case UIEventType.TouchDown | UIEventType.Check:
                    case UIEventType.TouchDown:
                        {
                            if (_Event.IsCheck)
                            {
                                CheckedSlot = PosToSlot(_Event.Position);
                            }
                            else
                            {
                                m_Pressed = true;
                            }

                            // Claiming HotControl lets TouchUp confirm that this node owned the
                            // press before it switches.
                            UIRender.HotControl = UniqueID;
                            UseEvent(_Event);
                            break;
                        }

                    case UIEventType.TouchUp:
                        {
                            // The switch happens only for a press that started on this node;
                            // m_Pressed is cleared in either case.
                            if (UIRender.HotControl == UniqueID && m_Pressed)
                            {
                                SwitchToTouchedView(_Event.Position);
                            }

                            m_Pressed = false;

                            break;
                        }

                    case UIEventType.TwoFingerTap | UIEventType.Check:
                    case UIEventType.TwoFingerTap:
                        {
                            if (_Event.IsCheck)
                            {
                                UIRender.HotControl = UniqueID;                                
                            }
                            else
                            {
                                SwitchToTouchedView(_Event.Position);
                            }

                            UseEvent(_Event);

                            break;
                        }
                    case UIEventType.Input:
                        {
                            // Escape in ALL returns to the last single view.
                            if (_Event.KeyCode == KeyCode.Escape)
                            {
                                SwitchToView(m_LastSingleView);
                                UseEvent(_Event);
                            }
                            break;
                        }
                }
            }
            else
            {
                switch (_Event.Type)
                {
                    // In single view a two-finger swipe moves to the adjacent quadrant; at a grid
                    // edge nothing changes.
                    case UIEventType.TwoFingerSwipe:
                    {
                        SwitchToNeighbourView(_Event.Direction);
                        UseEvent(_Event);
                        break;
                    }

                    case UIEventType.TwoFingerTap | UIEventType.Check:
                    case UIEventType.TwoFingerTap:
                    {
                            if (_Event.IsCheck)
                            {
                                UIRender.HotControl = UniqueID;
                                UseEvent(_Event);
                            }
                            else
                            {
                                // Goes back to ALL only if some other slot holds a view. Otherwise
                                // the tap is consumed without a change, so a lone view stays full
                                // screen.
                                bool _single_view_exist = false;
                                foreach(MultiviewSlot _slot1 in Enum.GetValues(typeof(MultiviewSlot)))
                                {
                                    if ((_slot1 != m_Slot) && GetViewInSlot(_slot1).IsNotNULL())
                                    {
                                        _single_view_exist = true;
                                        break;
                                    }
                                }

                                if (_single_view_exist)
                                {
                                    SwitchToView(MultiviewSlot.ALL);
                                }

                                UseEvent(_Event);
                            }

                            break;
                    }

                    case UIEventType.Input:
                    {                        
                            switch (_Event.KeyCode)
                        {
                            // Each arrow key maps to the opposite swipe direction; for example,
                            // DownArrow reaches the bottom slot through the Up case of
                            // SwitchToNeighbourView.
                            case KeyCode.DownArrow:
                            {
                                SwitchToNeighbourView(UIEventDirection.Up);
                                UseEvent(_Event);
                                break;
                            }

                            case KeyCode.UpArrow:
                            {
                                SwitchToNeighbourView(UIEventDirection.Down);
                                UseEvent(_Event);
                                break;
                            }

                            case KeyCode.LeftArrow:
                            {
                                SwitchToNeighbourView(UIEventDirection.Right);
                                UseEvent(_Event);
                                break;
                            }

                            case KeyCode.RightArrow:
                            {
                                SwitchToNeighbourView(UIEventDirection.Left);
                                UseEvent(_Event);
                                break;
                            }
                        }

                        break;
                    }
                }
            }

            base.OnProcessEvent(_Event);
        }
        else if (Account.instance.EnableMultiview && Locked && _Event.KeyCode == KeyCode.Escape)
        {
            base.OnProcessEvent(_Event);
            if (_Event.Type == UIEventType.Input)
            {
                MenuUtils.TryExitFromApp();
                UseEvent(_Event);
            }
        }
        else
        {
            base.OnProcessEvent(_Event);
        }
    }

    /// <summary>
    /// While switching, it interpolates every view's parent scale and position with the eased
    /// fraction of VIEW_TRANSITION_TIME, then snaps to the targets. UpdateWarnings runs every
    /// frame, switching or not.
    /// </summary>
    void Update()
    {
        if (IsSwitching)
        {
            m_LockButton.Visible = false;

            if (Time.time - m_RepositionStartTime < VIEW_TRANSITION_TIME)
            {
                // Example: 0.15 s after RepositionViews, the fraction is 0.15 / 0.3 = 0.5 before
                // easing; Clamp01 keeps it in [0, 1].
                var _time_scale = EaseFunction.Default.Get(Mathf.Clamp01((Time.time - m_RepositionStartTime) / VIEW_TRANSITION_TIME));
                var _scale = UnityEngine.Vector2.Lerp(m_FromScale, m_ToScale, _time_scale);
                foreach (var _item in m_Views)
                {
                    var _slot_value = _item.Value;

                    if (_slot_value.IsNotNULL())
                    {
                        _slot_value.transform.parent.localScale = _slot_value.transform.parent.localScale.SetXY(_scale);

                        // m_FromPositions and m_ToPositions were filled for every non-null view by
                        // RepositionViews, so these lookups find the key as long as m_Views has
                        // not gained a view since then.
                        var _slot_pos = UnityEngine.Vector2.Lerp(m_FromPositions[_item.Key], m_ToPositions[_item.Key], _time_scale);
                        _slot_value.transform.parent.localPosition = _slot_value.transform.parent.localPosition.SetXY(_slot_pos);
                    }
                }
            }
            else
            {
                // Clearing IsSwitching also clears IgnoreEvents, so input is accepted again.
                IsSwitching = false;
                m_LockButton.Visible = AppConfig.IS_HD && m_Slot == MultiviewSlot.ALL;
                foreach (var _item in m_Views)
                {
                    var _slot_value = _item.Value;

                    if (_slot_value.IsNotNULL())
                    {
                        _slot_value.transform.parent.localPosition = _slot_value.transform.parent.localPosition.SetXY(m_ToPositions[_item.Key]);
                        _slot_value.transform.parent.localScale = _slot_value.transform.parent.localScale.SetXY(m_ToScale);
                    }
                }

                // The separator lines are shown again only once the quadrants have settled in ALL
                // mode.
                if (m_Slot == MultiviewSlot.ALL)
                    m_BlackLines.gameObject.SetActive(true);
                 
            }

            EventSink.InvokeMultiviewAnimated();
        }

        UpdateWarnings();
    }

    /// <summary>
    /// Runs after Update's layout, so the mask matches the final state of the frame.
    /// </summary>
    void LateUpdate()
    {
        if (!Account.instance.EnableMultiview)
            return;

        // In a settled single view, only that slot's layer stays in the mask among the four.
        // Example: BOTTOM_RIGHT clears the LT, RT and LB bits and sets the RB bit. During switches
        // and in ALL, all four are rendered.
        if (!IsSwitching && m_Slot != MultiviewSlot.ALL)
        {
            var _cull_mask = UICamera.Camera.cullingMask;
            _cull_mask &= ~AllViewsFlags;
            _cull_mask |= 1 << GetLayerBySlot(m_Slot);
            UICamera.Camera.cullingMask = _cull_mask;
        }
        else
        {
            UICamera.Camera.cullingMask |= AllViewsFlags;
        }
    }

    /// <summary>
    /// Queues the slot holding _View for a later automatic switch. Nothing is queued when the view
    /// is already current, or when in ALL and the screen is not locked on HD.
    /// </summary>
    public void WarningViewSlot(MultiviewNode _View)
    {
        if ((CurrentSlot == MultiviewSlot.ALL && (!AppConfig.IS_HD || !Locked)) || CurrentSlot == GetSlotByView(_View))
            return; // current view is ALL and multiview not locked or current slot = target slot

        foreach (var _slot_view in m_Views)
        {
            if (_View.IsNotNULL() && _View.IsEqual(_slot_view.Value))
            {
                if (OnMultiviewWarning != null)
                    OnMultiviewWarning(_slot_view.Key);
            }
        }

        if (_View.IsNotNULL())
        {
             var _slot = GetSlotByView(_View);
             if (_slot != null)
             {
                if ((MultiviewSlot)_slot != MultiviewSlot.ALL)
                {
                    // The warning phase timer starts with the first queued entry; later entries do
                    // not restart it.
                    if (m_WarningList.Count == 0)
                    {
                        m_WarningPhaseStartTime = Time.time;
                    }

                    // The slot is appended without a membership check; List.Remove later drops one
                    // occurrence per call.
                    m_WarningList.Add((MultiviewSlot)_slot);
                }
             }
        }
    }

    void InstantiateDefaultViewsCoroutine()
    {
        if (AppConfig.IS_HD)
            MenuBarHD.Instantiate();

        // Skips the main menu when the current slot holds a Table.
        if (!(CurrentView is Table))
            MenuMain.Instantiate();
    }

    void InstantiateDefaultViewsSDCoroutine()
    {
        MenuSignals.Instantiate(UISignals.PageType.None, null, false, false, ServerEventType.None);

        // Each default menu is created only where the slot does not already hold a table; the slot
        // index says which slot is checked.
        if (false == GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT).IsTable())
            MenuLobby.Instantiate(null, false, MultiviewSlot.ALL);

        if (false == GetViewInSlot(MultiviewSlot.BOTTOM_LEFT).IsTable())
            MenuTournaments.Instantiate(false, MultiviewSlot.ALL, MenuTournaments.TableType.TOURNAMENT, null, null);

        if (!(GetViewInSlot(MultiviewSlot.TOP_LEFT) is MenuMain))
            MenuMain.Instantiate(!(CurrentView is Table));
    }

    void InstantiateDefaultViewsHDCoroutine()
    {
        MenuSignals.Instantiate(UISignals.PageType.None, null, false, true, ServerEventType.None);
        MenuBarHD.Instantiate();

        if (false == GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT).IsTable())
            PokerTutorial.Instantiate(false, MultiviewSlot.ALL);

        if (false == GetViewInSlot(MultiviewSlot.BOTTOM_LEFT).IsTable())
            MenuTournaments.Instantiate(false, MultiviewSlot.ALL, MenuTournaments.TableType.TOURNAMENT, null, null);

        if (!(GetViewInSlot(MultiviewSlot.TOP_LEFT) is MenuMain))
            MenuMain.Instantiate(!(CurrentView is Table));
    }

    /// <summary>
    /// After WARNING_DELAY, switches to the first live warning slot when the current single view
    /// can be interrupted, or when in ALL with the lock button visible and locked.
    /// </summary>
    void UpdateWarnings()
    {
        if (!Account.instance.EnableMultiview)
            return;
        
        bool _is_warning = (m_WarningList.Count > 0 && (Time.time - m_WarningPhaseStartTime >= WARNING_DELAY));
        if (_is_warning)
        {
            var _current_view = CurrentView;
            // In locked ALL mode the following SwitchToView only reaches its Spell branch, so the
            // warned bucket is signalled rather than zoomed. The slot still leaves the queue.
            bool _enable = ((CurrentSlot != MultiviewSlot.ALL) || (m_LockButton.Visible && Locked)) && ((CurrentSlot == MultiviewSlot.ALL && m_LockButton.Visible && Locked) || (_current_view.IsNotNULL() && _current_view.CanBeInterrupted()));
            if (_enable)
            {
                var _warning_slot = GetWarningSlot();
                if (_warning_slot.HasValue)
                {
                    m_WarningList.Remove((MultiviewSlot)_warning_slot);
                    SwitchToView((MultiviewSlot)_warning_slot);
                }
            }
        }
    }
    void CallOnShowForViewInSlot(MultiviewSlot _Slot)
    {
        var _current_view = GetViewInSlot(_Slot);
        if (_current_view.IsNotNULL())
            _current_view.OnShow();
    }

    void CallOnHideForViewInSlot(MultiviewSlot _Slot)
    {
        var _current_view = GetViewInSlot(_Slot);
        if (_current_view.IsNotNULL())
            _current_view.OnHide();
    }

    /// <summary>
    /// Unknown slots, including ALL, fall back to the top-left layer.
    /// </summary>
    int GetLayerBySlot(MultiviewSlot _Slot)
    {
        switch (_Slot)
        {
            case MultiviewSlot.TOP_LEFT: return Layers.LT_UI;
            case MultiviewSlot.TOP_RIGHT: return Layers.RT_UI;
            case MultiviewSlot.BOTTOM_LEFT: return Layers.LB_UI;
            case MultiviewSlot.BOTTOM_RIGHT: return Layers.RB_UI;
            default: return Layers.LT_UI;
        }
    }

    /// <summary>
    /// Works on a copy so entries can be removed from m_WarningList during the loop. It drops slots
    /// whose view is gone or whose warning phase has ended (negative time left) and returns the
    /// first remaining one. Any exception yields null.
    /// </summary>
    MultiviewSlot? GetWarningSlot()
    {
        try
        {
            var _warning_list = new List<MultiviewSlot>(m_WarningList);
            foreach (var _slot in _warning_list)
            {
                var _view = GetViewInSlot(_slot);
                if (_view.IsNULL() || _view.TimeToEndOfWarningPhase() < 0.0f)
                {
                    m_WarningList.Remove(_slot);
                    continue;
                }

                return _slot;
            }

            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Computes per-slot target positions and the target scale for the current mode. It then either
    /// snaps the view parents there or records the start values and begins the Update animation.
    /// </summary>
    void RepositionViews(bool _Animated)
    {
        // Separator lines are hidden while views move and re-enabled by Update at the end of an
        // animation into ALL, or below when no animation runs.
        m_BlackLines.gameObject.SetActive(false);

        if (!Account.instance.EnableMultiview && !_Animated)
        {
            IsSwitching = false;
            if (m_Slot == MultiviewSlot.ALL)
                m_BlackLines.gameObject.SetActive(true);
        }

        if (Account.instance.EnableMultiview && m_LockButton.IsNotNULL() && m_LockButton.Visible && Locked)
        {
            m_BlackLines.gameObject.SetActive(true);
        }

        m_ToPositions.Clear();
        m_FromPositions.Clear();

        // Views in ALL shrink to MultiviewScale; a single view is full size.
        m_ToScale = m_Slot == MultiviewSlot.ALL ? MultiviewScale : UnityEngine.Vector3.one;

        var _multiview_padding = MultiviewPadding;
        foreach (var _item in m_Views)
        {
            if (_item.Value.IsNotNULL())
            {
                // In ALL, each view goes to its quadrant origin plus padding. In single view, the
                // whole grid is shifted so the current slot lands at the origin below the top bar.
                var _pos = m_Slot == MultiviewSlot.ALL ? GetSlotOffsetInMultiview(_item.Key) : GetSlotOffsetInDefaultMode(_item.Key);
                // The padding y is set to zero when a top slot is reached.
                if (_item.Key != MultiviewSlot.BOTTOM_LEFT && _item.Key != MultiviewSlot.BOTTOM_RIGHT)
                    _multiview_padding.y = 0.0f;

                if (m_Slot == MultiviewSlot.ALL)
                {
                    _pos += _multiview_padding;
                }

                var _node = _item.Value;
                // A single shared from-scale is kept; each view overwrites it, so the last
                // iterated view's scale is used for all.
                m_FromScale = _node.transform.parent.localScale;
                m_FromPositions.Add(_item.Key, _node.transform.parent.localPosition);    
                m_ToPositions.Add(_item.Key, _pos);

                if (_Animated)
                {
                    m_RepositionStartTime = Time.time;
                    // Setting IsSwitching also sets IgnoreEvents, so input is blocked until Update
                    // finishes the transition.
                    IsSwitching = true;
                    m_LockButton.Visible = false;
                }
                else
                {
                    // The non-animated path writes the final layout directly, and Update does
                    // nothing for it.
                    _node.transform.parent.localPosition = _node.transform.parent.localPosition.SetXY(_pos);
                    _node.transform.parent.localScale = _node.transform.parent.localScale.SetXY(m_ToScale);
                }

                EventSink.InvokeMultiviewAnimated();
            }
        }
    }

    void ShowSingleView(bool _Animated)
    {
        if (CurrentSlot == MultiviewSlot.ALL)
        {
            Print.LogError("ShowSingleView function should be used to show single view only. For multiview ShowMultiview function should be used.");
            return;
        }

        RepositionViews(_Animated);
    }

    void ShowMultiview(bool _Animated)
    {
        if (CurrentSlot != MultiviewSlot.ALL)
        {
            Print.LogError("ShowMultiview function should be used to show all views only. For single view ShowSingleView function should be used.");
            return;
        }

        RepositionViews(_Animated);
    }

    /// <summary>
    /// Splits the screen rect at its horizontal centre and at the vertical midpoint of the area
    /// below the top bar. Example: yMin 0, height 768 and top bar 64 give a split at 384 + 32 =
    /// 416. Points outside the rect map to ALL.
    /// </summary>
    MultiviewSlot PosToSlot(UnityEngine.Vector2 _TouchPos)
    {
        var _center_y = UICamera.ScreenRect.center.y + (TopBarHeight * 0.5f);
        if ((_TouchPos.x >= UICamera.ScreenRect.xMin) && (_TouchPos.x < UICamera.ScreenRect.center.x))
        {//left column
            if ((_TouchPos.y >= UICamera.ScreenRect.yMin) && (_TouchPos.y < _center_y))
            {
                return MultiviewSlot.TOP_LEFT;
            }
            else if ((_TouchPos.y >= _center_y) && (_TouchPos.y <= UICamera.ScreenRect.yMax))
            {
                return MultiviewSlot.BOTTOM_LEFT;
            }
        }
        else if ((_TouchPos.x >= UICamera.ScreenRect.center.x) && (_TouchPos.x <= UICamera.ScreenRect.xMax))
        {//right column
            if ((_TouchPos.y >= UICamera.ScreenRect.yMin) && (_TouchPos.y < _center_y))
            {
                return MultiviewSlot.TOP_RIGHT;
            }
            else if ((_TouchPos.y >= _center_y) && (_TouchPos.y <= UICamera.ScreenRect.yMax))
            {
                return MultiviewSlot.BOTTOM_RIGHT;
            }
        }

        return MultiviewSlot.ALL;
    }

    /// <summary>
    /// Positions that map to ALL fall through the switch and are ignored.
    /// </summary>
    void SwitchToTouchedView(UnityEngine.Vector2 _TouchPos)
    {
        switch (PosToSlot(_TouchPos))
        {
            case MultiviewSlot.TOP_LEFT: SwitchToView(MultiviewSlot.TOP_LEFT); break;
            case MultiviewSlot.BOTTOM_LEFT: SwitchToView(MultiviewSlot.BOTTOM_LEFT); break;
            case MultiviewSlot.TOP_RIGHT: SwitchToView(MultiviewSlot.TOP_RIGHT); break;
            case MultiviewSlot.BOTTOM_RIGHT: SwitchToView(MultiviewSlot.BOTTOM_RIGHT); break;
        }
    }

    /// <summary>
    /// Moves one step across the 2x2 grid. Up goes from a top slot to the bottom slot below it,
    /// Down the reverse; Right goes from the right column to the left, Left the reverse. At a grid
    /// edge nothing changes.
    /// </summary>
    void SwitchToNeighbourView(UIEventDirection _Direction)
    {
        switch (_Direction)
        {            
            case UIEventDirection.Up:
                {
                    // The second check cannot fire after the first has switched, because the new
                    // slot is a bottom slot, so at most one switch happens per call.
                    if (m_Slot == MultiviewSlot.TOP_LEFT)
                        SwitchToView(MultiviewSlot.BOTTOM_LEFT);
                    if (m_Slot == MultiviewSlot.TOP_RIGHT)
                        SwitchToView(MultiviewSlot.BOTTOM_RIGHT);
                    break;
                }
            case UIEventDirection.Down:
                {
                    if (m_Slot == MultiviewSlot.BOTTOM_LEFT)
                        SwitchToView(MultiviewSlot.TOP_LEFT);
                    if (m_Slot == MultiviewSlot.BOTTOM_RIGHT)
                        SwitchToView(MultiviewSlot.TOP_RIGHT);
                    break;
                }
            case UIEventDirection.Right:
                {
                    if (m_Slot == MultiviewSlot.TOP_RIGHT)
                        SwitchToView(MultiviewSlot.TOP_LEFT);
                    if (m_Slot == MultiviewSlot.BOTTOM_RIGHT)
                        SwitchToView(MultiviewSlot.BOTTOM_LEFT);
                    break;
                }
            case UIEventDirection.Left:
                {
                    if (m_Slot == MultiviewSlot.TOP_LEFT)
                        SwitchToView(MultiviewSlot.TOP_RIGHT);
                    if (m_Slot == MultiviewSlot.BOTTOM_LEFT)
                        SwitchToView(MultiviewSlot.BOTTOM_RIGHT);
                    break;
                }
        }
    }

    /// <summary>
    /// Builds the bucket container, four buckets each covering SlotRect (the screen below the top
    /// bar), and the hidden separator lines drawn between quadrants in ALL mode. The buckets are
    /// linked in the order BR, BL, TL, TR, and the lines last.
    /// </summary>
    void InitViewBuckets()
    {
        m_BucketsNode = UINode.Create(this, "Bucket", RectInLCS);

        var _bottom_right_bucket = UIMultiviewBucket.Create(m_BucketsNode, "bottomrightbucket", SlotRect);
        // Each bucket's touch offset is built from the top-bar height.
        _bottom_right_bucket.TouchOffset = new RectOffs(0, 0, -TopBarHeight, 0);
        m_SlotBuckets.Add(MultiviewSlot.BOTTOM_RIGHT, _bottom_right_bucket);

        var _bottom_left_bucket = UIMultiviewBucket.Create(m_BucketsNode, "bottomleftbutcket", SlotRect);
        _bottom_left_bucket.TouchOffset = new RectOffs(0, 0, -TopBarHeight, 0);
        m_SlotBuckets.Add(MultiviewSlot.BOTTOM_LEFT, _bottom_left_bucket);

        var _top_left_bucket = UIMultiviewBucket.Create(m_BucketsNode, "topleftbucket", SlotRect);
        _top_left_bucket.TouchOffset = new RectOffs(0, 0, -TopBarHeight, 0);
        m_SlotBuckets.Add(MultiviewSlot.TOP_LEFT, _top_left_bucket);

        var _top_right_bucket = UIMultiviewBucket.Create(m_BucketsNode, "toprightbucket", SlotRect);
        _top_right_bucket.TouchOffset = new RectOffs(0, 0, -TopBarHeight, 0);
        m_SlotBuckets.Add(MultiviewSlot.TOP_RIGHT, _top_right_bucket);

        m_BlackLines = UINode.Create(m_BucketsNode, "black_lines", m_BucketsNode.RectInLCS);
        // The horizontal band starts at Y - 2p, where Y is the bottom row's y and p is the padding
        // y, and is 2p tall. The inner Ceil terms add 1 px when Y - 2p is fractional and 0 when it
        // is whole. Example: Y 416.4 and p 1 give a start of 414.4 and a height of 3.
        UIImage.Create(m_BlackLines, "horizontal_line", new UnityEngine.Rect(0, GetSlotOffsetInMultiview(MultiviewSlot.BOTTOM_LEFT).y - 2.0f * MultiviewPadding.y, UICamera.ScreenRect.width, 2.0f * MultiviewPadding.y + Mathf.Ceil(Mathf.Ceil(GetSlotOffsetInMultiview(MultiviewSlot.BOTTOM_LEFT).y - 2.0f * MultiviewPadding.y) - GetSlotOffsetInMultiview(MultiviewSlot.BOTTOM_LEFT).y + 2.0f * MultiviewPadding.y)), UIRender.GetStyle("blank_image"));
        UIImage.Create(m_BlackLines, "vertical_line", new UnityEngine.Rect(GetSlotOffsetInMultiview(MultiviewSlot.TOP_RIGHT).x - MultiviewPadding.x, 0, MultiviewPadding.x + Mathf.Ceil(Mathf.Ceil(GetSlotOffsetInMultiview(MultiviewSlot.TOP_RIGHT).x - MultiviewPadding.x) - GetSlotOffsetInMultiview(MultiviewSlot.TOP_RIGHT).x + MultiviewPadding.x), UICamera.ScreenRect.height), UIRender.GetStyle("blank_image"));
        // The outer border lines are Ceil(padding) thick, so a 2.048 px padding becomes a 3 px
        // strip.
        UIImage.Create(m_BlackLines, "left_line", new UnityEngine.Rect(0, 0, Mathf.Ceil(MultiviewPadding.x), UICamera.ScreenRect.height), UIRender.GetStyle("blank_image"));
        UIImage.Create(m_BlackLines, "right_line", new UnityEngine.Rect(UICamera.ScreenRect.width - Mathf.Ceil(MultiviewPadding.x), 0, Mathf.Ceil(MultiviewPadding.x), UICamera.ScreenRect.height), UIRender.GetStyle("blank_image"));
        UIImage.Create(m_BlackLines, "bottom_line", new UnityEngine.Rect(0f, UICamera.ScreenRect.height - Mathf.Ceil(MultiviewPadding.y), UICamera.ScreenRect.width, Mathf.Ceil(MultiviewPadding.y)), UIRender.GetStyle("blank_image"));
        // Kept hidden until RepositionViews or Update shows them for the ALL layout or locked
        // multiview.
        m_BlackLines.gameObject.SetActive(false);
    }

    float TopBarHeight
    {
        // Only HD has a top bar; on SD every top-bar adjustment is zero.
        get { return AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0.0f; }
    }

    UnityEngine.Rect SlotRect
    {
        get { return new UnityEngine.Rect(UICamera.ScreenRect.x, UICamera.ScreenRect.y + TopBarHeight, UICamera.ScreenRect.width, UICamera.ScreenRect.height - TopBarHeight); }
    }

    /// <summary>
    /// Places all four views at full size in a 2x2 grid shifted so the current slot sits at (0, top
    /// bar). Example: width 1024, height 768, top bar 64, current slot BOTTOM_RIGHT gives top-left
    /// (-1024, -704) and bottom-right (0, 64). It also overwrites m_ToScale with one.
    /// </summary>
    UnityEngine.Vector2 GetSlotOffsetInDefaultMode(MultiviewSlot _Slot)
    {
        m_ToScale = new UnityEngine.Vector3(1, 1, 1);
        float _width = UICamera.ScreenRect.width;
        float _height = UICamera.ScreenRect.height;
        float _top_bar_height = TopBarHeight;
        UnityEngine.Vector2 _lt_offset = new UnityEngine.Vector2(0, _top_bar_height);

        switch (m_Slot)
        {
            case MultiviewSlot.TOP_RIGHT:  _lt_offset = new UnityEngine.Vector2(-_width, _top_bar_height); break;
            case MultiviewSlot.BOTTOM_LEFT: _lt_offset = new UnityEngine.Vector2(0, -_height + _top_bar_height); break;
            case MultiviewSlot.BOTTOM_RIGHT: _lt_offset = new UnityEngine.Vector2(-_width, -_height + _top_bar_height); break;
        }

        UnityEngine.Vector2 _rt_offset = _lt_offset + new UnityEngine.Vector2(_width, 0);
        UnityEngine.Vector2 _lb_offset = _lt_offset + new UnityEngine.Vector2(0, _height);
        UnityEngine.Vector2 _rb_offset = _lt_offset + new UnityEngine.Vector2(_width, _height);

        switch (_Slot)
        {
            case MultiviewSlot.TOP_LEFT:  return _lt_offset;
            case MultiviewSlot.TOP_RIGHT: return _rt_offset;
            case MultiviewSlot.BOTTOM_LEFT: return _lb_offset;
            case MultiviewSlot.BOTTOM_RIGHT: return _rb_offset;
            default: return _lt_offset;
        }
    }

    UnityEngine.Vector3 MultiviewScale
    {
        // Slightly under half size, so the leftover width and height form the padding gaps that
        // the black lines fill. The getter also writes m_ToScale.
        get { return m_ToScale = new UnityEngine.Vector3(0.498f, 0.497f, 1f); }
    }

    /// <summary>
    /// Quadrant origins within the area below the top bar. Example: width 1024, height 768, top bar
    /// 64 give halves of 512 by 352, so BOTTOM_LEFT is (0, 416) and TOP_RIGHT is (512, 64). It also
    /// sets m_ToScale to MultiviewScale.
    /// </summary>
    UnityEngine.Vector2 GetSlotOffsetInMultiview(MultiviewSlot _Slot)
    {
        m_ToScale = MultiviewScale;
        float _width = 0.5f * UICamera.ScreenRect.width;
        float _height = 0.5f * (UICamera.ScreenRect.height - TopBarHeight);

        UnityEngine.Vector2 _lt_offset = new UnityEngine.Vector2(0, TopBarHeight);
        UnityEngine.Vector2 _rt_offset = new UnityEngine.Vector2(_width, TopBarHeight);
        UnityEngine.Vector2 _lb_offset = new UnityEngine.Vector2(0, _lt_offset.y + _height);
        UnityEngine.Vector2 _rb_offset = new UnityEngine.Vector2(_width, _rt_offset.y + _height);

        switch (_Slot)
        {
            case MultiviewSlot.TOP_LEFT:    return new UnityEngine.Vector2(_lt_offset.x, _lt_offset.y);
            case MultiviewSlot.TOP_RIGHT:   return new UnityEngine.Vector2(_rt_offset.x, _rt_offset.y);
            case MultiviewSlot.BOTTOM_LEFT: return new UnityEngine.Vector2(_lb_offset.x, _lb_offset.y);
            case MultiviewSlot.BOTTOM_RIGHT: return new UnityEngine.Vector2(_rb_offset.x, _rb_offset.y);
            default: return new UnityEngine.Vector2(_lt_offset.x, _lt_offset.y);
        }
    }

    /// <summary>
    /// Duration of the animated layout change, in seconds.
    /// </summary>
    private const float VIEW_TRANSITION_TIME = 0.3f;
    /// <summary>
    /// Seconds a queued warning waits, from the start of the warning phase, before UpdateWarnings
    /// may switch to it.
    /// </summary>
    private const float WARNING_DELAY = 2.0f;

    private readonly Dictionary<MultiviewSlot, UIMultiviewBucket> m_SlotBuckets = new Dictionary<MultiviewSlot, UIMultiviewBucket>();
    /// <summary>
    /// Slot to attached view; a detached slot keeps its key with a null value.
    /// </summary>
    private readonly Dictionary<MultiviewSlot, MultiviewNode> m_Views = new Dictionary<MultiviewSlot, MultiviewNode>();
    /// <summary>
    /// Start and end positions per slot for the current transition, rebuilt by RepositionViews and
    /// read by Update.
    /// </summary>
    private readonly Dictionary<MultiviewSlot, UnityEngine.Vector2> m_FromPositions = new Dictionary<MultiviewSlot, UnityEngine.Vector2>();
    private readonly Dictionary<MultiviewSlot, UnityEngine.Vector2> m_ToPositions = new Dictionary<MultiviewSlot, UnityEngine.Vector2>();
    /// <summary>
    /// Currently displayed slot, or ALL when all four quadrants are shown.
    /// </summary>
    private MultiviewSlot m_Slot = MultiviewSlot.TOP_LEFT;
    private UnityEngine.Vector2 m_FromScale;
    private UnityEngine.Vector2 m_ToScale;
    private bool m_IsSwitching;
    private float m_RepositionStartTime = 0.0f;
    private UINode m_BucketsNode;
        
    private UIMultiScreenLockButton                 m_LockButton;

    /// <summary>
    /// Slots waiting for an automatic switch, oldest first.
    /// </summary>
    private readonly List<MultiviewSlot> m_WarningList = new List<MultiviewSlot>();
    private float m_WarningPhaseStartTime = 0;
    private MultiviewSlot m_LastSingleView = MultiviewSlot.TOP_LEFT;

    UINode m_BlackLines;

    /// <summary>
    /// Mirrors into IgnoreEvents, so the node takes no input while views animate.
    /// </summary>
    public bool IsSwitching
    {
        get { return m_IsSwitching; }
        private set
        {
            m_IsSwitching = value;
            IgnoreEvents = value;
        }
    }

    /// <summary>
    /// True between a non-check touch-down in ALL mode and the next touch-up.
    /// </summary>
    bool m_Pressed;
}
