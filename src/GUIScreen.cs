/*
 * Covers the whole screen and forwards touches to a GUITouchControl, and on each frame it runs
 * Process on the roulette's current control round, if there is one. A touch-down claims
 * UIRender.HotControl for this node. Moves and releases are forwarded only while the node holds
 * it, and a release gives it back.
 */
using UnityEngine;

public class GUIScreen : UINode
{
    private GUITouchControl m_Control;

    public static GUIScreen Instantiate(Roulette _Roulette)
    {
        GUIScreen Result = UITools.CreateObject<GUIScreen>(_Roulette, "Screen");
        Result.Create(_Roulette);
        return Result;
    }

    public override UIEventType SupportEvents { get { return (base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp); } }

    private void Update()
    {
        if (m_Control.Roulette.CurrControlRound != null)
            m_Control.Roulette.CurrControlRound.Process();
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        switch (_Event.Type)
        {
            case UIEventType.TouchDown:
            // The touch-down combined with the Check flag is handled the same way as a plain
            // touch-down.
            case UIEventType.TouchDown | UIEventType.Check:
                UIRender.HotControl = UniqueID;
                m_Control.OnTouchDown(_Event);
                // The touch-down is consumed here, while moves and releases are not marked as
                // used.
                UseEvent(_Event);
                break;
            case UIEventType.TouchMove:
                if (UIRender.HotControl == UniqueID)
                    m_Control.OnTouchMove(_Event);
                break;
            case UIEventType.TouchUp:
                if (UIRender.HotControl == UniqueID)
                {
                    UIRender.HotControl = 0;
                    m_Control.OnTouchUp(_Event);
                }
                break;
            default:
                break;
        }

        base.OnProcessEvent(_Event);
    }

    protected void Create(Roulette _Roulette)
    {
        Create(UICamera.ScreenRect);

        m_Control = new GUITouchControl(_Roulette);
    }
}
