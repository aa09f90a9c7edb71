using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layout-independent player view that keeps the node references created by the base hooks and
/// reuses them in the later update, sticker, money and winner calls.
/// </summary>
public abstract class GUIPlayerViewDefault : GUIPlayerView
{
    private const float SHIFT_ANIM_TIME = 0.3f;

    protected UIPlayerNick m_NameView;
    protected UINode m_GiftView;
    protected UIPlayerGift m_Gift;
    /// <summary>
    /// Set by subclasses to push the gift view outward. UpdateView animates m_GiftViewShiftPhase
    /// toward 1 while this is true and back toward 0 while it is false.
    /// </summary>
    protected bool m_ShiftGiftView              = false;
    protected bool m_EnableGiftButton;
    /// <summary>
    /// Runs from 0, meaning centred on the panel edge, to 1, meaning pushed out by half the gift
    /// width. Only UpdateView changes it.
    /// </summary>
    private   float  m_GiftViewShiftPhase       = 0;

    protected UINode m_Sticker;
    protected UINode m_StickerBackground;

    UITreeLoader m_StickerLoader;
    Coroutine    m_StickerCoroutine;

    protected UIText m_MoneyView;
    private UILabel m_MoneyWinView;

    protected UINode m_ContentNode;
    protected UINode m_FriendStar;

    private UISplineProgress m_Progress;

    protected UIWinnerFrame m_Winner;

    /// <summary>
    /// Vertical centre of the gift view in view coordinates. GiftViewRect subtracts half of the
    /// 92-unit gift size from it.
    /// </summary>
    protected abstract float GiftViewOffs { get; }

    public PlayerViewOrientation Orientation { get; protected set; }

    public override UINode GiftView { get { return m_GiftView; } }

    protected Rect GiftViewRect
    {
        get
        {
            // The 92x92 gift box is centred on the left edge (x = -46) or the right edge (xMax -
            // 46) and slides outward by up to 46 units. For example, a phase of 0.5 gives a shift
            // of 23, so a left-oriented gift starts at x = -69.
            float shift = Mathf.Clamp01(m_GiftViewShiftPhase) * 92f * 0.5f;
            return Orientation == PlayerViewOrientation.LEFT ? new Rect(-46f - shift, GiftViewOffs - 46f, 92f, 92f) : new Rect(ViewRect.xMax - 46f + shift, GiftViewOffs - 46f, 92f, 92f);
        }
    }

    protected abstract Rect MoneyRect { get; }
    protected abstract Rect NameRect  { get; }
    protected abstract Rect AvatarRect { get; }
    protected virtual UIStyle MoneyStyle { get { return UIRender.GetStyle("game_opponent_amount"); } }
    protected virtual UINode MoneyDiffAnimationRoot { get { return m_PlayerView; } }
    public virtual Vector2 StartWinMoneyPosition { get { return AvatarRect.center; } }
    public virtual Vector2 EndWinMoneyPosition { get { return MoneyRect.center; } }
    protected virtual UIStyle NameStyle { get { return UIRender.GetStyle("game_opponent_name"); } }
    protected virtual Rect StickerRect { get { return this.AvatarRect; } }
    protected virtual UIStyle BackgroundStyle { get { return UIStyle.none; } }

    /// <summary>
    /// Orientation and the gift-button flag are assigned before base.Create, so CreateGift can read
    /// them if base.Create builds the gift.
    /// </summary>
    protected virtual void Create(Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton = true)
    {
        this.Orientation = _Orientation;
        this.m_EnableGiftButton = _EnableGiftButton;
        base.Create(_Rect, _Table, _Player, _ShowOwnPlayer);
    }

    public void UpdateOrientation(PlayerViewOrientation _Orientation)
    {
        this.Orientation = _Orientation;
        // CreateGift skips tutorial players, which leaves m_GiftView and m_Gift null for them.
        if (this.m_GiftView.IsNotNULL() && this.m_Gift.IsNotNULL())
        {
            this.m_GiftView.Rect = this.GiftViewRect;
            // The gift graphic is mirrored only for RIGHT orientation, which matches the
            // right-edge placement in GiftViewRect.
            this.m_Gift.Flip = this.Orientation == PlayerViewOrientation.RIGHT;
        }
    }

    public override void ShowStickerAboveAvatar(StickerInfo _StickerInfo)
    {
        // The loader and coroutine are passed by ref so the shared helper can store them in these
        // fields. The callback clears m_StickerCoroutine when the sticker routine finishes.
        this.ShowStickerAboveAvatar(m_Sticker, m_StickerBackground, _StickerInfo, () => { m_StickerCoroutine = null; }, ref this.m_StickerLoader, ref this.m_StickerCoroutine);
    }
    public override void HideStickerAboveAvatar()
    {
        this.HideStickerAboveAvatar(m_Sticker, m_StickerBackground, this.m_StickerLoader, ref this.m_StickerCoroutine);
    }

    public override void ShowMoneyChanged(double _Diff)
    {
        base.ShowMoneyChanged(_Diff);
        // m_MoneyWinView is passed by ref so the helper can set the label that UpdateMoneyChanged
        // later moves from StartWinMoneyPosition to EndWinMoneyPosition.
        this.ShowMoneyChanged(this.MoneyDiffAnimationRoot, _Diff, this.StartWinMoneyPosition, ref this.m_MoneyWinView);
    }

    /// <summary>
    /// m_Winner exists only after a subclass's CreateWinnerEffect has run, so both winner calls do
    /// nothing without it.
    /// </summary>
    public override void EnableWinnerEffect(float _ShowTime = -1)
    {
        if(this.m_Winner.IsNotNULL())
        {
            this.m_Winner.StartAnimation(_ShowTime);
        }
    }
    public override void EndWinnerEffectWithFade()
    {
        if (this.m_Winner.IsNotNULL())
        {
            this.m_Winner.EndAnimationWithFade();
        }
    }

    /// <summary>
    /// Depends on m_ContentNode, so it must run after CreateContentNode.
    /// GUIPlayerViewPortraitSimple calls it right after the base content node is built.
    /// </summary>
    protected void CreateProgress()
    {
        this.m_Progress = this.CreateProgress(this.m_ContentNode, this.ViewRect, 6f);
    }
    protected override void CreateBackground()
    {
        this.CreateBackground(this.m_PlayerView, this.ViewRect, this.BackgroundStyle);
    }
    protected override void CreateAvatar()
    {
        this.CreateAvatar(this.m_PlayerView, this.AvatarRect);
    }
    protected override void CreateName()
    {
        this.m_NameView = this.CreateName(this.m_PlayerView, this.NameRect, this.NameStyle);
    }
    protected override void CreateMoney()
    {
        this.m_MoneyView = this.CreateMoneyView(this.m_PlayerView, this.MoneyRect, this.MoneyStyle);
    }
    protected override void CreateContentNode()
    {
        this.m_ContentNode = this.CreateContentNode(this.m_PlayerView, this.ViewRect);
    }
    protected override void CreateStickerBackground()
    {
        this.m_StickerBackground = this.CreateStickerBackground(this.m_PlayerView, this.AvatarRect);
    }
    protected override void CreateFriendStar()
    {
        this.m_FriendStar = this.CreateFriendStar(this.m_PlayerView);
    }
    protected override void CreateProfileButton()
    {
        this.CreateProfileButton(this.m_PlayerView);
    }
    /// <summary>
    /// Tutorial players get no gift view. m_GiftView and m_Gift stay null for them, and the later
    /// users of these fields either null-check them or pass them on.
    /// </summary>
    protected override void CreateGift()
    {
        if (Player.Type == PlayerType.Tutorial)
        {
            return;
        }
        this.m_GiftView = UINode.Create(m_PlayerView, "gift_view", this.GiftViewRect, true);
        this.m_Gift = this.CreateGift(this.m_GiftView, this.Orientation, this.m_EnableGiftButton);
    }
    protected override void CreateStickerNode()
    {
        this.m_Sticker = this.CreateStickerNode(this.m_PlayerView, this.StickerRect);
    }
    protected override void StopSticker()
    {
        this.StopStickerRoutine(this.m_StickerLoader, ref this.m_StickerCoroutine);
    }
    protected override void UpdateMoneyView()
    {
        this.UpdateMoneyView(this.m_MoneyView);
    }
    protected override bool UpdateMoneyChanged()
    {
        return this.UpdateMoneyChanged(this.m_MoneyWinView, this.StartWinMoneyPosition, this.EndWinMoneyPosition);
    }
    /// <summary>
    /// Moves the shift phase toward its target by deltaTime / 0.3 each frame and reassigns the gift
    /// rect only while it is moving. At 60 fps a frame adds about 0.056, so a full slide takes
    /// about 18 frames.
    /// </summary>
    protected override void UpdateView()
    {
        base.UpdateView();
        if (this.GiftView.IsNotNULL())
        {
            if (this.m_ShiftGiftView && this.m_GiftViewShiftPhase < 1f)
            {
                this.m_GiftViewShiftPhase = Mathf.Clamp01(this.m_GiftViewShiftPhase + Time.deltaTime / SHIFT_ANIM_TIME);
                this.GiftView.Rect = this.GiftViewRect;
            }
            else if(!this.m_ShiftGiftView && this.m_GiftViewShiftPhase > 0f)
            {
                this.m_GiftViewShiftPhase = Mathf.Clamp01(this.m_GiftViewShiftPhase - Time.deltaTime / SHIFT_ANIM_TIME);
                this.GiftView.Rect = this.GiftViewRect;
            }
        }

        this.UpdateProgress(this.m_Progress);
    }

    /// <summary>
    /// Removes the scaling from the gift node, so the gift keeps its size when the panel is scaled.
    /// </summary>
    protected override void OnScaleChanged()
    {
        this.UnscaleNode(this.m_GiftView);
    }
    /// <summary>
    /// Shows the friend star only while the player's info marks them as a friend.
    /// </summary>
    protected override void OnUpdateFriends()
    {
        if (this.m_FriendStar.IsNotNULL())
        {
            this.m_FriendStar.gameObject.SetActive(this.Player.Info.IsFriend);
        }
    }
}
/// <summary>
/// Horizontal layout: a square avatar offset from the left edge, with name and money rows to its
/// right.
/// </summary>
public abstract class GUIPlayerViewLandscape : GUIPlayerViewDefault
{
    public const float DEFAULT_WIDTH  = 220f;
    public const float DEFAULT_HEIGHT = 80f;
    public const float DEFAULT_AVATAR_OFFSET = 20f;

    protected override Rect NameRect
    {
        get 
        {
            Rect avatarRect = this.AvatarRect;
            // The name fills the top third of the height, from the avatar's right edge to the full
            // width. At 220x80 the avatar is (20,0,80,80) and the name is (100,0,120,26.7).
            return new Rect(avatarRect.xMax, 0, this.RectInLCS.width - avatarRect.xMax, this.RectInLCS.height/3f);
        }
    }
    protected override Rect AvatarRect
    {
        get
        {
            // The avatar is a square whose side equals the view height, so it widens when the
            // height grows.
            return new Rect(DEFAULT_AVATAR_OFFSET, 0, this.RectInLCS.height, this.RectInLCS.height);
        }
    }
    protected override Rect MoneyRect
    {
        get
        {
            Rect avatarRect = this.AvatarRect;
            // The money row sits directly below the name row with the same width and the same
            // third of the height, so at 220x80 it is (100,26.7,120,26.7).
            return new Rect(avatarRect.xMax, NameRect.yMax, this.RectInLCS.width - avatarRect.xMax, this.RectInLCS.height/3f);
        }
    }
    protected override UIStyle BackgroundStyle
    {
        get
        {
            return UIRender.GetStyle("game_opponent_area_landscape_hd");
        }
    }

    protected override void CreateWinnerEffect()
    {
        this.m_Winner = UIWinnerFrame.Create(m_PlayerView, "winner_effect", m_PlayerView.RectInLCS, UIRender.GetStyle("game_opponent_winner_landscape"));
    }
}
/// <summary>
/// Vertical layout: a full-width avatar band centred vertically, with the name in the gap above it
/// and the money in the gap below. All sizes scale with width / DEFAULT_WIDTH.
/// </summary>
public abstract class GUIPlayerViewPortrait : GUIPlayerViewDefault
{
    public const float DEFAULT_WIDTH  = 120f;
    public const float DEFAULT_HEIGHT = 168f;
    public const float DEFAULT_AVATAR_OFFSET = 24f;

    protected override Rect NameRect
    {
        get 
        {
            // The name takes half of the height left over by the avatar. At 120x168 the avatar is
            // 120 tall, so the name is (0,0,120,24).
            return new Rect(0, 0, this.RectInLCS.width, 0.5f*(this.RectInLCS.height - this.AvatarRect.height));
        }
    }
    protected override Rect AvatarRect
    {
        get
        {
            // size is the larger of the width and the height minus both scaled offsets. At 120x168
            // the scale is 1 and the offset is 24, so size = max(120,120) = 120 and the avatar is
            // (0,24,120,120). At 120x200 the size becomes 152 and the avatar is no longer square.
            float size = Mathf.Max(this.RectInLCS.width, this.RectInLCS.height - 2f * this.ScaledAvatarOffset);
            return new Rect(0, 0.5f*(this.RectInLCS.height-size), this.RectInLCS.width, size);
        }
    }
    protected override Rect MoneyRect
    {
        get
        {
            return new Rect(0, AvatarRect.yMax, this.RectInLCS.width, 0.5f*(this.RectInLCS.height - this.AvatarRect.height));
        }
    }
    protected override UIStyle BackgroundStyle
    {
        get
        {
            return UIRender.GetStyle("game_opponent_area");
        }
    }

    /// <summary>
    /// Scale compares the current width with the 120-unit default. It drives both the avatar offset
    /// and the position of the confirm label.
    /// </summary>
    protected float Scale { get { return this.RectInLCS.width /DEFAULT_WIDTH; } }
    protected float ScaledAvatarOffset { get { return this.Scale * DEFAULT_AVATAR_OFFSET; } }

    UINode m_ConfirmView;
    UINode m_ConfirmIcon;

    private bool m_Confirmed = false;

    protected abstract bool HasConfirmView { get; }
    protected virtual  bool HasConfirmIcon { get { return true; } }

    /// <summary>
    /// Shows or hides the "ready" view. Without a confirm view, meaning HasConfirmView was false,
    /// this does nothing.
    /// </summary>
    public virtual void SetConfirm(bool _Enable)
    {
        if(this.m_ConfirmView.IsNotNULL())
        {
            this.m_ConfirmView.gameObject.SetActive(_Enable);
        }
    }

    protected override void CreateView()
    {
        base.CreateView();
        if(this.HasConfirmView)
        {
            this.m_ConfirmView = this.CreateConfirmView(this.m_PlayerView);
            // The icon is created inside the confirm view's group rather than directly under
            // m_PlayerView.
            if(this.HasConfirmIcon)
            {
                this.m_ConfirmIcon = this.CreateConfirmIcon(this.m_ConfirmView);
            }
        }
    }
    protected override void OnScaleChanged()
    {
        base.OnScaleChanged();
        if (m_ConfirmIcon.IsNotNULL())
        {
            this.UnscaleNode(m_ConfirmIcon);
        }
    }

    /// <summary>
    /// Centres the icon on the right edge of the view, half outside it, and centres it vertically.
    /// The sprite's own size comes from the HD or non-HD style.
    /// </summary>
    protected virtual UINode CreateConfirmIcon(UINode _Group)
    {
        Rect rect = this.ViewRect;

        UIStyle style = AppConfig.IS_HD ? UIRender.GetStyle("player_confirm_ready_icon_hd") : UIRender.GetStyle("player_confirm_ready_icon");
        Rect iconRect = new Rect(rect.x - 0.5f*style.SpriteSize.width + rect.width, rect.center.y - 0.5f * style.SpriteSize.height, style.SpriteSize.width, style.SpriteSize.height);
       return UIImage.Create(_Group, "icon", iconRect , style);
    }
    protected virtual UINode CreateConfirmView(UINode _Group)
    {
        Rect rect = this.ViewRect;
        
        // A zero-sized container that groups the label background and the text.
        UINode view = UINode.Create(_Group, "confirm", new Rect(0, 0, 0, 0),false);

        UIStyle bgStyle = AppConfig.IS_HD ? UIRender.GetStyle("opponent_ready_bg_hd") : UIRender.GetStyle("opponent_ready_bg");
        // The label is 28 units tall and sits Scale*57 above the bottom of the view. At a 120x168
        // view starting at y 0, it starts at y = 111. In HD it is moved down 2 units and widened
        // by 3 units on each side.
        Rect labelRect = new Rect(rect.x, rect.yMax - this.Scale*57f, rect.width, 28f);
        if(AppConfig.IS_HD)
        {
            labelRect.y     += 2f;
            labelRect.xMin  -= 3f;
            labelRect.xMax  += 3f;
        }
        // Create Label BG 
        UIImage.Create(view, "bg", bgStyle.Padding.Remove(labelRect), bgStyle);
        // Create Label
        UIText.Create(view, "label", labelRect, Language.Get("GAME_OPPONENT_IS_READY"), AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_name_hd") : UIRender.GetStyle("game_opponent_name"));

        return view;
    }

    protected override void CreateWinnerEffect()
    {
        this.m_Winner = UIWinnerFrame.Create(m_PlayerView, "winner_effect", m_PlayerView.RectInLCS, UIRender.GetStyle("game_opponent_winner"));
    }
}
/// <summary>
/// Portrait view with a ready label but no ready icon, and with a progress bar.
/// </summary>
public class GUIPlayerViewPortraitSimple : GUIPlayerViewPortrait
{
    public static GUIPlayerViewPortraitSimple Instantiate(UINode _Group, Rect _Rect, Table _Table, PlayerBase _Player, PlayerViewOrientation _Orientation)
    {
        GUIPlayerViewPortraitSimple view = UITools.CreateObject<GUIPlayerViewPortraitSimple>(_Group, "PlayerView");
        // Always shows the own player and enables the gift button.
        view.Create(_Rect, _Table, _Player, true, _Orientation, true);
        return view;
    }

    protected override bool HasConfirmView { get { return true; } }
    protected override bool HasConfirmIcon { get { return false; } }
    /// <summary>
    /// In HD the gift is centred vertically on the view. Otherwise it sits 36% down, which is 60.5
    /// for a view 168 units tall starting at 0.
    /// </summary>
    protected override float GiftViewOffs { get { return AppConfig.IS_HD ? this.ViewRect.center.y : this.ViewRect.yMin + this.ViewRect.height * 0.36f; } }

    /// <summary>
    /// The progress bar needs m_ContentNode, so it is created only after the base content node
    /// exists.
    /// </summary>
    protected override void CreateContentNode()
    {
        base.CreateContentNode();
        this.CreateProgress();
    }
}
