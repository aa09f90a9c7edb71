/*
 * Shows one full-screen black overlay with a loader label and passes input events to UseEvent,
 * tracking nested requests on a message stack. Each Instantiate pushes a message and runs the
 * success callback at once. Each Destroy pops at most one message and removes the overlay once the
 * stack is empty. Progress and cancel actions are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIProcessing : UINode, IUISplash {
    public class LoaderFactory : IUISplashFactory {
        public LoaderFactory() {
        }

        public void Instantiate(string _Text, Action<IUISplash> _Success) {
            Print.Log("UIProcessing::Instantiate");

            if (UIProcessing.m_Instance.IsNULL()) {
                UIProcessing.m_Instance = Utility.CreateObject<UIProcessing>(null, "Processing");
            }

            UIProcessing.m_Instance.PushMsg(_Text);

            if (_Success != null) {
                // The callback runs synchronously, with no fade and no deferred build.
                _Success(UIProcessing.m_Instance);
            }
        }
    }

    public static readonly LoaderFactory Factory = new LoaderFactory();

    private static UIProcessing m_Instance = null;

    private UILoader m_Loader;

    private readonly Stack<string> m_MsgList = new Stack<string>();

    public static void Instantiate() {
        Factory.Instantiate(string.Empty, null);
    }

    public static void Instantiate(string _Message) {
        Factory.Instantiate(_Message, null);
    }

    public static void DestroyInstance() {
        if (m_Instance.IsNotNULL()) {
            m_Instance.Destroy();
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

        UIRender.RegisterGroup(this, UICamera.ScreenRect, UIPriority.Processing);

        DontDestroyOnLoad(this);
        ResetHotControlAndFocusControl();
        CreateView();
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        UIRender.UnregisterGroup(this);
        // The hot control is cleared on removal as well as being reset on creation.
        UIRender.HotControl = 0;

        m_Instance = null;
    }

    public override UIEventType SupportEvents {
        get {
            return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
        }
    }

    public override void OnProcessEvent(UIEvent _Event) {
        base.OnProcessEvent(_Event);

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

    public void Destroy(Action _Finished = null) {
        if (this.IsNotNULL()) {
            PopMsg();

            // The overlay stays while any pushed message remains, so nested Instantiate and
            // Destroy pairs have to balance before it goes away.
            if (m_MsgList.Count == 0) {
                Remove();
            }
        }

        // The callback runs whether or not an overlay existed, right after any removal.
        if (_Finished != null) {
            _Finished();
        }
    }

    private void CreateView() {
        UIBlackScreen.Create(this, "background", RectInLCS);
        m_Loader = UILoader.Create(this, "loader", RectInLCS, string.Empty);
    }

    private void PushMsg(string _Message) {
        m_MsgList.Push(_Message);

        // The text reaches the label only if the label exists, but the message is stacked either
        // way.
        if (m_Loader.IsNotNULL()) {
            m_Loader.Text = _Message;
        }
    }

    private void PopMsg() {
        // The pop happens only while IsEmpty is false. The label gets the popped string, or an
        // empty string otherwise.
        m_Loader.Text = !IsEmpty ? m_MsgList.Pop() : string.Empty;
    }
}
