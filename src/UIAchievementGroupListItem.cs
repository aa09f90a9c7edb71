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
    // Each entry in the line takes one equal-width column; a zero ID marks an empty slot (lines
    // are allocated four wide and may be partly filled) and draws nothing.
    int length = this.m_Line.Achievements.Length;
    for (int index1 = 0; index1 < length; ++index1)
    {
      UIAllAchievements.AchievementInfo achievement = this.m_Line.Achievements[index1];
      if (achievement.ID != 0UL)
      {
        AchievementDescr achievementDescr = AchievementManager.Instance.GetAchievementDescr(achievement.ID);
        if (achievementDescr != null)
        {
          AchievementGroup achievementGroup = AchievementManager.Instance.GetAchievementGroup(achievementDescr.GroupID);
          if (achievementGroup != null)
          {
            // Width divides by the line length, not by the number of filled slots, so a partly
            // filled last row keeps the same column width as full rows.
            float width = this.RectInLCS.width / (float) length;
            float height = this.RectInLCS.height;
            float val2 = 128f;
            // Vertically centres the 128 icon plus the 64-high caption; in a 204-high row the top
            // is (204 - 128 - 64) / 2 = 6.
            UnityEngine.Rect rect = new UnityEngine.Rect((float) index1 * width, (this.RectInLCS.height - val2 - 64f) / 2f, width, height);
            UnityEngine.Rect iconRect = new UnityEngine.Rect(rect.x + (float) (((double) rect.width - (double) val2) / 2.0), rect.y, val2, val2);
            // The click decision is re-read when clicked, using the captured slot info from when
            // the row was built.
            UINode uiNode1 = (UINode) UIAchievementIcon.Create((UINode) this, "icon", iconRect, achievementDescr, (System.Action) (() =>
            {
              // Only the account owner with an achieved, unclaimed entry gets the claim dialog;
              // everyone else sees the group dialog.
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
              UIImage uiImage = UIImage.Create(uiNode1, "shadow", style.AddPaddingToRect(uiNode1.RectInLCS, UIStyleStateType.Normal), style, false);
              uiImage.IgnoreEvents = true;
            }
            // Must match the click condition above so the caption offers a claim exactly when
            // clicking leads to one.
            bool flag = this.m_Player.IsAccount && achievement.Achieved && !achievement.Claimed;
            UIText.Create((UINode) this, "claim_reward", new UnityEngine.Rect(rect.x, iconRect.yMax, rect.width, 64f), flag ? this.RewardText : achievementGroup.Name.ToUpperInvariant(), flag ? this.RewardStyle : (achievement.Achieved ? this.TitleEnabledStyle : this.TitleDisabledStyle), false, new int?());
          }
        }
      }
    }
  }
}
