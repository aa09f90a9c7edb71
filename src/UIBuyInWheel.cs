/*
 * Builds a horizontal picker wheel. It has a background sprite, a clipped draggable strip whose
 * items come from the subclass's CreateLabels, left and right arrows that recenter on the
 * neighbouring item, and a shadow on top that ignores events. Draggable begin, update and finish
 * events go to virtual hooks. The default update hook plays a tick sound whenever the closest item
 * changes during a non-instant move. DoDestroy unhooks all three handlers.
 */
using System.Collections.Generic;

public abstract class UIBuyInWheel : UINode
{
  protected bool m_IsHD;
  /// <summary>
  /// Starts at -1, so the first non-instant update after creation ticks.
  /// </summary>
  private int m_CurrentID = -1;

  protected UIBuyInWheel()
  {
  }

  public UIDraggable Draggable { get; protected set; }

  protected void Create(UnityEngine.Rect _Rect, bool _IsHD)
  {
    this.m_IsHD = _IsHD;
    base.Create(_Rect);
    UIStyle style = this.m_IsHD ? UIRender.GetStyle("lobby_bets_wheel_hd") : UIRender.GetStyle("lobby_bets_wheel");
    // Logs an error for a missing style or a style with no sprite name.
    if (style == null)
      Print.LogError("Can't get bets style!");
    else if (style.StateNormal.ImageName == null)
      Print.LogError("Bets style doesn't have a sprite! Spritename: " + style.StateNormal.ImageName);
    // Centres the wheel sprite in the node at its native sprite size.
    UnityEngine.Rect wheelRect = new UnityEngine.Rect((float) (0.5 * ((double) this.RectInLCS.width - (double) style.SpriteSize.width)), (float) (0.5 * ((double) this.RectInLCS.height - (double) style.SpriteSize.height)), style.SpriteSize.width, style.SpriteSize.height);
    this.WheelNode = UINode.Create(this, "wheel", wheelRect, false);
    this.WheelNode.TouchOffset = new RectOffs(-15f, 15f, -15f, 15f);
    UIImage.Create(this.WheelNode, "wheel", this.WheelNode.RectInLCS, style, false);
    // The strip is narrower than the wheel by 68 (HD) or 104 and is centred horizontally.
    float stripWidth = this.m_IsHD ? this.WheelNode.RectInLCS.width - 68f : this.WheelNode.RectInLCS.width - 104f;
    UnityEngine.Rect rect = new UnityEngine.Rect((float) (((double) this.WheelNode.RectInLCS.width - (double) stripWidth) * 0.5), 0.0f, stripWidth, this.WheelNode.RectInLCS.height);
    // The drag area spans the strip height plus half of it, minus 10, above and below. Movement
    // runs along x only.
    this.Draggable = UIDraggable.Create(this.WheelNode, "draggable", UnityEngine.Rect.MinMaxRect(rect.xMin, rect.yMin - rect.height / 2f + 10f, rect.xMax, rect.yMax + rect.height / 2f - 10f), new UnityEngine.Vector2(1f, 0.0f), UIDraggable.DraggableBehavior.Auto);
    this.Draggable.EnableAttribute(UIAttributeClipping.ID, true);
    this.Draggable.OnBegin += new UIDraggable.BeginEventHandler(this.OnMoveBegan);
    this.Draggable.OnUpdate += new UIDraggable.UpdateEventHandler(this.OnMoveUpdate);
    this.Draggable.OnFinish += new UIDraggable.FinishEventHalder(this.OnMoveFinished);
    this.CreateLabels();
    // Runs after CreateLabels, so the child items it measures already exist.
    this.Draggable.Movable.ApplyBoundChildRectToSelf();
    UnityEngine.Vector2 buttonSize = this.m_IsHD ? new UnityEngine.Vector2(46f, 32f) : new UnityEngine.Vector2(50f, 44f);
    UnityEngine.Vector2 leftButtonOffset = this.m_IsHD ? new UnityEngine.Vector2(0.0f, 0.0f) : new UnityEngine.Vector2(5f, -3f);
    UnityEngine.Vector2 rightButtonOffset = this.m_IsHD ? new UnityEngine.Vector2(0.0f, 0.0f) : new UnityEngine.Vector2(-4f, -3f);
    // The hit rect extends 15 past the sprite on the left and 15 above and below.
    UIButton.Create(this.WheelNode, "scroll_bets_left", new UnityEngine.Rect(leftButtonOffset.x - 15f, (float) ((double) this.WheelNode.RectInLCS.height - (double) buttonSize.y + (double) leftButtonOffset.y - 15.0), buttonSize.x + 15f, (float) ((double) buttonSize.y + 15.0 * 2.0)), string.Empty, true, this.m_IsHD ? UIRender.GetStyle("lobby_control_bets_wheel_button_left_hd") : UIRender.GetStyle("lobby_control_bets_wheel_button_left"), (System.Action) (() =>
    {
      List<UINode> childs = this.Draggable.Movable.GetChilds();
      // The search starts at 1, so index - 1 is valid. When the target is the first item, nothing
      // happens.
      for (int index = 1; index < childs.Count; ++index)
      {
        if (ExtensionUINode.IsEqual(childs[index], this.Draggable.Target))
        {
          this.Draggable.Recenter(childs[index - 1], false);
          break;
        }
      }
    }), UIButtonHoverModificator.AppearingEffect, (UIStyle) null, (System.Action<UINode>) null);
    UIButton.Create(this.WheelNode, "scroll_bets_right", new UnityEngine.Rect((float) ((double) this.WheelNode.RectInLCS.width - (double) buttonSize.x + (double) rightButtonOffset.x), (float) ((double) this.WheelNode.RectInLCS.height - (double) buttonSize.y + (double) rightButtonOffset.y - 15.0), buttonSize.x + 15f, (float) ((double) buttonSize.y + 15.0 * 2.0)), string.Empty, true, this.m_IsHD ? UIRender.GetStyle("lobby_control_bets_wheel_button_right_hd") : UIRender.GetStyle("lobby_control_bets_wheel_button_right"), (System.Action) (() =>
    {
      List<UINode> childs = this.Draggable.Movable.GetChilds();
      // The search stops before the last item, so index + 1 is valid. When the target is the last
      // item, nothing happens.
      for (int index = 0; index < childs.Count - 1; ++index)
      {
        if (ExtensionUINode.IsEqual(childs[index], this.Draggable.Target))
        {
          this.Draggable.Recenter(childs[index + 1], false);
          break;
        }
      }
    }), UIButtonHoverModificator.AppearingEffect, (UIStyle) null, (System.Action<UINode>) null);
    UIStyle _Style = this.m_IsHD ? UIRender.GetStyle("lobby_control_bets_wheel_shadow_hd") : UIRender.GetStyle("lobby_control_bets_wheel_shadow");
    UIImage uiImage = UIImage.Create(this.WheelNode, "shadow", new UnityEngine.Rect((float) (((double) this.WheelNode.RectInLCS.width - (double) _Style.SpriteSize.width) / 2.0), (float) (((double) this.WheelNode.RectInLCS.height - (double) _Style.SpriteSize.height) / 2.0), _Style.SpriteSize.width, _Style.SpriteSize.height), _Style, false);
    uiImage.IgnoreEvents = true;
  }

  protected UINode WheelNode { get; private set; }

  protected override void DoDestroy()
  {
    if (ExtensionUINode.IsNotNULL(this.Draggable))
    {
      this.Draggable.OnBegin -= new UIDraggable.BeginEventHandler(this.OnMoveBegan);
      this.Draggable.OnFinish -= new UIDraggable.FinishEventHalder(this.OnMoveFinished);
      this.Draggable.OnUpdate -= new UIDraggable.UpdateEventHandler(this.OnMoveUpdate);
    }
    base.DoDestroy();
  }

  protected abstract void CreateLabels();

  protected virtual void OnMoveBegan(bool _Instant)
  {
  }

  protected virtual void OnMoveFinished(bool _Instant)
  {
  }

  /// <summary>
  /// Instant moves stay silent but still record the new ID, so a later animated move does not tick
  /// for it.
  /// </summary>
  protected virtual void OnMoveUpdate(bool _Instant, bool _Scrolled)
  {
    if (!ExtensionUINode.IsNotNULL(this.Draggable))
      return;
    UINode closestChild = this.Draggable.GetClosestChild((System.Func<UINode, bool>) null);
    if (!ExtensionUINode.IsNotNULL(closestChild))
      return;
    int closestID = closestChild.UniqueID;
    if (closestID != this.m_CurrentID && !_Instant)
      SoundManager.instance.PlaySfx2D("WheelTick", -1f);
    this.m_CurrentID = closestID;
  }

  /// <summary>
  /// Returns the text of the closest item when it is a UIText, its CategoryName when it is a
  /// UIBuyinView, and an empty string otherwise or when there is no draggable.
  /// </summary>
  protected string GetCurrentWheelText()
  {
    if (ExtensionUINode.IsNotNULL(this.Draggable))
    {
      UINode closestChild = this.Draggable.GetClosestChild((System.Func<UINode, bool>) null);
      if (closestChild is UIText uiText && ExtensionUINode.IsNotNULL(uiText))
        return uiText.Text;
      if (closestChild is UIBuyinView && ExtensionUINode.IsNotNULL(closestChild))
        return ((UIBuyinView) closestChild).CategoryName;
    }
    return string.Empty;
  }
}
