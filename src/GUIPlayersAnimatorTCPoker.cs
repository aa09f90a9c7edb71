/*
 * Places player portraits and seat buttons for this table. OnInit caches two transforms per seat
 * from the table setup, and the number of seats is the first dimension of that cache.
 * RegisterPlayer builds a portrait view for a player and adds it unless the seat is already taken;
 * UnregisterPlayer removes the view by the player's place index. Positions come from converting
 * those world transforms to UI points through the GUI camera. Spectators see sit buttons and
 * seated players see invite buttons.
 */
using UnityEngine;

public class GUIPlayersAnimatorTCPoker : GUIPlayersAnimatorBase<TCPoker>
{
	/// <summary>
	/// Index [i, 0] is seat i's avatar place, used for the portrait; [i, 1] is its first child,
	/// used for the seat button.
	/// </summary>
	Transform[,]				m_Avatars;

	public static GUIPlayersAnimatorTCPoker Instantiate(
		TCPoker						_TCPoker)
	{
		GUIPlayersAnimatorTCPoker animator = UITools.CreateObject<GUIPlayersAnimatorTCPoker>(_TCPoker, "PlayersAnimator");
		animator.Create(_TCPoker);
		
		return animator;
	}

	// -------------------------------------------------------------------------

	protected override int PlayerPlacesCount { get { return m_Avatars.GetLength(0); } }
	protected override UIStyle InviteButtonStyle	{ get { return UIRender.GetStyle("blackjack_opponent_chair_invite"); } }
	protected override UIStyle SitButtonStyle		{ get { return UIRender.GetStyle("blackjack_opponent_chair_sit"); } }

	public GUIPlayerView RegisterPlayer(PlayerTCPoker _Player)
	{
		if (_Player == null) return null;

		// A second registration for an occupied place is logged as an error and returns null, and
		// the existing view is kept.
		if (!IsPlaceFree(_Player.PlaceIndex))
		{
			Print.LogError(string.Format("Register player failed: player with index {0} already registered", _Player.PlaceIndex));
			return null;
		}

		GUIPlayerView player = CreatePlayerView(_Player);
		AddPlayerView(player);

		return player;
	}

	public void UnregisterPlayer(PlayerTCPoker _Player)
	{
		if (_Player == null) return;
		RemovePlayerView(_Player.PlaceIndex);
	}

	protected override void OnInit()
	{
		// Each avatar place must have at least one child, because GetChild(0) supplies the button
		// anchor.
		m_Avatars = new Transform[Table.TableSetup.PlayerPlaces.Length, 2];

		for (int i = 0; i < Table.TableSetup.PlayerPlaces.Length; ++i)
		{
			m_Avatars[i, 0] = Table.TableSetup.PlayerPlaces[i].AvatarPlace;
			m_Avatars[i, 1] = Table.TableSetup.PlayerPlaces[i].AvatarPlace.GetChild(0);
		}
	}

	protected override Vector2 GetPlayerViewPosition(PlayerBase _Player)
	{
		if (_Player == null || _Player.Info == null) return Vector2.zero;

		if (_Player.Info.IsAccount && !AppConfig.IS_HD)
		{
			// On SD the local account's portrait is pinned to the bottom centre instead of its
			// seat. For example, with RectInLCS at x 0, width 960, yMax 640 and a view height of
			// 100, the portrait goes to (480, 585).
			return new Vector2(RectInLCS.x + RectInLCS.width * 0.5f, RectInLCS.yMax - PlayerViewRectSize.y * 0.5f - 5);
		}

		// A place index outside the cached seats gives (0, 0) instead of throwing.
		if (_Player.PlaceIndex < 0 || _Player.PlaceIndex >= m_Avatars.GetLength(0)) return Vector2.zero;

		Vector3 position = m_Avatars[_Player.PlaceIndex, 0].position;
		return Table.GUICamera.WorldToUIPoint(position);
	}

	protected override Vector2 GetButtonPosition(int _PlaceIndex)
	{
		if (_PlaceIndex < 0 || _PlaceIndex >= m_Avatars.GetLength(0)) return Vector2.zero;
		Vector3 position = m_Avatars[_PlaceIndex, 1].position;
		return Table.GUICamera.WorldToUIPoint(position);
	}

	protected override bool IsInviteButtonVisible(int _PlaceIndex)	{ return !Table.Spectate; }
	protected override bool IsSitButtonVisible(int _PlaceIndex)		{ return Table.Spectate; }
	
	protected override void SitToTable(int _Place)
	{
		if (!Table.Spectate) return;
		// The manager takes a place number one higher than the local index, so seat 0 is sent as
		// 1.
		TableManager.Instance.Play(Table.Session.Table, _Place + 1);
	}

	// ----------------------------------------------------------

	GUIPlayerViewPortraitSimple CreatePlayerView(PlayerTCPoker _Player)
	{
		// Seat 0, or a negative index, faces LEFT; every other seat faces RIGHT. The view is
		// created with no parent and is attached by AddPlayerView.
		return GUIPlayerViewPortraitSimple.Instantiate(	null,
														new Rect(0, 0, PlayerViewRectSize.x, PlayerViewRectSize.y),
														Table,
														_Player,
														(_Player.PlaceIndex < 1 ? PlayerViewOrientation.LEFT : PlayerViewOrientation.RIGHT));
	}

}
