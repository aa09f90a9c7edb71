/*
 * Manages blackjack seat views for three seats, each mapped to two transforms from the table
 * setup: the avatar place and its first child. OnInit fills that table, and RegisterPlayer and
 * UnregisterPlayer add and drop portrait views by seat index. The position overrides project those
 * transforms into UI space. Invite buttons show while playing and sit buttons only while
 * spectating, and sitting asks the table manager for a seat.
 */
using System.Collections;
using UnityEngine;

public class GUIPlayersAnimatorBlackjack : GUIPlayersAnimatorBase<Blackjack>

	{
		/// <summary>
		/// Each row is a seat: column 0 holds the avatar place and column 1 its first child, which
		/// is used for buttons. The row count also sets PlayerPlacesCount.
		/// </summary>
		private readonly Transform[,] m_Avatars = new Transform[3, 2];
		public GUIPlayersAnimatorBlackjack()
			: base()
		{}

		public static GUIPlayersAnimatorBlackjack Instantiate(Blackjack _Blackjack)
		{
			GUIPlayersAnimatorBlackjack gui_players = UITools.CreateObject<GUIPlayersAnimatorBlackjack>(_Blackjack, "PlayersAnimator");
			gui_players.Create(_Blackjack);
			return gui_players;
		}

		protected override int PlayerPlacesCount
		{
			get {return m_Avatars.GetLength(0);}
		}

		protected override UIStyle InviteButtonStyle
		{
			get {return UIRender.GetStyle("blackjack_opponent_chair_invite");}
		}

		protected override UIStyle SitButtonStyle
		{
			get {return UIRender.GetStyle("blackjack_opponent_chair_sit");}
		}

		protected override void OnInit()
		{
			// Requires the table setup to have at least three player places, each avatar place
			// having at least one child.
			for(int i = 0; i < 3; i++)
			{
				m_Avatars[i, 0] = Table.TableSetup.PlayerPlaces[i].AvatarPlace;
				m_Avatars[i, 1] = Table.TableSetup.PlayerPlaces[i].AvatarPlace.GetChild(0);
			}
		}

		public void RegisterPlayer(PlayerBlackjack _Player)
		{
			if (_Player == null)
				return;
			// A seat index holds at most one view, so a second registration is logged and ignored.
			if (!IsPlaceFree(_Player.PlaceIndex))
			{
				Print.LogError(string.Format("Register player failed: player with index {0} already registered", _Player.PlaceIndex));
				return;
			}
			AddPlayerView(CreatePlayerView(_Player));
		}

		public void UnregisterPlayer(PlayerBlackjack _Player)
		{
			if (_Player == null)
				return;
			GUIPlayerView player_view = GetPlayerViewInternal(_Player.PlaceIndex);
			// For the account player, a coroutine moves the leaving view onto its seat every frame
			// for as long as that view object exists. It starts before RemovePlayerView is called
			// with the same index.
			if (player_view.IsNotNULL() && player_view.Player.Info.IsAccount)
				StartCoroutine(BindToPlaceCoroutine(player_view, _Player.PlaceIndex));

			RemovePlayerView(_Player.PlaceIndex);
		}

		protected override Vector2 GetPlayerViewPosition(PlayerBase _Player)
		{
			//Need separate position for account in non-HD
			if (_Player.Info.IsAccount && !AppConfig.IS_HD)
			{
				// In non-HD the account view is horizontally centered, half a view height plus 5
				// units inside the rect's yMax edge.
				return new Vector2(
					RectInLCS.x + RectInLCS.width * 0.5f,
					RectInLCS.yMax - (PlayerViewRectSize.y * 0.5f) - 5);
			}

			return GetWorldPlace(_Player.PlaceIndex);
		}

		protected override Vector2 GetButtonPosition(int _PlaceIndex)
		{
			return GetWorldPlace(_PlaceIndex, true);
		}

		protected override bool IsInviteButtonVisible(int _PlaceIndex)
		{
			return !Table.Spectate;
		}

		protected override bool IsSitButtonVisible(int _PlaceIndex)
		{
			return Table.Spectate;
		}

		protected override void SitToTable(int _Place)
		{
			if (!Table.Spectate)
				return;
			// Seats are passed one-based, so seat index 0 is requested as place 1.
			TableManager.Instance.Play(Table.Session.Table, _Place + 1, null, null, true, null);
		}

		private IEnumerator BindToPlaceCoroutine(GUIPlayerView _PlayerView, int _Index)
		{
			while (_PlayerView.IsNotNULL())
			{
				Vector3 position = GetWorldPlace(_Index);
				// Only x and y follow the seat; z is taken from the view's current world position.
				_PlayerView.transform.localPosition = new Vector3(position.x, position.y, _PlayerView.transform.position.z);
				yield return null;
			}
			yield return null;
		}

		private Vector3 GetWorldPlace(int _Index, bool _SpecialButton = false)
		{
			// Out-of-range indexes return the origin instead of throwing.
			if (_Index < 0 || _Index >= m_Avatars.GetLength(0))
				return Vector3.zero;

			return Table.GUICamera.WorldToUIPoint(_SpecialButton ? m_Avatars[_Index, 1].position : m_Avatars[_Index, 0].position);
		}

		private GUIPlayerViewPortraitBlackjack CreatePlayerView(PlayerBlackjack _Player)
		{
			// Seat 0 faces left, and seats 1 and 2 face right.
			PlayerViewOrientation orientation = _Player.PlaceIndex < 1 ? PlayerViewOrientation.LEFT : PlayerViewOrientation.RIGHT;
			return GUIPlayerViewPortraitBlackjack.Instantiate(null,
				new Rect(0.0f, 0.0f, PlayerViewRectSize.x, PlayerViewRectSize.y),
				Table, _Player, orientation);
		}

	}
