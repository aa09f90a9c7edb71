/*
 * Opens a 909 by 497 modal under UIFriendsInvite.ID with a UIFriendsInvite screen and returns the
 * modal. Only the window frame gets the close action, because the screen is created without one.
 */
using System;
using UnityEngine;

public class UIDialogFriendsInvite
{
    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };
        dialog = UIDialogModal.Instantiate(UIFriendsInvite.ID, new UISize(909, 497),
            _DialogRect => UIWindowFrame.Create(null, "window", _DialogRect,
                (_Frame, _FrameRect) =>
                {
                    UIFriendsInvite debitAvatar = UIFriendsInvite.Create(_Frame, "avatar", _FrameRect );
                    return debitAvatar.Rect;
                }, close));

        return dialog;
    }

}
