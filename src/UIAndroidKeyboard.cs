using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Android keyboard class.
/// </summary>
public class UIAndroidKeyboard : UIKeyboard
{
    /// <summary>
    /// Instance of Android java object.
    /// </summary>
    private AndroidJavaObject m_Instance;
    /// <summary>
    /// Copy of NativeKeyboard screen rect for optimization allocations in runtime.
    /// </summary>
    private Rect m_ScreenRect;
    /// <summary>
    /// Flag of native keyboard is showed.
    /// </summary>
    private bool m_NativeShowing = false;
    /// <summary>
    /// Hiding delayed flag
    /// </summary>
    private bool m_HidingRequest = false;

    /// <summary>
    /// If true - keyboard is soft, otherwise hardware
    /// </summary>
    private bool m_IsSoft = true;

    /// <summary>
    /// The m_ touch event listener.
    /// </summary>
    private static System.Action<UIEventType, Vector2, Vector2> _OnUIEventInternalCallback = null;

    /// <summary>
    /// The m_ callback queue (for access callbacks from main thread)
    /// </summary>
    private Queue<System.Action> m_CallbackQueue = new Queue<System.Action>();

    /// <summary>
    /// Shows the keyboard.
    /// </summary>
    /// <param name="_TextField">View infromation.</param>
    /// <param name="_KeyboardType">Type of keyboard.</param>
    /// <param name="_Text">Text.</param>
    /// <param name="_PlaceHolder">Place holder.</param>
    /// <param name="_MaxLen">Max length.</param>
    public override void Show(UITextField _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
    {
        base.Show(_TextField, _KeyboardType, _Text, _PlaceHolder, _MaxLen);

        if (m_Instance == null)
        {
            return;
        }

        // This is set before the native call, so LateUpdate does not detach the owner while the
        // keyboard rect still reads full screen.
        m_NativeShowing = true;
        // Clears any pending Hide from the same frame so a show followed by a hide in one frame
        // does not close the new keyboard.
        m_HidingRequest = false;

        //Init with default style
        Color32 color = Color.black;
        float size = 12f;
        bool hasClearButton = false;

        Rect tfRect = new Rect();

        //Update with style from component
        if (_TextField.IsNotNULL())
        {
            color = _TextField.TextStyle.FontColor * _TextField.TextStyle.GetColorMask(UIStyleStateType.Normal);
            size = _TextField.TextStyle.FontSize;

            // A zero world scale is skipped rather than multiplied in, so the font size never
            // collapses to zero.
            if (!Mathf.Approximately(0f, _TextField.transform.lossyScale.x))
            {
                size *= _TextField.transform.lossyScale.x;
            }

            size *= UICamera.pixelSize;
            tfRect = _TextField.RectInWCS;

            Print.LogError("Edit Text Size is " + size + " " + _TextField.transform.lossyScale.x + " " + UICamera.pixelSize);

            hasClearButton = _TextField.ClearButton;
        }

        SetText(_Text);

        // A null text field gets zero padding, as the style block above tolerates one.
        RectOffset padding = _TextField.IsNotNULL() ? _TextField.TextStyle.Padding : new RectOffset();

        // Padding is in local units, so it is scaled by the field's world scale and then by pixels
        // per unit.
        var scaleFactor = _TextField.IsNotNULL() ? _TextField.transform.lossyScale.x * UICamera.pixelSize : UICamera.pixelSize;

        // Arguments are positional and must match the native show signature in count, order and
        // type. Text goes as UTF-16 bytes, colour as an "#AARRGGBB" string, and padding and field
        // rect as whole pixels.
        m_Instance.Call
        (
            "show",
            size, //font size
            (int)_KeyboardType, //type of keyboard
            StringToBytes(_Text != null ? _Text : string.Empty), //text content
            "#" + ((int)color.a).ToString("X2") +
            ((int)color.r).ToString("X2") +
            ((int)color.g).ToString("X2") +
            ((int)color.b).ToString("X2"), //text color,
            new SpecialKeyListener(InvokeSpecialkeyEntered),
            _MaxLen,
            (int)(padding.left * scaleFactor),
            (int)(padding.top * scaleFactor),
            (int)(padding.right * scaleFactor),
            (int)(padding.bottom * scaleFactor),
            new TextChangedListener((val) => OnTextChanged(val)),
            (int)(tfRect.x * UICamera.pixelSize),
            (int)(tfRect.y * UICamera.pixelSize),
            (int)(tfRect.width * UICamera.pixelSize),
            (int)(tfRect.height * UICamera.pixelSize),
            hasClearButton
        );
    }

    /// <summary>
    /// Hide soft keyboard.
    /// </summary>
    public override void Hide()
    {
        // Hiding is deferred to LateUpdate, which runs after queued native callbacks, so the
        // native hide happens on the main thread once per frame.
        m_HidingRequest = true;
    }

    /// <summary>
    /// Sets the text.
    /// </summary>
    /// <param name="_text">Text.</param>
    public override void SetText(string _text)
    {
        if (m_Instance is AndroidJavaObject)
        {
            m_Instance.Call
            (
                 "setText",
                 StringToBytes(_text != null ? _text : string.Empty)
            );
        }
    }

    protected override void UpdateNativeTFRect(Rect _Rect)
    {
        m_Instance.Call
        (
            "moveTextFieldTo",
            (int)(_Rect.x * UICamera.pixelSize),
            (int)(_Rect.y * UICamera.pixelSize),
            (int)(_Rect.width * UICamera.pixelSize),
            (int)(_Rect.height * UICamera.pixelSize)
        );
    }

    public bool IsHardware
    {
        get { return !m_IsSoft; }
    }
    /// <summary>
    /// Awake this instance. Subscribe and init variables.
    /// </summary>
    private void Awake()

    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            m_Instance = player.GetStatic<AndroidJavaObject>(
                    "currentActivity").Call<AndroidJavaObject>("getKeyboard");
        }

        // The initial soft/hardware state is read synchronously. Later changes arrive through the
        // listener and are applied on the main thread via the callback queue.
        m_IsSoft = m_Instance.Call<bool>("isSoftwareKeyboard");

        m_Instance.Call("setKeyboardChangedListener", new KeyboardTypeChangedListener
        (
            (b) => m_IsSoft = b
        ));
        
        m_Instance.Call("setKeyboardRectChangedListener", new RectChangedListener
        (
            (_Rect) => InvokeKbRectChanged(GetRectFromScreenRect(_Rect))
        ));

        m_Instance.Call("setTouchEventListener", new TouchEventListener
        (
            (t, p, d) => UIRender.Instance.InjectEvent(new UIEvent() { Type = t, Position = p, Delta = d, SourceType = UIEventSource.Touch })
        ));
        m_Instance.Call("setKeyboardStateChangedListener", new KeyboardStateChangedListener
            (
            (s) => m_NativeShowing = s
            ));
    }

    private void NativeHide()
    {
        if(m_Instance != null)
            m_Instance.Call("hide");
        
    }

    private enum TouchEventType
    {
        TouchDown,
        TouchUp,
        Move
    }

    /// <summary>
    /// Touch event listener for native code
    /// </summary>
    private class TouchEventListener : AndroidJavaProxy
    {
        /// <summary>
        /// Delegate for touch event
        /// </summary>
        private System.Action<UIEventType, Vector2, Vector2> m_Action;
               
        /// <summary>
        /// Init with delegate
        /// </summary>
        /// <param name="_Action"></param>
        public TouchEventListener(System.Action<UIEventType, Vector2, Vector2> _Action)
            : base("com.casino.utils.UIKeyboard$TouchEventListener")
        {
            m_Action = _Action;
        }
        /// <summary>
        /// Convert event type from native to unit
        /// </summary>
        /// <param name="_Type"></param>
        /// <returns></returns>
        private UIEventType UIEventTypeFromTouchType(TouchEventType _Type)
        {
            // Any value other than TouchDown or TouchUp maps to Move.
            return (UIEventType)(_Type == TouchEventType.TouchDown ? UIEventType.Down : _Type == TouchEventType.TouchUp ? UIEventType.Up : UIEventType.Move);
        }
        /// <summary>
        /// Called when native touch event is generated
        /// </summary>
        /// <param name="_Type"></param>
        /// <param name="_X"></param>
        /// <param name="_Y"></param>
        /// <param name="_DeltaX"></param>
        /// <param name="_DeltaY"></param>
        public void touch(int _Type, float _X, float _Y, float _DeltaX, float _DeltaY)
        {
            if (m_Action is System.Action<UIEventType, Vector2, Vector2>)
            {
                // Native coordinates are GUI-style pixels and are flipped to screen space before
                // world conversion. Deltas are divided into units and flipped vertically to match.
                // Conversion and the action run on the main thread via the callback queue.
                var _Queue = ((UIAndroidKeyboard)UIKeyboard.instance).m_CallbackQueue;
                lock (_Queue)
                {
                    _Queue.Enqueue(() =>
                    {
                        var _Point = UIUtils.GUIToScreenPoint(new Vector2(_X, _Y));
                        Vector2 position = UICamera.Camera.ScreenToWorldPoint(_Point);
                        m_Action(UIEventTypeFromTouchType((TouchEventType)_Type), position, new Vector2(_DeltaX / UICamera.pixelSize, -_DeltaY / UICamera.pixelSize));
                    });
                }
            }
        }
    }

    /// <summary>
    /// Keyboard type change listener.
    /// </summary>
    private class KeyboardTypeChangedListener : ActionListener<bool>
    {
        /// <summary>
        /// Init this instance with delegate.
        /// </summary>
        /// <param name="_OnKeyboardChanged">On keyboard changed.</param>
        public KeyboardTypeChangedListener(System.Action<bool> _OnKeyboardChanged)
            : base(_OnKeyboardChanged, "com.casino.utils.UIKeyboard$KeyboardTypeChangedListener")
        {
        }
        /// <summary>
        /// Called when native code raises event.
        /// </summary>
        /// <param name="_IsSoftKeyboard">If set to <c>true</c> is soft keyboard.</param>
        public void keyboardChanged(bool _IsSoftKeyboard)
        {
            Invoke(_IsSoftKeyboard);
        }
    }

    /// <summary>
    /// Rect change listener.
    /// </summary>
    private class RectChangedListener : ActionListener<Rect>
    {
        /// <summary>
        /// Init this instance with delegate.
        /// </summary>
        /// <param name="_OnRectChanged">On rect changed.</param>
        public RectChangedListener(System.Action<Rect> _OnRectChanged)
            : base(_OnRectChanged, "com.casino.utils.UIKeyboard$RectChangedListener")
        {
        }
        /// <summary>
        /// Called when native code raises event with keyboard rect in pixels.
        /// </summary>
        public void rectChanged(int left, int top, int width, int height)
        {
            // The native rect is in pixels and is divided by pixelSize into UI units. For example,
            // with pixelSize 2, a height of 800 becomes 400.
            Invoke(new Rect(left / UICamera.pixelSize, top / UICamera.pixelSize, width / UICamera.pixelSize, height / UICamera.pixelSize));
        }

    }

    /// <summary>
    /// Special keys
    /// </summary>
    private class SpecialKeyListener : ActionListener<UIKeyboard.SpecialKey>
    {
        /// <summary>
        /// Init with delegate
        /// </summary>
        /// <param name="_Delegate"></param>
        public SpecialKeyListener(System.Action<UIKeyboard.SpecialKey> _Delegate)
            : base(_Delegate, "com.casino.utils.UIKeyboard$SpecialKeyListener")
        {
        }
        /// <summary>
        /// On carrège return key is pressed
        /// </summary>
        public void enter()
        {
            Invoke(UIKeyboard.SpecialKey.Enter);
        }
        /// <summary>
        /// On back button is pressed
        /// </summary>
        public void back()
        {
            Invoke(UIKeyboard.SpecialKey.Escape);
        }
    }

    /// <summary>
    /// Text listener
    /// </summary>
    private class TextChangedListener : ActionListener<string>
    {
        /// <summary>
        /// Init with delegate
        /// </summary>
        /// <param name="_Delegate"></param>
        public TextChangedListener(System.Action<string> _Delegate)
            : base(_Delegate, "com.casino.utils.UIKeyboard$TextChangedListener")
        {
        }
        /// <summary>
        /// Called on text changed
        /// </summary>
        /// <param name="_Text"></param>
        public void textChanged(string _Text)
        {
            Invoke(_Text);
        }
    }
    /// <summary>
    /// Keyboard state listener
    /// </summary>
    private class KeyboardStateChangedListener : ActionListener<bool>
    {
        /// <summary>
        /// Init with delegate
        /// </summary>
        /// <param name="_Delegate"></param>
        public KeyboardStateChangedListener(System.Action<bool> _Delegate)
            : base(_Delegate, "com.casino.utils.UIKeyboard$KeyboardStateChangedListener")
        {
        }
        /// <summary>
        /// Called on keyboard shown or hidden
        /// </summary>
        /// <param name="_IsShowing"></param>
        public void stateChanged(bool _IsShowing)
        {
            Invoke(_IsShowing);
        }
    }

    /// <summary>
    /// Base action listener
    /// </summary>
    private abstract class ActionListener<T> : AndroidJavaProxy
    {
        /// <summary>
        /// Common with generic type
        /// </summary>
        protected System.Action<T> Delegate { get; private set; }

        /// <summary>
        /// Initialize listener with action and native java package name
        /// </summary>
        /// <param name="_Delegate"></param>
        /// <param name="_JavaName"></param>
        public ActionListener(System.Action<T> _Delegate, string _JavaName)
            : base(_JavaName)
        {
            Delegate = _Delegate;
        }
        /// <summary>
        /// Protected method for invoking delegate
        /// </summary>
        /// <param name="_Param"></param>
        protected void Invoke(T _Param)
        {
            if (Delegate != null)
            {
                // Native callbacks arrive off the Unity main thread. They are only queued here,
                // under the queue's lock, and run later in LateUpdate. The cast assumes the
                // singleton is this Android class.
                lock (((UIAndroidKeyboard)UIKeyboard.instance).m_CallbackQueue)
                {
                    ((UIAndroidKeyboard)UIKeyboard.instance).m_CallbackQueue.Enqueue(() => Delegate.Invoke(_Param));
                }
            }
        }
    }

    protected override void LateUpdate()
    {
        // The lock is held while callbacks run, so native threads block on Invoke until the whole
        // queue is drained.
        lock (m_CallbackQueue)
        {
            while (m_CallbackQueue.Count > 0)
            {
                System.Action callback = m_CallbackQueue.Dequeue();
                if (callback != null)
                {
                    callback();
                }
            }
        }
        // The base runs after queued callbacks so owner changes made by them are applied before
        // the field rect is pushed to native.
        base.LateUpdate();

        var rectAndroid = m_Instance.Call<AndroidJavaObject>("getScreenRect");
        var _tempRect = new Rect(rectAndroid.Get<int>("left"), rectAndroid.Get<int>("top"), 0, 0);
        // The Android Rect holds edges, so width and height are derived. For example, left 0 and
        // right 1080 give width 1080.
        _tempRect.width = rectAndroid.Get<int>("right") - _tempRect.x;
        _tempRect.height = rectAndroid.Get<int>("bottom") - _tempRect.y;
        //count in unit
        var rect = new Rect(_tempRect.x / UICamera.pixelSize, _tempRect.y / UICamera.pixelSize, _tempRect.width / UICamera.pixelSize, _tempRect.height / UICamera.pixelSize);
        // Comparing with the cached rect means the rect-changed event and camera shift fire only
        // when the visible area actually changes.
        if (rect != m_ScreenRect)
        {
            m_ScreenRect = rect;
            InvokeKbRectChanged(GetRectFromScreenRect(m_ScreenRect));
        }

        // A visible area at least the camera height minus one unit means the keyboard is gone. If
        // native also reports it hidden, the field stops editing.
        if (Owner.IsNotNULL() && rect.height > UICamera.height - 1 && !m_NativeShowing)
        {
            DetachKeyboardFromOwner();
        }

        if (m_HidingRequest)
        {
            NativeHide();
            m_HidingRequest = false;
        }
    }

    private void OnTextChanged(string _NewText)
    {
        string text = InvokeTextChanged(_NewText);
        // The owner may filter the text, for example for max length or allowed characters. Only a
        // changed result is pushed back, which avoids a set-and-echo loop.
        if (text != _NewText)
        {
            SetText(text);
        }
    }

    //Game part
    private Rect GetRectFromScreenRect(Rect _ScreenRect)
    {
        // The visible screen height becomes the keyboard's y. The keyboard height is the camera
        // height minus that height. For example, camera height 1000 and visible height 600 give a
        // keyboard at y 600 with height 400.
        return new Rect(_ScreenRect.x, _ScreenRect.height, UICamera.width - _ScreenRect.x, UICamera.height - _ScreenRect.height);
    }

    private byte[] StringToBytes(string _Text)
    {
        return Encoding.Unicode.GetBytes(_Text);
    }

    private void OnApplicationPause(bool _Pause)
    {
        // Hide only sets the deferred flag. NativeHide runs on every pause change, both on pause
        // and on resume.
        if (_Pause)
            Hide();
        NativeHide();
    }
}
