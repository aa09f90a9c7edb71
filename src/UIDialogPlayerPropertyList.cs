/*
 * Shows a player's property list in a modal whose ID includes the player's ID, so each player gets
 * a distinct dialog ID.
 */
using UnityEngine;
using System;

public class UIDialogPlayerPropertyList
{
	private static string ID { get { return "UIDialogPlayerPropertyList_{0}"; } }

    public static void Instantiate(PlayerInfo __Player, System.Action __Close = null, System.Action<ShopItem> __Bought = null)
	{
		UIDialogModal dialog = null;
		// Removes the dialog and then runs the caller's optional close callback. It is passed both
		// to the frame and to the list.
		System.Action close = delegate {
			if(dialog.IsNotNULL())
				dialog.Remove();
			if(__Close != null)
				__Close();
		};

		// The width is the viewport width less 40, capped at 1090. For example, a 900 viewport
		// gives 860.
		dialog = UIDialogModal.Instantiate(string.Format(ID, __Player.ID),
			new UISize(Mathf.Min(UICamera.viewPort.width - 40.0f, 1090.0f), 597.0f),
			delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						// Leaves 40 free at the bottom of the frame.
						UIPlayerPropertyList.Create(__Frame, "property", new RectOffset(0, 0, 0, 40).Remove(__FrameRect), __Player, false, close, __Bought);

						return __FrameRect;
					}, close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
	}
}
