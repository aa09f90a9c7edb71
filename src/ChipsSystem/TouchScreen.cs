/*
 * Turns touches anywhere on the screen into three events for listeners. Instantiate sizes the node
 * to UICamera.ScreenRect, and SupportEvents adds the touch flags to the base set. OnProcessEvent
 * claims UIRender.HotControl on a touch down, so only this node then reports the moves and the
 * release that follow. Every event is still passed on to the base node after it is handled.
 */
using System;

namespace ChipsSystem
{
    public class TouchScreen : UINode
    {
        public event Action<UIEvent> OnTouchDown;
        public event Action<UIEvent> OnTouchMove;
        public event Action<UIEvent> OnTouchUp;

        public static TouchScreen Instantiate(UINode _Group)
        {
            TouchScreen touch_screen = UITools.CreateObject<TouchScreen>(_Group, "GUIScreen");
            touch_screen.Create(UICamera.ScreenRect);
            return touch_screen;
        }

        public override UIEventType SupportEvents
        {
            get
            {
                return (base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove);
            }
        }

        public override void OnProcessEvent(UIEvent _Event)
        {
            switch (_Event.Type)
            {
                case UIEventType.TouchDown:
                // A touch down that carries the Check flag still takes the hot control and is
                // used, but it does not raise OnTouchDown.
                case UIEventType.TouchDown | UIEventType.Check:
                    UIRender.HotControl = UniqueID;
                    if (!_Event.IsCheck && OnTouchDown != null)
                    {
                        OnTouchDown(_Event);
                    }
                    UseEvent(_Event);
                    break;
                case UIEventType.TouchUp:
                    // A release that follows a touch down on another control is ignored.
                    if (UIRender.HotControl == UniqueID)
                    {
                        if (OnTouchUp != null)
                        {
                            OnTouchUp(_Event);
                        }
                        // Clearing the hot control to 0 ends the capture, so later moves are
                        // ignored until the next touch down.
                        UIRender.HotControl = 0;
                    }
                    break;
                case UIEventType.TouchMove:
                    if (UIRender.HotControl == UniqueID)
                    {
                        if (OnTouchMove != null)
                        {
                            OnTouchMove(_Event);
                        }
                    }
                    break;
            }

            base.OnProcessEvent(_Event);
        }
    }
}
