using UnityEngine;

/// <summary>
/// Chat block of a blackjack table: the observers' strip shows the blackjack table with an empty avatar for
/// each of its places.
/// </summary>
public class UIChatBlockBlackjack : UIChatBlockTCPoker
{
	public static new UIChatBlockBlackjack Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
	{
		UIChatBlockBlackjack _Node = UITools.CreateObject<UIChatBlockBlackjack>(_Group, _ID);
		_Node.Create(_Rect, _OnPlayerRowMode, _Table);
		return _Node;
	}

	protected override string TableStyleName
	{
		get { return "chat_block_observers_blackjack"; }
	}
}
