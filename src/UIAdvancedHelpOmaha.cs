/*
 * Draws an Omaha quick-hint panel: a title, a subtitle, four labelled card rows for preflop, flop,
 * turn and river, and a button that opens the help center. Each row shows four hand cards, a "+"
 * and five board slots. A false state dims a card or darkens an empty slot. AppConfig.IS_HD
 * switches most sizes, styles and alignments. The river row's width centers the title and
 * subtitle, and UpdateSizes fades the button as the panel narrows.
 */
using UnityEngine;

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
      // The height follows the fixed content width and is capped at 474; non-HD with width 600
      // gives 390, while HD with width 600 hits the cap.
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
    UIStyle labelStyle = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_label_hd") : UIRender.GetStyle("tutorial_help_label");
    UIStyle separatorStyle = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_separator_hd") : UIRender.GetStyle("tutorial_help_separator");
    // Preflop passes no board cards, so all five board slots get dark placeholders; the two threes
    // stay bright and the seven and nine are dimmed.
    this.CreateCardRow(0, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_PREFLOP", false, null), labelStyle, separatorStyle, new CardInfo[4]
    {
      new CardInfo(CardSuite.Diamonds, CardValue.Seven),
      new CardInfo(CardSuite.Clubs, CardValue.Three),
      new CardInfo(CardSuite.Spades, CardValue.Three),
      new CardInfo(CardSuite.Hearts, CardValue.Nine)
    }, new bool[4]{ false, true, true, false }, null, null);
    // From the flop on, board slots past the given cards have no state entry, so they get dark
    // placeholders.
    this.CreateCardRow(1, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_FLOP", false, null), labelStyle, separatorStyle, new CardInfo[4]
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
    this.CreateCardRow(2, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_TURN", false, null), labelStyle, separatorStyle, new CardInfo[4]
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
    // Only the river row's return value is kept, and it sets the width of the title and subtitle.
    float rowWidth = this.CreateCardRow(3, _Group, _Rect, Language.Get("OMAHA_QUICKHINT_ROUND_RIVER", false, null), labelStyle, separatorStyle, new CardInfo[4]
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
    UIText.Create(_Group, "title", new UnityEngine.Rect((_Rect.width - rowWidth) / 2f, _Rect.height * 0.005f, rowWidth, _Rect.height * 0.1f), Language.Get("OMAHA_QUICKHINT_HEAD1", false, null), AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_title_hd") : UIRender.GetStyle("tutorial_help_title"), false, new int?());
    UIText.Create(_Group, "subtitle", new UnityEngine.Rect((_Rect.width - rowWidth) / 2f, _Rect.height * 0.105f, rowWidth, _Rect.height * 0.1f), Language.Get("OMAHA_QUICKHINT_TEXT1", false, null), AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_description_hd") : UIRender.GetStyle("tutorial_help_description"), false, new int?());
    UISize buttonSize = AppConfig.IS_HD ? new UISize(180f, 60f) : new UISize(270f, 75f);
    UIStyle moreInfoStyle = AppConfig.IS_HD ? UIRender.GetStyle("tutorial_help_more_info_hd") : UIRender.GetStyle("tutorial_help_more_info");
    // The button is centered on the content area shifted by the left padding, and it sits 20 above
    // the node's bottom.
    UIButton moreButton = UIButton.Create(this, "more", new UnityEngine.Rect((float) ((double) this.ContentOffset + (double) _Rect.center.x - (double) buttonSize.width / 2.0), this.RectInLCS.height - buttonSize.height - 20f, buttonSize.width, buttonSize.height), Language.Get("OMAHA_QUICKHINT_MORE_INFO", false, null), moreInfoStyle, () =>
    {
      // The help menu opens first, and the optional close callback runs after it.
      MenuSettingsHelp.Instantiate(GameID.OMAHA, MenuSettingsHelp.Type.HELP, UISettingsHelpGarbetia.PageType.HELP_CENTER, false);
      if (this.m_Close == null)
        return;
      this.m_Close();
    }, UIButtonHoverModificator.BelowTextAppearingEffect);
    UIAttributeColor buttonColor = new UIAttributeColor(moreButton);
    moreButton.EnableAttribute(buttonColor);
    this.m_ButtonColor = buttonColor;
  }

  protected override void UpdateSizes(UnityEngine.Rect _Prev, UnityEngine.Rect _New)
  {
    base.UpdateSizes(_Prev, _New);
    // m_ButtonColor stays null until CreateView has made the button.
    if (this.m_ButtonColor == null)
      return;
    // Alpha ramps over the last tenth of the width ratio: a ratio of 1 gives 1, 0.95 gives 0.5,
    // and 0.9 or less gives 0.
    this.m_ButtonColor.Alpha = Mathf.Max(0.0f, this.ContentRect.width / this.ContentWidth - 0.9f) / 0.1f;
  }

  private float CreateCardRow(int _Index, UINode _Group, UnityEngine.Rect _Rect, string _Label, UIStyle _LabelStyle, UIStyle _SeparatorStyle, CardInfo[] _HandCards, bool[] _HandState, CardInfo[] _TableCards, bool[] _TableState)
  {
    // Card height is 17% of the area height; a 400-high area gives cards 68 high, 32.64 wide on HD
    // (aspect 0.48), with a row gap of 6.
    float cardHeight = _Rect.height * 0.17f;
    float cardWidth = cardHeight * this.CardAspectRatio;
    float rowGap = _Rect.height * 0.015f;
    float separatorWidth = _SeparatorStyle.CalcScreenWidth(SEPARATOR);
    // With those numbers, the HD row width is 9 * 32.64 + 14 + 2 * 10 + separator width + 6, which
    // is 333.76 plus the separator width.
    float rowWidth = 9f * cardWidth + 14f + 2f * this.SPACING_SEPARATOR + separatorWidth + rowGap;
    // HD centers the row and puts the label above it; non-HD right-aligns the row and gives the
    // label the space to its left.
    float cardsX = AppConfig.IS_HD ? (_Rect.width - rowWidth) / 2f : _Rect.width - rowWidth;
    // Rows start at a quarter of the height and step down by the card height plus the gap.
    float rowY = _Rect.height * 0.25f + (cardHeight + rowGap) * (float) _Index;
    UIText.Create(_Group, "text", AppConfig.IS_HD ? new UnityEngine.Rect(cardsX - _LabelStyle.Padding.left, (float) ((double) rowY - (double) _Rect.height * 0.05000000074505806 + 10.0), rowWidth, _Rect.height * 0.05f) : new UnityEngine.Rect(0.0f, rowY, cardsX, cardHeight), _Label, _LabelStyle, false, new int?());
    float handCardsEnd = this.CreateCards(_Group, new UnityEngine.Rect(cardsX, rowY, cardWidth, cardHeight), 4, _HandCards, _HandState);
    float separatorX = handCardsEnd + this.SPACING_SEPARATOR;
    UIText.Create(_Group, "separator", new UnityEngine.Rect(separatorX, rowY, separatorWidth, cardHeight), SEPARATOR, _SeparatorStyle, false, new int?());
    float tableCardsX = separatorX + separatorWidth + this.SPACING_SEPARATOR;
    this.CreateCards(_Group, new UnityEngine.Rect(tableCardsX, rowY, cardWidth, cardHeight), 5, _TableCards, _TableState);
    // Non-HD returns the full width, so the title and subtitle then start at x 0 and span the
    // whole area.
    return AppConfig.IS_HD ? rowWidth : _Rect.width;
  }

  private float CreateCards(UINode _Group, UnityEngine.Rect _Rect, int _Count, CardInfo[] _Cards, bool[] _State)
  {
    // Each of the _Count slots gets a node, and x advances by the card width plus SPACING even for
    // empty slots.
    for (int index = 0; index < _Count; ++index)
    {
      UINode uiNode = UINode.Create(_Group, "card", _Rect, false);
      if (_Cards != null && index < _Cards.Length)
      {
        UnityEngine.Rect frame = new UnityEngine.Rect(_Rect.width / 2f, _Rect.height / 2f, _Rect.width, _Rect.height);
        UIPokerCard uiPokerCard = UIPokerCard.Create(uiNode, frame, null, false, false);
        uiPokerCard.SetCard(_Cards[index]);
        // A card whose state is false is dimmed; a missing state entry leaves it undimmed.
        if (_State != null && index < _State.Length && !_State[index])
          uiPokerCard.EnableDim();
      }
      else if (_State == null || index >= _State.Length || !_State[index])
        UIImage.Create(uiNode, "card_foreground", uiNode.RectInLCS, UIRender.GetStyle("Card_dark"), false).Alpha = 0.25f;
      _Rect.x += _Rect.width + SPACING;
    }
    // Returns the x after the last slot, one SPACING past its right edge, which CreateCardRow uses
    // as the end of the hand.
    return _Rect.x;
  }
}
