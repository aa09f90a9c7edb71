/*
 * Keeps an ordered list of points and turns it into a strip mesh on the object's own MeshFilter
 * and MeshRenderer. Width, SetPoints, Clear, FadeEdge and every colour update call BuildMesh at
 * once, so the mesh follows the latest state. BuildMesh adds the mesh components when there is
 * something to draw and destroys them when there is not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A polyline drawn as a strip of the style's sprite: the sprite runs along the line and spans its
/// width across it. Joints are mitred by the mean direction of the two segments. FadeEdge makes
/// the first and last segments fade out toward the ends.
/// </summary>
[UIPool.PoolType]
public class UILine : UIImage
{
	private readonly List<Vector2> m_Points = new List<Vector2>();
	private float m_Width;
	private float m_FadeStart;
	private float m_FadeEnd;

	public static UILine Create(UINode _Group, string _ID, Rect _Rect, float _Width, UIStyleStateType _State = UIStyleStateType.Normal, UIStyle _Style = null, bool _AlwaysOnScreen = false)
	{
		UILine line = UITools.CreateObject<UILine>(_Group, _ID);
		line.m_Width = _Width;
		line.IgnoreEvents = true;
		line.Create(_Rect, _State, false, _Style ?? UIStyle.none, _AlwaysOnScreen);
		return line;
	}

	public UIStyle Style
	{
		get { return ImageStyle; }
		set { ImageStyle = value; }
	}

	public float Width
	{
		get { return m_Width; }
		set
		{
			m_Width = value;
			BuildMesh();
		}
	}

	public void Clear()
	{
		m_Points.Clear();
		m_FadeStart = 0f;
		m_FadeEnd = 0f;
		BuildMesh();
	}

	public void SetPoints(Vector2[] _Points)
	{
		SetPoints(0, _Points);
	}

	/// <summary>
	/// Replaces the points from _Start on with the given ones.
	/// </summary>
	public void SetPoints(int _Start, Vector2[] _Points)
	{
		// A start past the end becomes the count, so the new points are appended, and a negative
		// one becomes zero, so all points are replaced. With 3 points and _Start 1, points 1 and 2
		// go and the new ones follow point 0. A null array only cuts the list.
		_Start = Mathf.Clamp(_Start, 0, m_Points.Count);
		m_Points.RemoveRange(_Start, m_Points.Count - _Start);
		if (_Points != null)
		{
			m_Points.AddRange(_Points);
		}
		BuildMesh();
	}

	/// <summary>
	/// A value above zero fades that end's segment from transparent at the end to full.
	/// </summary>
	public void FadeEdge(float _Start, float _End)
	{
		m_FadeStart = _Start;
		m_FadeEnd = _End;
		BuildMesh();
	}

	public override void UpdateColor(Color _ColorParent)
	{
		base.UpdateColor(_ColorParent);
		BuildMesh();
	}

	protected override void BuildMesh()
	{
		// With fewer than two points or no valid sprite there is nothing to draw, so the mesh,
		// filter and renderer are removed, except while the object is being destroyed.
		if (m_Points.Count < 2 || Sprite == null || !Sprite.Valid)
		{
			if (!Destroying && m_MeshFilter != null)
			{
				DestroyImmediate(m_MeshFilter.sharedMesh);
				DestroyImmediate(m_MeshFilter);
				m_MeshFilter = null;
			}
			if (!Destroying && m_MeshRenderer != null)
			{
				DestroyImmediate(m_MeshRenderer);
				m_MeshRenderer = null;
			}
			return;
		}

		if (m_MeshFilter == null)
		{
			m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if (m_MeshRenderer == null)
		{
			m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		if (m_MeshFilter.sharedMesh == null)
		{
			m_MeshFilter.sharedMesh = new Mesh();
		}
		UpdateMaterial();

		int count = m_Points.Count;
		float[] distance = new float[count];
		for (int i = 1; i < count; i++)
		{
			// Cumulative length along the line: for (0,0), (3,0), (3,4) this gives 0, 3 and 7.
			distance[i] = distance[i - 1] + Vector2.Distance(m_Points[i - 1], m_Points[i]);
		}
		// The floor keeps the division below finite when all points coincide, and every u is then
		// uv.xMin.
		float length = Mathf.Max(distance[count - 1], 0.0001f);

		Rect uv = GetUV();
		Color color = GetObjectColor();
		Vector3[] vertices = new Vector3[count * 2];
		Vector2[] uvs = new Vector2[count * 2];
		Color[] colors = new Color[count * 2];
		int[] triangles = new int[(count - 1) * 6];

		for (int i = 0; i < count; i++)
		{
			// Inner points take the direction from their previous to their next neighbour, and the
			// two ends use their single segment.
			Vector2 direction = (m_Points[Mathf.Min(i + 1, count - 1)] - m_Points[Mathf.Max(i - 1, 0)]).normalized;
			Vector2 normal = new Vector2(-direction.y, direction.x) * (m_Width * 0.5f);
			vertices[i * 2] = m_Points[i] + normal;
			vertices[i * 2 + 1] = m_Points[i] - normal;

			// The sprite stretches once over the whole line by length, so in the example above the
			// middle point gets u three sevenths of the way.
			float u = Mathf.Lerp(uv.xMin, uv.xMax, distance[i] / length);
			uvs[i * 2] = new Vector2(u, uv.yMax);
			uvs[i * 2 + 1] = new Vector2(u, uv.yMin);

			Color pointColor = color;
			// Only the end vertices turn transparent, and colour interpolation across the segment
			// makes the fade. Only whether the fade value is above zero matters, not its size.
			if ((i == 0 && m_FadeStart > 0f) || (i == count - 1 && m_FadeEnd > 0f))
			{
				pointColor.a = 0f;
			}
			colors[i * 2] = pointColor;
			colors[i * 2 + 1] = pointColor;

			if (i < count - 1)
			{
				triangles[i * 6 + 0] = i * 2;
				triangles[i * 6 + 1] = i * 2 + 1;
				triangles[i * 6 + 2] = i * 2 + 2;
				triangles[i * 6 + 3] = i * 2 + 2;
				triangles[i * 6 + 4] = i * 2 + 1;
				triangles[i * 6 + 5] = i * 2 + 3;
			}
		}

		Mesh mesh = m_MeshFilter.sharedMesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();

		// The renderer is turned off when the object colour is fully transparent, though the mesh
		// is still rebuilt.
		m_MeshRenderer.enabled = !Mathf.Approximately(color.a, 0f);
	}
}
