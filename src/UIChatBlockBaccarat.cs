using UnityEngine;

/// <summary>
/// Chat block of a baccarat table: the observers' strip shows the baccarat table with an empty avatar for
/// each of its places.
/// </summary>
public class UIChatBlockBaccarat : UIChatBlockTCPoker
{
	public static new UIChatBlockBaccarat Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockBaccarat _Node = UITools.CreateObject<UIChatBlockBaccarat>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected override string TableStyleName
	{
		get { return "chat_block_observers_baccarat"; }
	}
}
