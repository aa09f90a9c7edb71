using UnityEngine;

/// <summary>
/// Chat block of a three-card poker table: the observers' strip shows the table with an empty
/// avatar for each of its places along the player's side. The blocks of the other table games
/// reuse it with their own table picture.
/// </summary>
public class UIChatBlockTCPoker : UIChatBlock
{
	public static UIChatBlockTCPoker Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockTCPoker _Node = UITools.CreateObject<UIChatBlockTCPoker>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected virtual string TableStyleName
	{
		get { return "chat_block_observers_tcpoker"; }
	}

	/// <summary>
	/// The table keeps its sprite's aspect at the given height, centred in the rect; the places sit
	/// evenly spaced along its lower edge, the first on the left.
	/// </summary>
	protected override void CreateTableImage(UINode _Group, string _ID, Rect _Rect, TableInfo _TableInfo)
	{
		UIStyle tableStyle = new UIStyle(UIRender.GetStyle(TableStyleName));

		float width = tableStyle.SpriteSize.height > 0f ? tableStyle.SpriteSize.width / tableStyle.SpriteSize.height * _Rect.height : _Rect.width;
		Rect tableRect = new Rect(_Rect.center.x - width / 2, _Rect.yMin, width, _Rect.height);
		UIImage.Create(_Group, _ID, tableRect, tableStyle);

		int places = _TableInfo != null ? Mathf.Max(_TableInfo.Places, 1) : 1;
		float step = tableRect.width / places;
		Rect[] avatarRects = new Rect[places];
		for (int i = 0; i < places; i++)
		{
			avatarRects[i] = new Rect(tableRect.xMin + step * (i + 0.5f) - TABLE_PLACE_SIZE / 2, tableRect.yMax - TABLE_PLACE_SIZE - 3, TABLE_PLACE_SIZE, TABLE_PLACE_SIZE);
		}

		CreatePlaceAvatars(_Group, avatarRects);
	}
}
