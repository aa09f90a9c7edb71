/*
 * Lays out and animates the roulette table's player avatar views and the sit and invite buttons
 * for each chair. RegisterPlayer wraps each player's view in a PlayerViewDesc and gives it a place
 * index. Update then moves every view to its chair's screen position each frame. In HD it
 * interpolates between the previous and new world positions during view-mode transitions, and it
 * fades views by place index while the table goes to or from SPIN. Instantiate runs Create, which
 * needs the Roulette; Init must follow, because Update does nothing until Init has run. The
 * m_ViewPointChanged flag invalidates the cached chair transforms; mode changes and the animator's
 * SampleAnimation event set it, and LateUpdate clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GUIPlayersAnimatorRoulette : UINode
{
	/// <summary>
	/// One button per chair, indexed like Chairs; stays null in single sessions, so the code that
	/// updates and fades buttons skips them.
	/// </summary>
	List<UINode>						m_ChairsSit;
	List<UINode>						m_ChairsInv;
	readonly List<PlayerViewDesc>		m_Players = new List<PlayerViewDesc>();
	Roulette							m_Roulette;
	bool								m_Inited;
	/// <summary>
	/// Stays -1 until a sit button is clicked; InitPlayerIndex reads it only for the account player
	/// in non-HD.
	/// </summary>
	int									m_PickedPLaceIndex		= -1;
	/// <summary>
	/// Start time of the latest view-mode transition, shared by all players; Update measures its
	/// 1.3 second window from it.
	/// </summary>
	float								m_ModeChangeStartTime;
	ViewModeRoulette					m_PrevMode;
	/// <summary>
	/// Starts true so the transform caches are built on first access.
	/// </summary>
	bool								m_ViewPointChanged		= true;
	int									m_ViewPointChangedFrame = -1;
	UINode								m_ViewRoot;
	Transform[]							m_OpponentsAvatarPlacesCache;
	Transform[]							m_ChairButtonsPlacesCache;
	float								m_ChairButtonSizeCache	= -1f;
	UIStyle								m_InviteStyleCache;
	UIStyle								m_SitStyleCache;

	private GUIChair[] Chairs					{ get { return m_Roulette.TableConfig.ActiveConfig.Chairs; } }
	/// <summary>
	/// While m_ViewPointChanged is set, each read builds a fresh array from Chairs; otherwise the
	/// cached array is returned.
	/// </summary>
	private Transform  [] OpponentsAvatarPlaces { get { return m_OpponentsAvatarPlacesCache = m_OpponentsAvatarPlacesCache != null && !m_ViewPointChanged ? m_OpponentsAvatarPlacesCache : Chairs.Select(_Chair => _Chair.PlayerPlace).ToArray(); } }
	private Transform  [] ChairButtonsPlaces	  { get { return m_ChairButtonsPlacesCache = m_ChairButtonsPlacesCache != null && !m_ViewPointChanged ? m_ChairButtonsPlacesCache : Chairs.Select(_Chair => _Chair.ButtonsPlace).ToArray(); } }
	/// <summary>
	/// The account player's own place is fixed at index 0.
	/// </summary>
	private int OwnIndex                        { get { return 0; } }
	private UIStyle  InviteStyle				{ get { return m_InviteStyleCache = m_InviteStyleCache ?? UIRender.GetStyle("game_opponent_chair_invite"); } }
	private UIStyle  SitStyle					{ get { return m_SitStyleCache = m_SitStyleCache ?? UIRender.GetStyle("game_opponent_chair_sit"); } }
	private Vector2  ChairButtonOffset			{ get { return m_Roulette.TableConfig.ActiveConfig.ChairButtonsOffset; } }
	/// <summary>
	/// -1 marks the size as unread; the first read caches the invite sprite's width.
	/// </summary>
	private float    ChairButtonSize			{ get { return m_ChairButtonSizeCache = m_ChairButtonSizeCache < 0f ? InviteStyle.SpriteSize.width : m_ChairButtonSizeCache; } }
	private Vector2  PlayerViewLandscapeRectSize{ get { return new Vector2(220, 80); } }
	/// <summary>
	/// Four sizes: HD while spectating gives 100x180 for tournaments or 100x140 otherwise; every
	/// other case gives 120x210 or 120x168.
	/// </summary>
	private Vector2  PlayerViewRectSize			{ get { return AppConfig.IS_HD && m_Roulette.Session.Spectate ? (m_Roulette.IsTournament ?  new Vector2(100, 180) : new Vector2(100, 140)) : (m_Roulette.IsTournament ? new Vector2(120, 210) : new Vector2(120, 168)); } }
	private bool IsTournament					{ get { return m_Roulette.IsNotNULL() && m_Roulette.IsTournament; } }

	/// <summary>
	/// Create hooks the node to the roulette and its animator event; callers must still call Init
	/// before Update does anything.
	/// </summary>
	public static GUIPlayersAnimatorRoulette Instantiate( Roulette _Roulette )
	{
		GUIPlayersAnimatorRoulette node = UITools.CreateObject<GUIPlayersAnimatorRoulette>( _Roulette, "PlayersAnimator" );
		node.Create( _Roulette );
		return node;
	}

	//----------------------------//
	//  UNITY / INJECTION METHODS //
	//----------------------------//

	public void Init()
	{
		// All buttons are parented under this root, so HideAllPlayersAndCHairs can toggle them
		// with one SetActive.
		m_ViewRoot						  = UINode.Create(this, "root", RectInLCS );
		m_ViewRoot.OptimizeStrategy		  = UIOptimizeStrategy.Parallel;

		// Single sessions hide every chair and never create buttons, which leaves both button
		// lists null.
		if ( m_Roulette.Session.IsSingle )
		{
			foreach ( var chair in Chairs )
				chair.Disappear();
		}
		else
		{
			InitChairIndexes();
			m_ChairsSit					  = new List<UINode>();
			m_ChairsInv					  = new List<UINode>();

			for ( int i = 0; i < Chairs.Length; i++ )
			{
				var inviteStyle = InviteStyle;
				var sitStyle	= SitStyle;
				var buttonRect	= CalcButtonRectForPlace( i );
				// Copies the loop index so each sit lambda captures its own place; capturing i
				// would give every button the final value Chairs.Length.
				var pickedPlace	= i;
				m_ChairsSit.Add(UIButton.Create(m_ViewRoot, "sit_button", buttonRect, string.Empty, sitStyle, () => SitButtonClicked(pickedPlace), UIButtonHoverModificator.DarkeningEffect ));
				// Sit and invite buttons share one rect; UpdateChairsView activates at most one of
				// them, depending on Spectate.
				m_ChairsInv.Add(UIButton.Create(m_ViewRoot, "invite_button", buttonRect, string.Empty, inviteStyle, InviteToTable, UIButtonHoverModificator.DarkeningEffect ));
			}
		}

		// Syncs button visibility once before the first Update runs.
		UpdateChairsView();
		m_Inited = true;
	}
				
	public void RegisterPlayer( PlayerRoulette _Player )
	{
		if ( _Player == null )
			return;
	
		// Players are matched by Info.ID, so registering the same player twice is ignored.
		var playerDesc = m_Players.Find( _Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID );
		if ( playerDesc != null )
			return;

		playerDesc = new PlayerViewDesc( CreatePlayerView(_Player) );
		m_Players.Add( playerDesc );
		// The descriptor is listed before its index is chosen; its index is still -1, so it
		// occupies no real place during the search.
		InitPlayerIndex(playerDesc);

		// The empty-chair graphic is hidden because the avatar now sits there.
		Chairs[_Player.PlaceIndex].Disappear();

		if ( playerDesc.PlayerView.IsNotNULL() )
		{
			playerDesc.PrevRect		= playerDesc.PlayerView.Rect;

			// Both positions start at the current place, so the first interpolation starts with no
			// movement.
			GetWorldPlayerPos( playerDesc.PlayerView.Player, ref playerDesc.NewWorldPos );
			GetWorldPlayerPos( playerDesc.PlayerView.Player, ref playerDesc.PrevWorldPos );
		}
		// In non-HD the account player is then moved down to place 0.
		if ( _Player.Info.IsAccount )
			TryToFreeOwnChair();
	}
	
	public void UnregisterPlayer( PlayerRoulette _Player )
	{
		if ( _Player == null )
			return;
	
		var playerDesc = m_Players.Find( _Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID );
		if ( playerDesc == null )
			return;
	
		m_Players.Remove( playerDesc );

		// After the view is removed, the chair is shown again as empty.
		playerDesc.PlayerView.Remove(/*_IsSwitch: */false);

		Chairs[_Player.PlaceIndex].Appear();
		
		// In HD, an opponent left at the account's place 0 is moved to another free place.
		if ( AppConfig.IS_HD )
			TryToMoveOpponentsFromOwnChair();
	}
	
	public void SetWinner( PlayerRoulette _Player )
	{
		foreach ( var player in m_Players )
		{
			// Only the first view with a matching ID gets the effect.
			if ( player.PlayerView.Player != null && player.PlayerView.Player.Info.ID == _Player.Info.ID )
			{
				player.PlayerView.EnableWinnerEffect();
				break;
			}
		}
	}

	public void UpdateRouletteTournamentPositions( PlayerSitngoPosition[] _Positions )
	{
		foreach ( var player in m_Players )
			foreach ( var pos in _Positions )
				if ( player.PlayerView is GUIPlayerViewRouletteTournament && player.PlayerView.Player != null && !player.PlayerView.Player.Leave && player.PlayerView.Player.Info.ID == pos.PlayerID )
				{
					var view = player.PlayerView as GUIPlayerViewRouletteTournament;
					view.Rank = pos.Position;
				}
	}
	
	public void ShowMoneyChanged( PlayerInfo _Player, long _Diff )
	{
		foreach ( var view in m_Players )
		{
			if ( view == null || _Player == null )
				continue;
			
			// The account's own view receives the change only when it shows the own player.
			if ( _Player.ID == view.PlayerView.Player.Info.ID && ( !_Player.IsAccount || view.PlayerView.ShowOwnPlayer ) )
			{
				view.PlayerView.ShowMoneyChanged( _Diff );
				break;
			}
		}
	}
	
	public bool PlayerAvatarIsVisible( PlayerRoulette _Player )
	{
		if ( _Player == null || _Player.Leave )
			return false;
		
		// The account's avatar always counts as visible; other avatars follow their chair's
		// ShowPlayer.
		if ( _Player.Info.IsAccount )
			return true;

		return Chairs[_Player.PlaceIndex].ShowPlayer();
	}

	public int GetPlayerIndex( PlayerRoulette _Player )
	{
		return _Player == null || _Player.Leave ? -1 : _Player.PlaceIndex;
	}

	public bool GetRectForPlayer( PlayerBase _Player, ref Rect _Rect )
	{
		if ( _Player == null || _Player.Leave )
			return false;
		
		foreach ( PlayerViewDesc player in m_Players )
			if ( player != null && player.PlayerView.IsNotNULL() && player.PlayerView.IsValid && player.PlayerView.Player.Info.ID == _Player.Info.ID )
			{
				// Returns the view's world-space rect; invalid views are skipped.
				_Rect = player.PlayerView.RectInWCS;
				return true;
			}

		return false;
	}

	public bool GetChipTray( PlayerRoulette _Player, ref GUIChipTray _Tray )
	{
		if ( _Player == null || _Player.Leave )
			return false;

		// The account always uses the own tray, whatever its place index.
		if ( _Player.Info.IsAccount )
		{
			_Tray = m_Roulette.TableConfig.ActiveConfig.OwnChipTray;
			return true;
		}
		
		// Other players index OpponentsTrays by place, so the index is range-checked against
		// Chairs.Length first.
		if ( _Player.PlaceIndex < 0 || _Player.PlaceIndex > Chairs.Length - 1 )
		{
			Print.LogError( $"Couldn't find tray for player with index: {_Player.PlaceIndex}" );
			return false;
		}
		
		_Tray = m_Roulette.TableConfig.ActiveConfig.OpponentsTrays[_Player.PlaceIndex];
		return true;
	}

	public UINode GetGiftView(ulong _PlayerID)
	{
		// Any exception thrown while scanning the views yields null rather than propagating.
		try {
			foreach (PlayerViewDesc player in m_Players)
			{
				if (_PlayerID == player.PlayerView.Player.Info.ID)
				{
					return player.PlayerView.GiftView;
				}
			}
		} catch (Exception){ return null; }
		return null;
	}

	public void SetDisplayMoneyStartPoint(ulong _PlayerID, double _Amount)
	{
		foreach (PlayerViewDesc player in m_Players)
		{
			if (player != null && _PlayerID == player.PlayerView.Player.Info.ID)
			{
				player.PlayerView.SetDisplayMoneyStartPoint(_Amount);
				break;
			}
		}
	}

	public void SetDisplayMoneyMode(ulong _PlayerID, GUIPlayerView.CurrentDisplayMoneyMode _Mode)
	{
		foreach (PlayerViewDesc player in m_Players)
		{
			if (player != null && _PlayerID == player.PlayerView.Player.Info.ID) 
			{
				player.PlayerView.CurrDisplayMoneyMode = _Mode;
				break;
			}
		}
	}

	public void HideAllPlayersAndCHairs( bool _Hide )
	{
		if ( m_Roulette.Session.IsSingle )
			return;

		// Hiding the root hides every avatar and button; chairs are hard-hidden separately.
		if ( m_ViewRoot.IsNotNULL() )
			m_ViewRoot.gameObject.SetActive( !_Hide );

		if ( Chairs != null )
			foreach ( var chair in Chairs )
				if ( chair != null )
					chair.HardHide( _Hide );
	}

	public GUIPlayerView GetPlayerView( int _Index )
	{
		foreach (PlayerViewDesc player in m_Players)
		{
			var view = player.PlayerView;
			// Returns the view of the seated player at that place, or null when the place is free.
			if (view.Player != null && !view.Player.Leave && view.Player.PlaceIndex == _Index) 
			{
				return view;
			}
		}
		return null;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Unsubscribes so the table animator no longer calls into this destroyed node.
		if (m_Roulette.IsNotNULL())
			m_Roulette.TableAnimator.SampleAnimation -= OnViewModeChanged;
	}

	void LateUpdate()
	{
		// When the flag was raised by OnViewModeChanged, it survives that frame's LateUpdate and
		// is cleared one frame later. When Update raised it, m_ViewPointChangedFrame is older, so
		// it clears in the same frame.
		if ( m_ViewPointChangedFrame < Time.frameCount && m_ViewPointChanged )
			m_ViewPointChanged = false;
	}

	void Update()
	{
		if ( !m_Inited )
			return;

		UpdateChairsView();

		bool onViewModeChanged = false;

		// Detects a mode switch. Leaving START only records the mode; later switches also start
		// the HD transition.
		if ( m_PrevMode != (ViewModeRoulette)m_Roulette.TableAnimator.Mode )
		{
			if ( m_PrevMode != ViewModeRoulette.START )
				onViewModeChanged = true;
		
			m_PrevMode		 = (ViewModeRoulette)m_Roulette.TableAnimator.Mode;
			m_ViewPointChanged = true;
		}
		
		foreach ( var player in m_Players )
		{
			if ( player == null || player.PlayerView.Player == null )
				continue;

			// Players without a valid place are not repositioned.
			bool indexIsCorrect = player.PlayerView.Player.PlaceIndex >= 0 && player.PlayerView.Player.PlaceIndex < Chairs.Length;
			
			if ( indexIsCorrect )
			{
				Rect newRect = CalcPlayerRectForPlace( player.PlayerView.Player.PlaceIndex, player.PlayerView.Player.Info.IsAccount );
	
				if ( AppConfig.IS_HD )
				{
					// A width above 0 means the view already has a settled rect. Scale stores the
					// size change as new minus previous, and the timer restarts.
					if ( onViewModeChanged && player.PrevRect.width > 0f )
					{
						player.Scale		 	= new Vector2( newRect.width, newRect.height ) - new Vector2( player.PrevRect.width, player.PrevRect.height );					
					
						GetWorldPlayerPos( player.PlayerView.Player, ref player.NewWorldPos );
						m_ModeChangeStartTime 	= m_Roulette.TimeProvider.Time;
					}

					// Example: 0.65 s after the change the phase is 0.5, so the view is still
					// interpolating; after 1.3 s it snaps to the final rect.
					float phase = ( m_Roulette.TimeProvider.Time - m_ModeChangeStartTime ) / 1.3f;
	
					if ( phase > 1f )
					{
						// Views in a seat switch are left alone; their fade callbacks refresh the
						// positions.
						if ( !player.Switching )
						{
							if (player.PlayerView.IsNotNULL() && !player.PlayerView.AppearingEffectInProgress)
								player.PlayerView.transform.localScale = Vector3.one;	

							player.PrevRect		 = newRect;
							player.PlayerView.Rect = newRect;
							
							// A zero NewWorldPos means it was never set, so PrevWorldPos is read
							// from the current place instead.
							if ( player.NewWorldPos == Vector3.zero)
								GetWorldPlayerPos( player.PlayerView.Player, ref player.PrevWorldPos );
							else
								player.PrevWorldPos	 = player.NewWorldPos;
						}
					}
					else
					{
						// The blend itself follows the table animator's phase, reversed when
						// spectating.
						if ( ! m_Roulette.Session.Spectate )
							phase = m_Roulette.TableAnimator.AnimationPhase;
						else
							phase = 1f - m_Roulette.TableAnimator.AnimationPhase;
						
						Vector3 uiPos =  Vector3.Lerp(player.PrevWorldPos, player.NewWorldPos, phase );
						uiPos		  = m_Roulette.GUICamera.WorldToUIPoint(uiPos);
						newRect.width = player.PrevRect.width;
						newRect.height= player.PrevRect.height;
						// The rect keeps its previous size and is centered on the projected point;
						// the size change is shown through the transform scale instead.
						newRect.x	  = (uiPos.x -= 0.5f * newRect.width);
						newRect.y	  = (uiPos.y -= 0.5f * newRect.height);
						
						// Example: PrevRect width 120 and Scale.x 100 give a relative scale of
						// 0.833; at phase 0.5 the scale is 1.417.
						var relativeScale = Mathf.Approximately(player.PrevRect.width, 0f) ? 0f : player.Scale.x / player.PrevRect.width;
						var curScale	  = 1f + relativeScale * phase;
						if (player.PlayerView.IsNotNULL() && !player.PlayerView.AppearingEffectInProgress)
							player.PlayerView.transform.localScale = new Vector3(curScale, curScale, 1f);	
						player.PlayerView.Rect = newRect;
					}
				}
				else
					player.PlayerView.Rect = newRect;

				// The appearing effect keeps a view visible even when its chair would hide the
				// player.
				player.PlayerView.Visibility = player.PlayerView.AppearingEffectInProgress || Chairs[player.PlayerView.Player.PlaceIndex].ShowPlayer();
			}
		}
		// Fading runs after positioning so it sees this frame's place indexes.
		UpdateViewFade();
	}

	//----------------------------//
	//      INTERNAL METHODS      //
	//----------------------------//
	
	void Create( Roulette _Roulette )
	{
		base.Create( _Roulette.RectInLCS );

		m_Roulette						   = _Roulette;
		// The animator's SampleAnimation event marks the view point as changed, which refreshes
		// the transform caches.
		m_Roulette.TableAnimator.SampleAnimation += OnViewModeChanged;
	}

	/// <summary>
	/// Moves a seated player to _Place, or to the next free place when _Place is -1; a player
	/// already at the target swaps into the vacated place. Chips and place indexes change at once,
	/// while each view fades out, hides its new chair, fades back in and refreshes its tray.
	/// </summary>
	void RebasePlayer( PlayerRoulette _Player, int _Place = -1 )
	{
		if ( _Player == null || _Player.Leave )
			return;

		PlayerViewDesc descr = m_Players.Find( _Desc => _Desc.PlayerView.Player != null && !_Desc.PlayerView.Player.Leave && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID );

		if ( descr == null )
			return;
	
		int prevIndex = _Player.PlaceIndex;
		PlayerRoulette otherPlayer = null;
		int newIndex = _Place == -1 ? GetFreePlaceIndex( _Player.Info.IsAccount ) : _Place;

		// Chips on the cells and the visible stacks are swapped first, so they follow their
		// owners.
		if ( prevIndex != newIndex )
		{ 
			foreach ( Cell obj in m_Roulette.CellObjectsList )
				obj.SwapPlaces( prevIndex, newIndex );

			m_Roulette.VisibleChipStackPlace.SwapPlaces( prevIndex, newIndex );

			PlayerViewDesc otherDesc = m_Players.Find( _PlayerDesc => _PlayerDesc.PlayerView.Player != null && !_PlayerDesc.PlayerView.Player.Leave && _PlayerDesc.PlayerView.Player.PlaceIndex == newIndex && (_PlayerDesc.PlayerView.Player.Info.ID != _Player.Info.ID));
	
			if ( otherDesc != null && otherDesc.PlayerView.Player != null && !otherDesc.PlayerView.Player.Leave )
				otherPlayer = (PlayerRoulette)otherDesc.PlayerView.Player;
	
			// Both chairs are shown while the views fade out; each fade-out callback hides its
			// destination chair again.
			Chairs[prevIndex].Appear();
			Chairs[newIndex].Appear();

			DisappearPlayersTray( (PlayerRoulette)descr.PlayerView.Player );
			DisappearPlayersTray( otherPlayer );

			_Player.PlaceIndex = newIndex;

			if ( otherPlayer != null )
				otherPlayer.PlaceIndex = prevIndex;

			// Switching stops Update from snapping this view's rect and positions while it fades.
			descr.Switching = true;
			descr.PlayerView.AutoFade( false, () =>
			{
				// The player may have left during the fade, in which case the view stays faded.
				if ( descr.PlayerView.Player != null && !descr.PlayerView.Player.Leave )
				{
					descr.Switching = false;
					Chairs[newIndex].Disappear();
					UpdateChairsView();

					descr.PlayerView.AutoFade( true, () =>
					{
						// After fading in, both positions are set to the new place, so no
						// interpolation follows.
						GetWorldPlayerPos( descr.PlayerView.Player, ref descr.PrevWorldPos);
						GetWorldPlayerPos( descr.PlayerView.Player, ref descr.NewWorldPos);
					} );

					AppearPlayersTray( (PlayerRoulette)descr.PlayerView.Player );
				}
			} );

			if ( otherDesc != null )
			{
				otherDesc.Switching = true;
				otherDesc.PlayerView.AutoFade( false, () =>
				{
					if ( otherDesc.PlayerView.Player != null && !otherDesc.PlayerView.Player.Leave )
					{
						otherDesc.Switching = false;
						Chairs[prevIndex].Disappear();
						UpdateChairsView();
			
						otherDesc.PlayerView.AutoFade( true, () =>
						{
							GetWorldPlayerPos( otherDesc.PlayerView.Player, ref otherDesc.PrevWorldPos);
							GetWorldPlayerPos( otherDesc.PlayerView.Player, ref otherDesc.NewWorldPos);
						} );
						
						AppearPlayersTray( (PlayerRoulette)otherDesc.PlayerView.Player );
					}
				} );
			}
		}
	}

	void GetWorldPlayerPos( PlayerBase _Player, ref Vector3 _Pos )
	{
		// Leaves _Pos unchanged for an absent player or an out-of-range place, which is why it is
		// passed by ref.
		if ( _Player == null || _Player.Leave || _Player.PlaceIndex < 0 || _Player.PlaceIndex >= Chairs.Length )
			return;

		_Pos = GetPlayerWorldPlace( _Player.PlaceIndex );
	}
	
	Vector3 GetPlayerWorldPlace( int _Index )
	{
		// Returns Vector3.zero for an index past the last chair.
		if ( _Index >= Chairs.Length )
			return Vector3.zero;

		return OpponentsAvatarPlaces[_Index].position;
	}
	
	GUIPlayerView CreatePlayerView( PlayerRoulette _Player )
	{
		// The landscape layout (220x80) is used only for the account player in HD.
		var landscape = AppConfig.IS_HD && _Player.Info.IsAccount;

		// Tournaments use the manual view for the account player and the host view for others;
		// outside tournaments, views are portrait except the HD account's landscape view.
		if ( IsTournament )
		{
			var rect = landscape ? new Rect( 0f, 0f, 220, 80f ) : new Rect( 0f, 0f, PlayerViewRectSize.x, PlayerViewRectSize.y );
			return _Player.Info.IsAccount ? (GUIPlayerView)GUIPlayerViewRouletteTourManual.Instantiate(
											m_ViewRoot, 
											rect, 
											m_Roulette, 
											_Player,
											landscape,
											PlayerViewOrientation.LEFT
											) 
											: 
											(GUIPlayerView)GUIPlayerViewRouletteTourHost.Instantiate(
											m_ViewRoot, 
											rect, 
											m_Roulette, 
											_Player,
											landscape,
											PlayerViewOrientation.LEFT
											);
		}
		else if ( !landscape )
			return GUIPlayerViewPortraitRoulette.Instantiate(
											m_ViewRoot, 
											new Rect( 0f, 0f, PlayerViewRectSize.x, PlayerViewRectSize.y ), 
											m_Roulette, 
											_Player,
											false,
											PlayerViewOrientation.LEFT
											);

		return 	GUIPlayerViewLandscapeRoulette.Instantiate(
										m_ViewRoot, 
										new Rect( 0f, 0f, 220, 80f ),
										m_Roulette, 
										_Player,
										true
										);
	}
	
	Rect CalcPlayerRectForPlace( int _Index, bool _Landscape = false )
	{
		float width			= !_Landscape ? PlayerViewRectSize.x : PlayerViewLandscapeRectSize.x,
			  height		= !_Landscape ? PlayerViewRectSize.y : PlayerViewLandscapeRectSize.y;

		Vector3 playerPos	= m_Roulette.GUICamera.WorldToUIPoint( GetPlayerWorldPlace(_Index) );

		// In HD the rect is centered on the projected point; otherwise it is centered horizontally
		// and its y starts at the point.
		return AppConfig.IS_HD
					? new Rect( playerPos.x - width * 0.5f, playerPos.y - height * 0.5f, width, height )
					: new Rect( playerPos.x - width * 0.5f, playerPos.y, width, height );
	}

	Rect CalcButtonRectForPlace( int _Index )
	{
		// Example: size 64 and a projected point plus offset of (300,200) give the rect
		// (268,168,64,64).
		var pos		= ChairButtonOffset + (Vector2)m_Roulette.GUICamera.WorldToUIPoint( ChairButtonsPlaces[_Index].position );
		return new Rect( pos.x - 0.5f * ChairButtonSize, pos.y - 0.5f * ChairButtonSize, ChairButtonSize, ChairButtonSize );
	}
	
	void TryToMoveOpponentsFromOwnChair()
	{
		// Nothing is moved once five or more players are registered.
		if ( m_Players.Count >= 5 )
			return;
		
		// Finds a non-account player sitting at place 0.
		PlayerViewDesc descr = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && ! _Desc.PlayerView.Player.Leave && _Desc.PlayerView.Player.PlaceIndex == OwnIndex && _Desc.PlayerView.Player.Info.ID != Account.instance.ID);
		
		if ( descr != null )
			RebasePlayer( (PlayerRoulette)descr.PlayerView.Player );
	}
	
	void UpdateChairsView()
	{
		// Lists are null in single sessions or before Init.
		if ( m_ChairsSit == null || m_ChairsInv == null )
			return;

		int upTo = Chairs.Length;
		
		bool viewChanged = false;
		
		for ( int i = 0; i < upTo; i++ )
		{
			// A button is shown only for a free place whose chair is not fading.
			bool isShow = !Chairs[i].IsFading && IsPlaceFree( i );
			
			// Chairs that stay hidden and already have both buttons inactive are skipped.
			if ( !isShow && !m_ChairsSit[i].gameObject.activeSelf && !m_ChairsInv[i].gameObject.activeSelf )
				continue;
			
			// A chair moving without a mode switch still invalidates the caches, at most once per
			// call.
			if ( !viewChanged && m_PrevMode == (ViewModeRoulette)m_Roulette.TableAnimator.Mode && Chairs[i].IsMoving )
			{
				viewChanged = true;
				OnViewModeChanged();
			}

			// The sit button is for spectators and the invite button for players; in tournaments
			// both appear only during an idle round.
			m_ChairsSit[i].gameObject.SetActive( isShow && m_Roulette.Session.Spectate && ( !IsTournament || m_Roulette.IsIdleRound ));
			m_ChairsInv[i].gameObject.SetActive( isShow && !m_Roulette.Session.Spectate && (!IsTournament || m_Roulette.IsIdleRound) );
			
			Rect rect = CalcButtonRectForPlace(i);
			UINode node = m_ChairsSit[i];
			// Active buttons are repositioned every frame, so they follow moving chairs.
			Vector2 offset = rect.position;
			m_ChairsInv[i].Offset = offset;
			node.Offset = offset;

			// When spectating in HD, sit buttons are hidden at every place except place 0.
			bool animStartHidesChair = !AppConfig.IS_HD || !m_Roulette.Session.Spectate || i == OwnIndex;
			if (!animStartHidesChair)
				m_ChairsSit[i].gameObject.SetActive(false);
		}
	}
	
	void UpdateViewFade()
	{
		float tableAnimationPhase = 0f;

		// A null mode counts as 0.
		ViewModeRoulette modeFrom = (ViewModeRoulette)( m_Roulette.TableAnimator.ViewModeFrom == null ? 0 : m_Roulette.TableAnimator.ViewModeFrom );
		ViewModeRoulette modeTo   = (ViewModeRoulette)( m_Roulette.TableAnimator.ViewModeTo	   == null ? 0 : m_Roulette.TableAnimator.ViewModeTo	 );
		bool ignoreEvents = false;
		
		// Views ignore input and fade only while the table goes to or from SPIN. The phase is 1
		// when both ends are SPIN, and 0 otherwise, which keeps views fully opaque.
		if ( modeTo == ViewModeRoulette.SPIN || modeFrom == ViewModeRoulette.SPIN  )
		{
			ignoreEvents = true;

			if ( modeTo == modeFrom )
				tableAnimationPhase = 1f;
			else if ( modeTo == ViewModeRoulette.SPIN )
				tableAnimationPhase = m_Roulette.TableAnimator.AnimationPhase;
			else
				tableAnimationPhase = 1f - m_Roulette.TableAnimator.AnimationPhase;
		}

		foreach ( var view in m_Players )
		{
			view.PlayerView.IgnoreEvents = ignoreEvents;
			// Views fade with a step of 0.08 per place; ManualFade is called only when the value
			// changes.
			float targetFadePhase = CalculateFadePhase( tableAnimationPhase, 0.08f, view.PlayerView.Player.PlaceIndex );

			if ( !Mathf.Approximately( view.PlayerView.FadePhase, targetFadePhase ))
				view.PlayerView.ManualFade( targetFadePhase );
		}

		if ( m_ChairsSit != null && m_ChairsInv != null )
		{
			int upTo = Chairs.Length;
			
			for ( int i = 0; i < Chairs.Length; i++ )
			{
				if ( !m_ChairsSit[i].gameObject.activeSelf && !m_ChairsInv[i].gameObject.activeSelf )
					continue;
				
				bool isShow		= i < upTo && !Chairs[i].IsFading && IsPlaceFree( i );
				
				if ( isShow && m_ChairsInv[i].IsNotNULL() && m_ChairsSit[i].IsNotNULL() )
				{
					// Buttons fade with a step of 0.1 per place, through their alpha only.
					float targetFadePhase		= CalculateFadePhase( tableAnimationPhase, 0.1f, i );
					m_ChairsInv[i].Color		= new Color( m_ChairsInv[i].Color.r, m_ChairsInv[i].Color.g, m_ChairsInv[i].Color.b, targetFadePhase );
					m_ChairsSit[i].Color		= new Color( m_ChairsSit[i].Color.r, m_ChairsSit[i].Color.g, m_ChairsSit[i].Color.b, targetFadePhase );
				}
			}
		}
	}
	
	float CalculateFadePhase( float _LinearFadePhase, float _FadeCoefficient, int _PlaceIndex )
	{
		// With n = coefficient*(place+1), the result is (n - phase)/n, and values under 0.001
		// become 0. Example: coefficient 0.08 at place 2 gives n = 0.24, so phase 0.1 yields 0.583
		// and phase 0.24 or more yields 0. Lower places therefore vanish first.
		float topToBottomPhase = 1f - _LinearFadePhase;
		float normedCoef	 = _FadeCoefficient * ( _PlaceIndex + 1 );
		
		topToBottomPhase	-= 1f - normedCoef;
		topToBottomPhase	/= normedCoef;
		
		if ( topToBottomPhase < 0.001f )
			topToBottomPhase = 0f;
		
		return topToBottomPhase;
	}
	
	bool IsPlaceFree( int _Index )
	{
		// A player who has left frees the place even while still listed.
		foreach ( PlayerViewDesc player in m_Players )
			if ( player.PlayerView.Player != null && player.PlayerView.Player.PlaceIndex == _Index && ! player.PlayerView.Player.Leave )
				return false;
		
		return true;
	}

	int GetFreePlaceIndex( bool _OwnPlayer )
	{
		// The account player prefers place 0; others take the lowest free place above 0. Place 0
		// is the last resort and -1 means the table is full. Example: with places 0 and 1 taken,
		// an opponent gets 2.
		if ( _OwnPlayer && IsPlaceFree( OwnIndex ) )
			return OwnIndex;

		for ( int i = 0; i < Chairs.Length; i++ )
		{
			if ( i == OwnIndex )
				continue;

			if ( IsPlaceFree( i ) )
				return i;
		}

		if ( IsPlaceFree( OwnIndex ) )
			return OwnIndex;

		return -1;
	}

	void InitPlayerIndex(PlayerViewDesc _PlayerDesc)
	{
		PlayerRoulette player = _PlayerDesc.PlayerView.Player as PlayerRoulette;

		// Players that already have a place keep it.
		if (player == null || player.Leave || player.PlaceIndex > -1)
			return;
	   
		// With no sit click the index is -1, and the player being placed is already listed with
		// -1, so IsPlaceFree(-1) is false and the free-place search runs.
		if (!AppConfig.IS_HD && player.Info.IsAccount && IsPlaceFree(m_PickedPLaceIndex))
			player.PlaceIndex = m_PickedPLaceIndex;
		else
			player.PlaceIndex = GetFreePlaceIndex(player.Info.IsAccount);

		if ( player.PlaceIndex < 0 )
			Print.LogError("Failed to initialize player place index");
	}

	void InitChairIndexes()
	{
		// Each chair's Index mirrors its array slot; SwitchChairPlaces relies on this when
		// capturing old positions.
		for ( int i = 0; i < Chairs.Length; i++ )
			Chairs[i].Index	 = i;
	}
	
	void TryToFreeOwnChair()
	{
		// Moving the account to place 0 happens only outside HD.
		if ( AppConfig.IS_HD )
			return;

		SwitchChairPlaces();
		UpdateChairsView();
	}
	
	/// <summary>
	/// Moves the account player down to place 0 one slot at a time. Each step swaps the chairs,
	/// avatar places and chip places, and the player below moves up by one. Example: from place 2,
	/// the players at 1 and 0 move to 2 and 1.
	/// </summary>
	void SwitchChairPlaces()
	{
		PlayerViewDesc descr = m_Players.Find( _PlayerDesc => _PlayerDesc.PlayerView.Player != null && _PlayerDesc.PlayerView.Player.Info.ID == Account.instance.ID );

		if ( descr == null )
			return;
		PlayerRoulette player = descr.PlayerView.Player as PlayerRoulette;

		if (player != null && !player.Leave && player.PlaceIndex != 0)
		{
			int index = player.PlaceIndex;
			GUIChair chair = Chairs[index];
			Transform place = OpponentsAvatarPlaces[index];

			// Positions are keyed by the chairs' old indexes, so each chair later moves to where
			// the old chair at its new index stood.
			Vector3[] oldWorldPos = new Vector3[Chairs.Length];
			foreach (var c in Chairs)
				oldWorldPos[c.Index] = c.PositionWithoutHide;

			for ( int i = index - 1; i >= 0; i-- )
			{
				var player_below	= GetPlayerOnThePlaceIndex(i);
				var chair_below		= Chairs[i];
				
				if (player_below != null && !player_below.Leave)
					player_below.PlaceIndex++;

				chair_below.Index++;
				chair.Index--;

				// Chairs is the config's own array, so these writes reorder it directly.
				Chairs[i] = chair;
				Chairs[index] = chair_below;

				OpponentsAvatarPlaces[index] = OpponentsAvatarPlaces[i];
				OpponentsAvatarPlaces[i]	 = place;
				m_Roulette.ChipAnimator.SwitchChipsPlaces( index, i );

				if (player_below != null)
				{
					GUIChipTray tray = null;
					// The moved player's tray is refreshed at its new index.
					if (GetChipTray(player_below, ref tray) && tray != null)
						tray.Refresh(player_below, true);
				}

				index--;
				// The tray at the account's new slot is cleared.
				m_Roulette.TableConfig.ActiveConfig.OpponentsTrays[index].Clear();
			}

			player.PlaceIndex = index;
		
			// Chairs glide to their new places while keeping their hidden state.
			foreach (var c in Chairs)
				c.MoveToAndKeepHiding(oldWorldPos[c.Index]);
		}
	}

	PlayerRoulette GetPlayerOnThePlaceIndex(int _Index)
	{
		foreach (PlayerViewDesc player in m_Players)
		{
			var playerRoulette = (PlayerRoulette)player.PlayerView.Player;
			// Returns the first seated player at that index, or null.
			if (playerRoulette != null && !playerRoulette.Leave && playerRoulette.PlaceIndex == _Index)
				return playerRoulette;
		}
		return null;
	}
  
	void InviteToTable()
	{
		UIDialogTableInvite.Instantiate( m_Roulette );
	}

	void DisappearPlayersTray(PlayerRoulette _Player)
	{
		GUIChipTray tray = null;
		if (GetChipTray(_Player, ref tray) && tray != null)
			tray.Clear();
	}

	void AppearPlayersTray(PlayerRoulette _Player)
	{
		GUIChipTray tray = null;
		if (GetChipTray(_Player, ref tray) && tray != null)
			tray.Refresh(_Player, true);
	}

	void SitButtonClicked(int _PickedPlace)
	{ 
		// The chosen place is used when the account player registers in non-HD.
		m_PickedPLaceIndex = _PickedPlace;
		TableManager.Instance.Play(m_Roulette.Session.Table);
	}

	void OnViewModeChanged()
	{
		m_ViewPointChanged		= true;
		// Recording the frame keeps the flag set through the next frame; see LateUpdate.
		m_ViewPointChangedFrame = Time.frameCount;
	}

	/// <summary>
	/// Per-player transition state that Update and the seat-switch callbacks use.
	/// </summary>
	private class PlayerViewDesc
	{
		readonly public GUIPlayerView	PlayerView;

		/// <summary>
		/// Rect at the end of the last transition; a width of 0 skips the scale animation.
		/// </summary>
		public Rect						PrevRect;
		/// <summary>
		/// New rect size minus PrevRect size, set when a transition starts.
		/// </summary>
		public Vector2					Scale;

		public  Vector3					PrevWorldPos;
		/// <summary>
		/// Vector3.zero means no target has been set yet.
		/// </summary>
		public Vector3					NewWorldPos = Vector3.zero;

		/// <summary>
		/// True from a seat switch's fade-out until its callback runs.
		/// </summary>
		public bool						Switching;

		public PlayerViewDesc( GUIPlayerView _View )
		{
			PlayerView				= _View;
		}
	}
}
