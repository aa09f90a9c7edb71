/*
 * Opens the reset-password modal and moves it vertically whenever UIResetPassword passes a rect to
 * its callback. The new top is derived from that rect's height and from the text field's position,
 * then limited to the centred position.
 */
using UnityEngine;
using System;

public class UIDialogResetPassword
{
	public static string ID	{ get { return "UIDialogResetPassword"; } }
	public static UIDialogModal Instantiate()
	{
		UIDialogModal dialog = null;
		System.Action close = delegate {
			if(dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(UIResetPassword.ID, new UISize(591.0f, 283.0f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_forgot_password", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						UIResetPassword contentResetPassword = null;
						contentResetPassword = UIResetPassword.Create(__Frame, "frame_forgot_password", __FrameRect, close, delegate(Rect ___Rect)
							{
								Rect dialogRect = dialog.DialogRect;
								// The distance from the dialog's top to the content's top, in
								// world space.
								float offset = contentResetPassword.RectInWCS.y - dialogRect.y;
								float bottom = (UICamera.height - dialogRect.height) / 2.0f;
								// For example, with a camera 720 high, a rect 300 high, an offset
								// of 0 and a field at 150 that is 40 high, y = 720 − 300 − 150 −
								// 40 = 230. That exceeds the centred (720 − 283) / 2 = 218.5, so y
								// becomes 218.5.
								dialogRect.y = UICamera.height - ___Rect.height - offset - contentResetPassword.TextFieldRect.y - contentResetPassword.TextFieldRect.height;

								if (dialogRect.y > bottom)
									dialogRect.y = bottom;

								dialog.DialogRect = dialogRect;
							});

						return contentResetPassword.Rect;
					}, close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
        return dialog;
	}
}
