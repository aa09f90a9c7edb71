/*
 * Keeps one portrait view per seated poker player on the table's UIPokerPlace seats. Per-seat
 * updates such as stake, money, timeouts, cards and winner effect go to the view found by place
 * index. Instantiate builds a node centred on the players root, with separate containers for the
 * account's view and the opponents' views, plus a hidden dealer chip. Init must then supply the
 * place list before RegisterPlayer or GetPokerPlace is used. When the account's player registers,
 * RepositionPlayers rotates the place indices so that player sits at local seat 4. The dealer chip
 * is hidden here whenever fewer than two views exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIPlayersAnimatorPoker : UINode
{
	/// <summary>
	/// Holds at most one view per player ID, because RegisterPlayer ignores an ID that is already
	/// present.
	/// </summary>
	private readonly List<GUIPlayerViewPortraitPoker> m_Players = new List<GUIPlayerViewPortraitPoker>();

	private UIDealerChip m_DealerChip;

	private List<UIPokerPlace> m_Places;

	/// <summary>
	/// Starts at -1, so the first SetDealer call with a real index always positions the chip.
	/// </summary>
	private int m_DealerPlaceIndex = -1;

	private PokerEventBased m_Poker;

	private UINode m_AccountContainer;

	private UINode m_OpponentsContainer;

	/// <summary>
	/// Holds the seat whose timer StartTimeout last started. EndTimeout resets it to 0.
	/// </summary>
	private int m_TimeoutPlaceIndex;

	private bool m_PrevSpectate;

	private bool m_Initialized;

	public static GUIPlayersAnimatorPoker Instantiate(PokerEventBased _Poker)
	{
		GUIPlayersAnimatorPoker animator = UITools.CreateObject<GUIPlayersAnimatorPoker>(_Poker.UIRootForPlayers, "PlayersAnimator");
		animator.Create(_Poker, _Poker.UIRootForPlayers.RectInLCS);
		return animator;
	}

	/// <summary>
	/// The node itself has zero size at the root rect's centre, and its local rect is centred on
	/// that point. For example, an 800x600 root gives RectInLCS (-400,-300,800,600). Both
	/// containers share this centred rect.
	/// </summary>
	private void Create(PokerEventBased _Poker, Rect _Rect)
	{
		Create(new Rect(_Rect.center, Vector2.zero));
		Rect rectInLCS = new Rect(-_Rect.size / 2f, _Rect.size);
		base.RectInLCS = rectInLCS;
		m_OpponentsContainer = Create(this, "opponent", Rect.zero, false);
		m_OpponentsContainer.RectInLCS = rectInLCS;
		m_OpponentsContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_AccountContainer = Create(this, "account", Rect.zero, false);
		m_AccountContainer.RectInLCS = rectInLCS;
		m_DealerChip = UIDealerChip.Create(this, "DealerChip", Rect.zero);
		m_DealerChip.Hide();
		m_Poker = _Poker;
	}

	/// <summary>
	/// Only tracks the spectate flag. Nothing else is driven from here.
	/// </summary>
	private void Update()
	{
		if (m_Initialized && m_Poker.IsNotNULL() && m_Poker.Session != null && m_PrevSpectate != m_Poker.Session.Spectate)
		{
			m_PrevSpectate = m_Poker.Session.Spectate;
		}
	}

	public void Init(List<UIPokerPlace> _Places)
	{
		// Session is read before the null check on places, so it must already exist when Init is
		// called.
		m_PrevSpectate = m_Poker.Session.Spectate;
		if (_Places == null)
		{
			m_Poker.LogError("Can't init with null places!");
			return;
		}
		m_Places = _Places;
		m_Initialized = true;
	}

	public void RegisterPlayer(PlayerPoker _Player, bool _Created)
	{
		// Players are matched by Info.ID, so registering the same player again does nothing.
		if (m_Players.Find((GUIPlayerViewPortraitPoker item) => item.Player != null && item.Player.Info.ID == _Player.Info.ID).IsNotNULL())
		{
			return;
		}
		UIPokerPlace pokerPlace = GetPokerPlace(_Player.PlaceIndex);
		bool isAccount = _Player.Info != null && _Player.Info.IsAccount;
		UINode parent = ((!isAccount) ? m_OpponentsContainer : m_AccountContainer);
		GUIPlayerViewPortraitPoker view;
		// The view type is chosen in this order: four private cards first, then the PocketPair
		// party type, and otherwise the multiple-cards view.
		if (m_Poker.PrivateCardsCount == 4)
		{
			view = GUIPlayerViewPortraitFourCards.Instantiate(parent, m_Poker, pokerPlace, _Player, m_Poker.EnableGiftButtons);
		}
		else if (m_Poker.PartyType == PokerPartyType.PocketPair)
		{
			view = GUIPlayerViewPortraitParty.Instantiate(parent, m_Poker, pokerPlace, _Player, m_Poker.EnableGiftButtons);
		}
		else
		{
			view = GUIPlayerViewPortraitMultipleCards.Instantiate(parent, m_Poker, pokerPlace, _Player, m_Poker.EnableGiftButtons);
		}
		m_Players.Add(view);
		pokerPlace.HideChair();
		// Only the account's own view triggers the seat rotation, the hints and the fast-actions
		// observation.
		if (isAccount)
		{
			RepositionPlayers(pokerPlace, _Created);
			view.ShowHints();
			if (m_Poker.FastActionsPanel.IsNotNULL())
			{
				view.Observe(m_Poker.FastActionsPanel);
			}
		}
	}

	public void UnregisterPlayer(PlayerPoker _Player)
	{
		if (_Player == null)
		{
			return;
		}
		UIPokerPlace pokerPlace = GetPokerPlace(_Player.PlaceIndex);
		GUIPlayerViewPortraitPoker view = m_Players.Find((GUIPlayerViewPortraitPoker item) => item.Player != null && item.Player.Info.ID == _Player.Info.ID);
		if (view.IsNULL())
		{
			return;
		}
		m_Players.Remove(view);
		view.Remove();
		pokerPlace.ShowChair();
		// With fewer than two players left, no dealer is shown.
		if (m_Players.Count < 2)
		{
			m_DealerChip.Hide();
		}
	}

	public void SetDealer(int _PlaceIndex)
	{
		// Repeating the same index is ignored, so the chip is not moved again.
		if (m_DealerPlaceIndex != _PlaceIndex)
		{
			m_DealerPlaceIndex = _PlaceIndex;
			UpdateDealerChipPosition();
		}
	}

	public void SetStake(int _PlaceIndex, double _Stake)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.SetStake(_Stake);
		}
	}

	public void SetMoney(int _PlaceIndex, double _Money)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.Player.Money = _Money;
		}
	}

	public void StartTimeout(int _PlaceIndex, int _Time)
	{
		// The previously timed seat is stopped first, so timers started here never overlap.
		EndTimeout(m_TimeoutPlaceIndex);
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.StartTimeout(_Time);
		}
		m_TimeoutPlaceIndex = _PlaceIndex;
	}

	public void EndTimeout(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.StopTimeout();
		}
		m_TimeoutPlaceIndex = 0;
	}

	public void EndStakeTimeout(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		// The timer is stopped unless the player is a manual player in the Sitout phase.
		if (playerView.IsNotNULL() && (!(playerView.Player is PlayerManualPoker manualPlayer) || manualPlayer.Phase != PokerPlayerPhase.Sitout))
		{
			playerView.StopTimeout();
		}
	}

	public void DealPocketCards(int _PlaceIndex, bool _Animate)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL() && playerView.Player != null && playerView.Player.Type != 0)
		{
			playerView.DealPocketCards(_Animate);
		}
	}

	public void EnableWinnerEffect(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.EnableWinnerEffect();
		}
	}

	public void HidePocketCards(int _PlaceIndex, bool _Animate)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.HidePocketCards(_Animate);
		}
	}

	/// <summary>
	/// Returns the first view seated at that index, or null after logging a warning.
	/// </summary>
	public GUIPlayerViewPortraitPoker GetPlayerView(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker view = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker item) => item.IsNotNULL() && item.Player != null && item.Player.PlaceIndex == _PlaceIndex);
		if (view.IsNULL())
		{
			m_Poker.LogWarning("Poker player not found, place index: " + _PlaceIndex);
		}
		return view;
	}

	public GUIPlayerViewPortraitPoker GetPlayerView(ulong _PlayerId)
	{
		GUIPlayerViewPortraitPoker view = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker item) => item.IsNotNULL() && item.Player != null && item.Player.Info.ID == _PlayerId);
		if (view.IsNULL())
		{
			m_Poker.LogWarning("Poker player not found, ID=" + _PlayerId);
		}
		return view;
	}

	/// <summary>
	/// Init must run first. The error is only logged, and the lookup then runs on m_Places as it
	/// stands. A missing place is logged and returned as null.
	/// </summary>
	public UIPokerPlace GetPokerPlace(int _PlaceIndex)
	{
		if (!m_Initialized)
		{
			m_Poker.LogError("GUIPlayersAnimatorPoker.GetPokerPlace called before initialization!");
		}
		UIPokerPlace place = m_Places.FirstOrDefault((UIPokerPlace item) => item.PlaceIndex == _PlaceIndex);
		if (place.IsNULL())
		{
			m_Poker.LogError("Poker place not found, place index: " + _PlaceIndex);
		}
		return place;
	}

	public GUIPlayerChatView.BaloonStyle GetBaloonStyle(int _Place)
	{
		UIPokerPlace pokerPlace = GetPokerPlace(_Place);
		if (pokerPlace.IsNULL())
		{
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		}
		// Local indices 0 to 3 align left and 4 to 8 align right. The arrow is on top for 0, 1, 7
		// and 8 and on the bottom for 2 to 6. A missing place or any other index gets centred with
		// the arrow on top.
		return pokerPlace.LocalIndex switch
		{
			0 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop), 
			1 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop), 
			2 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom), 
			3 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom), 
			4 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom), 
			5 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom), 
			6 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom), 
			7 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop), 
			8 => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop), 
			_ => new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop), 
		};
	}

	private void UpdateDealerChipPosition()
	{
		if (m_DealerChip.IsNULL())
		{
			return;
		}
		// Fewer than two players, or no places yet, hides the chip. So does a dealer index with no
		// matching place.
		if (m_Places == null || m_Players == null || m_Players.Count < 2)
		{
			m_DealerChip.Hide();
			return;
		}
		UIPokerPlace dealerPlace = m_Places.FirstOrDefault((UIPokerPlace p) => p.PlaceIndex == m_DealerPlaceIndex);
		if (dealerPlace.IsNotNULL())
		{
			m_DealerChip.MoveTo(dealerPlace);
			m_DealerChip.Show();
		}
		else
		{
			m_DealerChip.Hide();
		}
	}

	/// <summary>
	/// Rotates the PlaceIndex values so that the given place moves to the list slot of local seat
	/// 4. For example, if the seat list were [0,2,4,6] and the account sat at local 0, the offset
	/// is 2, and two forward shifts turn place indices [0,1,2,3] into [3,0,1,2] and then [2,3,0,1].
	/// A negative offset shifts the other way.
	/// </summary>
	private void RepositionPlayers(UIPokerPlace _Place, bool _Created)
	{
		// Nothing changes when seat 4 or the place's local seat is absent from the list, or when
		// the offset is zero.
		List<int> seatIndices = PokerTableInfo.GetSeatIndices(m_Places.Count);
		int baseIndex = seatIndices.FindIndex((int _Seat) => _Seat == 4);
		if (baseIndex == -1)
		{
			return;
		}
		int placeSeatIndex = seatIndices.FindIndex((int _Seat) => _Seat == _Place.LocalIndex);
		if (placeSeatIndex == -1)
		{
			return;
		}
		int offset = baseIndex - placeSeatIndex;
		if (offset == 0)
		{
			return;
		}
		m_Poker.Log($"Repositioning players, bottom place index={_Place.PlaceIndex}, local={_Place.LocalIndex}, offset={offset}");
		bool shiftForward = offset > 0;
		for (int i = 0; i < Mathf.Abs(offset); i++)
		{
			if (shiftForward)
			{
				int lastPlaceIndex = m_Places[m_Places.Count - 1].PlaceIndex;
				for (int index = m_Places.Count - 1; index > 0; index--)
				{
					m_Places[index].PlaceIndex = m_Places[index - 1].PlaceIndex;
				}
				m_Places[0].PlaceIndex = lastPlaceIndex;
			}
			else
			{
				int firstPlaceIndex = m_Places[0].PlaceIndex;
				for (int j = 0; j < m_Places.Count - 1; j++)
				{
					m_Places[j].PlaceIndex = m_Places[j + 1].PlaceIndex;
				}
				m_Places[m_Places.Count - 1].PlaceIndex = firstPlaceIndex;
			}
		}
		// After the rotation, each empty place shows its chair. An occupied place hides it and the
		// view is rebased onto that place, then the dealer chip follows its new place.
		foreach (UIPokerPlace place in m_Places)
		{
			GUIPlayerViewPortraitPoker view = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker pl) => pl.Player.PlaceIndex == place.PlaceIndex);
			if (view.IsNULL())
			{
				place.ShowChair();
			}
			else
			{
				place.HideChair();
				view.StartRebase(place, _Created);
			}
		}
		UpdateDealerChipPosition();
	}
}
