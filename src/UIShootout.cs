/*
 * Builds the body of a shootout-tournament dialog: a yellow banner, an inner frame with a prize
 * description, a horizontally draggable area holding two pages, and a balance line. The first page
 * shows one column per shootout round, with prize, status text and a play button styled by how the
 * round compares with the account's current shootout round. The second page is a table of the
 * first five place awards per round. A help button at the frame's top-right switches pages, and it
 * is rebuilt after every finished drag so its icon matches the page in view. Round data comes from
 * TournamentManager.Instance.ShootoutTypes, a SortedDictionary keyed by DeskType, so columns
 * follow DeskType order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIShootout : UIDialogNotificationContent
{
  /// <summary>
  /// Width of the three background strips and of each page; 388.5 used below is half of this value.
  /// </summary>
  private const float BG_WIDTH = 777f;
  private const float BG_POS_Y = 82f;
  /// <summary>
  /// Set in CreateInnerFrameContent and used as the parent of the help button, so CreateHelpButton
  /// must not run before it.
  /// </summary>
  private UINode m_Root;
  private UIDraggable m_Drag;
  private UINode m_Page1;
  private UINode m_Page2;
  /// <summary>
  /// Null until the first CreateHelpButton call; each later call removes the old node before
  /// replacing it.
  /// </summary>
  private UINode m_HelpButton;

  protected override System.Action<Rect> CreateBannerNode
  {
    get
    {
      return _Rect => this.CreateBanner(this, _Rect, this.GetBannerColor(), this.GetTitle(), null);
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

  protected override System.Func<Rect, Rect> CreateButtonsNode
  {
    get
    {
      return null;
    }
  }

  protected override RectOffset ContentOffset
  {
    get
    {
      // Eight units of padding on the left and right, none on the top or bottom.
      return new RectOffset(8, 8, 0, 0);
    }
  }

  private UIDialogNotificationContent.BannerColor GetBannerColor()
  {
    return UIDialogNotificationContent.BannerColor.Yellow;
  }

  private string GetTitle()
  {
    return Language.Get("TOURNAMENTS_SHOOT_CAPTION", false, null).ToUpperInvariant();
  }

  private Rect CreateInnerFrameContent(Rect _Rect)
  {
    // The frame height is fixed at 425, which fits the page dots ending at y 421 (401 + 20).
    _Rect.height = 425f;
    this.m_Root = UINode.Create(this, "inner_frame", _Rect, false);
    UIUtils.CreateInnerFrame(this.m_Root, this.m_Root.RectInLCS);
    // Subtracting half of BG_WIDTH centres the background strips and pages horizontally in the
    // frame.
    float x = this.m_Root.RectInLCS.center.x - 388.5f;
    Rect topRect = new Rect(x, BG_POS_Y, BG_WIDTH, 85f);
    UIImage.Create(this.m_Root, "top", topRect, UIRender.GetStyle("background_transparent_top"), false);
    UIImage.Create(this.m_Root, "middle", new Rect(x, 169f, BG_WIDTH, 30f), UIRender.GetStyle("background_transparent_middle"), false);
    UIImage.Create(this.m_Root, "bottom", new Rect(x, 201f, BG_WIDTH, 200f), UIRender.GetStyle("background_transparent_bottom"), false);
    // Takes the last entry of the sorted dictionary, which is the highest DeskType, and uses its
    // first-place award as the amount in the description text.
    float nBuyInPlace = TournamentManager.Instance.ShootoutTypes.Last<KeyValuePair<DeskType, ShootoutTournamentDeskType>>().Value.PlaceAward[0];
    UIText.Create(this.m_Root, "description", topRect, Language.Format("TOURNAMENTS_SHOOT_DESCRIPTION", new object[1]
    {
      Utility.ToDisplayCurrencyString((double) nBuyInPlace, false, false, true, true, false)
    }).ToUpperInvariant(), UIRender.GetStyle("shootout_description"), false, new int?());
    // The draggable is created inline as the argument, so it exists before the page dots bound to
    // it; it covers the middle and bottom strips (y 169, height 232).
    UIPageDots.Create(this.m_Root, "drag_dots", new Rect(x, 401f, 777f, 20f), this.m_Drag = UIDraggable.Create(this.m_Root, "drag_content", new Rect(x, 169f, 777f, 232f), new Vector2(1f, 0.0f), UIDraggable.DraggableBehavior.Auto));
    // Clipping is switched on for the drag area, which holds two 777-wide pages side by side.
    this.m_Drag.EnableAttribute(UIAttributeClipping.ID, true);
    this.m_Page1 = this.CreateFirstPage(this.m_Drag, new Rect(0.0f, 0.0f, 777f, 232f));
    // The second page starts at 807, leaving a 30-unit gap after the first page's 777 width.
    this.m_Page2 = this.CreateSecondPage(this.m_Drag, new Rect(807f, 0.0f, 777f, 232f));
    // 1584 = 807 + 777, so the movable area spans both pages exactly.
    this.m_Drag.Movable.Rect = new Rect(0.0f, 0.0f, 1584f, 232f);
    // After a drag settles, the help button is rebuilt so its icon reflects the page now shown.
    this.m_Drag.OnFinish += new UIDraggable.FinishEventHalder(this.OnDragFinish);
    this.CreateHelpButton();
    return _Rect;
  }

  private UINode CreateFirstPage(UIDraggable _Draggable, Rect _Rect)
  {
    UINode uiNode = UINode.Create(_Draggable.Movable, "page1", _Rect);
    uiNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    SortedDictionary<DeskType, ShootoutTournamentDeskType> shootoutTypes = TournamentManager.Instance.ShootoutTypes;
    DeskType shootOutRound = Account.instance.Info.ShootOutRound;
    // Column centres sit 127 from each edge and at the middle; for a 777-wide page that gives 127,
    // 388.5 and 650.
    List<float> columnCentres = new List<float>()
    {
      127f,
      uiNode.RectInLCS.center.x,
      uiNode.RectInLCS.width - 127f
    };
    // Width is the smaller of twice the left margin and the centre gap: min(254, 261.5) = 254, so
    // the text columns start at 0, 261.5 and 523.
    float width = Mathf.Min(columnCentres[0] * 2f, columnCentres[1] - columnCentres[0]);
    float halfWidth = width / 2f;
    List<float> nPosX = new List<float>()
    {
      columnCentres[0] - halfWidth,
      columnCentres[1] - halfWidth,
      columnCentres[2] - halfWidth
    };
    UIStyle captionStyle = UIRender.GetStyle("shootout_row_round_yellow");
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType current = enumerator.Current;
        // Columns are indexed by Round - 1, so rounds are expected to be numbered 1 to 3 to match
        // the three entries in nPosX.
        UIText.Create(uiNode, "column_caption", new Rect(nPosX[current.Round - 1], 0.0f, width, 30f), Language.Format("TOURNAMENTS_SHOOT_ROUND", new object[1]{current.Round}).ToUpperInvariant(), captionStyle, false, new int?());
      }
    }
    UIStyle winnerGetsStyle = UIRender.GetStyle("shootout_row_white");
    string winnerGetsText = Language.Get("TOURNAMENTS_SHOOT_WINNER_GETS", false, null).ToUpperInvariant();
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType current = enumerator.Current;
        UIText.Create(uiNode, "winner_gets", new Rect(nPosX[current.Round - 1], 45f, width, 30f), winnerGetsText, winnerGetsStyle, false, new int?()).Alpha = 0.8f;
      }
    }
    UIStyle valueStyle = UIRender.GetStyle("shootout_row_white");
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType current = enumerator.Current;
        UIText.Create(uiNode, "value", new Rect(nPosX[current.Round - 1], 80f, width, 30f), current.PlaceAwardText(0), valueStyle, false, new int?());
      }
    }
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType current = enumerator.Current;
        string description;
        UIStyle descriptionStyle;
        // DeskType is compared with the account's ShootOutRound: lower types count as passed,
        // higher ones as upcoming, and an equal type is the current round.
        if (current.Type < shootOutRound)
        {
          description = "✓ " + Language.Get("TOURNAMENTS_SHOOT_PASSED", false, null);
          descriptionStyle = UIRender.GetStyle("shootout_round_completed");
        }
        else if (current.Type > shootOutRound)
        {
          // Upcoming rounds use a per-round text key built from the round number, with the gold
          // buy-in as its argument.
          description = Language.Format(Utility.StringFormat("TOURNAMENTS_SHOOT_ROUND_{0}_DESC", current.Round), new object[1]
          {
            current.GoldBuyIn
          });
          descriptionStyle = UIRender.GetStyle("shootout_round_descr");
        }
        else if (current.Type == DeskType.SHOOTOUT_ROUND_1)
        {
          description = Language.Format("TOURNAMENTS_SHOOT_ROUND_1_DESC", new object[1]
          {
            Utility.ToDisplayCurrencyString((double) current.BuyIn, true, false, false, true, false)
          });
          descriptionStyle = UIRender.GetStyle("shootout_round_descr");
        }
        else
        {
          description = Language.Get("OFFERWALL_STORE_PAGE_TITLE", false, null);
          descriptionStyle = UIRender.GetStyle("shootout_round_descr");
        }
        UIText.Create(uiNode, "round_descr", new Rect(nPosX[current.Round - 1], 182f, width, 40f), description.ToUpperInvariant(), descriptionStyle, false, new int?());
      }
    }
    float buttonWidth = 190f;
    float halfButtonWidth = buttonWidth / 2f;
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType type = enumerator.Current;
        // Copied into a local inside the loop so each button's lambda keeps its own round's
        // DeskType rather than a shared variable.
        DeskType board = type.Type;
        UIStyle buttonStyle;
        if (type.Type < shootOutRound)
          buttonStyle = UIContentButton.ButtonType.DisabledRadial.ToStyle();
        else if (type.Type > shootOutRound)
          buttonStyle = UIContentButton.ButtonType.AttentionRadial.ToStyle();
        else
          buttonStyle = UIContentButton.ButtonType.PositiveRadial.ToStyle();
        // Passed rounds get the disabled style and IgnoreEvents, so their lambda is attached but
        // not reached through clicks; the other rounds get the same button with events enabled.
        if (type.Type < shootOutRound)
          UIButton.Create(uiNode, "button_play", new Rect(columnCentres[type.Round - 1] - halfButtonWidth, 122f, buttonWidth, 45f), true, true, false, Language.Format(Utility.StringFormat("TOURNAMENTS_SHOOT_ROUND_{0}", type.Round), new object[1]
          {
            type.Round
          }).ToUpperInvariant(), buttonStyle, () => TableManager.Instance.PlayShootout(GameID.POKER, board, this.m_Close), UIButtonHoverModificator.AppearingEffect).IgnoreEvents = true;
        else
          UIButton.Create(uiNode, "button_play", new Rect(columnCentres[type.Round - 1] - halfButtonWidth, 122f, buttonWidth, 45f), true, true, false, Language.Format(Utility.StringFormat("TOURNAMENTS_SHOOT_ROUND_{0}", type.Round), new object[1]
          {
            type.Round
          }).ToUpperInvariant(), buttonStyle, () => TableManager.Instance.PlayShootout(GameID.POKER, board, this.m_Close), UIButtonHoverModificator.AppearingEffect);
      }
    }
    return uiNode;
  }

  private UINode CreateSecondPage(UIDraggable _Draggable, Rect _Rect)
  {
    UINode uiNode = UINode.Create(_Draggable.Movable, "page2", _Rect);
    uiNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    SortedDictionary<DeskType, ShootoutTournamentDeskType> shootoutTypes = TournamentManager.Instance.ShootoutTypes;
    // Column x positions are 30, 242, 424 and 606; index 0 holds the place labels and round
    // columns use Round directly as the index.
    List<float> nPosX = new List<float>(4);
    nPosX.Add(30f);
    nPosX.Add(nPosX[0] + 182f + 30f);
    nPosX.Add(nPosX[1] + 182f);
    nPosX.Add(nPosX[2] + 182f);
    UIStyle rowStyle = UIRender.GetStyle("shootout_row_white_page2");
    UIText.Create(uiNode, "column_caption_0", new Rect(nPosX[0], 0.0f, 160f, 30f), Language.Get("TOURNAMENTS_PLACE_WINNER", false, null).ToUpperInvariant(), rowStyle, false, new int?()).Alpha = 0.7f;
    UIStyle roundCaptionStyle = UIRender.GetStyle("shootout_row_round_yellow_page2");
    using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ShootoutTournamentDeskType current = enumerator.Current;
        UIText.Create(uiNode, "column_caption", new Rect(nPosX[current.Round], 0.0f, 160f, 30f), Language.Format("TOURNAMENTS_SHOOT_ROUND", new object[1]
        {
          current.Round
        }).ToUpperInvariant(), roundCaptionStyle, false, new int?());
      }
    }
    // Row y positions are 42, 79, 116, 153 and 190, each a 30-high row plus 7 of spacing.
    List<float> nPosY = new List<float>(5);
    nPosY.Add(42f);
    for (int index = 0; index < 4; ++index)
      nPosY.Add(nPosY[index] + 30f + 7f);
    for (int nIndex = 0; nIndex < 5; ++nIndex)
    {
      UIText.Create(uiNode, string.Format("column_0_row_{0}", nIndex), new Rect(nPosX[0], nPosY[nIndex], 160f, 30f), Language.Format("TOURNAMENTS_PLACE", new object[1]
      {
        nIndex + 1
      }).ToUpperInvariant(), rowStyle, false, new int?()).Alpha = 0.7f;
      using (SortedDictionary<DeskType, ShootoutTournamentDeskType>.ValueCollection.Enumerator enumerator = shootoutTypes.Values.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ShootoutTournamentDeskType current = enumerator.Current;
          // Reads PlaceAward[0] to [4] for every round, so each round needs at least five award
          // entries; negative awards are shown as zero by Mathf.Max.
          UIText.Create(uiNode, "column", new Rect(nPosX[current.Round], nPosY[nIndex], 160f, 30f), Utility.ToDisplayCurrencyString((double) Mathf.Max(current.PlaceAward[nIndex], 0.0f), false, false, true, true, false), rowStyle, false, new int?());
        }
      }
    }
    return uiNode;
  }

  private void OnDragFinish(bool _Instant)
  {
    this.CreateHelpButton();
  }

  private void CreateHelpButton()
  {
    // The help button node is torn down and recreated on each call, so repeated drags do not stack
    // buttons.
    if (this.m_HelpButton.IsNotNULL())
      this.m_HelpButton.Remove(-1f);
    this.m_HelpButton = UINode.Create(this.m_Root, "help_button", this.m_Root.RectInLCS);
    UINode nTarget = null;
    UINode nIcon = null;
    // Picks the icon and the page to switch to from the drag target: a null target or page 1 shows
    // the help icon and aims at page 2, page 2 shows the close icon and aims at page 1.
    System.Action nCreateIcon = () =>
    {
      if (nIcon.IsNotNULL())
        nIcon.Remove(-1f);
      // The null check covers the first build, when no page has been settled on yet.
      if (this.m_Drag.Target.IsNULL() || this.m_Drag.Target.IsEqual(this.m_Page1))
      {
        nTarget = this.m_Page2;
        float iconSize = 33f;
        // Places the icon 5 units in from the right edge of the 777-wide background; the close
        // icon below is smaller and sits 8 units in.
        float iconX = this.m_Root.RectInLCS.center.x + 388.5f - iconSize - 5f;
        nIcon = UIImage.Create(this.m_HelpButton, "help_button", new Rect(iconX, 96f, iconSize, iconSize), UIRender.GetStyle("help_icon2"));
      }
      else if (this.m_Drag.Target.IsEqual(this.m_Page2))
      {
        nTarget = this.m_Page1;
        float iconSize = 27f;
        float iconX = this.m_Root.RectInLCS.center.x + 388.5f - iconSize - 8f;
        nIcon = UIImage.Create(this.m_HelpButton, "help_button", new Rect(iconX, 98f, iconSize, iconSize), UIRender.GetStyle("shootout_close_button"));
      }
      // If the target matched neither page, no icon is created and the previous one has already
      // been removed.
      if (!nIcon.IsNotNULL())
        return;
      nIcon.IgnoreEvents = true;
    };
    // The 60x60 clickable area sits at the top-right of the background strips, level with the top
    // strip at y 82.
    UIButton.Create(this.m_HelpButton, "button", new Rect(this.m_Root.RectInLCS.center.x + 388.5f - 60f, 82f, 60f, 60f), null, null, () =>
    {
      // Moves to the page chosen by the last nCreateIcon run, then rebuilds the icon for the new
      // target.
      this.m_Drag.MoveTo(nTarget, false);
      nCreateIcon();
    }, null);
    nCreateIcon();
  }

  private Rect CreateTexts(Rect _Rect)
  {
    // The text strip is 45 high and inset 15 on each side before the strings are laid out.
    _Rect.height = 45f;
    _Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
    List<string> strings = new List<string>();
    strings.Add(Language.Format("DIALOG_CHIPS_BALANCE", new object[1]
    {
      Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false, true, true, false)
    }).ToUpperInvariant());
    double gold = Account.instance.Info.Gold;
    // The gold line appears only when the gold balance is positive, so a zero or negative balance
    // leaves a single entry.
    if (gold > 0.0)
      strings.Add(Language.Format("SHOP_COINS_PRICE", new object[1]
      {
        gold
      }).ToUpperInvariant());
    UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, strings.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"), false);
    return _Rect;
  }
}
