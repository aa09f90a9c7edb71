/*
 * Runs the slots-lobby loading splash as a singleton that can zoom the lobby animator into a slot
 * table and slide a splash screen and separator against the slots view. The factory captures the
 * slot type, table, animator and slot. Initialize stores the animator and a success callback that
 * InvokeSuccess runs at most once. HideSplashScreen and ShowSplashScreen place the splash, the
 * separator and the slots, then hand the motion to SplashRoutine, which moves all three together.
 * Destroy zooms out, removes the splash parts, unlocks the multiview and removes the loader.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISlotsLoader : UINode, IUISplash {
    public class LoaderFactory : IUISplashFactory {
        private readonly SlotsType m_SlotsType;
        private readonly UISlotsTableView m_SlotsTable;
        private readonly SlotsLobbyAnimator m_Animator;
        private readonly MultiviewSlot m_Slot;

        public LoaderFactory(SlotsType _SlotsType, UISlotsTableView _SlotsTable, SlotsLobbyAnimator _Animator, MultiviewSlot _Slot) {
            m_SlotsType = _SlotsType;
            m_SlotsTable = _SlotsTable;
            m_Animator = _Animator;
            m_Slot = _Slot;
        }

        public void Instantiate(string _Text, Action<IUISplash> _Success) {
            if (UISlotsLoader.m_Instance.IsNULL()) {
                UISlotsLoader.m_Instance = Utility.CreateObject<UISlotsLoader>(null, "Loader");
            }

            UISlotsLoader.m_Instance.Initialize(m_SlotsType, m_SlotsTable, m_Animator, m_Slot, _Success);
        }
    }

    private const float SPLASH_DURATION = 0.8f;
    /// <summary>
    /// Height of the separator strip between the splash and the slots below it, and part of every
    /// offset in the slide.
    /// </summary>
    private const float SPLASH_SEPARATOR_HEIGHT = 30.0f;

    private static UISlotsLoader m_Instance = null;

    private SlotsLobbyAnimator m_Animator;
    private UISlotsSplash m_SplashScreen;
    private UINode m_SplashNode;
    private UINode m_SplashSeparator;
    private Action<IUISplash> m_Success;

    public static void DestroyInstance() {
        if (m_Instance.IsNotNULL()) {
            m_Instance.Destroy();
        }

        m_Instance = null;
    }

    public override UIEventType SupportEvents {
        get {
            return base.SupportEvents | UIEventType.TouchDown | UIEventType.Input | UIEventType.Scroll;
        }
    }

    public SlotsLobbyAnimator Animator {
        get {
            return m_Animator;
        }
    }

    public float Progress {
        set {
        }
    }

    public Action OnCancel {
        set {
        }
    }

    protected override void DoAwake() {
        base.DoAwake();

        DontDestroyOnLoad(this);
        UIRender.RegisterGroup(this, UICamera.ScreenRect, UIPriority.LoadingSplash);
    }

    protected override void DoDestroy() {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);

        m_Instance = null;
    }

    public override void OnProcessEvent(UIEvent _Event) {
        base.OnProcessEvent(_Event);

        // TouchDown, Input and Scroll, the types added in SupportEvents, are passed to UseEvent.
        if (_Event.Type == UIEventType.TouchDown) {
            UseEvent(_Event);
        } else if (_Event.Type == UIEventType.Input) {
            UseEvent(_Event);
        } else if (_Event.Type == UIEventType.Scroll) {
            UseEvent(_Event);
        }
    }

    public void Destroy(Action _Finished = null) {
        if (m_Animator != null) {
            m_Animator.ZoomOut(true, null);
        }

        if (m_SplashNode.IsNotNULL()) {
            m_SplashNode.Remove();
        }

        if (m_SplashSeparator.IsNotNULL()) {
            m_SplashSeparator.Remove();
        }

        IgnoreEvents = true;

        MultiviewManager.Instance.Locked = false;
        // A success callback still pending from Initialize runs here before the loader is removed.
        InvokeSuccess();
        Remove();

        if (_Finished != null) {
            _Finished();
        }
    }

    public void CreateSplashScreen(SlotsType _SlotsType) {
        // A splash of a different type is removed so that a fresh one is created below.
        if (m_SplashScreen.IsNotNULL() && m_SplashScreen.SlotsType != _SlotsType) {
            m_SplashScreen.Remove();
        }

        if (m_SplashNode.IsNULL()) {
            m_SplashNode = UINode.Create(this, "splash_node", RectInLCS, false);
        }

        if (m_SplashScreen.IsNULL()) {
            m_SplashScreen = UISlotsSplash.Create(m_SplashNode, _SlotsType, m_SplashNode);
            if (m_SplashScreen.IsNotNULL()) {
                m_SplashScreen.Expand();
            }
        }

        if (m_SplashSeparator.IsNULL()) {
            // The separator is placed directly below the splash, at a y equal to the splash
            // height.
            m_SplashSeparator = UIImage.Create(this, "separator", new Rect(RectInLCS.x, RectInLCS.height, RectInLCS.width, SPLASH_SEPARATOR_HEIGHT), UIRender.GetStyle("slots_control_screen_separator"), false);
        }
    }

    public void HideSplashScreen(Slots _Slots, Action _Finished) {
        SlotsType slotsType = _Slots.IsNotNULL() ? _Slots.SlotsType : SlotsType.INVALID;

        Action finished = delegate () {
            if (m_SplashNode.IsNotNULL()) {
                m_SplashNode.Remove();
            }

            if (m_SplashSeparator.IsNotNULL()) {
                m_SplashSeparator.Remove();
            }

            if (_Finished != null) {
                _Finished();
            }
        };

        // Stopping coroutines abandons any slide in progress, and that slide's finished callback
        // does not run.
        StopAllCoroutines();

        if (slotsType == SlotsType.INVALID) {
            finished();
            return;
        }

        CreateSplashScreen(slotsType);

        // Hide starts with the splash covering the screen and the slots just below the separator,
        // then slides everything up by the splash height plus the separator. With a height of 640,
        // the target is -670 and the slots end at -670 + 640 + 30 = 0.
        m_SplashNode.Offset = new Vector2(0, 0);
        m_SplashSeparator.Offset = new Vector2(0, RectInLCS.height);

        if (_Slots.IsNotNULL()) {
            _Slots.Offset = new Vector2(-UICamera.ScreenRectOffset.left, RectInLCS.height + SPLASH_SEPARATOR_HEIGHT);
        }

        StartCoroutine(SplashRoutine(-RectInLCS.height - SPLASH_SEPARATOR_HEIGHT, SPLASH_DURATION, _Slots, finished));
    }

    public void ShowSplashScreen(Slots _Slots, Action _Finished) {
        SlotsType slotsType = _Slots.IsNotNULL() ? _Slots.SlotsType : SlotsType.INVALID;

        Action finished = delegate () {
            MultiviewManager.Instance.Locked = false;

            if (m_Animator != null) {
                // Removing the splash and the final zoom wait for the animator's tables to load.
                // The zoom-out's callback then destroys the loader if it still exists.
                m_Animator.OnTablesLoaded += delegate () {
                    if (m_SplashNode.IsNotNULL()) {
                        m_SplashNode.Remove();
                    }

                    if (m_SplashSeparator.IsNotNULL()) {
                        m_SplashSeparator.Remove();
                    }

                    m_Animator.ZoomIn(slotsType, true, null);
                    m_Animator.ZoomOut(false, delegate () {
                        if (this.IsNotNULL()) {
                            Destroy();
                        }
                    });
                };
            }

            if (_Finished != null) {
                _Finished();
            }
        };

        StopAllCoroutines();

        if (slotsType == SlotsType.INVALID) {
            // With no valid slots the slide is skipped, but the multiview is still unlocked and
            // the animator hook is still installed when there is an animator.
            finished();
            return;
        }

        CreateSplashScreen(slotsType);

        IgnoreEvents = false;
        MultiviewManager.Instance.SwitchToView(_Slots.IsNotNULL() ? _Slots.Slot : MultiviewManager.Instance.CurrentSlot, false);
        // The multiview stays locked during the slide until the finished callback unlocks it.
        MultiviewManager.Instance.Locked = true;

        // Show is Hide in reverse. The splash starts above the screen at -(height + 30) with the
        // slots at 0, then slides down to 0 and pushes the slots to height + 30.
        m_SplashNode.Offset = new Vector2(0, -RectInLCS.height - SPLASH_SEPARATOR_HEIGHT);
        m_SplashSeparator.Offset = new Vector2(0, -SPLASH_SEPARATOR_HEIGHT);

        if (_Slots.IsNotNULL()) {
            _Slots.Offset = new Vector2(-UICamera.ScreenRectOffset.left, 0);
        }

        StartCoroutine(SplashRoutine(0.0f, SPLASH_DURATION, _Slots, finished));
    }

    private void Initialize(SlotsType _SlotsType, UISlotsTableView _SlotsTable, SlotsLobbyAnimator _Animator, MultiviewSlot _Slot, Action<IUISplash> _Success) {
        // When an animator is already held, the earlier request's pending success callback runs
        // before it is replaced.
        if (m_Animator != null) {
            InvokeSuccess();
        }

        m_Animator = _Animator;
        m_Success = _Success;

        IgnoreEvents = false;

        bool isLobbySlots = MultiviewManager.Instance.CurrentView is MenuLobbySlots;
        // Zooming only happens from the lobby view while the animator is not zoomed in; otherwise
        // success is reported at once.
        if (isLobbySlots && m_Animator != null && m_Animator.State != SlotsLobbyState.ZOOMED_IN) {
            MultiviewManager.Instance.SwitchToView(_Slot, true);
            MultiviewManager.Instance.Locked = true;

            // Once the zoom completes, the splash is built and success is reported.
            m_Animator.ZoomIn(_SlotsType, false, _SlotsTable, delegate () {
                if (m_Animator != null) {
                    CreateSplashScreen(m_Animator.SlotsType);
                }

                InvokeSuccess();
            });
        } else {
            InvokeSuccess();
        }
    }

    private void InvokeSuccess() {
        if (m_Success != null) {
            m_Success(this);
        }

        // Clearing the callback means each one runs at most once across Initialize, the zoom
        // callback and Destroy.
        m_Success = null;
    }

    private IEnumerator SplashRoutine(float _Target, float _Duration, Slots _Slots, Action _Finished) {
        // If any part is missing, the animation is skipped but the finished callback still runs.
        if (_Slots.IsNULL() || m_SplashNode.IsNULL() || m_SplashSeparator.IsNULL()) {
            if (_Finished != null) {
                _Finished();
            }

            yield break;
        }

        yield return null;

        var source = m_SplashNode.Offset;
        var target = m_SplashNode.Offset.SetY(_Target);

        float time = 0.0f;
        while (time < _Duration) {
            yield return null;

            time += Time.deltaTime;

            // Vector2.Lerp clamps its factor, so time that overshoots on the last frame still
            // lands on the target.
            var position = Vector2.Lerp(source, target, time / _Duration);

            m_SplashNode.Offset = position;
            // The separator stays one splash height below the splash, and the slots a further
            // separator height below that, shifted left by the screen rect's left offset.
            m_SplashSeparator.Offset = new Vector2(position.x, position.y + RectInLCS.height);
            _Slots.Offset = new Vector2(position.x - UICamera.ScreenRectOffset.left, position.y + RectInLCS.height + SPLASH_SEPARATOR_HEIGHT);
        }

        m_SplashNode.Offset = target;
        m_SplashSeparator.Offset = new Vector2(target.x, target.y + RectInLCS.height);
        _Slots.Offset = new Vector2(target.x - UICamera.ScreenRectOffset.left, target.y + RectInLCS.height + SPLASH_SEPARATOR_HEIGHT);

        yield return null;

        // One frame passes at the final position before the callback runs.
        if (_Finished != null) {
            _Finished();
        }
    }
}
