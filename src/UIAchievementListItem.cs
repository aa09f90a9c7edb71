/*
 * Builds a fixed-layout header list item with a title, a description and a divider line near its
 * bottom, all created once in Create.
 */
using UnityEngine;

public class UIAchievementListItem : UIObjectsListItem
{
  public static UIAchievementListItem Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, string _Title, string _Description)
  {
    UIAchievementListItem uiAchievementListItem = UITools.CreateObject<UIAchievementListItem>(_Group, _ID);
    uiAchievementListItem.Create(_Rect, _Title, _Description);
    return uiAchievementListItem;
  }

  private UnityEngine.Rect TitleRect
  {
    get
    {
      // The title and description are inset 35 on the left and leave 30 on the right; the
      // description reuses the title's width.
      return new UnityEngine.Rect(35f, 16.5f, this.RectInLCS.width - 65f, 36f);
    }
  }

  private UnityEngine.Rect DescriptionRect
  {
    get
    {
      return new UnityEngine.Rect(35f, 35f, this.TitleRect.width, 74f);
    }
  }

  private UnityEngine.Rect SeparatorRect
  {
    get
    {
      // The divider is inset 25 on each side, so a 600-wide item gets a 550-wide line at y 98.
      return new UnityEngine.Rect(25f, 98f, this.RectInLCS.width - 50f, 2f);
    }
  }

  private void Create(UnityEngine.Rect _Rect, string _Title, string _Description)
  {
    this.Create(_Rect);
    this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    UIText.Create(this, "title", this.TitleRect, _Title, UIRender.GetStyle("achievements_all_title_text"), false, new int?());
    UIText.Create(this, "description", this.DescriptionRect, _Description, UIRender.GetStyle("achievements_all_descr_text"), false, new int?());
    UIImage.Create(this, "achievement_separator", this.SeparatorRect, UIRender.GetStyle("achievement_divider"), false);
  }
}
