/*
 * Opens a modal for a single property item, keyed by the item's type ID and filled by
 * UIItemProperty. Both outcomes run the caller's optional callback and then close the dialog. On
 * failure, the openStore flag from UIItemProperty is forwarded.
 */
using UnityEngine;

public class UIDialogProperty
{
	private static string ID	{ get { return "UIDialogProperty_{0}"; } }

	public static void Instantiate(ShopItem __Item, Property __Property, PlayerInfo __Target, System.Action __Success, System.Action<bool> __Failed)
	{
		UIDialogModal __Dialog = null;
		System.Action __Close = delegate {
			if(__Dialog.IsNotNULL())
				__Dialog.Remove();
		};

		__Dialog = UIDialogModal.Instantiate(string.Format(ID, __Item.TypeID),
			new UISize(360.0f, 332.0f),
			delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_property", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
                        // Success runs the caller's callback first and closes afterwards.
                        var window = UIItemProperty.Create(__Frame, "frame_buy", __FrameRect, __Item, __Property, __Target, () => {
                            if (__Success != null)
                                __Success();
                            __Close();
                        }, (openStore) => {
                            if (__Failed != null)
                                __Failed(openStore);
                            __Close();
                        });

						return window.Rect;
					}, __Close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
	}
}
