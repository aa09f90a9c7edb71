/*
 * Opens a fixed 900 by 580 modal hosting the default-avatar picker, with UIDefaultAvatar.ID as the
 * dialog ID. The close action goes to both the picker and the frame and removes the dialog once it
 * has been assigned. Unlike the sibling dialogs, this method returns nothing.
 */
using System;
using UnityEngine;
using Kingdoms.UIExtensions;

public class UIDialogAvatar
{
    #region public methods
    
    /// <summary>
    /// Show the dialog.
    /// </summary>
    public static void Instantiate()
    {
        UIDialogModal dialog = null;
        Action actionClose = () => {
            if (dialog.IsNotNULL())
                dialog.Remove(false);
        };

        dialog = UIDialogModal.Instantiate (
            UIDefaultAvatar.ID,
            new UISize (900, 580),
            _DialogRect => UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) => {
               var dlgAvatar = UIDefaultAvatar.Create(_Frame, "avatar", _FrameRect, actionClose);
                return dlgAvatar.Rect;
            }, actionClose));
    }
    #endregion
}
