/*
 * Provides a full-screen touch layer for the baccarat table that passes raw touches on to
 * subscribers through three events. A touch down takes the renderer's hot control. Moves and ups
 * are forwarded only while this node holds hot control, and the touch up releases it.
 */
using System;
using UnityEngine;

public class GUITouchScreenBaccarat : UINode
{
	//--------------------------------------------------------------
	public override UIEventType SupportEvents	// Events that this node is interested in
	{
		get
		{
			UIEventType supportEvents = base.SupportEvents;

			supportEvents |= UIEventType.TouchDown;
			supportEvents |= UIEventType.TouchUp;
			supportEvents |= UIEventType.TouchMove;

			return supportEvents;
		}
	}

	//--------------------------------------------------------------
	public static GUITouchScreenBaccarat Instantiate(Baccarat _Baccarat)
	{
		GUITouchScreenBaccarat node = UITools.CreateObject<GUITouchScreenBaccarat>(_Baccarat, "GUIScreen");

		node.Create();

		return node;
	}

	//--------------------------------------------------------------
	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
			// The check variant still claims hot control and uses the event, but does not raise
			// OnTouchDown.
			case (UIEventType.TouchDown | UIEventType.Check):
				UIRender.HotControl = UniqueID;
				if(!_Event.IsCheck && OnTouchDown != null) OnTouchDown(_Event);
				UseEvent(_Event);
				break;

			case UIEventType.TouchMove:
				if(UIRender.HotControl == UniqueID)	if(OnTouchMove != null) OnTouchMove(_Event);;
				break;

			case UIEventType.TouchUp:
				if(UIRender.HotControl == UniqueID)
				{
					if(OnTouchUp != null) OnTouchUp(_Event);
					// Resetting hot control to 0 ends the capture, so later moves and ups are
					// ignored until the next touch down.
					UIRender.HotControl = 0;
				}
				break;
		}

		// Every event, including the handled ones, is still passed to the base node.
		base.OnProcessEvent(_Event);
	}

	//--------------------------------------------------------------
	public event Action<UIEvent> OnTouchDown;
	public event Action<UIEvent> OnTouchMove;
	public event Action<UIEvent> OnTouchUp;

	//--------------------------------------------------------------
	private void Create()
	{
		// The node covers the whole camera screen rect, so touches anywhere on screen reach it.
		Create(UICamera.ScreenRect);
	}
}
