// Stand-in for the Unity engine: Animation (legacy) and AnimationState. Playing states advance with the
// frame loop, sample their clips, send their clips' events and stop at the end as their wrap mode says.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable, IFrameTicker
    {
        List<AnimationState> m_States = new List<AnimationState>();
        readonly Queue<string> m_Queue = new Queue<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public bool animatePhysics { get; set; }

        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }
        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }
        /// <summary>
        /// firstFrame and lastFrame are ignored and the whole clip is added, unlike Unity, which
        /// adds only that frame range.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => ReferenceEquals(s.clip, clip)); }
        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }
        public int GetClipCount() { return m_States.Count; }

        AnimationState DefaultState()
        {
            if ((object)clip == null) return null;
            AnimationState s = m_States.Find(x => ReferenceEquals(x.clip, clip));
            if (s == null) { s = new AnimationState(this, clip, clip.name); m_States.Add(s); }
            return s;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            AnimationState s = DefaultState();
            return s != null && Play(s.name, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState other in m_States)
            {
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) other.Stop();
            }
            s.Start();
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// fadeLength is ignored: the state starts at once at full weight and stops the others on
        /// its layer, unlike Unity, which fades over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Blend(animation, 1f); }
        public void Blend(string animation, float targetWeight)
        {
            AnimationState s = this[animation];
            if (s == null) return;
            // The weight is set at once, unlike Unity, which fades it towards targetWeight over
            // time.
            s.weight = targetWeight;
            if (!s.enabled) s.Start();
        }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
            else m_Queue.Enqueue(animation);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }

        public void Stop()
        {
            m_Queue.Clear();
            foreach (AnimationState s in m_States) s.Stop();
        }
        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.Stop();
        }
        public void Rewind()
        {
            foreach (AnimationState s in m_States) s.time = 0f;
        }
        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.time = 0f;
        }
        public void Sample()
        {
            foreach (AnimationState s in m_States) if (s.enabled && (object)s.clip != null) s.clip.SampleAnimation(gameObject, s.time);
        }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        void IFrameTicker.Tick(float deltaTime)
        {
            if (!isActiveAndEnabled) return;
            if (playAutomatically && !m_Started)
            {
                m_Started = true;
                if (!isPlaying && (object)clip != null) Play();
            }
            foreach (AnimationState s in m_States.ToArray()) if (s.enabled) s.Advance(deltaTime);
            if (!isPlaying && m_Queue.Count > 0) Play(m_Queue.Dequeue());
        }
        bool m_Started;

        internal override void AfterClone()
        {
            List<AnimationState> states = new List<AnimationState>();
            foreach (AnimationState s in m_States) states.Add(new AnimationState(this, s.clip, s.name) { wrapMode = s.wrapMode, speed = s.speed, layer = s.layer });
            m_States = states;
        }
    }

    public sealed class AnimationState
    {
        readonly Animation m_Owner;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = (object)clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return (object)clip != null ? clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        public float normalizedSpeed
        {
            get { return length > 0f ? speed / length : 0f; }
            set { speed = value * length; }
        }

        internal void Start()
        {
            enabled = true;
            time = speed < 0f ? length : 0f;
            weight = 1f;
        }

        internal void Stop()
        {
            enabled = false;
            time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            float from = time;
            time += deltaTime * speed;
            float len = length;
            WrapMode mode = wrapMode == WrapMode.Default ? m_Owner.wrapMode : wrapMode;
            float sampleTime = time;
            if (len > 0f)
            {
                if (mode == WrapMode.Loop) sampleTime = Mathf.Repeat(time, len);
                else if (mode == WrapMode.PingPong) sampleTime = Mathf.PingPong(time, len);
                else sampleTime = Mathf.Clamp(time, 0f, len);
            }
            if ((object)clip != null) clip.SampleAnimation(m_Owner.gameObject, sampleTime);
            SendEvents(from, time, len);
            bool ended = speed >= 0f ? time >= len : time <= 0f;
            if (ended && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) Stop();
        }

        void SendEvents(float from, float to, float len)
        {
            if ((object)clip == null || to <= from) return;
            foreach (AnimationEvent e in clip.events)
            {
                bool hit = len > 0f && (wrapMode == WrapMode.Loop)
                    ? Mathf.Repeat(from, len) <= Mathf.Repeat(e.time, len) && Mathf.Repeat(e.time, len) < Mathf.Repeat(from, len) + (to - from)
                    : e.time >= from && e.time < to || (from == 0f && e.time == 0f);
                if (!hit) continue;
                e.animationState = this;
                Engine.SendAnimationEvent(m_Owner.gameObject, e);
            }
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }
}
