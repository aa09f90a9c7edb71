/*
 * Opens a modal that asks whether to add a player as a friend. Confirming shows a processing
 * overlay and sends an AddBuddy packet with three callbacks. Each callback destroys the overlay.
 * Success then shows a success text dialog, and the error callback shows the error text and logs a
 * statistic. The dialog ID is fixed, so every friend shares it. The confirm action does not remove
 * this dialog itself; only the close action passed to UIBuddy and the frame does.
 */
using System;
using Kingdoms.UIExtensions;
using UnityEngine;
using Network.Packets;

public class UIDialogBuddyAdd
{
    public static string ID     { get { return "UIDialogBuddyAdd"; } }

    
    #region public methods
    
    /// <summary>
    /// Show the dialog.
    /// </summary>
    public static UIDialogModal    Instantiate (PlayerInfo _Friend)
    {
        UIDialogModal dialog = null;
        Action close = () => {
            if (dialog.IsNotNULL ())
                dialog.Remove (false);
        };

        dialog = UIDialogModal.Instantiate(
            ID,
            new UISize (740f, 100f),
            _DialogRect => UIWindowFrame.Create (null, "window_buddy", _DialogRect, (_Frame, _FrameRect) =>
                                                  UIBuddy.Create (_Frame, "frame_buddy", _FrameRect, _Friend, Language.Format("FRIENDS_DIALOG_ADD_TEXT", _Friend.Nick), Language.Get("FRIENDS_DIALOG_ADD_BUTTON"), () => {
                                                                              // Each of the three packet callbacks below pairs
                                                                              // this overlay with a DestroyInstance call.
                                                                              UIProcessing.Instantiate ();
                                                                              GameClient.instance.Send(new AddBuddy(_Friend.ID, () => {
                                                                UIProcessing.DestroyInstance();
                                                                
                                                                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_SUCCESS_DIALOG_TITLE"), Language.Get("PACKET_CODE_ADD_BUDDY_1"), true, UIDialog.BehaviourType.HideIfHidden, true);
                                                            }, _Error => {
                                                                UIProcessing.DestroyInstance();
                                                                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_FAILURE_DIALOG_TITLE"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
                                                                StatisticManager.LogErrorMessage("ERROR_ADD_FRIEND");
                                                            }, () => {
                                                                UIProcessing.DestroyInstance();
                                                            }));
                                                                          }, close).Rect, close));

        return dialog;
    }
    #endregion
}
