using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node with a background image and a text over it, both filling the node's rect; the base of
/// buttons.
/// </summary>
[UIPool.PoolType]
public class UILabel : UINode, IImage
{
	protected UIImage m_Image;
	protected UIText m_Text;

	private UIStyleStateType m_State = UIStyleStateType.Normal;

	public static UILabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _AutoFit = false, int? _MaxLength = null)
	{
		UILabel label = UITools.CreateObject<UILabel>(_Group, _ID);
		label.Create(_Rect);
		label.CreateImage(UIStyleStateType.Normal, _Style);
		label.CreateText(_Text, _Style, _AutoFit, _MaxLength);
		return label;
	}

	public virtual string Text
	{
		get { return m_Text.IsNotNULL() ? m_Text.Text : string.Empty; }
		set
		{
			if (m_Text.IsNotNULL())
			{
				m_Text.Text = value;
			}
		}
	}

	public UIString RenderedText
	{
		get { return m_Text.IsNotNULL() ? m_Text.RenderedText : null; }
		set
		{
			if (m_Text.IsNotNULL())
			{
				m_Text.RenderedText = value;
			}
		}
	}

	/// <summary>
	/// The style of the text; setting it keeps the image's style.
	/// </summary>
	public UIStyle TextStyle
	{
		get { return m_Text.IsNotNULL() ? m_Text.TextStyle : null; }
		set
		{
			if (m_Text.IsNotNULL())
			{
				m_Text.TextStyle = value;
			}
		}
	}

	/// <summary>
	/// The colour of the text alone.
	/// </summary>
	public virtual Color TextColor
	{
		get { return m_Text.IsNotNULL() ? m_Text.Color : Color.white; }
		set
		{
			if (m_Text.IsNotNULL())
			{
				m_Text.Color = value;
			}
		}
	}

	/// <summary>
	/// The style of the image.
	/// </summary>
	public UIStyle Style
	{
		get { return m_Image.IsNotNULL() ? m_Image.ImageStyle : null; }
		set
		{
			if (m_Image.IsNotNULL())
			{
				m_Image.ImageStyle = value;
			}
		}
	}

	/// <summary>
	/// The style state both the image and the text show.
	/// </summary>
	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			m_State = value;
			if (m_Image.IsNotNULL())
			{
				m_Image.State = value;
			}
			if (m_Text.IsNotNULL())
			{
				m_Text.State = value;
			}
		}
	}

	/// <summary>
	/// The rect the text takes, in this node's space.
	/// </summary>
	public Rect Bounding
	{
		get
		{
			if (m_Text.IsNULL())
			{
				return new Rect(RectInLCS.x, RectInLCS.y, 0f, 0f);
			}

			Rect bounding = m_Text.Bounding;
			Vector2 offset = m_Text.Offset;
			return new Rect(bounding.x + offset.x, bounding.y + offset.y, bounding.width, bounding.height);
		}
	}

	public UIImage Image
	{
		get { return m_Image; }
	}

	#region IImage (the label's image)

	public bool ImageIsValid
	{
		get { return m_Image.IsNULL() || m_Image.ImageIsValid; }
	}

	public bool SpriteOnScreen
	{
		get { return m_Image.IsNotNULL() && m_Image.SpriteOnScreen; }
		set
		{
			if (m_Image.IsNotNULL())
			{
				m_Image.SpriteOnScreen = value;
			}
		}
	}

	public UIStyle ImageStyle
	{
		get { return Style; }
		set { Style = value; }
	}

	public event Action OnSpriteStateChanged
	{
		add
		{
			if (m_Image.IsNotNULL())
			{
				m_Image.OnSpriteStateChanged += value;
			}
		}
		remove
		{
			if (m_Image.IsNotNULL())
			{
				m_Image.OnSpriteStateChanged -= value;
			}
		}
	}

	#endregion

	public UIText Label
	{
		get { return m_Text; }
	}

	protected void Create(Rect _Rect, string _Text, UIStyleStateType _StyleState, UIStyle _Style)
	{
		base.Create(_Rect);
		CreateImage(_StyleState, _Style);
		CreateText(_Text, _Style, false);
	}

	protected void CreateImage(UIStyleStateType _StyleState, UIStyle _Style)
	{
		if (m_Image.IsNotNULL())
		{
			return;
		}

		m_State = _StyleState;
		m_Image = UIImage.Create(this, "image", RectInLCS, _StyleState, false, _Style);
	}

	protected void CreateText(string _Text, UIStyle _Style, bool _AutoFit, int? _MaxLength = null)
	{
		if (m_Text.IsNotNULL())
		{
			return;
		}

		m_Text = UIText.Create(this, "text", RectInLCS, _Text, _Style, _AutoFit, _MaxLength);
		if (m_State != UIStyleStateType.Normal)
		{
			m_Text.State = m_State;
		}
	}

	/// <summary>
	/// The image and the text follow the label's size.
	/// </summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (m_Image.IsNotNULL())
		{
			m_Image.Rect = RectInLCS;
		}
		if (m_Text.IsNotNULL())
		{
			m_Text.Rect = RectInLCS;
		}
	}
}
