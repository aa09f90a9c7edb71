/*
 * Builds a tournament buy-in dialog whose inner frame holds three background strips and, below
 * them, a buy-in wheel. The top strip shows the buy-in title, the middle strip the column
 * headings, and the bottom strip one row per award place. Whenever the wheel reports a category
 * id, OnUpdateCategory makes that category current and fills in the title, chips and points. It
 * also hides rows whose award is zero. A non-null m_Tournament switches the column geometry,
 * banner colour, title and subtitle, and adds a points column and a weekly points line. The play
 * button reads the last stored category id when pressed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quick-start tournament dialog with buy-in, place awards, optional weekly points and a category
/// wheel. Subclasses supply GameID and MaxAwardPlaces.
/// </summary>
public class UISitnGo : UIDialogNotificationContent
{
  /// <summary>
  /// In the weekly layout the place column spans 35 to 140, the first separator 152 to 172, the
  /// chips column 182 to 312, the second separator 332 to 352, and the points heading 347 to 497,
  /// all inside the 505-wide strip.
  /// </summary>
  private const float COL1_POS_X_WEEK = 35f;
  private const float COL2_POS_X_WEEK = 182f;
  private const float COL3_POS_X_WEEK = 347f;
  /// <summary>
  /// In the regular layout the place column spans 40 to 215, the separator 247 to 267, and the
  /// chips column 295 to 450.
  /// </summary>
  private const float COL1_POS_X = 40f;
  private const float COL2_POS_X = 295f;
  private const float COL1_WIDTH_WEEK = 105f;
  private const float COL2_WIDTH_WEEK = 130f;
  private const float COL3_WIDTH_WEEK = 150f;
  private const float COL1_WIDTH = 175f;
  private const float COL2_WIDTH = 155f;
  /// <summary>
  /// Bullet drawn between columns in every row; it is hidden together with the row when the award
  /// is zero.
  /// </summary>
  private const string SEP_STR = "•";
  private const float SEP_WIDTH = 20f;
  private const float SEP1_POS_X_WEEK = 152f;
  private const float SEP2_POS_X_WEEK = 332f;
  private const float SEP1_POS_X = 247f;
  private const float ROWS_PADDING_Y = 7f;
  private const float ROW_HEIGHT = 38f;
  private const float ROW_MARGIN = 1f;
  /// <summary>
  /// Empty until the wheel reports a category; the play button looks the category up by this id.
  /// </summary>
  private string m_CategoryID = string.Empty;
  /// <summary>
  /// Created in CreateContentTop and retitled by OnUpdateCategory, which checks it for null first.
  /// </summary>
  private UIText m_TitleBuyIn;
  /// <summary>
  /// Per-place arrays are indexed by place and sized by Create. m_Separator2 and m_PlacePoints are
  /// filled only in the weekly layout, so their entries stay null otherwise.
  /// </summary>
  private UIText[] m_PlaceText;
  private UINode[] m_Separator1;
  private UINode[] m_Separator2;
  private UIText[] m_PlaceChips;
  private UILabel[] m_PlacePoints;
  /// <summary>
  /// Non-null switches the layout to the three-column weekly variant.
  /// </summary>
  protected WeeklyTournamentInfo m_Tournament;

  /// <summary>
  /// Selects which sit-n-go categories are fetched, handed to the wheel and passed to PlaySitnGo.
  /// </summary>
  protected virtual GameID GameID
  {
    get
    {
      return GameID.INVALID;
    }
  }

  /// <summary>
  /// Drives the array sizes, the bottom strip height and every row loop. With 0 there are no rows
  /// and the bottom strip is 14 - 1 = 13 high.
  /// </summary>
  protected virtual int MaxAwardPlaces
  {
    get
    {
      return 0;
    }
  }

  /// <summary>
  /// True whenever CreateBannerNode is non-null, which this class always returns.
  /// </summary>
  protected virtual bool WithBanner
  {
    get
    {
      return this.CreateBannerNode != null;
    }
  }

  /// <summary>
  /// Subtitle is empty outside weekly mode, so only the weekly banner carries the short
  /// description.
  /// </summary>
  protected override System.Action<Rect> CreateBannerNode
  {
    get
    {
      return (System.Action<Rect>) (_Rect => this.CreateBanner(this, _Rect, this.GetBannerColor(), this.GetTitle(), this.GetSubtitle()));
    }
  }

  protected override System.Func<Rect, Rect> CreateInnerContentNode
  {
    get
    {
      return new System.Func<Rect, Rect>(this.CreateInnerFrameContent);
    }
  }

  protected override System.Func<Rect, Rect> CreateTextsNode
  {
    get
    {
      return new System.Func<Rect, Rect>(this.CreateTexts);
    }
  }

  /// <summary>
  /// Builds the buttons from GetButtons and hands the rect back unchanged.
  /// </summary>
  protected override System.Func<Rect, Rect> CreateButtonsNode
  {
    get
    {
      return (System.Func<Rect, Rect>) (_Rect =>
      {
        this.CreateButtons((UIDialogNotificationContent) this, _Rect, this.GetButtons());
        return _Rect;
      });
    }
  }

  /// <summary>
  /// Each column property picks the weekly or regular constant by re-reading m_Tournament on every
  /// access.
  /// </summary>
  private float Col1PosX
  {
    get
    {
      if (!this.IsWeeklyTnNow)
        return COL1_POS_X;
      return COL1_POS_X_WEEK;
    }
  }

  private float Col2PosX
  {
    get
    {
      if (!this.IsWeeklyTnNow)
        return COL2_POS_X;
      return COL2_POS_X_WEEK;
    }
  }

  private float Col1Width
  {
    get
    {
      if (!this.IsWeeklyTnNow)
        return COL1_WIDTH;
      return COL1_WIDTH_WEEK;
    }
  }

  private float Col2Width
  {
    get
    {
      if (!this.IsWeeklyTnNow)
        return COL2_WIDTH;
      return COL2_WIDTH_WEEK;
    }
  }

  private float Sep1PosX
  {
    get
    {
      if (!this.IsWeeklyTnNow)
        return SEP1_POS_X;
      return SEP1_POS_X_WEEK;
    }
  }

  /// <summary>
  /// The layout is decided once at build time, but OnUpdateCategory re-reads this flag.
  /// m_Tournament therefore has to keep the value it had when content was built, because the weekly
  /// branch indexes the points and second-separator nodes.
  /// </summary>
  private bool IsWeeklyTnNow
  {
    get
    {
      return this.m_Tournament != null;
    }
  }

  public override void Create(Rect _Rect, System.Action _Close)
  {
    // Per-place arrays must exist before base.Create builds the content that fills them.
    this.m_PlaceText = new UIText[this.MaxAwardPlaces];
    this.m_Separator1 = new UINode[this.MaxAwardPlaces];
    this.m_Separator2 = new UINode[this.MaxAwardPlaces];
    this.m_PlaceChips = new UIText[this.MaxAwardPlaces];
    this.m_PlacePoints = new UILabel[this.MaxAwardPlaces];
    base.Create(_Rect, _Close);
  }

  /// <summary>
  /// Handler for the wheel. m_CategoryID starts empty, so the first non-empty id always passes the
  /// check. The category becomes Current on the shared categories collection, and its id is stored
  /// for the play button.
  /// </summary>
  private void OnUpdateCategory(string _CategoryID)
  {
    // Skips redundant updates when the wheel repeats the same category.
    if (_CategoryID == this.m_CategoryID)
      return;
    Categories sitnGoCategories = TournamentManager.Instance.GetSitnGoCategories(this.GameID);
    ITournamentCategory tournamentCategory = (ITournamentCategory) sitnGoCategories.GetCategoryByID(_CategoryID);
    sitnGoCategories.Current = (Category) tournamentCategory;
    this.m_CategoryID = _CategoryID;
    string buyIn = UISitnGo.GetTitleBuyIn(Utility.ToDisplayCurrencyString((double) tournamentCategory.TournamentBuyIn, true, false, false, true, false), Utility.ToDisplayCurrencyString((double) tournamentCategory.TournamentFee, true, false, false, true, false));
    if (this.m_TitleBuyIn.IsNotNULL())
      this.m_TitleBuyIn.Text = buyIn;
    // Places with zero award hide their whole row. GetPlaceStrings holds only three entries, so
    // MaxAwardPlaces above three fails when rows are built.
    for (int index = 0; index < this.MaxAwardPlaces; ++index)
    {
      // For example, awards of 500, 200 and 0 leave the first two rows visible and hide the third.
      // The chip text is still written for hidden rows.
      long award = tournamentCategory.PlaceAward(index);
      this.m_PlaceText[index].gameObject.SetActive(award != 0L);
      this.m_Separator1[index].gameObject.SetActive(award != 0L);
      this.m_PlaceChips[index].gameObject.SetActive(award != 0L);
      this.m_PlaceChips[index].Text = Utility.ToDisplayCurrencyString((double) award, true, false, false, true, false);
      if (this.IsWeeklyTnNow)
      {
        // Weekly mode expects a PokerSitNGoCategory; points show only when both points and chips
        // are non-zero.
        long weeklyTnPoints = (tournamentCategory as PokerSitNGoCategory).WeeklyTnPointsAward[index];
        // Points and their separator show only when both values are non-zero, so a place with
        // chips but no points hides just that part of the row.
        this.m_Separator2[index].gameObject.SetActive(weeklyTnPoints != 0L && award != 0L);
        this.m_PlacePoints[index].gameObject.SetActive(weeklyTnPoints != 0L && award != 0L);
        this.m_PlacePoints[index].Text = weeklyTnPoints.ToString();
      }
    }
  }

  /// <summary>
  /// Cyan for the regular dialog, yellow for the weekly one.
  /// </summary>
  private UIDialogNotificationContent.BannerColor GetBannerColor()
  {
    if (!this.IsWeeklyTnNow)
      return UIDialogNotificationContent.BannerColor.Cyan;
    return UIDialogNotificationContent.BannerColor.Yellow;
  }

  private string GetTitle()
  {
    if (!this.IsWeeklyTnNow)
      return Language.Get("TOURNAMENTS_SITNGO_CAPTION", false, (string) null);
    // The weekly title comes from the schedule's current entry, not from m_Tournament.
    return TournamentManager.Instance.WeeklySchedule.Current.Title;
  }

  private string GetSubtitle()
  {
    if (!this.IsWeeklyTnNow)
      return string.Empty;
    return Language.Get("TOURNAMENTS_WEEKLY_DESCRIPTION_SHORT", false, (string) null).ToUpperInvariant();
  }

  /// <summary>
  /// A new array is built and localized on every call, and CreateContentBottom calls this once per
  /// row.
  /// </summary>
  private string[] GetPlaceStrings()
  {
    return new string[3]
    {
      Language.Get("TOURNAMENTS_SITNGO_FIRST_PLACE", false, (string) null).ToUpperInvariant(),
      Language.Get("TOURNAMENTS_SITNGO_SECOND_PLACE", false, (string) null).ToUpperInvariant(),
      Language.Get("TOURNAMENTS_SITNGO_THIRD_PLACE", false, (string) null).ToUpperInvariant()
    };
  }

  /// <summary>
  /// Fee caption is drawn half-transparent and the "buy-in+fee" value fully opaque; the value
  /// argument closes the caption font and reopens one so the tags stay balanced.
  /// </summary>
  private static string GetTitleBuyIn(string _BuyIn, string _Fee)
  {
    // StringFormat places the value part in the caption's placeholder. With buy-in "1K" and fee
    // "100" the value reads 1K+100 at full opacity.
    return Utility.StringFormat("<font color=\"#FFFFFF80\">" + Language.Get("TOURNAMENTS_SITNGO_TITLE_FEE", false, (string) null).ToUpperInvariant() + "</font>", new object[1]{ (object) ("</font><font color=\"#FFFFFFFF\">" + Utility.StringFormat("{0}+{1}", new object[2]{ (object) _BuyIn, (object) _Fee }) + "</font><font color=\"#FFFFFFFF\">") });
  }

  private Rect CreateInnerFrameContent(Rect _Rect)
  {
    // Without a banner everything shifts 13 up.
    float bannerShift = !this.WithBanner ? -13f : 0.0f;
    // The top strip starts at 50 with a banner and at 37 without one.
    float topY = 50f + bannerShift;
    // Bottom strip height: 14 padding plus 38 per row plus 1 between rows; three places give 14 +
    // 114 + 2 = 130.
    float bottomHeight = 14f + (float) this.MaxAwardPlaces * ROW_HEIGHT + (float) (this.MaxAwardPlaces - 1) * ROW_MARGIN;
    // Frame height: 100 below the strips for the wheel, plus top offset, the 52 and 30 strips and
    // the bottom strip.
    _Rect.height = 100f + topY - bannerShift + 52f + 30f + bottomHeight;
    UINode innerFrame = UINode.Create(this, "inner_frame", _Rect);
    UIUtils.CreateInnerFrame(innerFrame, innerFrame.RectInLCS);
    // Centres a 505-wide strip; 252.5 is half of it.
    float x = innerFrame.RectInLCS.center.x - 252.5f;
    Rect topRect = new Rect(x, topY, 505f, 52f);
    UIImage.Create(innerFrame, "top", topRect, UIRender.GetStyle("background_transparent_top"));
    // Strips are stacked with 2-pixel gaps. With a banner and three places, top spans 50 to 102,
    // middle 104 to 134, and bottom 136 to 266.
    float middleY = topY + 52f + 2f;
    Rect middleRect = new Rect(x, middleY, 505f, 30f);
    UIImage.Create(innerFrame, "middle", middleRect, UIRender.GetStyle("background_transparent_middle"));
    float bottomY = middleY + 30f + 2f;
    Rect bottomRect = new Rect(x, bottomY, 505f, bottomHeight);
    UIImage.Create(innerFrame, "bottom", bottomRect, UIRender.GetStyle("background_transparent_bottom"));
    // A 24-wide pointer is centred directly under the bottom strip and starts where that strip
    // ends.
    UIImage.Create(innerFrame, "triangle", new Rect(innerFrame.RectInLCS.center.x - 12f, bottomY + bottomHeight, 24f, 16f), UIRender.GetStyle("background_transparent_triangle"));
    // Row nodes are created here, before the wheel, so the arrays are filled by the time the wheel
    // can report a category.
    this.CreateContentTop(innerFrame, topRect);
    this.CreateContentMiddle(innerFrame, middleRect);
    this.CreateContentBottom(innerFrame, bottomRect);
    // Wheel sits 22 below the triangle end, offset back by bannerShift when there is no banner.
    float wheelY = (float) ((double) bottomY + (double) bottomHeight - (double) bannerShift + 22.0);
    // The 550-wide wheel is centred on the frame. With three places its top is 136 + 130 + 22 =
    // 288 with a banner, and 123 + 130 + 13 + 22 = 288 without, ending at 338 inside the 362-high
    // frame.
    UIBuyInWheelSitnGo.Create(innerFrame, "tournament_wheel", new Rect(innerFrame.RectInLCS.center.x - 275f, wheelY, 550f, 50f), new System.Action<string>(this.OnUpdateCategory), this.GameID);
    return _Rect;
  }

  private void CreateContentTop(UINode _Parent, Rect _Rect)
  {
    // The title box is 450 by 40 and centred in the 505 by 52 top strip.
    UINode topNode = UINode.Create(_Parent, "top", _Rect);
    // Shows the template with empty values until OnUpdateCategory fills them in.
    this.m_TitleBuyIn = UIText.Create(topNode, "title", new Rect(topNode.RectInLCS.center.x - 225f, topNode.RectInLCS.center.y - 20f, 450f, 40f), UISitnGo.GetTitleBuyIn(string.Empty, string.Empty), UIRender.GetStyle("sitngo_buyin_title"), false, new int?());
  }

  private void CreateContentMiddle(UINode _Parent, Rect _Rect)
  {
    UINode middleNode = UINode.Create(_Parent, "middle", _Rect);
    middleNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    // The place heading is left-aligned in the weekly layout and centred in the regular one,
    // matching the row style chosen in CreateContentBottom.
    UIStyle placeTitleStyle = !this.IsWeeklyTnNow ? UIRender.GetStyle("sitngo_buyin_column_title_center") : UIRender.GetStyle("sitngo_buyin_column_title_left");
    UIText.Create(middleNode, "column_place", new Rect(this.Col1PosX, 0.0f, this.Col1Width, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_PLACE", false, (string) null).ToUpperInvariant(), placeTitleStyle, false, new int?());
    UIStyle chipsTitleStyle = UIRender.GetStyle("sitngo_buyin_column_title_center");
    // Chips header is 20 wider on each side than the chips column it heads.
    UIText.Create(middleNode, "column_chips", new Rect(this.Col2PosX - 20f, 0.0f, this.Col2Width + 40f, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_CHIPS", false, (string) null).ToUpperInvariant(), chipsTitleStyle, false, new int?());
    // The regular layout has only the place and chips headings.
    if (!this.IsWeeklyTnNow)
      return;
    UIText.Create(middleNode, "column_points", new Rect(COL3_POS_X_WEEK, 0.0f, COL3_WIDTH_WEEK, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_POINTS", false, (string) null).ToUpperInvariant(), UIRender.GetStyle("sitngo_buyin_column_title_center"), false, new int?());
  }

  private void CreateContentBottom(UINode _Parent, Rect _Rect)
  {
    UINode bottomNode = UINode.Create(_Parent, "bottom", _Rect);
    bottomNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    // Styles are fetched once and shared by all rows.
    UIStyle placeStyle = !this.IsWeeklyTnNow ? UIRender.GetStyle("sitngo_buyin_column_place_center") : UIRender.GetStyle("sitngo_buyin_column_place_left");
    UIStyle separatorStyle = UIRender.GetStyle("sitngo_buyin_separator");
    UIStyle chipsStyle = UIRender.GetStyle("sitngo_buyin_column_chips");
    UIStyle pointsStyle = UIRender.GetStyle("sitngo_buyin_column_points");
    for (int index = 0; index < this.MaxAwardPlaces; ++index)
    {
      // Rows start 7 down and step 39, one 38-high row plus 1 margin.
      float y = (float) (7.0 + 39.0 * (double) index);
      // Each row's place label is the GetPlaceStrings entry at the row's index. Chips start empty
      // until the wheel reports a category.
      this.m_PlaceText[index] = UIText.Create(bottomNode, "column_place_" + index, new Rect(this.Col1PosX, y, this.Col1Width, ROW_HEIGHT), this.GetPlaceStrings()[index], placeStyle, false, new int?());
      this.m_Separator1[index] = UIText.Create(bottomNode, "separator_1_" + index, new Rect(this.Sep1PosX, y, SEP_WIDTH, ROW_HEIGHT), SEP_STR, separatorStyle, false, new int?());
      this.m_PlaceChips[index] = UIText.Create(bottomNode, "column_chips_" + index, new Rect(this.Col2PosX, y, this.Col2Width, ROW_HEIGHT), string.Empty, chipsStyle, false, new int?());
      if (this.IsWeeklyTnNow)
      {
        // Points labels start at 372, 20 past the second separator's end at 352, and span 125 so
        // they end at 497 like the points heading.
        this.m_Separator2[index] = UIText.Create(bottomNode, "separator_2_" + index, new Rect(SEP2_POS_X_WEEK, y, SEP_WIDTH, ROW_HEIGHT), SEP_STR, separatorStyle, false, new int?());
        this.m_PlacePoints[index] = UILabel.Create(bottomNode, "column_points_" + index, new Rect(372f, y, 125f, ROW_HEIGHT), string.Empty, pointsStyle, false, new int?());
      }
    }
  }

  /// <summary>
  /// The text strip is 45 high and inset 15 on each side. The balance line is always shown, and the
  /// weekly points line is added only in weekly mode.
  /// </summary>
  private Rect CreateTexts(Rect _Rect)
  {
    _Rect.height = 45f;
    _Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
    List<string> strings = new List<string>() { Language.Format("DIALOG_CHIPS_BALANCE", new object[1] { (object) Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false, true, true, false) }).ToUpperInvariant() };
    if (this.IsWeeklyTnNow)
      strings.Add(Language.Format("TOURNAMENTS_WEEKLY_POINTS_LONG_TEXT", new object[1] { (object) Account.instance.Info.WeeklyTnPoints }).ToUpperInvariant());
    UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, strings.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"), true);
    return _Rect;
  }

  /// <summary>
  /// The category is looked up again at press time from m_CategoryID, so the press uses whatever
  /// the wheel reported last. The Return key triggers the same action.
  /// </summary>
  private UIContentButton[] GetButtons()
  {
    // Dialog stays open on press; PlaySitnGo gets the close action and the category chosen on the
    // wheel.
    return new UIContentButton[1]{ new UIContentButton() { Text = Language.Get("TOURNAMENTS_SITNGO_PLAY", false, (string) null), Type = UIContentButton.ButtonType.PositiveRadial, Delegate = (System.Action) (() => TableManager.Instance.PlaySitnGo(this.GameID, (ITournamentCategory) TournamentManager.Instance.GetSitnGoCategories(this.GameID).GetCategoryByID(this.m_CategoryID), this.m_Close)), DontCloseOnPress = true, HotKey = KeyCode.Return } };
  }
}
