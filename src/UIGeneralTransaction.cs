/*
 * Lays out a transaction dialog body with a caption, a value, a text, up to two buttons and a help
 * button, all at hard-coded coordinates. The shorter Create overload passes no action and does not
 * hide OK, so it shows only the OK button. Each button calls _Close when it is not null. The
 * action button runs _Action first, and the help button closes the dialog before opening the
 * store's Terms page.
 */
using System;
using UnityEngine;

public class UIGeneralTransaction : UINode
{
    public static UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, Action _Close)
    {
        UIGeneralTransaction _GeneralTransaction = UITools.CreateObject<UIGeneralTransaction>(_Group, "UIGeneralTransaction");
        _GeneralTransaction.Create(_Rect, _Caption, _Text, _Value, string.Empty, null, _Close, false);
        return _GeneralTransaction;
    }

    public static UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _HideOkButton = false)
    {
        UIGeneralTransaction _GeneralTransaction = UITools.CreateObject<UIGeneralTransaction>(_Group, "UIGeneralTransaction");
        _GeneralTransaction.Create(_Rect, _Caption, _Text, _Value, _ActionButtonText, _Action, _Close, _HideOkButton);
        return _GeneralTransaction;
    }

    private void Create(Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _HideOkButton)
    {
        base.Create(_Rect);
        Rect captionRect = new Rect(128f, 10f, 340f, 52f);
        Rect valueRect = new Rect(23f, 75f, 550f, 95f);
        Rect textRect = new Rect(8f, 180f, 580f, 80f);
        UILabel.Create(this, "caption", captionRect, _Caption, UIRender.GetStyle("general_transaction_caption"), false, default(int?));
        UILabel.Create(this, "value", valueRect, _Value, UIRender.GetStyle("general_transaction_value"), false, default(int?));
        UIText.Create(this, "text", textRect, _Text, UIRender.GetStyle("general_transaction_text"), false, default(int?));
        Rect okButtonRect;
        Rect actionButtonRect = new Rect(0f, 0f, 0f, 0f);
        bool isWithAction = _Action == null;
        // isWithAction is true when _Action is null. In that case, or when OK is hidden, the one
        // visible button is centered at x 160.
        if (isWithAction || _HideOkButton)
        {
            okButtonRect = new Rect(160f, 270f, 257f, 67f);
            actionButtonRect = okButtonRect;
        }
        else
        {
            // With both buttons shown, OK sits on the left at x 23 and the action button on the
            // right at x 313. Each is 257 wide.
            okButtonRect = new Rect(23f, 270f, 257f, 67f);
            actionButtonRect = new Rect(313f, 270f, 257f, 67f);
        }
        // The action button is created only when _Action is provided.
        if (!isWithAction)
        {
            UIButton.Create(this, "actionButton", actionButtonRect, true, true, false, string.Empty, delegate(UINode _Group)
            {
                UIText.Create(_Group, "action", _Group.RectInLCS, _ActionButtonText, UIRender.GetStyle("general_transaction_caption"), false, default(int?));
            }, UIRender.GetStyle("general_transaction_button"), delegate()
            {
                if (_Action != null)
                {
                    _Action();
                }
                if (_Close != null)
                {
                    _Close();
                }
            }, UIButtonHoverModificator.AppearingEffect, null);
        }
        // If OK is hidden and there is no action, the help button is the only button.
        if (!_HideOkButton)
        {
            UIButton.Create(this, "okButton", okButtonRect, true, true, false, string.Empty, delegate(UINode _Group)
            {
                UIText.Create(_Group, "ok", _Group.RectInLCS, Language.Get("GENERAL_OK"), UIRender.GetStyle("general_transaction_caption"), false, default(int?));
            }, UIRender.GetStyle("general_transaction_button"), delegate()
            {
                if (_Close != null)
                {
                    _Close();
                }
            }, UIButtonHoverModificator.AppearingEffect, null);
        }
        // Places the help button in the bottom-left corner, 4 units in from the left and bottom
        // edges, as a 38-unit square. With RectInLCS at y 0 and height 350, its y is 308.
        Rect buttonHelpRect = new Rect(base.RectInLCS.x + 4f, base.RectInLCS.yMax - 4f - 38f, 38f, 38f);
        UIButton.Create(this, "button_help", buttonHelpRect, string.Empty, UIRender.GetStyle("dialog_lottery_help"), delegate
        {
            if (_Close != null)
            {
                _Close();
            }
            MenuStore.Instantiate(UIStore.PageType.Terms, null, null, false);
        }, UIButtonHoverModificator.AppearingEffect);
    }
}
