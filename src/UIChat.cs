/*
 * Builds a chat panel from a background, an optional full-panel close button, an input field and a
 * clipped, draggable message list. New messages come through the dispatcher's EntityAdded event
 * and are appended at the bottom. The oldest message is trimmed once the count passes its limit.
 * RebuildAllMessages moves the shown nodes into a history stack. DisplayChatEntity, also run on
 * each list update, pops them back before the first shown node while that node is visible.
 * m_CompleteAction gets (true, text) on send and (false, empty) on close or revert.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIChat : UINode
{
	public interface		IDispatcher
	{
		event Action<IEntity>	EntityAdded;
	}

	public interface		IEntity
	{
		UIChatNode				Create							(UINode _Group, string _ID, Rect _Rect);
	}

	const int										MAXIMUM_VISIBLE_LINES = 40;
	private	IDispatcher								m_Dispatcher;
	private	UIDraggable								m_Messages;
	private	UIMessageTextField						m_TextField;
	/// <summary>
	/// Most recently revealed node, the one at the top.
	/// </summary>
	private UIChatNode								m_ChatEntity;
	private UINode									m_BlackScreen;
	/// <summary>
	/// Hidden nodes awaiting reveal; the top of the stack goes next before the first shown node.
	/// </summary>
	private	Stack<UIChatNode>						m_History				= new Stack<UIChatNode>();
	private	LinkedList<UIChatNode>					m_Entities				= new LinkedList<UIChatNode>();
	private	float									m_Margin;
	private Action<bool, string>					m_CompleteAction;
	private Action<Rect>							m_KbRectChanged;
	private Func<bool>								m_KeyboardReactionResolver;
	private int										m_NumLines;
	private UINode									m_CloseButton;

	public					string					Text
	{
		get
		{
			return(m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty);
		}
	}

	public					UIMessageTextField		TextField
	{
		get
		{
			return(m_TextField);
		}
	}

	public	static	UIChat	Create					(UINode _Group, string _ID, Rect _Rect, IDispatcher _Dispatcher, float _Margin, Action<Rect> _KbRectChanged, Func<bool> _KeyboardReactionResolver, Action<bool, string> _CompleteAction, bool _DarkStyle, bool _SmallButton, UIStyle _Background = null)
	{
		UIChat		_Node		= UITools.CreateObject<UIChat>(_Group,_ID);
		_Node.Create(_Rect, _Dispatcher, _Margin, _KbRectChanged, _KeyboardReactionResolver, _CompleteAction, _DarkStyle, _SmallButton, _Background);
		return(_Node);
	}

	public			void						Create					(Rect _Rect, IDispatcher _Dispatcher, float _Margin, Action<Rect> _KbRectChanged, Func<bool> _KeyboardReactionResolver, Action<bool, string> _CompleteAction, bool _DarkStyle, bool _SmallButton, UIStyle _Background)
	{
		Create(_Rect);

		// Set all default values.

		m_Dispatcher				= _Dispatcher;
		m_Margin					= _Margin;
		m_KbRectChanged				= _KbRectChanged;
		m_CompleteAction			= _CompleteAction;
		m_KeyboardReactionResolver	= _KeyboardReactionResolver;

		// Hook on the chat dispatcher event.
		if (m_Dispatcher != null)
		{
			m_Dispatcher.EntityAdded += AddChatEntity;
		}

		// Create black screen.
		m_BlackScreen				= UIImage.Create(this, "background", UICamera.ScreenRectOffset.Add(RectInLCS), _Background ?? UIRender.GetStyle("game_char_background_hd"));

		if (m_CompleteAction != null)
		{
			// Close button
			m_CloseButton			= UIButton.Create
			(
				this,
				"button_close",
				RectInLCS,
				string.Empty,
				UIStyle.none,
				() => m_CompleteAction(false, string.Empty),
				null
			);
		}

		// Create input field and the submit button.
		m_TextField					= UIMessageTextField.Create(this, "text_field", RectInLCS, string.Empty, _SmallButton ? 100 : 118, "messages_send_button", SendChatMessage, _DarkStyle);
		m_TextField.OnChangeSize	+= UpdateInputFieldView;
		m_TextField.KeyboardRectChanged += UpdateChatArea;
		m_TextField.ChangesReverted	+= OnRevertChanges;

		// Create chat view.
		m_Messages					= UIDraggable.Create(this, "messages", new Rect(RectInLCS.x, RectInLCS.y + m_Margin, RectInLCS.width, RectInLCS.height - m_TextField.RectInLCS.height - m_Margin * 2), new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
		m_Messages.OnUpdate			+= DisplayChatEntity;
		m_Messages.EnableAttribute	(UIAttributeClipping.ID);
		// Content starts as a zero-height strip at the list's bottom edge and grows upward.
		m_Messages.Movable.Rect		= new Rect(0, m_Messages.RectInLCS.yMax, RectInLCS.width, 0);
		DisplayChatEntity			(true);

		// Content shorter than the list is shifted up by the gap so it starts at the list's top.
		if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
		{
			Vector2 _Offset		= m_Messages.Movable.Offset;
			_Offset.y			-= m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin;
			m_Messages.Movable.Offset = _Offset;
		}

		BecomeFocusController();
	}

	public			void						BeginChating			()
	{
		if (m_TextField.IsNotNULL())
		{
			m_TextField.BeginEditing();
		}
	}

	public			void						SetText					(string _Text)
	{
		if (_Text == null) return;
		if (m_TextField.IsNotNULL())
		{
			m_TextField.Text	= _Text;
		}
	}

	public			void						RebuildAllMessages		()
	{
		if (m_Messages.IsNULL()) return;

		// Push all entities to the history stack.
		foreach(UIChatNode _Entity in m_Entities)
		{
			// Pushing oldest first means the newest node pops first, so the list is rebuilt
			// bottom-up at the current width.
			m_History.Push(_Entity);
			_Entity.gameObject.SetActive(false);
		}

		// Clear chat entities.
		m_Entities.Clear();
		m_NumLines				= 0;

		m_ChatEntity			= null;

		// The handler is detached while scroll state and content rect are reset, then called
		// directly.
		m_Messages.OnUpdate		-= DisplayChatEntity;
		m_Messages.ResetMoves	();
		m_Messages.Movable.Rect	= new Rect(0, m_Messages.RectInLCS.yMax, RectInLCS.width, 0);
		m_Messages.OnUpdate		+= DisplayChatEntity;
		DisplayChatEntity		(true);

		if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
		{
			Vector2 _Offset		= m_Messages.Movable.Offset;
			_Offset.y			-= m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin;
			m_Messages.Movable.Offset = _Offset;
		}
	}

	public			void						ChangeCheckFocus	(bool _Check)
	{
		m_TextField.ChangeCheckFocus(_Check);
	}

	protected		override	void			UpdateSizes				(Rect _Prev, Rect _New)
	{
		base.UpdateSizes	(_Prev, _New);

		if (m_TextField.IsNotNULL())
		{
			m_TextField.MaxArea	= RectInLCS;
		}

		if (m_BlackScreen.IsNotNULL())
		{
			m_BlackScreen.Rect	= RectInLCS;
		}

		if (m_CloseButton.IsNotNULL())
		{
			m_CloseButton.Rect	= RectInLCS;
		}

		UpdateInputFieldView	();
	}

	protected		override	void			DoEnable				()
	{
		base.DoEnable			();
		if (m_Messages.IsNotNULL())
		{
			// Scrolls to the newest messages each time the panel is enabled.
			m_Messages.MoveToEnd(true);
		}
	}

	protected		override	void			DoDestroy				()
	{
		if (m_Dispatcher != null)
		{
			// Unhooked so the dispatcher and field stop calling into this destroyed node.
			m_Dispatcher.EntityAdded -= AddChatEntity;
		}
		if (m_TextField.IsNotNULL())
		{
			m_TextField.OnChangeSize		-= UpdateInputFieldView;
			m_TextField.KeyboardRectChanged -= UpdateChatArea;
			m_TextField.ChangesReverted -= OnRevertChanges;
		}
		base.DoDestroy();
	}

	private			void						DisplayChatEntity		(bool _Instant, bool _Scrolled = false)
	{
		// The loop keeps pulling from history while nothing is placed yet or the top node is
		// visible. Scrolling toward older messages therefore reveals more, and null entries are
		// skipped.
		while ((m_ChatEntity.IsNULL() || m_Messages.IsVisible(m_ChatEntity)) && m_History.Count > 0)
		{
			UIChatNode		_NextEntity	= m_History.Pop();
			if (_NextEntity.IsNULL()) continue;

			m_ChatEntity				= _NextEntity;
			m_ChatEntity.gameObject.SetActive(true);

			m_Entities.AddFirst(m_ChatEntity);

			Rect			_Messages	= m_Messages.Movable.RectInLCS;
			Rect			_Message	= m_ChatEntity.Rebuild(_Messages.width);

			// The node is placed just before the content top, and the content grows by its height,
			// so existing nodes keep their positions.
			m_ChatEntity.Rect			= new Rect(0, _Messages.yMin - _Message.height, _Message.width, _Message.height);
			m_Messages.Movable.RectInLCS= Rect.MinMaxRect(_Messages.xMin, _Messages.yMin - _Message.height, _Messages.xMax, _Messages.yMax);

			// The post-increment compares the old count: at 41 the test 41 > 40 passes, the count
			// becomes 42, and the rest of the history is dropped.
			if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
			{
				m_History.Clear();
			}
		}
	}

	private			void						OnRevertChanges			(string _Text)
	{
		if (m_CompleteAction != null)
		{
			m_CompleteAction(false, string.Empty);
		}
	}

	private			void						UpdateChatArea			(Rect _KeyboardRect)
	{
		// A resolver returning false makes the panel ignore the keyboard change.
		if(m_KeyboardReactionResolver != null && !m_KeyboardReactionResolver())
		{
			return;
		}
		if (m_KbRectChanged != null)
		{
			m_KbRectChanged(_KeyboardRect);
		}

		if (m_TextField.IsNotNULL())
		{
			// Overlap is how far the panel's bottom reaches past the keyboard's top, clamped at
			// zero. A panel ending at 800 over a keyboard starting at 500 loses 300.
			float	_Height	= RectInWCS.yMax - _KeyboardRect.yMin;
			m_TextField.MaxArea	= new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, RectInLCS.height - Mathf.Max(0f, _Height));
			UpdateInputFieldView();
		}
	}

	private			void						UpdateInputFieldView	()
	{
		if (m_Messages.IsNotNULL())
		{
			// The list ends two margins above the field's top, or spans the full height without a
			// field.
			m_Messages.RectInLCS	= new Rect(0f, 0f, RectInLCS.width, (m_TextField.IsNotNULL() ? m_TextField.Rect.yMin : RectInLCS.height) - m_Margin * 2f);
		}
	}

	private			void						AddChatEntity			(IEntity _Entity)
	{
		if (m_Messages.IsNULL()) return;

		Rect			_Messages	= m_Messages.Movable.RectInLCS;
		UIChatNode		_ChatEntity = UIChatNode.Create(m_Messages.Movable, "message", new Rect(0f, _Messages.yMax, RectInLCS.width, 0f), _Entity);

		if (_ChatEntity.IsNotNULL())
		{
			m_Entities.AddLast(_ChatEntity);

			_Messages				= Rect.MinMaxRect(_Messages.xMin, _Messages.yMin, _Messages.xMax, _ChatEntity.Rect.yMax);
			// Past the limit the history is dropped and the oldest shown node removed. The content
			// top then moves to that node's bottom, so from the 42nd message on each add leaves 41
			// shown.
			if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
			{
				m_History.Clear();
				LinkedListNode<UIChatNode> _Node	= m_Entities.First;
				if (_Node != null)
				{
					m_Entities.RemoveFirst();
					--m_NumLines;
					var	_RectNode			= _Node.Value.Rect;
					_Node.Value.Remove(-1);
					_Messages				= Rect.MinMaxRect(_Messages.xMin, _RectNode.yMax, _Messages.xMax, _Messages.yMax);
				}
			}
			m_Messages.Movable.RectInLCS	= _Messages;
			m_Messages.MoveToEnd();
		}
	}

	private			void						SendChatMessage			(string _Text)
	{
		// Whitespace-only text is ignored. Otherwise the field is cleared and the untrimmed text
		// is passed on.
		if (string.IsNullOrEmpty(_Text) || string.IsNullOrEmpty(_Text.Trim())) return;

		m_TextField.Text		= string.Empty;
		if (m_CompleteAction != null)
		{
			m_CompleteAction(true, _Text);
		}
	}
}
