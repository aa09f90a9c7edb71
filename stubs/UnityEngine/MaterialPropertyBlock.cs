// Stand-in for the Unity engine: MaterialPropertyBlock, per-renderer property values.
namespace UnityEngine
{
    /// <summary>
    /// Values live in a PropertyStore keyed by Shader.PropertyToID ids, so the name and id
    /// overloads of a setter reach the same entry; SetInt stores a float, and each array setter
    /// stores a copy, never the caller's array.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        internal PropertyStore m_Properties = new PropertyStore();

        public bool isEmpty { get { return m_Properties.Count == 0; } }

        public void Clear() { m_Properties.Clear(); }

        public void SetFloat(string name, float value) { m_Properties.Set(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties.Set(nameID, value); }
        public void SetInt(string name, int value) { m_Properties.Set(Shader.PropertyToID(name), (float)value); }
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
        public void SetFloatArray(string name, float[] values) { m_Properties.Set(Shader.PropertyToID(name), (float[])values.Clone()); }
        public void SetFloatArray(int nameID, float[] values) { m_Properties.Set(nameID, (float[])values.Clone()); }
        public void SetVectorArray(string name, System.Collections.Generic.List<Vector4> values) { m_Properties.Set(Shader.PropertyToID(name), values.ToArray()); }
        public void SetFloatArray(string name, System.Collections.Generic.List<float> values) { m_Properties.Set(Shader.PropertyToID(name), values.ToArray()); }

        public float GetFloat(string name) { return m_Properties.Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_Properties.Get<float>(nameID); }
        public Color GetColor(string name) { return m_Properties.Get<Color>(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_Properties.Get<Color>(nameID); }
        public Vector4 GetVector(string name) { return m_Properties.Get<Vector4>(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return m_Properties.Get<Vector4>(nameID); }
        public Matrix4x4 GetMatrix(string name) { return m_Properties.Get<Matrix4x4>(Shader.PropertyToID(name)); }
        public Texture GetTexture(string name) { return m_Properties.Get<Texture>(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return m_Properties.Get<Texture>(nameID); }
    }
}
