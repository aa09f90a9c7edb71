/*
 * Shows one wheel entry for a buy-in category. The entry is as wide as its rect, its measured
 * text, or 129, whichever is largest. Tapping it recenters the owning wheel on it. Every frame,
 * Update recolours the label white or to the unavailable colour based on CategoryAvailable.
 */
using System;
using UnityEngine;

public abstract class UIBuyinView : UINode
{
  public const float MIN_WIDTH = 129f;
  private UIText m_Label;

  public abstract string CategoryName { get; }

  protected abstract bool CategoryAvailable { get; }

  protected virtual Color UnavailableCategoryColor
  {
    get
    {
      return Utility.CreateColor(240, 86, 48);
    }
  }

  private void Update()
  {
    this.UpdateCategoryPossible();
  }

  protected void Create(Rect _Rect, UIBuyInWheel _Wheel, bool _IsHD)
  {
    // The width is the larger of the given width and the text width, and CalcWidth already floors
    // the text width at 129.
    base.Create(new Rect(_Rect.x, _Rect.y, Math.Max(_Rect.width, UIBuyinView.CalcWidth(this.CategoryName, _IsHD)), _Rect.height));
    this.m_Label = UIText.Create(this, "buyin", this.RectInLCS, this.CategoryName, UIBuyinView.GetTextStyle(_IsHD), false, new int?());
    // The invisible button covers the whole entry. It does nothing once the wheel or its draggable
    // is gone.
    UIButton.Create(this, "buyin_button", this.RectInLCS, string.Empty, UIStyle.none, (Action) (() =>
    {
      if (!ExtensionUINode.IsNotNULL(_Wheel) || !ExtensionUINode.IsNotNULL(_Wheel.Draggable))
        return;
      _Wheel.Draggable.Recenter(this, false);
    }), (UIButtonHoverModificator) null);
    this.UpdateCategoryPossible();
  }

  private void UpdateCategoryPossible()
  {
    if (!ExtensionUINode.IsNotNULL(this.m_Label))
      return;
    this.m_Label.Color = !this.CategoryAvailable ? this.UnavailableCategoryColor : Color.white;
  }

  private static float CalcWidth(string _Text, bool _IsHD)
  {
    return Math.Max(UIBuyinView.GetTextStyle(_IsHD).CalcScreenWidth(_Text), 129f);
  }

  private static UIStyle GetTextStyle(bool _IsHD)
  {
    return !_IsHD ? UIRender.GetStyle("lobby_bets_type_label") : UIRender.GetStyle("lobby_bets_type_label_hd");
  }
}
