// Stand-in for the Unity engine: Input, the device's touches, mouse and keys, played from an input script.
// Script lines: "tap X Y" (screen pixels, origin bottom left), "tap <GameObject path>" (the object's screen
// point through the camera that sees it), "drag X1 Y1 X2 Y2" (pressed at the first point, moved to the second
// over ten frames, lifted there), "type <text>", "key <KeyCode>", "wait <seconds>"; '#' starts a comment.
// Without a script there is no input.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<string> s_Script = new Queue<string>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly Queue<Vector2> s_Moves = new Queue<Vector2>();
        static Vector3 s_MousePosition;
        static string s_InputString = string.Empty;
        static float s_WaitUntil;
        static Vector2? s_PendingRelease;

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Touch is reported as supported whatever the device, where Unity reports what the device
        /// actually has.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        /// <summary>
        /// The setter has no effect in this stub: scripted touches always move the mouse and press
        /// its first button, where Unity stops that when this is false.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// A mouse is reported present whatever the device, where Unity reports whether one is
        /// connected.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Always zero, since no scroll is ever played, where Unity reports the wheel's movement
        /// this frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static string inputString { get { return s_InputString; } }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        /// <summary>
        /// A fixed value, where Unity gives the accelerometer's current reading.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static LocationService location { get; } = new LocationService();
        /// <summary>
        /// Always LandscapeLeft, where Unity reports the device's physical orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Gives zero for every name, where Unity gives the axis's current value and throws for a
        /// name not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        // Played to its end: the last line played and its wait, if it was one, waited out.
        internal static bool ScriptDone { get { return s_Script.Count == 0 && s_PendingRelease == null && s_Held.Count == 0 && Time.time >= s_WaitUntil; } }

        internal static void SetScript(IEnumerable<string> lines)
        {
            s_Script.Clear();
            foreach (string line in lines)
            {
                string l = line.Trim();
                if (l.Length > 0 && !l.StartsWith("#")) s_Script.Enqueue(l);
            }
            s_WaitUntil = Time.time;
        }

        internal static void Reset()
        {
            s_Script.Clear();
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Touches.Clear();
            s_Moves.Clear();
            s_InputString = string.Empty;
            s_PendingRelease = null;
            s_WaitUntil = 0f;
        }

        // Called at the start of each frame: ends last frame's presses, then plays the next script line.
        internal static void NewFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Touches.Clear();
            s_InputString = string.Empty;
            foreach (KeyCode key in new List<KeyCode>(s_Held))
            {
                if (key >= KeyCode.Mouse0) continue;
                s_Held.Remove(key);
                s_Up.Add(key);
            }
            if (s_Moves.Count > 0)
            {
                Vector2 move = s_Moves.Dequeue();
                s_MousePosition = move;
                s_Touches.Add(new Touch { fingerId = 0, position = move, rawPosition = move, phase = TouchPhase.Moved });
                return;
            }
            if (s_PendingRelease != null)
            {
                Vector2 p = s_PendingRelease.Value;
                s_PendingRelease = null;
                s_Held.Remove(KeyCode.Mouse0);
                s_Up.Add(KeyCode.Mouse0);
                s_Touches.Add(new Touch { fingerId = 0, position = p, rawPosition = p, phase = TouchPhase.Ended, tapCount = 1 });
                return;
            }
            if (s_Script.Count == 0 || Time.time < s_WaitUntil) return;
            Play(s_Script.Dequeue());
        }

        static void Play(string line)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                    Vector2 point;
                    if (TryScreenPoint(arg, out point)) Press(point);
                    else Debug.LogWarning("Input script: nothing to tap at '" + arg + "'");
                    break;
                case "drag":
                    string[] ends = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    Vector2 from, to;
                    if (ends.Length == 4 && TryScreenPoint(ends[0] + " " + ends[1], out from) && TryScreenPoint(ends[2] + " " + ends[3], out to))
                    {
                        Press(from);
                        for (int step = 1; step <= 10; step++) s_Moves.Enqueue(Vector2.Lerp(from, to, step / 10f));
                        s_PendingRelease = to;
                    }
                    else Debug.LogWarning("Input script: no points to drag in '" + arg + "'");
                    break;
                case "type":
                    s_InputString = arg;
                    TouchScreenKeyboard.Type(arg);
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(arg, true, out key))
                    {
                        s_Held.Add(key);
                        s_Down.Add(key);
                        if (key == KeyCode.Return || key == KeyCode.KeypadEnter) TouchScreenKeyboard.Submit();
                        if (key == KeyCode.Backspace) s_InputString = "\b";
                        else if (key == KeyCode.Return) s_InputString = "\n";
                    }
                    else Debug.LogWarning("Input script: unknown key '" + arg + "'");
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) s_WaitUntil = Time.time + seconds;
                    break;
                default:
                    Debug.LogWarning("Input script: unknown line '" + line + "'");
                    break;
            }
        }

        static void Press(Vector2 point)
        {
            s_MousePosition = point;
            s_Held.Add(KeyCode.Mouse0);
            s_Down.Add(KeyCode.Mouse0);
            s_Touches.Add(new Touch { fingerId = 0, position = point, rawPosition = point, phase = TouchPhase.Began, tapCount = 1 });
            s_PendingRelease = point;
        }

        static bool TryScreenPoint(string arg, out Vector2 point)
        {
            string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                point = new Vector2(x, y);
                return true;
            }
            point = Vector2.zero;
            GameObject go = GameObject.Find(arg);
            if ((object)go == null) return false;
            Vector3 world = go.transform.position;
            Renderer r = go.GetComponent<Renderer>();
            if ((object)r != null && r.bounds.size != Vector3.zero) world = r.bounds.center;
            Camera cam = Camera.ForLayer(go.layer);
            point = (object)cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
            return true;
        }
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }
}
