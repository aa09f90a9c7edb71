/*
 * Runs a messaging screen with a list of conversation threads on the left and, on the right, a
 * chat pane holding the message history, an input area and a toolbar of actions for the selected
 * contact. Create asks the server for the thread list. The reply, sometimes after a FindUsers
 * lookup, goes through performThreads, which fills m_Threads, replays buffered live messages and
 * builds the toolbar and list view. Picking a row calls FinishSelectThread, which draws cached
 * messages or requests them through RequestMessageThread. Live messages arrive through
 * EventSink.MessageEnqueue and are held in m_Waiting until m_Threads exists.
 */
using Network.Packets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class UIMessages : UINode
{
	/// <summary>
	/// Width of the thread list column; the chat pane starts at this offset from the content's left
	/// edge.
	/// </summary>
	private const float THREADS_WIDTH = 290f;

	/// <summary>
	/// Subtracted only from the chat pane's width, not its x, so the gap falls at the pane's right
	/// end.
	/// </summary>
	private const float THREADS_SEPARATOR = 5f;

	private UINode m_Content;

	private UINode m_Chat;

	/// <summary>
	/// Null until the server's thread list arrives, and EventSink_MessageEnqueue treats null as
	/// "not loaded yet". New and moved threads are inserted at index 0, so the list runs newest
	/// first.
	/// </summary>
	private List<MessageThread> m_Threads;

	private UIObjectsList m_ThreadView;

	/// <summary>
	/// Holds either a UILoader placeholder while a thread loads or the scrolling UIDraggable with
	/// the messages; CreateMessagesView removes the placeholder kind and reuses the draggable one.
	/// </summary>
	private UINode m_MsgView;

	private UINode m_Toolbar;

	private UIButton m_ViewTable;

	private UIButton m_RemoveFriend;

	/// <summary>
	/// Last input mode built; CreateInputFieldView rebuilds the input area only when this changes
	/// or no input node exists.
	/// </summary>
	private InputFieldType m_InputFieldType;

	private UIMessageTextField m_TextField;

	private UIMessageQuestion m_MessageQuestion;

	private UIMessageRateField m_RateField;

	/// <summary>
	/// Whichever of the three input nodes is showing; its height is subtracted from the message
	/// view so the two do not overlap.
	/// </summary>
	private UINode m_CurrentInputField;

	private UINode m_ScrollView;

	private UINode m_EmptyLabel;

	private MessageThread m_Thread;

	/// <summary>
	/// Set in DoDisable so IsNeedToBeNULL reports true from then on.
	/// </summary>
	private bool m_IsDestroyed;

	/// <summary>
	/// Buffers live messages that arrive before m_Threads is loaded. performThreads replays them
	/// once and then sets this to null.
	/// </summary>
	private List<MessageReceiveEventArgs> m_Waiting = new List<MessageReceiveEventArgs>();

	private Action m_CloseAction;

	/// <summary>
	/// The screenshot upload coroutine now running, kept so a new upload can stop it.
	/// </summary>
	private IEnumerator m_SendAttach;

	/// <summary>
	/// For content at x 0 and width 1000, the chat pane starts at x 290 and is 705 wide, ending 5
	/// units short of the right edge.
	/// </summary>
	private UnityEngine.Rect ChatNodeRect
	{
		get
		{
			UnityEngine.Rect rectInLCS = m_Content.RectInLCS;
			float x = rectInLCS.x + THREADS_WIDTH;
			return new UnityEngine.Rect(x, m_Content.RectInLCS.y, m_Content.RectInLCS.width - (THREADS_WIDTH + THREADS_SEPARATOR), m_Content.RectInLCS.height);
		}
	}

	/// <summary>
	/// Creates "chat_node" on first access, or again after it was removed. Every chat-pane child
	/// (message view, loader, input fields) is parented here.
	/// </summary>
	private UINode ChatNode
	{
		get
		{
			if (m_Chat.IsNULL())
			{
				m_Chat = Create(m_Content, "chat_node", ChatNodeRect);
			}
			return m_Chat;
		}
	}

	/// <summary>
	/// Static, so every instance shares it. It is true while the screen is visible, and it gates
	/// read-marking, view logging and the incoming-message sound.
	/// </summary>
	public static bool Enabled
	{
		get;
		private set;
	}

	/// <summary>
	/// Adds up the Unread counts of all history entries whose event type passes SupportsEventType,
	/// which accepts only ServerEventType.Message.
	/// </summary>
	public static int GetUnreadCount()
	{
		return EventManager.Instance.History.Where(delegate(KeyValuePair<ServerEventType, EventManager.EventsList> _Event)
		{
			ServerEventType key = _Event.Key;
			return SupportsEventType(key);
		}).Sum(delegate(KeyValuePair<ServerEventType, EventManager.EventsList> _Event)
		{
			EventManager.EventsList value = _Event.Value;
			return value.Unread;
		});
	}

	/// <summary>
	/// Without multiview, being enabled means being visible. With multiview, Enabled is left to
	/// OnShow and OnHide.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		EventSink.MessageEnqueue += EventSink_MessageEnqueue;
		if (!Account.instance.EnableMultiview)
		{
			Enabled = true;
		}
	}

	/// <summary>
	/// Drops stored events for threads no longer in the list, then marks the open thread's events
	/// read if its messages are loaded.
	/// </summary>
	public void OnShow()
	{
		Enabled = true;
		DeleteNonExistingThreads(m_Threads);
		StatisticManager.LogUIViewShown("messages");
		if (m_Thread != null && m_Thread.Messages != null)
		{
			StatisticManager.LogMessageThreadShown(m_Thread);
			DeleteEvents(m_Thread);
		}
	}

	public void OnHide()
	{
		Enabled = false;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		// Removes the node immediately (zero delay) and unsubscribes, so later message events no
		// longer reach this instance.
		Remove(0f);
		m_IsDestroyed = true;
		EventSink.MessageEnqueue -= EventSink_MessageEnqueue;
		if (!Account.instance.EnableMultiview)
		{
			Enabled = false;
		}
	}

	/// <summary>
	/// Runs every frame so the view-table and remove-friend buttons follow the contact's online,
	/// in-game and friend status while the screen is open.
	/// </summary>
	private void LateUpdate()
	{
		UpdateToolbarView();
	}

	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	/// <summary>
	/// Creates the component on a new object under _Parent, then builds its layout and starts
	/// loading threads.
	/// </summary>
	public static UIMessages Create(UINode _Parent, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, Action _CloseAction)
	{
		UIMessages uIMessages = UITools.CreateObject<UIMessages>(_Parent, _ID);
		uIMessages.Create(_Rect, _Player, _CloseAction);
		return uIMessages;
	}

	private void Create(UnityEngine.Rect _Rect, PlayerInfo _Player, Action _CloseAction)
	{
		Create(_Rect);
		m_CloseAction = _CloseAction;
		// The inner frame takes the full height minus 53 units; the toolbar below uses those 53
		// units and stops 53 units short of the right edge.
		UIUtils.CreateInnerFrame(this, new UnityEngine.Rect(base.RectInLCS.x, base.RectInLCS.y, base.RectInLCS.width, base.RectInLCS.height - 53f), delegate(UnityEngine.Rect _Area)
		{
			m_Content = Create(this, "content", _Area);
		}, Account.instance.EnableMultiview && UICamera.ScreenRectOffset == RectOffs.zero);
		m_Toolbar = Create(this, "toolbar", new UnityEngine.Rect(base.RectInLCS.x, base.RectInLCS.yMax - 53f, base.RectInLCS.width - 53f, 55f));
		// Loader placeholder shown in the content area until performThreads or the error handler
		// clears it.
		UILoader.Create(m_Content, "loader", m_Content.RectInLCS, string.Empty, null, null, 0f);
		// Assigns m_Threads before replaying m_Waiting. Otherwise EventSink_MessageEnqueue would
		// append to m_Waiting while the loop walks it. The player thread is also selected before
		// the list view exists, so it only has to reach index 0 to be there when the list is
		// built.
		Action<MessageThread[], PlayerInfo> performThreads = delegate(MessageThread[] _Threads, PlayerInfo _SelectPlayer)
		{
			m_Content.RemoveAllNodes();
			bool _Changed = false;
			m_Threads = new List<MessageThread>();
			foreach (MessageThread _Thread in _Threads)
			{
				// Each thread is inserted at index 0, so with the array sorted oldest first, the
				// newest ends up first. A thread with the same player set as one already added is
				// skipped.
				CreateEmptyOrRetriveThread(_Thread, out _Changed);
			}
			foreach (MessageReceiveEventArgs waiting in m_Waiting)
			{
				EventSink_MessageEnqueue(waiting);
			}
			m_Waiting = null;
			CreateToolbarView();
			if (_SelectPlayer != null)
			{
				CreateAndSelectThread(_SelectPlayer);
			}
			CreateThreadsView();
			// Uses the server's array, not m_Threads, so message events for threads the server no
			// longer reports are removed.
			DeleteNonExistingThreads(_Threads);
		};
		GameClient.instance.Send(new GetMessageThreads(delegate(MessageThread[] _Threads)
		{
			if (!this.IsNULL())
			{
				foreach (MessageThread messageThread in _Threads)
				{
					// Links thread players to friend data before sorting and searching, so later
					// lookups see that data.
					messageThread.AssignPlayersWithFriendManager();
				}
				// Sorts ascending by Date; performThreads reverses this into newest first.
				Array.Sort(_Threads, delegate(MessageThread _Time1, MessageThread _Time2)
				{
					return _Time1.Date.CompareTo(_Time2.Date);
				});
				// If a target player is given but no thread with them exists, the player is first
				// looked up on the server. No result means nothing is auto-selected; a lookup
				// error falls back to the given _Player.
				if (_Player != null)
				{
					List<PlayerInfo> players = new List<PlayerInfo>
					{
						Account.instance.Info,
						_Player
					};
					MessageThread thread = GetThread(players, new List<MessageThread>(_Threads));
					if (thread == null)
					{
						GameClient.instance.Send(new FindUsers(_Player.ID, delegate(PlayerInfo[] _Players)
						{
							if (!this.IsNULL())
							{
								performThreads(_Threads, (_Players.Length <= 0) ? null : _Players[0]);
							}
						}, delegate(string _Error)
						{
							if (!this.IsNULL())
							{
								Print.LogError(_Error);
								performThreads(_Threads, _Player);
							}
						}));
						return;
					}
				}
				performThreads(_Threads, _Player);
			}
		}, delegate(string _Error)
		{
			if (!this.IsNULL())
			{
				Print.LogError(_Error);
				// Replaces the loader with a "service unavailable" label. m_Threads stays null, so
				// live messages keep collecting in m_Waiting.
				m_Content.RemoveAllNodes();
				UIText.Create(m_Content, "error", m_Content.RectInLCS, Language.Get("ERROR_SERVICE_UNAVABLE"), UIRender.GetStyle("menu_message_label"));
			}
		}));
	}

	/// <summary>
	/// Builds the list view only once. FindThreads supplies rows, CreateThread draws each one and
	/// FinishSelectThread handles single selection. With no threads, the empty label takes its
	/// place.
	/// </summary>
	private void CreateThreadsView()
	{
		if (m_ThreadView.IsNULL())
		{
			UnityEngine.Rect rectInLCS = m_Content.RectInLCS;
			m_ThreadView = UIObjectsList.Create(m_Content, "threads_view", new UnityEngine.Rect(rectInLCS.x, rectInLCS.y, THREADS_WIDTH, rectInLCS.height), FindThreads, CreateThread, new UIObjectsList.SingleSelector(false, FinishSelectThread), "table_cell_toggle", "table_cell_empty", true, UIDraggable.DraggableBehavior.None, true);
			m_ThreadView.EnableAttribute(UIAttributeClipping.ID, true);
			m_ThreadView.SearchAgainUsingLastQuery(true);
			m_ThreadView.BecomeFocusController(UniqueID);
			if (m_Threads != null && m_Threads.Count > 0)
			{
				if (m_ThreadView.IsNotNULL())
				{
					// The predicate matches every item, so selection goes to the list's front,
					// where the newest or just-created thread sits.
					m_ThreadView.SelectItem((object _Item) => true);
				}
			}
			else
			{
				CreateEmptyThread();
			}
		}
	}

	private void RemoveThread()
	{
		// Only the "yes" button has a delegate, so "no" just closes the dialog.
		UIDialogText.Instantiate("remove_thread_question", Language.Get("REMOVE_THREAD_QUESTION_TITLE"), string.Empty, new UIContentButton[2]
		{
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_NO")
			},
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_YES"),
				Delegate = delegate
				{
					ulong? activeThreadID = GetActiveThreadID();
					if (activeThreadID.HasValue)
					{
						// A local thread still at INVALID_ID was never stored on the server, so it
						// is only dropped from the list without a request.
						if ((activeThreadID.GetValueOrDefault() != MessageThread.INVALID_ID) || !activeThreadID.HasValue)
						{
							GameClient.instance.Send(new RemoveMessageThread(activeThreadID.Value));
						}
						if (m_Thread != null)
						{
							m_Threads.Remove(m_Thread);
						}
						// Refreshes the list after removal. Then it selects the new first thread,
						// or, if none are left, clears the chat pane and toolbar and shows the
						// empty label.
						m_ThreadView.SearchAgainUsingLastQuery(false);
						if (m_Threads != null && m_Threads.Any())
						{
							BeginSelectThread(m_Threads.First());
						}
						else
						{
							if (m_Chat.IsNotNULL())
							{
								m_Chat.Remove();
							}
							m_Thread = null;
							CreateEmptyThread();
							CreateToolbarView();
						}
					}
				},
				Type = UIContentButton.ButtonType.Attention
			}
		}, true, UIPriority.Dialog, UIDialog.BehaviourType.CloseIfHidden, false);
	}

	/// <summary>
	/// Hides the list and centres the label over three quarters of the width. For width 800 the
	/// label starts at x 100 and is 600 wide.
	/// </summary>
	private void CreateEmptyThread()
	{
		m_ThreadView.gameObject.SetActive(false);
		m_EmptyLabel = UIText.Create(m_Content, "messages_empty_label", new UnityEngine.Rect(m_Content.RectInLCS.width / 8f, 0f, 3f * m_Content.RectInLCS.width / 4f, m_Content.RectInLCS.height), Language.Get("MESSAGES_EMPTY_LABEL_TEXT"), UIRender.GetStyle("dialog_message_centered"));
	}

	/// <summary>
	/// Redraws the whole history of _Thread. It reuses the scrolling view when one exists and
	/// otherwise replaces the loader with a new draggable and scroll bar.
	/// </summary>
	private void CreateMessagesView(MessageThread _Thread, bool _Instant)
	{
		if (m_MsgView.IsNotNULL() && !(m_MsgView is UIDraggable))
		{
			m_MsgView.Remove();
		}
		// Marks the thread read only while the screen is visible; otherwise its events stay
		// unread.
		if (Enabled)
		{
			StatisticManager.LogMessageThreadShown(m_Thread);
			DeleteEvents(_Thread);
		}
		UIDraggable uIDraggable = null;
		if (m_MsgView.IsNULL())
		{
			// Leaves room at the bottom for the text field when it exists.
			float height = m_TextField.IsNotNULL() ? m_TextField.RectInLCS.height : 0f;
			uIDraggable = UIDraggable.Create(ChatNode, "profile", new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - height), new Vector2(0f, 1f), UIDraggable.DraggableBehavior.None);
			uIDraggable.EnableAttribute(UIAttributeClipping.ID, true);
			m_MsgView = uIDraggable;
			m_ScrollView = UIScrollView.Create(m_MsgView, "scroll_view", uIDraggable.Rect, uIDraggable, new Vector2(5f, 0f), UIScrollView.Oreintation.Vertical);
		}
		else
		{
			uIDraggable = (m_MsgView as UIDraggable);
			uIDraggable.Movable.RemoveAllNodes();
		}
		// In support threads, control messages are not drawn. Each one sets the input mode
		// instead, and the last one wins. For example, a support "problem solved?" question with
		// no later answer leaves YesNoQuestion, while a later own yes or no answer returns to
		// TextField.
		if (_Thread.Messages != null)
		{
			float posY = 0f;
			string lastDateText = string.Empty;
			UIMessageView uIMessageView = null;
			InputFieldType inputFieldType = InputFieldType.TextField;
			bool isSupport = _Thread.IsSupport;
			foreach (Message item in _Thread.Messages)
			{
				string dateText = UIDateTimeView.ConvertToString(item.Date);
				bool fromContact = item.PlayerID != Account.instance.ID;
				int result;
				// A rating sent by the account owner is shown as stars (0 to 5) on the latest
				// message from the contact, tracked in uIMessageView. With no such message or an
				// out-of-range value, it only logs a warning.
				if (item.IsRateAnswer && !fromContact && isSupport && int.TryParse(item.Stars, out result))
				{
					if (result <= 5 && result >= 0 && uIMessageView.IsNotNULL())
					{
						uIMessageView.Rating = result;
					}
					else
					{
						Print.LogWarning("Can't parse rating from message: " + item.Text);
					}
					inputFieldType = InputFieldType.TextField;
					continue;
				}
				if (item.IsProblemSolvedQuestion && fromContact && isSupport)
				{
					inputFieldType = InputFieldType.YesNoQuestion;
					continue;
				}
				if ((item.IsProblemSolvedYes || item.IsProblemSolvedNo) && !fromContact && isSupport)
				{
					inputFieldType = InputFieldType.TextField;
					continue;
				}
				// Adds a date header whenever the formatted day changes. Three messages over two
				// days get two headers, one before the first message of each day.
				if (dateText != lastDateText)
				{
					UINode uINode = UIDateTimeView.Create(uIDraggable.Movable, "datetime_" + item.ID, new UnityEngine.Rect(0f, posY, uIDraggable.RectInLCS.width, 0f), item.Date);
					posY += uINode.RectInLCS.height;
				}
				lastDateText = dateText;
				// Messages stack top down; posY adds each node's measured height to place the next
				// one.
				UIMessageView messageView = UIMessageView.Create(uIDraggable.Movable, "message_" + item.ID, new UnityEngine.Rect(0f, posY, uIDraggable.RectInLCS.width, 0f), item, null);
				posY += messageView.RectInLCS.height;
				if (item.PlayerID != Account.instance.ID)
				{
					uIMessageView = messageView;
				}
			}
			CreateInputFieldView(inputFieldType);
		}
		// Sizes the scrolling content to fit its children, then scrolls to the newest message,
		// animated unless _Instant.
		uIDraggable.Movable.ApplyBoundChildRectToSelf();
		uIDraggable.MoveToEnd(_Instant);
	}

	/// <summary>
	/// Called after the chat node is resized, for example by the keyboard. It pins the question and
	/// rating fields to the bottom 100 units and shrinks the message view and its scroll bar by the
	/// current input height.
	/// </summary>
	private void RepositionViews()
	{
		UnityEngine.Rect rect = new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100f, ChatNode.RectInLCS.width, 100f);
		if (m_RateField.IsNotNULL())
		{
			m_RateField.Rect = rect;
		}
		if (m_MessageQuestion.IsNotNULL())
		{
			m_MessageQuestion.Rect = rect;
		}
		if (m_MsgView.IsNotNULL())
		{
			float height = m_CurrentInputField.IsNotNULL() ? m_CurrentInputField.RectInLCS.height : 0f;
			m_MsgView.Rect = new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - height);
			if (m_ScrollView.IsNotNULL())
			{
				m_ScrollView.Rect = m_MsgView.Rect;
			}
		}
	}

	/// <summary>
	/// A disabled button is still created but drawn at half alpha.
	/// </summary>
	private UIButton CreateToolbarButton(string _ID, UIStyle _Style, UnityEngine.Rect _Rect, bool _Condition, Action _Action)
	{
		UIButton uIButton = UIButton.Create(m_Toolbar, _ID, _Rect, string.Empty, _Condition, _Style, _Action, UIButtonHoverModificator.GlowEffect);
		if (!_Condition)
		{
			uIButton.Color = new Color(1f, 1f, 1f, 0.5f);
		}
		return uIButton;
	}

	/// <summary>
	/// Resizes only the draggable message view, not a loader, and only when its height differs from
	/// the chat height minus the input height.
	/// </summary>
	private void UpdateInputFieldView()
	{
		if (m_MsgView.IsNotNULL())
		{
			float inputFieldHeight = m_CurrentInputField.IsNotNULL() ? m_CurrentInputField.RectInLCS.height : 0f;
			float height = m_MsgView.RectInLCS.height;
			float targetHeight = ChatNode.RectInLCS.height - inputFieldHeight;
			if (height != targetHeight && m_MsgView is UIDraggable)
			{
				m_MsgView.Rect = new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, targetHeight);
			}
		}
	}

	/// <summary>
	/// Rebuilds the toolbar. The "new message" button sits at the left. For a non-support thread,
	/// contact buttons fill the rightmost six of eight equal slots left after reserving 172 units.
	/// With toolbar width 1000, each slot is 103.5 wide and the first contact button starts 621
	/// from the right. With SendChipsMode 0, the last slot stays empty.
	/// </summary>
	private void CreateToolbarView()
	{
		if (m_Toolbar.IsNotNULL())
		{
			m_Toolbar.RemoveAllNodes();
		}
		else
		{
			return;
		}
		UnityEngine.Rect rectInLCS = m_Toolbar.RectInLCS;
		float reservedWidth = 172f;
		float buttonWidth = (rectInLCS.width - reservedWidth) / 8f;
		float height = rectInLCS.height;
		UnityEngine.Rect rect = new UnityEngine.Rect(rectInLCS.x, rectInLCS.y, buttonWidth, height);
		UIStyle style = UIRender.GetStyle("messages_new_dialog");
		string text = Language.Get("MESSAGES_EMPTY_TOOLTIP_TITLE");
		float labelWidth = style.CalcScreenWidth(text);
		float iconWidth = 50f;
		// The left inset in multiview matches the inner frame drawn in that mode.
		float leftInset = Account.instance.EnableMultiview ? 5f : 0f;
		Action action = delegate
		{
			UIDialogCreateThread.Instantiate(CreateAndSelectThread);
		};
		CreateToolbarButton("new_message", UIRender.GetStyle("messages_toolbar_new_message"), new UnityEngine.Rect(rectInLCS.x + leftInset, rectInLCS.y, iconWidth + labelWidth, height), true, action);
		// Label occupies the middle half of the toolbar height, just after the icon.
		UILabel.Create(m_Toolbar, "new_dialog_label", new UnityEngine.Rect(rect.x + iconWidth + leftInset, height / 4f, labelWidth, height / 2f), text, style);
		if (m_Thread != null && !m_Thread.IsSupport)
		{
			int slotCount = 6;
			rect.x += rectInLCS.width - buttonWidth * (float)slotCount;
			// GetActiveContact returns an empty PlayerInfo rather than null when a thread is
			// selected, so contact != null holds throughout this branch.
			PlayerInfo contact = GetActiveContact();
			CreateToolbarButton("profile", UIRender.GetStyle("messages_toolbar_profile"), rect, contact != null, delegate
			{
				UIDialogProfile.Instantiate(null, contact);
				// Opening a profile also runs the host's close action when one was given.
				if (m_CloseAction != null)
				{
					m_CloseAction();
				}
			});
			rect.x += buttonWidth;
			if (RemoteConfig.SendChipsMode != 0)
			{
				CreateToolbarButton("add_chips", UIRender.GetStyle("messages_toolbar_addchips"), rect, contact != null, delegate
				{
					UIDialogChipsSend.Instantiate(contact);
				});
				rect.x += buttonWidth;
			}
			CreateToolbarButton("send_gift", UIRender.GetStyle("messages_toolbar_gifts"), rect, contact != null, delegate
			{
				UIDialogPlayerPropertyList.Instantiate(contact);
			});
			rect.x += buttonWidth;
			m_RemoveFriend = CreateToolbarButton("remove_friend", UIRender.GetStyle("messages_toolbar_friend_remove"), rect, contact != null, delegate
			{
				UIDialogBuddyRemove.Instantiate(contact);
			});
			rect.x += buttonWidth;
			m_ViewTable = CreateToolbarButton("view_table", UIRender.GetStyle("messages_toolbar_view_table"), rect, true, delegate
			{
				MenuLobby.Instantiate(contact, true, MultiviewSlot.ALL);
			});
			rect.x += buttonWidth;
			CreateToolbarButton("delete_thread", UIRender.GetStyle("messages_toolbar_delete_thread"), rect, true, RemoveThread);
			UpdateToolbarView();
		}
	}

	/// <summary>
	/// Enables view-table only for a contact who is online and in a game, and remove-friend only
	/// for a friend. Other states dim the button to half alpha.
	/// </summary>
	private void UpdateToolbarView()
	{
		PlayerInfo activeContact = GetActiveContact();
		if (m_ViewTable.IsNotNULL())
		{
			bool canViewTable = activeContact != null && activeContact.InGame && activeContact.Online;
			m_ViewTable.Condition = canViewTable;
			m_ViewTable.Color = ((!canViewTable) ? new Color(1f, 1f, 1f, 0.5f) : Color.white);
		}
		if (m_RemoveFriend.IsNotNULL())
		{
			bool isFriend = activeContact != null && activeContact.IsFriend;
			m_RemoveFriend.Condition = isFriend;
			m_RemoveFriend.Color = ((!isFriend) ? new Color(1f, 1f, 1f, 0.5f) : Color.white);
		}
	}

	/// <summary>
	/// Data source for the list view. An empty or whitespace query lists every thread with
	/// opponents. Otherwise the lowercased query is turned into an ID: a non-zero ID must equal a
	/// non-account player's ID, while zero falls back to a nickname prefix match. The break keeps
	/// each thread from being added more than once.
	/// </summary>
	private void FindThreads(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		if (!this.IsNULL())
		{
			ArrayList arrayList = new ArrayList();
			if (m_Threads != null)
			{
				if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()))
				{
					foreach (MessageThread thread in m_Threads)
					{
						if (thread.HasOpponents)
						{
							arrayList.Add(thread);
						}
					}
				}
				else
				{
					_Query = _Query.ToLower();
					ulong queryID = Utility.GenerateIDFromQuery(_Query);
					foreach (MessageThread thread in m_Threads)
					{
						if (!thread.HasOpponents)
						{
							continue;
						}
						PlayerInfo[] players = thread.Players;
						foreach (PlayerInfo playerInfo in players)
						{
							if (!playerInfo.IsAccount)
							{
								if (queryID != 0)
								{
									if (playerInfo.ID == queryID)
									{
										arrayList.Add(thread);
										break;
									}
								}
								else if (!string.IsNullOrEmpty(playerInfo.Nick) && playerInfo.Nick.ToLower().StartsWith(_Query))
								{
									arrayList.Add(thread);
									break;
								}
							}
						}
					}
				}
			}
			// Shows the list again, since CreateEmptyThread may have hidden it.
			m_ThreadView.gameObject.SetActive(true);
			_Response?.Invoke(arrayList, _QueryID, _Reset);
		}
	}

	/// <summary>
	/// Rows are 96 units high; anything other than a MessageThread gets no row.
	/// </summary>
	private UIObjectsListItem CreateThread(UINode _Group, string _Background, object _Item, int _Index)
	{
		if (_Item is MessageThread)
		{
			return UIThreadView.Create(_Group, "thread", new UnityEngine.Rect(0f, 0f, _Group.RectInLCS.width, 96f), _Item as MessageThread, _Background);
		}
		return null;
	}

	private static bool SupportsEventType(ServerEventType _Type)
	{
		if (ServerEventType.Message != _Type)
		{
			return false;
		}
		return true;
	}

	private void OnCantLoadImage()
	{
		UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"), true, UIDialog.BehaviourType.HideIfHidden, false);
		StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
	}

	/// <summary>
	/// Only one upload runs at a time; a new request stops the previous coroutine first.
	/// </summary>
	private void SendAttachToServer(string _AttachFilename)
	{
		if (m_SendAttach != null)
		{
			StopCoroutine(m_SendAttach);
		}
		StartCoroutine(m_SendAttach = SendScreenshotCor(_AttachFilename));
	}

	/// <summary>
	/// Shows a processing overlay, waits, checking at each frame end, until the client is
	/// connected, then builds a multipart form with account, device and app details. If a first
	/// contact exists, its ID goes in as the support ID.
	/// </summary>
	private IEnumerator SendScreenshotCor(string _AttachFilename)
	{
		UIProcessing.Instantiate();
		while (true)
		{
			yield return new WaitForEndOfFrame();
			if (GameClient.instance.IsConnected)
			{
				break;
			}
		}
		string path = $"{AppConfig.DEFAULT_HTTP_SCHEME}{AppConfig.SUPPORT_DOMAIN_NAME}/client/form";
		WWWForm form = new WWWForm();
		form.AddField("token", Account.instance.AuthToken);
		form.AddField("account_id", Account.instance.ID.ToString());
		form.AddField("project", HWUtils.getBundleDisplayName());
		form.AddField("app_version", UnityEngine.Application.version);
		form.AddField("os_version", WWW.EscapeURL(HWUtils.getOSVersion()));
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("language", Language.Current);
		form.AddField("bundle_id", HWUtils.getBundleIdentifier());
		PlayerInfo firstContact = (m_Thread != null) ? m_Thread.FirstContact : null;
		if (firstContact != null)
		{
			form.AddField("support_id", firstContact.ID.ToString());
		}
		// Stops if the screen was removed while waiting for the connection.
		if (this.IsNULL())
		{
			yield break;
		}
		byte[] imageData = Utility.LoadImageFromFile(_AttachFilename, 1048576);
		if (imageData != null)
		{
			form.AddBinaryData("screenshot", imageData, _AttachFilename, "image/jpeg");
		}
		else
		{
			// If the image cannot be loaded, removes the overlay and shows an error dialog instead
			// of posting.
			UIProcessing.DestroyInstance();
			OnCantLoadImage();
			yield break;
		}
		form.AddField("comment", Language.Get("SUPPORT_SCREENSHOT_ATTACHED"));
		// The completion callback hides the overlay and clears the attachment from the text field.
		HttpManager.POST("attach screenshot", path, form, delegate
		{
			UIProcessing.DestroyInstance();
			if (m_TextField.IsNotNULL())
			{
				m_TextField.DeleteScreenshotAttach();
			}
		}, false, false);
	}

	/// <summary>
	/// Ignores blank text and threads without a contact. A thread not yet on the server
	/// (INVALID_ID) is addressed by the contact's player ID; otherwise by thread ID. Only one of
	/// the two is ever set.
	/// </summary>
	private void SendMessageToServer(string _Text)
	{
		if (!string.IsNullOrEmpty(_Text) && !string.IsNullOrEmpty(_Text.Trim()) && m_Thread != null && m_Thread.FirstContact != null)
		{
			ulong? playerID = null;
			if (m_Thread.ID == MessageThread.INVALID_ID)
			{
				playerID = m_Thread.FirstContact.ID;
			}
			ulong? threadID = null;
			if (m_Thread.ID != MessageThread.INVALID_ID)
			{
				threadID = m_Thread.ID;
			}
			GameClient.instance.Send(new PostMessage(playerID, threadID, _Text.Trim()));
			SoundManager.instance.PlaySfx2D("MsgOut");
		}
	}

	/// <summary>
	/// Finds or creates the two-person thread between the account and _Player, moves it to the
	/// front and selects it.
	/// </summary>
	private void CreateAndSelectThread(PlayerInfo _Player)
	{
		List<PlayerInfo> players = new List<PlayerInfo>
		{
			Account.instance.Info,
			_Player
		};
		bool _Changed = false;
		MessageThread thread = CreateEmptyOrRetriveThread(players, out _Changed);
		MoveThreadToFirstAndSelect(thread);
	}

	/// <summary>
	/// Returns the thread with exactly this player set, or inserts a local placeholder at the front
	/// with INVALID_ID and the current time. Returns null while the list is not loaded; _Changed is
	/// true only when a thread was added.
	/// </summary>
	private MessageThread CreateEmptyOrRetriveThread(List<PlayerInfo> _Players, out bool _Changed)
	{
		_Changed = false;
		if (m_Threads == null)
		{
			return null;
		}
		MessageThread thread = GetThread(_Players, m_Threads);
		if (thread == null)
		{
			m_Threads.Insert(0, thread = new MessageThread(MessageThread.INVALID_ID, 0, 0, true, _Players, null, DateTime.Now));
			if (m_EmptyLabel.IsNotNULL())
			{
				m_EmptyLabel.Remove();
			}
			thread.AssignPlayersWithFriendManager();
			_Changed = true;
		}
		return thread;
	}

	/// <summary>
	/// Copies only the header fields of a server thread. The messages start as null, so they are
	/// fetched when the thread is opened.
	/// </summary>
	private MessageThread CreateEmptyOrRetriveThread(MessageThread _Thread, out bool _Changed)
	{
		_Changed = false;
		if (m_Threads == null)
		{
			return null;
		}
		MessageThread thread = GetThread(new List<PlayerInfo>(_Thread.Players), m_Threads);
		if (thread == null)
		{
			m_Threads.Insert(0, thread = new MessageThread(_Thread.ID, _Thread.ReadLimit, 0, false, _Thread.Players, null, _Thread.Date));
			if (m_EmptyLabel.IsNotNULL())
			{
				m_EmptyLabel.Remove();
			}
			thread.AssignPlayersWithFriendManager();
			_Changed = true;
		}
		return thread;
	}

	/// <summary>
	/// Matches by set equality of player IDs, so order does not matter: {A, B} finds a thread
	/// stored as {B, A}.
	/// </summary>
	private MessageThread GetThread(List<PlayerInfo> _Players, List<MessageThread> _Threads)
	{
		HashSet<ulong> _HashKey = Utility.CreateHashSetFromPlayers(_Players);
		return (_Threads == null) ? null : _Threads.FirstOrDefault((MessageThread _Thread) => _Thread.HashKey.SetEquals(_HashKey));
	}

	private MessageThread GetThread(ulong _ID)
	{
		return (m_Threads == null) ? null : m_Threads.FirstOrDefault((MessageThread _Thread) => _Thread.ID == _ID);
	}

	private PlayerInfo GetActiveContact()
	{
		if (m_Thread != null)
		{
			return m_Thread.FirstContact ?? new PlayerInfo();
		}
		return null;
	}

	private ulong? GetActiveThreadID()
	{
		return (m_Thread != null) ? new ulong?(m_Thread.ID) : null;
	}

	/// <summary>
	/// Moves _Thread to index 0, refreshes the list so the order shows, and selects it. If the list
	/// view does not exist yet, only the reorder happens.
	/// </summary>
	private void MoveThreadToFirstAndSelect(MessageThread _Thread)
	{
		if (_Thread != null)
		{
			if (m_Threads != null && m_Threads.Count > 1)
			{
				for (int i = 0; i < m_Threads.Count; i++)
				{
					if (m_Threads[i] == _Thread)
					{
						m_Threads.RemoveAt(i);
						m_Threads.Insert(0, _Thread);
						if (m_EmptyLabel.IsNotNULL())
						{
							m_EmptyLabel.Remove();
						}
						break;
					}
				}
			}
			if (m_ThreadView.IsNotNULL())
			{
				m_ThreadView.SearchAgainUsingLastQuery(false);
			}
			BeginSelectThread(_Thread);
		}
	}

	private void BeginSelectThread(MessageThread _Thread)
	{
		if (!m_ThreadView.IsNULL())
		{
			m_ThreadView.SelectItem((object _Item) => _Item.Equals(_Thread));
		}
	}

	/// <summary>
	/// Selection callback from the list view. Reselecting a thread with the same player set does
	/// nothing. A thread not yet on the server gets the toolbar and text field but no history.
	/// </summary>
	private void FinishSelectThread(object _Thread)
	{
		if (_Thread is MessageThread)
		{
			MessageThread messageThread = _Thread as MessageThread;
			if (m_Thread == null || !m_Thread.HashKey.SetEquals(messageThread.HashKey))
			{
				if (m_MsgView.IsNotNULL())
				{
					m_MsgView.Remove();
				}
				m_Thread = messageThread;
				CreateToolbarView();
				CreateInputFieldView(InputFieldType.TextField);
				if (m_Thread.ID != MessageThread.INVALID_ID)
				{
					if (m_Thread.Messages == null)
					{
						RequestMessageThread(m_Thread.ID, null, true);
					}
					else
					{
						CreateMessagesView(m_Thread, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fetches a thread, or the part from _LastMsgID on. A loader is shown only when the request is
	/// for the thread on screen. The reply is merged into the local thread, and the list is
	/// refreshed when a thread or player was added.
	/// </summary>
	private void RequestMessageThread(ulong _ThreadID, ulong? _LastMsgID, bool _InstantScroll)
	{
		if (_ThreadID != MessageThread.INVALID_ID)
		{
			if (m_Thread != null && _ThreadID == m_Thread.ID)
			{
				if (m_MsgView.IsNotNULL())
				{
					m_MsgView.Remove();
				}
				float height = m_TextField.IsNotNULL() ? m_TextField.RectInLCS.height : 0f;
				m_MsgView = UILoader.Create(ChatNode, "loader", new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - height), string.Empty, null, null, 0f);
			}
			GameClient.instance.Send(new GetMessageThread(_ThreadID, _LastMsgID, delegate(MessageThread _Thread)
			{
				if (!this.IsNULL())
				{
					bool _Changed = false;
					_Thread.AssignPlayersWithFriendManager();
					MessageThread messageThread = CreateEmptyOrRetriveThread(_Thread, out _Changed);
					if (messageThread != null)
					{
						// A matched thread whose ID is ulong.MaxValue takes the ID from the
						// server's copy.
						if (messageThread.ID == ulong.MaxValue)
						{
							messageThread.ID = _Thread.ID;
						}
						if (messageThread.CombinePlayers(_Thread))
						{
							_Changed = true;
						}
						bool messagesChanged = messageThread.CombineMessages(_Thread);
						if (!messageThread.Complete && _Thread.Complete)
						{
							messageThread.Complete = true;
							messagesChanged = true;
						}
						// Redraws only if the merged thread is the one on screen and its messages
						// or completeness changed.
						if (m_Thread != null && m_Thread.ID == messageThread.ID && messagesChanged)
						{
							CreateMessagesView(m_Thread, _InstantScroll);
						}
					}
					if (_Changed)
					{
						m_ThreadView.SearchAgainUsingLastQuery(false);
					}
				}
			}, Print.LogError));
		}
	}

	private IEnumerator WaitAndPlaySound(string _ClipName)
	{
		// Plays the clip after half a second.
		yield return new WaitForSeconds(0.5f);
		SoundManager.instance.PlaySfx2D(_ClipName);
	}

	private static void DeleteEvents(MessageThread _Thread)
	{
		// Marks read and removes every stored Message event belonging to _Thread's ID.
		EventManager.Instance.ReadAndRemoveEvents(ServerEventType.Message, true, (MessageReceiveEventArgs _Args) => _Args.Message.ThreadID == _Thread.ID);
	}

	private static void DeleteNonExistingThreads(List<MessageThread> _Threads)
	{
		if (_Threads != null)
		{
			DeleteNonExistingThreads(_Threads.ToArray());
		}
	}

	private static void DeleteNonExistingThreads(MessageThread[] _Threads)
	{
		if (_Threads != null)
		{
			List<ulong> existingThreadIds = (from t in _Threads
			select t.ID).ToList();
			// Removes Message events whose thread ID is not among the given threads.
			EventManager.Instance.ReadAndRemoveEvents(ServerEventType.Message, true, (MessageReceiveEventArgs _Args) => !existingThreadIds.Contains(_Args.Message.ThreadID));
		}
	}

	/// <summary>
	/// Ignores offline messages and buffers messages that arrive before loading. A message for a
	/// loaded thread is added, redrawn if on screen and, unless the user is typing or it is a
	/// deletion, moves its thread to the top. Otherwise the thread is fetched from that message on.
	/// </summary>
	private void EventSink_MessageEnqueue(MessageReceiveEventArgs _Args)
	{
		if (!_Args.Offline)
		{
			if (m_Threads == null)
			{
				m_Waiting.Add(_Args);
				return;
			}
			MessageThread thread = GetThread(_Args.Message.ThreadID);
			if (thread != null && thread.Messages != null)
			{
				if (thread.Add(_Args.Message))
				{
					if (m_Thread != null && m_Thread.ID == thread.ID)
					{
						CreateMessagesView(m_Thread, false);
					}
					if ((!m_TextField.IsNotNULL() || !m_TextField.IsEditing) && !_Args.Message.Deleted)
					{
						MoveThreadToFirstAndSelect(thread);
					}
				}
			}
			else if (!_Args.Message.Deleted)
			{
				RequestMessageThread(_Args.Message.ThreadID, _Args.Message.ID, false);
			}
			// Plays the incoming sound only while visible, for messages from others that are not
			// deletions.
			if (Enabled && _Args.Message.PlayerID != Account.instance.ID && !_Args.Message.Deleted)
			{
				StartCoroutine(WaitAndPlaySound("MsgIn"));
			}
		}
	}

	/// <summary>
	/// Rebuilds the input area only when none exists or the mode changed. It removes all three
	/// kinds first, so only one is ever present. If nothing else changed, it only updates whether
	/// the attach button is shown, which it does for support threads.
	/// </summary>
	private void CreateInputFieldView(InputFieldType _InputFieldType)
	{
		bool isSupport = m_Thread != null && m_Thread.IsSupport;
		if ((m_TextField.IsNULL() && m_MessageQuestion.IsNULL() && m_RateField.IsNULL()) || m_InputFieldType != _InputFieldType)
		{
			m_InputFieldType = _InputFieldType;
			if (m_TextField.IsNotNULL())
			{
				m_TextField.Remove();
			}
			if (m_MessageQuestion.IsNotNULL())
			{
				m_MessageQuestion.Remove();
			}
			if (m_RateField.IsNotNULL())
			{
				m_RateField.Remove();
			}
			switch (_InputFieldType)
			{
			case InputFieldType.TextField:
				m_TextField = UIMessageTextField.Create(ChatNode, "textfield", ChatNode.RectInLCS, string.Empty, 118, "messages_send_button", SendMessageToServer, false, SendAttachToServer, true);
				m_TextField.AttachButtonSupport = isSupport;
				m_TextField.OnChangeSize += UpdateInputFieldView;
				m_TextField.KeyboardRectChanged += UpdateRect;
				// When the text field goes away, lays out again as if a zero-height keyboard sat
				// at the bottom of the screen.
				m_TextField.OnRemove += delegate
				{
					UpdateRect(new UnityEngine.Rect(0f, UICamera.height, UICamera.width, 0f));
				};
				m_TextField.BecomeFocusController(UniqueID);
				m_CurrentInputField = m_TextField;
				break;
			case InputFieldType.YesNoQuestion:
				m_MessageQuestion = UIMessageQuestion.Create(ChatNode, "support_question", new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100f, ChatNode.RectInLCS.width, 100f), Message.ProblemSolvedQuestion, delegate
				{
					StatisticManager.LogSupportProblemSolvedAnswered(true);
					SendMessageToServer("__SUPPORT_PROBLEM_SOLVED_YES");
					CreateInputFieldView(InputFieldType.TextField);
				}, delegate
				{
					StatisticManager.LogSupportProblemSolvedAnswered(false);
					SendMessageToServer("__SUPPORT_PROBLEM_SOLVED_NO");
					CreateInputFieldView(InputFieldType.TextField);
				});
				m_CurrentInputField = m_MessageQuestion;
				StatisticManager.LogSupportProblemSolvedShowen();
				break;
			case InputFieldType.RateField:
				m_RateField = UIMessageRateField.Create(ChatNode, "support_rate_answer", new UnityEngine.Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100f, ChatNode.RectInLCS.width, 100f), Message.RateAnswer, delegate(int _Stars)
				{
					SendMessageToServer("__SUPPORT_RATE_ANSWER" + _Stars);
					CreateInputFieldView(InputFieldType.TextField);
				});
				m_CurrentInputField = m_RateField;
				break;
			}
			UpdateInputFieldView();
		}
		else if (m_TextField.IsNotNULL() && isSupport != m_TextField.AttachButtonSupport)
		{
			m_TextField.AttachButtonSupport = isSupport;
		}
	}

	/// <summary>
	/// Fits the chat pane above the on-screen keyboard. If the keyboard top is above the content
	/// bottom, the chat height becomes the gap above it, scaled to local units, and the text field
	/// sits at the bottom. For content at y 0, keyboard at y 250, field height 118 and scale 1:
	/// chat height 250, field at y 132. With the keyboard below the content, the field spans the
	/// full chat height from y 0.
	/// </summary>
	private void UpdateRect(UnityEngine.Rect _KbRect)
	{
		UnityEngine.Rect chatNodeRect = ChatNodeRect;
		UnityEngine.Rect rect = m_TextField.Rect;
		if (_KbRect.y < m_Content.RectInWCS.yMax)
		{
			float gapAboveKeyboard = _KbRect.y - m_Content.RectInWCS.y;
			if (!Mathf.Approximately(base.transform.lossyScale.y, 0f))
			{
				// If the gap is not larger than the field, the height becomes the smaller of the
				// field height and the keyboard's y. The zero-scale check avoids dividing by zero.
				chatNodeRect.height = ((((!(gapAboveKeyboard > rect.height)) ? Math.Min(rect.height, _KbRect.y) : gapAboveKeyboard) / base.transform.lossyScale.y));
			}
			rect.height = Math.Min(rect.height, chatNodeRect.height);
			rect.y = chatNodeRect.height - rect.height;
		}
		else
		{
			rect.y = 0f;
			rect.height = chatNodeRect.height;
		}
		ChatNode.Rect = chatNodeRect;
		m_TextField.Rect = rect;
		m_TextField.MaxArea = ChatNode.RectInLCS;
		RepositionViews();
	}
}
