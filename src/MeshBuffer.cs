/*
 * Packs many small meshes into a growing set of MeshCombiner children that all use one material,
 * so that each combiner draws its share as a single mesh. AddMesh always appends to the newest
 * combiner and creates another one when that combiner turns a mesh away. GetPrefetchedMesh hands
 * out pieces that combiners loaded with stored data already hold. Fade and Enabled push alpha and
 * active state to every combiner. Instantiate builds an empty buffer, while Init adopts combiners
 * that already exist as child objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshBuffer : MonoBehaviour
{
    private Material m_Material;
    private List<MeshCombiner> m_Combiners = new List<MeshCombiner>();
    private bool m_Enabled = true;
    private float m_Fade = 1f;

    #region Properties
    public bool Enabled
    {
        get { return m_Enabled; }
        set
        {
            m_Enabled = value;
            foreach(MeshCombiner comb in m_Combiners)
            {
                // Turning the buffer on or off also resets alpha to 1 on each material that has
                // _Color, so re-enabling shows meshes opaque while FadePhase keeps its last value.
                comb.gameObject.SetActive(value);
                if (comb.GetComponent<Renderer>().material.HasProperty("_Color"))
                {
                    Color c = comb.GetComponent<Renderer>().material.color;
                    comb.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, 1f);
                }
            }
        }
    }

    public float FadePhase
    {
        get
        {
            return m_Fade;
        }
    }
    #endregion
    #region Life cycle
    void OnDestroy()
    {
        for (int i = 0; i < m_Combiners.Count; ++i)
        {
            m_Combiners[i].Release();
            m_Combiners[i] = null;
        }
        m_Combiners.Clear();
        m_Combiners = null;
        m_Material = null;
    }
    #endregion
    #region Static API
    /// <summary>
    /// Init is not called here, so the combiner list starts empty and the first AddMesh creates a
    /// combiner.
    /// </summary>
    public static MeshBuffer Instantiate(Material _Material)
    {
        GameObject go = new GameObject("MeshBuffer");
        MeshBuffer buffer = go.AddComponent<MeshBuffer>();
        buffer.m_Material = _Material;
        return buffer;
    }

    /// <summary>
    /// Every child must carry a MeshCombiner. Each child is moved to the world origin so the
    /// positions written into its vertices are not offset by the child's own transform.
    /// </summary>
    public void Init(Material _Material)
    {
        m_Material = _Material;
        foreach (Transform ch in transform)
        {
            m_Combiners.Add(ch.GetComponent<MeshCombiner>());
            m_Combiners[m_Combiners.Count - 1].GetComponent<Renderer>().material = _Material;
            ch.transform.position = Vector3.zero;
        }

    }
    #endregion
    #region Public API
    public void Fade(float _Phase)// make all meshes fade
    {
        m_Fade = _Phase;
        foreach(MeshCombiner comb in m_Combiners)
        {
            // Inactive combiners are skipped. Clamp01 keeps alpha in range: a phase of 1.5 gives
            // 1, and -0.2 gives 0.
            if (comb.gameObject.activeSelf && comb.GetComponent<Renderer>().material.HasProperty("_Color"))
            {
                Color c = comb.GetComponent<Renderer>().material.color;
                comb.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(_Phase));
            }
        }
    }

    public MeshCombiner.MeshPiece GetPrefetchedMesh()
    {
        // Searches combiners in order and returns the first stored piece found. Each call advances
        // that combiner's index, so each piece comes out once, and the result is null once every
        // combiner is used up.
        foreach (MeshCombiner comb in m_Combiners)
        {
            MeshCombiner.MeshPiece piece = comb.GetSerializedMesh();
            if (piece != null)
            {
                return piece;
            }
        }

        return null;
    }

    public MeshCombiner.MeshPiece AddMesh(Mesh _Mesh, Vector3 _Pos, bool _NewMesh = false, bool _CustomTangents = false)
    {
        // _NewMesh forces a fresh combiner. Otherwise only the newest combiner is tried, and a
        // null result means it had no room left.
        MeshCombiner.MeshPiece piece = _NewMesh || m_Combiners.Count == 0 ? null : m_Combiners[m_Combiners.Count - 1].AddMesh(_Mesh, _Pos, _CustomTangents);
        if (piece == null)
        {
            m_Combiners.Add(MeshCombiner.Instantiate(m_Material));
            m_Combiners[m_Combiners.Count - 1].transform.parent = this.transform;
            return AddMesh(_Mesh, _Pos, false, _CustomTangents);
        }
        return piece;
    }
    #endregion
}
