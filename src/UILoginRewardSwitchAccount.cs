using System;
using UnityEngine;

/// <summary>
/// Dialog showing the current account beside the linked one, offering to keep the current account
/// or switch to the linked one.
/// </summary>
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
        // Centres two 300-wide profile columns.
        float x = (Rect.width - 600f) * 0.5f;
        float offset = 0f;
        Rect rectInLCS = new Rect(0f, 10f, Rect.width, 60f);
        GameInfo infoByGameID = Account.instance.GetInfoByGameID(AppConfig.APP_ID);
        // The header is shown only when this app's game info is known.
        if (infoByGameID != null)
        {
            UIText.Create(this, "switch_text", rectInLCS, Language.Format("ACCOUNT_ALREADY_BIND", m_SwitchAccount.Nick, infoByGameID.Name), UIRender.GetStyle("switch_account_header"));
        }
        var rect = new Rect(x, rectInLCS.y + rectInLCS.height, 300f, 100f);
        // Both profiles write into offset; the second call wins, so the text below follows the
        // right-hand column's height.
        CreateProfile(rect, Account.instance.Info, ref offset, false);
        var rect2 = new Rect(rect.x + rect.width, rect.y, 300f, 100f);
        CreateProfile(rect2, m_SwitchAccount, ref offset, true);
        var rect3 = new Rect(0f, offset + 15f + 10f + 10f, Rect.width, 50f);
        UIText.Create(this, "name", rect3, Language.Get("WANT_TO_BIND"), UIRender.GetStyle("avatar_name_text"));
        // Background starts 75 above the question text so it sits behind both the question and the
        // buttons.
        UIImage.Create(this, "bottom_bg", new Rect(0f, rect3.y - 75f, Rect.width, 220f), UIRender.GetStyle("dialog_enable_notifications_bg"));
        CreateButtons(new Rect(0, rect3.y + rect3.height, Rect.width, 100f));
    }
    private void CreateButtons(Rect _Rect)
    {
        var num = 250f;
        var num2 = 64f;
        // Two 250-wide buttons with a 20 gap, centred as one group.
        var x = (Rect.width - num * 2f - 20f) * 0.5f;
        var rect = new Rect(_Rect.x + x, _Rect.y, num, num2);
        UIButton.Create(this, "button", rect, true, true, true, Language.Get("KEEP_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), new Action(OnKeepClicked), null, null);
        var rect2 = new Rect(rect.x + rect.width + 20f, rect.y, num, num2);
        UIButton.Create(this, "button", rect2, true, true, true, Language.Get("SWITCH_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), new Action(OnSwitchClicked), null, null);
    }

    /// <summary>
    /// Stacks nick, 100x100 avatar, balance and id with 5 between each, and sets _Offset to the
    /// bottom of the id line.
    /// </summary>
    private void CreateProfile(Rect _Rect, PlayerInfo _Info, ref float _Offset, bool _Fb)
    {
        var uIStyle = UIRender.GetStyle("avatar_name_text");
        var rect = new Rect(_Rect.x, _Rect.y, _Rect.width, uIStyle.CalcScreenHeight(_Info.Nick, _Rect.width, true));
        UIText.Create(this, "name", rect, _Info.Nick, uIStyle);
        var rect2 = new Rect(_Rect.x + (_Rect.width - 100f) / 2f, rect.y + rect.height + 5f, 100f, 100f);
        var uINode = UIPlayerAvatar.Create(this, "avatar", rect2, _Info, false);
        var style = UIRender.GetStyle("avatar_white_frame");
        var frameRect = new Rect(uINode.RectInLCS.x, uINode.RectInLCS.y, 100f, 100f);
        UIResizableNode.Create(uINode, "ResizableNode", frameRect, delegate (UINode _Node)
        {
            UIFrame.Create(_Node, "avatar_frame", style.AddPaddingToRect(frameRect, UIStyleStateType.Normal), style);
        });
        var text = Language.Format("GAME_BALANCE", Utility.ToDisplayCurrencyString(_Info.Amount, true, false, false, true, false));
        var rect3 = new Rect(_Rect.x, rect2.y + rect2.height + 5f, _Rect.width, uIStyle.CalcScreenHeight(text, _Rect.width, true));
        UIText.Create(this, "balance", rect3, text, uIStyle);
        var text2 = Language.Format("PLAYER_ID", Utility.GetConvertedUserID(_Info.ID.ToString()));
        var rect4 = new Rect(_Rect.x, rect3.y + rect3.height + 5f, _Rect.width, uIStyle.CalcScreenHeight(text2, _Rect.width, true));
        UIText.Create(this, "id", rect4, text2, uIStyle);
        if (_Fb)
        {
            var num = 52f;
            // The badge is centred on the avatar's top-right corner.
            UIImage.Create(this, "fb", new Rect(rect2.xMax - num / 2f, rect2.y, num, num), UIRender.GetStyle("fb_icon"));
        }
        _Offset = rect4.y + rect4.height;
    }
    private void OnSwitchClicked()
    {
        Print.Log("switch account clicked");
        StatisticManager.LogSocialLoginRewardDialogExistsSwitchClicked();
        // The switch action runs before m_Return closes the dialog.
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
