/*
 * Shows the private-table creation form for a table in a notification dialog under the
 * CREATE_TABLE ID. The form gets both its close action and successDelegate. successDelegate
 * removes the dialog before calling the caller's _Success, so the caller runs with the dialog
 * already gone.
 */
using System;
using System.Collections.Generic;

public class UIDialogCreatePrivateTable
{
    public static string ID { get { return "CREATE_TABLE"; } }

    public static void Instantiate(TableInfo _Table, Action _Success)
    {
        UIDialogModal dialog = null;

        Action successDelegate = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();

            if (_Success != null)
                _Success();
        };

        Func<UINode, string, UnityEngine.Rect, Action, UIDialogNotificationContent> create = (_Group, _ID, _Rect, _Close) =>
            {
                return UICreatePrivateTable.Create(_Group, _ID, _Rect, _Table, _Close, successDelegate);
            };
        dialog = UIDialogNotification.Instantiate(ID, create, UIDialog.BehaviourType.HideIfHidden);
    }
}
