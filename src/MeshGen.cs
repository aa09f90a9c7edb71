/*
 * On start, replaces the object's mesh with a copy whose tangents carry a per-vertex flag. It then
 * passes two numbers packed from m_Params to the material's _Attribs array.
 */
using UnityEngine;

public class MeshGen : MonoBehaviour 
{
    private float[] m_Params = 
    {
        1f, 0f, 2f, 8f, 0f, 0f,
        0f, 5f, 6f, 7f, 0f, 9f
    };

    void Start()
    {
        Mesh OriginalMesh = GetComponent<MeshFilter>().mesh;
        Mesh mesh = new Mesh();

        Vector3[] AllVerts = OriginalMesh.vertices;
        mesh.vertices = AllVerts;

        Vector4[] AllTangents = new Vector4[OriginalMesh.vertexCount];
        for (int i = 0; i < OriginalMesh.vertexCount; i++)
        {
            // Only the y component of each tangent is used: 1 for vertices with positive z, 0
            // otherwise. The original tangents are not copied.
            AllTangents[i] = new Vector4(0, AllVerts[i].z > 0 ? 1 : 0, 0, 0);
        }
        mesh.tangents = AllTangents;

        mesh.triangles = OriginalMesh.triangles;
        mesh.uv = OriginalMesh.uv;

        GetComponent<MeshFilter>().mesh = mesh;

        float fP0 = 0;
        float fP1 = 0;

        // Each group of six entries is packed as decimal digits, with the group's first entry in
        // the ones place. For example, entries 3, 1, 0, 0, 0, 0 give 13.
        for (int i = 0; i < 6; i++)
        {
            fP0 += m_Params[i] * Mathf.Pow(10, i);
        }

        for (int i = 6; i < 12; i++)
        {
            fP1 += m_Params[i] * Mathf.Pow(10, i - 6);
        }

        // Only the first of the 64 elements is set; the others stay zero.
        Vector4[] Attribs = new Vector4[64];
        Attribs[0] = new Vector4(fP0, fP1, -1, -1);
        

        GetComponent<Renderer>().material.SetVectorArray("_Attribs", Attribs);
    }
}
