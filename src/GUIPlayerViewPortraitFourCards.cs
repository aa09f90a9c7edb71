/*
 * Drives a portrait seat view for a four-card game: face-down pocket cards beside the seat, the
 * local player's own four cards, those cards shown above the avatar, and their animated removal.
 * Nearly every animation runs as coroutines built from Coroutines.Update, and a local semaphore
 * counts the sub-animations still running. Three fields carry state between calls.
 * m_PockedCardsAnimated makes the deal and hide pocket routines wait for each other.
 * m_DeletePlayerCardsCoroutine makes dealing wait until a removal finishes. m_ViewMovedLeft
 * records that dealing shifted the view left by VIEW_OFFSET_X, so the later show above the avatar
 * shifts it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPlayerViewPortraitFourCards : GUIPlayerViewPortraitPoker
{
	/// <summary>
	/// Distance the player view slides left when own cards are dealt, and slides back right in
	/// MoveViewRight.
	/// </summary>
	private const float VIEW_OFFSET_X			= 36f;
	private const float CARDS_DISTANCE_X		= 28f;
	/// <summary>
	/// Horizontal step between overlapping pocket card backs; with four cards the row is the sprite
	/// width plus 15 units wide.
	/// </summary>
	private const float POCKET_CARDS_DISTANCE_X	= 5f;
	
	/// <summary>
	/// Non-null only while the animated removal runs; it blocks a second removal and holds back
	/// DealPlayerCardsCoroutine.
	/// </summary>
	private System.Collections.IEnumerator		m_DeletePlayerCardsCoroutine	= null;
	/// <summary>
	/// Set while a pocket deal or hide animation runs; each of those routines first waits for it to
	/// clear.
	/// </summary>
	private bool								m_PockedCardsAnimated			= false;
	/// <summary>
	/// Set once own cards have been dealt and the view has moved left; cleared when
	/// ShowCardsAboveAvatar moves it back.
	/// </summary>
	private bool								m_ViewMovedLeft					= false;

	// Pocket cards
	private UINode							m_PocketCardsRoot	= null;
	/// <summary>
	/// Filled once by CreatePocketCards with CardsNumber images, then only repositioned.
	/// </summary>
	private List<UIImage>					m_PocketCards		= new List<UIImage>();

	public static
	GUIPlayerViewPortraitFourCards			Instantiate
	(
		UINode			_Group,
		Table			_Table,
		UIPokerPlace	_Place,
		PlayerPoker		_Player,
		bool			_EnableGiftButton = true
	)
	{
		GUIPlayerViewPortraitFourCards playerView = UITools.CreateObject<GUIPlayerViewPortraitFourCards>(_Group, "PlayerViewPoker");
		playerView.Create(_Table, _Place, _Player, _EnableGiftButton);
		return playerView;
	}

	// PROPERTIES -----------------------------------------------
	protected UIStyle						PocketCardsStyle	{ get { return UIRender.GetStyle("pocket_cards_omaha"); } }
	/// <summary>
	/// Drives every card loop and layout width here, so the layouts assume four card views.
	/// </summary>
	protected override int					CardsNumber			{ get { return 4; } }
	protected override PokerSettings		Settings			{ get { return OmahaSettings.Instance; } }

	// PUBLIC METHODS -------------------------------------------
	public override void	DealPocketCards		(bool _Animate)
	{
		// The routine waits for any running pocket hide or deal before it starts.
		StartCoroutine(DealPocketCardsRoutine(_Animate));
	}

	public override void	HidePocketCards		(bool _Animate)
	{
		StartCoroutine(HidePocketCardsRoutine(_Animate));
	}

	public override void	MoveCardsUp			(CardCombination _Combination, List<CardInfo> _Cards)
	{
		// Without hints, any own card found anywhere in _Cards is lifted. With hints, only the
		// first GetCombinationCardsNum entries count; if that is 3, only _Cards[0] to _Cards[2]
		// are checked. _Cards must hold at least that many entries, or GetRange throws.
		if (Settings.EnableCardHints == false)
		{
			foreach (UIPokerCard card in m_PlayerCards)
				if (_Cards.Contains(card.Card)) card.MoveUp();
		}
		else
		{
			int combinationCardsNum = Table.GetCombinationCardsNum(_Combination);
			List<CardInfo> combinationCards = _Cards.GetRange(0, combinationCardsNum);
			foreach (UIPokerCard card in m_PlayerCards)
				if (combinationCards.Contains(card.Card)) card.MoveUp();
		}
	}

	public override void	ShowCardsAboveAvatar(CardInfo[] _Cards)
	{
		// The layout and the sorted-card indexing below need exactly CardsNumber card views and at
		// least as many cards; anything else is logged and ignored.
		if (_Cards.Length < CardsNumber || m_PlayerCards.Count != CardsNumber)
		{
			Print.LogError(string.Format("Invalid player's cards number. Player should have exactly {0} cards.", CardsNumber));
			return;
		}

		// These badges stay hidden while cards sit above the avatar; OnDeletePlayerCardsComplete
		// turns them back on.
		GiftView.gameObject.SetActive(false);
		m_FriendStar.gameObject.SetActive(false);
		if (m_VipBadge.IsNotNULL()) { m_VipBadge.gameObject.SetActive(false); }

		List<CardInfo> cards = new List<CardInfo>(_Cards);
		// Same sorting as DealPlayerCardsCoroutine, so index i refers to the same card in both
		// layouts.
		if (((OmahaSettings)Settings).EnableCardSorting) { cards.Sort(Utility.CardsSorting); }

		// The first card's sprite size sets the size and spacing of all four cards.
		UIStyle cardStyle = UIRender.GetStyle(cards[0].ToString());
		// There are three paths. On first show, cards are assigned and the root pops from half
		// scale to full. If dealing moved the view left, MoveViewRight slides it back. Otherwise
		// the cards already on screen tween to their above-avatar places.
		if (!m_PlayerCardsShown)
		{
			m_PlayerCardsShown = true;
			for (int i = 0; i < m_PlayerCards.Count; i++)
			{
				m_PlayerCards[i].SetCard(cards[i]);
				m_PlayerCards[i].Rect = GetCardAboveAvatarRect(cardStyle, i);
				m_PlayerCards[i].gameObject.SetActive(true);
			}
			
			m_PlayerCardsRoot.Alpha = 1f;
			m_PlayerCardsRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "scale", new Vector3(1f, 1f, 1f), "time", ANIM_TIME));
		}
		else if (m_ViewMovedLeft)
		{
			MoveViewRight(cardStyle);
			m_ViewMovedLeft = false;
		}
		else
		{
			iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "scale", new Vector3(1f, 1f, 1f), "time", ANIM_TIME));
			
			for (int i = 0; i < m_PlayerCards.Count; i++)
			{
				m_PlayerCards[i].gameObject.SetActive(true);
				// Assigning Rect moves the transform at once, so the target position is read after
				// it and the start position restored before tweening.
				Vector3 cardLocalPosition = m_PlayerCards[i].transform.localPosition;
				m_PlayerCards[i].Rect = GetCardAboveAvatarRect(cardStyle, i);
				Vector3 finishLocalPosition = m_PlayerCards[i].transform.localPosition;
				m_PlayerCards[i].transform.localPosition = cardLocalPosition;
				iTween.MoveTo(m_PlayerCards[i].gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", ANIM_TIME, "position", finishLocalPosition, "islocal", true));
				iTween.RotateTo(m_PlayerCards[i].gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", ANIM_TIME, "z", 0));
			}
		}
	}

	public override void	DeletePlayerCards	(bool _Animate = false)
	{
		base.				DeletePlayerCards	(_Animate);

		// A removal already in flight will call OnDeletePlayerCardsComplete itself.
		if (m_DeletePlayerCardsCoroutine != null) return;

		// Animation needs shown cards; otherwise cleanup runs at once.
		if (_Animate && m_PlayerCards.Count > 0 && m_PlayerCardsShown == true)
			StartCoroutine(m_DeletePlayerCardsCoroutine = DeletePlayerCardsRoutine());
		else 
			OnDeletePlayerCardsComplete();
	}

	// IENUMERATORS ---------------------------------------------
	private System.Collections.IEnumerator	DeletePlayerCardsRoutine()
	{
		// Each sub-animation increments the counter when it starts and decrements it when done;
		// the routine finishes after it falls back to zero.
		int semaphore = 0;
		for (int i = 0; i < m_PlayerCards.Count; i++)
		{
			Transform card				= m_PlayerCards[i].transform;
			Vector2 start = card.localPosition;
			// Target is the table centre, expressed in the card root's local space.
			Vector2 end = m_PlayerCardsRoot.transform.InverseTransformPoint(Table.RectInWCS.center);
			{
				// Delays run in reverse, so the last card leaves first: with four cards they are
				// 0.075, 0.05, 0.025 and 0 seconds.
				StartCoroutine(Coroutines.Update
				(
					() =>
					{ semaphore++; },
					(t) =>
					{
						// For the seat with LocalIndex 4 only y is animated; other seats move on
						// both axes.
						card.localPosition = Place.LocalIndex != 4
							? card.localPosition.SetXY(EaseFunction.EaseOut.Get(start, end, t))
							: card.localPosition.SetY(EaseFunction.EaseOut.Get(start.y, end.y, t));
					},
					() =>
					{ semaphore--; },
					ANIM_TIME,
					(m_PlayerCards.Count - 1 - i) * 0.025f
				));	
			}
		}
			
		{
			// The whole root fades out alongside the card flights.
			StartCoroutine(Coroutines.Update
			(
				() =>
				{ semaphore++; },
				(t) =>
				{
					if (m_PlayerCardsRoot.IsNotNULL())
						m_PlayerCardsRoot.Alpha	= 1f - EaseFunction.EaseOut.Get(t);
				},
				() =>
				{ semaphore--; },
				ANIM_TIME
			));	
		}

		while (semaphore > 0) { yield return null; }
		
		// Cleared before cleanup so a waiting DealPlayerCardsCoroutine can continue.
		m_DeletePlayerCardsCoroutine = null;
		OnDeletePlayerCardsComplete();
	}

	private System.Collections.IEnumerator	DealPocketCardsRoutine(bool _Animate)
	{
		while (m_PockedCardsAnimated) { yield return new WaitForEndOfFrame(); }
		
		int semaphore = 0;

		// A newly created root starts inactive, so it is switched on here.
		CreatePocketCards();
		m_PocketCardsRoot.gameObject.SetActive(true);
		m_PocketCardsRoot.Alpha = _Animate ? 0 : 1;
			
		if (_Animate)
		{
			m_PockedCardsAnimated = true;
			
			// Later seats start later: LocalIndex 3 gives a 0.21 s delay, and its fade starts at
			// 0.28 s.
			float placeDelay = Place.LocalIndex * 0.07f;
			
			{
				StartCoroutine(Coroutines.Update
				(
					() =>
					{ semaphore++; },
					(t) =>
					{
						if (m_PocketCardsRoot.IsNotNULL())
							m_PocketCardsRoot.Alpha = EaseFunction.EaseOut.Get(t);
					},
					() =>
					{ semaphore--; },
					ANIM_TIME,
					0.07f + placeDelay
				));	
			}

			
			for (int i = 0; i < m_PocketCards.Count; i++)
			{
				Transform card		= m_PocketCards[i].transform;
				// Each card's laid-out position is the end of its flight.
				Vector2 endPos		= card.localPosition;

				{
					StartCoroutine(Coroutines.Update
					(
						() =>
						{ semaphore++; },
						(t) =>
						{
							// The start point is recomputed every frame from the table centre via
							// the card's own transform.
							Vector2 center = Table.RectInWCS.center;
							card.localPosition = card.localPosition.SetXY(EaseFunction.EaseOut.Get((Vector2)card.InverseTransformPoint(center), endPos, t));
						},
						() =>
						{ semaphore--; },
						0.2f + (m_PocketCards.Count - 1 - i) * 0.125f,
						placeDelay
					));	
				}
				
			}

			while (semaphore > 0) { yield return null; }

			m_PockedCardsAnimated = false;
			// Reapplies the layout rects after the tweens, so cards end exactly on their slots.
			CreatePocketCards();
		}
	}

	private System.Collections.IEnumerator	HidePocketCardsRoutine(bool _Animate)
	{
		while (m_PockedCardsAnimated) { yield return new WaitForEndOfFrame(); }

		// Nothing to hide if pocket cards were never built or are already inactive.
		if (m_PocketCardsRoot.IsNULL() || m_PocketCards.Count <= 0 || m_PocketCardsRoot.gameObject.activeSelf == false) yield break;

		if (_Animate)
		{
			m_PockedCardsAnimated = true;

			int semaphore = 0;

			{
				StartCoroutine(Coroutines.Update
				(
					() =>
					{ semaphore++; },
					(t) =>
					{
						if (m_PocketCardsRoot.IsNotNULL())
							m_PocketCardsRoot.Alpha	= 1f - EaseFunction.EaseOut.Get(t);
					},
					() =>
					{ semaphore--; },
					0.2f
				));	
			}
		
			for (int i = 0; i < m_PocketCards.Count; i++)
			{
				Transform card		= m_PocketCards[i].transform;
				Vector2 startPos		= card.localPosition;
				{
					StartCoroutine(Coroutines.Update
					(
						() =>
						{ semaphore++; },
						(t) =>
						{
							// The target is recomputed each frame as a point at most 150 units
							// from the card's current spot toward the table centre.
							Vector2 endPos = Vector3.MoveTowards(card.localPosition, card.InverseTransformPoint(Table.RectInWCS.center), 150f);
							card.localPosition = card.localPosition
								.SetXY(EaseFunction.EaseOut.Get(startPos, endPos, t));
						},
						() =>
						{ semaphore--; },
						0.8f + i * 0.2f
					));	
				}
			}

			while (semaphore > 0) { yield return null; }
		}
		
		// The non-animated path comes straight here, so hiding without animation is immediate.
		m_PocketCardsRoot.gameObject.SetActive(false);
		m_PockedCardsAnimated = false;
	}

	// NON-PUBLIC METHODS ---------------------------------------
	protected override void				CreatePocketCards	()
	{
		// A new root stays inactive until DealPocketCardsRoutine activates it.
		if (m_PocketCardsRoot.IsNULL())
		{
			m_PocketCardsRoot = UINode.Create(m_ContentNode, "pocket_cards_root", Place.PositionConfig.CardsRect);
			m_PocketCardsRoot.gameObject.SetActive(false);
		}
		else
		{
			m_PocketCardsRoot.Rect = Place.PositionConfig.CardsRect;
		}
		
		// Images are built only once; later calls just refresh their rects, for example after the
		// place's CardsRect changes.
		if (m_PocketCards.Count == 0)
		{
			for (int i = 0; i < CardsNumber; i++)
				m_PocketCards.Add(UIImage.Create(m_PocketCardsRoot, "card_" + i, GetPocketCardRect(i), PocketCardsStyle));
		}
		else
		{
			for (int i = 0; i < m_PocketCards.Count; i++)
				m_PocketCards[i].Rect = GetPocketCardRect(i);
		}
	}
	
	private Rect						GetPocketCardRect			(int _Index)
	{
		UIStyle style = PocketCardsStyle;

		float	totalWidth	= style.SpriteSize.width + POCKET_CARDS_DISTANCE_X * (CardsNumber - 1);
		float	totalHeight	= style.SpriteSize.height;

		// For width w the row spans w + 15. LEFT orientation places card i at -(w + 15)/2 + 5i +
		// 6. Other orientations mirror this from the right edge, so index 0 sits rightmost.
		return new Rect(
			Orientation == PlayerViewOrientation.LEFT ? -totalWidth / 2f + _Index * POCKET_CARDS_DISTANCE_X + 6 : totalWidth / 2f - style.SpriteSize.width - _Index * POCKET_CARDS_DISTANCE_X - 6,
			-totalHeight / 2f,
			style.SpriteSize.width,
			style.SpriteSize.height
		);
	}

	private Vector2						GetFirstCardAboveAvatarPosition(UISize _cardSize)
	{
		Rect rect = m_PlayerCardsRoot.Rect;
		// With four cards at 28-unit spacing the row spans 84 units beyond one card. LEFT starts
		// at xMax - w/2 - 84, MIDDLE at center.x - 42, and RIGHT at xMin + w/2. All start 24 units
		// plus half a card height below yMax.
		switch (Place.CardsOrientation)
		{
			case PlayerViewCardsOrientation.LEFT:
				return new Vector2(rect.xMax - _cardSize.width / 2f - CARDS_DISTANCE_X * (CardsNumber - 1), rect.yMax - _cardSize.height / 2f - 24f);
			case PlayerViewCardsOrientation.MIDDLE:
				return new Vector2(rect.center.x - CARDS_DISTANCE_X / 2f * (CardsNumber - 1), rect.yMax - _cardSize.height / 2f - 24f);
			case PlayerViewCardsOrientation.RIGHT:
				return new Vector2(rect.xMin + _cardSize.width / 2f, rect.yMax - _cardSize.height / 2f - 24f);
		}
		// Any other orientation falls back to the origin.
		return Vector2.zero;
	}

	private Rect						GetCardAboveAvatarRect		(UIStyle _CardStyle, int _Index)
	{
		UISize cardSize = _CardStyle.SpriteSize;
		return new Rect(GetFirstCardAboveAvatarPosition(cardSize) + new Vector2(_Index * CARDS_DISTANCE_X, 0f), cardSize);
	}

	protected override Rect				GetCardRect					(int _Index)
	{
		// Fixed slots for dealt own cards: x = 167, 195, 223, 251 for indices 0 to 3, each 84 by
		// 112.
		return new Rect(167f + _Index * CARDS_DISTANCE_X, 112f, 84f, 112f);
	}

	private void						OnDeletePlayerCardsComplete	()
	{
		// Leaves the root invisible, calls the base hook, and restores the badges; the friend star
		// shows only for friends.
		m_PlayerCardsRoot.Alpha = 0f;
		OnDeletePlayerCards();
		GiftView.gameObject.SetActive(true);
		m_FriendStar.gameObject.SetActive(Player.Info.IsFriend);
		if (m_VipBadge.IsNotNULL()) { m_VipBadge.gameObject.SetActive(true); }
	}

	private void						MoveViewRight				(UIStyle _CardStyle)
	{
		// Start and end positions are captured before the tween. The view then slides right by
		// VIEW_OFFSET_X while each card eases to its above-avatar rect.
		List<Vector2> startCardPositions = new List<Vector2>();
		List<Vector2> finishCardPositions = new List<Vector2>();
		for (int i = 0; i < m_PlayerCards.Count; i++)
		{
			UIPokerCard card = m_PlayerCards[i];
			card.gameObject.SetActive(true);
			startCardPositions.Add(card.transform.localPosition);
			finishCardPositions.Add(GetCardAboveAvatarRect(_CardStyle, i).position);
		}

		float startX = m_PlayerView.transform.localPosition.x;
		float endX = startX + VIEW_OFFSET_X;
		StartCoroutine(Coroutines.Update
		(
			null,
			(t) =>
			{
				m_PlayerView.transform.localPosition = m_PlayerView.transform.localPosition
					.SetX(EaseFunction.Default.Get(startX, endX, t));
				for (int i = 0; i < m_PlayerCards.Count; i++)
					m_PlayerCards[i].transform.localPosition = m_PlayerCards[i].transform.localPosition
						.SetXY(EaseFunction.Default.Get(startCardPositions[i], finishCardPositions[i], t));
			},
			null,
			ANIM_TIME
		));
	}
	
	protected override System.Collections.IEnumerator	DealPlayerCardsCoroutine	(CardInfo[] _Cards, bool _Animate)
	{
		// Waits for an animated removal to finish before reusing the card views.
		while (m_DeletePlayerCardsCoroutine != null) { yield return new WaitForEndOfFrame(); }

		m_PlayerCardsShown = true;
		List<CardInfo> cards = new List<CardInfo>(_Cards);
		if (((OmahaSettings)Settings).EnableCardSorting) { cards.Sort(Utility.CardsSorting); }
		
		for (int i = 0; i < CardsNumber; i++)
		{
			m_PlayerCards[i].gameObject.SetActive(true);
			// If fewer than four cards arrive, the remaining views get a null card.
			m_PlayerCards[i].SetCard(i < cards.Count ? cards[i] : null);
			m_PlayerCards[i].Rect = GetCardRect(i);
		}
		m_PlayerCardsRoot.Alpha = 0f;
		
		if (_Animate)
		{
			// The view shifts left only once. Each card's x eases from 36 units left of its slot
			// back to the slot.
			if (!m_ViewMovedLeft)
			{
				float startX = m_PlayerView.transform.localPosition.x;
				float endX = startX - VIEW_OFFSET_X;
				float[] cardX = new float[m_PlayerCards.Count];
				for (int i = 0; i < m_PlayerCards.Count; i++) { cardX[i] = m_PlayerCards[i].transform.localPosition.x; }
				StartCoroutine(Coroutines.Update
				(
					null,
					(t) =>
					{
						m_PlayerView.transform.localPosition = m_PlayerView.transform.localPosition
							.SetX(EaseFunction.Default.Get(startX, endX, t));
						for (int i = 0; i < m_PlayerCards.Count; i++)
							m_PlayerCards[i].transform.localPosition = m_PlayerCards[i].transform.localPosition
								.SetX(cardX[i] + EaseFunction.Default.Get(-VIEW_OFFSET_X, 0, t));
					},
					null,
					ANIM_TIME
				));
			}

			// The root springs up from 20 units below its place over 0.4 s after a 0.1 s delay,
			// while fading in from 0.07 s.
			float endY = m_PlayerCardsRoot.transform.localPosition.y;
			float startY = endY - 20f;
			{
				StartCoroutine(Coroutines.Update
				(
					() =>
					{ m_PlayerCardsRoot.transform.localPosition = m_PlayerCardsRoot.transform.localPosition.SetY(startY); },
					(t) =>
					{ m_PlayerCardsRoot.transform.localPosition = m_PlayerCardsRoot.transform.localPosition
						.SetY(Utility.EaseOutSpring(startY, endY, t)); },
					null,
					0.4f,
					0.1f
				));	
			}
			{
				StartCoroutine(Coroutines.Update
				(
					() =>
					{ m_PlayerCardsRoot.Alpha = 0f; },
					(t) =>
					{ m_PlayerCardsRoot.Alpha = EaseFunction.Default.Get(t); },
					null,
					ANIM_TIME,
					0.07f
				));	
			}


			for (int i = 0; i < m_PlayerCards.Count; i++)
			{
				Transform		card	= m_PlayerCards[i].transform;
				// Each card rises 200 units; durations grow per index: 0.25, 0.30, 0.35 and 0.40
				// s.
				float			y1		= card.localPosition.y - 200f;
				float			y2		= card.localPosition.y;

				{
					StartCoroutine(Coroutines.Update
					(
						null,
						(t) =>
						{
							card.localPosition = card.localPosition.SetY(EaseFunction.Default.Get(y1, y2, t));
						},
						null,
						0.25f + i * 0.05f
					));	
				}
			}
		}
		else
		{
			if (!m_ViewMovedLeft)
				m_PlayerView.transform.localPosition = m_PlayerView.transform.localPosition - new Vector3(VIEW_OFFSET_X, 0f, 0f);
			m_PlayerCardsRoot.Alpha = 1f;
		}
		
		// Set on both paths, so a later ShowCardsAboveAvatar moves the view back right.
		m_ViewMovedLeft = true;

		m_DealPlayerCardsRoutine = null;
	}
}
