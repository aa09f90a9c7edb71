using System;
using UnityEngine;

/// <summary>
/// Best blackjack hand of a player: the hand's cards in a fan and its total under them, from the
/// player's blackjack statistics; two card backs and "EMPTY" while there is none. Polls the player
/// every frame and rebuilds only when the hand changes.
/// </summary>
public class UIPlayerProfileBlackjackBestHand : UIPlayerProfileCardBestHand
{
	private PlayerInfo m_Player;
	private CardInfo[] m_Cards;

	public static UIPlayerProfileBlackjackBestHand Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _TextHeight, Vector2 _CardSize, float _Radius)
	{
		UIPlayerProfileBlackjackBestHand view = UITools.CreateObject<UIPlayerProfileBlackjackBestHand>(_Group, _ID);
		view.Create(_Rect, _Player, _TextHeight, _CardSize, _Radius);
		return view;
	}

	/// <summary>
	/// The blackjack total of cards: pictures count ten, aces eleven unless that busts the hand,
	/// then one.
	/// </summary>
	public static int HandValue(CardInfo[] _Cards)
	{
		if (_Cards == null)
			return 0;

		int total = 0;
		int softAces = 0;
		foreach (CardInfo card in _Cards)
		{
			if (card == null)
				continue;
			if (card.Value == CardValue.Ace || card.Value == CardValue.One)
			{
				total += 11;
				softAces++;
			}
			else if (card.Value >= CardValue.Ten && card.Value <= CardValue.King)
			{
				total += 10;
			}
			else if (card.Value >= CardValue.Two && card.Value < CardValue.Ten)
			{
				total += (int)card.Value;
			}
		}

		while (total > 21 && softAces > 0)
		{
			total -= 10;
			softAces--;
		}
		return total;
	}

	private void Update()
	{
		if (m_Player == null)
			return;

		CardInfo[] cards = GetBestHand();
		if (!ReferenceEquals(cards, m_Cards))
		{
			m_Cards = cards;
			SetValue(GetValueText(cards));
			SetCards(cards);
		}
	}

	private void Create(Rect _Rect, PlayerInfo _Player, float _TextHeight, Vector2 _CardSize, float _Radius)
	{
		m_Player = _Player;
		m_Cards = GetBestHand();
		base.Create(_Rect, Language.Get("BEST_HAND"), GetValueText(m_Cards), UIRender.GetStyle("profile_best_hand_text_bottom"), _TextHeight, m_Cards, _CardSize, _Radius, 2, CreateCard);
	}

	private UINode CreateCard(UINode _Group, Rect _Rect, CardInfo _Info)
	{
		// A null entry is drawn as a card back.
		return UIImage.Create(_Group, "card", _Rect, _Info != null ? UIRender.GetStyle(_Info.ToString()) : UIRender.GetStyle("Card_back"), false);
	}

	private CardInfo[] GetBestHand()
	{
		BlackjackPlayerStats stats = m_Player.GetStatsByGameID(GameID.BLACKJACK) as BlackjackPlayerStats;
		return stats != null && stats.BestHand != null && stats.BestHand.Length > 0 ? stats.BestHand : null;
	}

	private static string GetValueText(CardInfo[] _Cards)
	{
		return _Cards == null ? Language.Get("EMPTY").ToUpperInvariant() : HandValue(_Cards).ToString();
	}
}
