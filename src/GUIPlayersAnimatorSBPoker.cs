/*
 * Places SBPoker player portraits and seat buttons on screen by projecting seat transforms from
 * the table setup through the GUI camera. OnInit fills m_Avatars with one row per seat, and
 * PlayerPlacesCount, the position overrides and the register/unregister methods all index by seat.
 * Seat buttons offer Invite to seated users and Sit to spectators.
 */
using UnityEngine;

public class GUIPlayersAnimatorSBPoker : GUIPlayersAnimatorBase<SBPoker>
{
	/// <summary>
	/// Column 0 holds each seat's avatar transform, used for portraits; column 1 holds its first
	/// child, used for seat buttons.
	/// </summary>
	private Transform[,] m_Avatars;

	protected override int PlayerPlacesCount => m_Avatars.GetLength(0);

	protected override UIStyle InviteButtonStyle => UIRender.GetStyle("blackjack_opponent_chair_invite");

	protected override UIStyle SitButtonStyle => UIRender.GetStyle("blackjack_opponent_chair_sit");

	public static GUIPlayersAnimatorSBPoker Instantiate(SBPoker _Table)
	{
		GUIPlayersAnimatorSBPoker playersAnimator = UITools.CreateObject<GUIPlayersAnimatorSBPoker>(_Table, "PlayersAnimator");
		playersAnimator.Create(_Table);
		return playersAnimator;
	}

	public GUIPlayerView RegisterPlayer(PlayerSBPoker _Player)
	{
		if (_Player == null)
		{
			return null;
		}
		// A seat that already holds a view is rejected, logged and answered with null.
		if (!IsPlaceFree(_Player.PlaceIndex))
		{
			Print.LogError($"Register player failed: player with index {_Player.PlaceIndex} already registered");
			return null;
		}
		GUIPlayerView playerView = CreatePlayerView(_Player);
		AddPlayerView(playerView);
		return playerView;
	}

	public void UnregisterPlayer(PlayerSBPoker _Player)
	{
		if (_Player != null)
		{
			RemovePlayerView(_Player.PlaceIndex);
		}
	}

	protected override void OnInit()
	{
		m_Avatars = new Transform[base.Table.TableSetup.PlayerPlaces.Length, 2];
		for (int i = 0; i < base.Table.TableSetup.PlayerPlaces.Length; i++)
		{
			m_Avatars[i, 0] = base.Table.TableSetup.PlayerPlaces[i].AvatarPlace;
			m_Avatars[i, 1] = base.Table.TableSetup.PlayerPlaces[i].AvatarPlace.GetChild(0);
		}
	}

	protected override Vector2 GetPlayerViewPosition(PlayerBase _Player)
	{
		if (_Player == null || _Player.Info == null)
		{
			return Vector2.zero;
		}
		if (_Player.Info.IsAccount && !AppConfig.IS_HD)
		{
			// On non-HD builds the account's own portrait is pinned at bottom centre, 5 units
			// above the bottom edge, instead of following its seat.
			return new Vector2(RectInLCS.x + RectInLCS.width * 0.5f, RectInLCS.yMax - PlayerViewRectSize.y * 0.5f - 5f);
		}
		// Seats outside the avatar table fall back to the origin.
		if (_Player.PlaceIndex < 0 || _Player.PlaceIndex >= m_Avatars.GetLength(0))
		{
			return Vector2.zero;
		}
		Vector3 position = m_Avatars[_Player.PlaceIndex, 0].position;
		return base.Table.GUICamera.WorldToUIPoint(position);
	}

	protected override Vector2 GetButtonPosition(int _PlaceIndex)
	{
		if (_PlaceIndex < 0 || _PlaceIndex >= m_Avatars.GetLength(0))
		{
			return Vector2.zero;
		}
		Vector3 position = m_Avatars[_PlaceIndex, 1].position;
		return base.Table.GUICamera.WorldToUIPoint(position);
	}

	protected override bool IsInviteButtonVisible(int _PlaceIndex)
	{
		// Invite and Sit use opposite conditions on Spectate.
		return !base.Table.Spectate;
	}

	protected override bool IsSitButtonVisible(int _PlaceIndex)
	{
		return base.Table.Spectate;
	}

	protected override void SitToTable(int _Place)
	{
		if (base.Table.Spectate)
		{
			// Passes the seat one higher than the local zero-based index.
			TableManager.Instance.Play(base.Table.Session.Table, _Place + 1);
		}
	}

	private GUIPlayerViewPortraitSimple CreatePlayerView(PlayerSBPoker _Player)
	{
		// Seat 0 gets LEFT orientation, and every higher seat gets RIGHT.
		return GUIPlayerViewPortraitSimple.Instantiate(null, new Rect(0f, 0f, PlayerViewRectSize.x, PlayerViewRectSize.y), base.Table, _Player, (_Player.PlaceIndex >= 1) ? PlayerViewOrientation.RIGHT : PlayerViewOrientation.LEFT);
	}
}
