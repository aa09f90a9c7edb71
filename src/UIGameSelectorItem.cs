/*
 * Base for game selector rows. It holds the game ID and derives from it the icon, logo, title text
 * and title colour that subclasses display. Icon and logo styles come from fixed switch tables
 * that pick an HD or non-HD style name. Games without an entry get UIStyle.none, which callers
 * check before building an image. The node subscribes to the VIP skin event when awake,
 * unsubscribes when destroyed, and forwards the event to the virtual OnVIPChanged.
 */
using UnityEngine;

public class UIGameSelectorItem : UINode
{
	protected GameID m_GameID;

	protected float IconHOffset
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 4 : 2);
		}
	}

	/// <summary>
	/// Hidden only on non-HD rows narrower than 332 px; HD rows always show the burger.
	/// </summary>
	protected bool HideBurger
	{
		get
		{
			return !AppConfig.IS_HD && this.RectInLCS.width < 332f;
		}
	}

	/// <summary>
	/// Active styles are the "selected" sprites and inactive styles the "select" ones.
	/// </summary>
	protected UIStyle ActiveIconStyle
	{
		get
		{
			return this.GetGameIconStyle(this.m_GameID, true);
		}
	}

	protected UIStyle InactiveIconStyle
	{
		get
		{
			return this.GetGameIconStyle(this.m_GameID, false);
		}
	}

	/// <summary>
	/// Always the active icon of AppConfig.DEFAULT_GAME_ID, whatever m_GameID holds.
	/// </summary>
	protected UIStyle DefaultIconStyle
	{
		get
		{
			return this.GetGameIconStyle(AppConfig.DEFAULT_GAME_ID, true);
		}
	}

	protected UIStyle LogoStyle
	{
		get
		{
			return this.GetGameLogoStyle(this.m_GameID);
		}
	}

	protected string TitleText
	{
		get
		{
			// Uses the account title in upper case. An empty title falls back to the enum name, so
			// GameID.POKER shows "POKER".
			string text = Account.instance.GetTitleByGameID(this.m_GameID).ToUpperInvariant();
			if (string.IsNullOrEmpty(text))
			{
				text = this.m_GameID.ToString().ToUpperInvariant();
			}
			return text;
		}
	}

	public Color DefaultTitleColor
	{
		get
		{
			// Light blue (RGB 40/235/255) without the VIP skin and opaque white with it. It is
			// computed on each read, so a skin change needs OnVIPChanged to repaint text that
			// already exists.
			return (!VipManager.instance.VipSkinEnabled) ? new Color32(40, 235, byte.MaxValue, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Paired with the removal in DoDestroy so that skin changes stop reaching a destroyed
		// node.
		VipManager.instance.OnVipSkinEnable += this.OnVIPChanged;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		VipManager.instance.OnVipSkinEnable -= this.OnVIPChanged;
	}

	/// <summary>
	/// Empty hook that subclasses override to repaint when the VIP skin changes.
	/// </summary>
	protected virtual void OnVIPChanged()
	{
	}

	private UIStyle GetGameIconStyle(GameID _GameID, bool _Active)
	{
		// Eight games have icons; any other ID yields UIStyle.none.
		switch (_GameID)
		{
		case GameID.POKER:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_poker_icon_select") : UIRender.GetStyle("casino_poker_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_poker_icon_selected") : UIRender.GetStyle("casino_poker_icon_selected_hd"));
		case GameID.OMAHA:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_omaha_icon_select") : UIRender.GetStyle("casino_omaha_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_omaha_icon_selected") : UIRender.GetStyle("casino_omaha_icon_selected_hd"));
		case GameID.BLACKJACK:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_blackjack_icon_select") : UIRender.GetStyle("casino_blackjack_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_blackjack_icon_selected") : UIRender.GetStyle("casino_blackjack_icon_selected_hd"));
		case GameID.ROULETTE:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_roulette_icon_select") : UIRender.GetStyle("casino_roulette_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_roulette_icon_selected") : UIRender.GetStyle("casino_roulette_icon_selected_hd"));
		case GameID.BACCARAT:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_baccarat_icon_select") : UIRender.GetStyle("casino_baccarat_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_baccarat_icon_selected") : UIRender.GetStyle("casino_baccarat_icon_selected_hd"));
		case GameID.TCPOKER:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_tcpoker_icon_select") : UIRender.GetStyle("casino_tcpoker_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_tcpoker_icon_selected") : UIRender.GetStyle("casino_tcpoker_icon_selected_hd"));
		case GameID.SBPOKER:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_sbpoker_icon_select") : UIRender.GetStyle("casino_sbpoker_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_sbpoker_icon_selected") : UIRender.GetStyle("casino_sbpoker_icon_selected_hd"));
		case GameID.SLOTS:
			return (!_Active) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_slots_icon_select") : UIRender.GetStyle("casino_slots_icon_select_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("casino_slots_icon_selected") : UIRender.GetStyle("casino_slots_icon_selected_hd"));
		default:
			return UIStyle.none;
		}
	}

	private UIStyle GetGameLogoStyle(GameID _GameID)
	{
		// Only five games have logos. TCPOKER, SBPOKER and SLOTS get an icon but no logo, so their
		// header is built without a logo image.
		switch (_GameID)
		{
		case GameID.POKER:
			return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_title_poker") : UIRender.GetStyle("casino_title_poker_hd");
		case GameID.OMAHA:
			return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_title_omaha") : UIRender.GetStyle("casino_title_omaha_hd");
		case GameID.BLACKJACK:
			return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_title_blackjack") : UIRender.GetStyle("casino_title_blackjack_hd");
		case GameID.ROULETTE:
			return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_title_roulette") : UIRender.GetStyle("casino_title_roulette_hd");
		case GameID.BACCARAT:
			return (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_title_baccarat") : UIRender.GetStyle("casino_title_baccarat_hd");
		default:
			return UIStyle.none;
		}
	}
}
