/*
 * Notification dialog assembled from arguments rather than from a subclass. Create stores the
 * banner colour, titles and optional builders in fields, then runs the base stacking Create, which
 * reads them back through the overridden section properties. A null builder makes its property
 * return null, so that section is skipped, while the banner is always drawn.
 */
using System;
using UnityEngine;

public class UIDialogNotificationDefault : UIDialogNotificationContent
{
	private BannerColor m_BannerColor;

	private string m_Title;

	private string m_Subtitle;

	private Func<UINode, Rect, Action, Rect> m_CreateInnerContent;

	private Func<UINode, Rect, Rect> m_CreateTexts;

	private Func<Action, UIContentButton[]> m_CreateButtons;

	protected override Action<Rect> CreateBannerNode => delegate(Rect _Rect)
	{
		CreateBanner(this, _Rect, m_BannerColor, m_Title, m_Subtitle);
	};

	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get
		{
			if (m_CreateInnerContent != null)
			{
				// The inner content builder receives this node and the dialog's close action.
				return (Rect _Rect) => m_CreateInnerContent(this, _Rect, m_Close);
			}
			return null;
		}
	}

	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			if (m_CreateTexts != null)
			{
				return (Rect _Rect) => m_CreateTexts(this, _Rect);
			}
			return null;
		}
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			if (m_CreateButtons != null)
			{
				// The button factory gets the close action, and its buttons are laid out by the
				// base CreateButtons.
				return (Rect _Rect) => CreateButtons(this, _Rect, m_CreateButtons(m_Close));
			}
			return null;
		}
	}

	public static UIDialogNotificationDefault Create(UINode _Group, string _ID, Rect _Rect, Action _Close, BannerColor _BannerColor, string _Title, string _Subtitle = null, Func<UINode, Rect, Action, Rect> _CreateInnerContent = null, Func<UINode, Rect, Rect> _CreateTexts = null, Func<Action, UIContentButton[]> _CreateButtons = null)
	{
		UIDialogNotificationDefault uIDialogNotificationDefault = UITools.CreateObject<UIDialogNotificationDefault>(_Group, _ID);
		uIDialogNotificationDefault.Create(_Rect, _Close, _BannerColor, _Title, _Subtitle, _CreateInnerContent, _CreateTexts, _CreateButtons);
		return uIDialogNotificationDefault;
	}

	public void Create(Rect _Rect, Action _Close, BannerColor _BannerColor, string _Title, string _Subtitle, Func<UINode, Rect, Action, Rect> _CreateInnerContent, Func<UINode, Rect, Rect> _CreateTexts, Func<Action, UIContentButton[]> _CreateButtons)
	{
		m_BannerColor = _BannerColor;
		m_Title = _Title;
		m_Subtitle = _Subtitle;
		m_CreateInnerContent = _CreateInnerContent;
		m_CreateTexts = _CreateTexts;
		m_CreateButtons = _CreateButtons;
		// Must follow the field assignments, since the base Create immediately reads them through
		// the overridden properties.
		Create(_Rect, _Close);
	}
}
