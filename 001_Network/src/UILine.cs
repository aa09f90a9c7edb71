using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A polyline node: one or more runs of points drawn as a strip of the line's width, mitred at the
/// joints, in the node's colour. FadeEdge makes the strip fade in over the first part of its
/// length and out over the last. The mesh is rebuilt whenever the points, width or fade change.
/// </summary>
public class UILine : UINode
{
	#region -------------------------------------------- Fields

	private readonly List<Vector2[]> m_Parts = new List<Vector2[]>();
	private float m_Width;
	private float m_FadeStart;
	private float m_FadeEnd;
	private UIStyle m_Style;
	private Mesh m_Mesh;
	private float[] m_Fades;

	#endregion

	#region -------------------------------------------- Constructors

	/// <summary>
	/// _Hidden creates the line inactive, for lines that appear only once they have points.
	/// </summary>
	public static UILine Create(UINode _Group, string _ID, Rect _Rect, float _Width, int _Thickness = 0, UIStyle _Style = null, bool _Hidden = false)
	{
		UILine line = UITools.CreateObject<UILine>(_Group, _ID);
		line.Create(_Rect, _Width, _Thickness, _Style);
		if (_Hidden)
			line.gameObject.SetActive(false);
		return line;
	}

	#endregion

	#region -------------------------------------------- Properties

	public UIStyle Style
	{
		get { return m_Style; }
		set { m_Style = value ?? UIStyle.none; }
	}

	public float Width
	{
		get { return m_Width; }
		set { m_Width = value; BuildMesh(); }
	}

	public Mesh Mesh { get { return m_Mesh; } }

	#endregion

	#region -------------------------------------------- Points

	public void Clear()
	{
		m_Parts.Clear();
		BuildMesh();
	}

	public void SetPoints(Vector2[] _Points)
	{
		m_Parts.Clear();
		SetPoints(0, _Points);
	}

	/// <summary>
	/// Sets the points of run _Index; runs before it that are not set stay empty.
	/// </summary>
	public void SetPoints(int _Index, Vector2[] _Points)
	{
		while (m_Parts.Count <= _Index)
			m_Parts.Add(new Vector2[0]);
		m_Parts[_Index] = _Points != null ? (Vector2[])_Points.Clone() : new Vector2[0];
		BuildMesh();
	}

	/// <summary>
	/// The strip fades in over _Start and out over _End, as fractions of its whole length.
	/// </summary>
	public void FadeEdge(float _Start, float _End)
	{
		m_FadeStart = Mathf.Clamp01(_Start);
		m_FadeEnd = Mathf.Clamp01(_End);
		BuildMesh();
	}

	#endregion

	#region -------------------------------------------- Mesh

	public override void UpdateColor(Color _ColorParent)
	{
		base.UpdateColor(_ColorParent);
		ApplyColors();
	}

	private void BuildMesh()
	{
		if (m_Mesh == null)
			return;

		float total = 0f;
		foreach (Vector2[] part in m_Parts)
			for (int i = 1; i < part.Length; i++)
				total += Vector2.Distance(part[i - 1], part[i]);

		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<float> fades = new List<float>();
		List<int> triangles = new List<int>();
		float length = 0f;
		float half = m_Width / 2f;

		foreach (Vector2[] part in m_Parts)
		{
			if (part.Length < 2)
				continue;

			for (int i = 0; i < part.Length; i++)
			{
				if (i > 0)
					length += Vector2.Distance(part[i - 1], part[i]);

				Vector2 normal = GetNormal(part, i, half);
				int first = vertices.Count;
				vertices.Add(part[i] + normal);
				vertices.Add(part[i] - normal);

				float u = total > 0f ? length / total : 0f;
				uv.Add(new Vector2(u, 1f));
				uv.Add(new Vector2(u, 0f));
				float fade = GetFade(u);
				fades.Add(fade);
				fades.Add(fade);

				if (i > 0)
				{
					triangles.Add(first - 2); triangles.Add(first); triangles.Add(first - 1);
					triangles.Add(first - 1); triangles.Add(first); triangles.Add(first + 1);
				}
			}
		}

		m_Mesh.Clear();
		m_Mesh.vertices = vertices.ToArray();
		m_Mesh.uv = uv.ToArray();
		m_Mesh.triangles = triangles.ToArray();
		m_Fades = fades.ToArray();
		ApplyColors();
	}

	/// <summary>
	/// The offset from point _Index to the strip's edge: along the segment's normal at the ends,
	/// along the mitre of the two segments at a joint, so the strip keeps its width.
	/// </summary>
	private static Vector2 GetNormal(Vector2[] _Points, int _Index, float _Half)
	{
		Vector2 prev = _Index > 0 ? (_Points[_Index] - _Points[_Index - 1]).normalized : Vector2.zero;
		Vector2 next = _Index < _Points.Length - 1 ? (_Points[_Index + 1] - _Points[_Index]).normalized : Vector2.zero;
		Vector2 dir = prev + next;
		if (dir.sqrMagnitude < 1e-6f)
			dir = next.sqrMagnitude > 0f ? next : prev;
		dir.Normalize();

		Vector2 normal = new Vector2(-dir.y, dir.x);
		Vector2 segment = next.sqrMagnitude > 0f ? next : prev;
		float cos = Vector2.Dot(normal, new Vector2(-segment.y, segment.x));
		// A sharp joint would make the mitre endless: it is held to four widths.
		float scale = Mathf.Abs(cos) > 0.125f ? 1f / Mathf.Abs(cos) : 8f;
		return normal * _Half * scale;
	}

	private float GetFade(float _U)
	{
		float fade = 1f;
		if (m_FadeStart > 0f && _U < m_FadeStart)
			fade = Mathf.Min(fade, _U / m_FadeStart);
		if (m_FadeEnd > 0f && _U > 1f - m_FadeEnd)
			fade = Mathf.Min(fade, (1f - _U) / m_FadeEnd);
		return fade;
	}

	private void ApplyColors()
	{
		if (m_Mesh == null || m_Fades == null)
			return;

		Color color = GetColorFinal();
		Color[] colors = new Color[m_Fades.Length];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = new Color(color.r, color.g, color.b, color.a * m_Fades[i]);
		m_Mesh.colors = colors;
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, float _Width, int _Thickness, UIStyle _Style)
	{
		base.Create(_Rect);
		m_Width = _Width;
		Thickness = Mathf.Max(_Thickness, MIN_THICKNESS);
		Style = _Style;

		m_Mesh = new Mesh();
		m_Mesh.name = name;
		MeshFilter filter = gameObject.GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
		filter.sharedMesh = m_Mesh;
		if (gameObject.GetComponent<MeshRenderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
		BuildMesh();
	}

	protected override void DoDestroy()
	{
		if (m_Mesh != null)
			Destroy(m_Mesh);
		m_Mesh = null;
		base.DoDestroy();
	}

	#endregion
}
