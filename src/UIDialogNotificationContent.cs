/*
 * Base class for notification dialogs that build their content as a vertical stack. Subclasses
 * supply section builders through the abstract and virtual properties. Create calls each non-null
 * builder with a proposed rect and adds the height it returns to a running total. It then resizes
 * this node to the stacked height plus ContentOffset. The static CreateInnerFrame and CreateTexts
 * return builders a subclass can plug in, while CreateButtons and CreateBanner are helpers for the
 * button row and the two-halved coloured banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIDialogNotificationContent : UINode
{
	public enum BannerColor
	{
		Red = 0,
		Yellow = 1,
		Magenta = 2,
		Cyan = 3,
		Green = 4
	}

	public const float BUTTON_WIDTH = 280f;

	public const float BUTTON_HEIGHT = 80f;

	/// <summary>
	/// Close callback passed to Create; CreateButtons invokes it after a button's own action unless
	/// that button opts out.
	/// </summary>
	protected Action m_Close;

	protected abstract Action<Rect> CreateBannerNode { get; }

	protected abstract Func<Rect, Rect> CreateInnerContentNode { get; }

	protected abstract Func<Rect, Rect> CreateTextsNode { get; }

	protected abstract Func<Rect, Rect> CreateButtonsNode { get; }

	protected virtual Func<Rect, Rect> CreateTitleNode => null;

	/// <summary>
	/// Padding around the stacked content: 23 on the left, right and top, none at the bottom.
	/// </summary>
	protected virtual RectOffset ContentOffset => new RectOffset(23, 23, 23, 0);

	public static UIDialogNotificationContent Create<T>(UINode _Group, string _ID, Rect _Rect, Action _Close) where T : UIDialogNotificationContent
	{
		T val = UITools.CreateObject<T>(_Group, _ID);
		val.Create(_Rect, _Close);
		return val;
	}

	public virtual void Create(Rect _Rect, Action _Close)
	{
		// Stored before any builder runs, so builders that capture m_Close see the real callback.
		m_Close = _Close;
		Create(_Rect);
		_Rect = RectInLCS;
		// Work in content space: with a 600-wide node the stack starts at x 23, y 23 and is 554
		// wide. Height restarts at zero and grows as sections are added.
		_Rect = ContentOffset.Remove(_Rect);
		_Rect.height = 0f;
		if (CreateTitleNode != null)
		{
			Rect titleRect = new Rect(_Rect.x, _Rect.y, _Rect.width, 300f);
			titleRect = CreateTitleNode(titleRect);
			_Rect.height += titleRect.height;
		}
		if (CreateInnerContentNode != null)
		{
			Rect innerContentRect = new Rect(_Rect.x, _Rect.y + _Rect.height, _Rect.width, 300f);
			innerContentRect = CreateInnerContentNode(innerContentRect);
			_Rect.height += innerContentRect.height;
		}
		if (CreateBannerNode != null)
		{
			// The banner sits at a fixed y of -13, above the content, and adds nothing to the
			// stacked height.
			Rect bannerRect = new Rect(_Rect.x, -13f, _Rect.width, 110f);
			CreateBannerNode(bannerRect);
		}
		if (CreateTextsNode != null)
		{
			// Texts start 10 below the previous section, and that gap is counted in the total
			// height.
			Rect textsRect = new Rect(_Rect.x, _Rect.y + _Rect.height + 10f, _Rect.width, 80f);
			textsRect = CreateTextsNode(textsRect);
			_Rect.height += 10f + textsRect.height;
		}
		if (CreateButtonsNode != null)
		{
			Rect buttonsRect = new Rect(_Rect.x, _Rect.y + _Rect.height, _Rect.width, 87f);
			buttonsRect = CreateButtonsNode(buttonsRect);
			_Rect.height += buttonsRect.height;
		}
		// Adds the padding back, so the node's final height is 23 plus every section's returned
		// height.
		_Rect = ContentOffset.Add(_Rect);
		RectInLCS = _Rect;
	}

	public static Func<UINode, Rect, Action, Rect> CreateInnerFrame(UIStyle _IconStyle, bool _IconBorder = false, UISize? _IconSize = null, Action<UINode, Rect> _Content = null)
	{
		// The returned builder always reports the proposed rect unchanged, so in the stack it
		// takes whatever height it was offered.
		return delegate(UINode _Parent, Rect _Rect, Action _Close)
		{
			UINode uINode = UINode.Create(_Parent, "root", _Rect);
			// Negative offsets shrink the rect by 4 on each side; this inset rect is also what the
			// optional content callback receives.
			Rect backgroundRect = new RectOffset(-4, -4, -4, -4).Add(uINode.RectInLCS);
			UIImage.Create(uINode, "background", backgroundRect, UIRender.GetStyle("notification_content_background"));
			UIImage.Create(uINode, "glow", uINode.RectInLCS, UIRender.GetStyle("notification_glow"));
			UIImage.Create(uINode, "inner_frame", uINode.RectInLCS, UIRender.GetStyle("menu_inner_frame"));
			if (_Content != null)
			{
				_Content(uINode, backgroundRect);
			}
			Rect iconRect = new RectOffs(20f, -20f, 40f, 0f).Add(uINode.RectInLCS);
			// Icon size is the available area, clamped to _IconSize when one is given, then
			// centered in that area.
			UISize self = ((!_IconSize.HasValue) ? new UISize(iconRect.width, iconRect.height) : new UISize(Mathf.Min(iconRect.width, _IconSize.Value.width), Mathf.Min(iconRect.height, _IconSize.Value.height)));
			iconRect = new Rect(iconRect.x + (iconRect.width - self.width) * 0.5f, iconRect.y + (iconRect.height - self.height) * 0.5f, self.width, self.height);
			UINode iconImage = null;
			// A style with a sprite request is loaded as a web image; otherwise a static image is
			// used.
			if (_IconStyle != null && _IconStyle.StateNormal.SpriteRequest != null)
			{
				iconImage = UIWebImage.Create(uINode, "icon", iconRect, _IconStyle);
			}
			else
			{
				iconImage = UIImage.Create(uINode, "icon", iconRect, _IconStyle);
			}
			if (_IconBorder)
			{
				UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
				UIResizableNode.Create(iconImage, "ResizableNode", iconImage.RectInLCS, delegate(UINode _Node)
				{
					UIFrame.Create(_Node, "icon_boder", frameStyle.AddPaddingToRect(iconImage.RectInLCS, UIStyleStateType.Normal), frameStyle);
				});
			}
			return _Rect;
		};
	}

	public static Func<UINode, Rect, Rect> CreateTexts(KeyValuePair<UIStyle, string>[] _TextContent)
	{
		return delegate(UINode _Parent, Rect _Rect)
		{
			UINode uINode = UINode.Create(_Parent, "texts", _Rect);
			// Rows share the height evenly: an 80-high rect with two texts gives two 40-high rows.
			float rowHeight = uINode.RectInLCS.height / (float)_TextContent.Length;
			for (int i = 0; i < _TextContent.Length; i++)
			{
				UIText.Create(uINode, "text_content_" + i, new Rect(0f, (float)i * rowHeight, uINode.RectInLCS.width, rowHeight), _TextContent[i].Value, _TextContent[i].Key);
			}
			return _Rect;
		};
	}

	public static Func<UINode, Rect, Rect> CreateTexts(string _Value, string _Text, bool _YellowValue)
	{
		KeyValuePair<UIStyle, string>[] texts = new KeyValuePair<UIStyle, string>[2]
		{
			new KeyValuePair<UIStyle, string>((!_YellowValue) ? UIRender.GetStyle("notification_value") : UIRender.GetStyle("notification_value_yellow"), _Value),
			new KeyValuePair<UIStyle, string>(UIRender.GetStyle("notification_text"), _Text)
		};
		return CreateTexts(texts);
	}

	protected Rect CreateButtons(UINode _Group, Rect _Rect, UIContentButton[] _Buttons)
	{
		UINode uINode = UINode.Create(_Group, "buttons", _Rect);
		float buttonHeight = BUTTON_HEIGHT;
		float buttonWidth = BUTTON_WIDTH;
		float buttonGap = 15f;
		float totalWidth = uINode.RectInLCS.width;
		float startX = 0f;
		// Buttons are 280 wide with 15-pixel gaps and are centered when they fit; otherwise they
		// shrink to fill the row. In a 554-wide rect one button starts at 137, while two would
		// need 575, so each becomes (554 − 15) / 2 = 269.5 wide starting at 0.
		float spareWidth = totalWidth - (buttonWidth * (float)_Buttons.Length + buttonGap * (float)(_Buttons.Length - 1));
		if (spareWidth > 0f)
		{
			startX += spareWidth / 2f;
		}
		else
		{
			buttonWidth = (totalWidth - buttonGap * (float)(_Buttons.Length - 1)) / (float)_Buttons.Length;
		}
		for (int j = 0; j < _Buttons.Length; j++)
		{
			// Copy of the loop index so each click handler reads its own button.
			int index = j;
			// Buttons are bottom-aligned in the rect, and their labels are upper-cased.
			UIButton.Create(uINode, "button", UIContentButton.GetButtonRect(new Rect(startX + (float)j * (buttonWidth + buttonGap), uINode.RectInLCS.height - buttonHeight, buttonWidth, buttonHeight)), true, false, false, _Buttons[j].Text.ToUpperInvariant(), ExtensionButtonType.ToStyle(_Buttons[j].Type), delegate
			{
				if (_Buttons[index].Delegate != null)
				{
					_Buttons[index].Delegate();
				}
				if (!_Buttons[index].DontCloseOnPress && m_Close != null)
				{
					m_Close();
				}
			}, _Buttons[j].HotKey, UIButtonHoverModificator.AppearingEffect);
		}
		return uINode.Rect;
	}

	protected void CreateBanner(UINode _Group, Rect _Rect, BannerColor _BannerColor, string _Title, string _SubTitle = null)
	{
		UIText _UITextTitle = null;
		UIText _UITextSubTitle = null;
		CreateBanner(_Group, _Rect, _BannerColor, ref _UITextTitle, ref _UITextSubTitle, _Title, _SubTitle);
	}

	protected void CreateBanner(UINode _Group, Rect _Rect, BannerColor _BannerColor, ref UIText _UITextTitle, ref UIText _UITextSubTitle, string _Title = null, string _SubTitle = null, UIStyle _TitleStyle = null, UIStyle _SubTitleStyle = null)
	{
		UINode uINode = UINode.Create(_Group, "banner", _Rect);
		uINode.IgnoreEvents = true;
		UIImage.Create(uINode, "banner_l", new Rect(0f, 0f, uINode.Rect.width / 2f, uINode.Rect.height), GetLeftBannerStyle(_BannerColor));
		UIImage.Create(uINode, "banner_r", new Rect(uINode.Rect.width / 2f, 0f, uINode.Rect.width / 2f, uINode.Rect.height), GetRightBannerStyle(_BannerColor));
		UIStyle uIStyle = UIRender.GetStyle("notification_large_title");
		// The title starts below the left banner style's top border and spans the banner minus 30
		// on each side.
		Rect titleRect = new Rect(30f, GetLeftBannerStyle(_BannerColor).Border.top, uINode.Rect.width - 60f, 72f);
		if (!string.IsNullOrEmpty(_SubTitle))
		{
			// With a subtitle, the subtitle takes the lower 32 of the 72-high title area, and the
			// title shrinks to the top 40 with a smaller style unless explicit styles are passed.
			Rect subtitleRect = new RectOffset(0, 0, -40, 0).Add(titleRect);
			_UITextSubTitle = UIText.Create(uINode, "subtitle", subtitleRect, _SubTitle, _SubTitleStyle ?? UIRender.GetStyle("notification_subtitle"));
			uIStyle = UIRender.GetStyle("notification_title");
			titleRect = new RectOffset(0, 0, 0, -32).Add(titleRect);
		}
		_UITextTitle = UIText.Create(uINode, "title", titleRect, _Title, _TitleStyle ?? uIStyle);
	}

	private UIStyle GetLeftBannerStyle(BannerColor _BannerColor)
	{
		switch (_BannerColor)
		{
		case BannerColor.Cyan:
			return UIRender.GetStyle("notification_banner_cyan_l");
		case BannerColor.Green:
			return UIRender.GetStyle("notification_banner_green_l");
		case BannerColor.Magenta:
			return UIRender.GetStyle("notification_banner_magenta_l");
		case BannerColor.Red:
			return UIRender.GetStyle("notification_banner_red_l");
		case BannerColor.Yellow:
			return UIRender.GetStyle("notification_banner_yellow_l");
		default:
			return null;
		}
	}

	private UIStyle GetRightBannerStyle(BannerColor _BannerColor)
	{
		switch (_BannerColor)
		{
		case BannerColor.Cyan:
			return UIRender.GetStyle("notification_banner_cyan_r");
		case BannerColor.Green:
			return UIRender.GetStyle("notification_banner_green_r");
		case BannerColor.Magenta:
			return UIRender.GetStyle("notification_banner_magenta_r");
		case BannerColor.Red:
			return UIRender.GetStyle("notification_banner_red_r");
		case BannerColor.Yellow:
			return UIRender.GetStyle("notification_banner_yellow_r");
		default:
			return null;
		}
	}
}
