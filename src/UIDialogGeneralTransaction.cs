/*
 * Shows a general transaction dialog: a 625 by 425 window with the dialog_orange style, in the
 * account's dialog holder at dialog priority. Two overloads build it. One adds an action button,
 * and its _Action is handed to UIGeneralTransaction along with the close action. The other takes
 * only caption, text and value, and its content gets just the close action. Both pass the caller's
 * behaviour type and show and return callbacks to the modal, then return it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;


#pragma warning disable 108

public class UIDialogGeneralTransaction
{
    public static string ID { get { return "UIDialogGeneralTransaction"; } }

    /// <summary>
    /// _ShowDefaultCloseButton goes only to the content; the frame receives the close action either
    /// way.
    /// </summary>
    public static UIDialogModal Instantiate(string _Caption, string _Text, string _ActionButtonText, string _Value, Action _Action, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null, Action _Return = null, bool _ShowDefaultCloseButton = true)
    {        
        UIDialogModal dialog = null;
        Action close = () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };
        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(625, 425),
                _DialogRect => UIWindowFrame.Create(null, "Window_GeneralTransaction", _DialogRect,
                    (_Frame, _FrameRect) =>
                {
                    UIGeneralTransaction content = UIGeneralTransaction.Create(_Frame, _FrameRect, _Caption, _Text, _Value, _ActionButtonText, _Action, close, _ShowDefaultCloseButton);
                    return content.Rect;
                }, close, UIRender.GetStyle("dialog_orange"), true), _Priority: UIPriority.Dialog, _Return: _Return, _ShowAction: _ShowAction, _BehaviourType: _BehaviourType);
        return dialog;
    }

    public static UIDialogModal Instantiate(string _Caption, string _Text, string _Value, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null, Action _Return = null)
    {
        UIDialogModal dialog = null;
        System.Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        // Same ID, size, holder and style as the first overload, so both build the same window
        // around different content.
        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(625, 425),
                _DialogRect => UIWindowFrame.Create(null, "Window_GeneralTransaction", _DialogRect,
                    (_Frame, _FrameRect) =>
                    {
                        UIGeneralTransaction content = UIGeneralTransaction.Create(_Frame, _FrameRect, _Caption, _Text, _Value, close);
                        return content.Rect;
                    }, close, UIRender.GetStyle("dialog_orange"), true), _Priority: UIPriority.Dialog, _Return: _Return, _ShowAction: _ShowAction, _BehaviourType: _BehaviourType);
        return dialog;
    }
}
