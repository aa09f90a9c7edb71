/*
 * Host-layout tournament roulette player view that keeps both a regular and a narrow variant and
 * cross-fades them as the table's view mode changes. Each Create* override builds both variants'
 * parts, except the gift, which goes only on the regular view. The layout properties place a
 * full-width square avatar with money below it and a 200x100 narrow card centred in the view.
 * UpdateView reads the animator's from and to modes, turns GetAnimationPhase for SPIN and
 * ORTHOGONAL into fade phases, and sets which variant ignores input.
 */
using UnityEngine;

using UIExt = ExtensionUINode;

public class GUIPlayerViewRouletteTourHost : GUIPlayerViewRouletteTournament
{
    public static GUIPlayerViewRouletteTourHost Instantiate(UINode _Group, Rect _Rect,
        Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation = PlayerViewOrientation.LEFT)
    {
        var Instance = UITools.CreateObject<GUIPlayerViewRouletteTourHost>(_Group, "PlayerViewHos");
        // Unlike the non-tournament views, Create is called without the trailing flag.
        Instance.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation);

        return Instance;
    }

    protected override UINode DefaultRoot
    {
        get { return m_RegularView; }
    }

    protected override Rect AvatarRect
    {
        // This is a square with sides equal to the view width, pushed down by ScaledAvatarOffset.
        get { return new Rect(0.0f, ScaledAvatarOffset, RectInLCS.width, RectInLCS.width); }
    }

    protected override Rect NarrowRect
    {
        // A fixed 200x100 rect centred in the view; a 300x400 view gives (50, 150, 200, 100).
        get { return new Rect(RectInLCS.width / 2.0f - 100.0f, RectInLCS.height / 2.0f - 50.0f, 200.0f, 100.0f); }
    }

    protected override Rect NarrowAvatarRect
    {
        get { return new Rect(0.0f, 0.0f, NarrowContentHeight, NarrowContentHeight); }
    }

    protected override Rect NarrowRankRect
    {
        // This is a 40-wide rank box centred horizontally, starting three narrow line heights
        // down.
        get { return new Rect(m_NarrowView.RectInLCS.width / 2.0f - 20, NarrowLineHeight*3, 40.0f, NarrowLineHeight); }
    }

    protected override float NarrowContentHeight
    {
        // With 25 units taken off the narrow view's height, a 100-high narrow view gives a 75-unit
        // square avatar.
        get { return m_NarrowView.RectInLCS.height - 25.0f; }
    }

    protected override Rect MoneyRect
    {
        get
        {
            // The money line starts below the avatar after a 1-unit gap, half the slack between
            // the line height and the scaled font size, and another 1 unit; avatar yMax 120, line
            // height 30, font 20 and scale 1 give y = 120 + 1 + 5 + 1 = 127.
            var MaxY = AvatarRect.yMax + 1.0f + (RegularLineHeight - MoneyStyle.FontSize * Scale) / 2.0f + 1.0f;
            return new Rect(0.0f, MaxY, RectInLCS.width, RegularLineHeight);
        }
    }

    protected override UIStyle NarrowRankStyle
    {
        get { return UIRender.GetStyle("roulette_tournament_playerview_rank"); }
    }

    protected override UINode MoneyDiffAnimationRoot
    { get { return m_RegularView; } }

    protected override Vector2 StartWinMoneyPosition
    {
        // The win amount animates from the avatar centre down to the money line centre.
        get { return AvatarRect.center; }
    }

    protected override Vector2 EndWinMoneyPosition
    {
        get { return MoneyRect.center; }
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // A null table is caught here, but a table of another type makes the cast throw first.
        var Table = (Roulette) this.Table;

        if (UIExt.IsNULL(Table))
            return;

        // Null modes become NONE so the equality checks below compare plain values.
        var OldMode = Table.TableAnimator.ViewModeFrom ?? ViewModeRoulette.NONE;
        var NewMode = Table.TableAnimator.ViewModeTo ?? ViewModeRoulette.NONE;

        const float kRgFadeAnimLength = 0.2f;
        const float kNaFadeAnimLength = 0.2f;

        var ManualPhase = GetAnimationPhase(OldMode, NewMode, ViewModeRoulette.ORTHOGONAL);

        if (UIExt.IsNotNULL(m_RegularView))
        {
            var SpinPhase = GetAnimationPhase(OldMode, NewMode, ViewModeRoulette.SPIN);

            // The two factors mean either a SPIN or an ORTHOGONAL transition fades the regular
            // view out over its first 0.2 of phase; SpinPhase 0.1 with ManualPhase 0 gives (1 -
            // 0.5) * 1 = 0.5.
            var FadePhase = (1.0f - SpinPhase / kRgFadeAnimLength) * (1.0f - ManualPhase / kRgFadeAnimLength);

            // Tiny and negative results snap to 0, so a phase past 0.2 on one factor leaves the
            // view fully faded.
            if (FadePhase < 0.001f)
                FadePhase = 0.0f;
            
            // The fade is assigned only on a real change, so the setter is not re-run each frame
            // with the same value.
            if (!Mathf.Approximately(RegularFadePhase, FadePhase))
                RegularFadePhase = FadePhase;

            // The regular view ignores input whenever either end of the transition is SPIN or
            // ORTHOGONAL.
            m_RegularView.IgnoreEvents = OldMode.Equals(ViewModeRoulette.SPIN) || NewMode.Equals(ViewModeRoulette.SPIN) ||
                                         OldMode.Equals(ViewModeRoulette.ORTHOGONAL) || NewMode.Equals(ViewModeRoulette.ORTHOGONAL);
        }

        if (UIExt.IsNotNULL(m_NarrowView))
        {
            // The narrow view fades in only over the last 0.2 of the ORTHOGONAL phase; ManualPhase
            // 0.9 gives (0.9 - 0.8) / 0.2 = 0.5.
            var FadePhase = (ManualPhase - (1.0f - kNaFadeAnimLength)) / kNaFadeAnimLength;

            if (FadePhase < 0.001f)
                FadePhase = 0.0f;

            if (!Mathf.Approximately(NarrowFadePhase, FadePhase))
                NarrowFadePhase = FadePhase;

            // The narrow view takes input only when both ends are ORTHOGONAL, meaning the mode has
            // settled there.
            m_NarrowView.IgnoreEvents = OldMode != ViewModeRoulette.ORTHOGONAL || NewMode != ViewModeRoulette.ORTHOGONAL;
        }
    }

    protected override void CreatePlayerView()
    {
        base.CreatePlayerView();

        // The same widened touch offset is applied to the inner player view node and to this view.
        var TouchOffset = new RectOffs(-46.0f, 76.0f, -46.0f, 46.0f);
        m_PlayerView.TouchOffset = TouchOffset;

        this.TouchOffset = TouchOffset;

        // The regular container is created before the narrow one, and each Create* below fills
        // both.
        CreatePlayerViewRegular();
        CreatePlayerViewNarrow();
    }

    protected override void CreateBackground()
    {
        CreateBackgroundRegular();
        CreateBackgroundNarrow(UIRender.GetStyle("roulette_tournament_playerview_narrow_background"));
    }

    protected override void CreateAvatar()
    {
        CreateAvatarNarrow();
        CreateAvatarRegular();
    }

    protected override void CreateName()
    {
        CreateNameNarrow();
        CreateNameRegular();
    }

    protected override void CreateMoney()
    {
        CreateMoneyNarrow();
        CreateMoneyRegular();
    }

    protected override void CreateContentNode()
    {
        // UpdatePlayerPositions is called only after the bets and rank nodes of both variants
        // exist.
        CreateBetsNarrow();
        CreateRankNarrow();

        CreateBetsRegular();
        CreateRankRegular();

        var Table = (Roulette) this.Table;

        Table.UpdatePlayerPositions();
    }

    protected override void CreateFriendStar()
    {
        CreateFriendStarNarrow();
        CreateFriendStarRegular();
    }

    protected override void CreateProfileButton()
    {
        CreateProfileButtonNarrow();
        CreateProfileButtonRegular();
    }

    protected override void CreateGift()
    {
        // The gift is created only on the regular view; the narrow card gets none.
        CreateGiftRegular();
    }

    protected override void CreateView()
    {
        base.CreateView();

        // Show-bets buttons and confirm views are added to both variants after the base view is
        // built.
        CreateShowBetsButtonRegular();
        CreateShowBetsButtonNarrow();

        CreateConfirmViewRegular();
        CreateConfirmViewNarrow();
    }

    protected override void CreateWinnerEffect()
    {
        // The winner frame hangs off DefaultRoot, which here is the regular view.
        m_Winner = UIWinnerFrame.Create(DefaultRoot, "winner_effect", DefaultRect, UIRender.GetStyle("game_opponent_winner_rt"));
    }
}
