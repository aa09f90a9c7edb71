/*
 * Adds lobby labels to the stake wheel and drives them from its drag events. Create must run
 * first: it builds the base wheel and then, outside HD, the info label above the wheel and a
 * hidden balloon. Each drag handler calls the base first, which plays the tick sound, and then
 * shows, hides or refreshes those labels. In HD both stay null, so only the base behaviour runs.
 */
using UnityEngine;

/// <summary>
/// Lobby wheel: while dragging, the table info label is hidden and a balloon shows the current
/// stake.
/// </summary>
public abstract class UIBuyInWheelLobby : UIBuyInWheel, IUITableDisplay
{
  protected UIText m_TableInfo;
  protected UILabel m_Baloon;

  protected abstract Categories Categories { get; }

  public abstract void SelectTable(TableInfo _Table, bool _Immediate);

  protected UIBuyInWheelLobby()
  {
  }

  protected UILobbyController Controller { get; private set; }

  public void Create(Rect _Rect, UILobbyController _Controller, bool _IsHD)
  {
    // The base Create already calls CreateLabels here, so Controller is still unset while
    // subclasses build their labels.
    this.Create(_Rect, _IsHD);
    this.Controller = _Controller;
    // The info label and the balloon exist only outside HD, and every later use checks for null.
    if (!_IsHD)
      this.m_TableInfo = UIText.Create(this.WheelNode, "canplay_label", new Rect(0.0f, -35f, this.WheelNode.RectInLCS.width, 34f), string.Empty, UIRender.GetStyle("lobby_canplay_label"), false, new int?());
    UIStyle style = UIRender.GetStyle("lobby_wheel_baloon");
    // Centres the balloon over the wheel with its bottom 6 below the wheel's top edge. Example: a
    // 100x60 sprite on a 400-wide wheel gives x 150, y -54.
    Rect balloonRect = new Rect(this.WheelNode.RectInLCS.center.x - style.SpriteSize.width * 0.5f, (float) (-(double) style.SpriteSize.height + 6.0), style.SpriteSize.width, style.SpriteSize.height);
    if (_IsHD)
      return;
    this.m_Baloon = UILabel.Create(this.WheelNode, "baloon", balloonRect, string.Empty, style, false, new int?());
    this.m_Baloon.gameObject.SetActive(false);
  }

  protected override void OnMoveBegan(bool _Instant)
  {
    base.OnMoveBegan(_Instant);
    if (ExtensionUINode.IsNotNULL(this.m_TableInfo))
      this.m_TableInfo.gameObject.SetActive(false);
    if (!ExtensionUINode.IsNotNULL(this.m_Baloon))
      return;
    // The text is set before showing, so the balloon never appears with the previous stake.
    this.m_Baloon.Text = this.GetCurrentWheelText();
    this.m_Baloon.gameObject.SetActive(true);
  }

  protected override void OnMoveFinished(bool _Instant)
  {
    base.OnMoveFinished(_Instant);
    if (ExtensionUINode.IsNotNULL(this.m_TableInfo))
      this.m_TableInfo.gameObject.SetActive(true);
    if (!ExtensionUINode.IsNotNULL(this.m_Baloon))
      return;
    this.m_Baloon.gameObject.SetActive(false);
  }

  protected override void OnMoveUpdate(bool _Instant, bool _Scrolled)
  {
    base.OnMoveUpdate(_Instant, _Scrolled);
    if (!ExtensionUINode.IsNotNULL(this.m_Baloon))
      return;
    // Follows the item nearest the centre while the drag continues.
    this.m_Baloon.Text = this.GetCurrentWheelText();
  }
}
