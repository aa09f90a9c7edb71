// Stand-in for the Unity engine: Shader, a named shader with property ids and global values; nothing is compiled.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly HashSet<string> s_Keywords = new HashSet<string>();
        internal static readonly PropertyStore s_Globals = new PropertyStore();

        Shader() { }

        /// <summary>
        /// Always true; in Unity it is false when the shader cannot run on the current graphics
        /// hardware.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get; internal set; } = 2000;
        public int maximumLOD { get; set; }
        public static int globalMaximumLOD { get; set; }

        /// <summary>
        /// Any non-empty name gives a shader, made on the first call and reused after; Unity gives
        /// null for a name that no loaded shader has.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                Shader s;
                if (!s_Shaders.TryGetValue(name, out s))
                {
                    s = new Shader();
                    s.name = name;
                    s_Shaders[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                int id;
                // Ids count up from 1 in order of first request, so the first new name gets 1 and
                // the next gets 2; Unity promises no particular values.
                if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }

        /// <summary>
        /// Keywords are only recorded in a set and nothing is drawn, so enabling one selects no
        /// shader variant as it would in Unity.
        /// </summary>
        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

        public static void SetGlobalFloat(string name, float value) { s_Globals.Set(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals.Set(nameID, value); }
        public static void SetGlobalInt(string name, int value) { s_Globals.Set(PropertyToID(name), (float)value); }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals.Set(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals.Set(nameID, value); }
        public static void SetGlobalColor(string name, Color value) { s_Globals.Set(PropertyToID(name), value); }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals.Set(nameID, value); }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals.Set(PropertyToID(name), value); }
        public static void SetGlobalTexture(int nameID, Texture value) { s_Globals.Set(nameID, value); }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Globals.Set(PropertyToID(name), value); }
        public static float GetGlobalFloat(string name) { return s_Globals.Get<float>(PropertyToID(name)); }
        public static Vector4 GetGlobalVector(string name) { return s_Globals.Get<Vector4>(PropertyToID(name)); }
        public static Color GetGlobalColor(string name) { return s_Globals.Get<Color>(PropertyToID(name)); }
        public static Texture GetGlobalTexture(string name) { return s_Globals.Get<Texture>(PropertyToID(name)); }
    }

    // Property values by id, as materials, property blocks and the globals keep them.
    sealed class PropertyStore
    {
        internal Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void Set(int id, object value) { lock (this) m_Values[id] = value; }
        public bool Has(int id) { lock (this) return m_Values.ContainsKey(id); }
        public T Get<T>(int id)
        {
            lock (this)
            {
                object v;
                if (!m_Values.TryGetValue(id, out v) || v == null) return default(T);
                if (v is T) return (T)v;
                if (typeof(T) == typeof(float) && v is int) return (T)(object)(float)(int)v;
                if (typeof(T) == typeof(int) && v is float) return (T)(object)(int)(float)v;
                if (typeof(T) == typeof(Color) && v is Vector4) return (T)(object)(Color)(Vector4)v;
                if (typeof(T) == typeof(Vector4) && v is Color) return (T)(object)(Vector4)(Color)v;
                return default(T);
            }
        }
        public void Clear() { lock (this) m_Values.Clear(); }
        public int Count { get { lock (this) return m_Values.Count; } }
        public PropertyStore Copy()
        {
            PropertyStore copy = new PropertyStore();
            lock (this) copy.m_Values = new Dictionary<int, object>(m_Values);
            return copy;
        }
        public void CopyFrom(PropertyStore other)
        {
            Dictionary<int, object> values;
            lock (other) values = new Dictionary<int, object>(other.m_Values);
            lock (this) foreach (KeyValuePair<int, object> pair in values) m_Values[pair.Key] = pair.Value;
        }
    }
}
