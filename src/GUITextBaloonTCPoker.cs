/*
 * Shared base for balloons with a background and text: it keeps the world position the balloon
 * targets and builds the label for the anchor type. Subclasses supply the three styles and may
 * replace the two side rects used for the centred layout.
 */
using UnityEngine;

public abstract class GUITextBaloonTCPoker : GUIInfoBaloon
{
  private Vector3 m_Position;

  protected void Create(Rect _Rect, GUICamera _Camera, Vector3 _Position, string _Message,
    AnchorType _AnchorType, bool _Animate, float _LifeTime)
  {
    m_Position = _Position;
    Create(_Rect, _Message, _Camera, _AnchorType, _Animate, _LifeTime);
  }

  protected override void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase)
  {
    // Alpha follows an ease-out quad from 0 to 1, clamped to 0..1.
    _Label.SetAlpha(Mathf.Clamp01(Utility.EaseOutQuadFunc(0f, 1f, _Phase)));
  }

  protected override Vector3 GetTargetPos()
  {
    return m_Position;
  }

  protected abstract UIStyle LeftSideStyle
  {
    get;
  }

  protected abstract UIStyle RightSideStyle
  {
    get;
  }

  protected override void CreateLabelContent(UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value)
  {
    // Left and Right use a single TextStyle image under the text, mirrored for Left. Center draws
    // two side images from the side styles, with the text spanning the full rect above them.
    if (_AnchorType == AnchorType.Left)
    {
      var style = new UIStyle(TextStyle);
      style.StateNormal.ReflectType = UIReflectType.Horizontal;
      UIImage.Create(_Group, "image", _Rect, style, false);
      UIText.Create(_Group, "text", _Rect, _Value, style);
    }
    else if (_AnchorType == AnchorType.Right)
    {
      UIImage.Create(_Group, "image", _Rect, TextStyle, false);
      UIText.Create(_Group, "text", _Rect, _Value, TextStyle);
    }
    else if (_AnchorType == AnchorType.Center)
    {
      UIImage.Create(_Group, "left_bg", GetLeftSideRect(_Rect), LeftSideStyle, false);
      UIImage.Create(_Group, "right_bg", GetRightSideRect(_Rect), RightSideStyle, false);
      UIText.Create(_Group, "text", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height), _Value, TextStyle);
    }
  }

  protected virtual Rect GetLeftSideRect(Rect _Rect)
  {
    // By default the left part is narrowed by the right style's left padding, and the right part
    // is widened by the same amount. With width 200 and padding 10, left is 90 wide and right
    // starts at x+90 with width 110.
    return new Rect(_Rect.x, _Rect.y, _Rect.width / 2f - RightSideStyle.Padding.left, _Rect.height);
  }

  protected virtual Rect GetRightSideRect(Rect _Rect)
  {
    return new Rect(_Rect.x + (_Rect.width / 2f - RightSideStyle.Padding.left), _Rect.y, _Rect.width / 2f + RightSideStyle.Padding.left, _Rect.height);
  }
}
