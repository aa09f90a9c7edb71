/*
 * Draws a sprite stretched along a spline as a ribbon mesh. The spline is wrapped for
 * constant-velocity sampling, and the centred stretch whose length equals the rect width is
 * sampled into points. Each point gets a pair of vertices half the sprite height to either side.
 * Interior joints are mitred by intersecting the offset edges of adjacent segments. Non-zero left
 * and right style borders add cap quads past the ends. The vertex bounds are kept in Bounding and
 * outlined as a gizmo when selected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISplineImage : UIImage
{
	private ConstantVelocitySpline3 m_Spline;

	/// <summary>
	/// Local-space bounds of the last built mesh's vertices; an empty rect before any build.
	/// </summary>
	private Rect m_MeshBounding;

	public UISplineImage()
	{
	}

	public static UISplineImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, ISpline3 _Spline)
	{
		UISplineImage splineImage = UITools.CreateObject<UISplineImage>(_Group, _ID);
		splineImage.Create(_Rect, _Style, _Spline);
		return splineImage;
	}

	public Rect Bounding
	{
		get
		{
			return this.m_MeshBounding;
		}
	}

	public Mesh Mesh
	{
		get
		{
			if (this.m_MeshFilter != null)
			{
				return this.m_MeshFilter.sharedMesh;
			}
			return null;
		}
	}

	private void Create(Rect _Rect, UIStyle _Style, ISpline3 _Spline)
	{
		this.m_Spline = new ConstantVelocitySpline3(_Spline, 10);
		base.Create(_Rect, UIStyleStateType.Normal, false, _Style, true, false);
	}

	protected override void BuildMesh()
	{
		// Without a valid sprite nothing is rebuilt and any existing mesh stays as it was.
		if (this.Sprite == null || !this.Sprite.Valid)
		{
			return;
		}
		if (this.m_MeshFilter == null)
		{
			this.m_MeshFilter = base.gameObject.GetComponent<MeshFilter>();
		}
		if (this.m_MeshFilter == null)
		{
			this.m_MeshFilter = base.gameObject.AddComponent<MeshFilter>();
		}
		if (this.m_MeshRenderer == null)
		{
			this.m_MeshRenderer = base.gameObject.GetComponent<MeshRenderer>();
		}
		if (this.m_MeshRenderer == null)
		{
			this.m_MeshRenderer = base.gameObject.AddComponent<MeshRenderer>();
		}
		if (this.m_MeshFilter.sharedMesh == null)
		{
			this.m_MeshFilter.sharedMesh = new Mesh();
		}
		this.UpdateMaterial();
		this.m_MeshFilter.sharedMesh.Clear();
		// Centres the sampled window on the spline: length 400 and width 300 give start 0.125 and
		// end 0.875.
		float start = (this.m_Spline.Length - base.RectInLCS.width) * 0.5f / this.m_Spline.Length;
		float end = start + base.RectInLCS.width / this.m_Spline.Length;
		Vector3[] points = SplineUtility.FromTo(this.m_Spline, start, end, 0.1f).ToArray<Vector3>();
		// The mesh was already cleared, so fewer than two points leaves it empty.
		if (points.Length < 2)
		{
			return;
		}
		// N points give 2N vertices and 2(N-1) triangles: 5 points make 10 vertices, 8 triangles
		// and 24 indices.
		int segmentCount = points.Length - 1;
		int vertexCount = points.Length * 2;
		int triangleCount = segmentCount * 2;
		Rect pixelRect = base.GetPixelRect();
		RectOffs border = new RectOffs((float)this.m_Style.Border.left, (float)this.m_Style.Border.right, 0f, 0f);
		// Only horizontal borders count. The stretched UV range excludes the border strips,
		// normalized to the pixel rect: width 100, borders 10 and 10, scale 1 give x 0.1 and width
		// 0.8.
		Rect uvRect = new Rect(border.left * this.Sprite.Scale, 0f, pixelRect.width - border.Horizontal * this.Sprite.Scale, pixelRect.height);
		uvRect.x /= pixelRect.width;
		uvRect.y /= pixelRect.height;
		uvRect.width /= pixelRect.width;
		uvRect.height /= pixelRect.height;
		Vector3[] vertices = new Vector3[vertexCount];
		Vector3[] normals = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];
		Color[] colors = new Color[vertexCount];
		int[] triangles = new int[triangleCount * 3];
		Color objectColor = this.GetObjectColor();
		UISize spriteSize = base.GetSpriteSize(this.m_Style, UIStyleStateType.Normal, this.GetSuffix());
		float halfHeight = spriteSize.height * 0.5f;
		// The first pair sits perpendicular to the first segment, in the screen plane.
		Vector3 direction = (points[1] - points[0]).normalized;
		Vector3 offset = Vector3.Cross(direction, Vector3.forward).normalized * halfHeight;
		Vector3 oppositeOffset = offset * -1f;
		vertices[0] = points[0] + offset;
		vertices[1] = points[0] + oppositeOffset;
		uvs[0] = new Vector2(uvRect.xMin, uvRect.yMax);
		uvs[1] = new Vector2(uvRect.xMin, uvRect.yMin);
		normals[0] = Vector3.forward;
		normals[1] = Vector3.forward;
		colors[0] = objectColor;
		colors[1] = objectColor;
		// Sums squared segment lengths; currentLength does the same, so U runs from 0 to 1 in
		// proportion to squared distances, which matches linear spacing when segments are equal.
		float totalLength = 0f;
		for (int i = 1; i < points.Length; i++)
		{
			totalLength += (points[i] - points[i - 1]).sqrMagnitude;
		}
		float currentLength = 0f;
		for (int j = 1; j < points.Length - 1; j++)
		{
			Vector3 toPrev = (points[j - 1] - points[j]).normalized;
			Vector3 toNext = (points[j + 1] - points[j]).normalized;
			// The sum of the unit vectors toward both neighbours is zero on a straight run, in
			// which case a perpendicular is used; otherwise it is flipped when the turn's
			// cross-product z is negative.
			Vector3 bisector = toPrev + toNext;
			if (Mathf.Approximately(bisector.sqrMagnitude, 0f))
			{
				bisector = Vector3.Cross(toNext, Vector3.forward);
			}
			else if (Vector3.Cross(toPrev, toNext).z < 0f)
			{
				bisector *= -1f;
			}
			Vector3 prevNormal = Vector3.Cross(toPrev, Vector3.forward).normalized;
			Vector3 nextNormal = Vector3.Cross(toNext, Vector3.forward).normalized;
			// Turns both segment normals to the bisector's side, so the two offset lines lie on
			// the same side of the path.
			if (!Mathf.Approximately(0f, prevNormal.magnitude) && prevNormal.x * bisector.x + prevNormal.y * bisector.y < 0f)
			{
				prevNormal *= -1f;
			}
			if (!Mathf.Approximately(0f, nextNormal.magnitude) && nextNormal.x * bisector.x + nextNormal.y * bisector.y < 0f)
			{
				nextNormal *= -1f;
			}
			Vector3 prevStart = points[j - 1] + prevNormal * halfHeight;
			Vector3 prevEnd = points[j] + prevNormal * halfHeight;
			Vector3 nextStart = points[j] + nextNormal * halfHeight;
			Vector3 nextEnd = points[j + 1] + nextNormal * halfHeight;
			// The crossing of the two offset lines is the mitre corner. The opposite vertex
			// mirrors it through the point; for parallel lines the helper returns prevEnd, an
			// offset straight out from the point.
			Vector3 intersection = this.LineIntersectionPoint(prevStart, prevEnd, nextStart, nextEnd);
			intersection.z = points[j].z;
			Vector3 outer = intersection - points[j];
			Vector3 inner = -outer;
			vertices[j * 2] = points[j] + outer;
			vertices[j * 2 + 1] = points[j] + inner;
			currentLength += (points[j] - points[j - 1]).sqrMagnitude;
			uvs[j * 2] = new Vector2(uvRect.xMin + (uvRect.xMax - uvRect.xMin) * currentLength / totalLength, uvRect.yMax);
			uvs[j * 2 + 1] = new Vector2(uvRect.xMin + (uvRect.xMax - uvRect.xMin) * currentLength / totalLength, uvRect.yMin);
			normals[j * 2] = Vector3.forward;
			normals[j * 2 + 1] = Vector3.forward;
			colors[j * 2] = objectColor;
			colors[j * 2 + 1] = objectColor;
			// Two triangles join pair j-1 to pair j: (2j-2, 2j-1, 2j) and (2j, 2j-1, 2j+1). The
			// quad for the final segment is written after the loop.
			triangles[(j - 1) * 6] = j * 2 - 2;
			triangles[(j - 1) * 6 + 1] = j * 2 - 1;
			triangles[(j - 1) * 6 + 2] = j * 2;
			triangles[(j - 1) * 6 + 3] = j * 2;
			triangles[(j - 1) * 6 + 4] = j * 2 - 1;
			triangles[(j - 1) * 6 + 5] = j * 2 + 1;
		}
		// The direction points backward here, so the offsets are swapped into the last two slots;
		// on a straight line this keeps the same side as the first pair.
		Vector3 endDirection = (points[points.Length - 2] - points[points.Length - 1]).normalized;
		Vector3 endOffset = Vector3.Cross(endDirection, Vector3.forward).normalized * halfHeight;
		Vector3 endOppositeOffset = endOffset * -1f;
		vertices[vertexCount - 2] = points[points.Length - 1] + endOppositeOffset;
		vertices[vertexCount - 1] = points[points.Length - 1] + endOffset;
		uvs[vertexCount - 2] = new Vector2(uvRect.xMax, uvRect.yMax);
		uvs[vertexCount - 1] = new Vector2(uvRect.xMax, uvRect.yMin);
		normals[vertexCount - 2] = Vector3.forward;
		normals[vertexCount - 1] = Vector3.forward;
		colors[vertexCount - 2] = objectColor;
		colors[vertexCount - 1] = objectColor;
		triangles[(triangleCount - 2) * 3] = vertexCount - 4;
		triangles[(triangleCount - 2) * 3 + 1] = vertexCount - 3;
		triangles[(triangleCount - 2) * 3 + 2] = vertexCount - 2;
		triangles[(triangleCount - 1) * 3] = vertexCount - 2;
		triangles[(triangleCount - 1) * 3 + 1] = vertexCount - 3;
		triangles[(triangleCount - 1) * 3 + 2] = vertexCount - 1;
		List<Vector3> vertexList = vertices.ToList<Vector3>();
		List<Color> colorList = colors.ToList<Color>();
		List<Vector3> normalList = normals.ToList<Vector3>();
		List<int> triangleList = triangles.ToList<int>();
		List<Vector2> uvList = uvs.ToList<Vector2>();
		// Caps extend the ribbon past each end, along the edge direction, by the border width,
		// with UVs at the sprite's outer 0 and 1 edges.
		if (border.Horizontal > 0f)
		{
			if (border.right > 0f)
			{
				Vector3 rightTop = (vertices[vertexCount - 2] - vertices[vertexCount - 4]).normalized;
				Vector3 rightBottom = (vertices[vertexCount - 1] - vertices[vertexCount - 3]).normalized;
				vertexList.Add(vertices[vertexCount - 2] + rightTop * border.right);
				vertexList.Add(vertices[vertexCount - 1] + rightBottom * border.right);
				colorList.Add(objectColor);
				colorList.Add(objectColor);
				normalList.Add(Vector3.forward);
				normalList.Add(Vector3.forward);
				uvList.Add(new Vector2(1f, 1f));
				uvList.Add(new Vector2(1f, 0f));
				// After the append, count-4 to count-1 index the old last pair and the new pair.
				int count = vertexList.Count;
				triangleList.Add(count - 4);
				triangleList.Add(count - 3);
				triangleList.Add(count - 2);
				triangleList.Add(count - 2);
				triangleList.Add(count - 3);
				triangleList.Add(count - 1);
			}
			if (border.left > 0f)
			{
				Vector3 leftTop = (vertices[0] - vertices[2]).normalized;
				Vector3 leftBottom = (vertices[1] - vertices[3]).normalized;
				// The pair is prepended, so every existing index shifts by 2; the cap triangles
				// (2,1,3) and (0,1,2) then join the new pair to the old first pair, now at 2 and
				// 3.
				vertexList.Insert(0, vertices[0] + leftTop * border.left);
				vertexList.Insert(1, vertices[1] + leftBottom * border.left);
				colorList.Insert(0, objectColor);
				colorList.Insert(1, objectColor);
				normalList.Insert(0, Vector3.forward);
				normalList.Insert(1, Vector3.forward);
				uvList.Insert(0, new Vector2(0f, 1f));
				uvList.Insert(1, new Vector2(0f, 0f));
				for (int k = 0; k < triangleList.Count; k++)
				{
					triangleList[k] += 2;
				}
				triangleList.Insert(3, 0);
				triangleList.Insert(4, 1);
				triangleList.Insert(5, 2);
				triangleList.Insert(0, 2);
				triangleList.Insert(1, 1);
				triangleList.Insert(2, 3);
			}
		}
		this.m_MeshFilter.sharedMesh.vertices = vertexList.ToArray();
		this.m_MeshFilter.sharedMesh.colors = colorList.ToArray();
		this.m_MeshFilter.sharedMesh.normals = normalList.ToArray();
		this.m_MeshFilter.sharedMesh.triangles = triangleList.ToArray();
		// Maps the sprite-local 0..1 UVs into the sprite's atlas rect as u*width + x: u 0.5 with x
		// 0.25 and width 0.1 gives 0.3.
		this.m_MeshFilter.sharedMesh.uv = this.BuildUVs(uvList.ToArray(), this.GetUV());
		this.m_MeshBounding = this.GetBounds(this.m_MeshFilter.sharedMesh.vertices);
	}

	private Rect GetBounds(Vector3[] _Vertices)
	{
		if (_Vertices.Length < 1)
		{
			return default(Rect);
		}
		// Starts as a zero-size rect at the first vertex and grows to contain every vertex,
		// ignoring z.
		Rect result = new Rect(_Vertices[0], Vector3.zero);
		foreach (Vector3 vector in _Vertices)
		{
			result.xMin = Mathf.Min(result.xMin, vector.x);
			result.xMax = Mathf.Max(result.xMax, vector.x);
			result.yMin = Mathf.Min(result.yMin, vector.y);
			result.yMax = Mathf.Max(result.yMax, vector.y);
		}
		return result;
	}

	private Vector2[] BuildUVs(Vector2[] _Source, Rect _UVs)
	{
		Vector2[] result = new Vector2[_Source.Length];
		for (int i = 0; i < _Source.Length; i++)
		{
			result[i] = new Vector2(_Source[i].x * _UVs.width + _UVs.x, _Source[i].y * _UVs.height + _UVs.y);
		}
		return result;
	}

	/// <summary>
	/// Writes each line as a*x + b*y = c and solves both with Cramer's rule in the xy plane; a zero
	/// determinant (parallel lines) returns the first line's end point with z 0.
	/// </summary>
	private Vector3 LineIntersectionPoint(Vector3 _Ps1, Vector3 _Pe1, Vector3 _Ps2, Vector3 _Pe2)
	{
		float a1 = _Pe1.y - _Ps1.y;
		float b1 = _Ps1.x - _Pe1.x;
		float c1 = a1 * _Ps1.x + b1 * _Ps1.y;
		float a2 = _Pe2.y - _Ps2.y;
		float b2 = _Ps2.x - _Pe2.x;
		float c2 = a2 * _Ps2.x + b2 * _Ps2.y;
		float determinant = a1 * b2 - a2 * b1;
		if (determinant == 0f)
		{
			return new Vector3(_Pe1.x, _Pe1.y, 0f);
		}
		return new Vector3((b2 * c1 - b1 * c2) / determinant, (a1 * c2 - a2 * c1) / determinant, 0f);
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		Gizmos.color = Color.green;
		// Converts the bounding corners to world space so the outline follows the node's
		// transform.
		Vector3 bottomLeft = base.transform.TransformPoint(new Vector3(this.Bounding.xMin, this.Bounding.yMin, 0f));
		Vector3 topLeft = base.transform.TransformPoint(new Vector3(this.Bounding.xMin, this.Bounding.yMax, 0f));
		Vector3 topRight = base.transform.TransformPoint(new Vector3(this.Bounding.xMax, this.Bounding.yMax, 0f));
		Vector3 bottomRight = base.transform.TransformPoint(new Vector3(this.Bounding.xMax, this.Bounding.yMin, 0f));
		Gizmos.DrawLine(bottomLeft, topLeft);
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, bottomRight);
		Gizmos.DrawLine(bottomRight, bottomLeft);
	}
}
