/*
 * Renders a spline as a flat triangle-strip mesh whose material shows a progress value. Create
 * samples the spline into m_SplinePoints once, allocates the material and calls UpdateMesh.
 * ScaleToRect later remaps those same points into a new rect and rebuilds the mesh. UpdateMesh
 * gives each point two vertices, offset by m_Width to either side with mitred joins, and colours
 * them from white to clear by arc length. Progress and UpdateColor only write shader properties
 * through m_MeshRenderer, so they need UpdateMesh to have run first.
 */
using System;
using System.Linq;
using UnityEngine;

public class UISplineProgress : UINode {
    /// <summary>
    /// Read only in Create; the mesh is built from m_SplinePoints and the spline is never sampled
    /// again.
    /// </summary>
    private ISpline3 m_Spline;

    /// <summary>
    /// Half the strip width: each vertex sits this far from its point, so an end edge is 2 *
    /// m_Width long.
    /// </summary>
    private float m_Width;

    /// <summary>
    /// Looked up or added lazily by UpdateMesh, which also creates the Mesh it holds when there is
    /// none.
    /// </summary>
    private MeshFilter m_MeshFilter;

    private MeshRenderer m_MeshRenderer;

    /// <summary>
    /// Allocated in Create through UIRender and released in OnDestroy; its Material is assigned to
    /// the renderer on every UpdateMesh.
    /// </summary>
    private UIMaterial m_MaterialDescr;

    /// <summary>
    /// Read by the material factory to pick the circle material over the portrait material.
    /// </summary>
    private bool m_Circle;

    /// <summary>
    /// True joins the last point back to the first with two more triangles and bisects both end
    /// offsets; false gives square ends.
    /// </summary>
    private bool m_Closed;

    /// <summary>
    /// Points in spline space until ScaleToRect replaces them, so a second call scales the already
    /// scaled points.
    /// </summary>
    private Vector3[] m_SplinePoints;

    /// <summary>
    /// The private Create builds the mesh before this returns, so the node can be drawn at once.
    /// </summary>
    public static UISplineProgress Create(UINode _Group, string _ID, Rect _Rect, float _Width, ISpline3 _Spline, bool _Circle = false, bool _Closed = false) {
        UISplineProgress result = UITools.CreateObject<UISplineProgress>(_Group, _ID);
        result.Create(_Rect, _Width, _Spline, _Circle, _Closed);
        return result;
    }

    /// <summary>
    /// Write-only; it goes to sharedMaterial, so it changes the material object itself rather than
    /// a per-renderer copy.
    /// </summary>
    public float Progress {
        set {
            m_MeshRenderer.sharedMaterial.SetFloat("_Progress", value);
        }
    }

    /// <summary>
    /// The border marks margins that are kept unscaled; GetX and GetY describe the three zones.
    /// </summary>
    public void ScaleToRect(Rect _Rect, RectOffset _Border) {
        m_SplinePoints = ScaleSplinePointsToRect(_Rect, new RectOffs((float)_Border.left, (float)_Border.right, (float)_Border.top, (float)_Border.bottom));
        UpdateMesh();
    }

    /// <summary>
    /// Reapplies the material description each time the object is about to render, once for each
    /// camera that draws it.
    /// </summary>
    protected void OnWillRenderObject() {
        if (m_MaterialDescr != null) {
            m_MaterialDescr.Apply();
        }
    }

    protected override void DoAwake() {
        base.DoAwake();
        Thickness = 1;
    }

    /// <summary>
    /// The field is nulled after release, and OnWillRenderObject checks it for null.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        if (m_MaterialDescr != null) {
            UIRender.DeallocMaterial(m_MaterialDescr);
        }
        m_MaterialDescr = null;
    }

    /// <summary>
    /// The final colour from the base goes into the _ColorOverlay shader property; m_MeshRenderer
    /// must already exist.
    /// </summary>
    public override void UpdateColor(Color _ColorParent) {
        base.UpdateColor(_ColorParent);
        Color color = GetColorFinal();
        m_MeshRenderer.sharedMaterial.SetColor("_ColorOverlay", color);
    }

    /// <summary>
    /// Fields are set, then the spline is sampled, then the material is allocated, and UpdateMesh
    /// runs last because it reads m_SplinePoints and m_MaterialDescr.Material.
    /// </summary>
    private void Create(Rect _Rect, float _Width, ISpline3 _Spline, bool _Circle, bool _Closed) {
        base.Create(_Rect);
        m_Width = _Width;
        m_Spline = _Spline;
        m_Circle = _Circle;
        m_Closed = _Closed;
        m_SplinePoints = SplineUtility.FromTo(m_Spline, 0.1f).ToArray<Vector3>();
        // The factory returns a new Material copied from the loaded asset, so shader properties
        // set on this instance later leave the asset itself untouched.
        m_MaterialDescr = UIRender.AllocMaterial(new UISpecialMaterial((UIMaterial _Material) => {
            return (!m_Circle) ? new Material((Material)ResourceManager.Load("PortraitSplineMaterial")) : new Material((Material)ResourceManager.Load("CircleSplineMaterial"));
        }, null, GetAttributes(), false));
        UpdateMesh();
    }

    /// <summary>
    /// Each point's x and y go through GetX and GetY against the points' own bounding box, and z is
    /// copied unchanged; a new array is returned and the input is left as is.
    /// </summary>
    private Vector3[] ScaleSplinePointsToRect(Rect _Rect, RectOffs _Border) {
        Vector3[] result = new Vector3[m_SplinePoints.Length];
        Rect splineRect = GetSplineRect();
        for (int i = 0; i < m_SplinePoints.Length; i++) {
            Vector3 point = m_SplinePoints[i];
            point.x = GetX(point.x, splineRect, _Rect, _Border);
            point.y = GetY(point.y, splineRect, _Rect, _Border);
            result[i] = point;
        }
        return result;
    }

    /// <summary>
    /// Axis-aligned bounds of the points in x and y; an empty array gives a zero Rect.
    /// </summary>
    private Rect GetSplineRect() {
        if (m_SplinePoints.Length < 1) {
            return default(Rect);
        }
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        for (int i = 0; i < m_SplinePoints.Length; i++) {
            minX = Mathf.Min(minX, m_SplinePoints[i].x);
            minY = Mathf.Min(minY, m_SplinePoints[i].y);
            maxX = Mathf.Max(maxX, m_SplinePoints[i].x);
            maxY = Mathf.Max(maxY, m_SplinePoints[i].y);
        }
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Splits x into three zones measured from zero rather than from the source rect's x. Below
    /// Border.left the value is kept. Beyond the source width minus Border.right it is shifted to
    /// keep its distance from the destination's right side. Between those it is stretched. Example:
    /// source x 0 width 100, destination x 0 width 200, right border 10: x 95 becomes 200 - 10 +
    /// (95 - 100 + 10) = 195, still 5 from the edge.
    /// </summary>
    private float GetX(float _SrcX, Rect _SrcRect, Rect _DstRect, RectOffs _Border) {
        if (_SrcX < (float)_Border.left) {
            return _SrcX;
        }
        if (_SrcX > _SrcRect.xMax - (float)_Border.right) {
            return _DstRect.xMax - (float)_Border.right + (_SrcX - _SrcRect.width + (float)_Border.right);
        }
        // The middle zone divides by the source width less Horizontal, so the source must be wider
        // than the border for a finite positive scale.
        float scale = (_DstRect.width - _Border.Horizontal) / (_SrcRect.width - _Border.Horizontal);
        return (float)_Border.left + (_SrcX - (float)_Border.left) * scale;
    }

    /// <summary>
    /// The same three-zone mapping as GetX, applied to y with top, bottom and Vertical.
    /// </summary>
    private float GetY(float _SrcY, Rect _SrcRect, Rect _DstRect, RectOffs _Border) {
        if (_SrcY < (float)_Border.top) {
            return _SrcY;
        }
        if (_SrcY > _SrcRect.yMax - (float)_Border.bottom) {
            return _DstRect.yMax - (float)_Border.bottom + (_SrcY - _SrcRect.height + (float)_Border.bottom);
        }
        float scale = (_DstRect.height - _Border.Vertical) / (_SrcRect.height - _Border.Vertical);
        return (float)_Border.top + (_SrcY - (float)_Border.top) * scale;
    }

    /// <summary>
    /// Builds a strip in which point i owns vertices 2i and 2i+1, one on each side, and the segment
    /// from point i-1 to point i is the quad 2i-2..2i+1 split into two triangles. The mesh is
    /// cleared and rebuilt whole each time. Both end cases read points[1] and points[Length-2], so
    /// at least two points are needed.
    /// </summary>
    private void UpdateMesh() {
        // Components are fetched or added on first use, which lets Create call this before
        // anything else has set them.
        if (m_MeshFilter == null) {
            m_MeshFilter = base.gameObject.GetComponent<MeshFilter>();
        }
        if (m_MeshFilter == null) {
            m_MeshFilter = base.gameObject.AddComponent<MeshFilter>();
        }
        if (m_MeshRenderer == null) {
            m_MeshRenderer = base.gameObject.GetComponent<MeshRenderer>();
        }
        if (m_MeshRenderer == null) {
            m_MeshRenderer = base.gameObject.AddComponent<MeshRenderer>();
        }
        if (m_MeshFilter.sharedMesh == null) {
            m_MeshFilter.sharedMesh = new Mesh();
        }
        m_MeshFilter.sharedMesh.Clear();
        m_MeshRenderer.sharedMaterial = m_MaterialDescr.Material;
        // With no points the mesh stays empty, but the material has already been assigned.
        if (m_SplinePoints.Length == 0) {
            return;
        }
        // Fewer than three points leave every ColorPoint at its default, with zero position and
        // zero colour.
        ColorPoint[] points = ToGradientColorPoints(m_SplinePoints, Color.white, Color.clear);
        // An open strip of n points has n-1 segments, and a closed strip adds one from the last
        // point back to the first. Example: 5 points, open, give 10 vertices, 4 segments, 8
        // triangles and 24 indices.
        int segmentCount = points.Length - ((!m_Closed) ? 1 : 0);
        int vertexCount = points.Length * 2;
        int triangleCount = segmentCount * 2;
        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Vector2[] uv = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];
        int[] triangles = new int[triangleCount * 3];
        if (m_Closed) {
            // A closed start has no free end, so point 0 is pushed along the bisector of the
            // directions to its two neighbours, and the bisector is flipped when the cross product
            // of those directions has negative z.
            Vector3 toLast = (points[points.Length - 1].Position - points[0].Position).normalized;
            Vector3 toNext = (points[1].Position - points[0].Position).normalized;
            Vector3 offset = (toLast + toNext).normalized * m_Width;
            if (Vector3.Cross(toLast, toNext).z < 0f) {
                offset *= -1f;
            }
            Vector3 offsetOpposite = offset * -1f;
            vertices[0] = points[0].Position + offset;
            vertices[1] = points[0].Position + offsetOpposite;
            float edgeLength = (vertices[1] - vertices[0]).magnitude;
            // u runs from minus to plus half the edge length across the strip, and v is half that
            // length; at an open end with m_Width 1 this gives (-1, 1) and (1, 1).
            uv[0] = new Vector2(-0.5f * edgeLength, 0.5f * edgeLength);
            uv[1] = new Vector2(0.5f * edgeLength, 0.5f * edgeLength);
            normals[0] = Vector3.forward;
            normals[1] = Vector3.forward;
            colors[0] = points[0].Color;
            colors[1] = points[0].Color;
        } else {
            // An open start uses the in-plane perpendicular of the first segment, Cross(direction,
            // forward).
            Vector3 direction = (points[1].Position - points[0].Position).normalized;
            Vector3 offset = Vector3.Cross(direction, Vector3.forward).normalized * m_Width;
            Vector3 offsetOpposite = offset * -1f;
            vertices[0] = points[0].Position + offset;
            vertices[1] = points[0].Position + offsetOpposite;
            float edgeLength = (vertices[1] - vertices[0]).magnitude;
            uv[0] = new Vector2(-0.5f * edgeLength, 0.5f * edgeLength);
            uv[1] = new Vector2(0.5f * edgeLength, 0.5f * edgeLength);
            normals[0] = Vector3.forward;
            normals[1] = Vector3.forward;
            colors[0] = points[0].Color;
            colors[1] = points[0].Color;
        }
        // Interior points get a mitre join: both neighbouring segments are offset by m_Width along
        // their normals, and the two offset lines are intersected.
        for (int i = 1; i < points.Length - 1; i++) {
            Vector3 toPrev = (points[i - 1].Position - points[i].Position).normalized;
            Vector3 toNext = (points[i + 1].Position - points[i].Position).normalized;
            Vector3 bisector = toPrev + toNext;
            // On a straight run toPrev and toNext are opposite, so the bisector vanishes and the
            // perpendicular of toNext is used instead.
            if (Mathf.Approximately(bisector.sqrMagnitude, 0f)) {
                bisector = Vector3.Cross(toNext, Vector3.forward);
            } else if (Vector3.Cross(toPrev, toNext).z < 0f) {
                bisector *= -1f;
            }
            // Each normal is flipped when needed to face the same side as the bisector, so both
            // offset lines lie on one side of the path.
            Vector3 prevNormal = Vector3.Cross(toPrev, Vector3.forward).normalized;
            Vector3 nextNormal = Vector3.Cross(toNext, Vector3.forward).normalized;
            if (!Mathf.Approximately(0f, prevNormal.magnitude) && prevNormal.x * bisector.x + prevNormal.y * bisector.y < 0f) {
                prevNormal *= -1f;
            }
            if (!Mathf.Approximately(0f, nextNormal.magnitude) && nextNormal.x * bisector.x + nextNormal.y * bisector.y < 0f) {
                nextNormal *= -1f;
            }
            Vector3 prevStart = points[i - 1].Position + prevNormal * m_Width;
            Vector3 prevEnd = points[i].Position + prevNormal * m_Width;
            Vector3 nextStart = points[i].Position + nextNormal * m_Width;
            Vector3 nextEnd = points[i + 1].Position + nextNormal * m_Width;
            // For parallel lines LineIntersectionPoint returns prevEnd, which is point i plus
            // prevNormal * m_Width, so a straight run still gets a plain offset of m_Width.
            Vector3 intersection = LineIntersectionPoint(prevStart, prevEnd, nextStart, nextEnd);
            // The intersection comes back with z 0, so z is taken from the point to keep the
            // vertex in the point's plane.
            intersection.z = points[i]
                        .Position.z;
            // This mitre vector grows longer as the turn sharpens, and the opposite vertex mirrors
            // it through the point.
            Vector3 offset = intersection - points[i].Position;
            Vector3 offsetOpposite = -offset;
            vertices[i * 2] = points[i].Position + offset;
            vertices[i * 2 + 1] = points[i].Position + offsetOpposite;
            float edgeLength = (vertices[i * 2 + 1] - vertices[i * 2]).magnitude;
            uv[i * 2] = new Vector2(-0.5f * edgeLength, 0.5f * edgeLength);
            uv[i * 2 + 1] = new Vector2(0.5f * edgeLength, 0.5f * edgeLength);
            normals[i * 2] = Vector3.forward;
            normals[i * 2 + 1] = Vector3.forward;
            colors[i * 2] = points[i].Color;
            colors[i * 2 + 1] = points[i].Color;
            // These are the two triangles of the segment from point i-1 to point i; for i 1 they
            // are 0,1,2 and 1,2,3.
            triangles[(i - 1) * 6] = i * 2 - 2;
            triangles[(i - 1) * 6 + 1] = i * 2 - 1;
            triangles[(i - 1) * 6 + 2] = i * 2;
            triangles[(i - 1) * 6 + 3] = i * 2 - 1;
            triangles[(i - 1) * 6 + 4] = i * 2;
            triangles[(i - 1) * 6 + 5] = i * 2 + 1;
        }
        // The loop stops before the last point, so the last vertex pair, the last segment and,
        // when closed, the wrap segment are written here.
        if (m_Closed) {
            Vector3 toPrev = (points[points.Length - 2].Position - points[points.Length - 1].Position).normalized;
            Vector3 toFirst = (points[0].Position - points[points.Length - 1].Position).normalized;
            Vector3 offset = (toPrev + toFirst).normalized * m_Width;
            if (Vector3.Cross(toPrev, toFirst).z < 0f) {
                offset *= -1f;
            }
            Vector3 offsetOpposite = offset * -1f;
            vertices[vertexCount - 2] = points[points.Length - 1].Position + offset;
            vertices[vertexCount - 1] = points[points.Length - 1].Position + offsetOpposite;
            float edgeLength = (vertices[vertexCount - 1] - vertices[vertexCount - 2]).magnitude;
            uv[vertexCount - 2] = new Vector2(-0.5f * edgeLength, 0.5f * edgeLength);
            uv[vertexCount - 1] = new Vector2(0.5f * edgeLength, 0.5f * edgeLength);
            normals[vertexCount - 2] = Vector3.forward;
            normals[vertexCount - 1] = Vector3.forward;
            colors[vertexCount - 2] = points[points.Length - 1].Color;
            colors[vertexCount - 1] = points[points.Length - 1].Color;
            // Triangles 2n-4 and 2n-3 join the last two points, and 2n-2 and 2n-1 join the last
            // pair back to vertices 0 and 1.
            triangles[(triangleCount - 4) * 3] = vertexCount - 4;
            triangles[(triangleCount - 4) * 3 + 1] = vertexCount - 3;
            triangles[(triangleCount - 4) * 3 + 2] = vertexCount - 2;
            triangles[(triangleCount - 3) * 3] = vertexCount - 3;
            triangles[(triangleCount - 3) * 3 + 1] = vertexCount - 2;
            triangles[(triangleCount - 3) * 3 + 2] = vertexCount - 1;
            triangles[(triangleCount - 2) * 3] = vertexCount - 2;
            triangles[(triangleCount - 2) * 3 + 1] = vertexCount - 1;
            triangles[(triangleCount - 2) * 3 + 2] = 0;
            triangles[(triangleCount - 1) * 3] = vertexCount - 1;
            triangles[(triangleCount - 1) * 3 + 1] = 0;
            triangles[(triangleCount - 1) * 3 + 2] = 1;
        } else {
            // Crossing the reversed direction flips the sign, so the two vertices are written in
            // swapped order and vertex vertexCount-2 lands on the same side as vertex 0.
            Vector3 toPrev = (points[points.Length - 2].Position - points[points.Length - 1].Position).normalized;
            Vector3 offset = Vector3.Cross(toPrev, Vector3.forward).normalized * m_Width;
            Vector3 offsetOpposite = offset * -1f;
            vertices[vertexCount - 2] = points[points.Length - 1].Position + offsetOpposite;
            vertices[vertexCount - 1] = points[points.Length - 1].Position + offset;
            float edgeLength = (vertices[vertexCount - 1] - vertices[vertexCount - 2]).magnitude;
            uv[vertexCount - 2] = new Vector2(-0.5f * edgeLength, 0.5f * edgeLength);
            uv[vertexCount - 1] = new Vector2(0.5f * edgeLength, 0.5f * edgeLength);
            normals[vertexCount - 2] = Vector3.forward;
            normals[vertexCount - 1] = Vector3.forward;
            colors[vertexCount - 2] = points[points.Length - 1].Color;
            colors[vertexCount - 1] = points[points.Length - 1].Color;
            triangles[(triangleCount - 2) * 3] = vertexCount - 4;
            triangles[(triangleCount - 2) * 3 + 1] = vertexCount - 3;
            triangles[(triangleCount - 2) * 3 + 2] = vertexCount - 2;
            triangles[(triangleCount - 1) * 3] = vertexCount - 3;
            triangles[(triangleCount - 1) * 3 + 1] = vertexCount - 2;
            triangles[(triangleCount - 1) * 3 + 2] = vertexCount - 1;
        }
        // Vertices are set before triangles because Unity rejects triangle indices beyond the
        // current vertex count; colours, normals and uvs must match that count.
        m_MeshFilter.sharedMesh.vertices = vertices;
        m_MeshFilter.sharedMesh.colors = colors;
        m_MeshFilter.sharedMesh.normals = normals;
        m_MeshFilter.sharedMesh.triangles = triangles;
        m_MeshFilter.sharedMesh.uv = uv;
    }

    /// <summary>
    /// Solves the two infinite lines, written as a x + b y = c, by Cramer's rule and ignores z.
    /// Example: (0,1)-(1,1) and (1,0)-(1,1) give a1 0, b1 -1, c1 -1, a2 1, b2 0, c2 1, a
    /// determinant of 1 and the point (1, 1). Parallel lines have determinant 0 and return the
    /// first line's end point instead.
    /// </summary>
    private Vector3 LineIntersectionPoint(Vector3 _Ps1, Vector3 _Pe1, Vector3 _Ps2, Vector3 _Pe2) {
        float a1 = _Pe1.y - _Ps1.y;
        float b1 = _Ps1.x - _Pe1.x;
        float c1 = a1 * _Ps1.x + b1 * _Ps1.y;
        float a2 = _Pe2.y - _Ps2.y;
        float b2 = _Ps2.x - _Pe2.x;
        float c2 = a2 * _Ps2.x + b2 * _Ps2.y;
        float determinant = a1 * b2 - a2 * b1;
        if (determinant == 0f) {
            return new Vector3(_Pe1.x, _Pe1.y, 0f);
        }
        return new Vector3((b2 * c1 - b1 * c2) / determinant, (a1 * c2 - a2 * c1) / determinant, 0f);
    }

    /// <summary>
    /// Colours each point by its share of the arc length from the first point. Example: cumulative
    /// distances 0, 3 and 4 give t of 0, 0.75 and 1, so white, quarter-strength white and clear.
    /// </summary>
    private ColorPoint[] ToGradientColorPoints(Vector3[] _Points, Color _ColorFrom, Color _ColorTo) {
        ColorPoint[] result = new ColorPoint[_Points.Length];
        if (_Points.Length >= 3) {
            float[] distances = new float[_Points.Length];
            for (int i = 1; i < _Points.Length; i++) {
                distances[i] = distances[i - 1];
                distances[i] += (_Points[i] - _Points[i - 1]).magnitude;
            }
            float totalLength = distances[distances.Length - 1];
            for (int j = 0; j < _Points.Length; j++) {
                float t = distances[j] / totalLength;
                result[j] = new ColorPoint(_Points[j], _ColorFrom * (1f - t) + _ColorTo * t);
            }
        }
        return result;
    }

    /// <summary>
    /// An immutable pairing of a strip point and its gradient colour.
    /// </summary>
    private struct ColorPoint {
        public readonly Vector3 Position;

        public readonly Color Color;

        public ColorPoint(Vector3 _Position, Color _Color) {
            Position = _Position;
            Color = _Color;
        }
    }
}
