// Stand-in for the Unity engine: AnimationClip and AnimationEvent. A clip holds curves set with SetCurve and
// events; SampleAnimation applies its Transform curves to an object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        struct Binding
        {
            public string Path;
            public Type Type;
            public string Property;
            public AnimationCurve Curve;
        }

        List<Binding> m_Bindings = new List<Binding>();
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length
        {
            get
            {
                float l = 0f;
                foreach (Binding b in m_Bindings)
                {
                    Keyframe[] keys = b.Curve.keys;
                    if (keys.Length > 0) l = Math.Max(l, keys[keys.Length - 1].time);
                }
                return l;
            }
        }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public Bounds localBounds { get; set; }
        public bool empty { get { return m_Bindings.Count == 0; } }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set
            {
                m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
                m_Events.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Bindings.RemoveAll(b => b.Path == relativePath && b.Type == type && b.Property == propertyName);
            if (curve != null) m_Bindings.Add(new Binding { Path = relativePath, Type = type, Property = propertyName, Curve = curve });
        }

        public void ClearCurves() { m_Bindings.Clear(); }
        /// <summary>
        /// Empty here; Unity rewrites the rotation curves so each quaternion key takes the shorter
        /// path from the one before.
        /// </summary>
        public void EnsureQuaternionContinuity() { }

        // Sets the animated Transform values (m_LocalPosition, m_LocalScale, m_LocalRotation, localEulerAngles) at a time.
        public void SampleAnimation(GameObject go, float time)
        {
            // Only Transform curves are applied here; Unity samples every bound property of the
            // clip, on any component type.
            foreach (Binding b in m_Bindings)
            {
                if (b.Type != typeof(Transform)) continue;
                Transform t = string.IsNullOrEmpty(b.Path) ? go.transform : go.transform.Find(b.Path);
                if ((object)t == null) continue;
                int dot = b.Property.LastIndexOf('.');
                if (dot < 0) continue;
                string prop = b.Property.Substring(0, dot);
                int axis = "xyzw".IndexOf(b.Property[dot + 1]);
                float v = b.Curve.Evaluate(time);
                switch (prop)
                {
                    case "m_LocalPosition": { Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p; break; }
                    case "m_LocalScale": { Vector3 s = t.localScale; s[axis] = v; t.localScale = s; break; }
                    case "localEulerAnglesRaw":
                    case "localEulerAngles": { Vector3 e = t.localEulerAngles; e[axis] = v; t.localEulerAngles = e; break; }
                    case "m_LocalRotation":
                        {
                            Quaternion q = t.localRotation;
                            if (axis == 0) q.x = v; else if (axis == 1) q.y = v; else if (axis == 2) q.z = v; else q.w = v;
                            t.localRotation = Quaternion.Normalize(q);
                            break;
                        }
                }
            }
        }

        internal override void AfterClone()
        {
            m_Bindings = new List<Binding>(m_Bindings);
            m_Events = new List<AnimationEvent>(m_Events);
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimationState animationState { get; internal set; }
    }
}
