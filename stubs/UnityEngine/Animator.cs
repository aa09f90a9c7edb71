// Stand-in for the Unity engine: Animator. It plays no clips: it keeps its parameters and layer weights, and the
// state named by Play, whose time advances with the frame loop; a controller asset's state machine it runs
// (see AnimatorController).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always empty here; Unity lists the clips the controller uses.
        /// </summary>
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return false; } }
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get { return 0f; } }
        public float duration { get { return 0f; } }
        public bool IsName(string name) { return false; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class Animator : Behaviour, IFrameTicker
    {
        // A state with no clip lasts one second.
        const float StateLength = 1f;

        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        /// <summary>
        /// Fixed at one here; Unity reports the controller's layers.
        /// </summary>
        public int layerCount { get { return 1; } }
        public AnimatorControllerParameter[] parameters
        {
            get { return runtimeAnimatorController is AnimatorController ? ((AnimatorController)runtimeAnimatorController).Parameters : new AnimatorControllerParameter[0]; }
        }
        public bool isInitialized { get { return (object)runtimeAnimatorController != null; } }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFF);
        }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }
        /// <summary>
        /// dampTime and deltaTime are ignored, so the value is set at once; Unity moves toward it
        /// over the damp time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is int ? (int)v : 0; }
        public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(string name) { m_Parameters[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { m_Parameters[id] = false; }

        public float GetLayerWeight(int layerIndex) { float w; return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : null; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
            info.m_FullPath = stateName.IndexOf('.') >= 0 ? StringToHash(stateName) : StringToHash((GetLayerName(l) ?? "Layer") + "." + stateName);
            info.m_NormalizedTime = normalizedTime == float.NegativeInfinity ? 0f : normalizedTime;
            info.m_Length = StateLength;
            info.m_Speed = 1f;
            m_States[l] = info;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            int l = layer < 0 ? 0 : layer;
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = stateNameHash;
            info.m_FullPath = stateNameHash;
            info.m_NormalizedTime = normalizedTime;
            info.m_Length = StateLength;
            info.m_Speed = 1f;
            m_States[l] = info;
        }
        /// <summary>
        /// The transition duration is ignored: the state is entered at once, with no blend.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return m_States.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        /// <summary>
        /// Never in a transition here; Unity reports true while a cross-fade is running.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] behaviours = GetBehaviours<T>();
            return behaviours.Length > 0 ? behaviours[0] : null;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return runtimeAnimatorController is AnimatorController ? ((AnimatorController)runtimeAnimatorController).GetBehaviours<T>(this) : new T[0];
        }

        public void Rebind()
        {
            m_Parameters.Clear();
            m_States.Clear();
        }
        public void StopPlayback() { }
        public void StartPlayback() { }

        // Advances the current states by deltaTime seconds (times speed); a controller asset's state machine steps.
        public void Update(float deltaTime)
        {
            if (runtimeAnimatorController is AnimatorController)
            {
                ((AnimatorController)runtimeAnimatorController).Step(this, deltaTime);
                return;
            }
            foreach (int layer in new List<int>(m_States.Keys))
            {
                AnimatorStateInfo info = m_States[layer];
                info.m_NormalizedTime += deltaTime * speed / info.m_Length;
                m_States[layer] = info;
            }
        }

        void IFrameTicker.Tick(float deltaTime)
        {
            if (isActiveAndEnabled) Update(deltaTime);
        }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }
}
