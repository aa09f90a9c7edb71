/*
 * Shows the table-closed modal only for a table whose session still holds a table, and returns
 * null otherwise. Closing removes the dialog and calls QuitToMenu on the table if it still exists.
 */
using UnityEngine;

public class UIDialogTableClosed
{
	public static string ID { get { return "UIDialogPartyFinished"; } }
    
	public static UIDialogModal Instantiate(Table __Table)
	{
		if(__Table.IsNULL() || __Table.Session == null || __Table.Session.Table == null)
			return null;

        UIDialogModal dialog = null;
        System.Action close = delegate
        { 
			if (dialog.IsNotNULL())
				dialog.Remove();

            if (__Table.IsNotNULL())
                __Table.QuitToMenu(false, false, null, null, null, null, true);
        };

		dialog = UIDialogModal.Instantiate(ID, new UISize(742.0f, 504.0f),
			delegate(Rect __DialogRect) {
				return UIWindowFrame.Create(null, "window_party_finished", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						// The session's table is read when the content is built, after the guard
						// has checked it.
						return UITableClosed.Create(__Frame, "content", __FrameRect, __Table.Session.Table, close).Rect;
					}, close);
			}, false, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
            return dialog;
	}
}
