/*
 * Builds the main-menu profile panel: a localized label by the frame, a full-size button, an
 * optional VIP skin toggle on the right edge, and a profile summary filling the remaining width.
 * CreateVipSkinToggle returns the width it takes, which is zero when VIP support is off, and
 * CreatePlayerProfile subtracts that width from the avatar area. While enabled, the panel
 * subscribes to the VIP manager's events so that UpdateVipButton keeps the toggle's visibility,
 * state and hover alpha in step with the VIP settings. Disabling unsubscribes.
 */
using System;
using UnityEngine;

public class UIMenuProfile : UINode
{
	#region Fields

	private UINode						m_VipNode;
	private UIButton					m_VipButton;

	#endregion Fields

	#region Methods

	public static UIMenuProfile Create( UINode _Group, string _ID, Rect _Rect, Action _ButtonDelegate )
	{
		UIMenuProfile obj = UITools.CreateObject<UIMenuProfile>( _Group, _ID );
		obj.Create( _Rect, _ButtonDelegate );
		return obj;
	}

	public void Create( Rect _Rect, Action _ButtonDelegate )
	{
		base.Create( _Rect );

		// The label rect is derived from the frame: y moved by -28, width grown by 14, height
		// fixed at 25.
		Rect labelRect = RectInLCS;
		labelRect.y -= 28;
		labelRect.width	+= 14;
		labelRect.height		= 25;

		UIText.Create( this, "label", labelRect, Language.Get( "MAIN_PROFILE" ), ( AppConfig.IS_HD ) ? UIRender.GetStyle( "frame_name_label_hd" ) : UIRender.GetStyle( "frame_name_label" ) );
        UIImage.Create(this, "frame", RectInLCS, UIRender.GetStyle("frame"));
        // Grows the frame rect by 2 on the left and 1 at top and bottom, leaving the right edge
        // unchanged.
        Rect buttonRect = new RectOffset( 2, 0, 1, 1 ).Add( RectInLCS );

		UIButton.Create( this, "button", buttonRect, string.Empty, UIRender.GetStyle( "menu_profile_button" ), _ButtonDelegate, UIButtonHoverModificator.AppearingEffect );

        // The width returned here is reserved on the right so the profile summary does not cover
        // the toggle.
        float margin = CreateVipSkinToggle();

        CreatePlayerProfile( margin );
    }

    private float CreateVipSkinToggle() {
        if (!AppConfig.SUPPORT_VIP)
            return 0.0f;

        // The toggle is anchored to the right edge and then shrunk by the padding, e.g. non-HD 56
        // wide minus 6 and 6 leaves 44.
        float width = AppConfig.IS_HD ? 46 : 56;
        Rect rect = new Rect(RectInLCS.width - width, 0, width, RectInLCS.height);
        rect = (AppConfig.IS_HD ? new RectOffset(2, 4, 4, 6) : new RectOffset(6, 6, 8, 10)).Remove(rect);
        m_VipNode = UINode.Create(this, "toggle_vip_skin_node", rect);

        UIImage.Create(m_VipNode, "vip_skin_toggle_frame", m_VipNode.RectInLCS, UIStyleStateType.Normal, true, UIRender.GetStyle("vip_skin_toggle_frame"), true, false).IgnoreEvents = true;

        Rect frameRect = AppConfig.IS_HD ? new Rect(5, 28, 30, 30) : new Rect(7, 38, 30, 30);

        UIImage background = UIImage.Create(m_VipNode, "vip_skin_toggle_background", frameRect, UIRender.GetStyle("vip_skin_toggle_background_main"));
        background.IgnoreEvents = true;

        UIStyle style = new UIStyle( UIRender.GetStyle( "vip_skin_toggle" ) );
        // Hover alpha is half the normal alpha while the VIP skin is on and half the active alpha
        // while it is off, e.g. an alpha of 1.0 gives 0.5.
        style.StateHover.ColorMask.a = VipManager.instance.VipSkinEnabled ? style.StateNormal.ColorMask.a * 0.5f : style.StateActive.ColorMask.a * 0.5f;
        // Shifts content vertically by the frame's bottom edge minus half of toggle height plus
        // frame height.
        style.ContentOffset += new Vector2( 0, frameRect.yMax - ( rect.height + frameRect.height ) * 0.5f );

        UIText.Create(m_VipNode, "vip_skin_toggle_text", m_VipNode.RectInLCS,
                      Language.Get("MAIN_FLOATING_VIP"), 
                      AppConfig.IS_HD ? UIRender.GetStyle("vip_skin_toggle_text_hd") : UIRender.GetStyle("vip_skin_toggle_text")).IgnoreEvents = true;

        // Starts Normal when the VIP skin is on and Disabled when it is off; a click calls
        // SwitchVipSkin(true).
        m_VipButton = UIButton.Create(m_VipNode, "vip_skin_toggle", m_VipNode.RectInLCS, "", style,
                                      VipManager.instance.VipSkinEnabled ? UIStyleStateType.Normal : UIStyleStateType.Disabled,
                                      delegate {
                                          GameManager.instance.SwitchVipSkin(true);
                                      },
        UIButtonHoverModificator.DarkeningEffect);
        // Applies visibility and the current state right after creation.
        UpdateVipButton();

        return width;
    }


	private void CreatePlayerProfile( float _ToggleVipSkinWidth )
	{
        PlayerInfo info = Account.instance.Info;
        if ( info != null )
		{
			// The avatar area is narrowed by the toggle width and marked to ignore events.
			UINode avatarNode = UINode.Create( this, "main_profile_avatar_node", new Rect( 0.0f, 0.0f, RectInLCS.width - _ToggleVipSkinWidth, RectInLCS.height ) );
			avatarNode.IgnoreEvents = true;

			UIPlayerProfileLite.Create( avatarNode, "data", avatarNode.RectInLCS, info, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Coins );
		}
	}

	/// <summary>
	/// Does nothing before the toggle exists, e.g. when VIP support is off. Otherwise it reapplies
	/// the same hover-alpha rule used at creation.
	/// </summary>
	private void UpdateVipButton()
	{
		if ( m_VipNode.IsNotNULL() )
		{
			m_VipNode.gameObject.SetActive( VipManager.instance.VipEnabled );
			if ( m_VipButton.IsNotNULL() )
			{
				m_VipButton.State					= VipManager.instance.VipSkinEnabled ? UIStyleStateType.Normal : UIStyleStateType.Disabled;
				UIStyle style						= m_VipButton.Style;
				style.StateHover.ColorMask.a		= VipManager.instance.VipSkinEnabled ? style.StateNormal.ColorMask.a * 0.5f : style.StateActive.ColorMask.a * 0.5f;
			}
		}
	}

	/// <summary>
	/// Subscribes on enable and refreshes at once, because the VIP state may have changed while the
	/// panel was disabled.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		VipManager.instance.OnVipEnable += UpdateVipButton;
		VipManager.instance.OnVipSkinEnable += UpdateVipButton;
		UpdateVipButton();
	}

	/// <summary>
	/// Unsubscribes to match DoEnable, so a disabled panel receives no VIP updates.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		VipManager.instance.OnVipEnable -= UpdateVipButton;
		VipManager.instance.OnVipSkinEnable -= UpdateVipButton;
	}

	#endregion Methods
}
