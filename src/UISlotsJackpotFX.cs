/*
 * Builds a jackpot result effect on the shared FX node. If the ranks include the local account's
 * entry with a positive payout, the effect shows that payout as large glyph text; otherwise it
 * shows a winners board with a title and up to four winner columns. The node starts transparent,
 * and AnimationRoutine fades it in over 0.2 seconds before the base animation plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISlotsJackpotFX : UISlotsFX
{
    private UIMeshText m_PayoutLabel = null;
    private UINode m_PayoutPivot = null;
    private UINode m_WinnersPivot = null;
    private UIAttributeColor m_Color = null;

    public static UISlotsJackpotFX Create(UINode _Group, string _ID, Rect _Rect, SlotsJackpotRankInfo[] _Ranks, int _TotalCount, SlotsSoundStore _SoundStore)
    {
        UISlotsJackpotFX tSlotsJackpotFX = UITools.CreateObject<UISlotsJackpotFX>(_Group, _ID);
        tSlotsJackpotFX.Create(_Rect, _Ranks, _TotalCount, _SoundStore);

        return tSlotsJackpotFX;
    }

    private UIStyle GoldStyle
    {
        get
        {
            return UIRender.GetStyle("slots_jackpot_winner_gold");
        }
    }

    private UIStyle SilverStyle
    {
        get
        {
            return UIRender.GetStyle("slots_jackpot_winner_silver");
        }
    }

    private void Create(Rect _Rect, SlotsJackpotRankInfo[] _Ranks, int _TotalCount, SlotsSoundStore _SoundStore)
    {
        Create(_Rect, "jackpot_fx", 1.0f, 1000);

        EnableAttribute(m_Color = new UIAttributeColor(this));
        // Starts invisible; AnimationRoutine fades it in.
        m_Color.Alpha = 0.0f;

        // With no ranks, or no SlotsJackpotFX component on the FX node below, the effect is left
        // with no content.
        if (_Ranks == null || _Ranks.Length == 0)
        {
            return;
        }

        // The first entry belonging to the local account decides the branch; if there is none, the
        // payout is 0 and the winners board is built.
        SlotsJackpotRankInfo tWinner =  _Ranks.FirstOrDefault<SlotsJackpotRankInfo>(_Rank => _Rank != null && _Rank.PlayerInfo != null && _Rank.PlayerInfo.IsAccount);
        long tPayout = tWinner != null ? tWinner.Payout : 0;

        SlotsJackpotFX tFX = FXNode.GetComponent<SlotsJackpotFX>();
        if (tFX == null)
        {
            return;
        }

        tFX.Initialize(_SoundStore);

        if (tPayout > 0)
        {
            m_PayoutPivot = UITools.AttachNode<UINode>(tFX.PayoutNode);
            if (m_PayoutPivot.IsNotNULL())
            {
                string tPayoutText = Utility.ToDisplayCurrencyString(tPayout, false, false);
                
                // The label box is 90% of the effect's width by 120 units, centered on the pivot.
                UISize tLabelSize = new UISize(RectInLCS.width * 0.9f, 120.0f);
                
                m_PayoutLabel = UIMeshText.Create(m_PayoutPivot, "payout", new Rect(-tLabelSize.width / 2.0f, -tLabelSize.height / 2.0f, tLabelSize.width, tLabelSize.height), tPayoutText, true, TextAnchor.MiddleCenter, _Symbol => "Glyphs/FX/fx_glyph_" + UICustomText.GetSymbolName(_Symbol), "0123456789$,");

                // The measured text size in world scale is compared with the box, and the label is
                // shrunk by the larger overflow ratio but never enlarged; a text 1.5 times the box
                // width divides the scale by 1.5.
                UISize tPayoutSize = m_PayoutLabel.CalcSize(tPayoutText);
                tPayoutSize.width *= m_PayoutLabel.transform.lossyScale.x;
                tPayoutSize.height *= m_PayoutLabel.transform.lossyScale.y;

                Vector2 tScaleFactor = new Vector2((tLabelSize.width > 0.0f) ? tPayoutSize.width / tLabelSize.width : 1.0f, (tLabelSize.height > 0.0f) ? tPayoutSize.height / tLabelSize.height : 1.0f);
                m_PayoutLabel.transform.localScale /= Mathf.Max(1.0f, tScaleFactor.x, tScaleFactor.y);
            }
        }
        else
        {
            m_WinnersPivot = UITools.AttachNode<UINode>(tFX.WinnersNode);

            if (m_WinnersPivot.IsNotNULL())
            {
                UIStyle tTitleStyle = UIRender.GetStyle("slots_window_title");
                
                string tTitlePopupText = Language.Numeric("SLOTS_JACKPOT_DIALOG_TITLE", _TotalCount);
                // The title height is measured at the full width, so a long localized title pushes
                // the avatars down.
                float tTitleHeight = tTitleStyle.CalcScreenHeight(tTitlePopupText, _Rect.width, true);

                // The board is centered horizontally on the pivot, 320 units tall, starting 240
                // above it.
                UINode tWinnersboard = UINode.Create(m_WinnersPivot, "winners", new Rect(-_Rect.width / 2.0f, -240.0f, _Rect.width, 320.0f));
                UIText.Create(tWinnersboard, "title", new Rect(0.0f, 60.0f, tWinnersboard.RectInLCS.width, tTitleHeight), tTitlePopupText, tTitleStyle);
                // Avatars get a 580-wide area centered on the board, from under the title to the
                // board's bottom.
                CreateWinnersAvatars(tWinnersboard, new Rect(tWinnersboard.RectInLCS.center.x - 290.0f, 60.0f + tTitleHeight, 580.0f, tWinnersboard.RectInLCS.height - 60.0f - tTitleHeight), _Ranks);
            }
        }
    }

    protected override IEnumerator AnimationRoutine()
    {
        // The fade-in completes before the base animation starts.
        yield return FadeRoutine(1, 0.2f);
        yield return base.AnimationRoutine();
    }



    private IEnumerator FadeRoutine(float _Alpha, float _Duration)
    {
        if (m_Color == null)
        {
            yield break;
        }

        float tSource = m_Color.Alpha;
        float tTarget = Mathf.Clamp01(_Alpha);

        for (float tTime = 0.0f; tTime < _Duration;)
        {
            yield return null;

            tTime += Time.deltaTime;
            m_Color.Alpha = Mathf.Lerp(tSource, tTarget, tTime / _Duration);
        }

        // Sets the exact target after the loop.
        m_Color.Alpha = tTarget;
    }

    private void CreateWinnersAvatars(UINode _Parent, Rect _Rect, SlotsJackpotRankInfo[] _Winners)
    {
        if (_Winners == null || _Parent.IsNULL())
        {
            return;
        }

        // Only paying ranks are shown, at most the first four in array order.
        List<SlotsJackpotRankInfo> tWinners = _Winners.Where(_Rank => _Rank.Payout > 0).Take(4).ToList();
        if (tWinners.Count == 0)
        {
            return;
        }

        const float tWidth = 100.0f;
        const float tSpacing1 = 5.0f;
        const float tHeight = 22.0f;
        const float tSpacing2 = 5.0f;
        
        // Equal gaps around and between columns: width 580 with 3 winners gives (580 - 300) / 4 =
        // 70, so columns start at 70, 240 and 410 from the area's left.
        float tPadding = (_Rect.width - tWinners.Count * tWidth) / (tWinners.Count + 1);


        // Each column is avatar 100 + 5 + nickname 22 + 5 + payout 22 = 154 tall, centered
        // vertically in the area.
        float tAvatarY = _Rect.y + (_Rect.height - tWidth - tSpacing1 - tHeight - tSpacing2 - tHeight) / 2.0f;
        float tNicknameY = tAvatarY + tWidth + tSpacing1;
        float tPayoutY = tNicknameY + tHeight + tSpacing2;

        float tX = _Rect.x + tPadding;

        foreach (SlotsJackpotRankInfo tWinner in tWinners)
        {
            Rect tAvatarRect = new Rect(tX, tAvatarY, tWidth, tWidth);

            UIPlayerAvatar2.Create(_Parent, "avatar", tAvatarRect, Color.clear, tWinner.PlayerInfo);
            // Rank 0 gets the gold wreath and every other rank the silver one; the wreath extends
            // past the avatar by the given offsets on each side.
            UIImage.Create(_Parent, "wreath", new RectOffset(14, 14, 16, 12).Add(tAvatarRect), tWinner.Rank == 0 ? GoldStyle : SilverStyle);
            UIPlayerNick.Create(_Parent, "nickname", new Rect(tX, tNicknameY, tWidth, tHeight), tWinner.PlayerInfo, UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));
            UIText.Create(_Parent, "payout", new Rect(tX, tPayoutY, tWidth, tHeight), Utility.ToDisplayCurrencyString(tWinner.Payout, true, false, false), UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));

            tX += tPadding + tWidth;
        }
    }
} // UISlotsJackpotFX
