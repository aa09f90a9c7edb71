/*
 * Shows a special-offer reward modal whose dialog size and content are scaled by the default
 * dialog scale. The title, icon, rewards, button text and button visibility come from the caller.
 */
using UnityEngine;
using System.Collections.Generic;

using Network.Packets;

public static class UIDialogSpecialOfferReward
{
	private static string ID	{ get { return "UIDialogSpecailOfferReward"; } }

    public static UIDialogModal Instantiate(Reward __Rewards, string __Title, UIStyle __Icon, string __ButtonText, bool __ShowButton = true)
    {
        float __Scale = UIDialogModal.DEFAULT_SCALE;
        UIDialogModal dialog = null;
        System.Action close = delegate
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(__Scale * 742.0f, __Scale * 504.0f), delegate(Rect __DialogRect)
        {
            return UIWindowFrame.Create(null, "frame_welcome_bonus", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
            {
                // The offsets scale too, but the +16 and +60 padding does not. For example, at
                // scale 0.5 the content is 467 × 301 at 7, 11.
                return UISpecialOfferReward.Create(__Frame, "dialog_welcome_bonus", new Rect(14.0f * __Scale, 22.0f * __Scale, 902.0f * __Scale + 16.0f, 482.0f * __Scale + 60.0f), __Scale, __Title, __Icon, __Rewards, __ButtonText, __ShowButton, close).Rect;
            }, close);
        }, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
        return dialog;
    }
}
