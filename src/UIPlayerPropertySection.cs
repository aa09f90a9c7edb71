/*
 * Profile section that tiles one icon per visible property class. UIPlayerSectionTiled drives
 * layout and loading through the overridden properties. Create collects the property classes that
 * are not hidden and computes horizontal spacing. LoadContent fetches the player's property and
 * redraws on both success and failure. Tapping an icon opens the class dialog, and a purchase that
 * outranks the current top property calls Reload, which marks the data stale and updates the
 * section.
 */
using System;
using System.Collections.Generic;
using Network.Packets;

public class UIPlayerPropertySection : UIPlayerSectionTiled {
	private PlayerInfo m_Player;
	
	private Table m_Table;

	private int m_NumItems;
	
	private List<ShopClass> m_Groups;
	
	private Action m_Close;
	
	private bool m_NeedReload;

	private Property[] m_Properties;
	
	private float m_Spacing;
	
	public UIPlayerPropertySection( ) {}

	public static UIPlayerPropertySection Create( UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, Table _Table, Action _Close ) {
		UIPlayerPropertySection node = UITools.CreateObject<UIPlayerPropertySection>( _Group, _ID );
		
		node.Create( _Rect, _Player, _Table, new UnityEngine.Vector2(  130f, 165 ), _Close );
		
		return node;
	}
	
	protected override string SectionName {
		get { return Language.Get( "PROFILE_PROPERTY" ); }
	}
	
	protected override bool NeedLoad {
		// After a failed request m_Properties stays null, so this still reports true.
		get { return m_Properties == null || m_NeedReload; }
	}
	
	protected override int NumItems {
		get { return m_NumItems; }
	}
	
	protected override UnityEngine.Vector2 ItemAreaSize {
		get { return new UnityEngine.Vector2( RectInLCS.width / NumItemsPerLine, ItemSize.y ); }
	}
	
	protected override int NumItemsPerLine {
		// Whole items that fit, capped at 5: width 700 with 130-wide items gives floor(5.38) = 5.
		get { return UnityEngine.Mathf.Clamp( UnityEngine.Mathf.FloorToInt( RectInLCS.width / ItemSize.x ), 0, 5 ); }
	}
	
	protected override float StartOffsetY {
		get { return 8f; }
	}

	protected override float DistanceBetweenRows {
		get { return 18f; }
	}
	
	public void Reload( ) {
		m_NeedReload = true;
		UpdateSection( false, true );
	}
	
	private void Create( UnityEngine.Rect _Rect, PlayerInfo _Player, Table _Table, UnityEngine.Vector2 _Size, Action _Close ) {
		
		Create( _Rect, _Player, _Size );
		
		m_Close = _Close;
		
		m_Player = _Player;
		m_Table = _Table;
		
		m_Groups = new List<ShopClass>( );
		List<ShopClass> groups = ShopManager.instance.Groups;
		foreach ( ShopClass group in groups ) {
			if ( group.IsHidden || !group.IsProperty ) { continue; }
			m_Groups.Add( group );
		}
		m_NumItems = m_Groups.Count;
		
		// Leftover width is spread over the gaps between items and floored: width 700 with 5 items
		// of 130 gives (700 - 650) / 4 = 12.5, so 12.
		m_Spacing = UnityEngine.Mathf.Floor( ( RectInLCS.width - NumItemsPerLine * ItemSize.x ) / ( NumItemsPerLine - 1 ) );
	}

	protected override void LoadContent( ) {
		
		GameClient.instance.Send( new Network.Packets.GetProperty( Player.ID, delegate( string _TopProperty, Property[] _Properties ) {
			if ( this.IsNULL( ) ) {
				return;
			}
			
			m_Properties = _Properties;
			
			Loading = false;
			m_NeedReload = false;
			UpdateSection( false, false );
		}, delegate( string _Message ) {
			if ( this.IsNULL( ) ) {
				return;
			}
			
			Loading = false;
			m_NeedReload = false;
			UpdateSection( false, false );
		}  ) );
	}
	
	protected override void CreateItem( int _Index, float _xOffset, float _yOffset ) {
		ShopClass group = m_Groups[ _Index ];
		
		// The column comes from the index: with 5 per line, 130-wide items and spacing 12, index 7
		// lands in column 2 at xMin + 284.
		float x = RectInLCS.xMin + ( ItemSize.x + m_Spacing ) * ( _Index % NumItemsPerLine );
		
		UIPropertyGroupIcon.Create( Group, "group" + group.ID, new UnityEngine.Rect( x, _yOffset, ItemSize.x, ItemSize.y ), group, m_Properties, Player, new UnityEngine.Vector2( 100, 100 ), delegate( ShopClass _ShopClass ) {
			UIDialogPropertyGroupItems.Instantiate( _ShopClass, Player, delegate( ShopItem _Item ) {
				ShopItem currentTopProperty = ShopManager.instance.GetItemByTypeID( m_Player.TopPropertyTypeID );
				// Reloads when the dialog reports no item, when no current top property resolves,
				// or when the new item's Index beats it.
				if ( _Item == null || currentTopProperty == null || _Item.Index > currentTopProperty.Index ) {
					Reload( );
				}
			}, m_Close );
		} );
	}
	
	protected override void CreateLoadMore( ref float _yOffset ) {
		// Do nothing
	}
	
	protected override void LogProfileEvent( ) {
		StatisticManager.LogUIProfilePageOpen( Player, m_Table, "property", true, false );
	}
	
}
