/*
 * Draws one reward column of a purchase bonus: stacked chip, coin and ticket icons, amount labels,
 * an optional property icon, and a collect button or a claimed mark. Each part is styled by
 * whether the rank is claimed, achieved or still open. Claiming goes through the payment manager,
 * whose callback runs ChangeState to cross-fade the column into its claimed look. For that fade,
 * an achieved column builds its claimed background and mark in advance at zero alpha, and
 * m_DarkNodes collects every element that gets tinted with m_DarkenColor.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class UIPurchaseBonusColumn : UINode
{
    /// <summary>
    /// COMPLETE means achieved but not yet claimed, and AVAILABLE means not yet achieved; only
    /// COMPLETE gets an active collect button.
    /// </summary>
    private enum State
    {
        COMPLETE = 0,
        AVAILABLE = 1,
        CLAIMED = 2,
    }

    /// <summary>
    /// Maps a chip count to the chip colours drawn left to right: 2 is blue, 1 green, 0 red. A
    /// count of 0 still draws one red chip, which DrawChips dims.
    /// </summary>
    private readonly Dictionary<int, int[]> CHIP_TYPES = new Dictionary<int, int[]>()
    {
        { 0, new int[1] { 0 } },
        { 1, new int[1] { 0 } },
        { 2, new int[2] { 1, 0 } },
        { 3, new int[3] { 2, 1, 0 } },
        { 4, new int[4] { 2, 1, 1, 0 } },
        { 5, new int[5] { 2, 1, 1, 0, 0 } },
        { 6, new int[6] { 2, 2, 1, 1, 0, 0 } },
    };

    private Color32 m_DarkenColor;
    /// <summary>
    /// Fixed slots: 0 property icon, 1 its frame, 2 tickets block, 3 coins block, 4 chips block.
    /// Slots 0 and 1 stay null when the rank has no known property item, which is why ChangeState
    /// checks each entry.
    /// </summary>
    private UINode[] m_DarkNodes = new UINode[5];
    private UINode m_CurrentButtonNode;
    private UINode m_NextStageNode;
    /// <summary>
    /// Amount labels for chips, coins and tickets, in that order; ChangeState swaps them for
    /// claimed-style copies.
    /// </summary>
    private UILabel[] m_LabelsNodes = new UILabel[3];
    private UIImage m_CurrentBackground;
    private UIImage m_NextBackground;
    /// <summary>
    /// Bar image passed in by the caller; ChangeState replaces it with the empty-line style and
    /// removes the old one.
    /// </summary>
    private UIImage m_VerticalBarImage;
    private float m_Scale;
    private PurchaseBonus m_Bonus;
    private PurchaseBonus.Rank m_Rank;

    public static UIPurchaseBonusColumn Create(UINode _Group, string _ID, Rect _Rect, float _Scale,
        PurchaseBonus _Bonus, PurchaseBonus.Rank _Rank,
        int _ChipsIconCounter, int _GoldIconCounter, int _TicketsIconCounter, UIImage _VerticalBarImage)
    {
        var _node = UITools.CreateObject<UIPurchaseBonusColumn>(_Group, _ID);
        _node.Create(_Rect, _Scale, _Bonus, _Rank, _ChipsIconCounter, _GoldIconCounter, _TicketsIconCounter, _VerticalBarImage);
        return _node;
    }

    private void Create(Rect _Rect, float _Scale, PurchaseBonus _Bonus, PurchaseBonus.Rank _Rank, int _ChipsIconCounter, int _GoldIconCounter, int _TicketsIconCounter, UIImage _VerticalBarImage)
    {
        Create(_Rect);

        m_Bonus = _Bonus;
        m_Scale = _Scale;
        // Reddish tint for nodes with the VIP suffix, bluish otherwise; claimed columns tint their
        // icons with it.
        m_DarkenColor = this.HasVipSuffix() ? new Color32(135, 77, 77, 255) : new Color32(77, 104, 137, 255);
        m_VerticalBarImage = _VerticalBarImage;
        m_Rank = _Rank;
        State state;

        // Claimed is tested first, so a rank that is both achieved and claimed counts as CLAIMED.
        if ( m_Rank.Claimed )
        {
            state = State.CLAIMED;
        }
        else if ( m_Rank.Achieved )
        {
            state = State.COMPLETE;
        }
        else
        {
            state = State.AVAILABLE;
        }

        // Only an achieved, unclaimed column needs the claimed background ready, hidden at alpha
        // 0, so ChangeState can fade it in.
        if ( state == State.COMPLETE )
        {
            UIStyle bgStyleNext = UIRender.GetStyle("purchase_offer_background_claimed");
            m_NextBackground = UIImage.Create(this, "column_back", bgStyleNext.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal), bgStyleNext);
            m_NextBackground.Alpha = 0;
        }

        UIStyle bgStyle;

        switch ( state )
        {
            case State.COMPLETE:
                bgStyle = UIRender.GetStyle("purchase_offer_background_completed");
                break;
            case State.AVAILABLE:
                bgStyle = UIRender.GetStyle("purchase_offer_background_normal");
                break;
            default:   //CLAIMED
                bgStyle = UIRender.GetStyle("purchase_offer_background_claimed");
                break;
        }

        m_CurrentBackground = UIImage.Create(this, "column_back", bgStyle.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal), bgStyle);

        DrawChips(state, _ChipsIconCounter);
        DrawCoins(state, _GoldIconCounter);
        DrawTickets(state, _TicketsIconCounter);

        long[] rewardAmounts = new long[]
        {
            _Rank.Rewards.Chips, _Rank.Rewards.Coins, _Rank.Rewards.Tickets
        };

        UIStyle labelStyle = null;

        switch ( state )
        {
            case State.COMPLETE:
                labelStyle = UIRender.GetStyle("purchase_offer_label_completed");
                break;
            case State.CLAIMED:
                labelStyle = UIRender.GetStyle("purchase_offer_label_claimed");
                break;
            case State.AVAILABLE:
                labelStyle = UIRender.GetStyle("purchase_offer_label_normal");
                break;
        }

        // Rows are 88 scaled units apart. For i = 1, 2, 3 the labels sit at y 56, 144 and 232, and
        // the separators at 86, 174 and 262, below the chip, coin and ticket blocks. A zero amount
        // shows a dash.
        for ( int i = 1; i < 4; i++ )
        {
            m_LabelsNodes[i - 1] = UILabel.Create(this, "label", new Rect(RectInLCS.x + m_Scale * 8, RectInLCS.y + m_Scale * (88 * i - 32), m_Scale * 120, m_Scale * 26),
                rewardAmounts[i - 1] == 0 ? "-" : Utility.CashToCompactString(rewardAmounts[i - 1]), labelStyle);
            UIImage.Create(this, "separator", new Rect(RectInLCS.x, RectInLCS.y + m_Scale * (88 * i - 2), RectInLCS.width, m_Scale * 2), UIRender.GetStyle("personal_offer_separator"));
        }

        // Only the first property reward is shown. When there is none, or the shop lacks its item,
        // no icon is drawn and slots 0 and 1 stay null.
        Reward.Property prop = _Rank.Rewards.Items.FirstOrDefault();

        if ( prop != null )
        {
            ShopItem item = ShopManager.instance.GetItemByTypeID(prop.TypeID);

            if ( item != null )
            {
                UIStyle styleFrame;
                UIStyle styleIcon = AtlasManager.instance.PrefetchStoreItemIcon(item.Icon, false);

                Rect iconRect = new Rect(RectInLCS.x + m_Scale * 32, RectInLCS.y + m_Scale * 270, m_Scale * 72, m_Scale * 72);
                m_DarkNodes[0] = UIImage.Create(this, "icon_property", iconRect, styleIcon);
                m_DarkNodes[0].Color = state == State.CLAIMED ? m_DarkenColor : new Color32(255,255,255,255);

                styleFrame = UIRender.GetStyle("property_image_frame");
                m_DarkNodes[1] = UIFrame.Create(this, "frame", styleFrame.AddPaddingToRect(iconRect, UIStyleStateType.Normal), styleFrame);
                m_DarkNodes[1].Color = state == State.CLAIMED ? m_DarkenColor : new Color32(255, 255, 255, 255);
            }
        }

        if ( state == State.CLAIMED )
        {
            var styleClaimected = UIRender.GetStyle("personal_offer_complete");
            UIImage.Create(this, "icon_claimed", new Rect(RectInLCS.x + m_Scale * 47, RectInLCS.y + m_Scale * 358, m_Scale * 42, m_Scale * 32), styleClaimected);
        }
        else
        {
            //Completed and Available
            if ( state == State.COMPLETE )
            {
                // Hidden claimed mark at the same spot the CLAIMED branch uses, faded in by
                // ChangeState.
                m_NextStageNode = UIImage.Create(this, "icon_claimed", new Rect(RectInLCS.x + m_Scale * 47, RectInLCS.y + m_Scale * 358, m_Scale * 42, m_Scale * 32), UIRender.GetStyle("personal_offer_complete"));
                m_NextStageNode.Alpha = 0;
            }

            m_CurrentButtonNode = UIButton.Create(this, "button", new Rect(RectInLCS.x + m_Scale * 4, RectInLCS.y + m_Scale * 348, m_Scale * 128, m_Scale * 56),
                Language.Get("LOTTERY_TICKET_COLLECT_BUTTON"), state == State.COMPLETE ? UIRender.GetStyle("purchase_offer_button_active") : UIRender.GetStyle("purchase_offer_button_disabled"), UIStyleStateType.Normal, Claim, UIButtonHoverModificator.SoftDarkenColor);
            // The button shows for open and achieved ranks but reacts only when COMPLETE, so Claim
            // runs only for a rank ready to collect.
            m_CurrentButtonNode.IgnoreEvents = state != State.COMPLETE;
        }
    }

    private void DrawTickets(State _State, int _Amount)
    {
        float w;

        // An empty block is sized like three tickets (11 * 2 + 50 = 72), so the single dimmed
        // ticket at x 11 sits in its middle. Otherwise each extra ticket adds 11 units: 4 tickets
        // give 11 * 3 + 50 = 83.
        if ( _Amount == 0 )
        {
            w = 11 * 2 + 50;
        }
        else
        {
            w = 11 * (_Amount - 1) + 50;
        }

        m_DarkNodes[2] = UINode.Create(this, "block_tickets", new Rect((RectInLCS.width - m_Scale * w) / 2, m_Scale * 180, m_Scale * w, m_Scale * 72));

        UIStyle style = UIRender.GetStyle("purchase_offer_ticket");

        if ( _Amount == 0 )
        {
            UIImage.Create(m_DarkNodes[2], "image_ticket_empty", new Rect(11, 0, 50, 72).Scale(m_Scale), style);
            m_DarkNodes[2].Alpha = 0.4f;
        }
        else
        {
            // Tickets step 11 units while each is 50 wide, so they overlap into a fanned stack.
            for ( int i = 0; i < _Amount; ++i )
            {
                UIImage.Create(m_DarkNodes[2], "image_ticket", new Rect(11 * i, 0, 50, 72).Scale(m_Scale), style);
            }

            if ( _State == State.CLAIMED )
                m_DarkNodes[2].Color = m_DarkenColor;
        }
    }

    private void DrawCoins(State _State, int _Amount)
    {
        float w;

        // Same scheme as tickets with a 10-unit step and a 56-unit coin: 0 gives width 76 with one
        // dimmed coin at x 10, and 5 coins give 96.
        if ( _Amount == 0 )
        {
            w = 10 * 2 + 56;
        }
        else
        {
            w = 10 * (_Amount - 1) + 56;
        }

        m_DarkNodes[3] = UINode.Create(this, "block_coins", new Rect((RectInLCS.width - m_Scale * w) / 2, m_Scale * 95, m_Scale * w, m_Scale * 63));

        UIStyle style = UIRender.GetStyle("purchase_offer_coins");

        if ( _Amount == 0 )
        {
            UIImage.Create(m_DarkNodes[3], "image_coins_empty", new Rect(10, 0, 56, 63).Scale(m_Scale), style);
            m_DarkNodes[3].Alpha = 0.4f;
        }
        else
        {
            for ( int i = 0; i < _Amount; ++i )
            {
                UIImage.Create(m_DarkNodes[3], "image_coins", new Rect(10 * i, 0, 56, 63).Scale(m_Scale), style);
            }
            if ( _State == State.CLAIMED )
                m_DarkNodes[3].Color = m_DarkenColor;
        }
    }

    private void DrawChips(State _State, int _Amount)
    {
        float w;
        // _Amount must be a key of CHIP_TYPES, 0 to 6, or the lookup below throws. Example: 3
        // gives width 10 * 2 + 56 = 76 with chips blue, green, red.
        w = 10 * (_Amount - 1) + 56;

        m_DarkNodes[4] = UINode.Create(this, "block_chips", new Rect((RectInLCS.width - m_Scale * w) / 2, m_Scale * 6, m_Scale * w, m_Scale * 65));

        var chipPack = CHIP_TYPES[_Amount];

        for ( int i = 0; i < chipPack.Length; i++ )
        {
            // Every chip after the first is preceded by a shadow image placed 2 units left of it.
            if ( i != 0 )
                UIImage.Create(m_DarkNodes[4], "image_shadow", new Rect(10 * i - 2, 0, 56, 65).Scale(m_Scale), UIRender.GetStyle("purchase_offer_chip_shadow"));

            UIStyle style = null;
            switch ( chipPack[i] )
            {
                case 2:
                    style = UIRender.GetStyle("purchase_offer_chip_blue");
                    break;
                case 1:
                    style = UIRender.GetStyle("purchase_offer_chip_green");
                    break;
                case 0:
                    style = UIRender.GetStyle("purchase_offer_chip_red");
                    break;
            }

            UIImage.Create(m_DarkNodes[4], "image_chip", new Rect(10 * i, 0, 56, 65).Scale(m_Scale), style);

            // An empty pack has one entry, so returning here dims the block and skips the claimed
            // tint.
            if ( _Amount == 0 )
            {
                m_DarkNodes[4].Alpha = 0.4f;
                return;
            }
        }

        if ( _State == State.CLAIMED )
        {
            m_DarkNodes[4].Color = m_DarkenColor;
        }
    }

    private void ChangeState()
    {
        // The claim callback can arrive after this column was destroyed, and then nothing is
        // changed.
        if ( this.IsNULL() )
        {
            return;
        }

        // Blocks further clicks while the fade runs.
        m_CurrentButtonNode.IgnoreEvents = true;

        var oldLabels = m_LabelsNodes;
        m_LabelsNodes = new UILabel[3];

        var claimedLabelStyle = UIRender.GetStyle("purchase_offer_label_claimed");
        // Claimed-style copies take the old labels' parent, name, place and text, and start
        // invisible so they fade in over the old ones.
        for ( int i = 0; i < 3; i++ )
        {
            m_LabelsNodes[i] = UILabel.Create(oldLabels[i].Parent, oldLabels[i].Name, oldLabels[i].Rect, oldLabels[i].Text, claimedLabelStyle);
            m_LabelsNodes[i].Alpha = 0;
        }

        var oldVerticalBarImage = m_VerticalBarImage;

        m_VerticalBarImage = UIImage.Create(oldVerticalBarImage.Parent, oldVerticalBarImage.Name, oldVerticalBarImage.Rect, UIRender.GetStyle("purchase_offer_bar_point_line_empty"));
        m_VerticalBarImage.Alpha = 0;

        // Each update eases the time into t and cross-fades old nodes out and new ones in. The
        // tint moves from white to m_DarkenColor: at t = 0.5 the VIP red channel is 255 + (135 -
        // 255) * 0.5 = 195.
        StartCoroutine(Coroutines.Update(null, (_Time) =>
        {
            var t = EaseFunction.Default.Get(_Time);
            m_CurrentButtonNode.Alpha = 1 - t;
            m_NextStageNode.Alpha = t;
            m_CurrentBackground.Alpha = 1 - t;
            m_NextBackground.Alpha = t;

            for ( int i = 0; i < 3; i++ )
                m_LabelsNodes[i].Alpha = t;

            m_VerticalBarImage.Alpha = t;

            Color32 c = new Color32((byte)(255 + (m_DarkenColor.r - 255) * t), (byte)(255 + (m_DarkenColor.g - 255) * t),
                (byte)(255 + (m_DarkenColor.b - 255) * t), 255);

            foreach (var image in m_DarkNodes)
            {
                if (image.IsNotNULL())
                {
                    image.Color = c;
                }
            }

        }, () =>
        {
            // After the fade the replaced nodes are removed; the new labels, background, claimed
            // mark and bar remain.
            foreach (var label in oldLabels)
                label.Remove();

            m_CurrentButtonNode.Remove();
            m_CurrentBackground.Remove();
            oldVerticalBarImage.Remove();
        }));
    }

    private void Claim()
    {
        // Without a payment manager no claim is sent and ChangeState never runs, but the click is
        // still logged.
        if ( PaymentManager.Instance != null )
        {
            PaymentManager.Instance.ClaimPurchaseBonus(m_Bonus.ID, m_Rank.ID, ChangeState);
        }

        StatisticManager.LogUIButtonClick("special_offer_purchase_bonus", new Dictionary<string, object>()
        {
            { "purchase_bonus_ID", m_Bonus.ID },
            { "purchase_rank_ID", m_Rank.ID },
        });
    }
}
