/*
 * Error balloon with a centred two-part background and jump-on-start. Instantiate creates the
 * object under the group and passes the fixed LIFE_TIME to the shared Create. The text uses the
 * right-side style.
 */
using UnityEngine;

public class GUIErrorBaloonTCPoker : GUITextBaloonTCPoker
{
  private const float LIFE_TIME = 1.5f;

  public static GUIErrorBaloonTCPoker Instantiate(UINode _Group, string _ID, Rect _Rect, Vector3 _Position, string _Message, GUICamera _Camera, bool _Animate)
  {
    GUIErrorBaloonTCPoker objectV = UITools.CreateObject<GUIErrorBaloonTCPoker>(_Group, _ID);
    objectV.Create(_Rect, _Camera, _Position, _Message, GUIInfoBaloon.AnchorType.Center, _Animate, LIFE_TIME);
    return objectV;
  }

  protected override UIStyle TextStyle
  {
    get { return RightSideStyle; }
  }

  protected override UIStyle LeftSideStyle
  {
    get { return (!!AppConfig.IS_HD) ? UIRender.GetStyle("baccarat_beterror_balloon_l_hd") : UIRender.GetStyle("baccarat_beterror_balloon_l"); }
  }

  protected override UIStyle RightSideStyle
  {
    get { return (!!AppConfig.IS_HD) ? UIRender.GetStyle("baccarat_beterror_balloon_r_hd") : UIRender.GetStyle("baccarat_beterror_balloon_r"); }
  }

  protected override bool JumpOnStart
  {
    get { return true; }
  }

  protected override Rect GetLeftSideRect(Rect _Rect)
  {
    // The left half is widened by the left style's right padding, and the right half starts where
    // it ends. With width 200 and padding 10, left is 110 wide and right starts at x+110 with
    // width 90, so together they span the full width.
    return new Rect(_Rect.x, _Rect.y, _Rect.width / 2f + LeftSideStyle.Padding.right, _Rect.height);
  }

  protected override Rect GetRightSideRect(Rect _Rect)
  {
    return new Rect(_Rect.x + _Rect.width / 2f + LeftSideStyle.Padding.right, _Rect.y, _Rect.width / 2f - LeftSideStyle.Padding.right, _Rect.height);
  }
}
