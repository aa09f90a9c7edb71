/*
 * Lays a line of text along a curve. The given spline is wrapped in a ConstantVelocitySpline3, so
 * an even step in the curve parameter covers an even distance, and its length becomes the layout
 * width. The text is centred on the curve by an x offset. The BuildSpriteForChar override maps
 * each glyph's horizontal position to a point on the curve and turns the glyph to follow the
 * curve's direction there.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 此物件可以顯示一串曲線文字
/// </summary>
public class UICurvedText : UIText
{
    /// <summary>
    /// 曲線
    /// </summary>
    private ConstantVelocitySpline3 m_Spline;

    /// <summary>
    /// X偏移位置
    /// </summary>
    private float m_XOffset;

    /// <summary>
    /// 創造唯一編號的物件
    /// </summary>
    public static UICurvedText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, ISpline3 _Spline)
    {
        // Creates the node through UITools and then runs the curve-specific setup.
        UICurvedText _Self = UITools.CreateObject<UICurvedText>(_Group, _ID);
        _Self.Create(_Rect, _Text, _Style, _Spline);
        return _Self;
    }

    /// <summary>
    /// 繪製參考矩形
    /// </summary>
    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        if (m_Spline != null)
        {
            Gizmos.color = Color.white;

            Gizmos.color = Color.yellow;
            Vector3? _Origin = null;
            // Samples 201 points, for t from 0 to 1 in steps of 1/200, shifts them by the style's
            // content offset and padding, and joins them into a world-space polyline.
            foreach (Vector2 _Point in Enumerable.Range(0, 200 + 1).Select(i => m_Spline.Get(i / 200.0f)))
            {
                Vector2 _World = transform.TransformPoint(_Point + (TextStyle == null ? Vector2.zero : TextStyle.ContentOffset + new Vector2(TextStyle.Padding.left, TextStyle.Padding.top)));
                if (_Origin.HasValue)
                {
                    Gizmos.DrawLine(_Origin.Value, _World);
                }
                _Origin = _World;
            }
        }
    }

    /// <summary>
    /// 建立物件
    /// </summary>
    private void Create(Rect _Rect, string _Text, UIStyle _Style, ISpline3 _Spline)
    {
        // The spline's Length is used from here on as the available text width.
        m_Spline = new ConstantVelocitySpline3(_Spline, 10);
        Vector2 _Size = _Style.CalcSize(_Text, m_Spline.Length, true);
        // Centres the text: a curve of length 300 with text 200 wide gives (300 − 200) / 2 = 50,
        // and text 400 wide gives −50, which the clamp turns into 0.
        m_XOffset = (m_Spline.Length - _Size.x) * 0.5f;
        m_XOffset = Mathf.Clamp(m_XOffset, 0, m_Spline.Length);

        Create(_Rect, _Text, UIStyleStateType.Normal, _Style, false);
    }

    /// <summary>
    /// 最大矩形
    /// </summary>
    protected override Rect MaxRect
    {
        get
        {
            Rect _Rect = base.MaxRect;
            // Sets the width to the curve length so that layout measures against the curve rather
            // than the rectangle.
            _Rect.width = m_Spline.Length;
            return _Rect;
        }
    }

    /// <summary>
    /// 文字對齊方式
    /// </summary>
    protected override TextAnchor TextAlignment
    {
        // Always upper-left, because m_XOffset already handles horizontal centring.
        get { return TextAnchor.UpperLeft; }
    }

    /// <summary>
    /// 製作角色
    /// </summary>
    protected override Vector2 BuildSpriteForChar(List<UIQuad> _MainList, char _Character, Vector2 _Offset, Vector2 _LineSize, float _LineShift, int _LineIndex, bool _IsGlyph, Color _ColorMask)
    {
        CharacterInfo _Info;
        // Font metrics are in pixels; multiplying by 1 / UICamera.pixelSize turns them into UI
        // units.
        float _Scale = 1 / UICamera.pixelSize;
        if (m_Style.GetCharacterInfo(_Character, out _Info))
        {
            // Min and max Y are passed swapped, so _Rect.y is the glyph's top and its height is
            // negative.
            Rect _Rect = Rect.MinMaxRect(_Info.minX, _Info.maxY, _Info.maxX, _Info.minY);
            // Turns distance along the curve into a curve parameter: offset 50, pen x 20, line x
            // 0, bearing 2 and length 300 give 72 / 300 = 0.24.
            float _X_Offset = (m_XOffset + _Offset.x + _LineSize.x + _Rect.x * _Scale) / m_Spline.Length;
            Vector2 _LeftTop = m_Spline.Get(_X_Offset);
            float _x = _LeftTop.x;
            float _y = _Offset.y + _LeftTop.y - _Rect.y * _Scale;
            float _Offset_Length = _Rect.width * _Scale / m_Spline.Length;
            Vector2 _RightTop = m_Spline.Get(_X_Offset + _Offset_Length);
            // The direction is the chord from the glyph's left point to its right point, divided
            // by the parameter span; a glyph of zero width falls back to straight right.
            Vector2 _Dir = _Offset_Length > 0 ? (_RightTop - _LeftTop) / _Offset_Length : Vector2.right;

            // 計算角度
            Quaternion _Angle = Quaternion.FromToRotation(new Vector2(1, 0), _Dir);
            Vector2 _Pivot = new Vector2(_LeftTop.x, _Offset.y + _LeftTop.y);

            // 建立面
            Rect _X = new Rect(
                _x, _y + _LineSize.y * 0.25f,
                _Rect.width * _Scale, -_Rect.height * _Scale);
            UIQuad _Quad = new UIQuad(
                _X,
                m_DisablePP ? Vector2.right : Vector2.zero,
                _Info.uvTopLeft,
                _Info.uvTopRight,
                _Info.uvBottomRight,
                _Info.uvBottomLeft,
                _ColorMask,
                _Angle,
                _Pivot);
            _MainList.Add(_Quad);

            // Only the x advance is returned, since position along the curve comes from x alone; a
            // character that the font lacks adds no quad and returns zero.
            return new Vector2(_Info.advance * _Scale, 0);
        }
        return Vector2.zero;
    }
}
