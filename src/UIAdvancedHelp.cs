/*
 * Base for help panels that draw a subclass-supplied view inside a clipped, framed, tiled box.
 * Create stores the content width and padding first, because ContentRect reads both through
 * ContentHeight. It then stacks the background, the clipping container, the content node and the
 * frame, and calls CreateView last, into the content node. UpdateSizes later resizes those layers
 * to the recomputed ContentRect.
 */
using UnityEngine;

public abstract class UIAdvancedHelp : UINode
{
  private UINode m_Content;
  private UINode m_Container;
  private UINode m_Background;
  private UINode m_Frame;
  private float m_ContentWidth;
  private UnityEngine.RectOffset m_ContentPadding;
  private UnityEngine.RectOffset m_FramePadding;

  protected abstract float ContentHeight { get; }

  protected abstract void CreateView(UINode _Group, UnityEngine.Rect _Rect);

  protected UnityEngine.Rect ContentRect
  {
    get
    {
      // The box starts at the node's origin, spans its full width and ContentHeight, and is then
      // shrunk by the padding.
      return this.m_ContentPadding.Remove(new UnityEngine.Rect(this.RectInLCS.x, this.RectInLCS.y, this.RectInLCS.width, this.ContentHeight));
    }
  }

  protected float ContentOffset
  {
    get
    {
      return this.m_ContentPadding.left;
    }
  }

  protected float ContentWidth
  {
    get
    {
      return this.m_ContentWidth;
    }
  }

  protected void Create(UnityEngine.Rect _Rect, UnityEngine.RectOffset _Padding)
  {
    // This is computed from the creation rect and never updated, so subclass layouts keep their
    // original width after resizes.
    this.m_ContentWidth = _Rect.width - (float) _Padding.horizontal;
    this.m_ContentPadding = _Padding;
    this.Create(_Rect);
    UnityEngine.Rect contentRect = this.ContentRect;
    this.m_Background = UIImage.Create(this, "background", contentRect, UIRender.GetStyle("menu_inner_tile"), false);
    this.m_Container = UINode.Create(this, "container", contentRect, false);
    this.m_Container.EnableAttribute(UIAttributeClipping.ID, true);
    this.m_Content = UINode.Create(this.m_Container, "content", this.m_Container.RectInLCS, false);
    this.m_Content.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    UIStyle frameStyle = UIRender.GetStyle("menu_inner_frame");
    this.m_FramePadding = frameStyle.Padding;
    this.m_Frame = UIFrame.Create(this, "frame", this.m_FramePadding.Add(contentRect), frameStyle);
    this.CreateView(this.m_Content, this.m_Content.RectInLCS);
  }

  protected override void UpdateSizes(UnityEngine.Rect _Prev, UnityEngine.Rect _New)
  {
    base.UpdateSizes(_Prev, _New);
    UnityEngine.Rect contentRect = this.ContentRect;
    contentRect.width = Mathf.Max(0.0f, contentRect.width);
    if (ExtensionUINode.IsNotNULL(this.m_Container))
      this.m_Container.Rect = contentRect;
    if (ExtensionUINode.IsNotNULL(this.m_Background))
      this.m_Background.Rect = contentRect;
    if (ExtensionUINode.IsNotNULL(this.m_Content))
      this.m_Content.Offset = new UnityEngine.Vector2(this.m_Container.RectInLCS.width - this.m_Content.RectInLCS.width, 0.0f);
    if (!ExtensionUINode.IsNotNULL(this.m_Frame))
      return;
    // The frame is grown around the box by the frame style's padding.
    this.m_Frame.Rect = this.m_FramePadding.Add(contentRect);
  }
}
