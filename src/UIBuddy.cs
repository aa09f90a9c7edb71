using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend dialog: optional title, framed profile, then Cancel and an action button; it shrinks its
/// height to fit the content.
/// </summary>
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
    float _Top = this.RectInLCS.y;
    if (!string.IsNullOrEmpty(_Title))
    {
      UIStyle style = UIRender.GetStyle("dialog_title");
      // The title height comes from the text wrapped to the width minus padding, so long titles
      // push everything below down.
      float titleHeight = style.CalcHeight(_Title, this.RectInLCS.width - style.Padding.horizontal, false) + style.Padding.vertical;
      UIText.Create((UINode) this, "title", new Rect(this.RectInLCS.x, _Top, this.RectInLCS.width, titleHeight), _Title, style, false, new int?());
      _Top += titleHeight;
    }
    Rect rectInLcs = new Rect(this.RectInLCS.x + 20f, _Top, this.RectInLCS.width - 40f, 185f);
    UIUtils.CreateInnerFrame((UINode) this, rectInLcs, (Action<Rect>) null, false, null, null);
    Dictionary<PlayerInfo.PropertyFlag, UIStyle> dictionary = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
    dictionary.Add(PlayerInfo.PropertyFlag.Nick, UIRender.GetStyle("dialog_profile_name"));
    dictionary.Add(PlayerInfo.PropertyFlag.Amount, UIRender.GetStyle("dialog_profile_amount"));
    dictionary.Add(PlayerInfo.PropertyFlag.Level, UIRender.GetStyle("dialog_profile_level"));
    UIPlayerProfileLite.Create((UINode) this, "profile", new Rect(rectInLcs.x + 20f, rectInLcs.y + 20f, rectInLcs.width - 20f, rectInLcs.height - 40f), _Friend, (Dictionary<PlayerInfo.PropertyFlag, UIStyle>) dictionary, false, 0.0f, (Func<DateTime>) null);
    _Top += rectInLcs.height;
    float _Width = 244f;
    float _Height = 72f;
    _Top += 20f;
    UIContentButton[] uiContentButtonArray = new UIContentButton[2]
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
    // Centres the row of 244-wide cells; each button is inset 15 on both sides inside its cell.
    float _Left = this.RectInLCS.x + (float) (((double) this.RectInLCS.width - (double) _Width * (double) uiContentButtonArray.Length) * 0.5);
    for (int index = 0; index < uiContentButtonArray.Length; ++index)
    {
      UIContentButton button = uiContentButtonArray[index];
      Rect _ButtonRect = new Rect(_Left + 15f, _Top + 8f, _Width - 30f, _Height - 21f);
      string _ID = string.Format("button_{0}", (object) index);
      _Left += _Width;
      // Both buttons always close the dialog; only the action button runs _Success, and before
      // closing.
      UIButton.Create((UINode) this, _ID, _ButtonRect, true, false, false, button.Text, button.Type.ToStyle(), (Action) (() =>
      {
        if (button.Delegate != null)
          button.Delegate();
        _Close();
      }), UIButtonHoverModificator.AppearingEffect, (UIStyle) null);
    }
    _Top += _Height;
    Rect rectInLcs1 = this.RectInLCS;
    // Height ends 15 below the buttons, measured from the top of the node's rect.
    rectInLcs1 = new Rect(rectInLcs1.x, rectInLcs1.y, this.RectInLCS.width, _Top + 15f - this.RectInLCS.y);
    this.RectInLCS = rectInLcs1;
  }
}
