/*
 * Builds a five-column strip for a player's profile: level with a progress bar, top achievement,
 * top property, top collection and top cup, each with a title above and a description below. The
 * static Create makes the node, and the private Create lays out the columns. Each CreateXIcon
 * seeds a cached field from the PlayerInfo before building its widgets. Update then compares those
 * cached values with the live PlayerInfo and rewrites only the widgets of a column whose value
 * changed. The description and style properties resolve the cached IDs through the achievement,
 * shop, collection and cup managers, falling back to the localized EMPTY text or an empty-state
 * style.
 */
using System;
using UnityEngine;

public class UIPlayerProfileTopIcons : UINode {

	/// <summary>
	/// Source of every shown value; Update does nothing while it is null.
	/// </summary>
	private PlayerInfo m_Player;

	private UINode m_Root;

	/// <summary>
	/// These caches hold the values last drawn (progress, level, achievement, property, collection,
	/// cup); Update compares against them so unchanged columns are left alone.
	/// </summary>
	private float m_Progress;

	private int m_Level;

	private UIImage m_LevelIcon;

	private UIText m_LevelText;

	private UIProgressBar m_LevelProgress;

	private ulong m_TopAchievement;

	private UIText m_AchievementText;

	private UIAchievementIcon m_AchievementIcon;

	private string m_TopProperty;

	private UIText m_PropertyText;

	private UIWebImage m_PropertyIcon;

	private UIImage m_PropertyFrame;

	private ulong m_TopCollection;

	private UIText m_CollectionText;

	private UILabel m_CollectionIcon;

	private int m_TopCup;

	private UIText m_CupText;

	private UIWebImage m_CupIcon;

	public UIPlayerProfileTopIcons( ) {}

	/// <summary>
	/// Creates the node under _Group through UITools, then lays it out. _Rect is the whole strip,
	/// _IconSize the side of a square icon and _ProgressSize the bar width. _TextHeight is the
	/// height of each text line, and _TextOffset its inset from the column's top or bottom.
	/// </summary>
	public static UIPlayerProfileTopIcons Create( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Action _AchievementAction, Action _PropertyAction, Action _CollectionAction, Action _TournamentAction, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset ) {
		UIPlayerProfileTopIcons node = UITools.CreateObject<UIPlayerProfileTopIcons>( _Group, _ID );
		
		node.Create( 
			_Rect, _Player, _Table, _AchievementAction, _PropertyAction, _CollectionAction, _TournamentAction,
			_IconSize, _ProgressSize, _TextHeight, _TextOffset
		);
		
		return node;
	}

	private UIStyle TextStyle {
		get {
			return UIRender.GetStyle( "profile_icon_text" );
		}
	}

	private string LevelDescription {
		get {
			return Language.Format( "PROFILE_LEVEL_OF_PLAYER", m_Level ).ToUpperInvariant( );
		}
	}

	private string AchievementDescription {
		get {
			// Shows the name of the achievement's group rather than of the achievement; if either
			// lookup returns null the text is EMPTY.
			AchievementDescr descr = AchievementManager.Instance.GetAchievementDescr( m_TopAchievement );
			if ( descr != null ) {
				AchievementGroup group = AchievementManager.Instance.GetAchievementGroup( descr.GroupID );
				if ( group != null ) {
					return group.Name.ToUpperInvariant( );
				}
			}
			return Language.Get( "EMPTY" ).ToUpperInvariant( );
		}
	}

	private string PropertyDescription {
		get {
			// Resolved by type ID in the shop; an ID the shop does not know shows EMPTY.
			ShopItem item = ShopManager.instance.GetItemByTypeID( m_TopProperty );
			string result = ( item != null ) ? item.Name : Language.Get( "EMPTY" );
			return result.ToUpperInvariant( );
		}
	}

	private string CollectionDescription {
		get {
			CollectionInfo info = CollectionManager.Instance.GetCollectionInfo( m_TopCollection );
			string result = ( info != null ) ? ExtensionCollectionType.GetTypeName( info.Type, false ) : Language.Get( "EMPTY" );
			return result.ToUpperInvariant( );
		}
	}

	private string CollectionText {
		get {
			CollectionInfo info = CollectionManager.Instance.GetCollectionInfo( m_TopCollection );
			// Short card-value name drawn on the collection icon itself; it is empty when no
			// collection is found, whereas the descriptions fall back to EMPTY.
			return ( info != null ) ? ExtensionCardValue.GetShortName( info.Value ).ToUpperInvariant( ) : string.Empty;
		}
	}

	private string CupDescription {
		get {
			CupInfo info = CupManager.instance.GetCupInfo( m_TopCup );
			string result = ( info != null ) ? info.Title : Language.Get( "EMPTY" );
			return result.ToUpperInvariant( );
		}
	}

	private UIStyle ProgressStyle {
		get {
			return UIRender.GetStyle( "profile_progress" );
		}
	}

	private UIStyle ProgressBackgroundStyle {
		get {
			return UIRender.GetStyle( "profile_progress_bg" );
		}
	}

	private AchievementDescr AchievementDescr {
		get {
			return AchievementManager.Instance.GetAchievementDescr( m_TopAchievement );
		}
	}

	private UIStyle BackgroundStyle {
		get {
			return UIRender.GetStyle( "profile_empty_achievements" );
		}
	}

	private UIStyle PropertyStyle {
		get {
			ShopItem item = ShopManager.instance.GetItemByTypeID( m_TopProperty );
			// UIStyle.none marks a property with no matching shop item; Update and
			// CreatePropertyIcon compare against it by reference to decide whether the frame is
			// shown.
			return ( item != null ) ? AtlasManager.instance.PrefetchStoreItemIcon( item.Icon, false ) : UIStyle.none;
		}
	}

	private UIStyle PropertyFrameStyle {
		get {
			ShopItem item = ShopManager.instance.GetItemByTypeID( m_TopProperty );
			if ( item != null ) {
				// Platinum items get their own frame; unknown or non-platinum items use the plain
				// one.
				if ( item.IsPlatinum ) {
					return UIRender.GetStyle( "property_image_frame_platinum" );
				}
			}
			return UIRender.GetStyle( "property_image_frame" );
		}
	}

	private UIStyle CollectionStyle {
		get {
			CollectionInfo info = CollectionManager.Instance.GetCollectionInfo( m_TopCollection );
			return ( info != null ) ? ExtensionCollectionType.GetIconStyle( info.Type ) : UIRender.GetStyle( "profile_empty_collection" );
		}
	}

	private UIStyle CupStyle {
		get {
			return AtlasManager.instance.PrefetchCupIcon( CupManager.instance.GetCupInfo( m_TopCup ) );
		}
	}

	/// <summary>
	/// Each block compares one cached value with the player, stores the new value, then refreshes
	/// only that column's widgets. Each widget is guarded by IsNotNULL so a missing one is skipped.
	/// </summary>
	private void Update( ) {
		
		if ( m_Player == null ) { return; }
		
		if ( m_Level != m_Player.Level ) {
			m_Level = m_Player.Level;
			if ( m_LevelIcon.IsNotNULL( ) ) {
				m_LevelIcon.ImageStyle = LevelUtils.GetLevelIcon( m_Player.Level );
			}
			if ( m_LevelText.IsNotNULL( ) ) {
				m_LevelText.Text = LevelDescription;
			}
		}
		
		// Progress is a float, so Mathf.Approximately keeps tiny rounding differences from
		// rewriting the bar.
		if ( !Mathf.Approximately( m_Progress, m_Player.Progress ) ) {
			m_Progress = m_Player.Progress;
			if ( m_LevelProgress.IsNotNULL( ) ) {
				m_LevelProgress.Progress = m_Player.Progress;
			}
		}
		
		if ( m_Player.TopAchievementID != m_TopAchievement ) {
			m_TopAchievement = m_Player.TopAchievementID;
			if ( m_AchievementIcon.IsNotNULL( ) ) {
				m_AchievementIcon.Achievement = AchievementDescr;
			}
			if ( m_AchievementText.IsNotNULL( ) ) {
				m_AchievementText.Text = AchievementDescription;
			}
		}
		
		if ( m_TopProperty != m_Player.TopPropertyTypeID ) {
			m_TopProperty = m_Player.TopPropertyTypeID;
			if ( m_PropertyIcon.IsNotNULL( ) ) {
				m_PropertyIcon.ImageRequest = PropertyStyle;
			}
			if ( m_PropertyText.IsNotNULL( ) ) {
				m_PropertyText.Text = PropertyDescription;
			}
			if ( m_PropertyFrame.IsNotNULL( ) ) {
				m_PropertyFrame.ImageStyle = PropertyFrameStyle;
				// Shows the frame only while PropertyStyle resolves to something other than
				// UIStyle.none, matching the check made at creation.
				m_PropertyFrame.gameObject.SetActive( !ReferenceEquals( PropertyStyle, UIStyle.none ) );
			}
		}
		
		if ( m_TopCollection != m_Player.TopCollectionTypeID ) {
			m_TopCollection = m_Player.TopCollectionTypeID;
			if ( m_CollectionIcon.IsNotNULL( ) ) {
				// Both style and label of the collection icon depend on the collection, so both
				// are rewritten together.
				m_CollectionIcon.Style = CollectionStyle;
				m_CollectionIcon.Text = CollectionText;
			}
			if ( m_CollectionText.IsNotNULL( ) ) {
				m_CollectionText.Text = CollectionDescription;
			}
		}
		
		if ( m_TopCup != m_Player.TopCup ) {
			m_TopCup = m_Player.TopCup;
			if ( m_CupIcon.IsNotNULL( ) ) {
				m_CupIcon.ImageRequest = CupStyle;
			}
			if ( m_CupText.IsNotNULL( ) ) {
				m_CupText.Text = CupDescription;
			}
		}
	}

	private void Create( Rect _Rect, PlayerInfo _Player, Table _Table, Action _AchievementAction, Action _PropertyAction, Action _CollectionAction, Action _TournamentAction, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset ) {

		base.Create( _Rect );
		
		// Background is a blank image at 25% alpha inside the inner frame.
		UIUtils.CreateInnerFrame( this, RectInLCS, ( Rect _Area ) => {
			UIImage background = UIImage.Create( this, "background", _Area, UIRender.GetStyle("blank_image") );
			background.Alpha = 0.25f;
		} );
		
		// m_Player and m_Root must be set before the icon builders below, which read the player
		// and parent their widgets to m_Root.
		m_Player = _Player;
		
		m_Root = UINode.Create( this, "root", RectInLCS );
		m_Root.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Five equal columns: a 1000-wide strip gives x = 200 and columns at 0, 200, 400, 600 and
		// 800. Collection and cup icons are 13% larger, so an icon size of 100 becomes 113.
		float x = RectInLCS.width / 5;
		CreateLevelIcon( new Rect( x * 0, 0, x, RectInLCS.height ), _IconSize, _ProgressSize, _TextHeight, _TextOffset );
		CreateAchievementIcon( new Rect( x * 1, 0, x, RectInLCS.height ), _IconSize, _TextHeight, _TextOffset, _AchievementAction );
		CreatePropertyIcon( new Rect( x * 2, 0, x, RectInLCS.height ), _IconSize, _TextHeight, _TextOffset, _PropertyAction );
		CreateCollectionIcon( new Rect( x * 3, 0, x, RectInLCS.height ), _IconSize * 1.13f, _TextHeight, _TextOffset, _CollectionAction );
		CreateCupIcon( new Rect( x * 4, 0, x, RectInLCS.height ), _IconSize * 1.13f, _TextHeight, _TextOffset, _TournamentAction );
		
	}

	/// <summary>
	/// Title sits _TextOffset below the column top; with y = 0, offset 10 and height 20 it spans 10
	/// to 30.
	/// </summary>
	private Rect GetTitleRect( Rect _Rect, float _TextHeight, float _TextOffset ) {
		return new Rect( _Rect.x, _Rect.y + _TextOffset, _Rect.width, _TextHeight );
	}

	/// <summary>
	/// Subtitle sits _TextOffset above the column bottom; with y = 0, column height 200, offset 10
	/// and text height 20 it starts at 170.
	/// </summary>
	private Rect GetTextRect( Rect _Rect, float _TextHeight, float _TextOffset ) {
		return new Rect( _Rect.x, _Rect.yMax - _TextOffset - _TextHeight, _Rect.width, _TextHeight );
	}

	/// <summary>
	/// Centers a square icon in the column: a 200 by 200 column with icon size 100 puts the icon at
	/// x + 50, y + 50.
	/// </summary>
	private Rect GetIconRect( Rect _Rect, float _IconSize ) {
		return new Rect( _Rect.x + ( _Rect.width - _IconSize ) / 2, _Rect.y + ( _Rect.height - _IconSize ) / 2, _IconSize, _IconSize );
	}

	/// <summary>
	/// Both lines share TextStyle; only the subtitle is returned because Update rewrites that text
	/// later, while the title stays fixed.
	/// </summary>
	private UIText CreateTextInfo( UINode _Group, Rect _Rect, string _Title, string _Text, float _TextHeight, float _TextOffset ) {
		UIText.Create( _Group, "title", GetTitleRect( _Rect, _TextHeight, _TextOffset ), _Title, TextStyle );
		return UIText.Create( _Group, "subtitle", GetTextRect( _Rect, _TextHeight, _TextOffset ), _Text, TextStyle );
	}

	private void CreateLevelIcon( Rect _Rect, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset ) {		
		// Seeding the caches here keeps the first Update from redrawing this column.
		m_Level = m_Player.Level;
		m_Progress = m_Player.Progress;

		m_LevelText = CreateTextInfo( m_Root, _Rect, Language.Get( "EXPERIENCE" ).ToUpperInvariant( ), LevelDescription, _TextHeight, _TextOffset );
		m_LevelIcon = UIImage.Create( m_Root, "image", ( GetIconRect( _Rect, _IconSize ) ).AddY( -9f ), LevelUtils.GetLevelIcon( m_Player.Level ), false );
		// The bar is 10 high and centered horizontally, with its bottom edge at three quarters of
		// the column height. A column 200 high puts it from y + 140 to y + 150.
		m_LevelProgress = UIProgressBar.Create( m_Root, "progress", new UnityEngine.Rect( _Rect.x + (_Rect.width - _ProgressSize) / 2, _Rect.y + _Rect.height * 0.75f - 10, _ProgressSize, 10 ), m_Progress, ProgressStyle, ProgressBackgroundStyle, 0 );
	}

	private void CreateAchievementIcon( Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action ) {
		m_TopAchievement = m_Player.TopAchievementID;

		m_AchievementText = CreateTextInfo( m_Root, _Rect, Language.Get( "PROFILE_ACHIEVEMENTS" ).ToUpperInvariant( ), AchievementDescription, _TextHeight, _TextOffset );
		m_AchievementIcon = UIAchievementIcon.Create( m_Root, "image", GetIconRect( _Rect, _IconSize ), AchievementDescr, BackgroundStyle, _Action );
	}

	private void CreatePropertyIcon( Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action ) {
		m_TopProperty = m_Player.TopPropertyTypeID;

		m_PropertyText = CreateTextInfo( m_Root, _Rect, Language.Get( "PROFILE_PROPERTY" ).ToUpperInvariant( ), PropertyDescription, _TextHeight, _TextOffset );
		
		Rect rect = GetIconRect( _Rect, _IconSize );
		// Kept in a local so the same style drives both the icon and the frame visibility below.
		UIStyle propertyStyle = PropertyStyle;
		m_PropertyIcon = UIWebImage.Create( m_Root, "icon", rect, propertyStyle, BackgroundStyle );

		UIStyle frameStyle = PropertyFrameStyle;
		// Frame rect is the icon rect adjusted by the frame style's Normal-state padding.
		m_PropertyFrame = UIFrame.Create( m_Root, "frame", frameStyle.AddPaddingToRect( rect, UIStyleStateType.Normal ), frameStyle );
		m_PropertyFrame.gameObject.SetActive( !ReferenceEquals( propertyStyle, UIStyle.none ) );

		// Without an action the property column gets no click target; with one, an invisible
		// button over the icon rect invokes it.
		if ( _Action != null ) {
			UIButton.Create( m_Root, "button", rect, string.Empty, UIRender.GetStyle("invisible_rect_button"), delegate() {
				if ( _Action != null ) {
					_Action( );
				}
			}, UIButtonHoverModificator.AppearingEffect );
		}
	}

	private void CreateCollectionIcon( Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action ) {		
		m_TopCollection = m_Player.TopCollectionTypeID;

		m_CollectionText = CreateTextInfo( m_Root, _Rect, Language.Get( "COLLECTION" ).ToUpperInvariant( ), CollectionDescription, _TextHeight, _TextOffset );
		// The collection icon is a button whose label carries CollectionText and whose click runs
		// _Action.
		m_CollectionIcon = UIButton.Create( m_Root, "icon", GetIconRect( _Rect, _IconSize ), CollectionText, CollectionStyle, _Action, UIButtonHoverModificator.DarkenColor );
		
		// A poker game flag is added when more than one game is configured or poker is not among
		// them; the cup column applies the same rule.
		if ( AppConfig.GAMES_ID.Count > 1 || !AppConfig.GAMES_ID.Contains( GameID.POKER ) ) {
			CreateGameFlag( _Rect, GameID.POKER, _IconSize, _TextHeight, _TextOffset );
		}
		
	}

	private void CreateCupIcon( Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action ) {
		m_TopCup = m_Player.TopCup;

		m_CupText = CreateTextInfo( m_Root, _Rect, Language.Get( "PROFILE_CUPS" ).ToUpperInvariant( ), CupDescription, _TextHeight, _TextOffset );
		m_CupIcon = UIWebButton.Create( m_Root, "icon", GetIconRect( _Rect, _IconSize ), CupStyle, UIRender.GetStyle("profile_empty_cups"), true, _Action, UIButtonHoverModificator.DarkenColor );
		
		if ( AppConfig.GAMES_ID.Count > 1 || !AppConfig.GAMES_ID.Contains( GameID.POKER ) ) {
			CreateGameFlag( _Rect, GameID.POKER, _IconSize, _TextHeight, _TextOffset );
		}
		
	}
	
	private void CreateGameFlag( Rect _Rect, GameID _GameID, float _IconSize, float _TextHeight, float _TextOffset ) {
		// Nothing is drawn when Account has no info for the game.
		GameInfo gameInfo = Account.instance.GetInfoByGameID( _GameID );
		
		if ( gameInfo != null ) {
			
			UIStyle style = UIRender.GetStyle( "profile_icon_game_flag" );
			UISize size = style.SpriteSize;
			// Flag width is the icon size plus the style's horizontal border; the height comes
			// from the sprite size.
			size.width = _IconSize + style.Border.horizontal;
			
			Rect rect = this.GetTextRect( _Rect, _TextHeight, _TextOffset );
			
			// Centered in the column with its bottom edge on the subtitle's top, parented to this
			// node rather than m_Root, and set to ignore events.
			UILabel.Create( this, "flag", new Rect(
				_Rect.x + ( _Rect.width - size.width ) / 2,
				rect.yMin - size.height,
				size.width,
				size.height
			), gameInfo.Title.ToUpperInvariant( ), style ).IgnoreEvents = true;
		}
	}
	
}
