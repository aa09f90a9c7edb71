/*
 * Builds a poker chat block whose table picture is split into left and right halves meeting at the
 * centre of the given rect. It also sets four avatar slots around the two halves.
 */
using UnityEngine;

public class UIChatBlockPoker : UIChatBlock
{
	public static UIChatBlockPoker Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockPoker _Node = UITools.CreateObject<UIChatBlockPoker>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected override void CreateTableImage(UINode _Group, string _ID, Rect _Rect, TableInfo _TableInfo)
	{
		UIStyle _LeftStyle = new UIStyle(UIRender.GetStyle("chat_block_observers_poker_left"));
		UIStyle _RightStyle = new UIStyle(UIRender.GetStyle("chat_block_observers_poker_right"));

		// Each half keeps its sprite's aspect ratio at the rect's height. A 100×50 sprite at
		// height 40 becomes 80 wide, with the left half ending and the right half starting at the
		// rect's centre x.
		float leftWidth = _LeftStyle.SpriteSize.width / _LeftStyle.SpriteSize.height * _Rect.height;
		Rect leftRect = new Rect(_Rect.xMin + _Rect.width / 2 - leftWidth, _Rect.yMin, leftWidth, _Rect.height);

		float rightWidth = _RightStyle.SpriteSize.width / _RightStyle.SpriteSize.height * _Rect.height;
		Rect rightRect = new Rect(_Rect.xMin + _Rect.width / 2, _Rect.yMin, rightWidth, _Rect.height);

		UIImage.Create(_Group, _ID, leftRect, _LeftStyle);
		UIImage.Create(_Group, _ID, rightRect, _RightStyle);

		// Four 35×35 seats, mirrored between the halves. Each half gets one seat near the top, 18
		// in from its outer edge and 5 down, and one near the bottom, 40 in from its outer edge
		// and 3 above its bottom edge.
		Rect[] avatarRects = new Rect[]
		{
			new Rect(leftRect.xMin + 18, leftRect.yMin + 5, 35, 35),
			new Rect(leftRect.xMin + 40, leftRect.yMax - 35 - 3, 35, 35),
			new Rect(rightRect.xMax - 35 - 40, rightRect.yMax - 35 - 3, 35, 35),
			new Rect(rightRect.xMax - 35 - 18, rightRect.yMin + 5, 35, 35)
		};

		CreatePlaceAvatars(_Group, avatarRects);
	}
}
