/*
 * Builds a friend dialog body from top to bottom: an optional measured title, a framed lite
 * profile showing nick, amount and level, and then a centred Cancel button and action button. Each
 * button runs its delegate, if it has one, and then _Close. Finally, the node's height is reset to
 * fit the content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBuddy : UINode
{
  public static UIBuddy Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Friend, string _Title, string _Action, Action _Success, Action _Close, UIContentButton.ButtonType _ActionBtnStyle = UIContentButton.ButtonType.Neutral)
  {
    UIBuddy uiBuddy = UITools.CreateObject<UIBuddy>(_Group, _ID);
    uiBuddy.Create(_Rect, _Friend, _Title, _Action, _Success, _Close, _ActionBtnStyle);
    return uiBuddy;
  }

  public void Create(Rect _Rect, PlayerInfo _Friend, string _Title, string _Action, Action _Success, Action _Close, UIContentButton.ButtonType _ActionBtnStyle)
  {
    base.Create(_Rect);
    float top = this.RectInLCS.y;
    if (!string.IsNullOrEmpty(_Title))
    {
      UIStyle style = UIRender.GetStyle("dialog_title");
      // The height is the style's wrapped text height for the width inside the padding, plus the
      // vertical padding.
      float titleHeight = style.CalcHeight(_Title, this.RectInLCS.width - style.Padding.horizontal, false) + style.Padding.vertical;
      UIText.Create(this, "title", new Rect(this.RectInLCS.x, top, this.RectInLCS.width, titleHeight), _Title, style, false, new int?());
      top += titleHeight;
    }
    // The frame is inset 20 on each side and has a fixed height of 185.
    Rect frameRect = new Rect(this.RectInLCS.x + 20f, top, this.RectInLCS.width - 40f, 185f);
    UIUtils.CreateInnerFrame(this, frameRect, (Action<Rect>) null, false, null, null);
    Dictionary<PlayerInfo.PropertyFlag, UIStyle> profileStyles = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
    profileStyles.Add(PlayerInfo.PropertyFlag.Nick, UIRender.GetStyle("dialog_profile_name"));
    profileStyles.Add(PlayerInfo.PropertyFlag.Amount, UIRender.GetStyle("dialog_profile_amount"));
    profileStyles.Add(PlayerInfo.PropertyFlag.Level, UIRender.GetStyle("dialog_profile_level"));
    UIPlayerProfileLite.Create(this, "profile", new Rect(frameRect.x + 20f, frameRect.y + 20f, frameRect.width - 20f, frameRect.height - 40f), _Friend, profileStyles, false, 0.0f, (Func<DateTime>) null);
    top += frameRect.height;
    float cellWidth = 244f;
    float cellHeight = 72f;
    top += 20f;
    // The Cancel entry has no delegate, so it only calls _Close.
    UIContentButton[] contentButtons = new UIContentButton[2]
    {
      new UIContentButton()
      {
        Text = Language.Get("GENERAL_CANCEL", false, (string) null)
      },
      new UIContentButton()
      {
        Text = _Action,
        Delegate = _Success,
        Type = _ActionBtnStyle
      }
    };
    // Two 244-wide cells are centred. For example, a width of 600 gives left = x + (600 - 488)/2 =
    // x + 56. Each button is inset 15 on each side, which makes it 214x51.
    float left = this.RectInLCS.x + (float) (((double) this.RectInLCS.width - (double) cellWidth * (double) contentButtons.Length) * 0.5);
    for (int index = 0; index < contentButtons.Length; ++index)
    {
      // Declared inside the loop body, so each lambda captures its own button.
      UIContentButton button = contentButtons[index];
      Rect buttonRect = new Rect(left + 15f, top + 8f, cellWidth - 30f, cellHeight - 21f);
      string buttonId = string.Format("button_{0}", index);
      left += cellWidth;
      UIButton.Create(this, buttonId, buttonRect, true, false, false, button.Text, button.Type.ToStyle(), (Action) (() =>
      {
        if (button.Delegate != null)
          button.Delegate();
        _Close();
      }), UIButtonHoverModificator.AppearingEffect, (UIStyle) null);
    }
    top += cellHeight;
    // The height becomes the content height plus a 15 bottom margin.
    this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, this.RectInLCS.width, top + 15f - this.RectInLCS.y);
  }
}
