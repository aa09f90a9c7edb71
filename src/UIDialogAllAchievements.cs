/*
 * Opens a modal dialog listing a player's achievements for one game, parented to the account's
 * dialog holder and identified by the player ID. The width is the viewport width minus 40, capped
 * at 890: an 800-wide viewport gives 760.
 */
using System;
using Kingdoms.UIExtensions;
using UnityEngine;

public class UIDialogAllAchievements
{
    public static string ID             { get { return "UIDialogAllAchievements_{0}"; } }

    public static UIDialogModal Instantiate(PlayerInfo _Player, GameID _GameID)
    {
        UIDialogModal dialog = null;
        Action close = () => {
            if (dialog.IsNotNULL())
                dialog.Remove(false);
        };

        dialog = UIDialogModal.Instantiate(
            string.Format(ID, _Player.ID),
            Account.instance.DialogHolder,
            new UISize (Mathf.Min (UICamera.viewPort.width - 40f, 890f), 597f),
            _DialogRect => UIWindowFrame.Create (null, "Window_NotificationDialog", _DialogRect, (_Frame, _FrameRect) => {
                // RectOffset takes left, right, top and bottom, so the content loses 40 units at
                // the bottom while the frame keeps the full rect.
                UIAllAchievements.Create(_Frame, "all_achievements", new RectOffset (0, 0, 0, 40).Remove (_FrameRect), _Player, _GameID);
                return _FrameRect;
            }, close)
        );

        return dialog;
    }
}
