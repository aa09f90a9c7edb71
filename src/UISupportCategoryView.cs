/*
 * A selectable list row for one support category: an icon in a 100-unit column on the left and the
 * upper-cased title to its right.
 */
using UnityEngine;

public class UISupportCategoryView : UIObjectsListItemSelective
{
	private const float ICON_SIZE = 100;

	private const float TEXT_LEFT_OFFSET = 7.0f;
	private const float TEXT_RIGHT_OFFSET = 48.0f;

	public static UISupportCategoryView Create (UINode _Group, string _ID, Rect _Rect, SupportCategory _Category, string _Background)
	{
		UISupportCategoryView viewItem = UITools.CreateObject<UISupportCategoryView>(_Group, _ID);
		viewItem.Create(_Rect, _Category, _Background);

		return viewItem;
	}

	private void Create (Rect _Rect, SupportCategory _Category, string _Background)
	{
		base.Create (_Rect, _Background);

		UIImage.Create(this, "icon", new Rect(RectInLCS.x, RectInLCS.y, ICON_SIZE, RectInLCS.height), GetIconByType(_Category.ImageId));
		// The title starts 107 units in and is width minus 148 wide, so its right edge sits 41
		// units short of the row's edge.
		UIText.Create(this, "title", new Rect(RectInLCS.x + ICON_SIZE + TEXT_LEFT_OFFSET, RectInLCS.y, RectInLCS.width - ICON_SIZE - TEXT_RIGHT_OFFSET, RectInLCS.height),
			_Category.Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_category_title"));
	}

	/// <summary>
	/// Maps the category's ImageId to an icon style. Unknown ids, and null, which a string switch
	/// also sends to default, use the default icon.
	/// </summary>
	private UIStyle GetIconByType (string _Id)
	{
		switch (_Id)
		{
			case "account":
				return UIRender.GetStyle("support_icon_account");
			case "finance":
				return UIRender.GetStyle("support_icon_finance");
			case "friends":
				return UIRender.GetStyle("support_icon_friends");
			case "game":
				return UIRender.GetStyle("support_icon_game");
			case "rules":
				return UIRender.GetStyle("support_icon_rules");
			case "technical":
				return UIRender.GetStyle("support_icon_technical");
			default:
				return UIRender.GetStyle("support_icon_default");
		}
	}
}
