// Stand-in for the Unity engine: TouchScreenKeyboard, the on-screen keyboard; the input script's "type" lines fill it.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard s_Open;

        string m_Text;

        TouchScreenKeyboard(string text) { m_Text = text ?? string.Empty; }

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public bool active
        {
            get { return ReferenceEquals(s_Open, this); }
            set { if (!value && active) s_Open = null; else if (value) s_Open = this; }
        }
        public bool done { get; private set; }
        /// <summary>
        /// Nothing in this stub ever sets it, so status never reports Canceled or LostFocus.
        /// </summary>
        public bool wasCanceled { get; private set; }
        public Status status { get { return done ? Status.Done : (wasCanceled ? Status.Canceled : Status.Visible); } }
        public int characterLimit { get; set; }

        /// <summary>
        /// This stub always gives true, while in Unity the answer depends on the platform.
        /// </summary>
        public static bool isSupported { get { return true; } }
        public static bool visible { get { return s_Open != null; } }
        public static bool hideInput { get; set; }
        public static Rect area { get { return s_Open != null ? new Rect(0f, 0f, Screen.width, Screen.height * 0.4f) : new Rect(); } }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
        /// <summary>
        /// Only text and characterLimit are kept here; the keyboard type, autocorrection,
        /// multiline, secure, alert and placeholder arguments are ignored, unlike Unity.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false,
            bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            s_Open = new TouchScreenKeyboard(text);
            s_Open.characterLimit = characterLimit;
            return s_Open;
        }

        internal static void Type(string text)
        {
            if (s_Open == null) return;
            string t = s_Open.m_Text + text;
            if (s_Open.characterLimit > 0 && t.Length > s_Open.characterLimit) t = t.Substring(0, s_Open.characterLimit);
            s_Open.m_Text = t;
        }

        internal static void Submit()
        {
            if (s_Open == null) return;
            s_Open.done = true;
            s_Open = null;
        }

        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2,
            LostFocus = 3
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
        NintendoNetworkAccount = 8,
        Social = 9,
        Search = 10
    }
}
