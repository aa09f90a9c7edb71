using UnityEngine;

/// <summary>
/// Chat block of an SB poker table: the three-card poker block with the SB poker table.
/// </summary>
public class UIChatBlockSBPoker : UIChatBlockTCPoker
{
	public static new UIChatBlockSBPoker Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockSBPoker _Node = UITools.CreateObject<UIChatBlockSBPoker>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected override string TableStyleName
	{
		get { return "chat_block_observers_sbpoker"; }
	}
}
