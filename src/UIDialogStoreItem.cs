/*
 * Builds a modal store-item dialog, in which a fixed-size modal holds a window frame and the frame
 * holds the store item page with the given buttons, title, selection, item type and amount. One
 * shared close action runs the caller's callback and then removes the modal. The page always gets
 * that action, while the frame gets it only when __CanClose is true.
 */
using System;
using UnityEngine;

public static class UIDialogStoreItem
{
    /// <summary>
    /// Generic store item dialog; __ID keys the dialog so callers can reuse or avoid duplicates.
    /// </summary>
    public static void Instantiate(string __ID, string __Title, UIContentButton? __BuyButton, UIContentButton? __SecondButton,
        StoreItem.Select __Select, StoreItem.ItemType __ItemType, long __Amount = 0, bool __CanClose = true, System.Action __Close = null, UIPriority __Priority = UIPriority.Dialog, UIDialog.BehaviourType __BehaviourType = UIDialog.BehaviourType.HideIfHidden)
    {
        // The close delegate captures this variable rather than its current value, so it sees the
        // modal once Instantiate returns and assigns it here.
        UIDialogModal dialog = null;
        System.Action close =
            delegate
            {
                // The caller's callback runs before the dialog is removed.
                if (__Close != null)
                    __Close();
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };

        dialog = UIDialogModal.Instantiate(__ID,
            new UISize(900.0f, 100.0f),
            delegate(Rect __DialogRect)
            {
                return UIWindowFrame.Create(null, "window", __DialogRect, delegate (UINode __Frame, Rect __FrameRect) 
                {
                    return UIStoreItem.Create(__Frame, "store_item_page", __FrameRect,
                        __BuyButton, __SecondButton, __Title, close, __Select, __ItemType, __Amount).Rect;
                }, __CanClose ? close : null);
            }, __CanClose, null, __Priority, __BehaviourType, null, 3.0f);
    }
}
