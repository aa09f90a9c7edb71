/*
 * Places player portraits and seat buttons around a five-seat baccarat table. OnInit caches each
 * seat's avatar transform and its first child as anchors for portraits and buttons; world anchors
 * become UI points through the GUI camera. RegisterPlayer assigns a free seat and creates a
 * portrait, and SetupPlayerPosition can pin a player's portrait to a fixed screen point until it
 * is cleared with null. Every late update fades other players' portraits and free-seat buttons as
 * the table animator moves into or out of its bet-placing state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIPlayersAnimatorBaccarat : GUIPlayersAnimatorBase<Baccarat>
{
	/// <summary>
	/// The account's preferred seat; seats up to this index get left-facing portraits, higher ones
	/// right-facing.
	/// </summary>
	public const int PLAYER_ACCOUNT_PLACE	= 2;

	/// <summary>
	/// Seat search order for non-account players; seat 2 is tried last.
	/// </summary>
	public readonly static int[] ORDER_PLACES = new[] { 1, 3, 0, 4, 2 };

	/// <summary>
	/// Per seat: [i,0] is the avatar anchor for portraits, and [i,1] is its first child, used for
	/// buttons.
	/// </summary>
	private readonly Transform[,]		m_Avatars					= new Transform[5, 2];
	/// <summary>
	/// Screen positions that take precedence over the seat anchor in GetPlayerViewPosition.
	/// </summary>
	private readonly Dictionary<PlayerBase, Vector2> m_PlayerPositionsOverrided = new Dictionary<PlayerBase, Vector2>();
	/// <summary>
	/// Seat chosen through SitToTable, or -1 if none.
	/// </summary>
	private int							m_PickedPlace				= -1;

	public static GUIPlayersAnimatorBaccarat Instantiate(Baccarat _Bcc)
	{
		GUIPlayersAnimatorBaccarat animator = UITools.CreateObject<GUIPlayersAnimatorBaccarat>(_Bcc, "PlayersAnimator");
		animator.Create(_Bcc);
		return animator;
	}

	protected override int PlayerPlacesCount
	{
		get { return m_Avatars.GetLength(0); }
	}

	protected override UIStyle InviteButtonStyle
	{
		get { return UIRender.GetStyle("bcc_opponent_chair_invite"); }
	}

	protected override UIStyle SitButtonStyle
	{
		get { return UIRender.GetStyle("bcc_opponent_chair_sit"); }
	}

	public void RebasePlayers(System.Action _OnStart = null, System.Action _OnFinish = null, System.Action _OnStartMoving = null, bool _Instant = false)
	{
		Table.DealerAnimator.RepositionPlayers(Baccarat.ACCOUNT_PLACE_INDEX, _OnStart, _OnFinish, _OnStartMoving, _Instant);
	}

	public void RegisterPlayer(PlayerBaccarat _Player)
	{
		if(_Player == null)
		{
			return;
		}

		// A player who already has a view with this ID is ignored, so duplicate registration does
		// nothing.
		if(GetPlayerViewByID(_Player.Info.ID).IsNotNULL())
		{
			return;
		}

		int free_place = GetFreePlaceForPlayer(_Player);
		if(free_place == -1)
		{
			Print.LogError("Cannot find free place for player");

			return;
		}

		// Set before CreatePlayerView, which reads it to pick the portrait orientation.
		_Player.PlaceIndex = free_place;

		AddPlayerView(CreatePlayerView(_Player));
	}

	public void UnregisterPlayer(PlayerBaccarat _Player)
	{
		if(_Player == null)
		{
			return;
		}

		// The view is removed by seat, so PlaceIndex must still hold the seat RegisterPlayer gave.
		RemovePlayerView(_Player.PlaceIndex);

		if (m_PlayerPositionsOverrided.ContainsKey(_Player))
			m_PlayerPositionsOverrided.Remove(_Player);
	}

	public Vector2 GetPlayerScreenPlace(int _Index)
	{
		// The account seat is centred horizontally near the bottom of the rect, raised by half a
		// portrait plus 118 in HD or 6 otherwise. For example, x 0 and width 1000 give x = 500;
		// other seats project their avatar anchor.
		return _Index == Baccarat.ACCOUNT_PLACE_INDEX ? new Vector2(RectInLCS.x + RectInLCS.width * 0.5f, RectInLCS.yMax - PlayerViewRectSize.y * 0.5f - (AppConfig.IS_HD ? 118 : 6)) : GetScreenPosition(GetWorldPosition(_Index, false));
	}

	public void SetupPlayerPosition(PlayerBase _Player, Vector2? _ScreenPos) 
	{
		if (_ScreenPos == null)
		{
			if (m_PlayerPositionsOverrided.ContainsKey(_Player))
				m_PlayerPositionsOverrided.Remove(_Player);

			return;
		}

		// add or update value for player
		if (!m_PlayerPositionsOverrided.ContainsKey(_Player))
			m_PlayerPositionsOverrided.Add(_Player, _ScreenPos.Value);
		else
			m_PlayerPositionsOverrided[_Player] = _ScreenPos.Value;
	}
	#region Overrides

	protected override void OnLateUpdate()
	{
		UpdateViewFade();
	}

	protected override void OnInit()
	{
		for(int i = 0; i < 5; ++i)
		{
			// Expects at least five PlayerPlaces, each avatar having at least one child.
			m_Avatars[i, 0] = Table.TableSetup.PlayerPlaces[i].AvatarPlace;
			m_Avatars[i, 1] = Table.TableSetup.PlayerPlaces[i].AvatarPlace.GetChild(0);
		}
	}

	protected override Vector2 GetPlayerViewPosition(PlayerBase _Player)
	{
		if (_Player == null)
			return Vector2.zero;
		
		if (m_PlayerPositionsOverrided.ContainsKey(_Player))
			return m_PlayerPositionsOverrided[_Player];

		return GetPlayerScreenPlace(_Player.PlaceIndex);
	}

	protected override Vector2 GetButtonPosition(int _PlaceIndex)
	{
		return GetScreenPosition(GetWorldPosition(_PlaceIndex, true));
	}

	protected override bool IsInviteButtonVisible(int _PlaceIndex)
	{
		return !Table.Spectate;
	}

	protected override bool IsSitButtonVisible(int _PlaceIndex)
	{
		// Only when spectating: the account seat shows if it is free, and any other seat shows
		// only if it is free while the account seat is taken.
		return 	Table.Spectate && 
				(_PlaceIndex == Baccarat.ACCOUNT_PLACE_INDEX ? IsPlaceFree(_PlaceIndex) : IsPlaceFree(_PlaceIndex) && !IsPlaceFree(Baccarat.ACCOUNT_PLACE_INDEX));
	}

	protected override void SitToTable(int _Place)
	{
		if (!Table.Spectate)
		{
			return;
		}

		m_PickedPlace = _Place;
		// The seat is remembered so that GetFreePlaceForPlayer gives it to the account when it
		// registers; Play receives _Place + 1.
		TableManager.Instance.Play(Table.Session.Table, _Place + 1, null, null, true, null);		 
	}

	#endregion

	#region Utility

	private Vector3 GetWorldPosition(int _Index, bool _SpecialButton)
	{
		// An out-of-range index yields the zero vector.
		if (_Index < 0 || _Index >= m_Avatars.GetLength(0))
		{
			return Vector2.zero;
		}

		return _SpecialButton ? m_Avatars[_Index, 1].position : m_Avatars[_Index, 0].position;
	}

	private Vector2 GetScreenPosition(Vector3 _WorldPlace)
	{
		return Table.GUICamera.WorldToUIPoint(_WorldPlace);
	}

	private GUIPlayerViewPortraitSimple CreatePlayerView(PlayerBaccarat _Player)
	{
		return GUIPlayerViewPortraitSimple.Instantiate(null, new Rect(0,0,PlayerViewRectSize.x,PlayerViewRectSize.y), Table, _Player, _Player.PlaceIndex <= PLAYER_ACCOUNT_PLACE ? PlayerViewOrientation.LEFT : PlayerViewOrientation.RIGHT);
	}

	private void UpdateViewFade()
	{
		// A null animator state is treated as enum value 0.
		BaccaratTableSetupAnimator.TableState from = (BaccaratTableSetupAnimator.TableState)(Table.TableAnimator.TableStateFrom == null ? 0 : (int)(BaccaratTableSetupAnimator.TableState)Table.TableAnimator.TableStateFrom);
		BaccaratTableSetupAnimator.TableState to = (BaccaratTableSetupAnimator.TableState)(Table.TableAnimator.TableStateTo == null ? 0 : (int)(BaccaratTableSetupAnimator.TableState)Table.TableAnimator.TableStateTo);

		float phase = 1.0f;
		// Phase stays 1, fully visible, unless an end of the transition is BetPlace. Settled in
		// BetPlace gives 0; moving into it gives 1 - progress, fading out; leaving it gives
		// progress. For example, AnimationPhase 0.25 while entering gives 0.75.
		if (to == BaccaratTableSetupAnimator.TableState.BetPlace || from == BaccaratTableSetupAnimator.TableState.BetPlace)
		{
			if (to == from)
			{
				phase = 0.0f;
			}
			else if (to == BaccaratTableSetupAnimator.TableState.BetPlace)
			{
				phase = 1.0f - Table.TableAnimator.AnimationPhase;
			}
			else
			{
				phase = Table.TableAnimator.AnimationPhase;
			}
		}

		float alpha = Utility.EaseInOutQuad(0f, 1f, phase);
		for (int i = 0; i < 5; ++i)
		{
			GUIPlayerView player_view = GetPlayerView(i);

			if (player_view.IsNULL() || !player_view.Player.InGame())
			{
				continue;
			}
			// The account's own portrait is always kept opaque.
			player_view.ManualFade(player_view.Player.PlaceIndex == Baccarat.ACCOUNT_PLACE_INDEX ? 1f : alpha);
		}

		for (int i = 0; i < 5; ++i)
		{
			// Only buttons on free seats are faded.
			if (IsPlaceFree(i))
			{
				UpdateButtonsColor(i, new Color(1f, 1f, 1f, alpha));
			}
		}
	}

	private int GetFreePlaceForPlayer(PlayerBase _Player)
	{
		if (_Player == null)
			return -1;

		if (_Player.Info.IsAccount)
		{
			// The account tries its picked seat, then PLAYER_ACCOUNT_PLACE, then falls through to
			// ORDER_PLACES like others. For example, with seats 1 and 3 taken, a non-account
			// player gets seat 0; with all five taken, -1.
			if (m_PickedPlace != -1 && IsPlaceFree(m_PickedPlace))
			{
				return m_PickedPlace;
			}

			if (IsPlaceFree(PLAYER_ACCOUNT_PLACE))
			{
				return PLAYER_ACCOUNT_PLACE;
			}
		}

		foreach (int place in ORDER_PLACES)
		{
			if (IsPlaceFree(place))
			{
				return place;
			}
		}

		return -1;
	}
		
	#endregion
}
