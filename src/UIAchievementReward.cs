/*
 * Builds a reward card for one achievement: a frame, a tinted background, a glow and a centered
 * 128 icon, plus an optional banner naming the game the achievement's group belongs to. The
 * background color depends on HasVipSuffix and is reapplied when a UIAttributeForceSuffix is
 * attached, which is why m_Background is kept in a field. The banner appears only when
 * AchievementManager reports the group as other game content and Account returns a non-empty title
 * for that game.
 */
using UnityEngine;

public class UIAchievementReward : UINode
{
  private UIImage m_Background;

  public static UIAchievementReward Create(UINode _Parent, string _ID, UnityEngine.Rect _Rect, AchievementDescr _Descr)
  {
    UIAchievementReward uiAchievementReward = UITools.CreateObject<UIAchievementReward>(_Parent, _ID);
    uiAchievementReward.Create(_Rect, _Descr);
    return uiAchievementReward;
  }

  private UnityEngine.Color32 BackgroundColor
  {
    get
    {
      if (this.HasVipSuffix())
        return new UnityEngine.Color32((byte) 72, (byte) 0, (byte) 110, byte.MaxValue);
      return new UnityEngine.Color32((byte) 97, (byte) 23, (byte) 30, byte.MaxValue);
    }
  }

  private void Create(UnityEngine.Rect _Rect, AchievementDescr _Descr)
  {
    this.Create(_Rect);
    UIImage.Create(this, "inner_frame", this.RectInLCS, UIRender.GetStyle("menu_inner_frame"), false);
    // The background is inset 4 on every side of the node rect.
    UnityEngine.Rect backgroundRect = new UnityEngine.RectOffset(4, 4, 4, 4).Remove(this.RectInLCS);
    this.m_Background = UIImage.Create(this, "background", backgroundRect, UIRender.GetStyle("white_pattern"), false);
    this.m_Background.Color = (UnityEngine.Color) this.BackgroundColor;
    UIImage.Create(this, "glow", this.RectInLCS, UIRender.GetStyle("notification_glow"), false);
    float iconSize = 128f;
    UnityEngine.Rect iconArea = new RectOffs(20f, -20f, 40f, 0.0f).Add(this.RectInLCS);
    // The icon is centered in the adjusted area: x = area.x + (area.width - 128) / 2, and likewise
    // for y.
    UnityEngine.Rect iconRect = new UnityEngine.Rect((float) ((double) iconArea.x + ((double) iconArea.width - (double) iconSize) * 0.5), (float) ((double) iconArea.y + ((double) iconArea.height - (double) iconSize) * 0.5), iconSize, iconSize);
    UIAchievementIcon.Create(this, "icon", iconRect, _Descr, (System.Action) null);
    this.CreateFlag(this, _Descr);
  }

  private void CreateFlag(UINode _Parent, AchievementDescr _Descr)
  {
    AchievementGroup achievementGroup = AchievementManager.Instance.GetAchievementGroup(_Descr.GroupID);
    if (achievementGroup == null || !AchievementManager.Instance.IsOtherGameContent(achievementGroup.GID))
      return;
    string flagText = this.GetFlagText(achievementGroup.GID);
    if (string.IsNullOrEmpty(flagText))
      return;
    UIStyle flagStyle = UIRender.GetStyle("notification_flag");
    // The banner is 200 by 60, placed 80 above the parent's bottom and shifted left by its style's
    // left border, plus 4.
    UIImage banner = UIImage.Create(_Parent, "game_banner", new UnityEngine.Rect((float) -flagStyle.Border.left + 4f, _Parent.RectInLCS.height - 80f, 200f, 60f), flagStyle, false);
    float width = 0.0f;
    UIStyle flagIconStyle = this.GetFlagIconStyle(achievementGroup.GID);
    if (flagIconStyle != null)
    {
      float border = 10f;
      // The icon square is the banner height less 10 on each side. A 60-high banner gives a 40 by
      // 40 icon, and the text is then pushed right by 60 - 5 = 55.
      UnityEngine.Rect iconRect = new UnityEngine.Rect(banner.Rect.x + border + 10f, (float) ((double) banner.Rect.y + (double) border - (double) flagStyle.Padding.top), banner.Rect.height - border * 2f, banner.Rect.height - border * 2f);
      // A style with a sprite request is shown as a web image that fades in; otherwise a plain
      // image is used.
      if (flagIconStyle.StateNormal.SpriteRequest != null)
      {
        UIWebImage.Create(_Parent, "flag_icon", iconRect, flagIconStyle, false, true, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);
      }
      else
      {
        UIImage.Create(_Parent, "flag_icon", iconRect, flagIconStyle, false);
      }
      width += banner.Rect.height - 5f;
    }
    UIStyle textStyle = UIRender.GetStyle("notification_flag_text");
    // With no icon the text spans the whole banner, so it is drawn with a separate UIStyle
    // instance set to MiddleCenter.
    if (flagIconStyle == null)
    {
      textStyle = new UIStyle(textStyle);
      textStyle.Alignment = TextAnchor.MiddleCenter;
    }
    UIText.Create(banner, "game_banner_text", new RectOffs(width, 0.0f, 0.0f, 0.0f).Add(banner.RectInLCS), flagText, textStyle, false, new int?());
  }

  private string GetFlagText(GameID _GameID)
  {
    return Account.instance.GetTitleByGameID(_GameID);
  }

  private UIStyle GetFlagIconStyle(GameID _GameID)
  {
    GameInfo infoByGameId = Account.instance.GetInfoByGameID(_GameID);
    // Missing game info or an IconID of 0 means no icon, and CreateFlag then centers the text.
    if (infoByGameId == null || infoByGameId.IconID <= 0UL)
      return (UIStyle) null;
    return AtlasManager.instance.PrefetchGameIcon(infoByGameId.IconID);
  }

  public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
  {
    base.AttachAttribute(_TypeID, _Attribute);
    // Only a UIAttributeForceSuffix triggers the recolor, and only after Create has made the
    // background.
    if (!(_Attribute is UIAttributeForceSuffix) || !ExtensionUINode.IsNotNULL(this.m_Background))
      return;
    this.m_Background.Color = (UnityEngine.Color) this.BackgroundColor;
  }
}
