/*
 * Builds the tab shown just below a game list: a button sized from its style's sprite that holds
 * two overlapping texts, "close" and "select game", which cross-fade as Phase changes. Position
 * moves the tab vertically by writing Offset.y. The VIP skin event handler is subscribed in
 * DoEnable and removed in DoDestroy, and it swaps the style of both texts.
 */
using UnityEngine;

public class UIGameSelectorThumb : UIButton
{
    public static UIGameSelectorThumb Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIGameSelectorThumb _Node = UITools.CreateObject<UIGameSelectorThumb>(_Group, _ID);
        _Node.Create(_Rect);
        return _Node;
    }

    public float Phase
    {
        get
        {
            return this.m_Phase;
        }
        set
        {
            // Only inputs between 0.4 and 0.6 produce a cross-fade. An input of 0.5 maps to 0.5,
            // anything at or below 0.4 maps to 0, and anything at or above 0.6 maps to 1.
            float _Phase = Mathf.Clamp01((value - 0.4f) / 0.2f);
            // When the clamped phase has not changed, the alpha writes are skipped.
            if (Mathf.Approximately(_Phase, this.m_Phase))
            {
                return;
            }
            this.m_Phase = _Phase;
            // The color attributes are null until Create runs.
            if (this.m_ActiveColor != null)
            {
                this.m_ActiveColor.Alpha = this.m_Phase;
            }
            if (this.m_InactiveColor != null)
            {
                this.m_InactiveColor.Alpha = 1f - this.m_Phase;
            }
        }
    }

    public float Position
    {
        get
        {
            return this.Offset.y;
        }
        set
        {
            this.Offset = this.Offset.SetY(value);
        }
    }

    private UIStyle ThumbStyle
    {
        get
        {
            if (AppConfig.IS_HD)
            {
                return (!VipManager.instance.VipSkinEnabled) ? UIRender.GetStyle("casino_game_list_close_hd") : UIRender.GetStyle("casino_game_list_close_hd_vip");
            }
            return (!VipManager.instance.VipSkinEnabled) ? UIRender.GetStyle("casino_game_list_close") : UIRender.GetStyle("casino_game_list_close_vip");
        }
    }

    public override void Create(Rect _Rect)
    {
        UIStyle thumbStyle = this.ThumbStyle;
        UISize _ThumbSize = thumbStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        // Centers the tab horizontally on _Rect and places it just under _Rect's bottom edge, 2
        // units below on non-HD and 1 on HD. A _Rect center x of 200 with a sprite width of 80
        // gives x = 160.
        Rect _ThumbRect = new Rect(_Rect.center.x - _ThumbSize.width / 2f, _Rect.yMax + (float)((!AppConfig.IS_HD) ? 2 : 1), _ThumbSize.width, _ThumbSize.height);
        this.Create(_ThumbRect, null, string.Empty, null, UIStyleStateType.Normal, true, thumbStyle, null, KeyCode.None, null);
        // Widens the touch area with 15-unit offsets around the sprite.
        this.TouchOffset = new RectOffs(-15f, 15f, -15f, 15f);
        this.m_Active = UIText.Create(this, "active", this.RectInLCS, Language.Get("DIALOG_CHIPS_CLOSE").ToUpperInvariant(), thumbStyle, false, default(int?));
        this.m_Active.IgnoreEvents = true;
        this.m_Active.EnableAttribute(this.m_ActiveColor = new UIAttributeColor(this.m_Active));
        // The close text starts invisible to match m_Phase 0. The Phase setter would skip a first
        // value that maps to 0, so this initial alpha has to be set here.
        this.m_ActiveColor.Alpha = 0f;
        this.m_Inactive = UIText.Create(this, "active", this.RectInLCS, Language.Get("GAME_SELECTOR_SELECT_GAME").ToUpperInvariant(), thumbStyle, false, default(int?));
        this.m_Inactive.IgnoreEvents = true;
        this.m_Inactive.EnableAttribute(this.m_InactiveColor = new UIAttributeColor(this.m_Inactive));
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        VipManager.instance.OnVipSkinEnable += OnVIPChanged;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        VipManager.instance.OnVipSkinEnable -= OnVIPChanged;
    }

    private void OnVIPChanged()
    {
        UIStyle _Style = this.ThumbStyle;
        this.m_Active.TextStyle = _Style;
        this.m_Inactive.TextStyle = _Style;
    }

    private float m_Phase;

    private UIText m_Active;

    private UIText m_Inactive;

    private UIAttributeColor m_ActiveColor;

    private UIAttributeColor m_InactiveColor;
}
