/*
 * Builds and shows a notification dialog that announces an achievement reward. Instantiate looks
 * up the achievement's group and hands UIDialogNotification a red banner, the upper-cased group
 * name, an icon factory, the reward texts and a button factory. The factories run only when the
 * notification invokes them. The icon factory places a reward view in the rect it is given. The
 * buttons either open the group's other game or claim the reward through AchievementManager.
 */
using Kingdoms.UIExtensions;
using UnityEngine;

public class UIDialogAchievementReward
{
    public static string ID { get { return "UIDialogAchievementReward_{0}"; } }

    /// <summary>
    /// Shows nothing when the achievement's group cannot be found.
    /// </summary>
    public static void Instantiate(AchievementDescr _AchievementDescr)
    {
        var group = AchievementManager.Instance.GetAchievementGroup(_AchievementDescr.GroupID);
        if (group != null)
        {
            var bannerColor = UIDialogNotificationContent.BannerColor.Red;
            // Invariant-culture upper-casing keeps the title the same whatever the current locale
            // is.
            var title = group.Name.ToUpperInvariant();
            var icon = CreateIcon(_AchievementDescr);
            
            var texts = UIDialogNotificationContent.CreateTexts(
                Language.Get("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant(),
                _AchievementDescr.RewardString,
                false);

            // The close action supplied by the notification is ignored. Each button runs its own
            // action.
            System.Func<System.Action, UIContentButton[]> closeButtons = _Close => GetButtons(_AchievementDescr);

            UIDialogNotification.Instantiate(bannerColor, title, null, icon, texts, closeButtons);
        }
    }

    private static System.Func<UINode, Rect, System.Action, Rect> CreateIcon(AchievementDescr _Descr)
    {
        // The factory creates the reward view under the given parent as inner_root and returns the
        // rect it received, unchanged.
        return (_Parent, _Rect, _Close) =>
        {
            UIAchievementReward.Create(_Parent, "inner_root", _Rect, _Descr);
            return _Rect;
        };
    }

    /// <summary>
    /// A play button is added only when the group belongs to another game that has a launch URL.
    /// The claim button is always added, last.
    /// </summary>
    private static UIContentButton[] GetButtons(AchievementDescr _AchievementDescr)
    {
        var result = new System.Collections.Generic.List<UIContentButton>();
        
        // The group is looked up again because this runs only when the notification asks for its
        // buttons, so null is checked here too.
        var group = AchievementManager.Instance.GetAchievementGroup(_AchievementDescr.GroupID);
        if (group != null && AchievementManager.Instance.IsOtherGameContent(group.GID))
        {
            var groupGameInfo = Account.instance.GetInfoByGameID(group.GID);
            if (groupGameInfo != null && !string.IsNullOrEmpty(groupGameInfo.LaunchURL))
            {
                result.Add(new UIContentButton
                {
                    Text = Language.Format("PLAY_IN", groupGameInfo.Name).ToUpperInvariant(),
                    Delegate = () => PlayIn(group.GID),
                    Type = UIContentButton.ButtonType.Neutral
                });
            }
        }
        
        result.Add(new UIContentButton
        {
            Text = Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD").ToUpperInvariant(),
            Delegate = () => ClaimReward(_AchievementDescr.ID),
            Type = UIContentButton.ButtonType.Positive
        });

        return result.ToArray();
    }

    private static void PlayIn(GameID _GameId)
    {
        ExternalApp.OpenGame(_GameId, ExternalApp.Location.ACHIEVEMENTS);
    }

    private static void ClaimReward(ulong _ID)
    {
        // The reward is claimed by the achievement's own ID, not by its group ID.
        AchievementManager.Instance.ClaimReward(_ID);
    }
}
