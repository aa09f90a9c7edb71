/*
 * Shows a screenshot texture in a modal through the Instantiate overload that takes no size. The
 * UIScreenshot content gets the close action, and its rect sizes the frame.
 */
using UnityEngine;

public class UIDialogScreenshot
{
	public static string ID { get { return "UIDialogScreenshot"; } }

	public static UIDialogModal Instantiate(Texture2D __Screenshot)
	{
		UIDialogModal __Dialog = null;
		System.Action __Close = delegate {
			if(__Dialog.IsNotNULL())
				__Dialog.Remove();
		};

		__Dialog = UIDialogModal.Instantiate(ID, delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_screenshot", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return UIScreenshot.Create(__Frame, "frame_screenshot", __FrameRect, __Screenshot, __Close).Rect;
					}, __Close);
			}, true, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
		return __Dialog;
	}
}
