/*
 * Shows dealer messages as animated popups, one at a time, and queues any that arrive while a
 * popup is on screen. Message shows a popup at once only when the queue is empty and no popup is
 * current. Each popup removes itself in Update once its lifetime is over, then calls Pop on its
 * dealer. Pop clears m_Current and builds the next popup from the queue, so queued messages appear
 * in the order they arrived.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDealer : UINode
{
	// PUBLIC CLASSES

	public class UIDealerMessage : UIPopupElement
	{
		/// <summary>
		/// Lifetime in seconds, counted from m_StartTime. CanShow also subtracts the animation
		/// duration from it.
		/// </summary>
		const float NOTIFICATION_LIFE_TIME	= 3.0f;
		const float MAX_WIDTH				= 200;
		const float HEIGHT					= 60; 
		const float POSITION_OFFSET			= -7.0f;

		float						m_StartTime;

		string						m_Message;
		GUIDealer					m_Dealer;
		MultiviewSlot				m_Slot;

		public static UIDealerMessage Create(UINode _Parent, string _ID, GUIDealer _Dealer, string _Message, Roulette _Roulette)
		{
			UIDealerMessage Result = UITools.CreateObject<UIDealerMessage>(_Parent, _ID);
			Result.Create(_Message, _Roulette, _Dealer);
			return Result;
		}

		static Vector2 PositionOffset
		{
			get
			{
				// The HD layout places the popup further left and lower than the non-HD layout.
				return AppConfig.IS_HD ? new Vector2(-170.0f, -60.0f) : new Vector2(0.0f, -140.0f);
			}
		}

		static UIStyle MessageStyle
		{
			get { return UIRender.GetStyle("dealer_message"); }
		}

		protected override void Update()
		{
			if (Time.time > m_StartTime + NOTIFICATION_LIFE_TIME)
			{
				// Pop runs after Remove. Pop ignores any popup that is not the dealer's current
				// one, so only the current popup can move the queue on.
				Remove(-1.0f);
				if (m_Dealer.IsNotNULL())
				{
					m_Dealer.Pop(this);
				}
			}

			base.Update();
		}

		void Create(string _MessageID, Roulette _Roulette, GUIDealer _Dealer)
		{
			m_Slot		= _Roulette.Slot;
			m_Dealer	= _Dealer;
			m_StartTime	= Time.time;

			// The ID is turned into display text through the roulette. The same ID is passed to
			// PlayVoice below.
			m_Message	= _Roulette.GetMessage(_MessageID);

			//calculate message size
			Vector2 MessageSize = GetMessageSize(MessageStyle);
			// AlignRect moves the rect left by (width - MAX_WIDTH) and up by (height - HEIGHT).
			// This keeps the right and bottom edges fixed whatever the text size. For example, a
			// 150-wide rect moves 50 to the right, so its right edge stays 200 past the anchor x.
			Rect TargetRect = GetTargetRect(MessageSize);
			TargetRect = AlignRect(TargetRect);

			//animation pos
			Vector2 StartPos = new Vector2(TargetRect.x, TargetRect.y);
			// On HD the popup slides 250 along y. Otherwise it slides along x by its own width
			// plus the screen's right offset.
			Vector2 EndPos = StartPos + GetAnimationDistance(TargetRect.size);

			//create panel
			Create(new UISize(TargetRect.width, TargetRect.height), StartPos, EndPos);

			UILabel.Create(this, "message", RectInLCS, m_Message, MessageStyle);
			
			//voice
			_Roulette.SoundStore.PlayVoice(_MessageID);
		}

		Vector2 GetMessageSize(UIStyle _MessageStyle)
		{
			// Text is wrapped at MAX_WIDTH first, and the resulting size is then converted to
			// screen units.
			return _MessageStyle.CalcScreenSize(_MessageStyle.CalcSize(m_Message, MAX_WIDTH));
		}

		Rect GetTargetRect(Vector2 _Size)
		{
			return new Rect(
				UICamera.width + POSITION_OFFSET - MAX_WIDTH + PositionOffset.x,
				UICamera.height + POSITION_OFFSET + PositionOffset.y,
				_Size.x,
				_Size.y);
		}

		Vector2 GetAnimationDistance(Vector2 _Size)
		{
			return AppConfig.IS_HD ? new Vector2(0.0f, 250.0f) : new Vector2(_Size.x + UICamera.ScreenRectOffset.right, 0.0f);
		}

		Rect AlignRect(Rect _Rect)
		{
			Rect Result = _Rect;
			Result.x -= Result.width - MAX_WIDTH;
			Result.y -= Result.height - HEIGHT; 
			return Result;
		}

		// show message only while there is time left to play the animation before it disappears
		protected override bool CanShow()
		{
			// With the 3 s lifetime and an animation duration of 0.5 s, for example, the popup may
			// show only during its first 2.5 s.
			return Time.time < m_StartTime + NOTIFICATION_LIFE_TIME - AnimationDuration;
		}

		protected override MultiviewSlot GetLinkedMultiviewSlot()
		{
			return m_Slot;
		}
	}

	// PUBLIC METHODS
	
	public static GUIDealer	Instantiate(Roulette _Roulette)
	{
		GUIDealer Result = UITools.CreateObject<GUIDealer>(_Roulette, "Dealer");
		Result.Create(_Roulette);
		return Result;
	}

	public void	Message(string _MessageID)
	{
		// Creating a popup directly is possible only when nothing is pending and nothing is on
		// screen. Any other case queues the ID, which preserves arrival order.
		if (m_MessageIDs.Count == 0 && m_Current.IsNULL())
		{
			m_Current = UIDealerMessage.Create(this, "message", this, _MessageID, m_Roulette);
		}
		else
		{
			m_MessageIDs.Enqueue(_MessageID);
		}
	}

	public void	Pop(UIDealerMessage _Message)
	{
		// Calls from a popup that is no longer current are ignored.
		if (m_Current.IsNotEqual(_Message))
		{
			return;
		}

		m_Current = null;
		if (m_MessageIDs.Count > 0)
		{
			m_Current = UIDealerMessage.Create(this, "message", this, m_MessageIDs.Dequeue(), m_Roulette);
		}
	}

	// PRIVATE METHODS
	void 	Create(Roulette _Roulette)
	{
		// A zero-sized rect is enough here, because the dealer node only serves as the parent of
		// the message popups.
		base.Create(new Rect(0.0f,0.0f,0.0f,0.0f));
		m_Roulette = _Roulette;
	}

	// MEMBERS

	Roulette			m_Roulette;
	/// <summary>
	/// Pending message IDs, consumed first-in first-out by Pop.
	/// </summary>
	Queue<string>		m_MessageIDs = new Queue<string>();
	UIDealerMessage 	m_Current;
};
