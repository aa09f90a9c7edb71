/*
 * Manages one seat's cards in the scene. It maps each Card to a slot index, and it moves a card
 * onto its open or closed slot transform when the card reports that it has been placed. It also
 * colours one frame renderer per slot to highlight the hand. Init must run first, because it
 * supplies the slot transforms and frame renderers that the slot indices point into. Frame colour
 * changes run through a single coroutine that is stopped before a new one starts. LateUpdate keeps
 * visible frames following their cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerCardHand : MonoBehaviour
{
	/// <summary>
	/// Maps each card to its slot index, which selects entries in the open and closed position
	/// arrays and in the frame renderers.
	/// </summary>
	readonly Dictionary<Card, int> m_Cards = new Dictionary<Card, int>();

	static readonly Color GOLD_CARD_FRAME_COLOR = new Color32(255, 170, 0, 255);
	static readonly Color CARD_FRAME_COLOR = new Color32(14, 68, 100, 255);

	/// <summary>
	/// The frame fade in progress, if any. It is stopped before another fade starts so two fades
	/// never write colours at once.
	/// </summary>
	Coroutine m_UpdateFrameCoroutine;
	MeshRenderer[] m_FrameRenderers;

	Transform[] m_OpenCardsPos;
	Transform[] m_ClosedCardsPos;

	// == // ViewProperties

	public int Place { get; private set; }

	public IEnumerable<Card> Cards
	{
		get
		{
			return m_Cards.Keys;
		}
	}

	public int CardsCount
	{
		get
		{
			return m_Cards.Count;
		}
	}

	public bool Opened
	{
		get
		{
			// A hand counts as opened when every card has info. An empty hand also counts as
			// opened, since All is true on an empty sequence.
			return Cards.All(_Card => _Card != null && _Card.Info != null);
		}
	}

	// == // Initialization

	public void Init(int _Place,
					 MeshRenderer[] _FrameRenderers,
					 Transform[] _OpenCardsPos,
					 Transform[] _ClosedCardsPos)
	{
		m_FrameRenderers = _FrameRenderers;
		m_OpenCardsPos = _OpenCardsPos;
		m_ClosedCardsPos = _ClosedCardsPos;
		Place = _Place;

		// Clears every frame renderer, not just those of held cards, so a reused hand starts with
		// no frames shown.
		ClearCardFrames();
	}

	// == // Public Mutators

	public void AddCard(Card _Card, int _Index)
	{
		// Dictionary.Add throws if the card is already in the hand. The subscription lets the card
		// be positioned by OnCardPlaced.
		m_Cards.Add(_Card, _Index);
		_Card.OnPlaced += OnCardPlaced;
	}

	public Card GetCard(int _Index)
	{
		// Linear scan that returns the first card at that slot, or null if the slot is empty.
		foreach(var cardPair in m_Cards)
		{
			if(cardPair.Value == _Index)
				return cardPair.Key;
		}

		return null;
	}

	public int GetCardIndex(Card _Card)
	{
		if(!m_Cards.ContainsKey(_Card))
			return -1;
		else
			return m_Cards[_Card];
	}

	/// <summary>
	/// During animation recommended to set _Duration to animDuration/2
	/// </summary>
	public void HighlightCards(CardInfo[] _Cards, float _Duration = 0.0f)
	{
		if(_Cards == null)
			return;

		foreach(var card in Cards)
		{
			// Cards whose info appears in the list are highlighted, and all others lose their
			// highlight.
			card.SetHighlight(
				_Cards.Contains(card.Info),
				_Duration);
		}
	}

	public void ShadeCards(CardInfo[] _Cards, float _Duration = 0.0f)
	{
		if(_Cards == null)
			return;

		foreach(var card in Cards)
		{
			// Shading is the inverse of highlighting: cards not in the list are shaded, and listed
			// cards are unshaded.
			card.SetShadow(
				!_Cards.Contains(card.Info),
				_Duration);
		}
	}

	public void SetHighlightHand(bool _Highlight, float _Duration = 0.0f, bool _Gold = false)
	{
		// Turning the highlight off uses fully transparent, which SetCardFramesColor treats as a
		// signal to disable the renderers.
		Color targetColor = _Highlight ?
							_Gold ? GOLD_CARD_FRAME_COLOR : CARD_FRAME_COLOR
							: Color.clear;

		UpdateCardFramesColor(
			targetColor,
			_Duration);
	}

	public void ResetShade(float _Duration = 0.0f)
	{
		foreach(var card in Cards)
		{
			if(card != null)
				card.SetShadow(false, _Duration);
		}
	}

	public void ResetHighlight(float _Duration = 0.0f)
	{
		foreach(var card in Cards)
		{
			if(card != null)
				card.SetHighlight(false, _Duration);
		}
	}

	public void ResetView(float _Duration = 0.0f)
	{
		ResetShade(_Duration);
		ResetHighlight(_Duration);
		SetHighlightHand(false, _Duration);
	}

	public void Reset(bool _UtilizeCards = true)
	{
		ClearCardFrames();
		// ResetView sets the frames with zero duration, which also stops any running fade before
		// the cards are released.
		ResetView();

		foreach(var kvp in m_Cards)
		{
			// Null keys are skipped, which covers destroyed Unity objects that compare equal to
			// null.
			if(kvp.Key == null)
				continue;

			kvp.Key.OnPlaced -= OnCardPlaced;
			if(_UtilizeCards)
				kvp.Key.Utilize();
		}

		m_Cards.Clear();
	}

	public Vector3 GetBaloonPosition(CardInfo[] _Cards)
	{
		if(CardsCount < 1)
		{
			Print.LogError("[PlayerCardHand] GetBaloonPosition failed: hand has no cards.");
			return Vector3.zero;
		}

		// Starts at slot 0, so if no card matches, the card in slot 0 is used. Matches in slots 0
		// and 2 give slot 2.
		int rightMostIndex = 0;
		foreach(var card in Cards)
		{
			if(_Cards.Contains(card.Info))
			{
				int cardIndex = GetCardIndex(card);
				if(cardIndex > rightMostIndex)
					rightMostIndex = cardIndex;
			}
		}

		// Calls the private overload with _Right left false, so the non-right offset is always
		// used here.
		return GetBaloonPosition(GetCard(rightMostIndex));
	}

	// == // Animations

	private void UpdateCardFramesColor(Color _Color, float _Duration)
	{
		if(m_UpdateFrameCoroutine != null)
			StopCoroutine(m_UpdateFrameCoroutine);

		// Negative durations are clamped to 0, and the colour is then applied at once without a
		// coroutine.
		_Duration = Mathf.Max(_Duration, 0);
		if(Mathf.Approximately(_Duration, 0.0f))
			SetCardFramesColor(_Color);
		else
		{
			Color colorFrom = GetCardFramesColor();
			// When fading in from transparent, the fade starts from the target colour at zero
			// alpha, so only opacity changes. Likewise, fading out keeps the current colour and
			// lowers only its alpha.
			if(Mathf.Approximately(colorFrom.a, 0.0f))
			{
				colorFrom = _Color;
				colorFrom.a = 0.0f;
			}
			if(Mathf.Approximately(_Color.a, 0.0f))
			{
				_Color = colorFrom;
				_Color.a = 0.0f;
			}
			m_UpdateFrameCoroutine = StartCoroutine(Coroutines.Update(
				(_Phase) =>
				{
					// The phase is eased with EaseOutQuad and used as the lerp factor between the
					// start and target colours.
					SetCardFramesColor(
						Color.Lerp(
						colorFrom,
						_Color,
						EaseFunction.EaseOutQuad.Get(_Phase)));
				},
				_Duration));
		}
	}

	// == // SERVICE \\ == //

	// == // Card Places

	/// <summary>
	/// To work with Card Hand Transform use GetCardPlace
	/// </summary>
	public Vector3 GetCardPosition(int _Index, bool _Open)
	{
		return GetCardPlace(_Index, _Open).position;
	}

	private Transform GetCardPlace(int _Index, bool _Open)
	{
		// The index is not range-checked, so it must fall within the slot arrays that Init
		// supplied.
		return _Open ? m_OpenCardsPos[_Index] : m_ClosedCardsPos[_Index];
	}

	public Transform GetCardPlace(Card _Card)
	{
		if(_Card == null || !m_Cards.ContainsKey(_Card))
			return null;

		// A card with info is treated as face up and uses the open slot; a card without info uses
		// the closed slot.
		var open = _Card.Info != null;
		return GetCardPlace(m_Cards[_Card], open);
	}

	// == // CardFrames

	private void SetCardFramesColor(Color _Color)
	{
		if(m_FrameRenderers != null)
		{
			foreach(var kvp in m_Cards)
			{
				// Only frames at slots that hold cards change. A renderer is enabled only when the
				// alpha is not zero.
				m_FrameRenderers[kvp.Value].material.color = _Color;
				m_FrameRenderers[kvp.Value].enabled = !Mathf.Approximately(_Color.a, 0.0f);
			}
		}
	}

	private Color GetCardFramesColor()
	{
		var emptyColor = Color.clear;

		if(m_Cards.Count == 0 || m_FrameRenderers == null)
			return emptyColor;

		// The colour of the first card's frame stands for the whole hand, since SetCardFramesColor
		// gives every held slot the same colour.
		return m_FrameRenderers[m_Cards.First().Value].material.color;
	}

	private void ClearCardFrames()
	{
		if(m_FrameRenderers != null)
		{
			foreach(var renderer in m_FrameRenderers)
			{
				renderer.material.color = Color.clear;
				renderer.enabled = false;
			}
		}
	}

	// == // Position Cards from external events

	private void OnCardPlaced(Card _Card)
	{
		if(!m_Cards.ContainsKey(_Card))
			return;

		var open = _Card.Info != null;
		var transform = GetCardPlace(m_Cards[_Card], open);

		_Card.transform.position = transform.position;
		_Card.transform.rotation = transform.rotation;
		// Face-down cards take the closed slot's rotation, flipped 180 degrees about the x axis.
		if(!open)
			_Card.transform.rotation *= Quaternion.AngleAxis(180, Vector3.right);
	}

	// == // Baloon Position

	private Vector3 GetBaloonPosition(Card _Card, bool _Right = false)
	{
		if(_Card == null)
		{
			Print.LogError("[PlayerCardHand] GetBaloonPosition failed: _Card is null.");
			return Vector3.zero;
		}

		Vector3 ofset;
		var indent = .0819180f;
		if(_Right)
			ofset = _Card.transform.rotation * new Vector3(-0.27306f + indent, 0, -0.365f + indent);
		else
			ofset = _Card.transform.rotation * new Vector3(0.27306f - indent, 0, -0.365f + indent);

		// The offset is rotated by the card's rotation, so the balloon keeps the same place
		// relative to the card however the card is turned.
		return _Card.transform.position + ofset;
	}

	void LateUpdate()
	{
		if(m_FrameRenderers == null)
		{
			return;
		}

		foreach(var kvp in m_Cards)
		{
			// Slots outside the renderer array are skipped here, and so are hidden frames.
			if(kvp.Value < 0 || kvp.Value > m_FrameRenderers.Length - 1)
			{
				continue;
			}

			if(!m_FrameRenderers[kvp.Value].enabled)
			{
				continue;
			}

			// Runs after Update, so visible frames follow cards that move or animate during the
			// frame.
			m_FrameRenderers[kvp.Value].transform.position = kvp.Key.transform.position;
		}
	}
}
