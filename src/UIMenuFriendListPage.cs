/*
 * Holds one page of a paged friend list: an ordered list of players, where a null entry stands for
 * an invite button, and, once Create has built the page node, a list of UI items kept at the same
 * indices. Players can be added before the node exists, and Create then builds an item for each of
 * them. Entries move between pages through Add(page, i), GetAndRemove and SetMovedItem. Arrange
 * renumbers item places after such changes, item rects come from the shared array indexed by
 * place, and every item's click calls the one action given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIMenuFriendListPage
{
	#region Fields

	/// <summary>
	/// Layout rects indexed by place; each item is given a lambda that reads this array by index.
	/// </summary>
	private Rect[]							m_FriendRects;
	private Action<UIMenuFriendListItem>	m_Action;
	private UIImage[]						m_Blanks;
	private UIDraggable						m_Draggable;
	private UINode							m_Page;
	/// <summary>
	/// Sets the order of the page; when m_Items exists, item i belongs to entry i.
	/// </summary>
	private List<PlayerInfo>				m_Friends;
	/// <summary>
	/// Null until Create builds the page node; once set, a later Create returns early.
	/// </summary>
	private List<UIMenuFriendListItem>		m_Items;

	#endregion Fields

	#region Constructors

	public UIMenuFriendListPage(Rect[] _FriendRects, Action<UIMenuFriendListItem> _Action)
	{
		m_FriendRects	= _FriendRects;
		m_Action		= _Action;
		m_Friends		= new List<PlayerInfo>();
	}

	#endregion Constructors

	#region Properties

	public UINode Page
	{
		get
		{
			return m_Page;
		}
	}

	public int Count
	{
		get
		{
			return m_Friends.Count;
		}
	}

	public bool IsLoaded
	{
		get
		{
			return m_Page.IsNotNULL();
		}
	}

	public bool IsVisible
	{
		get
		{
			return m_Page.IsNotNULL() && m_Draggable.IsVisible( m_Page );
		}
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Always records the draggable but builds the node and items only on the first call. The
	/// node's x is _Page * width * size, e.g. page 2 with width 4 and size 100 starts at 800.
	/// </summary>
	public void Create( UIDraggable _Draggable, int _Page, float _FriendsPageWidth, float _FriendsPageHeight, float _FriendSize )
	{
		m_Draggable = _Draggable;

		if ( m_Items != null )
		{
			return;
		}

		m_Page = UINode.Create( m_Draggable.Movable, string.Format( "page_{0}", _Page ), new Rect( _Page * _FriendsPageWidth * _FriendSize, 0.0f, _FriendsPageWidth * _FriendSize, _FriendsPageHeight * _FriendSize ) );
		m_Page.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		m_Items	= new List<UIMenuFriendListItem>();

		// Builds items for players added before the node existed, so item i matches m_Friends[i].
		for ( int i = 0; i < m_Friends.Count; i++ )
		{
			AddFriend( m_Friends[i], i );
		}
	}

	public IEnumerable<PlayerInfo> GetFriends()
	{
		foreach ( PlayerInfo pi in m_Friends )
		{
			yield return pi;
		}
	}

	public bool HasPlayer( PlayerInfo _Player )
	{
		return m_Friends.Any( x => x == _Player );
	}

	public void Remove()
	{
		if ( m_Page.IsNotNULL() )
		{
			m_Page.Remove();
		}
	}

	public bool Any()
	{
		return m_Friends.Any();
	}

	/// <summary>
	/// Removes only the first match, and removes the item at the same index only when items exist
	/// for that slot.
	/// </summary>
	public void Remove( PlayerInfo _Player )
	{
		int index = m_Friends.IndexOf( _Player );
		if ( index >= 0 )
		{
			m_Friends.RemoveAt( index );
			if ( m_Items != null && index < m_Items.Count )
			{
				m_Items[index].Remove();
				m_Items.RemoveAt( index );
			}
		}
	}

	/// <summary>
	/// Without a node there is no stored item, so a new one is built with no parent group. With a
	/// node, the existing item is taken out of the list and returned to be reused.
	/// </summary>
	public UIMenuFriendListItem GetAndRemove( int _Place )
	{
		PlayerInfo player = m_Friends[_Place];
		m_Friends.RemoveAt( _Place );

		if ( m_Page.IsNULL() )
		{
			if ( player != null )
			{
				return CreateFriend( _Place, player, null );
			}
			else
			{
				return CreateInviteFriendButton( _Place, null );
			}
		}

		UIMenuFriendListItem item = m_Items[_Place];
		m_Items.RemoveAt( _Place );

		return item;
	}

	/// <summary>
	/// MoveToPlace must already be a valid index in both lists; the slot is overwritten, not
	/// inserted.
	/// </summary>
	public void SetMovedItem( UIMenuFriendListItem _Item )
	{
		_Item.Group			= m_Page;
		m_Friends[_Item.MoveToPlace]	= _Item.Player;
		m_Items[_Item.MoveToPlace]		= _Item;

		_Item.Place				= _Item.MoveToPlace;
	}

	/// <summary>
	/// Resets each item's place to its list index; does nothing when no node exists.
	/// </summary>
	public void Arrange()
	{
		if ( m_Page.IsNotNULL() )
		{
			for ( int i = 0; i < m_Friends.Count; i++ )
			{
				m_Items[i].Place = i;
			}
		}
	}

	public void Add( PlayerInfo _Player )
	{
		m_Friends.Add( _Player );
		if ( m_Page.IsNotNULL() )
		{
			// The new item gets place Count - 1, keeping both lists aligned.
			AddFriend( _Player, m_Friends.Count - 1 );
		}
	}

	/// <summary>
	/// Moves entry i from another page to the end of this one. Without a node here, the source
	/// entry and its item, if any, are only removed from the source page.
	/// </summary>
	public void Add( UIMenuFriendListPage _Page, int i )
	{
		// Reads the entry before the source page removes it at index i.
		m_Friends.Add( _Page.m_Friends[i] );
		if ( m_Page.IsNotNULL() )
		{
			UIMenuFriendListItem item = _Page.GetAndRemove( i );
			item.Group = m_Page;
			m_Items.Add( item );
		}
		else
		{
			_Page.m_Friends.RemoveAt( i );
			if ( _Page.m_Items != null && i < _Page.m_Items.Count )
			{
				_Page.m_Items[i].Remove();
				_Page.m_Items.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// Moves the blank node under this page and shows only the blanks past the filled places, e.g.
	/// with 3 friends and 5 blanks, blanks 3 and 4 are active.
	/// </summary>
	public void SetBlanks( UINode _BlankNode, UIImage[] _Blanks )
	{
		if ( m_Page.IsNotNULL() )
		{
			if ( _BlankNode.Parent.IsNotNULL() )
			{
				_BlankNode.Parent.UnlinkChild( _BlankNode );
			}

			m_Page.LinkChild( _BlankNode );

			for ( int i = 0; i < _Blanks.Length; i++ )
			{
				_Blanks[i].gameObject.SetActive( i >= m_Friends.Count );
			}
		}
	}

	private void AddFriend( PlayerInfo _Player, int _Place )
	{
		// A null entry produces the invite button instead of a friend item.
		if ( m_Friends[_Place] != null )
		{
			m_Items.Add( CreateFriend( _Place, m_Friends[_Place], m_Page ) );
		}
		else
		{
			m_Items.Add( CreateInviteFriendButton( _Place, m_Page ) );
		}
	}

	public UIMenuFriendListFriend CreateFriend( int _Place, PlayerInfo _Friend, UINode _PageGroup )
	{
		// Declared before the call so the click lambda can capture the instance it creates.
		UIMenuFriendListFriend friend = null;
		friend = UIMenuFriendListFriend.Create( _PageGroup, "user_profile_" + _Friend.ID, i => m_FriendRects[i], _Place, () => m_Action( friend ), _Friend );
		return friend;
	}

	public UIMenuFriendListInvite CreateInviteFriendButton( int _Place, UINode _PageGroup )
	{
		// Declared first so the click lambda passes this same invite node to the action.
		UIMenuFriendListInvite inviteNode = null;
		inviteNode = UIMenuFriendListInvite.Create( _PageGroup, "invite_friends_plus", i => m_FriendRects[i], _Place, () => m_Action( inviteNode ) );
		return inviteNode;
	}

	#endregion Methods
}
