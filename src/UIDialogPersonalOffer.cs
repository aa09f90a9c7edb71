/*
 * Opens the personal offer modal only when the store data has a personal offer with at least one
 * pack; otherwise it returns without showing anything. The dialog size grows with the pack count
 * and the default scale. The UIPersonalOffer content's rect becomes the frame size.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDialogPersonalOffer
{
	public static void Instantiate (PaymentManager.StoreData __StoreData)
	{
		if(__StoreData.PersonalOffer == null)
			return;

		List< StorePack > __Packs = __StoreData.GetStorePacks(__StoreData.PersonalOffer.OfferID);
		if(__Packs.Count == 0)
			return;
		
		float __Scale = UIDialogModal.DEFAULT_SCALE, __Height = __Scale * 476 + 30.0f + 60.0f;

		UIDialogModal __Dialog = null;
		System.Action __Close = delegate {
			if(__Dialog.IsNotNULL())
				__Dialog.Remove();
		};

		// Each pack adds 300 scaled units and 30 is subtracted once. For example, two packs give a
		// width of scale × (48 + 570 − 16) + 46 and a height of scale × 476 + 90.
		__Dialog = UIDialogModal.Instantiate("DialogPersonalOffer", new UISize(__Scale * (48 + ((300 * __Packs.Count) - 30) - 16) + 30.0f + 16.0f, __Height), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window", __DialogRect, delegate (UINode __Frame, Rect __FrameRect)
					{
						return UIPersonalOffer.Create(__Frame, "personal_offer", __FrameRect, __Scale, __StoreData, __Close).Rect;
					}, __Close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
	}
}
