using UnityEngine;

/// <summary>
/// Omaha help: four rows (preflop, flop, turn, river), each with four hole cards, a "+" and five
/// board cards, where dim cards are those not in play.
/// </summary>
public class UIAdvancedHelpOmaha : UIAdvancedHelp
{
  private const float SPACING = 2f;
  private const string SEPARATOR = "+";
  private System.Action m_Close;
  private UIAttributeColor m_ButtonColor;

  public static UIAdvancedHelpOmaha Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, UnityEngine.RectOffset _Padding, System.Action _Close = null)
  {
    UIAdvancedHelpOmaha advancedHelpOmaha = UITools.CreateObject<UIAdvancedHelpOmaha>(_Group, _ID);
    advancedHelpOmaha.Create(_Rect, _Padding, _Close);
    return advancedHelpOmaha;
  }

  private float SPACING_SEPARATOR
  {
    get
    {
      if (!AppConfig.IS_HD)
        return 2f;
      return 10f;
    }
  }

  protected override float ContentHeight
  {
    get
    {
      // Non-HD panels are 0.65 of the width tall, HD panels as tall as wide; both are capped at
      // 474.
      return Mathf.Min(this.ContentWidth * (AppConfig.IS_HD ? 1f : 0.65f), 474f);
    }
  }

  private float CardAspectRatio
  {
    get
    {
      if (!AppConfig.IS_HD)
        return 0.75f;
      return 0.48f;
    }
  }

  private void Create(UnityEngine.Rect _Rect, UnityEngine.RectOffset _Padding, System.Action _Close)
  {
    this.m_Close = _Close;
    this.Create(_Rect, _Padding);
  }

  protected override void CreateView(UINode _Group, UnityEngine.Rect _Rect)
  {
    UIStyle uiStyle1 = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_label_hd") : UIRender.GetStyle("tutorial_help_label");
    UIStyle style1 = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_separator_hd") : UIRender.GetStyle("tutorial_help_separator");
    // Hole and board state arrays line up by index with their cards; false dims the card.
    this.CreateCardRow(0, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_PREFLOP", false, (string) null), uiStyle1, style1, new CardInfo[4]
    {
      new CardInfo(CardSuite.Diamonds, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.Three),
      new CardInfo(CardSuite.Spades, CardValue.Three),
      new CardInfo(CardSuite.Hearts, CardValue.Nine)
    }, new bool[4]{ false, true, true, false }, (CardInfo[]) null, (bool[]) null);
    this.CreateCardRow(1, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_FLOP", false, (string) null), uiStyle1, style1, new CardInfo[4]
    {
      new CardInfo(CardSuite.Diamonds, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.Three),
      new CardInfo(CardSuite.Spades, CardValue.Three),
      new CardInfo(CardSuite.Hearts, CardValue.Nine)
    }, new bool[4]{ true, false, false, true }, new CardInfo[3]
    {
      new CardInfo(CardSuite.Spades, CardValue.Jack),
      new CardInfo(CardSuite.Spades, CardValue.Seven),
      new CardInfo(CardSuite.Diamonds, CardValue.Five)
    }, new bool[3]{ true, true, true });
    this.CreateCardRow(2, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_TURN", false, (string) null), uiStyle1, style1, new CardInfo[4]
    {
      new CardInfo(CardSuite.Diamonds, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.Three),
      new CardInfo(CardSuite.Spades, CardValue.Three),
      new CardInfo(CardSuite.Hearts, CardValue.Nine)
    }, new bool[4]{ true, false, false, true }, new CardInfo[4]
    {
      new CardInfo(CardSuite.Spades, CardValue.Jack),
      new CardInfo(CardSuite.Spades, CardValue.Seven),
      new CardInfo(CardSuite.Diamonds, CardValue.Five),
      new CardInfo(CardSuite.Hearts, CardValue.Seven)
    }, new bool[4]{ true, true, false, true });
    // Only the last row's width is kept; every row returns the same value, and it sizes the title
    // and subtitle.
    float num1 = this.CreateCardRow(3, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_RIVER", false, (string) null), uiStyle1, style1, new CardInfo[4]
    {
      new CardInfo(CardSuite.Diamonds, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.Three),
      new CardInfo(CardSuite.Spades, CardValue.Three),
      new CardInfo(CardSuite.Hearts, CardValue.Nine)
    }, new bool[4]{ true, false, false, true }, new CardInfo[5]
    {
      new CardInfo(CardSuite.Spades, CardValue.Jack),
      new CardInfo(CardSuite.Spades, CardValue.Seven),
      new CardInfo(CardSuite.Diamonds, CardValue.Five),
      new CardInfo(CardSuite.Hearts, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.King)
    }, new bool[5]{ false, true, false, true, true });
    UIText.Create(_Group, "title", new UnityEngine.Rect((_Rect.width - num1) / 2f, _Rect.height * 0.005f, num1, _Rect.height * 0.1f), Language.Get("OMAHA_QUICKHINT_HEAD1", false, (string) null), AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_title_hd") : UIRender.GetStyle("tutorial_help_title"), false, new int?());
    UIText.Create(_Group, "subtitle", new UnityEngine.Rect((_Rect.width - num1) / 2f, _Rect.height * 0.105f, num1, _Rect.height * 0.1f), Language.Get("OMAHA_QUICKHINT_TEXT1", false, (string) null), AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_description_hd") : UIRender.GetStyle("tutorial_help_description"), false, new int?());
    UISize uiSize = AppConfig.IS_HD ? new UISize(180f, 60f) : new UISize(270f, 75f);
    UIStyle uiStyle2 = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_more_info_hd") : UIRender.GetStyle("tutorial_help_more_info");
    // The button sits on this node and not inside the clipped content, so it is offset by
    // ContentOffset to line up with the content.
    UIButton uiButton = UIButton.Create((UINode) this, "more", new UnityEngine.Rect((float) ((double) this.ContentOffset + (double) _Rect.center.x - (double) uiSize.width / 2.0), this.RectInLCS.height - uiSize.height - 20f, uiSize.width, uiSize.height), Language.Get("OMAHA_QUICKHINT_MORE_INFO", false, (string) null), uiStyle2, (System.Action) (() =>
    {
      MenuSettingsHelp.Instantiate(GameID.OMAHA, MenuSettingsHelp.Type.HELP, (System.Enum) UISettingsHelpGarbetia.PageType.HELP_CENTER, false);
      if (this.m_Close == null)
        return;
      this.m_Close();
    }), UIButtonHoverModificator.BelowTextAppearingEffect);
    UIAttributeColor uiAttributeColor = new UIAttributeColor(uiButton);
    uiButton.EnableAttribute((UIAttribute) uiAttributeColor);
    this.m_ButtonColor = uiAttributeColor;
  }

  protected override void UpdateSizes(UnityEngine.Rect _Prev, UnityEngine.Rect _New)
  {
    base.UpdateSizes(_Prev, _New);
    if (this.m_ButtonColor == null)
      return;
    // Alpha runs from 0 to 1 as the visible width goes from 90% to 100% of full; at 95% it is 0.5.
    this.m_ButtonColor.Alpha = Mathf.Max(0.0f, this.ContentRect.width / this.ContentWidth - 0.9f) / 0.1f;
  }

  private float CreateCardRow(int _Index, UINode _Group, UnityEngine.Rect _Rect, string _Label, UIStyle _LabelStyle, UIStyle _SeparatorStyle, CardInfo[] _HandCards, bool[] _HandState, CardInfo[] _TableCards, bool[] _TableState)
  {
    // Card height is 17% of panel height; row gap is 1.5%.
    float _Width1 = _Rect.height * 0.17f;
    float _Width2 = _Width1 * this.CardAspectRatio;
    float num1 = _Rect.height * 0.015f;
    float _Width3 = _SeparatorStyle.CalcScreenWidth("+");
    // Row width is nine cards plus 14 (seven 2-unit gaps between cards), two separator gaps, the
    // "+" and a row gap.
    float num2 = 9f * _Width2 + 14f + 2f * this.SPACING_SEPARATOR + _Width3 + num1;
    // HD centres the cards; otherwise they are right-aligned and the label fills the space to the
    // left.
    float num3 = AppConfig.IS_HD ? (_Rect.width - num2) / 2f : _Rect.width - num2;
    // Rows begin a quarter of the way down and step by card height plus gap.
    float _Y = _Rect.height * 0.25f + (_Width1 + num1) * (float) _Index;
    // HD puts the label above the row; non-HD puts it beside the cards.
    UIText.Create(_Group, "text", AppConfig.IS_HD ? new UnityEngine.Rect(num3 - _LabelStyle.Padding.left, (float) ((double) _Y - (double) _Rect.height * 0.05000000074505806 + 10.0), num2, _Rect.height * 0.05f) : new UnityEngine.Rect(0.0f, _Y, num3, _Width1), _Label, _LabelStyle, false, new int?());
    float X1 = num3;
    float _Width4 = _Width2;
    int _Count1 = 4;
    CardInfo[] _Cards1 = _HandCards;
    bool[] _State1 = _HandState;
    float X2 = this.CreateCards(_Group, new UnityEngine.Rect(X1, _Y, _Width4, _Width1), _Count1, _Cards1, _State1);
    float num5 = X2 + this.SPACING_SEPARATOR;
    UIText.Create(_Group, "separator", new UnityEngine.Rect(num5, _Y, _Width3, _Width1), "+", _SeparatorStyle, false, new int?());
    float num7 = num5 + _Width3 + this.SPACING_SEPARATOR;
    float _Width5 = _Width2;
    int _Count2 = 5;
    CardInfo[] _Cards2 = _TableCards;
    bool[] _State2 = _TableState;
    this.CreateCards(_Group, new UnityEngine.Rect(num7, _Y, _Width5, _Width1), _Count2, _Cards2, _State2);
    // The non-HD value is the full width, so titles span the panel.
    return AppConfig.IS_HD ? num2 : _Rect.width;
  }

  /// <summary>
  /// Lays out _Count slots 2 apart and returns the x just past the last slot plus its gap.
  /// </summary>
  private float CreateCards(UINode _Group, UnityEngine.Rect _Rect, int _Count, CardInfo[] _Cards, bool[] _State)
  {
    for (int index = 0; index < _Count; ++index)
    {
      UINode uiNode = UINode.Create(_Group, "card", _Rect, false);
      if (_Cards != null && index < _Cards.Length)
      {
        // The frame starts at half size, so the card appears to be positioned by its centre.
        UnityEngine.Rect frame = new UnityEngine.Rect(_Rect.width / 2f, _Rect.height / 2f, _Rect.width, _Rect.height);
        UIPokerCard uiPokerCard = UIPokerCard.Create(uiNode, frame, (UIStyle) null, false, false);
        uiPokerCard.SetCard(_Cards[index]);
        if (_State != null && index < _State.Length && !_State[index])
          uiPokerCard.EnableDim();
      }
      else if (_State == null || index >= _State.Length || !_State[index])
        UIImage.Create(uiNode, "card_foreground", uiNode.RectInLCS, UIRender.GetStyle("Card_dark"), false).Alpha = 0.25f;
      _Rect.x += _Rect.width + 2f;
    }
    return _Rect.x;
  }
}
