/*
 * Shows a player's owned property as a list of shop classes on the left and the selected class's
 * items on the right. Create builds both panes inside an inner frame and then calls
 * UpdateProperty, which hides the content, shows a loader and requests the property through
 * GameClient. The reply stores the top property ID and the Property array, runs the group list
 * query again through FindGroup and selects a row. OnSelectGroup then rebuilds the right pane for
 * that row. Purchases in that pane, property gifts and re-enabling the node all call
 * UpdateProperty again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

public class UIPlayerPropertyList : UINode {

	private PlayerInfo m_Player;

	/// <summary>
	/// When true, FindGroup puts a best-properties row before the class rows.
	/// </summary>
	private bool m_ShowBest;

	private Action m_Close;

	private Action<ShopItem> m_Bought;

	private string m_TopProperty;

	private Property[] m_Property;

	private UIObjectsList m_GroupList;

	private UIDraggable m_PropertyList;

	/// <summary>
	/// Class shown last in the right pane. OnSelectGroup resets the scroll only when a different
	/// class is selected, and reloads pass it as the class to reselect.
	/// </summary>
	private string m_LastGroupID;

	private UINode m_Content;

	private UILoader m_Loader;

	public UIPlayerPropertyList( ) {}

	public static UIPlayerPropertyList Create( UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, bool _ShowBest, Action _Close, Action<ShopItem> _Bought = null ) {
		UIPlayerPropertyList node = UITools.CreateObject<UIPlayerPropertyList>( _Group, _ID );
		
		node.Create(
			_Rect, _Player, _ShowBest, _Close, _Bought
		);
		
		return node;
	}
	
	/// <summary>
	/// Clearing m_LastGroupID makes the next selection reset the scroll. The reload waits until the
	/// group list exists; Create makes its own first request.
	/// </summary>
	protected override void DoEnable( ) {
		base.DoEnable( );
		EventSink.GiftReceived += OnGiftReceived;
		
		m_LastGroupID = string.Empty;
		if ( m_GroupList.IsNotNULL( ) ) {
			UpdateProperty( );
		}
	}
	
	protected override void DoDisable( ) {
		base.DoDisable( );
		// Removes the handler added in DoEnable, so a disabled list gets no gift updates and
		// handlers do not accumulate across enable cycles.
		EventSink.GiftReceived -= OnGiftReceived;
	}
	
	private void Create( UnityEngine.Rect _Rect, PlayerInfo _Player, bool _ShopBest, Action _Close, Action<ShopItem> _Bought ) {
		base.Create( _Rect );
		
		m_Player = _Player;
		m_ShowBest = _ShopBest;
		m_Close = _Close;
		m_Bought = _Bought;

		UIUtils.CreateInnerFrame( this, RectInLCS, delegate( UnityEngine.Rect _FrameRect ) {
			m_Content = UINode.Create( this, "content", _FrameRect );
			// The left list is 282 wide. The right pane starts after a 6 gap and leaves 6 on the
			// right, so a 900-wide frame gives a pane at x = 288 with width 606.
			m_GroupList = UIObjectsList.Create( m_Content, "categories_list", new Rect( 0, 0, 282, _FrameRect.height ), FindGroup, CreateView, new UIObjectsList.SingleSelector( false, OnSelectGroup ), "table_cell_toggle", "table_cell_empty", true, UIDraggable.DraggableBehavior.None, true );
			m_GroupList.EnableAttribute( UIAttributeClipping.ID, true );

			m_PropertyList = UIDraggable.Create( m_Content, "content", new Rect( 282 + 6, 0, _FrameRect.width - 282 - 6 - 6, _FrameRect.height ), new UnityEngine.Vector2( 0f, 1f ), UIDraggable.DraggableBehavior.None );
			m_PropertyList.EnableAttribute( UIAttributeClipping.ID, true );
			// Both panes and the loader stay hidden until UpdateProperty switches them.
			m_Content.gameObject.SetActive( false );
			
			m_Loader = UILoader.Create( this, "loader", _FrameRect, string.Empty );
			m_Loader.gameObject.SetActive( false );
		} );
		
		// Relies on m_Content, m_Loader and m_GroupList having been created by the callback above.
		UpdateProperty( );
	}

	/// <summary>
	/// _GroupID names the class to reselect after reloading; null or empty selects the default row,
	/// the first one the predicate accepts.
	/// </summary>
	private void UpdateProperty( string _GroupID = null ) {
		if ( this.IsNULL( ) ) {
			return;
		}

		m_Content.gameObject.SetActive( false );
		m_Loader.gameObject.SetActive( true );
		
		GameClient.instance.Send( new Network.Packets.GetProperty( m_Player.ID,
			( string _TopProperty, Property[] _Property ) => {
				// The reply can arrive after the node is destroyed, so the check is repeated here.
				if ( this.IsNULL( ) ) {
					return;
				}
				
				m_Content.gameObject.SetActive( true );
				m_Loader.gameObject.SetActive( false );
				
				m_TopProperty = _TopProperty;
				m_Property = _Property;
				
				m_GroupList.SearchAgainUsingLastQuery( true );

				if ( !string.IsNullOrEmpty( _GroupID ) ) {
					SelectGroup( _GroupID );
				} else {
					SelectDefaultGroup( );
				}
			},
			( string _Message ) => {
				if ( this.IsNULL( ) ) {
					return;
				}
				
				// On failure only the loader is hidden; the content stays hidden.
				m_Loader.gameObject.SetActive( false );
			}
		) );
	}

	/// <summary>
	/// Adds one row per visible property class with its owned count, class size and top item. The
	/// top item is the owned item with the highest Index, or the class's own TopItem when nothing
	/// is owned.
	/// </summary>
	private void FindGroup( string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response ) {
		if ( _Response == null ) { return; }
		ArrayList results = new ArrayList( );

		Dictionary<string, List<ShopItem>> items = GetItems( m_Property );

		List<ShopClass> groups = ShopManager.instance.Groups;
		// Tracks the highest-Index top item across classes: with top items of Index 5 and 9 it
		// ends as the second. It becomes the best property when the server sent no top ID.
		ShopItem lastGroupTopItem = null;
		foreach ( ShopClass group in groups ) {
			if ( group.IsHidden || !group.IsProperty ) { continue; }
			
			bool containsItems = items.ContainsKey( group.ID ) && items[ group.ID ].Count > 0;
			int itemCount = containsItems ? items[ group.ID ].Count : 0;
			ShopItem groupTopItem = ( itemCount > 0 ) ? GetTopItem( items[ group.ID ] ) : group.TopItem;
			if ( lastGroupTopItem == null || groupTopItem.Index > lastGroupTopItem.Index ) {
				lastGroupTopItem = groupTopItem;
			}
				
			results.Add( new PropertyGroupInfo( ) { ID = group.ID, Name = group.Name, Count = itemCount, Max = group.ItemsCount, TopItem = groupTopItem } );
		}
		if ( m_ShowBest ) {
			string topPropertyID = ( string.IsNullOrEmpty( m_TopProperty ) && lastGroupTopItem != null ) ? lastGroupTopItem.TypeID : m_TopProperty;		
			results.Insert( 0, Property.GetPropertyByTypeID( m_Property, topPropertyID ) );
		}
		
		_Response( results, _QueryID, _Reset );
	}

	/// <summary>
	/// Linear scan for the greatest Index; ties keep the earlier item, and an empty list gives
	/// null.
	/// </summary>
	private ShopItem GetTopItem( List<ShopItem> _Items ) {
		ShopItem _item = null;
		
		foreach( ShopItem item in _Items ) {
			if ( _item == null || item.Index > _item.Index ) {
				_item = item;
			}
		}
		
		return _item;
	}

	/// <summary>
	/// Buckets owned properties by their shop item's ClassID. Types the shop does not know are
	/// skipped, and duplicates are each added, so two properties of one type count as 2.
	/// </summary>
	private Dictionary<string, List<ShopItem>> GetItems( Property[] _Property ) {
		Dictionary<string, List<ShopItem>> result = new Dictionary<string, List<ShopItem>>( );
		
		for ( int i = 0; i < _Property.Length; i++ ) {
			ShopItem item = ShopManager.instance.GetItemByTypeID( _Property[ i ].TypeID );
			if ( item == null ) { continue; }
			
			string groupID = item.ClassID;
			
			if ( !result.ContainsKey( groupID ) ) {
				result[ groupID ] = new List<ShopItem>( );
			}
			
			result[ groupID ].Add( item );
		}
		
		return result;
	}

	private void SelectDefaultGroup( ) {
		if ( m_GroupList.IsNULL( ) ) { return; }
		m_GroupList.SelectItem( delegate( object _Item ) { return true; } );
	}

	private void SelectGroup( string _GroupID ) {
		if ( m_GroupList.IsNULL( ) ) { return; }
		m_GroupList.SelectItem( delegate( object _Item ) {
			return ( _Item is PropertyGroupInfo ) && ( ( PropertyGroupInfo )_Item ).ID == _GroupID;
		} );
	}

	private void OnSelectGroup( object _ObjectItem ) {
		
		// The pane is cleared on every selection, including a reselection of the same class.
		m_PropertyList.Movable.RemoveAllNodes( );

		if ( _ObjectItem is PropertyGroupInfo ) {
			PropertyGroupInfo pgi = ( PropertyGroupInfo )_ObjectItem;
			ShopClass group = ShopManager.instance.GetClassByID( pgi.ID );

			if ( group.ID != m_LastGroupID ) {
				m_PropertyList.ResetMoves( );
			}
			
			m_LastGroupID = group.ID;
			
			Property[] properties = Property.GetPropertyByGroup( m_Property, group );
			
			bool hasPlatinum = group.PlatinumItem != null;
			// The platinum block takes the top 244 with a separator at 222. The grid then starts
			// at 244, inset 10 on each side; without a platinum item it starts at 5 with full
			// width.
			if ( hasPlatinum ) {
				
				UIPlatinumProperty.Create( m_PropertyList.Movable, "platinum_property", new Rect( 0, 0, m_PropertyList.RectInLCS.width, 244 ), m_Player, group, properties, delegate( ShopItem _Item ) {
					// A purchase reloads from the server with this class reselected, then reports
					// the item to m_Bought.
					UpdateProperty( group.ID );
					
					if ( m_Bought != null ) {
						m_Bought( _Item );
					}
				}, delegate( bool _OpenStore ) {
					// m_Close runs only when the child asks to open the store.
					if ( _OpenStore && m_Close != null ) {
						m_Close( );
					}
				} );
				
				UIImage.Create( m_PropertyList.Movable, "separator", new Rect( 16, 222, m_PropertyList.RectInLCS.width - 32, 2 ), UIRender.GetStyle("property_splitter") );
				
			}
			
			UIPropertyItemGrid.Create( m_PropertyList.Movable, "property_grid", new Rect( m_PropertyList.RectInLCS.x + ( hasPlatinum ? 10 : 0 ), hasPlatinum ? 244 : 5, m_PropertyList.RectInLCS.width - ( hasPlatinum ? 20 : 0 ), m_PropertyList.RectInLCS.height ), m_Player, group, properties, new UnityEngine.Vector2( 100, 100 ), new UnityEngine.Vector2( 10, 20 ), delegate( ShopItem _Item ) {
				UpdateProperty( group.ID );
				
				if ( m_Bought != null ) {
					m_Bought( _Item );
				}
			}, delegate( bool _OpenStore ) {
				if ( _OpenStore && m_Close != null ) {
					m_Close( );
				}
			} );
			
		} else if ( _ObjectItem is Property ) {
			
			// For the best row, shows a class grid; tapping a class selects that class's row in
			// the left list.
			m_PropertyList.ResetMoves( );
			UIShopClassGrid.Create( m_PropertyList.Movable, "best_properties", m_PropertyList.RectInLCS, m_Player, m_Property, new UnityEngine.Vector2( 136f, 200f ), new UnityEngine.Vector2( 4, 0 ), delegate( ShopClass _Class ) {
				SelectGroup( _Class.ID );
			} );
			
		}
		
		// Resizes the movable node to its children so the draggable pane scrolls over the new
		// content.
		m_PropertyList.Movable.ApplyBoundChildRectToSelf( );
		
	}

	private UIObjectsListItem CreateView( UINode _Group, string _Background, object _Item, int _Index ) {
		// Rows are 88 high; items of any other type get no view.
		Rect rect = new Rect( 0, 0, _Group.RectInLCS.width, 176/2 );
		
		if ( _Item is PropertyGroupInfo ) {
			return UIPropertyGroupView.Create( _Group, "property_group", rect, (PropertyGroupInfo)_Item, _Background );
		}
		
		if ( _Item is Property ) {
			return UIPropertyTopItemsView.Create( _Group, "property_group", rect, (Property)_Item, _Background );
		}
		
		return null;
	}

	private void OnGiftReceived( GiftReceivedEventArgs _Args ) {
		
		ShopItem item = ShopManager.instance.GetItemByTypeID( _Args.GiftID );
		// Only property gifts reload, keeping the class that was showing.
		if ( !item.IsProperty ) { return; }
		
		UpdateProperty( m_LastGroupID );
		
	}
	
}
