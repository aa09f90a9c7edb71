/*
 * Shows a gift purchase dialog for one or more players and runs the purchase over the network.
 * Instantiate builds up to two buttons, each with an action from GetBuyAction: one buys for every
 * target and one buys for the first target only. That action checks funds, sends a BuyGift packet
 * under a processing indicator, stores the returned gift on each target, and reports success or
 * failure. The dialog's wrappers then call the caller's callbacks and close the dialog.
 */
using System;
using System.Collections.Generic;
using Network;
using Network.Packets;
using UnityEngine;

public class UIDialogGift
{
    public static string ID { get { return "UIDialogBuy_{0}"; } }

    public static UIDialogModal Instantiate(UINodeObserver _Holder, ShopItem _Gift, PlayerInfo[] _Targets, Action<Gift> _Success = null, Action<bool> _Failed = null) 
    {
        UIDialogModal dialog = null;

        Action close = () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };

        List<UIContentButton> buttons = new List<UIContentButton>();
        // The buy-all button exists only with two or more targets and is priced with GetCost for
        // the target count; with three targets it shows GetCost(3).
        if (_Targets.Length > 1)
            buttons.Add(new UIContentButton() { Text = Language.Format("SHOP_BUY_ALL_BUTTON", _Gift.GetCost(_Targets.Length)), Delegate = GetBuyAction(_Gift, _Targets, (_Item) =>
                {
                    if (_Success != null)
                        _Success(_Item);

                    close();
                }, (_OpenStore) =>
                {
                    if (_Failed != null)
                        _Failed(_OpenStore);

                    close();
                }), Type = UIContentButton.ButtonType.Neutral});
        // The single purchase always targets _Targets[0] and is priced with GetCost(1). With no
        // targets neither button is added, and VIP gifts get the golden button type.
        if(_Targets.Length > 0)
            buttons.Add(new UIContentButton() { Text = Language.Get("SHOP_BUY_BUTTON") + " " + _Gift.GetCost(1), Delegate = GetBuyAction(_Gift, new PlayerInfo[] { _Targets[0] }, (_Item) =>
                {
                    if (_Success != null)
                        _Success(_Item);

                    close();
                }, (_OpenStore) =>
                {
                    if (_Failed != null)
                        _Failed(_OpenStore);
                    
                    close();
                }), Type = _Gift.IsVIP ? UIContentButton.ButtonType.Golden : UIContentButton.ButtonType.Positive});

        // A positive Expiration is divided by 24 for the VIP warning, so 72 is shown as 3; zero or
        // less uses the plain warning text.
        string expiration = _Gift.Expiration > 0 ? Language.Format("GIFT_EXPIRES_WARNING_VIP", _Gift.Expiration / 24) : Language.Get("GIFT_EXPIRES_WARNING");
        dialog = UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red,
                                        Language.Get("SHOP_GIFT_PAGE").ToUpperInvariant(),
                                        null,
                                        UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchStoreItemIcon(_Gift.Icon, true), _IconSize: new UISize(256, 256)),
                                        UIDialogNotificationContent.CreateTexts(_Gift.Name, expiration, false),
                                        _Buttons: _Action => buttons.ToArray(),
                                        _BehaviourType: UIDialog.BehaviourType.HideIfHidden,
                                        _Holder: _Holder
                                        );
        return dialog;
    }

    /// <summary>
    /// The bool given to _Failed reaches the dialog's wrappers as _OpenStore: true from the
    /// callback handed to IsEnoughMoney, false from every other failure.
    /// </summary>
    private static Action GetBuyAction(ShopItem _Gift, PlayerInfo[] _Targets,  Action<Gift> _Success, Action<bool> _Failed)
    {
        Action buyAction = () =>
        {
            bool hastMoney = _Gift.IsEnoughMoney(_Targets.Length, () => {
                if (_Failed != null) _Failed(true);
            });

            if (hastMoney)
            {
                UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_GIFT_PROCESS"));
                GameClient.instance.Send(new BuyGift(_Gift.TypeID, _Targets, (_PropGift) =>
                {
                    UIProcessing.DestroyInstance();

                    // Each target gets the returned gift before the caller is told of success, and
                    // the gift type is then added to the shop's popular list when a ShopManager
                    // exists.
                    foreach (PlayerInfo info in _Targets)
                        info.Gift = _PropGift;

                    if (_Success != null)
                        _Success(_PropGift);

                    if (ShopManager.instance != null)
                        ShopManager.instance.AddToPopular(_Gift.TypeID);
                }, (a) =>
                {
                    UIProcessing.DestroyInstance();

                    string errorMessage = "";
                    // The error text depends only on target count: more than one target uses the
                    // plural gifts message and key.
                    if (_Targets.Length > 1)
                    {
                        errorMessage = Language.Get("ERROR_PACKET_BUY_GIFTS");
                        StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFTS");
                    }
                    else
                    {
                        errorMessage = Language.Get("ERROR_PACKET_BUY_GIFT");
                        StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFT");
                    }

                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), errorMessage, true, UIDialog.BehaviourType.HideIfHidden, false);
                    
                    if (_Failed != null)
                        _Failed(false);
                }, 
                () => {
                    // This third callback ends the indicator and reports failure with false
                    // without showing a message.
                    UIProcessing.DestroyInstance();

                    if (_Failed != null)
                        _Failed(false);
                }));
                
            }
            else if (_Failed!= null)
            {
                // Without enough money no packet is sent.
                _Failed(false);
            }
        };
        return buyAction;
    }
}
