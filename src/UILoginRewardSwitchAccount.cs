/*
 * Builds a dialog page that compares the current account with another account already bound to the
 * login, and asks whether to switch. Create lays out a header, two profile columns side by side, a
 * question, and a Keep/Switch button pair. CreateProfile reports the bottom of each column through
 * a ref offset that positions the question. Keep runs only the return callback, while Switch runs
 * the switch callback first and then the return callback.
 */
using System;
using UnityEngine;

public class UILoginRewardSwitchAccount : UINode
{
    private PlayerInfo m_SwitchAccount;
    private Action m_Return;
    private Action m_OnSwitchAction;

    public UILoginRewardSwitchAccount()
    {
    }

    public static UILoginRewardSwitchAccount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _SwitchAccount, Action _Return, Action _OnSwitchAction)
    {
        var uILoginRewardSwitchAccount = UITools.CreateObject<UILoginRewardSwitchAccount>(_Group, _ID);
        uILoginRewardSwitchAccount.Create(_Rect, _SwitchAccount, _Return, _OnSwitchAction);
        return uILoginRewardSwitchAccount;
    }

    private void Create(Rect _Rect, PlayerInfo _SwitchAccount, Action _Return, Action _OnSwitchAction)
    {
        base.Create(_Rect);
        m_SwitchAccount = _SwitchAccount;
        m_Return = _Return;
        m_OnSwitchAction = _OnSwitchAction;
        // Two 300-wide columns are centred. For example, a width of 800 gives x = (800 - 600) *
        // 0.5 = 100.
        float x = (Rect.width - 600f) * 0.5f;
        float offset = 0f;
        Rect headerRect = new Rect(0f, 10f, Rect.width, 60f);
        GameInfo infoByGameID = Account.instance.GetInfoByGameID(AppConfig.APP_ID);
        if (infoByGameID != null)
        {
            UIText.Create(this, "switch_text", headerRect, Language.Format("ACCOUNT_ALREADY_BIND", m_SwitchAccount.Nick, infoByGameID.Name), UIRender.GetStyle("switch_account_header"));
        }
        var currentRect = new Rect(x, headerRect.y + headerRect.height, 300f, 100f);
        // The ref offset is overwritten by each call. After the second call it holds the bottom of
        // the switch account's column, even if the current account's column is taller.
        CreateProfile(currentRect, Account.instance.Info, ref offset, false);
        var switchRect = new Rect(currentRect.x + currentRect.width, currentRect.y, 300f, 100f);
        CreateProfile(switchRect, m_SwitchAccount, ref offset, true);
        // The question sits 35 below that bottom.
        var questionRect = new Rect(0f, offset + 15f + 10f + 10f, Rect.width, 50f);
        UIText.Create(this, "name", questionRect, Language.Get("WANT_TO_BIND"), UIRender.GetStyle("avatar_name_text"));
        // The background spans 220, starting 75 above the question, so it reaches across the
        // question and button rows.
        UIImage.Create(this, "bottom_bg", new Rect(0f, questionRect.y - 75f, Rect.width, 220f), UIRender.GetStyle("dialog_enable_notifications_bg"));
        CreateButtons(new Rect(0, questionRect.y + questionRect.height, Rect.width, 100f));
    }
    private void CreateButtons(Rect _Rect)
    {
        var buttonWidth = 250f;
        var buttonHeight = 64f;
        // Two 250-wide buttons with a 20 gap are centred. For example, a width of 800 gives x =
        // (800 - 520) * 0.5 = 140.
        var x = (Rect.width - buttonWidth * 2f - 20f) * 0.5f;
        var keepRect = new Rect(_Rect.x + x, _Rect.y, buttonWidth, buttonHeight);
        UIButton.Create(this, "button", keepRect, true, true, true, Language.Get("KEEP_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), new Action(OnKeepClicked), null, null);
        var switchRect = new Rect(keepRect.x + keepRect.width + 20f, keepRect.y, buttonWidth, buttonHeight);
        UIButton.Create(this, "button", switchRect, true, true, true, Language.Get("SWITCH_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), new Action(OnSwitchClicked), null, null);
    }

    private void CreateProfile(Rect _Rect, PlayerInfo _Info, ref float _Offset, bool _Fb)
    {
        var textStyle = UIRender.GetStyle("avatar_name_text");
        // The name height is measured with wrapping at the column width, so a long nick pushes the
        // avatar and the lines below it down.
        var nameRect = new Rect(_Rect.x, _Rect.y, _Rect.width, textStyle.CalcScreenHeight(_Info.Nick, _Rect.width, true));
        UIText.Create(this, "name", nameRect, _Info.Nick, textStyle);
        // A 100×100 avatar is centred in the column, 5 below the name. The balance and ID lines
        // each follow 5 below the previous element.
        var avatarRect = new Rect(_Rect.x + (_Rect.width - 100f) / 2f, nameRect.y + nameRect.height + 5f, 100f, 100f);
        var avatar = UIPlayerAvatar.Create(this, "avatar", avatarRect, _Info, false);
        var style = UIRender.GetStyle("avatar_white_frame");
        var frameRect = new Rect(avatar.RectInLCS.x, avatar.RectInLCS.y, 100f, 100f);
        UIResizableNode.Create(avatar, "ResizableNode", frameRect, delegate (UINode _Node)
        {
            UIFrame.Create(_Node, "avatar_frame", style.AddPaddingToRect(frameRect, UIStyleStateType.Normal), style);
        });
        var balanceText = Language.Format("GAME_BALANCE", Utility.ToDisplayCurrencyString(_Info.Amount, true, false, false, true, false));
        var balanceRect = new Rect(_Rect.x, avatarRect.y + avatarRect.height + 5f, _Rect.width, textStyle.CalcScreenHeight(balanceText, _Rect.width, true));
        UIText.Create(this, "balance", balanceRect, balanceText, textStyle);
        var idText = Language.Format("PLAYER_ID", Utility.GetConvertedUserID(_Info.ID.ToString()));
        var idRect = new Rect(_Rect.x, balanceRect.y + balanceRect.height + 5f, _Rect.width, textStyle.CalcScreenHeight(idText, _Rect.width, true));
        UIText.Create(this, "id", idRect, idText, textStyle);
        if (_Fb)
        {
            var badgeSize = 52f;
            // The 52-wide badge is centred horizontally on the avatar's right edge and aligned
            // with its top.
            UIImage.Create(this, "fb", new Rect(avatarRect.xMax - badgeSize / 2f, avatarRect.y, badgeSize, badgeSize), UIRender.GetStyle("fb_icon"));
        }
        // Reports the bottom of the ID line to the caller.
        _Offset = idRect.y + idRect.height;
    }
    private void OnSwitchClicked()
    {
        Print.Log("switch account clicked");
        StatisticManager.LogSocialLoginRewardDialogExistsSwitchClicked();
        // The switch callback runs before the return callback, and each is skipped when null.
        if (m_OnSwitchAction != null)
        {
            m_OnSwitchAction();
        }
        if (m_Return != null)
        {
            m_Return();
        }
    }
    private void OnKeepClicked()
    {
        Print.Log("keep account clicked");
        StatisticManager.LogSocialLoginRewardDialogExistsKeepClicked();
        if (m_Return != null)
        {
            m_Return();
        }
    }
}
