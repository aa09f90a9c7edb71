/*
 * Opens a 720 by 480 modal under UICreateThread.ID holding a UICreateThread form, which receives
 * the caller's player callback and a close action that removes the dialog; the frame gets the
 * form's own Rect back.
 */
using System;
using UnityEngine;

public class UIDialogCreateThread
{
    public static void Instantiate(Action<PlayerInfo> _Action)
    {
        UIDialogModal dialog = null;
        Action close = () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };
        dialog = UIDialogModal.Instantiate(UICreateThread.ID, new UISize(720, 480),
            _DialogRect => UIWindowFrame.Create(null, "window", _DialogRect,
                (_Frame, _FrameRect) =>
                {
                    UICreateThread createThread = UICreateThread.Create(_Frame, "avatar", _FrameRect, _Action, close);
                    return createThread.Rect;
                }, close));
    }
}
