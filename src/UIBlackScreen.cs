/*
 * Dims content behind stacked overlay screens so that all active screens together reach one
 * combined darkness instead of each multiplying it. Enabled screens join a shared static list, and
 * disabled ones leave it. Once per rendered frame, LateUpdate sorts the list and rewrites each
 * screen's image alpha from the strongest colour-attribute alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBlackScreen : UINode, IComparable<UIBlackScreen>
{
  private const float FADE_VALUE = 0.7f;
  private static List<UIBlackScreen> m_Screens = new List<UIBlackScreen>();
  private static int m_Updates = 0;
  private UIImage m_Image;

  public static UIBlackScreen Create(UINode _Group, string _ID, Rect _Rect)
  {
    UIBlackScreen uiBlackScreen = UITools.CreateObject<UIBlackScreen>(_Group, _ID);
    uiBlackScreen.Create(_Rect);
    return uiBlackScreen;
  }

  private float FadeMask
  {
    get
    {
      return ExtensionUINode.IsNotNULL(this.m_Image) ? this.m_Image.Alpha : FADE_VALUE;
    }
    set
    {
      if (!ExtensionUINode.IsNotNULL(this.m_Image))
        return;
      this.m_Image.Alpha = value;
    }
  }

  private float Distance
  {
    get
    {
      return ExtensionUINode.IsNotNULL(this.m_Image) ? this.m_Image.transform.position.z : float.MaxValue;
    }
  }

  private void LateUpdate()
  {
    // Each instance gets its own LateUpdate. The render-count guard lets only the first one in a
    // frame do the shared work.
    if (UIBlackScreen.m_Updates == UICamera.renderCallCount)
      return;
    UIBlackScreen.m_Updates = UICamera.renderCallCount;
    UIBlackScreen.m_Screens.Sort();
    float maxAlpha = 0.0f;
    foreach (UIBlackScreen uiBlackScreen in UIBlackScreen.m_Screens)
    {
      if (uiBlackScreen.GetAttribute(UIAttributeColor.ID) is UIAttributeColor attribute)
        maxAlpha = Mathf.Max(maxAlpha, attribute.Alpha);
    }
    // This is the target brightness. Each screen takes an alpha that supplies the darkness still
    // missing, and the brightness is then divided by that screen's own share. For example, one
    // screen at attribute alpha 1 gives brightness 0.3, image alpha 0.7, and overlay 0.3, so
    // brightness becomes 1 and a second screen gets 0.
    float brightness = 1f - maxAlpha * FADE_VALUE;
    foreach (UIBlackScreen uiBlackScreen in UIBlackScreen.m_Screens)
    {
      if (!(uiBlackScreen.GetAttribute(UIAttributeColor.ID) is UIAttributeColor attribute))
        continue;
      if ((double) attribute.Alpha != 0.0)
      {
        uiBlackScreen.m_Image.Alpha = (float) ((1.0 - (double) brightness) / (double) attribute.Alpha);
        float overlayBrightness = (float) (1.0 - (double) attribute.Alpha * (double) uiBlackScreen.m_Image.Alpha);
        brightness /= overlayBrightness;
      }
      else
        uiBlackScreen.m_Image.Alpha = FADE_VALUE;
    }
  }

  public override void Create(Rect _Rect)
  {
    base.Create(_Rect);
    this.m_Image = UIImage.Create(this, "content", this.RectInLCS, UIRender.GetStyle("blank_image"), false);
    this.FadeMask = FADE_VALUE;
  }

  protected override void DoEnable()
  {
    base.DoEnable();
    if (UIBlackScreen.m_Screens.Contains(this))
      return;
    UIBlackScreen.m_Screens.Add(this);
  }

  protected override void DoDisable()
  {
    base.DoDisable();
    if (!ExtensionUINode.IsNotNULL(this))
      return;
    UIBlackScreen.m_Screens.Remove(this);
  }

  /// <summary>
  /// The comparison is reversed, so the sort puts the largest z first, and screens without an image
  /// sort as float.MaxValue.
  /// </summary>
  public int CompareTo(UIBlackScreen _Screen)
  {
    return _Screen.Distance.CompareTo(this.Distance);
  }

  protected override void UpdateSizes(Rect _Prev, Rect _New)
  {
    base.UpdateSizes(_Prev, _New);
    if (!ExtensionUINode.IsNotNULL(this.m_Image))
      return;
    this.m_Image.Rect = this.RectInLCS;
  }
}
