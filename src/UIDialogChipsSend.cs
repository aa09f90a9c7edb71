/*
 * Opens the chip-sending flow for a player. It shows a processing indicator, checks the balance
 * against MIN_ACCOUNT_MONEY, and then asks the server for the remaining transfer limit with a
 * GetTransferLimit packet. The reply decides what appears next: either an error dialog, which may
 * offer a store purchase, or a notification dialog hosting UIChipsSend with that limit. Every
 * branch removes the processing indicator before showing its dialog and logs the error key it
 * shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Packets;

#pragma warning disable 108

public class UIDialogChipsSend
{
    const double MIN_ACCOUNT_MONEY  = 30000;
    const double DAILY_LIMIT        = 1000;

    static Action<string> m_OpenTab;

    public static void   Instantiate(PlayerInfo _Player, Action _Success = null, Action _Fail = null)
    {
        UIProcessing.Instantiate();

        // Accounts below MIN_ACCOUNT_MONEY never contact the server and get the error dialog in
        // the else branch.
        if (Account.instance.Info.RealAmount >= MIN_ACCOUNT_MONEY)
        {
            GameClient.instance.Send(new GetTransferLimit(
                _Limit =>
                {
                    UIProcessing.DestroyInstance();

                    double dailyLimit       = DAILY_LIMIT;
                    // The usable amount is the smaller of the server limit and the balance: limit
                    // 5000 with balance 40000 gives 5000, while limit 50000 with balance 40000
                    // gives 40000.
                    double maxToTransfer    = Math.Min(_Limit, Account.instance.Info.RealAmount);

                    // A zero limit is reported as the daily limit being used up; otherwise an
                    // amount under DAILY_LIMIT is refused. For example, limit 500 gives
                    // maxToTransfer 500 < 1000, and the message is formatted with 500 and 1000.
                    if (_Limit == 0 || maxToTransfer < dailyLimit)
                    {
                        List<UIContentButton> actionButtons = new List<UIContentButton>();
                        actionButtons.Add(new UIContentButton() { Text = Language.Get("GENERAL_OK"), Delegate = _Fail });
                        // The store button is added only when UIChipsSend.CanBuyChips holds.
                        if (UIChipsSend.CanBuyChips)
                            actionButtons.Add(new UIContentButton() { Text = Language.Get("DIALOG_CHIPS_TRANSFER_BUY"), Delegate = () =>
                            {
                                SendChipsOverMax(_Player, _Success);
                            } });
                        string errorText = _Limit == 0 ? Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT") : Language.Format("ERROR_AVAILABLE_LESS_THEN_MIN", maxToTransfer, dailyLimit);
                        // The last argument tells the dialog whether OK is the only button.
                        UIDialogText.Instantiate("error_chips", new UISize(740, 100), Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), errorText, actionButtons.ToArray(), true, 
                            UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, actionButtons.Count < 2);

                        if (_Limit == 0)
                            StatisticManager.LogErrorMessage("ERROR_EXCEEDED_DAILY_SENDING_LIMIT");
                        else
                            StatisticManager.LogErrorMessage("ERROR_AVAILABLE_LESS_THEN_MIN");
                    }
                    else
                    {
                        Func<UINode, string, UnityEngine.Rect, Action, UIDialogNotificationContent> create =
                            (_Group, _ID, _Rect, _Close) =>
                        {
                            // The limit from the server is handed to the send form together with
                            // the caller's callbacks and the target player.
                            return UIChipsSend.Create(_Group, _ID, _Rect, _Close, _Success, _Fail, _Player, _Limit);
                        };

                        UIDialogNotification.Instantiate(create, UIDialog.BehaviourType.HideIfHidden, null, null, null, null);
                    }
                },
                _Error =>
                {
                    UIProcessing.DestroyInstance();
                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden, false);

                    StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
                }));
        }
        else
        {
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_MONEY_MUST_BE_LEAST_30K"), true, UIDialog.BehaviourType.HideIfHidden, false);

            StatisticManager.LogErrorMessage("ERROR_MONEY_MUST_BE_LEAST_30K");
        }
    }

    static void     SendChipsOverMax(PlayerInfo _Info, Action _Success)
    {
        // _Success runs before the store opens, so the caller's success handler runs even though
        // no transfer took place.
        if (_Success != null)
            _Success();
        StatisticManager.LogUIButtonClick("send_chips_overmax_store_button");
        MenuStore.Instantiate(UIStore.PageType.Chips, null, _Info, false);
    }
}
