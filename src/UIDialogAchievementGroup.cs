/*
 * Opens a modal dialog showing one achievement group inside a window frame. The dialog ID is
 * formatted with the group's ID, so each group gets its own dialog. The close action captures the
 * dialog variable, which is assigned only after Instantiate returns, hence the null check. Both
 * the frame and the content receive this action.
 */
using System;
using Kingdoms.UIExtensions;
using UnityEngine;

public class UIDialogAchievementGroup
{
    public static string ID { get { return "UIDialogAchievementGroup_{0}"; } }

    public static UIDialogModal Instantiate (PlayerInfo _Player, AchievementGroup _Group, Achievement[] _Achievements)
    {
        UIDialogModal dialog = null;
        Action close = () => {
            if (dialog.IsNotNULL ())
                dialog.Remove (false);
        };

        dialog = UIDialogModal.Instantiate(string.Format(ID, _Group.ID), new UISize(742f, 504f), _DialogRect =>
                                           
            UIWindowFrame.Create(null, "window_achievement_group", _DialogRect, (_Frame, _FrameRect) => 
                                    UIAchievementGroup.Create(_Frame, "content", _FrameRect, _Player, _Group, _Achievements, close).Rect,
                                    close));

        return dialog;
    }
}
