using System;

/// <summary>
/// The form that creates a private pro table, in a notification dialog; once the table is created
/// the dialog closes before the caller's callback runs.
/// </summary>
public class UIDialogCreatePrivateProTable
{
	public static string ID { get { return "CREATE_PRO_TABLE"; } }

	public static UIDialogModal Instantiate(Action _Created)
	{
		UIDialogModal dialog = null;

		// Removing first means _Created may open another dialog without this one left on top.
		Action created = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();

			if (_Created != null)
				_Created();
		};

		Func<UINode, string, UnityEngine.Rect, Action, UIDialogNotificationContent> create = (_Group, _ID, _Rect, _Close) =>
			{
				return UICreatePrivateProTable.Create(_Group, _ID, _Rect, _Close, created);
			};
		dialog = UIDialogNotification.Instantiate(ID, create, UIDialog.BehaviourType.HideIfHidden);
		return dialog;
	}
}
