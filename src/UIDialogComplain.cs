/*
 * Builds a modal complaint dialog about one player: a header, a profile info block in an inner
 * frame, and four buttons that file an avatar, status, behaviour or trading complaint through
 * ComplaintManager. The player is kept in a static field that Instantiate sets and the drawing
 * methods read, so a second call replaces the player for any later drawing. Each complaint call
 * receives the dialog's close action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;

public class UIDialogComplain
{
    /// <summary>
    /// Shared by DrawContent, CreateInfoBlock and the button handlers; holds the player from the
    /// most recent Instantiate call.
    /// </summary>
    private static PlayerInfo m_PlayerInfo;

    private static UIStyle ActiveStyle { get { return UIRender.GetStyle("complain_button"); } }
    private static UIStyle InactiveStyle { get { return UIRender.GetStyle("complain_button_inactive"); } }

    public static void Instantiate(PlayerInfo _PlayerInfo)
    {
        m_PlayerInfo = _PlayerInfo;

        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        dialog = UIDialogModal.Instantiate("DialogComplain", new UISize(530, 440),
            _DialogRect =>
                UIWindowFrame.Create(null, "window", _DialogRect,
            (_Frame, _FrameRect) => DrawContent(_Frame, _FrameRect, close), close));
    }

    static UnityEngine.Rect DrawContent(UINode _Frame, UnityEngine.Rect _FrameRect, Action _CloseDialog)
    {
        UIImage.Create(_Frame, "exclamation_sign", new Rect(40, 20, 40, 34), UIRender.GetStyle("error_icon_complain"));

        UIText.Create(_Frame, "title", new Rect(_FrameRect.x + 50, _FrameRect.yMin - 3, _FrameRect.width - 100, 50), Language.Get("POKER_COMPLAIN_TITLE"), UIRender.GetStyle("complain_title"));

        // The inner frame spans the frame width less 20 on each side and is 184 high; the info
        // block and buttons below are placed relative to it.
        Rect left = new UnityEngine.Rect(_FrameRect.x + 20, _FrameRect.y + 50, _FrameRect.width - 40, 184);
        UIUtils.CreateInnerFrame(_Frame, left, null, Account.instance.EnableMultiview);

        CreateInfoBlock(_Frame, left);

        // Buttons form a two-by-two grid of 230 by 70 cells, with columns at left.x - 5 and left.x
        // + 235 and rows at left.y + 210 and left.y + 280. The avatar and status buttons get the
        // inactive style when the player's avatar or status is empty.
        UIButton.Create(_Frame, "complain_button", new Rect(left.x - 5, left.y + 210, 230, 70), Language.Get("POKER_COMPLAIN_AVATAR"), string.IsNullOrEmpty(m_PlayerInfo.Avatar) ? InactiveStyle : ActiveStyle, () =>
            {
                // A click is ignored when the avatar is empty, matching the inactive style chosen
                // above; the status button checks its own field the same way.
                if (!string.IsNullOrEmpty(m_PlayerInfo.Avatar))
                    ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Avatar, _CloseDialog);
            });

        UIButton.Create(_Frame, "complain_button", new Rect(left.x + 235, left.y + 210, 230, 70), Language.Get("POKER_COMPLAIN_STATUS"), string.IsNullOrEmpty(m_PlayerInfo.Status) ? InactiveStyle : ActiveStyle, () =>
            {
                if (!string.IsNullOrEmpty(m_PlayerInfo.Status))
                    ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Status, _CloseDialog);
            });

        // Behaviour and trading buttons have no such check, so they always use the active style
        // and always file a complaint.
        UIButton.Create(_Frame, "complain_button", new Rect(left.x - 5, left.y + 280, 230, 70), Language.Get("POKER_COMPLAIN_BEHAVE"), ActiveStyle, () =>
            {
                ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Behave, _CloseDialog);
            });

        UIButton.Create(_Frame, "complain_button", new Rect(left.x + 235, left.y + 280, 230, 70), Language.Get("POKER_COMPLAIN_TRADING"), ActiveStyle, () =>
            {
                ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Trading, _CloseDialog);
            });

        return _FrameRect;
    }

    private static void CreateInfoBlock(UINode _Group, Rect _Rect)
    {
        // The block sits 15 in from the inner frame's top-left corner and loses 30 of height, so
        // inside the 184-high frame it is 154 high.
        UIPlayerProfileInfoBlock.Create(_Group, "PlayerInfoBlock", new Rect(_Rect.x + 15, _Rect.y + 15, _Rect.width, _Rect.height - 30), m_PlayerInfo, true, null);
    }
}
