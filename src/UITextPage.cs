using System;
using UnityEngine;

/// <summary>
/// Dialog page of a title, a wrapped message and a row of content buttons. The page keeps the
/// width it is given and takes the height its texts and buttons need, so the window frame around
/// it grows with the message.
/// </summary>
public class UITextPage : UINode
{
	#region Constants

	private const float TITLE_HEIGHT = 56f;

	private const float MIN_MESSAGE_HEIGHT = 40f;

	private const float BUTTONS_HEIGHT = 80f;

	private const float BUTTON_WIDTH = 280f;

	private const float BUTTON_SPACING = 15f;

	private static readonly RectOffset PADDING = new RectOffset(23, 23, 10, 10);

	#endregion Constants

	#region Variables

	private Action m_Close;

	private UIContentButton[] m_Buttons;

	private UIText m_Title;

	private UIText m_Message;

	#endregion Variables

	#region Create

	public static UITextPage Create(UINode _Group, string _ID, Rect _Rect, UIContentStyle _Style, string _Title, string _Message, UIContentButton[] _Buttons, Action _Close = null)
	{
		UITextPage page = UITools.CreateObject<UITextPage>(_Group, _ID);
		page.Create(_Rect, _Style, _Title, _Message, _Buttons, _Close);
		return page;
	}

	protected void Create(Rect _Rect, UIContentStyle _Style, string _Title, string _Message, UIContentButton[] _Buttons, Action _Close)
	{
		m_Close = _Close;
		m_Buttons = _Buttons ?? new UIContentButton[0];
		Create(_Rect);

		Rect area = PADDING.Remove(new Rect(0f, 0f, _Rect.width, 0f));
		float y = area.y;
		if (!string.IsNullOrEmpty(_Title))
		{
			m_Title = UIText.Create(this, "title", new Rect(area.x, y, area.width, TITLE_HEIGHT), _Title, GetTitleStyle(_Style));
			y += TITLE_HEIGHT;
		}

		// The message wraps in the page's width; its height is what the wrapped lines take.
		UIStyle messageStyle = GetMessageStyle(_Style);
		string message = _Message ?? string.Empty;
		float messageHeight = Mathf.Max(MIN_MESSAGE_HEIGHT, UIText.ComputeBounding(new Rect(0f, 0f, area.width, 10000f), message, messageStyle).height);
		m_Message = UIText.Create(this, "message", new Rect(area.x, y, area.width, messageHeight), message, messageStyle);
		y += messageHeight;

		if (m_Buttons.Length > 0)
		{
			CreateButtons(new Rect(area.x, y, area.width, BUTTONS_HEIGHT));
			y += BUTTONS_HEIGHT;
		}

		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, _Rect.width, y + PADDING.bottom);
	}

	/// <summary>
	/// Fixed-width buttons centred in a row; when they do not fit they share the row's width.
	/// A press runs the button's delegate, then closes the page unless the button opts out.
	/// </summary>
	private void CreateButtons(Rect _Rect)
	{
		UINode row = UINode.Create(this, "buttons", _Rect);
		int count = m_Buttons.Length;
		float width = BUTTON_WIDTH;
		float x = 0f;
		float spare = _Rect.width - (BUTTON_WIDTH * count + BUTTON_SPACING * (count - 1));
		if (spare > 0f)
		{
			x = spare / 2f;
		}
		else
		{
			width = (_Rect.width - BUTTON_SPACING * (count - 1)) / count;
		}

		for (int i = 0; i < count; i++)
		{
			int index = i;
			UIButton.Create(row, "button_" + i, UIContentButton.GetButtonRect(new Rect(x + i * (width + BUTTON_SPACING), 0f, width, BUTTONS_HEIGHT)), true, false, false, (m_Buttons[i].Text ?? string.Empty).ToUpperInvariant(), ExtensionButtonType.ToStyle(m_Buttons[i].Type), delegate
			{
				Press(index);
			}, m_Buttons[i].HotKey, UIButtonHoverModificator.AppearingEffect);
		}
	}

	#endregion Create

	#region Properties

	public string Title
	{
		get { return m_Title.IsNotNULL() ? m_Title.Text : string.Empty; }
	}

	public string Message
	{
		get { return m_Message.IsNotNULL() ? m_Message.Text : string.Empty; }
	}

	public int ButtonCount
	{
		get { return m_Buttons.Length; }
	}

	#endregion Properties

	#region Methods

	public void Press(int _Index)
	{
		UIContentButton button = m_Buttons[_Index];
		if (button.Delegate != null)
		{
			button.Delegate();
		}
		if (!button.DontCloseOnPress && m_Close != null)
		{
			m_Close();
		}
	}

	private static UIStyle GetTitleStyle(UIContentStyle _Style)
	{
		switch (_Style)
		{
		case UIContentStyle.NewsFeed:
			return UIRender.GetStyle("notification_title");
		case UIContentStyle.Table:
			return UIRender.GetStyle("table_notification_title");
		default:
			return UIRender.GetStyle("dialog_title");
		}
	}

	private static UIStyle GetMessageStyle(UIContentStyle _Style)
	{
		switch (_Style)
		{
		case UIContentStyle.NewsFeed:
			return UIRender.GetStyle("notification_text");
		case UIContentStyle.Table:
			return UIRender.GetStyle("table_notification_result_text");
		default:
			return UIRender.GetStyle("dialog_text");
		}
	}

	#endregion Methods
}
