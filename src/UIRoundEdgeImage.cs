using UnityEngine;

/// <summary>
/// An image drawn with rounded corners: the image's quad is replaced by a fan over the rounded
/// outline, with the texture mapped across it as on the quad.
/// </summary>
public class UIRoundEdgeImage : UIImage
{
	/// <summary>
	/// Outline points along each quarter circle of a corner.
	/// </summary>
	private const int CORNER_SEGMENTS = 6;

	private float m_Radius;

	public static UIRoundEdgeImage Create(UINode _Group, string _ID, Rect _Rect, float _Radius, UIStyle _Style, bool _AlwaysOnScreen = true)
	{
		UIRoundEdgeImage image = UITools.CreateObject<UIRoundEdgeImage>(_Group, _ID);
		image.m_Radius = _Radius;
		image.Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen, false);
		return image;
	}

	/// <summary>
	/// The corner radius; it is cut to half the shorter side of the image.
	/// </summary>
	public float Radius
	{
		get { return m_Radius; }
		set
		{
			m_Radius = value;
			BuildMesh();
		}
	}

	protected override void BuildMesh()
	{
		base.BuildMesh();

		if (m_MeshFilter == null || m_MeshFilter.sharedMesh == null || m_Radius <= 0f)
			return;

		Mesh mesh = m_MeshFilter.sharedMesh;
		Vector3[] quad = mesh.vertices;
		Vector2[] quadUVs = mesh.uv;
		Vector2[] quadUV2s = mesh.uv2;
		int[] quadTriangles = mesh.triangles;
		if (quad.Length < 3 || quadUVs.Length != quad.Length || quadTriangles.Length < 3)
			return;

		// The texture runs linearly between the vertices at the quad's extremes (a reflected image
		// has them swapped), so each outline point takes its UV by the same linear map.
		int left = 0, right = 0, top = 0, bottom = 0;
		for (int i = 1; i < quad.Length; ++i)
		{
			if (quad[i].x < quad[left].x) left = i;
			if (quad[i].x > quad[right].x) right = i;
			if (quad[i].y < quad[top].y) top = i;
			if (quad[i].y > quad[bottom].y) bottom = i;
		}
		Rect area = Rect.MinMaxRect(quad[left].x, quad[top].y, quad[right].x, quad[bottom].y);
		if (area.width <= 0f || area.height <= 0f)
			return;

		float radius = Mathf.Min(m_Radius, area.width * 0.5f, area.height * 0.5f);
		Vector2[] centres =
		{
			new Vector2(area.xMax - radius, area.yMax - radius),
			new Vector2(area.xMin + radius, area.yMax - radius),
			new Vector2(area.xMin + radius, area.yMin + radius),
			new Vector2(area.xMax - radius, area.yMin + radius),
		};

		int count = 1 + 4 * (CORNER_SEGMENTS + 1);
		Vector3[] vertices = new Vector3[count];
		vertices[0] = new Vector3(area.center.x, area.center.y, quad[0].z);
		for (int corner = 0; corner < 4; ++corner)
		{
			for (int step = 0; step <= CORNER_SEGMENTS; ++step)
			{
				float angle = (corner + (float)step / CORNER_SEGMENTS) * Mathf.PI * 0.5f;
				vertices[1 + corner * (CORNER_SEGMENTS + 1) + step] = new Vector3(centres[corner].x + Mathf.Cos(angle) * radius, centres[corner].y + Mathf.Sin(angle) * radius, quad[0].z);
			}
		}

		Vector2[] uvs = new Vector2[count];
		Vector2[] uv2s = new Vector2[count];
		m_Colors = new Color[count];
		Color color = GetObjectColor();
		for (int i = 0; i < count; ++i)
		{
			uvs[i] = new Vector2(
				Mathf.Lerp(quadUVs[left].x, quadUVs[right].x, (vertices[i].x - area.xMin) / area.width),
				Mathf.Lerp(quadUVs[top].y, quadUVs[bottom].y, (vertices[i].y - area.yMin) / area.height));
			uv2s[i] = quadUV2s.Length > 0 ? quadUV2s[0] : Vector2.zero;
			m_Colors[i] = color;
		}

		// The fan keeps the winding of the quad's first triangle, so it faces the same way.
		bool flip = Winding(quad[quadTriangles[0]], quad[quadTriangles[1]], quad[quadTriangles[2]]) != Winding(vertices[0], vertices[1], vertices[2]);
		int[] triangles = new int[(count - 1) * 3];
		for (int i = 1; i < count; ++i)
		{
			int next = i + 1 < count ? i + 1 : 1;
			triangles[(i - 1) * 3] = 0;
			triangles[(i - 1) * 3 + 1] = flip ? next : i;
			triangles[(i - 1) * 3 + 2] = flip ? i : next;
		}

		Bounds bounds = mesh.bounds;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.uv2 = uv2s;
		mesh.colors = m_Colors;
		mesh.triangles = triangles;
		mesh.bounds = bounds;
	}

	private static bool Winding(Vector3 _A, Vector3 _B, Vector3 _C)
	{
		return (_B.x - _A.x) * (_C.y - _A.y) - (_B.y - _A.y) * (_C.x - _A.x) > 0f;
	}
}
