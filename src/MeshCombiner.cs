/*
 * Merges many source meshes into one Unity Mesh so they draw as one object. Each source is tracked
 * as a MeshPiece that records where its vertices and triangle indices start in the shared lists.
 * Pieces move, rotate or vanish by rewriting their own vertex range from a kept local copy. These
 * edits only raise dirty flags, and LateUpdate rebuilds the Mesh once per frame. Per-piece shader
 * values go into a 64-slot array that is uploaded just before rendering. A combiner that already
 * has a MeshFilter at Awake counts as serialized: it drops its source lists, never rebuilds, and
 * hands out stored pieces through GetSerializedMesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombiner : MonoBehaviour
{
    #region Container classes
    /// <summary>
    /// One source mesh inside a combiner. It keeps the offsets into the combiner's lists, a local
    /// copy of the mesh data and its current transform. The arrays are private and not marked
    /// SerializeField, so a deserialized piece keeps its offsets and transforms but has null
    /// arrays.
    /// </summary>
    [System.Serializable]
    public class MeshPiece
    {
        #region members-locals
        /// <summary>
        /// Index of this piece's first vertex in the combiner's vertex, normal, UV and tangent
        /// lists.
        /// </summary>
        [SerializeField] private int m_SFVertexIndex;
        [SerializeField] private int m_SFTrisIndex;
        /// <summary>
        /// Local-space vertices as they were added. Every reposition starts from these, so
        /// transforms never pile up.
        /// </summary>
        private Vector3[] m_SFVertices;
        private Vector3[] m_SFNormals;
        private Vector2[] m_SFUV;
        private int[] m_SFTris;
        [SerializeField] private Vector3 m_SFPivot;
        [SerializeField] private Vector3 m_SFPosition;
        [SerializeField]  private Vector3 m_SFRotation;
        [SerializeField]  private Vector3 m_SFInitPos;

        /// <summary>
        /// Set by the constructor or SetCombiner and cleared by Release. Of the methods that call
        /// it, only SetPosAndRot and SetLayer check for null.
        /// </summary>
        private MeshCombiner m_Combiner;
        #endregion
        #region Properties

        /// <summary>
        /// Pivot and InitPos both receive the add position. Position starts at zero until the
        /// combiner's SetPosition, which runs right after construction, sets it.
        /// </summary>
        public MeshPiece(MeshCombiner _Combiner, Vector3[] _Vertices, Vector3[] _Normals, Vector2[] _UV, int _VertexIndex, int[] _Tris, int _TrisIndex, Vector3 _Pivot)
        {
            m_Combiner = _Combiner;
            Vertices = _Vertices;
            Normals = _Normals;
            UV = _UV;
            Tris = _Tris;
            VertexIndex = _VertexIndex;
            TrisIndex = _TrisIndex;
            Pivot = _Pivot;
            Position = Vector3.zero;
            Rotation = Vector3.zero;
            InitPos = _Pivot;
        }

        public object Owner
        {
            get;
            set;
        }

        public int VertexIndex
        {
            get { return m_SFVertexIndex; }
            private set { m_SFVertexIndex = value; }
        }

        /// <summary>
        /// Mesh.Triangles index
        /// </summary>
        public int TrisIndex
        {
            get { return m_SFTrisIndex; }
            private set { m_SFTrisIndex = value; }
        }

        public Vector3[] Vertices
        {
            get { return m_SFVertices; }
            private set { m_SFVertices = value; }
        }

        public Vector3[] Normals
        {
            get { return m_SFNormals; }
            private set { m_SFNormals = value; }
        }

        public Vector2[] UV
        {
            get { return m_SFUV; }
            private set { m_SFUV = value; }
        }

        public int[] Tris
        {
            get { return m_SFTris; }
            private set { m_SFTris = value; }
        }

        public Vector3 Pivot
        {
            get { return m_SFPivot; }
            private set { m_SFPivot = value; }
        }

        public Vector3 Position
        {
            get { return m_SFPosition; }
            set { m_SFPosition = value; }
        }

        public Vector3 Rotation
        {
            get { return m_SFRotation; }
            set { m_SFRotation = value; }
        }

        public Vector3 InitPos
        {
            get { return m_SFInitPos; }
            set { m_SFInitPos = value; }
        }

        /// <summary>
        /// Vertices in world space
        /// </summary>
        public Vector3[] WCSVertices
        {
            // Offsets by Position only and does not apply Rotation. For example, a vertex (1,0,0)
            // with Position (0,2,0) gives (1,2,0). A new array is built on each read.
            get
            {
                Vector3[] verts = new Vector3[Vertices.Length];
                for (int i = 0; i < verts.Length; ++i)
                    verts[i] = Vertices[i] + Position;
                return verts;
            }
        }
        #endregion

        public void Release()
        {
            m_Combiner = null;
        }

        public void SetAttrib(int _Index, Vector4 _Attrib)
        {
            // Reaches the combiner's private SetAttrib, which a nested class may do. _Index must
            // lie within the 64 slots.
            m_Combiner.SetAttrib(_Index, _Attrib);
        }

        public void SetCombiner(MeshCombiner _Combiner)
        {
            m_Combiner = _Combiner;
        }

        public void SetPos(Vector3 _Pos)
        {
            // Keeps the piece's current Rotation and replaces only its position.
            m_Combiner.SetPosition(this, _Pos);
        }

        public void Rotate(Vector3 _Angle)
        {
            // _Angle is an absolute Euler rotation, not added to the old one. The current Position
            // is kept.
            m_Combiner.Rotate(this, _Angle);
        }

        public void SetPosAndRot(Vector3 _Pos, Vector3 _Rot)
        {
            if (m_Combiner != null)
                m_Combiner.SetPosAndRot(this, _Pos, _Rot);
        }

        public void ModifyTangents(Vector4[] _Tangents)
        {
            m_Combiner.ModifyTangents(this, _Tangents);
        }

        public void Remove()
        {
            // The piece's vertex range stays reserved. Its vertices are only collapsed to the
            // origin.
            m_Combiner.Remove(this);
        }

        public void FreeSrc()
        {
            // After this, SetPosAndRot does nothing for this piece, because it returns when
            // Vertices is null.
            m_SFVertices = null;
            m_SFNormals = null;
            m_SFUV = null;
            m_SFTris = null;
        }

        public void SetLayer(int _Layer)
        {
            if (m_Combiner != null)
            {
                // The layer belongs to the combiner's GameObject, so it changes for every piece
                // that shares this combiner.
                m_Combiner.gameObject.SetLayer(_Layer, true);
            }
        }
    }

    #endregion
    #region members-locals
    private MeshFilter m_MeshFilter;
    private Mesh m_Mesh;
    private MeshRenderer m_Renderer;

    /// <summary>
    /// Vertices, normals, UVs and tangents are parallel lists with one entry per vertex. m_Tris
    /// holds indices into them.
    /// </summary>
    private List<Vector3> m_Vertices = new List<Vector3>();
    private List<Vector3> m_Normals = new List<Vector3>();
    private List<Vector2> m_UV = new List<Vector2>();
    private List<int> m_Tris = new List<int>();
    private List<Vector4> m_Tangents = new List<Vector4>();

    /// <summary>
    /// Uploaded to the shader as _Attribs. Its length fixes the valid attribute indices at 0 to 63.
    /// </summary>
    private Vector4[] m_ShaderAttributes = new Vector4[64];

    private bool m_IsShaderAttributesChanged;

    /// <summary>
    /// Set by AddMesh. Together with m_VertsChanged it triggers a full rebuild. m_TangentsChanged
    /// alone triggers a tangent-only upload.
    /// </summary>
    private bool m_Changed;
    private bool m_VertsChanged;
    private bool m_TangentsChanged;
    /// <summary>
    /// Overwritten by each AddMesh call, so the flag from the latest add governs ModifyTangents for
    /// every piece.
    /// </summary>
    [SerializeField] private bool m_CustomTangents;

    private List<MeshPiece> m_Pieces = new List<MeshPiece>();
    /// <summary>
    /// Pieces added minus pieces removed. With m_Done it decides IsEmpty.
    /// </summary>
    private int m_ActiveRefs;
    /// <summary>
    /// Set when a mesh did not fit, so no more pieces will be added here.
    /// </summary>
    private bool m_Done;

    [SerializeField] private MeshPiece[] m_SFPieces;
    /// <summary>
    /// Next stored piece to hand out from m_SFPieces.
    /// </summary>
    private int m_SerializedIndex;
    private bool m_Serialized;
    #endregion
    #region Life cycle

    public void Release()
    {
        // Unlinks each piece from this combiner before dropping the lists. The GameObject itself
        // is not destroyed here.
        for (int i = 0; i < m_Pieces.Count; ++i)
        {
            m_Pieces[i].Release();
            m_Pieces[i] = null;
        }
        m_Pieces.Clear();
        m_Pieces = null;
        m_MeshFilter = null;
        m_Mesh = null;
    }
    #endregion
    #region Static API
    public static MeshCombiner Instantiate(Material _Material)
    {
        // AddComponent runs Awake at once, before the renderer exists. Awake therefore finds no
        // MeshFilter and makes a fresh Mesh, and its renderer lookup returns null, which is why
        // the renderer is assigned here afterward.
        GameObject go = new GameObject("MeshCombiner");
        MeshCombiner combiner = go.AddComponent<MeshCombiner>();
        combiner.m_Renderer = go.AddComponent<MeshRenderer>();
        combiner.m_Renderer.sharedMaterial = _Material;
        return combiner;
    }
    #endregion
    #region Properties
    /// <summary>
    /// True only once the combiner has filled up and every piece in it has been removed.
    /// </summary>
    public bool IsEmpty
    {
        get { return m_Done && m_ActiveRefs == 0; }
    }
    #endregion

    #region Life-cycle
    void Awake()
    {
        m_Renderer = gameObject.GetComponent<MeshRenderer>();
        // An existing MeshFilter marks a combiner that was loaded with finished mesh data. The
        // serialized branch expects m_SFPieces to be non-null.
        m_Serialized = gameObject.GetComponent<MeshFilter>() != null;
        if (!m_Serialized) // create mesh slowly
        {
            m_MeshFilter = gameObject.AddComponent<MeshFilter>();
            m_Mesh = new Mesh();
            m_MeshFilter.mesh = m_Mesh;
        }
        else // make mesh slowly, but the calculations are already complete
        {
            for (int i = 0; i < m_SFPieces.Length; ++i)
            {
                m_SFPieces[i].SetCombiner(this);
            }
            for (int i = 0; i < m_Pieces.Count; i++)
            {
                m_Pieces[i].FreeSrc();
            }
            // Drops the source lists, because a serialized combiner never rebuilds its Mesh.
            FreeSrc();
        }
    }

    void LateUpdate()
    {
        if (m_Serialized)
            return;
        if (m_Changed || m_VertsChanged)
        {
            // Clear comes first, and vertices are set before triangles, so the Mesh never holds
            // indices that point past its vertex count. A fixed 1000-unit box around the origin
            // stands in for bounds, so moving pieces never needs the bounds recomputed.
            m_Mesh.Clear();
            m_Mesh.vertices = m_Vertices.ToArray();
            m_Mesh.uv = m_UV.ToArray();
            m_Mesh.normals = m_Normals.ToArray();
            m_Mesh.triangles = m_Tris.ToArray();
            m_Mesh.tangents = m_Tangents.ToArray();
            m_Mesh.bounds = new Bounds(Vector3.zero , 1000f * Vector3.one);

            m_Changed = false;
            m_VertsChanged = false;
        }
        else if(m_TangentsChanged)
        {
            m_Mesh.tangents = m_Tangents.ToArray();
            m_TangentsChanged = false;
        }
    }

    void OnWillRenderObject()
    {
        if (m_Renderer != null && m_IsShaderAttributesChanged)
        {
            // Renderer.material gives this renderer its own material instance. The flag is cleared
            // after the first upload, so other cameras in the same frame skip it.
            m_Renderer.material.SetVectorArray("_Attribs", m_ShaderAttributes);
            m_IsShaderAttributesChanged = false;
        }
    }

    public void FreeSrc()
    {
        m_Vertices.Clear();
        m_Vertices = null;
        m_Normals.Clear();
        m_Normals = null;
        m_UV.Clear();
        m_UV = null;
        m_Tris.Clear();
        m_Tris = null;
        m_Tangents.Clear();
        m_Tangents = null;
    }
    #endregion

    public MeshPiece GetSerializedMesh()
    {
        // Returns the stored pieces in order, once each. With three pieces, calls give [0], [1],
        // [2], then null.
        if (m_SFPieces != null && m_SerializedIndex < m_SFPieces.Length)
        {
            m_SerializedIndex++;
            return m_SFPieces[m_SerializedIndex - 1];
        }

        return null;
    }

    #region API functions

    public MeshPiece AddMesh(Mesh _Mesh, Vector3 _Position, bool _CustomTangents = false)
    {
        // Compares the incoming vertex count plus the triangle indices already stored against
        // 65534. For example, 60000 stored indices and a 6000-vertex mesh give 66000, so the mesh
        // is refused and the combiner is marked done.
        if (_Mesh.vertices.Length + m_Tris.Count > 65534)
        {
            m_Done = true;
            return null;
        }
        m_ActiveRefs++;
        // Offsets are taken before appending, so they point at where this mesh's data begins.
        int v_index = m_Vertices.Count;
        int tr_index = m_Tris.Count;
        m_Vertices.AddRange(_Mesh.vertices);
        m_Normals.AddRange(_Mesh.normals);
        m_UV.AddRange(_Mesh.uv);
        m_CustomTangents = _CustomTangents;
        // Tangents are padded with zeros when they are missing or custom, which keeps the tangent
        // list aligned with the vertices.
        if (!m_CustomTangents)
        {
            Vector4[] tangents = _Mesh.tangents;
            if (tangents.Length == _Mesh.vertices.Length)
                m_Tangents.AddRange(tangents);
            else
                m_Tangents.AddRange(new Vector4[_Mesh.vertices.Length]);
        }
        else
        {
            m_Tangents.AddRange(new List<Vector4>(new Vector4[_Mesh.vertices.Length]));
        }
        int[] tris = _Mesh.triangles;
        m_Tris.AddRange(tris);
        // Shifts the copied indices by the vertex offset. With v_index 100, triangle [0,1,2]
        // becomes [100,101,102]. The piece keeps the unshifted tris.
        for (int i = tr_index; i < tr_index + tris.Length; ++i)
        {
            m_Tris[i] = tris[i - tr_index] + v_index;
        }
        MeshPiece piece = new MeshPiece(this, _Mesh.vertices, _Mesh.normals, _Mesh.uv, v_index, tris, tr_index, _Position);
        // Places the new piece at _Position with zero rotation. Its normals stay as copied.
        SetPosition(piece, _Position);
        m_Changed = true;
        m_Pieces.Add(piece);

        return piece;
    }

    /// <summary>
    /// Rebuilds the range from the local copy each call. For example, local (1,0,0) with rotation
    /// (0,90,0) and position (0,0,5) becomes (0,0,-1)+(0,0,5) = (0,0,4).
    /// </summary>
    public void SetPosAndRot(MeshPiece _Piece, Vector3 _Pos, Vector3 _Rotate)
    {
        if (_Piece.Vertices == null)
            return;
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Vertices[i] = Quaternion.Euler(_Rotate) * _Piece.Vertices[i - _Piece.VertexIndex] + _Pos;
        }
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Normals[i] = Quaternion.Euler(_Rotate) * _Piece.Normals[i - _Piece.VertexIndex];
        }
        _Piece.Position = _Pos;
        _Piece.Rotation = _Rotate;
        m_VertsChanged = true;
    }

    /// <summary>
    /// Normals are left alone because the rotation does not change.
    /// </summary>
    public void SetPosition(MeshPiece _Piece, Vector3 _Pos)
    {
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Vertices[i] = Quaternion.Euler(_Piece.Rotation) * _Piece.Vertices[i - _Piece.VertexIndex] + _Pos;
        }
        _Piece.Position = _Pos;
        m_VertsChanged = true;
    }

    /// <summary>
    /// Collapsing every vertex to the origin makes the piece's triangles degenerate, so it stops
    /// drawing. Its space in the lists is not reclaimed.
    /// </summary>
    public void Remove(MeshPiece _Piece)
    {
        m_ActiveRefs--;
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Vertices[i] = new Vector3(0f, 0f, 0f);
        }
        m_VertsChanged = true;
    }

    public void Rotate(MeshPiece _Piece, Vector3 _Rotate)
    {
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Vertices[i] = Quaternion.Euler(_Rotate) * _Piece.Vertices[i - _Piece.VertexIndex] + _Piece.Position;
        }
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Normals[i] = Quaternion.Euler(_Rotate) * _Piece.Normals[i - _Piece.VertexIndex];
        }
        _Piece.Rotation = _Rotate;
        m_VertsChanged = true;
    }

    /// <summary>
    /// _Tangents must hold at least as many entries as the piece has vertices. The tangents are
    /// written without any change to the vertices.
    /// </summary>
    public void ModifyTangents(MeshPiece _Piece, Vector4[] _Tangents)
    {
        if (!m_CustomTangents)
        {
            Print.LogError("Attempt to modify mesh tangents in the buffer without custom tangents flag!");
            return;
        }
        for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i)
        {
            m_Tangents[i] = _Tangents[i - _Piece.VertexIndex];
        }
        m_TangentsChanged = true;
    }

    private void SetAttrib(int _Index, Vector4 _Attrib)
    {
        m_ShaderAttributes[_Index] = _Attrib;
        m_IsShaderAttributesChanged = true;
    }

    #endregion
}
