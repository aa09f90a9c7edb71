// Stand-in for the Unity engine: Material, a shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Property values, keywords and override tags are kept in memory and never checked against the
    /// shader, so queries that Unity answers from the shader get fixed or stored answers here.
    /// </summary>
    public class Material : Object
    {
        PropertyStore m_Properties = new PropertyStore();
        HashSet<string> m_Keywords = new HashSet<string>();
        Shader m_Shader;
        int m_RenderQueue = -1;

        static readonly int s_Color = Shader.PropertyToID("_Color");
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        public Material(Shader shader) { m_Shader = shader; name = (object)shader != null ? shader.name : string.Empty; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties = source.m_Properties.Copy();
            m_Keywords = new HashSet<string>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : ((object)m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }
        public Color color { get { return GetColor(s_Color); } set { SetColor(s_Color, value); } }
        public Texture mainTexture { get { return GetTexture(s_MainTex); } set { SetTexture(s_MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public string[] shaderKeywords
        {
            get { return new List<string>(m_Keywords).ToArray(); }
            set { m_Keywords = new HashSet<string>(value ?? new string[0]); }
        }
        /// <summary>
        /// Fixed at 1 whatever the shader, while Unity returns the number of passes the shader has.
        /// </summary>
        public int passCount { get { return 1; } }

        Dictionary<string, string> m_Tags = new Dictionary<string, string>();

        public void SetOverrideTag(string tag, string val) { m_Tags[tag] = val; }
        public string GetTag(string tag, bool searchFallbacks) { return GetTag(tag, searchFallbacks, string.Empty); }
        /// <summary>
        /// Only tags set through SetOverrideTag are found, and searchFallbacks is ignored, while
        /// Unity also reads the shader's own tags and, when asked, its fallbacks.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            string v;
            return m_Tags.TryGetValue(tag, out v) ? v : defaultValue;
        }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        /// <summary>
        /// True for every name once any shader is set, while Unity answers whether that shader
        /// declares the property.
        /// </summary>
        public bool HasProperty(int nameID) { return (object)m_Shader != null; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void SetFloat(string name, float value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties.Set(nameID, value); }
        public void SetInt(string name, int value) { m_Properties.Set(Shader.PropertyToID(name), (float)value); }
        public void SetInt(int nameID, int value) { m_Properties.Set(nameID, (float)value); }
        public void SetColor(string name, Color value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Properties.Set(nameID, value); }
        public void SetVector(string name, Vector4 value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Properties.Set(nameID, value); }
        public void SetMatrix(string name, Matrix4x4 value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Properties.Set(nameID, value); }
        public void SetTexture(string name, Texture value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Properties.Set(nameID, value); }
        public void SetVectorArray(string name, Vector4[] values) { m_Properties.Set(Shader.PropertyToID(name), (Vector4[])values.Clone()); }
        public void SetVectorArray(int nameID, Vector4[] values) { m_Properties.Set(nameID, (Vector4[])values.Clone()); }
        public void SetVectorArray(string name, List<Vector4> values) { m_Properties.Set(Shader.PropertyToID(name), values.ToArray()); }
        public void SetFloatArray(string name, float[] values) { m_Properties.Set(Shader.PropertyToID(name), (float[])values.Clone()); }
        public void SetFloatArray(int nameID, float[] values) { m_Properties.Set(nameID, (float[])values.Clone()); }
        public void SetTextureOffset(string name, Vector2 value) { m_Properties.Set(Shader.PropertyToID(name + "_Offset"), value); }
        public void SetTextureScale(string name, Vector2 value) { m_Properties.Set(Shader.PropertyToID(name + "_Scale"), value); }

        public float GetFloat(string name) { return m_Properties.Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_Properties.Get<float>(nameID); }
        public int GetInt(string name) { return m_Properties.Get<int>(Shader.PropertyToID(name)); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_Properties.Has(nameID) ? m_Properties.Get<Color>(nameID) : Color.white; }
        public Vector4 GetVector(string name) { return m_Properties.Get<Vector4>(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return m_Properties.Get<Vector4>(nameID); }
        public Matrix4x4 GetMatrix(string name) { return m_Properties.Get<Matrix4x4>(Shader.PropertyToID(name)); }
        public Texture GetTexture(string name) { return m_Properties.Get<Texture>(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return m_Properties.Get<Texture>(nameID); }
        public Vector4[] GetVectorArray(string name) { return m_Properties.Get<Vector4[]>(Shader.PropertyToID(name)); }
        public Vector2 GetTextureOffset(string name) { return m_Properties.Get<Vector2>(Shader.PropertyToID(name + "_Offset")); }
        public Vector2 GetTextureScale(string name)
        {
            int id = Shader.PropertyToID(name + "_Scale");
            return m_Properties.Has(id) ? m_Properties.Get<Vector2>(id) : Vector2.one;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties.CopyFrom(mat.m_Properties);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        /// <summary>
        /// Returns true without activating anything, while Unity sets up that shader pass for
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        internal override void AfterClone()
        {
            m_Properties = m_Properties.Copy();
            m_Keywords = new HashSet<string>(m_Keywords);
            m_Tags = new Dictionary<string, string>(m_Tags);
        }
    }
}
