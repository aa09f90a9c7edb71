/*
 * Shows a fading window of poker hand rankings over an SB poker table and highlights the hand the
 * player currently holds. Instantiate only builds an empty node and subscribes to the table's
 * combination event; the window and its chart are built on the first Show. Show and Close only set
 * a flag or a starting alpha, and Update moves the alpha a step each frame. Once a fade-out
 * reaches zero, Update removes the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogSBPokerCardCombinations : UINode
{
	const float FADE_TIME = 0.3f;
	UIWindowFrame m_Frame;
	SBPoker m_Table;
	UICardCombinations m_Combinations;
	bool m_IsClosing;
	RectOffset m_RectOffset;

	/// <summary>
	/// False during a fade-out even though the window is still on screen.
	/// </summary>
	public bool IsShown
	{
		get { return m_Frame.IsNotNULL() && !m_IsClosing; }
	}

	public static UIDialogSBPokerCardCombinations Instantiate(
		UINode _Group,
		Rect _Rect,
		SBPoker _Table)
	{
		UIDialogSBPokerCardCombinations result = UITools.CreateObject<UIDialogSBPokerCardCombinations>(_Group, "combinations_dialog");
		result.Create(_Rect, _Table);
		return result;
	}

	/// <summary>
	/// On a window that is fading out, this only clears the closing flag, so Update fades it back
	/// in from its current alpha instead of building a second window. Otherwise it builds the
	/// window inset by m_RectOffset, transparent unless _Instant.
	/// </summary>
	public void Show(bool _Instant = false)
	{
		if (m_Frame.IsNotNULL())
		{
			m_IsClosing = false;
		}
		else
		{
			m_Frame = UIWindowFrame.Create(
				this,
				"window_combinations",
				m_RectOffset.Remove(this.RectInLCS),
				(_Frame, _FrameRect) =>
				{
					// Create combinations
					m_Combinations = UICardCombinations.Create(
						_Frame,
						"combinations_content",
						_FrameRect,
						GetCardsCombinations(),
						CreateCard,
						0.74f,
						4f);
					// Applies the hand the table already has, because updates that arrived before
					// this point found m_Combinations null and were dropped.
					OnCombinationUpdated(m_Table.PlayerCombination, m_Table.PlayerCards);
					return m_Combinations.Rect;
				},
				this.OnFrameClosing,
				m_RectOffset,
				false);
			m_Frame.SetAlpha(_Instant ? 1 : 0);
		}
	}

	/// <summary>
	/// A non-instant call only starts the fade-out, and repeated calls during the fade change
	/// nothing. Once alpha is zero, Update calls back here with _Instant true.
	/// </summary>
	public void Close(bool _Instant = false)
	{
		if (m_Frame.IsNotNULL())
		{
			if (_Instant)
			{
				m_Frame.Remove();
				m_IsClosing = false;
			}
			else if (!m_IsClosing)
			{
				m_IsClosing = true;
			}
		}
	}

	/// <summary>
	/// Each frame moves alpha by deltaTime / FADE_TIME, so a full fade takes 0.3 s: at 60 fps a
	/// step is about 0.056, roughly 18 frames from 0 to 1.
	/// </summary>
	private void Update()
	{
		if (m_Frame.IsNULL()) return;

		float alpha = m_Frame.Alpha;
		if (m_IsClosing)
		{
			if (alpha > 0f)
			{
				m_Frame.SetAlpha(Mathf.Clamp01(alpha - Time.deltaTime / FADE_TIME));
			}
			else
			{
				// This runs on the frame after alpha reached zero, so the fully faded frame is
				// drawn once before removal.
				Close(true);
			}
		}
		else
		{
			if (alpha < 1f)
			{
				m_Frame.SetAlpha(Mathf.Clamp01(alpha + Time.deltaTime / FADE_TIME));
			}
		}
	}

	private void Create(
		Rect _Rect,
		SBPoker _Table)
	{
		this.Create(_Rect);
		this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_Table = _Table;

		// The same offset is taken off the node's rect for the frame and also handed to the frame
		// in Show.
		this.m_RectOffset = AppConfig.IS_HD ? new RectOffset(5, 5, 4, 18) : new RectOffset(10, 15, 8, 18);

		if (m_Table.IsNotNULL())
		{
			m_Table.PlayerCombinationUpdated += OnCombinationUpdated;
		}
	}

	/// <summary>
	/// Unsubscribing keeps the table's event from calling into a destroyed node.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();

		if (m_Table.IsNotNULL())
		{
			m_Table.PlayerCombinationUpdated -= OnCombinationUpdated;
		}
	}

	/// <summary>
	/// None clears the player's cards and the highlight. Any other hand gets highlighted, but the
	/// shown cards change only for a non-empty array, so a null or empty array keeps the previous
	/// cards.
	/// </summary>
	private void OnCombinationUpdated(CardCombination _Combination, CardInfo[] _Cards)
	{
		if (m_Combinations.IsNULL()) return;

		if (_Combination == CardCombination.None)
		{
			m_Combinations.ResetCombinationCards();
			m_Combinations.RevertToNormalState();
		}
		else
		{
			if (_Cards != null && _Cards.Length > 0)
			{
				m_Combinations.UpdateCombinationCards(_Combination, new List<CardInfo>(_Cards));
			}
			m_Combinations.HighlightCombination(_Combination);
		}
	}

	/// <summary>
	/// The frame's close button goes through the fading Close instead of removing the frame at
	/// once.
	/// </summary>
	private void OnFrameClosing()
	{
		this.Close();
	}

	private static ICombinationCard CreateCard(
		UINode _Group,
		Rect _Rect,
		CardInfo _CardInfo)
	{
		return UIMaskedCard.Create(_Group, "card", _Rect, _CardInfo, true);
	}

	/// <summary>
	/// Builds a new list on each call. Each index list marks the positions among its five cards
	/// that form the combination; the other cards are kickers.
	/// </summary>
	private static List<CardCombinationInfo> GetCardsCombinations()
	{
		List<CardCombinationInfo> cardsCombinations = new List<CardCombinationInfo>();

		// Five-card hands, strongest first; that order is the order they are displayed.
		cardsCombinations.Add(new CardCombinationInfo(CardCombination.RoyalFlush, new List<CardInfo>
		{
			new CardInfo(CardSuite.Spades, CardValue.Ace),
			new CardInfo(CardSuite.Spades, CardValue.King),
			new CardInfo(CardSuite.Spades, CardValue.Queen),
			new CardInfo(CardSuite.Spades, CardValue.Jack),
			new CardInfo(CardSuite.Spades, CardValue.Ten)
		},
			new List<int> { 0, 1, 2, 3, 4 },
			"POKER_PLAYER_ROYAL_FLUSH"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.StraightFlush, new List<CardInfo>
		{
			new CardInfo(CardSuite.Hearts, CardValue.Nine),
			new CardInfo(CardSuite.Hearts, CardValue.Eight),
			new CardInfo(CardSuite.Hearts, CardValue.Seven),
			new CardInfo(CardSuite.Hearts, CardValue.Six),
			new CardInfo(CardSuite.Hearts, CardValue.Five)
		},
			new List<int> { 0, 1, 2, 3, 4 },
			"POKER_PLAYER_STRAIGHT_FLUSH"));

		// Indices 0 to 3 are the four kings; the four of clubs at index 4 stays outside the
		// combination.
		cardsCombinations.Add(new CardCombinationInfo(CardCombination.FourOfKind, new List<CardInfo>
		{
			new CardInfo(CardSuite.Clubs, CardValue.King),
			new CardInfo(CardSuite.Spades, CardValue.King),
			new CardInfo(CardSuite.Hearts, CardValue.King),
			new CardInfo(CardSuite.Diamonds, CardValue.King),
			new CardInfo(CardSuite.Clubs, CardValue.Four)
		},
			new List<int> { 0, 1, 2, 3 },
			"POKER_PLAYER_FOUR_OF_KIND"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.FullHouse, new List<CardInfo>
		{
			new CardInfo(CardSuite.Clubs, CardValue.Jack),
			new CardInfo(CardSuite.Spades, CardValue.Jack),
			new CardInfo(CardSuite.Hearts, CardValue.Jack),
			new CardInfo(CardSuite.Diamonds, CardValue.Seven),
			new CardInfo(CardSuite.Clubs, CardValue.Seven)
		},
			new List<int> { 0, 1, 2, 3, 4 },
			"POKER_PLAYER_FULL_HOUSE"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.Flush, new List<CardInfo>
		{
			new CardInfo(CardSuite.Diamonds, CardValue.King),
			new CardInfo(CardSuite.Diamonds, CardValue.Ten),
			new CardInfo(CardSuite.Diamonds, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Five),
			new CardInfo(CardSuite.Diamonds, CardValue.Three)
		},
			new List<int> { 0, 1, 2, 3, 4 },
			"POKER_PLAYER_FLUSH"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.Straight, new List<CardInfo>
		{
			new CardInfo(CardSuite.Hearts, CardValue.Ten),
			new CardInfo(CardSuite.Clubs, CardValue.Nine),
			new CardInfo(CardSuite.Spades, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Seven),
			new CardInfo(CardSuite.Hearts, CardValue.Six)
		},
			new List<int> { 0, 1, 2, 3, 4 },
			"POKER_PLAYER_STRAIGHT"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.ThreeOfKind, new List<CardInfo>
		{
			new CardInfo(CardSuite.Clubs, CardValue.Queen),
			new CardInfo(CardSuite.Spades, CardValue.Queen),
			new CardInfo(CardSuite.Hearts, CardValue.Queen),
			new CardInfo(CardSuite.Diamonds, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Two)
		},
			new List<int> { 0, 1, 2 },
			"POKER_PLAYER_THREE_OF_KIND"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.TwoPairs, new List<CardInfo>
		{
			new CardInfo(CardSuite.Clubs, CardValue.Ace),
			new CardInfo(CardSuite.Hearts, CardValue.Ace),
			new CardInfo(CardSuite.Spades, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Eight),
			new CardInfo(CardSuite.Clubs, CardValue.Four)
		},
			new List<int> { 0, 1, 2, 3 },
			"POKER_PLAYER_TWO_PAIRS"));

		cardsCombinations.Add(new CardCombinationInfo(CardCombination.Pair, new List<CardInfo>
		{
			new CardInfo(CardSuite.Spades, CardValue.Ten),
			new CardInfo(CardSuite.Hearts, CardValue.Ten),
			new CardInfo(CardSuite.Clubs, CardValue.King),
			new CardInfo(CardSuite.Diamonds, CardValue.Seven),
			new CardInfo(CardSuite.Spades, CardValue.Three)
		},
			new List<int> { 0, 1 },
			"POKER_PLAYER_PAIR"));

		return cardsCombinations;
	}
}
