/*
 * Play balloon: a centred cyan two-part banner with its own text style, no jump on start, and a
 * life time of -1 passed to Create.
 */
using UnityEngine;

public class GUIPlayBaloonTCPoker : GUITextBaloonTCPoker
{
  public static GUIPlayBaloonTCPoker Instantiate(UINode _Group, string _ID, Rect _Rect, Vector3 _Position, string _Message, GUICamera _Camera, bool _Animate)
  {
    GUIPlayBaloonTCPoker objectV = UITools.CreateObject<GUIPlayBaloonTCPoker>(_Group, _ID);
    objectV.Create(_Rect, _Camera, _Position, _Message, GUIInfoBaloon.AnchorType.Center, _Animate, -1f);
    return objectV;
  }

  protected override UIStyle TextStyle
  {
    get { return (!!AppConfig.IS_HD) ? UIRender.GetStyle("tcpoker_play_baloon_text_hd") : UIRender.GetStyle("tcpoker_play_baloon_text"); }
  }

  protected override UIStyle LeftSideStyle
  {
    get { return (!!AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_handstatus_banner_cian_l_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian_l"); }
  }

  protected override UIStyle RightSideStyle
  {
    get { return (!!AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_handstatus_banner_cian_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian"); }
  }

  protected override bool JumpOnStart
  {
    get { return false; }
  }

  protected override Rect GetLeftSideRect(Rect _Rect)
  {
    // The split matches the error balloon: the left part is widened by the left style's right
    // padding, and the right part takes what remains of the full width.
    return new Rect(_Rect.x, _Rect.y, _Rect.width / 2f + LeftSideStyle.Padding.right, _Rect.height);
  }

  protected override Rect GetRightSideRect(Rect _Rect)
  {
    return new Rect(_Rect.x + _Rect.width / 2f + LeftSideStyle.Padding.right, _Rect.y, _Rect.width / 2f - LeftSideStyle.Padding.right, _Rect.height);
  }
}
