/*
 * Tournament roulette player view that builds only the narrow variant and points the shared layout
 * hooks (default root, avatar, money, money animation root) at it. The narrow card is a fixed
 * 230x80 rect at the player view's origin, with a full-height square avatar inset 20 units and a
 * rank box near the right edge. The win amount animates from 80 units above the money text's
 * centre down to it. UpdateView fades the card out over the start of the SPIN transition and
 * blocks its input while either end is SPIN.
 */
using UnityEngine;

using UIExt = ExtensionUINode;

public class GUIPlayerViewRouletteTourManual : GUIPlayerViewRouletteTournament
{
    public static GUIPlayerViewRouletteTourManual Instantiate(UINode _Group, Rect _Rect,
        Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation = PlayerViewOrientation.LEFT)
    {
        var Instance = UITools.CreateObject<GUIPlayerViewRouletteTourManual>(_Group, "PlayerViewManual");
        Instance.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation);

        return Instance;
    }

    protected override UINode DefaultRoot
    {
        get { return m_NarrowView; }
    }

    protected override Rect AvatarRect
    {
        get { return NarrowAvatarRect; }
    }

    protected override Rect NarrowRect
    {
        // This is a fixed 230x80 card at the player view's own origin, not centred as in the host
        // layout.
        get { return new Rect(m_PlayerView.RectInLCS.x, m_PlayerView.RectInLCS.y, 230, 80); }
    }

    protected override Rect NarrowAvatarRect
    {
        // An 80-high narrow view gives an avatar rect of (20, 0, 80, 80).
        get { return new Rect(20.0f, 0.0f, NarrowContentHeight, NarrowContentHeight); }
    }

    protected override Rect NarrowRankRect
    {
        get
        {
            return new Rect(m_NarrowView.RectInLCS.width - 31.0f, (m_NarrowView.RectInLCS.height - NarrowLineHeight) / 2.0f - 1.0f,
                40.0f, NarrowLineHeight);
        }
    }

    protected override float NarrowContentHeight
    {
        get { return m_NarrowView.RectInLCS.height; }
    }

    protected override Rect MoneyRect
    {
        get { return NarrowMoneyRect; }
    }

    protected override UIStyle NarrowRankStyle
    {
        get { return UIRender.GetStyle("roulette_tournament_playerview_own_rank"); }
    }

    protected override UINode MoneyDiffAnimationRoot
    { get { return m_NarrowView; } }

    protected override Vector2 StartWinMoneyPosition
    {
        // The win amount starts 80 units lower in y than its end point.
        get { return EndWinMoneyPosition + new Vector2(0.0f, -80.0f); }
    }

    protected override Vector2 EndWinMoneyPosition
    {
        get
        {
            // The local MoneyRect holds the measured text size and shadows the property, which is
            // why this.MoneyRect is used; a 60x20 text at (100, 40) ends at (130, 50).
            var MoneyRect = m_NarrowMoney.TextStyle.CalcSize(m_NarrowMoney.Text);
            return new Vector2(this.MoneyRect.x + MoneyRect.x / 2.0f, this.MoneyRect.y + MoneyRect.y / 2.0f);
        }
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        var Table = (Roulette) this.Table;

        if(UIExt.IsNotNULL(m_NarrowView))
        {
            var OldMode = Table.TableAnimator.ViewModeFrom ?? ViewModeRoulette.NONE;
            var NewMode = Table.TableAnimator.ViewModeTo ?? ViewModeRoulette.NONE;

            const float kAnimLength = 0.2f;

            var SpinPhase = GetAnimationPhase(OldMode, NewMode, ViewModeRoulette.SPIN);
            // The card fades out over the first 0.2 of the SPIN phase; SpinPhase 0.05 gives 0.75,
            // and 0.2 or more snaps to 0 below.
            var FadePhase = 1.0f - SpinPhase / kAnimLength;

            if (FadePhase < 0.001f)
                FadePhase = 0.0f;

            if (!Mathf.Approximately(NarrowFadePhase, FadePhase))
                NarrowFadePhase = FadePhase;

            // Input is blocked while either end of the transition is SPIN.
            m_NarrowView.IgnoreEvents = OldMode == ViewModeRoulette.SPIN || NewMode == ViewModeRoulette.SPIN;
        }
    }

    protected override void CreatePlayerView()
    {
        base.CreatePlayerView();

        // Only the narrow container is created, so each Create* below builds just the narrow
        // parts.
        CreatePlayerViewNarrow();
    }

    protected override void CreateBackground()
    {
        CreateBackgroundNarrow(
            UIRender.GetStyle("roulette_tournament_playerview_narrow_own_background"));
    }

    protected override void CreateAvatar()
    {
        CreateAvatarNarrow();
    }

    protected override void CreateName()
    {
        CreateNameNarrow();
    }

    protected override void CreateMoney()
    {
        CreateMoneyNarrow();
    }

    protected override void CreateContentNode()
    {
        CreateBetsNarrow();
        CreateRankNarrow();

        var Table = (Roulette) this.Table;

        // Player positions are recomputed after the narrow bets and rank nodes exist.
        Table.UpdatePlayerPositions();
    }

    protected override void CreateFriendStar()
    {
        CreateFriendStarNarrow();
    }

    protected override void CreateProfileButton()
    {
        CreateProfileButtonNarrow();
    }

    protected override void CreateGift()
    {
        // In this layout the gift lives on the narrow card.
        CreateGiftNarrow();
    }

    protected override void CreateView()
    {
        base.CreateView();

        CreateConfirmViewNarrow();
    }

    protected override void CreateWinnerEffect()
    {
        // The winner frame attaches to the narrow card, since it is DefaultRoot here, and uses the
        // landscape winner style.
        m_Winner = UIWinnerFrame.Create(DefaultRoot, "winner_effect", DefaultRect, UIRender.GetStyle("game_opponent_winner_landscape_rt"));
    }
}
