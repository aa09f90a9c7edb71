using System;
using UnityEngine;

/// <summary>
/// A notification card: a background with, as its style flags ask, an icon area on the left, a
/// content area in the middle and a control area on the right. Its size stays between a minimum
/// and a maximum; Fit sizes it to what was put in its content.
/// </summary>
public class UINotification : UINode
{
	#region Constants
	public const float PADDING = 16f;
	public const float CONTROL_WIDTH = 100f;
	#endregion

	#region Fields
	protected NotificationStyle m_Style;
	protected UISize m_MinSize;
	protected UISize m_MaxSize;
	private UIImage m_Background;
	private UINode m_Icon;
	private UINode m_Content;
	private UINode m_Control;
	#endregion

	#region Properties
	public NotificationStyle Style
	{
		get { return m_Style; }
	}

	public UISize MinSize
	{
		get { return m_MinSize; }
	}

	public UISize MaxSize
	{
		get { return m_MaxSize; }
	}

	/// <summary>
	/// Where the icon goes; null without the Icon flag.
	/// </summary>
	public UINode Icon
	{
		get { return m_Icon; }
	}

	/// <summary>
	/// Where the texts go; null without the Content flag.
	/// </summary>
	public UINode Content
	{
		get { return m_Content; }
	}

	/// <summary>
	/// Where the buttons go; null without the Control flag.
	/// </summary>
	public UINode Control
	{
		get { return m_Control; }
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Sizes the card (within its minimum and maximum) to hold what its content area holds, and
	/// lays its areas out again.
	/// </summary>
	public void Fit()
	{
		Vector2 need = Vector2.zero;
		if (m_Content.IsNotNULL())
		{
			foreach (UINode child in m_Content.GetChilds())
			{
				need.x = Mathf.Max(need.x, child.Rect.xMax);
				need.y = Mathf.Max(need.y, child.Rect.yMax);
			}
		}

		float width = need.x + 2f * PADDING + SideWidth(m_MaxSize.height);
		float height = need.y + 2f * PADDING;

		Rect rect = Rect;
		rect.width = Mathf.Clamp(width, m_MinSize.width, m_MaxSize.width);
		rect.height = Mathf.Clamp(height, m_MinSize.height, m_MaxSize.height);
		Rect = rect;

		Layout();
	}
	#endregion

	#region Protected methods
	protected void Create(Rect _Rect, UISize _MinSize, UISize _MaxSize, NotificationStyle _Style)
	{
		base.Create(_Rect);

		m_Style = _Style;
		m_MinSize = _MinSize;
		m_MaxSize = _MaxSize;

		m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("notification_background"));

		if ((_Style & NotificationStyle.Icon) != 0)
		{
			m_Icon = UINode.Create(this, "icon");
		}
		if ((_Style & NotificationStyle.Content) != 0)
		{
			m_Content = UINode.Create(this, "content");
		}
		if ((_Style & NotificationStyle.Control) != 0)
		{
			m_Control = UINode.Create(this, "control");
		}

		Layout();
	}

	/// <summary>
	/// Places the areas in the card's current rect.
	/// </summary>
	protected void Layout()
	{
		Rect area = RectInLCS;
		m_Background.Rect = area;

		float inner = Mathf.Max(0f, area.height - 2f * PADDING);
		float left = PADDING;
		float right = area.width - PADDING;

		if (m_Icon.IsNotNULL())
		{
			m_Icon.Rect = new Rect(left, PADDING, inner, inner);
			left += inner + PADDING;
		}
		if (m_Control.IsNotNULL())
		{
			m_Control.Rect = new Rect(right - CONTROL_WIDTH, PADDING, CONTROL_WIDTH, inner);
			right -= CONTROL_WIDTH + PADDING;
		}
		if (m_Content.IsNotNULL())
		{
			m_Content.Rect = new Rect(left, PADDING, Mathf.Max(0f, right - left), inner);
		}
	}

	/// <summary>
	/// The width the icon and control areas take beside the content for a card of a height.
	/// </summary>
	protected float SideWidth(float _Height)
	{
		float width = 0f;
		if ((m_Style & NotificationStyle.Icon) != 0)
		{
			width += Mathf.Max(0f, _Height - 2f * PADDING) + PADDING;
		}
		if ((m_Style & NotificationStyle.Control) != 0)
		{
			width += CONTROL_WIDTH + PADDING;
		}
		return width;
	}

	protected void Modify(Action<UINotification>[] _Modificators)
	{
		if (_Modificators == null)
		{
			return;
		}

		foreach (Action<UINotification> modificator in _Modificators)
		{
			if (modificator != null)
			{
				modificator(this);
			}
		}
	}
	#endregion
}
