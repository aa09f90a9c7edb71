/*
 * Builds the header bar for the current game. It holds a background button that runs the given
 * action, decorative images, an optional game icon and a hidden default icon on the left, an
 * optional burger on the right, and the logo and title centred between them. Create derives one
 * side inset from the icon and the burger and removes it from both sides. The public properties
 * let a caller move, scale and fade these parts afterwards, and they do nothing for parts that
 * were not built. A VIP skin change resets the title colour.
 */
using System;
using UnityEngine;

public class UIGameSelectorHeader : UIGameSelectorItem
{
	private bool m_HideIcon;

	private UIImage m_Icon;

	private UIImage m_Logo;

	private UINode m_DefaultIconPivot;

	private UIImage m_DefaultIcon;

	private UINode m_TitlePivot;

	private UIText m_Title;

	private UIAttributeColor m_TitleColor;

	private UIGameSelectorBurger m_Burger;

	public static UIGameSelectorHeader Create(UINode _Group, string _ID, Rect _Rect, GameID _GameID, bool _HideIcon, float _IconOffset, Action _Action = null)
	{
		UIGameSelectorHeader uilogin = UITools.CreateObject<UIGameSelectorHeader>(_Group, _ID);
		uilogin.Create(_Rect, _GameID, _HideIcon, _IconOffset, _Action);
		return uilogin;
	}

	public GameID GameID
	{
		set
		{
			// Equal IDs return early. Only the parts built in Create are restyled; no part is
			// added or removed here.
			if (value == this.m_GameID)
			{
				return;
			}
			this.m_GameID = value;
			if (this.m_Logo.IsNotNULL())
			{
				this.m_Logo.ImageStyle = this.LogoStyle;
			}
			if (this.m_Icon.IsNotNULL())
			{
				this.m_Icon.ImageStyle = this.ActiveIconStyle;
			}
			if (this.m_Title.IsNotNULL())
			{
				this.m_Title.Text = this.TitleText;
			}
		}
	}

	/// <summary>
	/// Reads and writes only the y component of the logo's Offset, and reads 0 when no logo was
	/// built.
	/// </summary>
	public float LogoOffset
	{
		get
		{
			return (!this.m_Logo.IsNotNULL()) ? 0f : this.m_Logo.Offset.y;
		}
		set
		{
			if (this.m_Logo.IsNotNULL())
			{
				Vector2 offset = this.m_Logo.Offset;
				offset.y = value;
				this.m_Logo.Offset = offset;
			}
		}
	}

	public float LogoHeight
	{
		get
		{
			return (!this.m_Logo.IsNotNULL()) ? 0f : this.m_Logo.RectInLCS.height;
		}
		set
		{
			if (this.m_Logo.IsNotNULL())
			{
				Rect rectInLCS = this.m_Logo.RectInLCS;
				rectInLCS.height = value;
				this.m_Logo.RectInLCS = rectInLCS;
			}
		}
	}

	public float IconOffset
	{
		set
		{
			if (this.m_Icon.IsNotNULL())
			{
				Vector2 offset = this.m_Icon.Offset;
				offset.y = value;
				this.m_Icon.Offset = offset;
			}
		}
	}

	public float IconHeight
	{
		get
		{
			return (!this.m_Icon.IsNotNULL()) ? 0f : this.m_Icon.RectInLCS.height;
		}
	}

	public bool DefaultIconActive
	{
		set
		{
			if (this.m_DefaultIcon.IsNotNULL() && this.m_DefaultIcon.gameObject.activeSelf != value)
			{
				this.m_DefaultIcon.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// One value drives both fade and size, so 0.5 gives half alpha and half scale. Because the
	/// pivot sits at the icon's centre, the icon stays centred while it scales.
	/// </summary>
	public float DefaultIconScale
	{
		set
		{
			if (this.m_DefaultIcon.IsNotNULL())
			{
				this.m_DefaultIcon.Alpha = value;
			}
			if (this.m_DefaultIconPivot.IsNotNULL())
			{
				this.m_DefaultIconPivot.transform.localScale = new Vector3(value, value, 1f);
			}
		}
	}

	/// <summary>
	/// This is the edge of the title opposite the pivot: the pivot's y minus the current
	/// TitleHeight. Set TitleHeight first, because changing it later rescales the title about the
	/// pivot and moves this edge.
	/// </summary>
	public float TitleOffset
	{
		get
		{
			return this.m_TitlePivot.transform.localPosition.y - this.TitleHeight;
		}
		set
		{
			Vector3 localPosition = this.m_TitlePivot.transform.localPosition.SetY(value + this.TitleHeight);
			this.m_TitlePivot.transform.localPosition = localPosition;
		}
	}

	public float TitlePadding
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 6 : 2);
		}
	}

	/// <summary>
	/// Height is expressed through the pivot's uniform scale of a text box that is TitleMaxHeight
	/// tall. On non-HD, a height of 22 gives a scale of 22/40 = 0.55.
	/// </summary>
	public float TitleHeight
	{
		get
		{
			return this.TitleMaxHeight * this.m_TitlePivot.transform.localScale.y;
		}
		set
		{
			float scale = value / this.TitleMaxHeight;
			this.m_TitlePivot.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	public float TitleMaxHeight
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 40 : 18);
		}
	}

	public float TitleMinHeight
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 22 : 10);
		}
	}

	public Color TitleColor
	{
		set
		{
			if (this.m_TitleColor != null)
			{
				this.m_TitleColor.Value = value;
			}
		}
	}

	public float BurgerPhase
	{
		set
		{
			if (this.m_Burger.IsNotNULL())
			{
				this.m_Burger.Phase = value;
			}
		}
	}

	/// <summary>
	/// Toggles only the icon and the title; the logo, burger and default icon keep their state.
	/// </summary>
	public void SetAdditionalContentVisible(bool _Value)
	{
		if (this.m_Icon.IsNotNULL())
		{
			this.m_Icon.gameObject.SetActive(_Value);
		}
		if (this.m_Title.IsNotNULL())
		{
			this.m_Title.gameObject.SetActive(_Value);
		}
	}

	private void Create(Rect _Rect, GameID _GameID, bool _HideIcon, float _IconOffset, Action _Action)
	{
		base.Create(_Rect);
		this.m_GameID = _GameID;
		this.m_HideIcon = _HideIcon;
		// The button spans the whole header rect and carries the click action.
		UIButton uibutton = UIButton.Create(this, "background", this.RectInLCS, string.Empty, UIRender.GetStyle("casino_game_top_bg"), _Action, null);
		uibutton.TouchOffset = new RectOffs(0f, 0f, -base.Offset.y, 0f);
		UIImage patternImage = UIImage.Create(this, "pattern", this.RectInLCS, UIRender.GetStyle("button_tile_2"), false);
		patternImage.IgnoreEvents = true;
		UIImage shineImage = UIImage.Create(this, "shine", this.RectInLCS, UIRender.GetStyle("button_shine"), false);
		shineImage.IgnoreEvents = true;
		UIImage separatorImage = UIImage.Create(this, "separator", new Rect(0f, this.RectInLCS.height, this.RectInLCS.width, (float)((!AppConfig.IS_HD) ? 4 : 2)), UIRender.GetStyle("chat_block_separator"), false);
		float sideInset = 0f;
		if (!this.m_HideIcon)
		{
			UIStyle activeIconStyle = this.ActiveIconStyle;
			float iconX = this.IconHOffset + _IconOffset;
			if (activeIconStyle != null && activeIconStyle != UIStyle.none)
			{
				UISize activeIconSize = activeIconStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
				Rect rect = new Rect(iconX, (this.RectInLCS.height - activeIconSize.height) / 2f, activeIconSize.width, activeIconSize.height);
				this.m_Icon = UIImage.Create(this, "icon", rect, activeIconStyle, false);
				this.m_Icon.IgnoreEvents = true;
				// sideInset ends up as the right edge of whichever icon was placed last, so the
				// default icon, when present, overwrites the active icon's value.
				sideInset = rect.xMax;
			}
			UIStyle defaultIconStyle = this.DefaultIconStyle;
			if (defaultIconStyle != null && defaultIconStyle != UIStyle.none)
			{
				UISize defaultIconSize = defaultIconStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
				this.m_DefaultIconPivot = UINode.Create(this, "icon_pivot", new Rect(iconX + defaultIconSize.width / 2f, this.RectInLCS.height / 2f, 0f, 0f), false);
				this.m_DefaultIcon = UIImage.Create(this.m_DefaultIconPivot, "default_icon", new Rect(-defaultIconSize.width / 2f, -defaultIconSize.height / 2f, defaultIconSize.width, defaultIconSize.height), defaultIconStyle, false);
				this.m_DefaultIcon.gameObject.SetActive(false);
				sideInset = iconX + defaultIconSize.width;
			}
		}
		UIStyle logoStyle = this.LogoStyle;
		if (!base.HideBurger)
		{
			this.m_Burger = UIGameSelectorBurger.Create(this, "burger", new Rect(this.RectInLCS.xMax - (float)((!AppConfig.IS_HD) ? 40 : 20), this.RectInLCS.center.y, 0f, 0f));
			// The burger sits 40 px left of the right edge (20 on HD), so the right side needs at
			// least 40 plus half the burger width, which is 51 on non-HD.
			sideInset = Math.Max(sideInset, (float)((!AppConfig.IS_HD) ? 40 : 20) + this.m_Burger.WIDTH / 2f);
		}
		sideInset += 2f;
		// The inset is applied to both sides. A 400-wide non-HD header without an icon gets 51 + 2
		// = 53, so the logo spans x 53..347 and is TitleMinHeight shorter than the header.
		Rect logoRect = new Rect(sideInset, 0f, this.RectInLCS.width - sideInset * 2f, this.RectInLCS.height - this.TitleMinHeight);
		if (logoStyle != null && logoStyle != UIStyle.none)
		{
			this.m_Logo = UIImage.Create(this, "logo", logoRect, logoStyle, false);
			this.m_Logo.IgnoreEvents = true;
		}
		this.m_TitlePivot = UINode.Create(this, "title_pivot", new Rect(this.RectInLCS.width / 2f, this.RectInLCS.height, 0f, 0f), false);
		this.m_TitlePivot.IgnoreEvents = true;
		int? maxLength = null;
		// The text box lies wholly on one side of the pivot, from -TitleMaxHeight to 0, so pivot
		// scaling shrinks it toward the pivot; its width matches the logo.
		this.m_Title = UIText.Create(this.m_TitlePivot, "title", new Rect(-logoRect.width / 2f, -this.TitleMaxHeight, logoRect.width, this.TitleMaxHeight), this.TitleText, (!AppConfig.IS_HD) ? UIRender.GetStyle("casino_game_title_selected") : UIRender.GetStyle("casino_game_title_selected_hd"), false, maxLength);
		this.m_Title.DisablePixelPerfect();
		this.m_Title.EnableAttribute(this.m_TitleColor = new UIAttributeColor(this.m_Title));
		this.m_TitleColor.Value = this.DefaultTitleColor;
		// The order matters here. With a height of 100 on non-HD, the scale becomes 0.55 and
		// TitleOffset is 100-22-6 = 72, which puts the pivot at 94, TitlePadding inside the header
		// edge.
		this.TitleHeight = this.TitleMinHeight;
		this.TitleOffset = this.RectInLCS.height - this.TitleMinHeight - this.TitlePadding;
	}

	/// <summary>
	/// Overwrites any colour set through TitleColor.
	/// </summary>
	protected override void OnVIPChanged()
	{
		if (this.m_TitleColor != null)
		{
			this.m_TitleColor.Value = this.DefaultTitleColor;
		}
	}
}
