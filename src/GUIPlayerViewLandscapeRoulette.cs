/*
 * Builds the landscape roulette player view, extending the landscape view with an 'opponent is
 * ready' confirm block and switching off every sticker hook. The factory makes the node and runs
 * the base Create with left orientation. CreateView adds a confirm node holding an icon centred on
 * the view's right edge, plus a padded background and a label in the lower third beside the
 * avatar. Each UpdateView shows or hides that node from the player's BetsConfirmed flag, and
 * OnScaleChanged unscales the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UIExt = ExtensionUINode;

public class GUIPlayerViewLandscapeRoulette : GUIPlayerViewLandscape
{
    private UINode m_ConfirmView;
    private UINode m_ConfirmIcon;

    public static GUIPlayerViewLandscapeRoulette Instantiate(UINode _Group, Rect _Rect,
        Table _Table, PlayerBase _Player, bool _ShowOwnPlayer)
    {
        var Instance = UITools.CreateObject<GUIPlayerViewLandscapeRoulette>(_Group, "PlayerViewLandscapeRoulette");
        Instance.Create(_Rect, _Table, _Player, _ShowOwnPlayer, PlayerViewOrientation.LEFT, true);

        return Instance;
    }

    /// <summary>
    /// Spans from the avatar's right edge to the view's right edge across the bottom third of the
    /// view; a 300x90 view with avatar xMax 80 gives (80, 60, 220, 30).
    /// </summary>
    private Rect ConfirmMsgRect
    {
        get
        {
            var View = m_PlayerView.RectInLCS;
            var Avatar = AvatarRect;
            return new Rect(Avatar.xMax, 2.0f * View.height / 3.0f, View.width - Avatar.xMax, View.height / 3.0f);
        }
    }

    protected override float GiftViewOffs
    {
        get { return ViewRect.center.y; }
    }

    protected override void CreateView()
    {
        base.CreateView();

        var View = ViewRect;

        // The node is created with an empty rect because its children carry their own rects;
        // UpdateView toggles the node as a whole.
        m_ConfirmView = UINode.Create(m_PlayerView, "confirm", new Rect(), false);
        
        var IconStyle = (AppConfig.IS_HD) ? UIRender.GetStyle("player_confirm_ready_icon_hd") : UIRender.GetStyle("player_confirm_ready_icon");
        // Half the sprite size is subtracted from the right edge and from the vertical centre, so
        // the icon is centred on the view's right edge.
        var IconRect = new Rect(View.x - IconStyle.SpriteSize.width / 2.0f + View.width, View.center.y - IconStyle.SpriteSize.height / 2.0f, IconStyle.SpriteSize.width, IconStyle.SpriteSize.height);
        m_ConfirmIcon = UIImage.Create(m_ConfirmView, "icon", IconRect, IconStyle, false);

        var BackgroundStyle = UIRender.GetStyle("opponent_ready_bg_hd");
		var BackgroundRect = ConfirmMsgRect;
        // Only the background is shrunk by the style padding, while the label keeps the full
        // message rect.
        UIImage.Create(m_ConfirmView, "bg", BackgroundStyle.Padding.Remove(BackgroundRect), BackgroundStyle, false);
        
        UIText.Create(m_ConfirmView, "label", BackgroundRect, Language.Get("GAME_OPPONENT_IS_READY"), UIRender.GetStyle("game_opponent_name"), false);
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // Skips the toggle when the confirm node is absent; the direct cast throws
        // InvalidCastException if the player is not a PlayerRoulette.
        if(UIExt.IsNotNULL(m_ConfirmView))
            m_ConfirmView.gameObject.SetActive(((PlayerRoulette) Player).BetsConfirmed);
    }

    protected override void OnScaleChanged()
    {
        base.OnScaleChanged();

        // Only the confirm icon gets UnscaleNode after the base rescale; the background and label
        // are left to the base scaling.
        UnscaleNode(m_ConfirmIcon);
    }

    /// <summary>
    /// All five sticker hooks in this class are overridden with empty bodies, so no sticker nodes
    /// are built, shown or stopped.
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
}
