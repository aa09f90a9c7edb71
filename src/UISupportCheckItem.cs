/*
 * Shows one support question as a checkbox row with a title. The first time the row opens, it
 * builds an expandable panel that can hold a description, a message box, a send button and a
 * screenshot-attach button. The layout properties below derive every rectangle from the controls
 * placed above them, and UpdateRects applies them in dependency order after each change: opening,
 * text resize, or adding or removing an attachment. Attachments are kept both as a
 * filename-to-path dictionary and as a list of row nodes; at most MAX_IMAGES are allowed. Send
 * hands the item Id, the typed text and that dictionary to the caller's send action.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class UISupportCheckItem : UINode
{
	// Properties
	public bool Toggled { private get { return m_Toggle.Toggled; } set { if(value == m_Toggle.Toggled) { return; } m_Toggle.Toggled = value; UpdateState(value); } }
	public UIMultilineTextField TextField { get { return m_TextField; } }

	/// <summary>
	/// Vertical position of the send button inside the content node. Inline, it sits beside the
	/// title, because ContentRect starts at y 0 in that case. With an attach button, it shares that
	/// button's row. Otherwise it goes below the input box or the description.
	/// </summary>
	private float SendButtonPosY
	{
		get
		{
			if(InlineButton)
			{
				return ITEM_OFFSET_VERTICAL;
			}

			if(HasAttachScreenshotButton)
			{
				return AttachButtonMinRect.yMin;
			}
			else if(m_InputBack.IsNotNULL() && m_InputBack.gameObject.activeSelf)
			{
				return m_InputBack.Rect.yMax + MARGIN;
			}
			else if(m_CommentNode.IsNotNULL())
			{
				return m_CommentNode.RectInLCS.yMax + MARGIN;
			}

			return 0f;
		}
	}

	/// <summary>
	/// Right-aligned: its x is the width minus 140, minus 20, plus 5, which is width minus 155.
	/// </summary>
	private Rect SendButtonRect { get { return new Rect(RectInLCS.width - SEND_BUTTON_WIDTH - ITEM_OFFSET_HORIZONTAL + 5f, SendButtonPosY, SEND_BUTTON_WIDTH, BUTTON_HEIGHT); } }
	private Rect InputMaxRect
	{
		get
		{
			// The 500 height is the tallest the text field may grow; its editing handlers swap
			// between this and a 160 limit.
			return new Rect(ITEM_OFFSET_HORIZONTAL, m_CommentNode.IsNotNULL() ? m_CommentNode.Rect.yMax + MARGIN : 0f, RectInLCS.width - ATTACH_HEIGHT, 500f);
		}
	}

	private float TextHeight
	{
		get
		{
			return m_TextField.IsNotNULL() && m_TextField.gameObject.activeSelf ? m_TextField.RectInLCS.height : 0f;
		}
	}

	private Rect InputBackgroundRect
	{
		get
		{
			// Height is the text height plus 10, with a minimum of 80. For example, text 50 high
			// gives 80, and text 100 high gives 110.
			return new Rect(InputMaxRect.x, InputMaxRect.y, InputMaxRect.width, Mathf.Max(TextHeight + INPUT_BOTOM_MARGIN, INPUT_MIN_HEIGHT));
		}
	}

	private Rect AttachButtonMinRect
	{
		get
		{
			// The button takes the slot just after the last attachment, which is index Count.
			// Width is 0 here; CreateContent sets the real width, and UpdateRects changes only y.
			Rect LastAttachRect = AttachNodeRect(m_Attaches.Count);
			return new Rect(LastAttachRect.x - 1f, LastAttachRect.y + (m_Attaches.Any() ? MARGIN : 0f), 0f, BUTTON_HEIGHT);
		}
	}

	private Rect ContentRect
	{
		get
		{
			// Content ends at the bottom of the send button, or the description if there is none,
			// plus a margin unless the button is inline. It collapses to zero height while
			// unchecked.
			float Height = (m_SendButton.IsNotNULL() ? m_SendButton.Rect.yMax : m_CommentNode.IsNotNULL() ? m_CommentNode.Rect.yMax : 0f) + (InlineButton ? 0f : MARGIN);
			return new Rect(RectInLCS.x, InlineButton ? 0f : m_Label.Rect.yMax + ITEM_OFFSET_VERTICAL, RectInLCS.width, Toggled ? Height : 0f);
		}
	}

	/// <summary>
	/// The row is at least as tall as the title plus 20, and the last row gets 10 extra at the
	/// bottom.
	/// </summary>
	private Rect BackgroundRect { get { return new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, Mathf.Max(ContentRect.yMax, m_Label.Rect.yMax + ITEM_OFFSET_HORIZONTAL) + (m_IsLast ? INPUT_BOTOM_MARGIN : 0)); } }

	/// <summary>
	/// The button goes inline only when sending is allowed, there is no description, and a 140-wide
	/// button fits to the right of the title.
	/// </summary>
	private bool InlineButton { get { return m_SupportItem.AllowSend && !m_SupportItem.HasDescription && m_Label.Rect.xMax + SEND_BUTTON_WIDTH <= RectInLCS.width; } }

	private bool HasAttachScreenshotButton { get { return m_SupportItem.AllowScreenshot && PhotoPicker.supportPromtType(PhotoPicker.PromptType.Camera); } }

	// Constants
	private const int MAX_IMAGES = 3;
	private const int INPUT_MAX_LENGTH = 200;

	private const float ITEM_OFFSET_HORIZONTAL = 20f;
	private const float ITEM_OFFSET_VERTICAL = 12f;

	private const float SEND_BUTTON_WIDTH = 140f;
	private const float ATTACH_BUTTON_MIN_WIDTH = 320f;
	private const float ATTACH_BUTTON_MAX_WIDTH = 393f;
	private const float BUTTON_HEIGHT = 48f;
	private const float ATTACH_HEIGHT = 40f;
	private const float INPUT_MIN_HEIGHT = 80f;
	private const float INPUT_BOTOM_MARGIN = 10f;

	private const float LABEL_OFFSET = 32f;
	private const float MARGIN = 16f;
	private const float SEPARATOR_PADDING = 10f;


	public static UISupportCheckItem Create (UINode _Parent, string _ID, Rect _Rect, SupportItem _Item, bool _Selected, bool _DrawSeparator, bool _IsLast, Action<UISupportCheckItem> _OnSelected, Action<string, string, Dictionary<string, string>> _SendAction, Action<Rect> _KeyboardRectChanged)
	{
		UISupportCheckItem Node = UITools.CreateObject<UISupportCheckItem>(_Parent, _ID);
		Node.Create(_Rect, _Item, _Selected, _DrawSeparator, _IsLast, _OnSelected, _SendAction, _KeyboardRectChanged);
		return Node;
	}

	// Variables
	private SupportItem m_SupportItem = null;

	//Controls
	private UIToggle		m_Toggle		= null;
	private UIText			m_Label			= null;
	private UIImage			m_Background	= null;
	private UINode			m_ContentNode	= null;
	private UINode			m_CommentNode	= null;
	private UINode			m_InputBack		= null;
	private UIMultilineTextField		m_TextField		= null;
	private UIButton		m_SendButton	= null;
	private UINode			m_AttachLabel	= null;
	private UIText			m_AttachCountLabel = null;
	private UINode			m_AttachButton	= null;
	
	// Actions
	private Action<UISupportCheckItem>	m_OnSelected = null;
	private Action<string, string, Dictionary<string, string>>	m_SendAction = null;
	private Action<Rect> m_KeyboardRectChanged = null;
	private float		m_OpenState = 0f;
	private bool		m_IsLast = false;
	private Dictionary<string, string>		m_Attaches = new Dictionary<string, string>();
	private List<UISupportAttach> m_AttachNodes = new List<UISupportAttach>(MAX_IMAGES);
	private static int	m_AttachID = 0;

	private void Create (Rect _Rect, SupportItem _Item, bool _Selected, bool _DrawSeparator, bool _IsLast, Action<UISupportCheckItem> _OnSelected, Action<string, string, Dictionary<string, string>> _SendAction, Action<Rect> _KeyboardRectChanged)
	{
		m_OnSelected = _OnSelected;
		m_SupportItem = _Item;
		m_SendAction = _SendAction;
		m_KeyboardRectChanged = _KeyboardRectChanged;
		m_IsLast = _IsLast;

		base.Create(_Rect);

		// The title is measured at the row width minus the checkbox offset and the 40 inset, so
		// the text wraps before the right edge.
		UIStyle		titleStyle	= AppConfig.IS_HD ? UIRender.GetStyle("support_item_title_hd") : UIRender.GetStyle("support_item_title");
		Vector2		titleSize	= titleStyle.CalcScreenSize(m_SupportItem.Title, RectInLCS.width - LABEL_OFFSET - ATTACH_HEIGHT, true);

		m_Background	= UIImage.Create(this, "background", new Rect(), m_IsLast ? UIRender.GetStyle("support_question_back_bottom") : UIRender.GetStyle("support_question_back"));

		// The toggle is at least as tall as the wrapped title, so a long title stays inside the
		// clickable area.
		m_Toggle	= UIToggle.Create(this, "toggle", new Rect(RectInLCS.x + ITEM_OFFSET_HORIZONTAL, RectInLCS.y + ITEM_OFFSET_VERTICAL, RectInLCS.width - ATTACH_HEIGHT, Mathf.Max(RectInLCS.height - 2f * ITEM_OFFSET_VERTICAL, titleSize.y)), _Selected, string.Empty, true, UIRender.GetStyle("support_checkbox"), StateChanged);
		if(_DrawSeparator) { UIImage.Create(this, "separator", new Rect(30f, 0f, RectInLCS.width - 2f * 30f, 2f), UIStyleStateType.Normal, false, UIRender.GetStyle("support_separator"), true, false); }

		m_Label		= UIText.Create(this, "text", new Rect(RectInLCS.x + LABEL_OFFSET + ITEM_OFFSET_HORIZONTAL, RectInLCS.y + ITEM_OFFSET_VERTICAL, titleSize.x, titleSize.y), m_SupportItem.Title, titleStyle);

		// This needs m_Toggle and m_Label to exist already, because BackgroundRect reads them
		// through ContentRect and InlineButton.
		m_Background.Rect = BackgroundRect;
		// If the row starts selected, this builds the content at once.
		UpdateState(_Selected);

		ApplyBoundChildRectToSelf();
	}

	private void CreateContent()
	{
		// The content node is created at its collapsed size, because no child exists yet.
		// UpdateState calls UpdateRects after this method and resizes it.
		m_ContentNode	= UINode.Create(this, "content_node", ContentRect);

		if(m_SupportItem.HasDescription)
		{
			// For right-to-left languages, a copy of the shared style is right-aligned, so the
			// cached style stays unchanged.
			UIStyle		descriptionStyle	= Language.IsRTL ? new UIStyle(UIRender.GetStyle("support_item_description")) { Alignment = TextAnchor.UpperRight } : UIRender.GetStyle("support_item_description");
			string		comment	= m_SupportItem.Body;
			float		width	= RectInLCS.width - ATTACH_HEIGHT;
			float		height	= descriptionStyle.CalcScreenHeight(comment, width - descriptionStyle.Padding.horizontal, true);

			m_CommentNode	= UIText.Create(m_ContentNode, "desc", new Rect(ITEM_OFFSET_HORIZONTAL, 0f, width, height), comment, descriptionStyle);
		}
		if(m_SupportItem.AllowSend)
		{
			// The button is placed before the input and attach controls exist. UpdateRects moves
			// it once they do.
			m_SendButton	= UIButton.Create(m_ContentNode, "send_button", SendButtonRect, Language.Get("POKER_SUPPORT_SEND").ToUpperInvariant(), UIRender.GetStyle("support_send_button"), SendData);
		}

		if(m_SupportItem.AllowMessage)
		{
			m_InputBack	= UIImage.Create(m_ContentNode, "input_back", InputMaxRect, UIRender.GetStyle("support_textbox_back"));

			m_TextField	= UIMultilineTextField.Create(m_ContentNode, "text_field", InputMaxRect, string.Empty, Language.Get("POKER_SUPPORT_DESCRIBE"), UIRender.GetStyle("support_textbox"), INPUT_MAX_LENGTH, true, UIKeyboardType.Message);

			// As the typed text grows, everything below the box is re-laid out.
			m_TextField.OnChangeSize += UpdateRects;
			m_TextField.KeyboardRectChanged += m_KeyboardRectChanged;

			// For correct labels position with scrolling
			m_TextField.EditingStarted += () => {
				// While the keyboard is up, the field is limited to 160 high so labels stay
				// positioned while scrolling; it is restored when editing ends either way.
				m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, 160f);
			};
			m_TextField.EditingEndedChangesConfirmed += (string _S) => {
				m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, InputMaxRect.height);
			};
			m_TextField.EditingEndedChangesReverted += (string _S) => {
				m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, InputMaxRect.height);
			};
		}

		if(HasAttachScreenshotButton)
		{
			UIStyle		AttachButtonLabelStyle		= UIRender.GetStyle("support_item_label");
			string					ButtonString		= Language.Get("POKER_SUPPORT_ATTACH").ToUpperInvariant();
			Rect Rect = AttachButtonMinRect;
			// Width is three 40 units plus the label width, clamped to 320 to 393. For example, a
			// label 150 wide gives 270, which is raised to 320.
			Rect.width = Mathf.Clamp(	ATTACH_HEIGHT * 3f 
										+ AttachButtonLabelStyle.CalcScreenWidth(ButtonString),
										ATTACH_BUTTON_MIN_WIDTH, ATTACH_BUTTON_MAX_WIDTH);

			m_AttachButton = UIButton.Create(m_ContentNode, "attach_button", Rect, string.Empty, UIRender.GetStyle("events_box_decline_button"), AttachScreenshot);

			// The text sits between the icon at x 30 and the count label in the right 45.
			m_AttachLabel = UIText.Create(m_AttachButton, "label_attach", new Rect(70f, -2f, Rect.width - 70f - 50f, Rect.height), ButtonString, AttachButtonLabelStyle);
			m_AttachCountLabel = UIText.Create(m_AttachButton, "m_AttachButton", new Rect(Rect.width - 45f, -2f, ATTACH_HEIGHT, Rect.height), m_Attaches.Count + "/" + MAX_IMAGES, UIRender.GetStyle("support_item_label"));
			UIImage.Create(m_AttachButton, "attach_icon", new Rect(30f, 9f, 24f, 24f), UIRender.GetStyle("support_attach_img"));
		}
	}

	private Rect AttachNodeRect(int _Index)
	{
		// Attachment rows stack 40 apart below the input box. For example, if the box ends at 100,
		// row 0 is at 116 and row 2 is at 196.
		return new Rect(InputMaxRect.x, (m_InputBack.IsNotNULL() ? InputBackgroundRect.yMax + MARGIN : InputMaxRect.y) + _Index * ATTACH_HEIGHT, InputMaxRect.width, ATTACH_HEIGHT);
	}

	private void UpdateRects()
	{
		// Nothing exists to lay out until the row has been opened once.
		if(m_ContentNode.IsNULL()) { return; }

		if(m_AttachLabel.IsNotNULL())
		{
			m_AttachCountLabel.Text = m_Attaches.Count + "/" + MAX_IMAGES;
		}
		if(m_AttachButton.IsNotNULL())
		{
			// The attach button is hidden once three screenshots are attached.
			m_AttachButton.gameObject.SetActive(m_Attaches.Count != MAX_IMAGES);
		}

		if(m_InputBack.IsNotNULL())
		{
			// This must come before the send button, whose y reads m_InputBack.Rect.
			m_InputBack.Rect = InputBackgroundRect;
		}
		if(m_AttachButton.IsNotNULL())
		{
			m_AttachButton.Rect = m_AttachButton.Rect.SetY(AttachButtonMinRect.y);
		}
		if(m_SendButton.IsNotNULL())
		{
			// This must come before ContentRect and BackgroundRect, which read the send button's
			// bottom edge.
			m_SendButton.Rect = SendButtonRect;
		}

		m_Background.Rect = BackgroundRect;
		m_ContentNode.Rect = ContentRect;
		// Collapsing keeps the content alive and only fades it out to alpha 0 and zero height.
		m_ContentNode.SetAlpha(m_OpenState);
		for(int i=0; i < m_AttachNodes.Count; ++i)
		{
			if(m_AttachNodes[i].IsNotNULL())
			{
				// Rows are re-indexed, so deleting a middle attachment closes the gap.
				m_AttachNodes[i].Rect = AttachNodeRect(i);
			}
		}

		ApplyBoundChildRectToSelf();
	}

	private void StateChanged (bool _State)
	{
		UpdateState(_State);

		if(m_OnSelected != null) { m_OnSelected(this); }
	}

	private void UpdateState (bool _State)
	{
		// Content is built lazily on the first open and reused afterwards.
		if(_State && m_ContentNode.IsNULL()) { CreateContent(); }
		m_OpenState = _State ? 1f : 0f;
		UpdateRects();
	}

	private void SendData ()
	{
		if(m_SendAction != null)
		{
			// Keys are filenames without extension and values are full paths. If there is no
			// message box, the text is empty.
			m_SendAction(m_SupportItem.Id, m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty, m_Attaches);
		}
	}

	private void AttachScreenshot()
	{
		if(m_Attaches.Count == MAX_IMAGES) { return; }

		// A processing overlay is shown until either picker callback runs; AddAttach and
		// CancelAttach both destroy it.
		UIProcessing.Instantiate();
		// The static counter gives prompt names that are unique across all items, such as
		// attach_0, then attach_1.
		PhotoPicker.promptPhoto(PhotoPicker.PromptType.Camera, "attach_" + m_AttachID++, (int)UICamera.width, (int)UICamera.height, false, AddAttach, CancelAttach);
	}

	private void DeleteScreenshot(string _Name)
	{
		if(m_Attaches.ContainsKey(_Name))
		{
			m_Attaches.Remove(_Name);
			foreach(UISupportAttach node in m_AttachNodes)
			{
				// Nodes are matched by Title, which AddAttach sets to the same filename key.
				if(node.Title == _Name)
				{
					node.Remove(-1f);
				}
			}
			// After the matching nodes are removed, list entries that IsNULL reports are dropped
			// before re-layout.
			m_AttachNodes.RemoveAll(ExtensionUINode.IsNULL);
			UpdateRects();
		}
		else
		{
			Print.LogError("I don't have image " + _Name + " and can't remove it");
		}
	}

	private void AddAttach(string _Path)
	{
		UIProcessing.DestroyInstance();

		// A path such as /tmp/attach_2.jpg becomes the key attach_2. Dictionary.Add throws if that
		// key is already present.
		string filename = Path.GetFileNameWithoutExtension(_Path);
		if(m_Attaches.Count < MAX_IMAGES)
		{
			m_Attaches.Add(filename, _Path);

			// The new row takes the next free slot index.
			m_AttachNodes.Add(UISupportAttach.Create(m_ContentNode, "attach", AttachNodeRect(m_AttachNodes.Count), 
				filename, DeleteScreenshot));
			
			UpdateRects();
		}
		else
		{
			Print.LogError("I already have " + MAX_IMAGES + " images!");
		}
	}

	public void Clear()
	{
		if(m_TextField.IsNotNULL())
		{
			m_TextField.Text = string.Empty;
		}

		// The content node and its controls remain; only the typed text and the attachments are
		// reset.
		m_Attaches.Clear();
		foreach(UISupportAttach node in m_AttachNodes)
		{
			node.Remove(-1f);
		}
		m_AttachNodes.Clear();

		UpdateRects();
	}

	private void CancelAttach(string _Error)
	{
		UIProcessing.DestroyInstance();
	}
}
