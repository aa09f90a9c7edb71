/*
 * Covers a rect with black pieces while leaving the given hole rects uncovered. The x edges of the
 * bounds and of every hole split the area into vertical strips. In each strip, pieces fill the
 * spans above, between and below the holes that cross it, taken in order of their top edge. Each
 * hole is then drawn with its own style. Null entries and Rect.zero holes are ignored, and with no
 * usable hole a single piece covers everything.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Создает окно с черными блоками по краям.
/// </summary>
public class UITutorialBlackScreen : UINode
{
    public class HoleInfo
    {
        public readonly Rect Rect;
        public readonly UIStyle Style;

        public HoleInfo(Rect _Rect, UIStyle _Style)
        {
            Rect = _Rect;
            Style = _Style;
        }
    }

    /// <summary>
    /// Every hole rect gets the same hole style.
    /// </summary>
    public static UITutorialBlackScreen Create(UINode _Group, string _ID, Rect _Rect, UIStyle _PieceStyle, UIStyle _HoleStyle, params Rect[] _Holes)
    {
        return Create(_Group, _ID, _Rect, _PieceStyle,
            _Holes == null ? null : _Holes.Select(_Hole => new HoleInfo(_Hole, _HoleStyle)).ToArray());
    }

    public static UITutorialBlackScreen Create(UINode _Group, string _ID, Rect _Rect, UIStyle _PieceStyle, params HoleInfo[] _Holes)
    {
        UITutorialBlackScreen _object = UITools.CreateObject<UITutorialBlackScreen>(_Group, _ID);
        _object.Create(_Rect, _PieceStyle, _Holes);
        return _object;
    }

    private void Create(Rect _Rect, UIStyle _PieceStyle, HoleInfo[] _Holes)
    {
        base.Create(_Rect);

        if (_Holes == null || _Holes.Length == 0 || _Holes.All(_Info => _Info == null || _Info.Rect == Rect.zero))
        {
            UIImage.Create(this, "black_piece", RectInLCS, _PieceStyle);
        }
        else
        {
            // Example: bounds 0..100 and one hole spanning x 20..40 and y 10..30 give edges 0, 20,
            // 40 and 100. Strip 20..40 gets a piece above 10 and one below 30, and each of the
            // other strips gets one full-height piece.
            List<float> _arX = new List<float>(_Holes.Length * 2 + 2) { RectInLCS.xMin, RectInLCS.xMax };

            foreach (HoleInfo _hole in _Holes.Where(_Info => _Info != null && _Info.Rect != Rect.zero))
            {
                _arX.Add(_hole.Rect.xMin);
                _arX.Add(_hole.Rect.xMax);
            }

            _arX.Sort();

            for (int _intervalIndex = 0; _intervalIndex < _arX.Count - 1; _intervalIndex++)
            {
                float _intervalLeft = _arX[_intervalIndex];
                float _intervalRight = _arX[_intervalIndex + 1];

                float _prevYmax = RectInLCS.yMin;

                // A hole counts for a strip when the strip's left or right edge falls inside the
                // hole's x range; sorting by yMin lets _prevYmax walk down the strip.
                var _holesInInterval = _Holes.Where(_Info => _Info != null).Select(_Info => _Info.Rect).Where(_X => _X != Rect.zero && (_X.xMin <= _intervalLeft && _intervalLeft < _X.xMax || _X.xMin < _intervalRight && _intervalRight <= _X.xMax)).OrderBy(_X => _X.yMin);

                foreach (Rect _holeRect in _holesInInterval)
                {
                    float _holeYmin = _holeRect.yMin;
                    UIImage.Create(this, "black_piece", Rect.MinMaxRect(_intervalLeft, _prevYmax, _intervalRight, _holeYmin), _PieceStyle);
                    _prevYmax = _holeRect.yMax;
                }

                UIImage.Create(this, "black_piece", Rect.MinMaxRect(_intervalLeft, _prevYmax, _intervalRight, RectInLCS.yMax), _PieceStyle);
            }

            foreach (HoleInfo _holeInfo in _Holes.Where(_Info => _Info != null && _Info.Rect != Rect.zero))
            {
                UIImage.Create(this, "hole", _holeInfo.Rect, _holeInfo.Style);
            }
        }
    }
}
