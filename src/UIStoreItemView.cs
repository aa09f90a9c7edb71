/*
 * Base class for store tier views, holding drawing helpers that subclasses call to add children to
 * their own node. The helpers draw a bonus progress strip or welcome banner, a custom background,
 * an icon glow, the icon, and a price description with a strike-through. The progress strip has
 * one segment per bonus level from the item's progressive level to its maximum, styled as passed,
 * current or upcoming. When a welcome bonus exists, cannot be claimed and suits the item type, its
 * banner replaces the strip. The banner's help button opens a reward dialog built from the tier's
 * bonus goods.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class UIStoreItemView : UINode
{
    protected UIStoreItemView() : base() { }

    /// <summary>
    /// Square whose side equals the node height, inset 10 from the left.
    /// </summary>
    protected Rect IconRect
    {
        get { return new Rect(10.0f, (RectInLCS.height - RectInLCS.height) / 2.0f, RectInLCS.height, RectInLCS.height); }
    }

    /// <summary>
    /// True for a multi-level bonus, or for a welcome bonus that exists, cannot be claimed and
    /// suits the item type.
    /// </summary>
    protected bool HaveBonusFlag(StoreItem _Item, WelcomeBonus _WelcomeBonus)
    {
        return _Item.BonusMax > 1 || (_WelcomeBonus != null && !_WelcomeBonus.CanClaim && _WelcomeBonus.SuitableFor(_Item.Type));
    }

    protected void CreateBonusFlagView(StoreItem _Item, WelcomeBonus _WelcomeBonus, Rect _BaseRect, UIStoreSkin _Skin, bool _Short = true)
    {
        if (!HaveBonusFlag(_Item, _WelcomeBonus)) return;

        // Same welcome condition as HaveBonusFlag; the banner is drawn instead of the progress
        // strip.
        if (_WelcomeBonus != null && !_WelcomeBonus.CanClaim && _WelcomeBonus.SuitableFor(_Item.Type))
        {
            CreateWelcomeBonusFlag(_Item, _BaseRect);
            return;
        }

        int bonusCurrent = _Item.BonusCur;
        // One segment per level from ProgressiveLevel up to BonusMax inclusive. Example: level 2
        // with max 5 gives 4 segments.
        int bonusLength = _Item.BonusMax - _Item.ProgressiveLevel + 1;

        // Index 0 is a plain step, 1 the current first step, 2 a current middle step, 3 a reached
        // last step (VIP variant for chips) and 4 an unreached last step.
        UIStyle[] stepStyles =
        {
            _Skin.ProgressBaseStep,
            UIRender.GetStyle(@"store_bonus_progress_view_1"),
            _Skin.ProgressBaseStepMiddle,
            VipManager.instance.VipSkinEnabled && _Item.Type == StoreItem.ItemType.CHIPS ? 
                UIRender.GetStyle(@"store_bonus_progress_view_3_vip") : UIRender.GetStyle(@"store_bonus_progress_view_3"),
            _Skin.ProgressBaseStepLast
        };

        UIStyle backStepTextStyle = _Skin.PassedProgressText;
        UIStyle inFrontStepTextStyle = UIRender.GetStyle(@"store_bonus_progress_text_upcoming");

        UINode baseStep = UIImage.Create(this, "base_progress", _BaseRect, _Skin.ProgressBg);
        baseStep.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Neighbouring segments overlap by 14. Example: width 400 with 4 steps gives 379 / 4 + 14
        // = 108.75 full and 80.75 visible.
        float stepFullWidth = (_BaseRect.width - 7 - 14) / bonusLength + 14;
        float stepVisibleWidth = stepFullWidth - 28;

        string[] amounts = new string[bonusLength];

        for (int i = 0; i < bonusLength; i++)
        {
            // Step i shows Amount × (ProgressiveLevel + i + 1). Example: level 2 and amount 1000
            // give 3000, 4000 and so on.
            double stepAmount = _Item.Amount * (i + _Item.ProgressiveLevel + 1);

            amounts[i] = _Item.Type == StoreItem.ItemType.CHIPS ?
                Utility.ToDisplayCurrencyString((double)stepAmount, _Short, false, !_Short, true, false) : Utility.CashToCompactString(stepAmount);
        }

        // One style is fitted to all labels at once; each step's text style later copies its
        // FontSize so every amount shares one size.
        backStepTextStyle = backStepTextStyle.GetFitStyle(amounts, stepVisibleWidth - backStepTextStyle.Padding.horizontal, _BaseRect.height);
        
        for (int i = 0; i < bonusLength; i++)
        {
            UIStyle stepStyle;
            UIStyle textStyle;
            if (i == bonusLength - 1)
            {
                // The last step counts as current only once the bonus has reached its maximum.
                stepStyle = bonusCurrent == _Item.BonusMax ? stepStyles[3] : stepStyles[4];
                textStyle = bonusCurrent == _Item.BonusMax ? stepStyle : inFrontStepTextStyle;
            }
            else if (i == 0)
            {
                stepStyle = bonusCurrent == _Item.ProgressiveLevel ? stepStyles[1] : stepStyles[0];
                // The first step is current at the progressive level, upcoming below it and passed
                // above it.
                textStyle = bonusCurrent == _Item.ProgressiveLevel ? stepStyle : (bonusCurrent < _Item.ProgressiveLevel ? inFrontStepTextStyle : backStepTextStyle);
            }
            else
            {
                stepStyle = bonusCurrent == _Item.ProgressiveLevel + i ? stepStyles[2] : stepStyles[0];
                textStyle = bonusCurrent == _Item.ProgressiveLevel + i ? stepStyle : (bonusCurrent > _Item.ProgressiveLevel + i ? backStepTextStyle : inFrontStepTextStyle);
            }

            UIImage stepPivot = null;
            if (stepStyle != null)
            {
                // Segments start at 7 and advance by stepFullWidth − 14, overlapping the previous
                // segment.
                stepPivot = UIImage.Create(baseStep, "step" + i, new Rect(7 + i * (stepFullWidth - 14), 0, stepFullWidth, _BaseRect.height), UIStyleStateType.Normal, stepStyle);
            }

            if (textStyle != null)
            {
                textStyle = new UIStyle(textStyle) {FontSize = backStepTextStyle.FontSize};
                // Relative to its step, the x term reduces to 14 because stepVisibleWidth is
                // stepFullWidth − 28, so each label sits 14 in from its segment's edge.
                UIText.Create(stepPivot, "amount" + i, new Rect(i * (stepVisibleWidth + 28 - stepFullWidth) + 14, 0, stepVisibleWidth, _BaseRect.height), amounts[i], textStyle);
            }
        }
    }
    
    /// <summary>
    /// Returns null when no background is set. Otherwise it adds a colour fill and a cropped web
    /// image over the whole node, both using the item's background colour.
    /// </summary>
    protected UINode CrtCustomBg(StoreTier _Item)
    {
        if (string.IsNullOrEmpty(_Item.Background)) return null;

        UIImage.Create(this, "bg", RectInLCS, UIRender.GetStyle("white_pattern")).Color = _Item.BackgroundColor;
        UIWebImage webImageBg = UIWebImage.Create(this, "base_image", RectInLCS, 
            AtlasManager.instance.PrefetchGenericImage(_Item.Background, int.MaxValue, false), true, false, UIScaleMode.ScaleToFillCrop);
        webImageBg.ChangeBackgroundColor(_Item.BackgroundColor);

        return webImageBg;
    }

    protected void CrtIconHighlight(StoreTier _Item, UIStoreSkin _Skin)
    {
        // Both counts are measured from the progressive level.
        int bonusCurrent = _Item.BonusCur - _Item.ProgressiveLevel;
        int bonusFull = _Item.BonusMax - _Item.ProgressiveLevel;

        // Glow needs more than one level past the start, at least one of them reached, the
        // noticeable minimum met and the skin allowing it. Example: level 1, current 3, max 5
        // gives 2 and 4.
        if (bonusFull > 1 && bonusCurrent > 0 && _Item.BonusCur >= _Item.MinNoticeableLevel && _Skin.HighlightItem)
        {
            UIStyle iconOverGlowStyle = null;
            if (_Item.Type == StoreItem.ItemType.CHIPS)
            {
                // The stronger glow is used at the maximum level.
                iconOverGlowStyle = _Item.BonusCur == _Item.BonusMax ? 
                    UIRender.GetStyle(@"store_chips_bonus_glow_3") : UIRender.GetStyle(@"store_chips_bonus_glow_2");
            }
            else if (_Item.Type == StoreItem.ItemType.COINS)
            {
                iconOverGlowStyle = _Item.BonusCur == _Item.BonusMax ? 
                    UIRender.GetStyle(@"store_coins_bonus_glow_3") : UIRender.GetStyle(@"store_coins_bonus_glow_2");
            }

            if (iconOverGlowStyle != null)
            {
                UISize spriteSize = iconOverGlowStyle.GetSpriteSize(UIStyleStateType.Normal);
                // Anchored at the top left and spanning the full node height.
                UIImage.Create(this, @"light", new Rect(0f, 0f, spriteSize.height / spriteSize.width * RectInLCS.height, RectInLCS.height), 
                    UIStyleStateType.Normal, iconOverGlowStyle);
            }
        }
    }

    protected void CrtIcon(string _Icon, Rect _IconRect)
    {
        UIWebImage.Create(this, "single_image", _IconRect, AtlasManager.instance.PrefetchGenericImage(_Icon, int.MaxValue, false), false, true, UIScaleMode.ScaleToFit);
    }

    /// <summary>
    /// Two text rows: "buy now" or the struck price on top, then the original price or the new
    /// total below. The group is then shrunk to its children and re-centred vertically.
    /// </summary>
    protected void CrtDesc(StoreTier _Item, Rect _DescRect, UIStyle _DescTextStyle, bool _CenterText = false, float _TextSpace = 10f)
    {
        UINode group = UINode.Create(this, "descr_group", _DescRect);

        float textHeight = _DescTextStyle.CalcSize("A").y;
        // The first row is 85% of one line high; the second sits _TextSpace below it.
        Rect discountTextRect = new Rect(0f, 0f, group.Rect.width, textHeight * 0.85f);
        Rect originalPriceRect = new Rect(0f, discountTextRect.yMax + _TextSpace, group.Rect.width, textHeight);

        // After any purchase, the original amount is struck out in the first row and the bonus
        // total is shown in the second.
        bool wasPurchases = _Item.BonusCur > 0;
        if (!wasPurchases)
        {
            UIText.Create(group, "buynow", discountTextRect, 
                Language.Get(@"STORE_BUY_NOW"), _DescTextStyle);
        }

        string originalPriceFormat = _Item.GetStorePriceFormat().ToUpper();

        string priceStr = Utility.StringFormat(originalPriceFormat, _Item.Amount);
        _DescTextStyle.CalcHeight(priceStr, group.Rect.width, true);

        UILabel originalPriceLabel = UILabel.Create(group, "description", wasPurchases ? discountTextRect : originalPriceRect, 
            priceStr, _DescTextStyle);

        if (wasPurchases)
        {

            UIStyle strikeStyle = UIRender.GetStyle(@"store_strike_out");
            float textWidth = _DescTextStyle.CalcWidth(priceStr);
            float strikeHeight = strikeStyle.GetSpriteSize(UIStyleStateType.Normal).height;
            // The strike pivot is centred on the text width, measured against the description rect
            // when centred and the label bounds otherwise, then tilted 10 degrees.
            UINode pivotStrikeOut = UINode.Create(originalPriceLabel, @"strike_pivot",
                    new Rect(_CenterText ? (_DescRect.width - textWidth) / 2.0f : (originalPriceLabel.Bounding.width - textWidth) / 2.0f, 
                        originalPriceLabel.RectInLCS.center.y - strikeHeight / 2.0f, 
                        textWidth, strikeHeight), true);
            UIImage.Create(pivotStrikeOut, @"strike_out", pivotStrikeOut.RectInLCS, strikeStyle);
            pivotStrikeOut.transform.Rotate(Vector3.forward, -10f);

            StringBuilder priceBuilder = new StringBuilder();
            // With a goods map, the item's own type comes first and the other types follow, joined
            // by " + ". Without one, the total is Amount + BonusSize.
            if (_Item.ItemGoods != null && _Item.ItemGoods.Count > 0)
            {
                // Records whether any part has been written, so the separator appears only between
                // parts.
                bool firstRecord = false;
                if (_Item.ItemGoods.ContainsKey(_Item.Type))
                {
                    priceBuilder.AppendFormat(_Item.GetStorePriceFormat(), _Item.ItemGoods[_Item.Type]);
                    firstRecord = true;
                }

                foreach (KeyValuePair<StoreItem.ItemType, long> pair in _Item.ItemGoods)
                {
                    if (pair.Key == _Item.Type) continue;

                    if (firstRecord)
                    {
                        priceBuilder.Append(" + ");
                    }
                    firstRecord = true;

                    priceBuilder.AppendFormat(StoreItem.GetStorePriceFormat(pair.Key), pair.Value);
                }
            }
            else
            {
                priceBuilder.AppendFormat(originalPriceFormat, _Item.Amount + _Item.BonusSize);
            }

            UIText finalPriceLabel = UIText.Create(group, "total", originalPriceRect, priceBuilder.ToString().ToUpperInvariant(), _DescTextStyle);
        }

        float prevGoupHeight = group.RectInLCS.height;
        // Shrinks to the children, then moves down by half the lost height to stay centred.
        // Example: 100 shrinking to 60 moves 20 down.
        group.ApplyBoundChildRectToSelf();
        group.Rect = new Rect(group.Rect.x, group.Rect.y + (prevGoupHeight - group.Rect.height) / 2.0f, group.Rect.width, group.Rect.height);
    }

    /// <summary>
    /// Banner with an icon on the left, a help icon on the right and text between them; a button
    /// covering the whole banner opens the reward dialog.
    /// </summary>
    private void CreateWelcomeBonusFlag(StoreItem _Item, Rect _BaseRect)
    {
        UIImage.Create(this, @"welcome_bonus_flag", _BaseRect, UIStyleStateType.Normal, UIRender.GetStyle(@"store_welcome_bonus_banner"));

        UIImage bonusIcon = UIImage.Create(this, @"welcome_bonus_icon", new Rect(_BaseRect.x + 27f, _BaseRect.y + 0.5f * (_BaseRect.height - 45f), 42, 45), 
            UIRender.GetStyle(@"store_welcome_bonus_icon"));
        UIImage helpIcon = UIImage.Create(this, @"welcome_bonus_help", new Rect(_BaseRect.xMax - 64, _BaseRect.y + 0.5f * (_BaseRect.height - 44), 44, 44), 
            UIRender.GetStyle(@"help_icon2"));

        UIText.Create(this, "welcome_bonus_text", Rect.MinMaxRect(bonusIcon.Rect.xMax, _BaseRect.yMin, helpIcon.Rect.xMin, _BaseRect.yMax), 
            Language.Get("STORE_BANNER_WELCOME_BONUS"), UIRender.GetStyle(@"store_welcome_bonus_text"));

        UIButton.Create(this, "welcome_bonus_help", _BaseRect, null, null, delegate
        {
            StatisticManager.LogUIButtonClick(@"welcome_bonus_help");
            // The reward lists the chip, coin and lottery bonus amounts; any missing type counts
            // as 0.
            UIDialogSpecialOfferReward.Instantiate(
                new Reward(
                    GetBonusGoods(_Item, StoreItem.ItemType.CHIPS), 
                    GetBonusGoods(_Item, StoreItem.ItemType.COINS),
                    GetBonusGoods(_Item, StoreItem.ItemType.LOTTERY),
                    new Reward.Property[0]
                    ), 
                Language.Get("POPUP_WELCOME_BONUS_TITLE"), 
                PaymentManager.Instance.GetIcon(NewsFeed.SpecialOfferType.WELCOME_BONUS, -1), 
                Language.Get("NEWS_FEED_WELCOME_BONUS_DESCR"), 
                false);
        });
    }

    /// <summary>
    /// Returns 0 when the item is not a StoreTier or has no entry for the type.
    /// </summary>
    private long GetBonusGoods(StoreItem _Item, StoreItem.ItemType _Type)
    {
        StoreTier tier = _Item as StoreTier;
        return tier != null && tier.BonusGoods.ContainsKey(_Type) ? tier.BonusGoods[_Type] : 0L;
    }
}
