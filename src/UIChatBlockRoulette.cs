using UnityEngine;

/// <summary>
/// Chat block of a roulette table: the observers' strip shows the roulette table with an empty avatar for
/// each of its places.
/// </summary>
public class UIChatBlockRoulette : UIChatBlockTCPoker
{
	public static new UIChatBlockRoulette Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockRoulette _Node = UITools.CreateObject<UIChatBlockRoulette>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected override string TableStyleName
	{
		get { return "chat_block_observers_roulette"; }
	}
}
