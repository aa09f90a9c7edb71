/*
 * Full-screen touch surface for the blackjack table that raises OnTouchDown, OnTouchMove and
 * OnTouchUp from UI events. A touch-down claims the hot control. Move and up are forwarded only
 * while this node holds it, and touch-up releases it.
 */
using System;
using UnityEngine;

	public class GUIScreenBlackjack : UINode
	{
		public GUIScreenBlackjack() : base() {}

		public static GUIScreenBlackjack Instantiate(Blackjack _Blackjack)
		{
			GUIScreenBlackjack gui_screen = UITools.CreateObject<GUIScreenBlackjack>(_Blackjack, "GUIScreen");
			gui_screen.Create();
			return gui_screen;
		}

		public override UIEventType SupportEvents
		{
			get
			{
				UIEventType support_event = base.SupportEvents |
					UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove;
				return support_event;
			}
		}

		public override void OnProcessEvent(UIEvent _Event)
		{
			switch (_Event.Type)
			{
				case UIEventType.TouchDown:
				// The check variant also claims the hot control and consumes the event, but it
				// does not raise OnTouchDown.
				case UIEventType.TouchDown | UIEventType.Check:
					UIRender.HotControl = UniqueID;
					if (!_Event.IsCheck && OnTouchDown != null)
						OnTouchDown.Invoke(_Event);
					UseEvent(_Event);
					break;
				case UIEventType.TouchMove:
					if (UIRender.HotControl == UniqueID && OnTouchMove != null)
						OnTouchMove.Invoke(_Event);
					break;
				case UIEventType.TouchUp:
					if (UIRender.HotControl == UniqueID)
					{
						if (OnTouchUp != null)
							OnTouchUp.Invoke(_Event);
						// Releasing the hot control ends the gesture, so further moves are ignored
						// until the next touch-down.
						UIRender.HotControl = 0;
					}
					break;
			}

			// Base processing runs for every event after the local handling.
			base.OnProcessEvent(_Event);
		}
		#region Events

		public event Action<UIEvent> OnTouchDown;
		public event Action<UIEvent> OnTouchMove;
		public event Action<UIEvent> OnTouchUp;

		#endregion	

		private void Create()
		{
			base.Create(UICamera.ScreenRect);
		}
	}
