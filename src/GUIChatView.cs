/*
 * Base for a chat bubble that shows one message on a table for a limited time. ProcessMessage
 * stores the chat text and start time. BuildMessage then sets the lifetime and rebuilds the bubble
 * by toggling Active, whose setter creates or removes the window subtree and sets the SyncObject
 * lock to match. Update fades the window's alpha through ViewValue and turns Active off when the
 * lifetime runs out. Subclasses supply the styles, set m_Message, and size the bubble through
 * WindowRect and ArrowOffset. The setters of those two clamp to the style minimums and lay out the
 * children again.
 */
using UnityEngine;

public abstract class GUIChatView : UINode
{
	private const float NOTIFICATION_ANIM_TIME = 0.2f;
	private const float NOTIFICATION_LIFE_TIME = 3.6f;

	private const float DEFAULT_MAX_LEFT_PART_WIDTH = 20f;
	private const float DEFAULT_MAX_RIGHT_PART_WIDTH = 60f;

	private Vector2 m_Position;

	private float m_ArrowOffset;

	private Rect m_WindowRect = new Rect(0f, 0f, 0f, 0f);
	
	private float m_StartTime;
	private float m_LifeTime;
	private bool m_Active;
	private UINode m_Window;

	private UIImage m_BackgroundRight;
	private UIImage m_BackgroundLeft;

	protected Table m_Table;
	protected string m_Message;
	protected ChatText m_ChatText;

	#region Properties

	public bool Active {
		get
		{
			return m_Active;
		}

		set
		{
			if (value == m_Active) return;
			
			m_Active = value;
			SyncObject.SetLock(m_Active);

			if (m_Active)
			{
				if (ExtensionUINode.IsNotNULL(m_Window))
				{
					Print.LogError("m_Window should be null!");
					return;
				}

				m_Window = UINode.Create(this, "window", new Rect(0f, 0f, WindowRect.width, WindowRect.height));
				m_Window.BecomeFocusController(m_Table.ChatFocusGroupID);
				m_BackgroundLeft = UIImage.Create(m_Window, "message_left_bg", LeftRect, LeftStyle);
				m_BackgroundRight = UIImage.Create(m_Window, "message_right_bg", RightRect, RightStyle);

				// The whole message is a button, so clicking it hides the bubble. The reply button
				// and its divider are only created for messages from another player.
				UIButton.Create(m_Window, "message", ButtonRect, m_Message, GetTextStyle(m_Message), Hide);
				
				if (ReplyEnabled)
				{
					UIImage.Create(m_Window, "divider", ReplyButtonDividerRect, DividerStyle);
					UIButton.Create(m_Window, "reply", ReplyButtonStyle.Padding.Remove(ReplyButtonRect), string.Empty, ReplyButtonStyle, Reply);
				}
			}
			else
			{
				if (ExtensionUINode.IsNULL(m_Window))
				{
					Print.LogError("m_Window shouldnt be null!");
					return;
				}

				m_Window.Remove();
				m_Window = null;
			}
		}
	}
	
	protected abstract UIStyle LeftStyle { get; }
	
	protected abstract UIStyle RightStyle { get; }

	public LockObject SyncObject { get; private set; }

	private float ViewValue
	{
		get
		{
			float viewValue = 1f;
			if (Time.time < m_StartTime + NOTIFICATION_ANIM_TIME)
			{
				// Example: with start 10 and lifetime 4, alpha rises from 0 to 1 over 10..10.2
				// (0.5 at 10.1). It stays 1 until 13.8, then falls to 0.5 at 13.9 and to 0 at 14.
				viewValue = Mathf.Clamp01((Time.time - m_StartTime) / NOTIFICATION_ANIM_TIME);
			}
			else if (Time.time > m_StartTime + m_LifeTime - NOTIFICATION_ANIM_TIME)
			{
				viewValue = Mathf.Clamp01((m_StartTime + m_LifeTime - Time.time) / NOTIFICATION_ANIM_TIME);
			}
			return viewValue;
		}
	}
	
	private Rect RightRect
	{
		get
		{
			return new Rect(ArrowOffset, 0f, WindowRect.width - ArrowOffset, WindowRect.height);
		}
	}
	
	private Rect LeftRect
	{
		get
		{
			return new Rect(0f, 0f, ArrowOffset, WindowRect.height);
		}
	}
	
	private Rect ButtonRect
	{
		get
		{
			// The message button leaves ReplyWidth free on the side where the reply button sits.
			return new Rect(LeftReplyButton ? ReplyWidth : 0f, 0f, WindowRect.width - ReplyWidth, WindowRect.height);
		}
	}
	
	private Rect ReplyButtonRect
	{
		get
		{
			return new Rect(LeftReplyButton ? 0f : (WindowRect.width - ReplyWidth), 0f, ReplyWidth, WindowRect.height);
		}
	}
	
	private Rect ReplyButtonDividerRect
	{
		get
		{
			// The divider sits on the edge between the message button and the reply button, inset
			// by the divider style's vertical padding.
			return new Rect(LeftReplyButton ? ButtonRect.x : ButtonRect.xMax,
			                ButtonRect.y + DividerStyle.Padding.top,
			                DividerStyle.SpriteSize.width,
			                WindowRect.height - DividerStyle.Padding.vertical);
		}
	}
	
	protected float ReplyWidth { get { return ReplyEnabled ? 48f : 0f; } }
	
	private float MinLeftWidth
	{
		get
		{
			// The left part must be wider than its two borders combined and, when the reply button
			// is on the left, at least as wide as that button. Without a style, the default
			// constant is the minimum.
			return LeftStyle != null
				? Mathf.Max(LeftStyle.Border.left + LeftStyle.Border.right + 1f, LeftReplyButton ? ReplyWidth : 0f)
				: DEFAULT_MAX_LEFT_PART_WIDTH;
		}
	}
	
	private float MinRightWidth
	{
		get
		{
			return RightStyle != null
				? Mathf.Max(RightStyle.Border.left + RightStyle.Border.right + 1f, LeftReplyButton ? 0f : ReplyWidth)
				: DEFAULT_MAX_RIGHT_PART_WIDTH;
		}
	}
	
	protected float ArrowOffset
	{
		get
		{
			return m_ArrowOffset;
		}
		
		set
		{
			// Values below MinLeftWidth are raised to it; for example, 5 becomes 20 when the
			// minimum is 20. The children are laid out again only when the value actually changes.
			float newValue = value > MinLeftWidth ? value : MinLeftWidth;
			
			if (newValue != m_ArrowOffset)
			{
				m_ArrowOffset = newValue;

				UpdateRects();
			}
		}
	}
	
	protected Rect WindowRect
	{
		get
		{
			return m_WindowRect;
		}
		set
		{
			m_WindowRect = value;

			float minWidthPoints = MinLeftWidth + MinRightWidth;

			// The width is raised to the sum of the left and right minimums; for example, 50
			// becomes 80 with minimums 20 and 60. The height is not clamped.
			m_WindowRect.width = m_WindowRect.width > minWidthPoints ? m_WindowRect.width : minWidthPoints;

			UpdateRects();
		}
	}
	
	protected Rect WindowRectInWCS
	{
		get
		{
			return ExtensionUINode.IsNotNULL(m_Window) ? m_Window.RectInWCS : new Rect(0f, 0f, 0f, 0f);
		}
	}

	protected virtual UIStyle ReplyButtonStyle
	{
		get
		{
			return UIRender.GetStyle("game_chat_reply_button_top_right");
		}
	}

	protected virtual UIStyle DividerStyle
	{
		get
		{
			return UIRender.GetStyle("game_chat_divider_top");
		}
	}

	protected virtual bool LeftReplyButton { get { return false; } }

	private bool ReplyEnabled { get { return m_ChatText != null && m_ChatText.PlayerID != Account.instance.ID; } }

	#endregion

	#region Methods

	protected virtual void Create(Table _Table)
	{
		base.Create(new Rect(0f, 0f, 0f, 0f));

		m_Table = _Table;
		SyncObject = new LockObject();

		SubscribeForCameraEvents();
	}

	private void SubscribeForCameraEvents()
	{
		m_Table.GUICamera.StartChangeView += OnStartChangeView;
	}

	private void UnsubscribeForCameraEvents()
	{
		m_Table.GUICamera.StartChangeView -= OnStartChangeView;
	}

	protected virtual void Update()
	{
		if (ExtensionUINode.IsNULL(m_Table)) return;

		// Setting Active to false on every frame after expiry does nothing once it is already
		// false, because the setter returns on an unchanged value.
		if (Time.time > m_StartTime + m_LifeTime)
		{
			Active = false;
		}

		if (ExtensionUINode.IsNotNULL(m_Window))
		{
			Color baseColor = m_Window.Color;
			baseColor.a = ViewValue;
			m_Window.Color = baseColor;
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		UnsubscribeForCameraEvents();
	}

	public virtual void ProcessMessage(ChatText _Text)
	{
		m_ChatText = _Text;
		
		// With chat blocking on, the text is still stored but no bubble is started.
		if (m_ChatText != null && !Account.instance.EnableBlockChat)
		{
			m_StartTime = Time.time;

			BuildMessage();
		}
	}
	
	protected virtual void BuildMessage()
	{
		// Example: a 20-character message lives max(3.6, 1.0) + 0.4 = 4.0 s, and a 100-character
		// one lives max(3.6, 5.0) + 0.4 = 5.4 s. m_Message must be set before this runs.
		m_LifeTime = Mathf.Max(NOTIFICATION_LIFE_TIME, m_Message.Length * 0.05f) + 0.4f;
		
		// A bubble already on screen is rebuilt so it shows the new text.
		Active = false;
		Active = true;
	}

	public void Hide()
	{
		// The lifetime is cut to the fade length counted from the original start time. A bubble
		// shown for longer than that closes on the next Update.
		m_LifeTime = NOTIFICATION_ANIM_TIME;
	}
	
	private void OnStartChangeView(System.Enum _View)
	{
		Hide();
	}

	private void UpdateRects()
	{
		Rect = new Rect(Rect.x, Rect.y, WindowRect.width, WindowRect.height);

		if (ExtensionUINode.IsNotNULL(m_Window))
		{
			m_Window.Rect = new Rect(0f, 0f, WindowRect.width, WindowRect.height);
		}

		if (ExtensionUINode.IsNotNULL(m_BackgroundRight))
		{
			m_BackgroundRight.Rect = RightRect;
		}

		if (ExtensionUINode.IsNotNULL(m_BackgroundLeft))
		{
			m_BackgroundLeft.Rect = LeftRect;
		}
	}

	protected Vector2 CalcBaloonSize(string _Message, float _MaxWidth)
	{
		UIStyle style = GetTextStyle(_Message);
		// The text is measured against the maximum minus ReplyWidth and the horizontal padding,
		// for example 300 − 48 − 10 − 10 = 232. The result is widened to at least 50, and the
		// reply width is added back.
		Vector2 screenSize = style.CalcScreenSize(style.CalcSize(_Message, _MaxWidth - ReplyWidth - style.Padding.left - style.Padding.right));
		screenSize.x = Mathf.Max(screenSize.x, 50f) + ReplyWidth;

		return screenSize;
	}
	
	protected abstract UIStyle GetTextStyle(string _Text);

	private void Reply()
	{
		if (ExtensionUINode.IsNotNULL(m_Table) && ReplyEnabled)
		{
			// Opens the table chat prefilled with the sender's nick and a comma.
			string playerName = m_ChatText.Nick + ", ";
			m_Table.ShowChat(playerName);

			Hide();
		}
	}

	#endregion
}
