using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of 3D cards of a table: cards are copies of the scene's card template, handed out with
/// a face and taken back when a hand is collected.
/// </summary>
public class CardStore : MonoBehaviour
{
	[SerializeField] Card m_CardTemplate = null;
	[SerializeField] int m_PrefetchCount = 10;

	private readonly Queue<Card> m_Free = new Queue<Card>();
	private readonly List<Card> m_InUse = new List<Card>();

	public void Init()
	{
		if (m_CardTemplate != null)
			m_CardTemplate.gameObject.SetActive(false);

		while (m_Free.Count < m_PrefetchCount && m_CardTemplate != null)
			m_Free.Enqueue(CreateCard());
	}

	/// <summary>
	/// A card showing _Info (face down when null), on the store's layer.
	/// </summary>
	public Card FetchCard(CardInfo _Info)
	{
		Card card = m_Free.Count > 0 ? m_Free.Dequeue() : CreateCard();
		m_InUse.Add(card);

		card.gameObject.SetActive(true);
		card.gameObject.SetLayer(gameObject.layer, true);
		card.Static = false;
		card.ViewInHand = true;
		card.SetBack(CardSet.CardBackStyle.RED);
		card.Info = _Info;
		return card;
	}

	public void UtilizeCard(Card _Card)
	{
		if (!m_InUse.Remove(_Card))
			return;

		_Card.gameObject.SetActive(false);
		_Card.transform.parent = transform;
		m_Free.Enqueue(_Card);
	}

	/// <summary>
	/// Every card handed out comes back at once.
	/// </summary>
	public void HardReset()
	{
		foreach (Card card in m_InUse.ToArray())
			card.Utilize();
	}

	private Card CreateCard()
	{
		Card card = Instantiate(m_CardTemplate, transform);
		card.name = "Card";
		card.Store = this;
		card.gameObject.SetActive(false);
		return card;
	}
}
