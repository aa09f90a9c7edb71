/*
 * Shows the enable-notifications dialog and records statistics for it: shown when built, OK when
 * the content's button is pressed, and close when the dialog is removed without OK. The okClicked
 * flag is shared by the OK action and the OnRemove handler, so a removal that follows OK is not
 * also counted as a close.
 */
using UnityEngine;
public class UIDialogEnablePushNotifications
{
    static string ID { get { return "UIDialogEnablePushNotifications"; } }

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;

        bool okClicked = false;

        System.Action closeClicked = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        System.Action okClickedAction = () =>
        {
            okClicked = true;
            StatisticManager.LogDialogEnableNotificationsOkClicked();
            closeClicked();
        };

        // The account records the showing before the dialog is built.
        Account.instance.EnableNotificaitonInfo.DialogShown();

        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder,
            new UISize(724, 370), _DialogRect => UIWindowFrame.Create(null, "Window_EnableNotificationsDialog", _DialogRect,
                (_Frame, _FrameRect) =>
                {
                    UIEnablePushNotificationsContent content = UIEnablePushNotificationsContent.Create(_Frame, _FrameRect, okClickedAction);
                    return content.Rect;
                }, closeClicked), _Priority: UIPriority.Dialog);

        StatisticManager.LogDialogEnableNotificationsShown();

        // Runs on every removal of the dialog, including the one triggered by OK.
        dialog.OnRemove += (UINode obj) =>
        {
            if (!okClicked)
                StatisticManager.LogDialogEnableNotificationsCloseClicked();
        };

        return dialog;
    }
}
