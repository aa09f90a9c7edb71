/*
 * Shows one full-screen loading splash over a blurred screenshot and drives it through a state
 * machine. Create moves it from NONE to REQUEST, which takes a screenshot. Once the blurred image
 * is ready, a coroutine builds the background, label, progress bar and cancel button and enters
 * FADE_IN. Update carries FADE_IN into RUNNING, where queued success callbacks run, and FADE_OUT
 * into removal, where finished callbacks run. The factory and the static members share the single
 * m_Instance, and Destroy and Instantiate can reverse a fade midway by remapping m_BornTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIBlurredLoader : UINode, IUISplash {
    public class LoaderFactory : IUISplashFactory {
        public LoaderFactory() {
        }

        public void Instantiate(string _Text, Action<IUISplash> _Success) {
            if (UIBlurredLoader.m_Instance.IsNULL()) {
                UIBlurredLoader.m_Instance = Utility.CreateObject<UIBlurredLoader>(null, "Loader");
            }

            m_Instance.m_Text = _Text;
            // Clearing the flag cancels a Destroy that arrived during REQUEST, so the new request
            // keeps the loader alive.
            m_Instance.m_DestroyRequested = false;
            // In NONE the callback is neither run nor queued.
            switch (m_Instance.m_State) {
                case State.RUNNING: {
                        if (_Success != null) {
                            _Success(m_Instance);
                        }

                        break;
                    }

                case State.REQUEST:
                case State.FADE_IN:
                case State.FADE_OUT: {
                        if (m_Instance.m_State == State.FADE_OUT) {
                            // A new request during fade-out turns it back into a fade-in from the
                            // same visual point, so the loader is not removed.
                            m_Instance.SwitchToFadeInFromFadeOutState();
                        }

                        // Queued until fade-in ends. A null callback is not queued.
                        if (_Success != null) {
                            m_Instance.m_Process.Add(_Success);
                        }
                        break;
                    }
            }
        }
    }

    public static readonly LoaderFactory Factory = new LoaderFactory();

    private enum State : int {
        NONE = 0,
        REQUEST,
        FADE_IN,
        RUNNING,
        FADE_OUT
    }

    private const float FADE_IN_TIME = 1.0f;
    private const float FADE_OUT_TIME = 1.0f;

    private static UIBlurredLoader m_Instance = null;

    private readonly List<Action<IUISplash>> m_Process = new List<Action<IUISplash>>();
    /// <summary>
    /// Finished callbacks are kept in a stack, so they run in reverse order of registration.
    /// </summary>
    private readonly Stack<Action> m_Finished = new Stack<Action>();

    private State m_State;
    private float m_BornTime = 0.0f;

    private UINode m_Back;
    private UINode m_Data;
    private UIText m_Label;
    private UIProgressBar m_ProgressBar;
    private UIButton m_CancelButton;

    private string m_Text;
    private bool m_DestroyRequested = false;

    public static void DestroyInstance() {
        if (m_Instance.IsNotNULL()) {
            m_Instance.Remove();
        }

        m_Instance = null;
    }

    public float Progress {
        set {
            if (m_ProgressBar.IsNULL()) {
                return;
            }

            // Positive values show the bar, and zero or less hides it. The bar's Progress is only
            // written for positive values.
            if (value > 0.0f) {
                if (m_ProgressBar.gameObject.activeSelf == false) {
                    m_ProgressBar.gameObject.SetActive(true);

                    // Coroutines cannot start on an inactive object, so when the loader is not
                    // active in the hierarchy the alpha is set directly instead of animated.
                    if (gameObject.activeInHierarchy == true) {
                        StartCoroutine(Coroutines.AlphaLerp(m_ProgressBar, 0.0f, 1.0f, 0.3f, 0.0f));
                    } else {
                        m_ProgressBar.Alpha = 1.0f;
                    }
                }

                m_ProgressBar.Progress = value;
            } else if (m_ProgressBar.gameObject.activeSelf == true) {
                if (gameObject.activeInHierarchy == true) {
                    StartCoroutine(Coroutines.AlphaLerp(m_ProgressBar, 1.0f, 0.0f, 0.3f, 0.0f, delegate () { m_ProgressBar.gameObject.SetActive(false); }));
                } else {
                    m_ProgressBar.Alpha = 0.0f;
                    m_ProgressBar.gameObject.SetActive(false);
                }
            }
        }
    }

    public Action OnCancel {
        set {
            if (m_CancelButton.IsNULL()) {
                return;
            }

            // Follows the same show-or-hide pattern as Progress, keyed on whether an action is
            // given. The button's action is replaced even when the new value is null.
            if (value != null) {
                if (m_CancelButton.gameObject.activeSelf == false) {
                    m_CancelButton.gameObject.SetActive(true);

                    if (gameObject.activeInHierarchy == true) {
                        StartCoroutine(Coroutines.AlphaLerp(m_CancelButton, 0.0f, 1.0f, 0.3f, 0.0f));
                    } else {
                        m_CancelButton.Alpha = 1.0f;
                    }
                }
            } else if (m_CancelButton.gameObject.activeSelf == true) {
                if (gameObject.activeInHierarchy == true) {
                    StartCoroutine(Coroutines.AlphaLerp(m_CancelButton, 1.0f, 0.0f, 0.3f, 0.0f, delegate () { m_CancelButton.gameObject.SetActive(false); }));
                } else {
                    m_CancelButton.Alpha = 0.0f;
                    m_CancelButton.gameObject.SetActive(false);
                }
            }

            m_CancelButton.Action = value;
        }
    }

    public static string Text {
        set {
            // The text is stored even before the label exists, and the coroutine that builds the
            // UI reads m_Text when it creates the label.
            if (m_Instance.IsNotNULL()) {
                m_Instance.m_Text = value;

                if (m_Instance.m_Label.IsNotNULL()) {
                    m_Instance.m_Label.Text = m_Instance.m_Text;
                }
            }
        }
    }

    private void Update() {
        switch (m_State) {
            case State.FADE_IN: {
                    float delta = Time.time - m_BornTime;
                    // Example for FADE_IN: at 0.25 s the background's SmoothStep input is 0.5 and
                    // the content's is -0.5, which SmoothStep clamps to 0. At 0.75 s the
                    // background is full and the content is halfway, so the background fades in
                    // first.
                    float clampedTime = Mathf.Clamp01(delta / FADE_IN_TIME);

                    if (m_Back.IsNotNULL()) {
                        m_Back.SetAlpha(Mathf.SmoothStep(0.0f, 1.0f, clampedTime * 2.0f));
                    }

                    if (m_Data.IsNotNULL()) {
                        m_Data.SetAlpha(Mathf.SmoothStep(0.0f, 1.0f, (clampedTime * 2.0f) - 1.0f));
                    }

                    // Clamp01 pins the value at exactly 1 once the time is up, so this test fires
                    // on the first frame after the fade ends.
                    if (Mathf.Approximately(clampedTime, 1.0f)) {
                        SwitchToRunningFromFadeInState();
                    }

                    break;
                }

            case State.FADE_OUT: {
                    float delta = Time.time - m_BornTime;
                    float clampedTime = Mathf.Clamp01(delta / FADE_OUT_TIME);

                    if (m_Back.IsNotNULL()) {
                        // Fade-out mirrors fade-in: the content fades during the first half and
                        // the background during the second.
                        m_Back.SetAlpha(Mathf.SmoothStep(1.0f, 0.0f, (clampedTime * 2.0f) - 1.0f));
                    }

                    if (m_Data.IsNotNULL()) {
                        m_Data.SetAlpha(Mathf.SmoothStep(1.0f, 0.0f, clampedTime * 2.0f));
                    }

                    if (Mathf.Approximately(clampedTime, 1.0f)) {
                        // Finished callbacks run before Remove, while the loader still exists.
                        ProcessFinishedAction();
                        Remove();
                    }

                    break;
                }
        }
    }

    protected override void DoAwake() {
        base.DoAwake();

        // The splash survives scene loads, and the sleep-timeout call made here is undone in
        // DoDestroy.
        DontDestroyOnLoad(this);
        UIRender.RegisterGroup(this, UICamera.ScreenRect, UIPriority.LoadingSplash);
        SystemSleepTimeout.SetWorking(true);
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        UIRender.UnregisterGroup(this);
        SystemSleepTimeout.SetWorking(false);

        // Clearing the singleton lets the factory create a fresh loader on the next request.
        m_Instance = null;
    }

    public override void Create(Rect _Rect) {
        base.Create(_Rect);
        SwitchToRequestFromNoneState();
    }

    public override UIEventType SupportEvents {
        get {
            return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
        }
    }

    public override void OnProcessEvent(UIEvent _Event) {
        base.OnProcessEvent(_Event);

        // Each event type added in SupportEvents is passed to UseEvent. Other types only get the
        // base handling.
        if (_Event.Type == UIEventType.Input) {
            UseEvent(_Event);
        } else if (_Event.Type == UIEventType.TwoFingerTap) {
            UseEvent(_Event);
        } else if (_Event.Type == UIEventType.TwoFingerSwipe) {
            UseEvent(_Event);
        } else if (_Event.Type == UIEventType.Scroll) {
            UseEvent(_Event);
        }
    }

    /// <summary>
    /// Callbacks are collected and run after the fade-out. If the loader is already gone, the
    /// callback runs immediately. Calls made during REQUEST store the callback, and the fade-out
    /// starts once the UI is built.
    /// </summary>
    public void Destroy(Action _Finished = null) {
        if (this.IsNotNULL()) {
            if (_Finished != null) {
                m_Finished.Push(_Finished);
            }

            // In NONE and FADE_OUT only the callback is stored, and a running fade-out runs it
            // together with the rest.
            switch (m_State) {
                case State.RUNNING: {
                        SwitchToFadeOutFromRunningState();
                        break;
                    }

                case State.FADE_IN: {
                        SwitchToFadeOutFromFadeInState();
                        break;
                    }

                case State.REQUEST: {
                        // The UI is not built yet, so the fade-out waits for the end of the build
                        // coroutine.
                        m_DestroyRequested = true;
                        break;
                    }
            }
        } else if (_Finished != null) {
            _Finished();
        }
    }

    private void ProcessFinishedAction() {
        while (m_Finished.Count > 0) {
            // Popping until empty also runs callbacks that earlier callbacks pushed during the
            // same pass.
            m_Finished.Pop()();
        }
    }

    private void ProcessCallback() {
        // The state is already RUNNING here, so a callback that calls Instantiate is run directly
        // rather than added to the list being enumerated.
        foreach (var process in m_Process) {
            process(this);
        }

        m_Process.Clear();
    }

    private void SwitchToFadeOutFromRunningState() {
        m_State = State.FADE_OUT;
        m_BornTime = Time.time;
    }

    private void SwitchToFadeOutFromFadeInState() {
        m_State = State.FADE_OUT;

        // The fade-out starts at the point that matches the fade-in's progress. For example, 0.3 s
        // into the fade-in gives 0.7, so the fade-out starts as if 0.7 s had passed and has 0.3 s
        // left.
        float normalizedTime = 1.0f - Mathf.Clamp01((Time.time - m_BornTime) / FADE_IN_TIME);
        m_BornTime = Time.time - (normalizedTime * FADE_OUT_TIME);
    }

    private void SwitchToFadeInFromFadeOutState() {
        m_State = State.FADE_IN;

        // The same remapping in reverse: 0.2 s into a fade-out restarts the fade-in as if 0.8 s
        // had already passed.
        float normalizedTime = 1.0f - Mathf.Clamp01((Time.time - m_BornTime) / FADE_IN_TIME);
        m_BornTime = Time.time - (normalizedTime * FADE_OUT_TIME);
    }

    private void SwitchToRunningFromFadeInState() {
        m_State = State.RUNNING;
        ProcessCallback();
    }

    private void SwitchToRequestFromNoneState() {
        m_State = State.REQUEST;

        // The screenshot arrives in a callback, where it is converted to a Texture2D over the
        // screen rect and blurred before the UI is built from it.
        ScreenshotManager.Instance.TakeScreenshot(delegate (RenderTexture _ScreenshotTexture) {
            Texture2D textureData = _ScreenshotTexture.ToTexture2D(UICamera.ScreenRect);
            UIUtils.BlurTextureNonAlloc(textureData, 6, false);

            StartCoroutine(SwitchToFadeInFromRequestStateCoroutine(textureData));
        }, downsampleTextureScale: ScreenshotManager.Instance.CalcDownsampleTextureScale(1));
    }

    private IEnumerator SwitchToFadeInFromRequestStateCoroutine(Texture2D _Screenshot) {
        yield return null;

        // The loader may have been removed by the time the screenshot is ready, so the check comes
        // after the one-frame wait.
        if (this.IsNULL()) {
            yield break;
        }

        m_State = State.FADE_IN;

        if (_Screenshot != null) {
            m_Back = UITextureImage.Create(this, "background", RectInLCS, _Screenshot, UIScaleMode.StretchToFill, UIReflectType.None, true);
        } else {
            // Without a screenshot, a blank image style with 0.8 alpha in its color mask is used
            // as the background.
            UIStyle backStyle = new UIStyle(UIRender.GetStyle("blank_image"));
            backStyle.StateNormal.ColorMask = new Color(1.0f, 1.0f, 1.0f, 0.8f);
            m_Back = UIImage.Create(this, "background", RectInLCS, backStyle, false);
        }

        // Background and content start at alpha 0, and Update raises their alpha during FADE_IN.
        m_Back.Color = new Color(0.35f, 0.35f, 0.35f, 0.0f);

        m_Data = UINode.Create(this, "data", RectInLCS, false);
        m_Data.Color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        UIStyle textStyle = VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("blurred_loader_text_vip") : UIRender.GetStyle("blurred_loader_text");
        textStyle.ContentOffset.y = 0;

        m_Label = UIText.Create(m_Data, "text", RectInLCS, m_Text, textStyle, false);

        UISize progressSize = new UISize(378.0f, 4.0f);
        // A 378 by 4 bar, centred horizontally and offset 30 units in y from the centre. Its fill
        // uses the label's font colour.
        m_ProgressBar = UIProgressBar.Create(
            m_Data,
            "progress",
            new Rect(RectInLCS.center - progressSize * 0.5f + new Vector2(0.0f, 30.0f), progressSize),
            0.0f,
            new UIStyle(UIRender.GetStyle("white_pattern")) { StateNormal = { ColorMask = textStyle.FontColor } },
            new UIStyle(UIRender.GetStyle("white_pattern")) { StateNormal = { ColorMask = Utility.CreateColor(36, 63, 89, 128) } });

        // The bar and the cancel button start hidden until the Progress and OnCancel setters
        // reveal them.
        m_ProgressBar.gameObject.SetActive(false);
        m_ProgressBar.Alpha = 0.0f;

        UISize buttonSize = new UISize(154.0f, 44.0f);
        // The button is centred horizontally, 100 units from the camera height, and has an empty
        // action until OnCancel sets one.
        m_CancelButton = UIButton.Create(m_Data, "cancel", new Rect(RectInLCS.center.x - buttonSize.width * 0.5f, UICamera.height - 100.0f, buttonSize.width, buttonSize.height), Language.Get("GENERAL_CANCEL"), UIRender.GetStyle("blurred_loader_button"), delegate () { }, UIButtonHoverModificator.SoftDarkenColor);
        m_CancelButton.gameObject.SetActive(false);
        m_CancelButton.Alpha = 0.0f;

        // Timing starts only after the UI exists, so the first FADE_IN frame begins at alpha 0.
        m_BornTime = Time.time;

        if (m_DestroyRequested) {
            // No fade-in time has passed, so the remap puts m_BornTime one second back. The next
            // Update then completes the fade-out at once, running the finished callbacks and
            // removing the loader.
            SwitchToFadeOutFromFadeInState();
        }
    }
}
