/*
 * Portrait roulette player view that switches its money readout between balance, last win and
 * total bet, and tints the bet total with the player's chip colour. GetBetColor maps a chip colour
 * id to a fixed colour. GetDisplayMoneyTargetValue and GetDisplayMoneyColor both switch on
 * CurrDisplayMoneyMode and fall back to 0 or the default colour for a null or departed player.
 * UpdateView feeds the confirmed-bets flag into SetConfirm before the base update, HasConfirmView
 * reports a confirm view, and the sticker hooks do nothing.
 */
using UnityEngine;

public class GUIPlayerViewPortraitRoulette : GUIPlayerViewPortrait
{
    /// <summary>
    /// The orientation defaults to LEFT, so callers that omit it get the same side as the landscape
    /// view.
    /// </summary>
    public static GUIPlayerViewPortraitRoulette Instantiate(UINode _Group, Rect _Rect,
        Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation = PlayerViewOrientation.LEFT)
    {
        var Instance = UITools.CreateObject<GUIPlayerViewPortraitRoulette>(_Group, "PlayerView");
        Instance.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, true);

        return Instance;
    }

    /// <summary>
    /// Takes a plain int so raw colour ids can be passed; any value outside the five enum cases,
    /// negative ones included, returns DefaultColor.
    /// </summary>
    public static Color GetBetColor(int _PlayerColor)
    {
        switch(_PlayerColor)
        {
            case (int) Roulette.BetChipColor.RED:      return new Color(0.9490196f, 0.06666667f, 0.21960784f);
            case (int) Roulette.BetChipColor.GREEN:    return new Color(0.0f, 0.7019608f, 0.0f);
            case (int) Roulette.BetChipColor.BLUE:     return new Color(0.0f, 0.63529414f, 1.0f);
            case (int) Roulette.BetChipColor.ORANGE:   return new Color(1.0f, 0.5647059f, 0.0f);
            case (int) Roulette.BetChipColor.VIOLET:   return new Color(0.8f, 0.0f, 1.0f);
            default:    return GUIPlayerView.DefaultColor;
        }
    }

    protected override bool HasConfirmView
    {
        get { return true; }
    }

    protected override float GiftViewOffs
    {
        get { return ViewRect.center.y; }
    }

    protected override void UpdateView()
    {
        // This direct cast throws for a non-roulette player, unlike the 'as' casts in the money
        // methods below, which fall back instead.
        var RoulettePlayer = (PlayerRoulette) Player;

        // SetConfirm runs before base.UpdateView, so the confirm state is set before the base
        // refresh of this frame.
        SetConfirm(RoulettePlayer.BetsConfirmed);

        base.UpdateView();
    }

    /// <summary>
    /// Each sticker hook in this class is an empty override, so roulette players never show
    /// stickers.
    /// </summary>
    public override void ShowStickerAboveAvatar(StickerInfo _Sticker)
    {
        // Nothing for the roulette
    }

    public override void HideStickerAboveAvatar()
    {
        // Nothing for the roulette
    }

    protected override void CreateStickerBackground()
    {
        // Nothing for the roulette
    }

    protected override void CreateStickerNode()
    {
        // Nothing for the roulette
    }

    protected override void StopSticker()
    {
        // Nothing for the roulette
    }

    /// <summary>
    /// Picks the number the money label moves toward; with mode TotalBet and a PlayerRoulette whose
    /// TotalBet is 150 it returns 150, and for a non-roulette player it returns 0.
    /// </summary>
    protected override double GetDisplayMoneyTargetValue()
    {
        if (Player != null && !Player.Leave)
        {
            switch (CurrDisplayMoneyMode)
            {
                case CurrentDisplayMoneyMode.InGame:
                    return Player.Money;
                case CurrentDisplayMoneyMode.LastWin:
                    return Player.LastWin;
                // TotalBet only exists on PlayerRoulette, hence the 'as' cast with a zero
                // fallback.
                case CurrentDisplayMoneyMode.TotalBet:
                    var RoulettePlayer = Player as PlayerRoulette;
                    return RoulettePlayer != null ? RoulettePlayer.TotalBet : 0.0;
                default:
                    return Player.Money;
            }
        }
        else
            return 0.0;
    }

    /// <summary>
    /// Mirrors the value switch case for case, so each mode's number and colour stay paired:
    /// balance uses the default colour, last win uses WinColor, and the bet total uses the chip
    /// colour.
    /// </summary>
    protected override Color GetDisplayMoneyColor()
    {
        if (Player != null && !Player.Leave)
        {
            switch (CurrDisplayMoneyMode)
            {
                case CurrentDisplayMoneyMode.InGame:
                    return GUIPlayerView.DefaultColor;
                case CurrentDisplayMoneyMode.LastWin:
                    return WinColor;
                case CurrentDisplayMoneyMode.TotalBet:
                    var RoulettePlayer = Player as PlayerRoulette;
                    // The chip colour goes through GetBetColor, so an unknown colour id still
                    // yields DefaultColor.
                    return RoulettePlayer != null ? GetBetColor(RoulettePlayer.ChipColor) : GUIPlayerView.DefaultColor;
                default:
                    return GUIPlayerView.DefaultColor;
            }
        }
        else
            return GUIPlayerView.DefaultColor;
    }
}
