/*
 * Builds the purchase-bonus popup: a progress bar showing how far purchases have advanced through
 * the bonus ranks, with one reward column per rank below it. The static Create makes the node, and
 * the private Create marks the offer as read, subscribes to bonus updates and passes the titles to
 * the base popup. CreateContent must compute the icon counts and build the progress bar before the
 * columns, because each column reads the three icon dictionaries and the vertical bar image that
 * the bar fills in. The popup closes itself once, either when the timeout runs out or when a null
 * bonus arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPurchaseBonus : UIBonusPopup
{
    /// <summary>
    /// Each of the three maps a rank index to the number of icons its column shows for that reward
    /// kind; CalculateIconAmounts fills them.
    /// </summary>
    private Dictionary<int, int> m_ChipsIconsAmount = new Dictionary<int, int>();
    private Dictionary<int, int> m_GoldIconsAmount = new Dictionary<int, int>();
    private Dictionary<int, int> m_TicketsIconsAmount = new Dictionary<int, int>();

    /// <summary>
    /// Multiplier applied to every layout rectangle; coordinates in this class are written in
    /// unscaled units.
    /// </summary>
    private float m_Scale;
    private PurchaseBonus m_Bonus;
    /// <summary>
    /// Six slots, so at most six ranks get a marker and a column; CreateProgressBar fills them and
    /// each one goes to the matching column.
    /// </summary>
    private UIImage[] m_VerticalBars = new UIImage[6];

    public UIPurchaseBonus() { }

    public static UIPurchaseBonus Create(UINode _Group, string _ID, Rect _Rect, float _Scale, string _TitleText, PurchaseBonus _Bonus, Action _Close)
    {
        UIPurchaseBonus ret = UITools.CreateObject<UIPurchaseBonus>(_Group, _ID);
        ret.Create(_Rect, _Scale, _TitleText, _Bonus, _Close);
        return ret;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Unsubscribing keeps a destroyed popup from receiving bonus updates; the null check
        // covers the manager being gone already.
        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnPurchaseBonusUpdated -= OnPurchaseBonusUpdated;
        }
    }

    private void Create(Rect _Rect, float _Scale, string _TitleText, PurchaseBonus _Bonus, Action _Close)
    {
        // mark as read immediately
        PaymentManager.Instance.ReadEvent(NewsFeed.SpecialOfferType.PURCHASE_BONUS);

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnPurchaseBonusUpdated += OnPurchaseBonusUpdated;
        }

        // CreateContent and the layout helpers read both fields, so they are set before handing
        // off to the base popup.
        m_Bonus = _Bonus;
        m_Scale = _Scale;

        base.Create(_Rect, _TitleText, Language.Get("POPUP_PURCHASE_BONUS_TITLE"), Language.Get("POPUP_PURCHASE_BONUS_HELP_TEXT"), _Close);
    }

    protected override void CreateContent(UINode _Parent)
    {
        CalculateIconAmounts();

        CreateProgressBar(_Parent);

        // Columns sit 148 units apart starting at x 14, the same spacing as the rank markers on
        // the bar, so each column lines up under its marker.
        UINode verticalLineGroup = UINode.Create(_Parent, "root", RectInLCS, false);
        verticalLineGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        // The dictionary lookups in this call need an entry for every index this loop reaches.
        for (int i = 0; i < m_Bonus.Ranks.Count && i < m_VerticalBars.Length; i++)
        {
            UIPurchaseBonusColumn.Create(verticalLineGroup, "purchase_column", new Rect(m_Scale * (14 + i * 148), m_Scale * 64, m_Scale * 136, _Parent.Rect.height - m_Scale * 74), m_Scale, m_Bonus, m_Bonus.Ranks[i], m_ChipsIconsAmount[i], m_GoldIconsAmount[i], m_TicketsIconsAmount[i], m_VerticalBars[i]);
        }
        StatisticManager.LogPurchaseBonusOffer(m_Bonus);
    }

    private void CreateProgressBar(UINode _Parent)
    {
        // On this bar the marker for rank i sits at x 55+148i with its value label centred at
        // 68+148i; the zero label sits at the left end.
        UINode progressBar = UINode.Create(_Parent, "node_progress_bar", new Rect(14, 4, 902, 56).Scale(m_Scale), false);

        UIImage.Create(progressBar, "background", new Rect(6, 40, 800, 4).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_empty"), false);
        float progressWidth = CalculateProgressWidth();
        UIImage.Create(progressBar, "progress", new Rect(0, 34, progressWidth, 16).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_full"), false);

        UIText.Create(progressBar, "progress_text_zero", new Rect(-30, 3, 80, 24).Scale(m_Scale), Utility.CashToCompactString(0), UIRender.GetStyle("purchase_offer_bar_text_claimed"), false);
        // The floating progress label appears only when progress is non-zero and not exactly on a
        // rank value, whose own label already shows that amount.
        if (!m_Bonus.Ranks.Any(_Rank => _Rank.RequiredValue == m_Bonus.CurrentProgress) && m_Bonus.CurrentProgress != 0)
        {
            string progressText = Utility.CashToCompactString(m_Bonus.CurrentProgress);
            UIStyle descTextStyle = UIRender.GetStyle("purchase_offer_bar_desc_text");
            float progressDescWidth = descTextStyle.CalcWidth(progressText) + 30;
            bool isMirrored;
            // Returns the label's left edge and whether its background is drawn reflected; see
            // CalculateProgressDescPosition.
            float progressDescPos = CalculateProgressDescPosition(progressWidth, out isMirrored, progressDescWidth);

            var descStyle = new UIStyle(UIRender.GetStyle("purchase_offer_bar_desc"));
            descStyle.StateNormal.ReflectType = isMirrored ? UIReflectType.Vertical : UIReflectType.None;
            UIImage descNode = UIImage.Create(progressBar, "progress_bar_desc", new Rect(progressDescPos, 0, progressDescWidth, 45).Scale(m_Scale), descStyle, false);
          
            UIText.Create(descNode, "desc_text", new Rect(0, 2, progressDescWidth, 30).Scale(m_Scale), progressText, descTextStyle, false);
        }
        for (int i = 0; i < m_Bonus.Ranks.Count && i < m_VerticalBars.Length; i++)
        {
            // Claimed ranks get a full point with an empty tick, achieved but unclaimed ranks a
            // slightly larger full point with a full tick, and all others a smaller empty point
            // with a padlock.
            if (m_Bonus.Ranks[i].Claimed)
            {
                UINode verticalBarNode = UINode.Create(progressBar, "vertical_bar_node", new Rect(54 + 148 * i + 12, 48, 4, 10).Scale(m_Scale), false);
                m_VerticalBars[i] = UIImage.Create(verticalBarNode, "vertical_bar", new Rect(0, 0, 4, 10).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_line_empty"), false);
                UIImage.Create(progressBar, "background", new Rect(54 + 148 * i, 27, 28, 28).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_full"), false);
            }
            else if (m_Bonus.Ranks[i].Achieved)
            {
                UINode verticalBarNode = UINode.Create(progressBar, "vertical_bar_node", new Rect(54 + 148 * i + 12, 48, 4, 10).Scale(m_Scale), false);
                m_VerticalBars[i] = UIImage.Create(verticalBarNode, "vertical_bar", new Rect(0, 0, 4, 10).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_line_full"), false);
                UIImage.Create(progressBar, "background", new Rect(53 + 148 * i, 26, 30, 30).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_full"), false);
            }
            else
            {
                UINode verticalBarNode = UINode.Create(progressBar, "vertical_bar_node", new Rect(55 + 148 * i + 11, 54, 4, 6).Scale(m_Scale), false);
                m_VerticalBars[i] = UIImage.Create(verticalBarNode, "vertical_bar", new Rect(0, 0, 4, 6).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_line_empty"), false);
                UIImage.Create(progressBar, "background", new Rect(55 + 148 * i, 28, 26, 26).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_empty"), false);
                UIImage.Create(progressBar, "lock_arc", new Rect(55 + 148 * i + 8, 31, 10, 14).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_lock_arc"), false);
                UIImage.Create(progressBar, "lock_body", new Rect(55 + 148 * i + 6, 39, 14, 10).Scale(m_Scale), UIRender.GetStyle("purchase_offer_bar_point_lock_body"), false);
            }

            // Claimed ranks use the claimed text style, every other rank the active style.
            UIText.Create(progressBar, "progress_text_" + i, new Rect(68 + 148 * i - 40, 3, 80, 24).Scale(m_Scale), Utility.CashToCompactString(m_Bonus.Ranks[i].RequiredValue), m_Bonus.Ranks[i].Claimed ? UIRender.GetStyle("purchase_offer_bar_text_claimed") : UIRender.GetStyle("purchase_offer_bar_text_active"), false);
        }
    }

    /// <summary>
    /// Converts progress into the filled width, in unscaled units, from the highest-index rank
    /// whose RequiredValue has been reached.
    /// </summary>
    private float CalculateProgressWidth()
    {
        if (m_Bonus.CurrentProgress == 0)
        {
            return 0;
        }
        // Walking from the last rank finds the furthest reached rank; the interpolation below
        // treats ranks as ordered by ascending RequiredValue.
        for (int i = m_Bonus.Ranks.Count - 1; i >= 0; i--)
        {
            if (m_Bonus.Ranks[i].RequiredValue <= m_Bonus.CurrentProgress)
            {
                float startPointWidth = 85 + 148 * i;
                // At the last rank, or exactly on a rank value, the bar stops at 69+148i, over
                // that marker, instead of extending past it.
                if (i == m_Bonus.Ranks.Count - 1 || m_Bonus.Ranks[i].RequiredValue == m_Bonus.CurrentProgress)
                {
                    return startPointWidth - 16;
                }
                // Between reached rank i and rank i+1 the bar spreads 122 units over the value
                // gap. Example: ranks at 100 and 300, progress 200, i 0: 122/200 = 0.61 per unit,
                // width 85 + 100 × 0.61 = 146.
                float pricePerChip = 122f / (m_Bonus.Ranks[i + 1].RequiredValue - m_Bonus.Ranks[i].RequiredValue);

                return startPointWidth + (m_Bonus.CurrentProgress - m_Bonus.Ranks[i].RequiredValue) * pricePerChip;
            }
        }
        // Progress above zero but below the first rank's value gives a fixed 52, short of the
        // first marker.
        return 52;
    }

    /// <summary>
    /// Widths below 85 pin the label at 0, reflected. Otherwise the offset into the current
    /// 148-unit segment decides: if under 20 units would remain after the label, it is reflected
    /// and moved left of the bar end; past 20 into the segment it starts 16 left of the end; nearer
    /// the segment start it aligns to 81+148k.
    /// </summary>
    private float CalculateProgressDescPosition(float _ProgressWidth, out bool _IsMirrored, float _TextWidth)
    {
        if (_ProgressWidth < 85)
        {
            _IsMirrored = true;
            return 0;
        }
        _IsMirrored = false;
        // Example: width 146 is 61 into the segment; with a label width of 60, 148 − 61 − 60 = 27
        // is not below 20, so the label is not reflected and starts at 146 − 16 = 130.
        float progressPosInPlan = (_ProgressWidth - 85) % 148;
        if (148 - progressPosInPlan - _TextWidth < 20)
        {
            _IsMirrored = true;
            if (progressPosInPlan > 110)
            {
                _ProgressWidth -= _TextWidth + 6;
            }
            else
            {
                _ProgressWidth -= _TextWidth - 4;
            }
        }
        else if (progressPosInPlan > 20)
        {
            _ProgressWidth -= 16;
        }
        else
        {
            _ProgressWidth -= progressPosInPlan + 4;
        }
        return _ProgressWidth;
    }

    private void CalculateIconAmounts()
    {
        // Cleared first because FillDictionary uses Add, which throws on a key already present.
        m_ChipsIconsAmount.Clear();
        m_GoldIconsAmount.Clear();
        m_TicketsIconsAmount.Clear();
        FillDictionary(_Reward => _Reward.Chips, ref m_ChipsIconsAmount);
        FillDictionary(_Reward => _Reward.Coins, ref m_GoldIconsAmount);
        FillDictionary(_Reward => _Reward.Tickets, ref m_TicketsIconsAmount);
    }

    /// <summary>
    /// Gives each rank the dense rank of its reward value among the non-zero values: zero gets 0,
    /// the smallest non-zero gets 1, equal values share a count and each larger distinct value adds
    /// one. Example: chips 500, 0, 200, 500 for ranks 0 to 3 sort to ranks 1, 2, 0, 3 and give
    /// counts 0, 1, 2, 2.
    /// </summary>
    private void FillDictionary(Func<Reward, long> _Fill, ref Dictionary<int, int> _Dictionary)
    {
        if (m_Bonus == null)
        {
            return;
        }
        int i = 0;
        // i tags each rank with its original index before sorting; OrderBy keeps equal values in
        // their original order.
        var rewardValueList = m_Bonus.Ranks.Select(_Rank => new KeyValuePair<int, long>(i++, _Fill(_Rank.Rewards))).OrderBy(_Rank => _Rank.Value).ToList();
        for (int j = 0; j < rewardValueList.Count; j++)
        {
            if (rewardValueList.All(_Value => _Value.Key != j))
            {
                continue;
            }
            if (rewardValueList.ElementAt(j).Value == 0)
            {
                _Dictionary.Add(rewardValueList.ElementAt(j).Key, 0);
            }
            else if(j == 0 || rewardValueList.ElementAt(j - 1).Value == 0)
            {
                _Dictionary.Add(rewardValueList.ElementAt(j).Key, 1);
            }
            else if(rewardValueList.ElementAt(j).Value - rewardValueList.ElementAt(j - 1).Value == 0)
            {
                // The list is sorted, so the previous entry's count is already in the dictionary.
                _Dictionary.Add(rewardValueList.ElementAt(j).Key, _Dictionary[rewardValueList.ElementAt(j - 1).Key]);
            }
            else
            {
                _Dictionary.Add(rewardValueList.ElementAt(j).Key, _Dictionary[rewardValueList.ElementAt(j - 1).Key] + 1);
            }
        }
    }

    /// <summary>
    /// Each call of the returned function reads the bonus timeout; at zero or below it invokes the
    /// close callback and clears it, so later calls do not close again.
    /// </summary>
    protected override Func<TimeSpan> GetTimer()
    {
        return () =>
        {
            TimeSpan time = m_Bonus.Timeout;
            if (time <= TimeSpan.Zero)
            {
                if (m_Close != null)
                {
                    m_Close.Invoke();
                }
                m_Close = null;
            }
            return time;
        };
    }

    protected override string GetNameForStatistic()
    {
        return "purchase_bonus";
    }

    private void OnPurchaseBonusUpdated(PurchaseBonus _Bonus)
    {
        // Updates arriving after this node has been destroyed are ignored.
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }
        // A null bonus closes the popup once; non-null updates leave the built content unchanged.
        if (_Bonus == null)
        {
            if (m_Close != null)
            {
                m_Close.Invoke();
            }
            m_Close = null;
        }
    }
}
