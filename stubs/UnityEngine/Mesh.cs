// Stand-in for the Unity engine: Mesh, vertex and index data kept in memory, with bounds computed from it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        Vector2[] m_UV2 = new Vector2[0];
        Vector2[] m_UV3 = new Vector2[0];
        Vector2[] m_UV4 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_BindPoses = new Matrix4x4[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Bounds m_Bounds;

        public Mesh() { }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        /// <summary>
        /// Any length is stored here. Unity rejects a normals array whose length differs from the
        /// vertex count and logs an error.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = Copy(value); } }
        public Vector2[] uv3 { get { return (Vector2[])m_UV3.Clone(); } set { m_UV3 = Copy(value); } }
        public Vector2[] uv4 { get { return (Vector2[])m_UV4.Clone(); } set { m_UV4 = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        public Color32[] colors32
        {
            get { return System.Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : System.Array.ConvertAll(value, c => (Color)c); }
        }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_BindPoses.Clone(); } set { m_BindPoses = Copy(value); } }
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_SubMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set { m_SubMeshes = new List<int[]> { Copy(value) }; }
        }
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
                if (value >= 1 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

        public void Clear() { Clear(true); }
        /// <summary>
        /// keepVertexLayout is ignored here, because this stub keeps no vertex attribute layout.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_UV3 = new Vector2[0]; m_UV4 = new Vector2[0];
            m_Colors = new Color[0]; m_BoneWeights = new BoneWeight[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_Vertices.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(m_Vertices[tris[i + 1]] - m_Vertices[tris[i]], m_Vertices[tris[i + 2]] - m_Vertices[tris[i]]);
                normals[tris[i]] += n; normals[tris[i + 1]] += n; normals[tris[i + 2]] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

        /// <summary>
        /// Fills zero vectors here, while Unity computes tangents from the normals and UVs.
        /// </summary>
        public void RecalculateTangents() { m_Tangents = new Vector4[m_Vertices.Length]; }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        /// <summary>
        /// Every channel other than 0, 1 and 2, negative ones included, writes uv4 here. Unity
        /// gives each channel its own array.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            switch (channel)
            {
                case 0: uv = uvs.ToArray(); break;
                case 1: uv2 = uvs.ToArray(); break;
                case 2: uv3 = uvs.ToArray(); break;
                default: uv4 = uvs.ToArray(); break;
            }
        }
        public void GetUVs(int channel, List<Vector2> result)
        {
            result.Clear();
            result.AddRange(channel == 0 ? m_UV : channel == 1 ? m_UV2 : channel == 2 ? m_UV3 : m_UV4);
        }
        public void SetTriangles(int[] inTriangles, int submesh)
        {
            subMeshCount = System.Math.Max(subMeshCount, submesh + 1);
            m_SubMeshes[submesh] = Copy(inTriangles);
        }
        public void SetTriangles(List<int> inTriangles, int submesh) { SetTriangles(inTriangles.ToArray(), submesh); }
        public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }
        /// <summary>
        /// The topology is ignored, so indices are stored as triangles whatever mode is passed.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetTriangles(indices, submesh); }
        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }

        public void MarkDynamic() { }
        /// <summary>
        /// Does nothing here. In Unity, passing true makes the mesh data unreadable afterwards.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }

        internal override void AfterClone()
        {
            m_Vertices = Copy(m_Vertices); m_Normals = Copy(m_Normals); m_Tangents = Copy(m_Tangents);
            m_UV = Copy(m_UV); m_UV2 = Copy(m_UV2); m_UV3 = Copy(m_UV3); m_UV4 = Copy(m_UV4);
            m_Colors = Copy(m_Colors); m_BoneWeights = Copy(m_BoneWeights); m_BindPoses = Copy(m_BindPoses);
            m_SubMeshes = m_SubMeshes.ConvertAll(Copy);
        }
    }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }
}
