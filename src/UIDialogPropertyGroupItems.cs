/*
 * Opens a modal listing one shop class's items for a player. Create returns its rect at once and
 * shows a loader while a GetProperty request runs. The reply fills in a title and a clipped scroll
 * area holding an optional platinum block and an item grid. The inner close callback always
 * removes the modal and takes a flag. The caller's close also runs when the flag is true, which
 * happens only when a purchase fails with the store-opening flag set.
 */
using Network.Packets;
using System;
using UnityEngine;

public class UIDialogPropertyGroupItems
{
	private static string ID { get { return "UIDialogPropertyGroupItems_{0}"; } }

	public static void Instantiate(ShopClass __ShopClass, PlayerInfo __Player, System.Action<ShopItem> __BoughtAction, System.Action __Close)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate {
			if(dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(string.Format(ID, __Player.ID),
			new UISize(Mathf.Min(UICamera.viewPort.width - 40.0f, 890.0f), 597.0f),
			delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return Create(__Frame, __FrameRect, __ShopClass, __Player, __BoughtAction, delegate (bool __ClosePrev) {
							close();
							if (__ClosePrev && __Close != null)
								__Close();
						});
					}, close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
	}

    /// <summary>
    /// Returns __GroupRect synchronously, so the frame is sized before the reply arrives.
    /// </summary>
    private static Rect Create (UINode __Group, Rect __GroupRect, ShopClass __ShopClass, PlayerInfo __Player, Action<ShopItem> __BoughtAction, Action<bool> __Close)
    {
        var __Loader = UILoader.Create(__Group, "loader", __GroupRect);
        GameClient.instance.Send(new GetProperty(__Player.ID,
        delegate (string __TopProperty, Property[] __Propertis)
        {
            // Drops the reply if the group was removed while waiting.
            if(__Group.IsNULL())
                return;
            
            if(__Loader.IsNotNULL())
                __Loader.Remove();

            UIText.Create(__Group, "title", new Rect(__GroupRect.x, __GroupRect.y, __GroupRect.width, 48), __ShopClass.Name.ToUpperInvariant(), UIRender.GetStyle("property_dialog_title"));
            
            // Reserves 62 above, for the 48-high title, and 62 below.
            var __Area = new RectOffset(0, 0, 62, 62).Remove(__GroupRect);
            UIUtils.CreateInnerFrame(__Group, __Area, delegate(Rect ___Area)
            {
                var __PropertyScroll = UIDraggable.Create(__Group, "property_scroll", new RectOffset(4, 4, 0, 0).Remove(___Area), new Vector2(0.0f, 1.0f), UIDraggable.DraggableBehavior.None);
                __PropertyScroll.EnableAttribute(UIAttributeClipping.ID, true);

                // A purchase closes this dialog with false, so the caller's close does not run. It
                // then reports the bought item.
                System.Action<ShopItem> __Bought = delegate (ShopItem __Item) {
                    if(__Close != null)
                        __Close(false);
                    if (__BoughtAction != null)
					    __BoughtAction(__Item);
				};
                // A failure closes the dialog only when the store should open, and then it also
                // runs the caller's close. Other failures leave the dialog open.
                System.Action<bool> __Failed = delegate (bool __OpenStore) {
                   if(__OpenStore && __Close != null)
                        __Close(true);
				};
                
				// The platinum block takes the first 244 of the scroll content, and its separator
				// sits at 222 inside it. The grid then starts at 244, or at 0 when there is no
				// platinum item.
				if (__ShopClass.PlatinumItem != null)
				{
					UIPlatinumProperty.Create(__PropertyScroll.Movable, "platinum_property", new Rect(0.0f, 0, __PropertyScroll.RectInLCS.width, 244), 
						__Player, __ShopClass, __Propertis, __Bought, __Failed);

					UIImage.Create(__PropertyScroll.Movable, "separator", new Rect(16.0f, 222, __PropertyScroll.RectInLCS.width - 32.0f, 2), UIRender.GetStyle("property_splitter"));
				}

                UIPropertyItemGrid.Create(__PropertyScroll.Movable, "property_grid", new Rect(__PropertyScroll.RectInLCS.x + 10.0f, __ShopClass.PlatinumItem != null ? 244 : 0,
                    __PropertyScroll.RectInLCS.width - 20.0f, __PropertyScroll.RectInLCS.height), __Player, __ShopClass, __Propertis, new Vector2(100.0f, 100.0f), new Vector2(10.0f, 20.0f),
                    __Bought, __Failed);

                __PropertyScroll.Movable.ApplyBoundChildRectToSelf();
            });
        },
        delegate(string __Message)
        {
            	// A failed request removes the loader and closes the dialog without running the
            	// caller's close.
            	if(__Loader.IsNotNULL())
                    __Loader.Remove();

                if(__Close != null)
                    __Close(false);
        }));

        return __GroupRect;
	}
}
