/*
 * Builds the collapsible "Moderator's info" profile section. It shows the viewed player's
 * converted ID and, where the clipboard is available, a popup to copy it. Each UpdateSection call
 * clears the section's group and rebuilds it for the current toggle state. The group is then sized
 * to its content and the base-class layout steps are run.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerModerator : UIPlayerSection
{
    public static UIPlayerModerator Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player)
    {
        var node = UITools.CreateObject<UIPlayerModerator>(_Group, _ID);
        node.Create(_Rect, _Player);
        return node;
    }

    protected override string SectionName
    {
        get
        {
            return "Moderator's info";
        }
    }

    protected override void UpdateSection(bool _Instant, bool _SendPackage = true)
    {
        if (Group.IsNULL())
        {
            return;
        }

        // Everything is rebuilt from scratch, so repeated calls never stack duplicate rows.
        Group.RemoveAllNodes();

        float topOffset = 0f;
        if (Toggle.Toggled)
        {
            UIStyle keyStyle = UIRender.GetStyle("profile_param_key");
            UIStyle valueStyle = UIRender.GetStyle("profile_param_value");
            // One row high enough for the larger of the two fonts.
            float lineHeight = Mathf.Max(keyStyle.FontSize, valueStyle.FontSize);

            const float offset = 10f;
            // After a 10-unit margin on each side, the key takes one third of the row and the
            // value two thirds. Example: width 330 gives keyWidth about 103.3, valueWidth about
            // 206.7, valueX about 113.3.
            float keyWidth = (Group.RectInLCS.width - offset * 2f) / 3f;
            float valueWidth = (Group.RectInLCS.width - offset * 2f) * 2f / 3f;
            float valueX = Group.RectInLCS.width - valueWidth - offset;

            string formatID = Utility.GetConvertedUserID (Player.ID.ToString ());
            UIText.Create(Group, "id_label", new Rect(offset, topOffset, keyWidth, lineHeight), "ID:", keyStyle);
            UIText.Create(Group, "id_value", new Rect(valueX, topOffset, Group.RectInLCS.width - valueWidth, lineHeight), formatID, valueStyle);

            if (HWUtils.IsClipboardAccessible)
            {
                // A transparent button over the whole ID row. Its Deferred action opens a popup at
                // the row's top centre in world coordinates, and that popup copies the formatted
                // ID captured here.
                UIButton button = UIButton.Create(Group, "id_copy", new Rect(offset, topOffset, Group.RectInLCS.width, lineHeight), "", UIStyle.none);
                button.Deferred = delegate()
                {
                    var popup = new List<PopupButton>();
                    popup.Add(new PopupButton { Caption = Language.Get("POPUP_MENU_COPY"), Action = delegate {
                        HWUtils.CopyToClipboard(formatID);
                    }});
                    UIPopupBaloon.Instantiate(new UnityEngine.Vector2(button.RectInWCS.center.x, button.RectInWCS.y), popup);
                };
            }
            
            topOffset += lineHeight;
        }

        // Collapsed, topOffset stays 0, so the group has zero height at y 55. The group is resized
        // before the next two calls so they work with the new content height.
        Group.Rect = new Rect(0, 55, RectInLCS.width, topOffset);

        ApplyBoundChildRectToSelf();
        MoveParentIterator(_Instant);
    }
}
