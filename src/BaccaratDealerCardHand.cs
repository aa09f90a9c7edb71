/*
 * Tracks the cards dealt onto the dealer's table and moves each one to its slot once the card
 * reports that it has been placed. AddCard stores ordinary cards under a descriptor made of place
 * index and owner, keeps the yellow card separately, and subscribes to the card's OnPlaced event
 * in both cases. OnCardPlaced then looks up the card's slot transform from the place index given
 * to the constructor, or uses the yellow slot, and reparents the card there. ClearCards releases
 * only the stored cards, and UtilizeYellowCard releases the yellow one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaccaratDealerCardHand
{
    public BaccaratDealerCardHand(Transform _CardRoot, Dictionary<int, Transform> _CardPlaces, Transform _YellowCardPlace)
    {
        m_CardRoot = _CardRoot;
        m_CardPlaces = _CardPlaces;
        m_YellowCardPlace = _YellowCardPlace;
    }

    /// <summary>
    /// Set by AddCard for a YELLOW descriptor and cleared only by UtilizeYellowCard, so ClearCards
    /// leaves it in place.
    /// </summary>
    public Card YellowCard { get; private set; }

    /// <summary>
    /// Scans every stored card and returns a new list of those whose descriptor has this owner, in
    /// dictionary enumeration order; the yellow card is never included because it is not kept in
    /// the dictionary.
    /// </summary>
    public List<Card> GetCards(BaccaratCardPlaceInfo.CardOwner _Owner)
    {
        var list = new List<Card>();
        using (Dictionary<CardPlaceDesc, Card>.Enumerator enumerator = m_Cards.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var keyValuePair = enumerator.Current;
                if (keyValuePair.Key.PlaceType == _Owner)
                {
                    list.Add(keyValuePair.Value);
                }
            }
        }
        return list;
    }

    public void AddCard(Card _Card, CardPlaceDesc _PlaceDesc)
    {
        // A descriptor equal in place and owner to one already held is rejected with a warning and
        // the new card gets no subscription; yellow descriptors are never stored, so a second
        // yellow card passes this check and replaces YellowCard.
        if (m_Cards.ContainsKey(_PlaceDesc))
        {
            Print.LogWarning("[BaccaratDealerCardHand] AddCard failed.");
            return;
        }
        if (_PlaceDesc.PlaceType != BaccaratCardPlaceInfo.CardOwner.YELLOW)
        {
            m_Cards.Add(_PlaceDesc, _Card);
        }
        else
        {
            YellowCard = _Card;
        }
        // Positioning waits until the card raises OnPlaced, which lands in OnCardPlaced below.
        _Card.OnPlaced += OnCardPlaced;
    }

    public void ClearCards()
    {
        using (Dictionary<CardPlaceDesc, Card>.Enumerator enumerator = m_Cards.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var keyValuePair = enumerator.Current;
                // Unsubscribing first means a cleared card no longer calls back into this hand
                // when it raises OnPlaced.
                keyValuePair.Value.OnPlaced -= OnCardPlaced;
                keyValuePair.Value.Utilize();
            }
        }
        // The dictionary is emptied only after the loop, since it cannot be changed while it is
        // being enumerated.
        m_Cards.Clear();
    }

    public void UtilizeYellowCard()
    {
        if (YellowCard != null)
        {
            YellowCard.Utilize();
        }
        YellowCard = null;
    }

    /// <summary>
    /// Returns -1 for any card not in the dictionary, which includes the yellow card.
    /// </summary>
    public int GetPlace(Card _Card)
    {
        var cardPlaceDesc = GetCardPlaceDesc(_Card);
        if (cardPlaceDesc != null)
        {
            return cardPlaceDesc.Place;
        }
        return -1;
    }

    private void OnCardPlaced(Card _Card)
    {
        if (_Card == null)
        {
            return;
        }
        Transform cardPlace;
        // The yellow slot is chosen from the card's own suite, not from the descriptor it was
        // added with.
        if (_Card.Info != null && _Card.Info.Suite == CardSuite.Yellow)
        {
            cardPlace = m_YellowCardPlace;
        }
        else
        {
            var cardPlaceDesc = GetCardPlaceDesc(_Card);
            cardPlace = GetCardPlace(cardPlaceDesc.Place);
        }
        _Card.transform.parent = m_CardRoot;
        _Card.transform.position = cardPlace.position;
        _Card.transform.rotation = cardPlace.rotation;
        // Adds a 90-degree turn about the card's own X axis on top of the slot's rotation.
        _Card.transform.rotation *= Quaternion.AngleAxis(90f, Vector3.right);
    }

    /// <summary>
    /// Reverse lookup by value, linear in the number of stored cards; gives the first matching
    /// descriptor or null.
    /// </summary>
    private CardPlaceDesc GetCardPlaceDesc(Card _Card)
    {
        using (Dictionary<CardPlaceDesc, Card>.Enumerator enumerator = m_Cards.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var keyValuePair = enumerator.Current;
                if (keyValuePair.Value == _Card)
                {
                    return keyValuePair.Key;
                }
            }
        }
        return null;
    }

    private Transform GetCardPlace(int _Place)
    {
        // A missing key and a key stored with a null transform are both logged and return null.
        if (!m_CardPlaces.ContainsKey(_Place) || m_CardPlaces[_Place] == null)
        {
            Print.LogError("GetCardPlace is null: " + _Place);
            return null;
        }
        return m_CardPlaces[_Place];
    }

    private readonly Transform m_CardRoot;

    private readonly Transform m_YellowCardPlace;

    private readonly Dictionary<int, Transform> m_CardPlaces;

    /// <summary>
    /// Keyed by descriptor value: a fresh CardPlaceDesc with the same place and owner finds the
    /// same entry through the Equals and GetHashCode overrides below.
    /// </summary>
    private readonly Dictionary<CardPlaceDesc, Card> m_Cards = new Dictionary<CardPlaceDesc, Card>();

    public class CardPlaceDesc
    {
        public CardPlaceDesc(int _Place, BaccaratCardPlaceInfo.CardOwner _PlaceType)
        {
            Place = _Place;
            PlaceType = _PlaceType;
        }

        public int Place { get; private set; }

        public BaccaratCardPlaceInfo.CardOwner PlaceType { get; private set; }

        public override bool Equals(object _Obj)
        {
            var cardPlaceDesc = _Obj as CardPlaceDesc;
            if (cardPlaceDesc == null)
            {
                return false;
            }
            return cardPlaceDesc.Place == Place && cardPlaceDesc.PlaceType == PlaceType;
        }

        public override int GetHashCode()
        {
            // XOR of both fields keeps the hash consistent with Equals, so equal descriptors
            // always land in the same bucket.
            return Place.GetHashCode() ^ PlaceType.GetHashCode();
        }
    }
}
