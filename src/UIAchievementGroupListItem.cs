/*
 * Builds one list row of achievement columns from an AchievementsLine, giving each slot an
 * equal-width column with a clickable icon and a caption. A slot with ID 0, or whose description
 * or group cannot be found, leaves its column empty. One test decides both the click action and
 * the caption: the player is an account and the achievement is achieved but not yet claimed.
 */
using UnityEngine;

public class UIAchievementGroupListItem : UIObjectsListItem
{
  private const float TEXT_HEIGHT = 64f;

  private UIAllAchievements.AchievementsLine m_Line;
  private PlayerInfo m_Player;

  public static UIAchievementGroupListItem Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, UIAllAchievements.AchievementsLine _Line, Achievement[] _Achievements)
  {
    UIAchievementGroupListItem uiAchievementGroupListItem = UITools.CreateObject<UIAchievementGroupListItem>(_Group, _ID);
    uiAchievementGroupListItem.Create(_Rect, _Player, _Line, _Achievements);
    return uiAchievementGroupListItem;
  }

  private string RewardText
  {
    get
    {
      return Language.Get("WITHDRAW_TICKETS", false, (string) null).ToUpperInvariant();
    }
  }

  private UIStyle RewardStyle
  {
    get
    {
      return UIRender.GetStyle("achievements_claim_text");
    }
  }

  private UIStyle TitleEnabledStyle
  {
    get
    {
      return UIRender.GetStyle("achievements_name_text");
    }
  }

  private UIStyle TitleDisabledStyle
  {
    get
    {
      return UIRender.GetStyle("achievements_name_text_disabled");
    }
  }

  public void Create(UnityEngine.Rect _Rect, PlayerInfo _Player, UIAllAchievements.AchievementsLine _Line, Achievement[] _Achievements)
  {
    this.Create(_Rect);
    this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    this.m_Player = _Player;
    this.m_Line = _Line;
    int length = this.m_Line.Achievements.Length;
    for (int slot = 0; slot < length; ++slot)
    {
      UIAllAchievements.AchievementInfo achievement = this.m_Line.Achievements[slot];
      if (achievement.ID != 0UL)
      {
        AchievementDescr achievementDescr = AchievementManager.Instance.GetAchievementDescr(achievement.ID);
        if (achievementDescr != null)
        {
          AchievementGroup achievementGroup = AchievementManager.Instance.GetAchievementGroup(achievementDescr.GroupID);
          if (achievementGroup != null)
          {
            // Columns split the row evenly; with a row 800 wide and 4 slots, each column is 200
            // wide and the 128 icon sits at x = slot * 200 + 36.
            float width = this.RectInLCS.width / (float) length;
            float height = this.RectInLCS.height;
            float iconSize = 128f;
            // The y offset centers the icon and the text below it vertically; a 204-high row gives
            // (204 - 128 - 64) / 2 = 6.
            UnityEngine.Rect columnRect = new UnityEngine.Rect((float) slot * width, (this.RectInLCS.height - iconSize - TEXT_HEIGHT) / 2f, width, height);
            UnityEngine.Rect iconRect = new UnityEngine.Rect(columnRect.x + (float) (((double) columnRect.width - (double) iconSize) / 2.0), columnRect.y, iconSize, iconSize);
            // The lambda reads the slot values copied into the local struct when the row was
            // built. A claimable slot opens the reward dialog, and anything else opens the group
            // dialog with the full achievement array.
            UINode icon = UIAchievementIcon.Create(this, "icon", iconRect, achievementDescr, (System.Action) (() =>
            {
              if (this.m_Player.IsAccount && achievement.Achieved && !achievement.Claimed)
              {
                UIDialogAchievementReward.Instantiate(achievementDescr);
              }
              else
              {
                UIDialogAchievementGroup.Instantiate(this.m_Player, achievementGroup, _Achievements);
              }
            }));
            if (!achievement.Achieved)
            {
              UIStyle style = UIRender.GetStyle("achievement_disable_shadow");
              UIImage shadow = UIImage.Create(icon, "shadow", style.AddPaddingToRect(icon.RectInLCS, UIStyleStateType.Normal), style, false);
              // The shadow ignores events so that clicks on a locked icon still reach the icon's
              // handler.
              shadow.IgnoreEvents = true;
            }
            bool canClaim = this.m_Player.IsAccount && achievement.Achieved && !achievement.Claimed;
            // A claimable slot shows the uppercased reward label; any other slot shows the
            // uppercased group name, styled as enabled or disabled by Achieved.
            UIText.Create(this, "claim_reward", new UnityEngine.Rect(columnRect.x, iconRect.yMax, columnRect.width, TEXT_HEIGHT), canClaim ? this.RewardText : achievementGroup.Name.ToUpperInvariant(), canClaim ? this.RewardStyle : (achievement.Achieved ? this.TitleEnabledStyle : this.TitleDisabledStyle), false, new int?());
          }
        }
      }
    }
  }
}
