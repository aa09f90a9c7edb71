/*
 * Shows the purchase bonus modal when PaymentManager has a purchase bonus. It returns the dialog,
 * or null when there is no bonus.
 */
using UnityEngine;

public class UIDialogPurchaseBonus
{
	private static string ID { get { return "UIDialogPurchaseBonus"; } }

	public static UIDialogModal Instantiate()
	{
		if(PaymentManager.Instance.PurchaseBonus == null)
			return null;

		float __Scale = UIDialogModal.DEFAULT_SCALE;
		UIDialogModal __Dialog = null;
		System.Action __Close = delegate {
			if(__Dialog.IsNotNULL())
				__Dialog.Remove();
		};

		__Dialog = UIDialogModal.Instantiate(ID, new UISize(742.0f, 504.0f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "frame_purchase_bonus", __DialogRect, delegate (UINode __Frame, Rect __FrameRect)
					{
						// The content rect sits at 14, 22 and its size comes from the scale plus
						// fixed padding. For example, a scale of 0.7 gives 647.4 × 397.4.
						return UIPurchaseBonus.Create(__Frame, "dialog_purchase_bonus", new Rect(14.0f, 22.0f, __Scale * 902.0f + 16.0f, __Scale * 482.0f + 60.0f),
                            __Scale, Language.Get("POPUP_PURCHASE_BONUS_TITLE"), PaymentManager.Instance.PurchaseBonus, __Close).Rect;
					}, __Close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);

		return __Dialog;
	}
}
