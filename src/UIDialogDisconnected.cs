/*
 * Reports a failed connection. Instantiate registers a full-viewport UIDialogDisconnected node at
 * infinite priority that turns the Escape key into the caller's escape action. It then opens a
 * modal at the same priority with a retry button. Retry removes that node and the modal before
 * calling _retry, so the retry starts with neither in place.
 */
using System;
using UnityEngine;

public class UIDialogDisconnected : UINode
{
    #region Instantiate
    public static void  Instantiate(Action _retry, Action _escape)
    {
        UIDialogDisconnected controller = UITools.CreateObject<UIDialogDisconnected>(null, "UNABLE_TO_CONNECT");
        UIRender.RegisterGroup(controller, UICamera.viewPort, UIPriority.Infinity, 0);
        controller.Create(UICamera.viewPort, _escape);
        
        UIDialogModal dialog = null;
        dialog = UIDialogModal.Instantiate("dialog", new UISize(700, 100),
            _DialogRect => UIWindowFrame.Create(dialog, "window", _DialogRect,
                (Frame,FrameRect) =>
                {
                    UITextPage errorPage; errorPage = UITextPage.Create(Frame, "text_page", FrameRect, UIContentStyle.Modal, Language.Get("UNABLE_TO_CONNECT_TITLE"), Language.Get("CONNECTION_ATTEMPT_FAILED"),
                        new UIContentButton[] { new UIContentButton() { Text = Language.Get("DIALOG_RETRY_BUTTON"), Delegate = () => { controller.Remove(-1); dialog.Remove(); _retry(); }  } });
                    return errorPage.Rect;
                }, null), false, null, UIPriority.Infinity, UIDialog.BehaviourType.Nothing);
    }

    void Create(UnityEngine.Rect _rect, Action _escape)
    {
        base.Create(_rect);
        m_Escape = _escape;
    }
    #endregion

    #region Processing
    public override UIEventType  SupportEvents
    {
        get
        {
            // Adding Input lets this node receive the key events that OnProcessEvent checks for
            // Escape.
            return base.SupportEvents | UIEventType.Input;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Escape runs the escape action when one was given and marks the event used; every event,
        // Escape included, still goes on to the base handler afterwards.
        if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
        {
            if (m_Escape != null)
                    m_Escape();

                UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }
    #endregion

    Action m_Escape;
}
