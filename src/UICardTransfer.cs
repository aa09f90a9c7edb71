/*
 * Runs a full-screen card-swap overlay for a poker table. Show borrows the table's common cards,
 * their combination label and the private cards from their own parents, moves them into this
 * overlay's groups, and animates them into centered rows while the screen dims. One Phase value
 * from 0 to 1 drives every animation: the first 60% moves the common cards and the label, and the
 * last 40% moves the private cards and fades in the tip text and timer. Tapping a private card
 * selects it and sends a transfer request. ReceiveCard then plays the swap, writes the new card,
 * and Hide returns every node to its original parent. Toggle captures the source and target
 * layouts before ToggleRoutine reparents anything, and running coroutines are stopped whenever a
 * new transition or selection starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICardTransfer : UINode
{
	/// <summary>
	/// Seconds for a full open or close. ToggleRoutine advances its 0-to-1 clock by deltaTime
	/// divided by this value.
	/// </summary>
	private const float TOGGLE_DURATION = 0.8f;

	/// <summary>
	/// Final scale of the common and private cards when the overlay is fully open. AnimateCards
	/// lerps each card from scale 1 to these values.
	/// </summary>
	private const float COMMON_CARDS_SCALE = 1.0f;
	private const float PRIVATE_CARDS_SCALE = 1.2f;

	private PokerBase m_Table = null;

	/// <summary>
	/// Transition progress: 0 when hidden and 1 when fully open. It is written through Phase so the
	/// clamp and all animations run, except in ReceiveCard, which sets the field directly.
	/// </summary>
	private float m_Phase = 0.0f;

	/// <summary>
	/// m_Toggle is the requested state. m_Toggling is true while ToggleRoutine runs; during that
	/// time it blocks selecting, receiving and recomputing layouts.
	/// </summary>
	private bool m_Toggle = false;
	private bool m_Toggling = false;

	/// <summary>
	/// Index into m_PrivateCards of the chosen card, or -1 when none is chosen. It is reset by Show
	/// and cleared once the received card is written.
	/// </summary>
	private int m_SelectedCard = -1;

	private UINode m_Root = null;
	private UINode m_Overlay = null;

	private List<UIPokerCard> m_CommonCards = null;
	private UINode m_CommonCardsRoot = null;
	/// <summary>
	/// Per-card parents, local positions and z rotations captured on open. They are used to animate
	/// back and to reparent on close.
	/// </summary>
	private UINode[] m_CommonCardsOrigins = null;
	private Vector2[] m_CommonCardsSourcePositions = null;
	private Vector2[] m_CommonCardsTargetPositions = null;
	private float[] m_CommonCardsRotations = null;

	private List<UIPokerCard> m_PrivateCards = null;
	private UIAnimator m_PrivateCardsRoot = null;
	private UINode[] m_PrivateCardsOrigins = null;
	private Vector2[] m_PrivateCardsSourcePositions = null;
	private Vector2[] m_PrivateCardsTargetPositions = null;
	private float[] m_PrivateCardsRotations = null;

	/// <summary>
	/// Seconds allowed for choosing, and the table-clock time at which Show was called. Update
	/// turns these into the timer bar.
	/// </summary>
	private float m_Time = 0.0f;
	private float m_StartTime = 0.0f;

	private UIText m_Label = null;
	private UIProgressBar m_Timer = null;

	private UINode m_CombinationLabel = null;
	private UINode m_CombinationLabelRoot = null;
	private Vector2 m_CombinationLabelSourcePosition = Vector2.zero;
	private Vector2 m_CombinationLabelTargetPosition = Vector2.zero;

	/// <summary>
	/// Creates the overlay under _Group, sized to the camera viewport, and builds all child nodes.
	/// _CommonCards and _CombinationLabel are existing table nodes that are borrowed while the
	/// overlay is open.
	/// </summary>
	public static UICardTransfer Create(UINode _Group, string _ID, PokerBase _Table, List<UIPokerCard> _CommonCards, UINode _CombinationLabel)
	{
		var cardTransfer = UITools.CreateObject<UICardTransfer>(_Group, _ID);

		cardTransfer.Create(UICamera.viewPort, _Table, _CommonCards, _CombinationLabel);

		return cardTransfer;
	}

	/// <summary>
	/// True while open, and also while still closing until Phase reaches zero.
	/// </summary>
	public bool Active
	{
		get
		{
			return m_Toggle || m_Phase > float.Epsilon;
		}
	}

	private float Phase
	{
		get
		{
			return m_Phase;
		}

		set
		{
			// The clamp keeps Phase within [0,1] even if the easing overshoots. Each set re-lays
			// out the overlay, the label and both card rows.
			m_Phase = Mathf.Clamp01(value);

			AnimateOverlay();
			AnimateCombinationLabel();
			AnimateCommonCards();
			AnimatePrivateCards();
		}
	}

	public void Show(List<UIPokerCard> _PrivateCards, long _Time)
	{
		// Ignored unless the private card list matches the table's private card count, because the
		// layout arrays were sized from that count in Create.
		if (ExtensionUINode.IsNULL(m_Table) || _PrivateCards == null || _PrivateCards.Count != m_Table.PrivateCardsCount)
		{
			return;
		}

		m_Time = _Time;

		m_PrivateCards = _PrivateCards;

		m_StartTime = m_Table.TimeProvider.Time;

		m_SelectedCard = -1;

		if (ExtensionUINode.IsNotNULL(m_Label))
		{
			m_Label.Text = Language.Get("PARTY_SWAP_SELECT_TIP");
		}

		Toggle(true);
	}

	/// <summary>
	/// If a card is selected, closing is deferred. Input is turned off and ReceiveCard is played
	/// with the card the slot already holds; its final callback calls Hide again after clearing the
	/// selection. Otherwise every private card is reset and the overlay closes after _Delay
	/// seconds.
	/// </summary>
	public void Hide(float _Delay = 0.0f)
	{
		if (m_PrivateCards != null && m_PrivateCards.Count > 0)
		{
			if (m_SelectedCard >= 0 && m_SelectedCard < m_PrivateCards.Count)
			{
				if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
				{
					m_PrivateCardsRoot.IgnoreEvents = true;
				}

				UIPokerCard card = m_PrivateCards[m_SelectedCard];

				if (ExtensionUINode.IsNotNULL(card))
				{
					ReceiveCard(card.Card);
				}

				return;
			}
			else
			{
				foreach (var card in m_PrivateCards)
				{
					if (ExtensionUINode.IsNotNULL(card))
					{
						card.ResetCard();
					}
				}
			}
		}

		Toggle(false, _Delay);
	}

	/// <summary>
	/// Accepts one selection per Show, and none during a transition. The table's combination
	/// highlight is reset and locked until ReceiveCard finishes. StopAllCoroutines ends the pulse
	/// loop so it cannot interrupt the select animation. Position 0 plays the left animation; any
	/// other position plays the right one.
	/// </summary>
	public void SelectCard(int _Position)
	{
		if (m_Toggling || m_SelectedCard >= 0)
		{
			return;
		}

		if (ExtensionUINode.IsNotNULL(m_Table))
		{
			m_Table.ResetCardCombination();
			m_Table.LockCardCombination(true);
		}

		StopAllCoroutines();

		m_SelectedCard = Mathf.Clamp(_Position, 0, m_PrivateCards.Count);

		if (ExtensionUINode.IsNotNULL(m_Label))
		{
			m_Label.Text = Language.Get("PARTY_SWAP_WAIT_TIP");
		}

		if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
		{
			m_PrivateCardsRoot.IgnoreEvents = true;

			m_PrivateCardsRoot.PlayQueued(m_SelectedCard == 0 ? UIRender.GetAnimation("party_swap_select_left_card") : UIRender.GetAnimation("party_swap_select_right_card"));
		}
	}

	/// <summary>
	/// Queues the receive animation with two callbacks. The first writes _Card into the selected
	/// slot and clears the selection. The second rotates the private cards by one place, so slot i
	/// takes the card from slot i+1, wrapping around; with two cards this swaps them. It then
	/// unlocks the combination, snaps the cards to the fully open layout and closes after one
	/// second.
	/// </summary>
	public void ReceiveCard(CardInfo _Card)
	{
		if (m_Toggling || m_PrivateCards == null || ExtensionUINode.IsNULL(m_PrivateCardsRoot))
		{
			return;
		}

		m_PrivateCardsRoot.PlayQueued(m_SelectedCard == 0 ? UIRender.GetAnimation("party_swap_receive_left_card") : UIRender.GetAnimation("party_swap_receive_right_card"), delegate ()
		{
			if (m_PrivateCards != null && m_SelectedCard >= 0 && m_SelectedCard < m_PrivateCards.Count)
			{
				UIPokerCard card = m_PrivateCards[m_SelectedCard];

				if (ExtensionUINode.IsNotNULL(card))
				{
					card.SetCard(_Card);
				}

				m_SelectedCard = -1;
			}
		}, delegate ()
		{
			if (m_PrivateCards != null)
			{
				CardInfo[] cards = new CardInfo[m_PrivateCards.Count];

				for (int i = 0; i < cards.Length; ++i)
				{
					cards[i] = m_PrivateCards[i].Card;
				}

				for (int i = 0; i < cards.Length; ++i)
				{
					m_PrivateCards[i].SetCard(cards[(i + 1) % cards.Length]);
				}
			}

			if (ExtensionUINode.IsNotNULL(m_Table))
			{
				m_Table.LockCardCombination(false);
			}

			// Set on the field rather than through Phase, so only the card rows are re-laid out
			// and the overlay and label are left untouched.
			m_Phase = 1.0f;

			AnimateCommonCards();
			AnimatePrivateCards();

			Hide(1.0f);
		});
	}

	private void Create(Rect _Rect, PokerBase _Table, List<UIPokerCard> _CommonCards, UINode _CombinationLabel)
	{
		m_Table = _Table;

		// Shifts the rect back by half its size so it is centered on the given origin.
		Create(new Rect(_Rect.x - _Rect.width / 2, _Rect.y - _Rect.height / 2, _Rect.width, _Rect.height));

		m_Root = UINode.Create(this, "root", RectInLCS, false);

		// Stays hidden until ToggleRoutine opens it.
		m_Root.gameObject.SetActive(false);

		m_Overlay = UIImage.Create(m_Root, "overlay", UICamera.ScreenRectOffset.Add(m_Root.RectInLCS), UIRender.GetStyle("white_pattern"), false);
		// Starts clear; AnimateOverlay raises its alpha to at most 0.75 as Phase grows.
		m_Overlay.Color = Color.clear;

		int commonCount = m_Table.CommonCardsCount;
		float commonScale = 112.0f;

		m_CommonCards = _CommonCards;
		m_CommonCardsOrigins = new UINode[commonCount];
		m_CommonCardsSourcePositions = new Vector2[commonCount];
		m_CommonCardsTargetPositions = new Vector2[commonCount];
		m_CommonCardsRotations = new float[commonCount];

		m_CommonCardsRoot = UINode.Create(m_Root, "common_cards", new Rect(0, m_Root.RectInLCS.height / 2 - commonScale - 75, m_Root.RectInLCS.width, commonScale), false);

		int privateCount = m_Table.PrivateCardsCount;
		float privateScale = 237.6f;

		m_PrivateCardsOrigins = new UINode[privateCount];
		m_PrivateCardsSourcePositions = new Vector2[privateCount];
		m_PrivateCardsTargetPositions = new Vector2[privateCount];
		m_PrivateCardsRotations = new float[privateCount];

		// A row two cards wide, centered horizontally. Its input stays off until the open
		// transition ends.
		m_PrivateCardsRoot = UIAnimator.Create(m_Root, "private_cards", new Rect((m_Root.RectInLCS.width - privateScale) / 2, m_Root.RectInLCS.height / 2 + 60, privateScale, 112.0f * PRIVATE_CARDS_SCALE));
		m_PrivateCardsRoot.IgnoreEvents = true;

		for (int i = 0; i < privateCount; ++i)
		{
			// Copied so each button's closure keeps its own index instead of the shared loop
			// variable.
			int position = i;

			// Buttons sit 114 units apart, and each is the size of a scaled card (100.8 by 134.4).
			// A tap selects locally, then sends the request.
			UIButton.Create(m_PrivateCardsRoot, "select", new Rect(114 * i, 0, 84.0f * PRIVATE_CARDS_SCALE, 112.0f * PRIVATE_CARDS_SCALE), string.Empty, UIStyle.none, delegate ()
			{
				SelectCard(position);
				SelectCardRequest();
			});
		}

		m_CombinationLabel = _CombinationLabel;
		// The label's own parent is remembered so SwitchGroup can return the label to it on close.
		m_CombinationLabelRoot = _CombinationLabel.Parent;

		m_Label = UIText.Create(m_Root, "label", new Rect(0, m_Root.RectInLCS.center.y - 30, m_Root.RectInLCS.width, 60), string.Empty, UIRender.GetStyle("party_swap_tip_label"));

		// Gradient keys map the remaining progress to a colour: green when full, yellow at half,
		// red when empty.
		m_Timer = UIGradientProgressBar.Create(
			m_Root, 
			"progress", 
			new Rect(m_Root.Rect.center.x - 60, m_Root.Rect.center.y + 30, 120, 8), 
			0.0f, 
			UIRender.GetStyle("party_swap_timer"), 
			null, 
			new Dictionary<float, Color>{ { 1.0f, new Color32(0, 255, 0, 255) }, { 0.5f, new Color32(255, 255, 0, 255) }, { 0.0f, new Color32(255, 0, 0, 255) } }
		);
	}

	/// <summary>
	/// A null argument flips the current state, and an unchanged state does nothing. Layouts are
	/// captured only when opening from rest. If the overlay is reopened while still closing, the
	/// positions from the first open are kept instead of reading the half-moved cards.
	/// </summary>
	private void Toggle(bool? _Toggle = null, float _Delay = -1)
	{
		bool toggle = _Toggle.HasValue ? _Toggle.Value : !m_Toggle;

		if (toggle != m_Toggle)
		{
			m_Toggle = toggle;

			if (!m_Toggling && m_Toggle)
			{
				CalcCardsSourceState(m_CommonCards, m_CommonCardsRoot, m_CommonCardsOrigins, m_CommonCardsSourcePositions, m_CommonCardsRotations);
				CalcCardsSourceState(m_PrivateCards, m_PrivateCardsRoot, m_PrivateCardsOrigins, m_PrivateCardsSourcePositions, m_PrivateCardsRotations);

				CalcCardsTargetState(m_CommonCards, COMMON_CARDS_SCALE, COMMON_CARDS_SCALE, m_CommonCardsRoot, m_CommonCardsTargetPositions);
				// Private card spacing is multiplied by the root's world x scale.
				CalcCardsTargetState(m_PrivateCards, PRIVATE_CARDS_SCALE, PRIVATE_CARDS_SCALE * m_PrivateCardsRoot.transform.lossyScale.x * 30, m_PrivateCardsRoot, m_PrivateCardsTargetPositions);

				CalcCombinationLabelState();
			}

			// Stops any running transition or pulse and clears queued animations. The new
			// transition then starts from the current Phase.
			StopAllCoroutines();

			if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
			{
				m_PrivateCardsRoot.ClearQueue();
			}

			StartCoroutine(ToggleRoutine(_Delay));
		}
	}

	/// <summary>
	/// While the overlay is open, counts the timer bar down on the table clock. For example, m_Time
	/// 10 with 4 s elapsed gives progress 0.6. Once the time is used up, input on the private cards
	/// is turned off.
	/// </summary>
	private void Update()
	{
		if (ExtensionUINode.IsNULL(m_Timer) || ExtensionUINode.IsNULL(m_Root) || !m_Root.gameObject.activeInHierarchy)
		{
			return;
		}

		float elapsed = m_Table.TimeProvider.Time - m_StartTime;

		if (elapsed <= m_Time)
		{
			m_Timer.Progress = 1.0f - elapsed / m_Time;
		}
		else if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
		{
			m_PrivateCardsRoot.IgnoreEvents = true;
		}
	}

	/// <summary>
	/// Sends the chosen index for this table. The reply handler only checks that the same index
	/// comes back, and errors or cancellation are logged.
	/// </summary>
	private void SelectCardRequest()
	{
		if (ExtensionUINode.IsNULL(m_Table) || m_Table.TableInfo == null)
		{
			return;
		}

		GameClient.instance.Send(new Network.Packets.PokerCardTransfer(m_Table.TableInfo.ID, m_SelectedCard, (_SelectedCard) =>
		{
			if (ExtensionUINode.IsNULL(this))
			{
				return;
			}

			if (_SelectedCard != m_SelectedCard)
			{
				Debug.LogError("Wrong card position.");
			}
		}, (_Error) =>
		{
			Debug.LogError("Card swap failed. Error: " + _Error);
		}, () =>
		{
			Debug.LogError("Card swap cancel.");
		}));
	}

	/// <summary>
	/// Counts cards that are not null and are active themselves. The result is used only to center
	/// the target row.
	/// </summary>
	private int CalcCardsCount(List<UIPokerCard> _Cards)
	{
		if (_Cards == null || _Cards.Count == 0)
		{
			return 0;
		}

		int count = 0;

		foreach (var card in _Cards)
		{
			if (ExtensionUINode.IsNotNULL(card) && card.IsActiveSelf)
			{
				++count;
			}
		}

		return count;
	}

	/// <summary>
	/// The source is the label's current point in the common row's local space. The target centers
	/// the label horizontally at the row's height plus the label's own height plus 20.
	/// </summary>
	private void CalcCombinationLabelState()
	{
		float width = m_CombinationLabel.RectInLCS.width;
		float height = m_CombinationLabel.RectInLCS.height;

		float x = (m_CommonCardsRoot.RectInLCS.width - width) / 2;
		float y = m_CommonCardsRoot.RectInLCS.height + height + 20;

		m_CombinationLabelSourcePosition = m_CommonCardsRoot.transform.InverseTransformPoint(m_CombinationLabel.transform.position);
		m_CombinationLabelTargetPosition = new Vector2(x, y);
	}

	/// <summary>
	/// For each non-null card, records its parent, its position in _Group's local space and its
	/// world z rotation. Slots for null cards keep their old values.
	/// </summary>
	private void CalcCardsSourceState(List<UIPokerCard> _Cards, UINode _Group, UINode[] _Roots, Vector2[] _Positions, float[] _Rotations)
	{
		for (int i = 0; i < _Cards.Count; ++i)
		{
			UIPokerCard card = _Cards[i];

			if (ExtensionUINode.IsNULL(card))
			{
				continue;
			}

			_Roots[i] = card.Parent;
			_Positions[i] = _Group.transform.InverseTransformPoint(card.transform.position);
			_Rotations[i] = card.transform.eulerAngles.z;
		}
	}

	/// <summary>
	/// Lays the cards out in a row centered in _Group. Example: five common cards at scale 1 with
	/// spacing 1 give a step of 85, and x starts at (W - 340) / 2, so the card centers span 340
	/// units around W / 2. x advances for every non-null card, while count includes only active
	/// ones.
	/// </summary>
	private void CalcCardsTargetState(List<UIPokerCard> _Cards, float _Scale, float _Spacing, UINode _Group, Vector2[] _Positions)
	{
		int count = CalcCardsCount(_Cards);

		if (count == 0)
		{
			return;
		}

		UIPokerCard temp = _Cards[0];

		float cardWidth = 84.0f * _Scale;
		float cardStep = cardWidth + _Spacing;

		float x = (_Group.RectInLCS.width + _Spacing - cardStep * count + cardWidth) / 2;
		float y = _Group.RectInLCS.height / 2;

		for (int i = 0; i < _Cards.Count; ++i)
		{
			UIPokerCard card = _Cards[i];

			if (ExtensionUINode.IsNULL(card))
			{
				continue;
			}

			_Positions[i] = new Vector2(x, y);

			x += cardStep;
		}
	}

	/// <summary>
	/// Opening reparents the borrowed nodes into the overlay before animating; closing animates
	/// first and reparents them back only at the end. Phase eases from its current value, so an
	/// interrupted transition continues from where it stopped.
	/// </summary>
	private IEnumerator ToggleRoutine(float _Delay)
	{
		m_Toggling = true;

		if (_Delay > 0)
		{
			yield return new WaitForSeconds(_Delay);
		}

		if (m_Toggle)
		{
			m_Root.gameObject.SetActive(true);

			SwitchGroup(m_CommonCards, m_CommonCardsOrigins, m_CommonCardsRoot, true);
			SwitchGroup(m_PrivateCards, m_PrivateCardsOrigins, m_PrivateCardsRoot, true);
			SwitchGroup(m_CombinationLabel, m_CombinationLabelRoot, m_CommonCardsRoot, true);
		}
		else if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
		{
			m_PrivateCardsRoot.IgnoreEvents = true;
		}

		float source = Phase;
		float target = m_Toggle ? 1 : 0;

		float time = 0;

		while (time < 1.0f)
		{
			Phase = EaseFunction.EaseOut.Get(source, target, time);

			time += Time.deltaTime / TOGGLE_DURATION;

			yield return null;
		}

		// Snaps to the exact end value, because the loop exits holding the last eased value from
		// before time reached 1.
		Phase = target;

		if (m_Toggle)
		{
			if (ExtensionUINode.IsNotNULL(m_PrivateCardsRoot))
			{
				// After opening, input is enabled only if the table is present and is not a
				// replay.
				m_PrivateCardsRoot.IgnoreEvents = ExtensionUINode.IsNULL(m_Table) || m_Table.Replay;
			}

			StartCoroutine(PulseRoutine());
		}
		else
		{
			SwitchGroup(m_CommonCards, m_CommonCardsOrigins, m_CommonCardsRoot, false);
			SwitchGroup(m_PrivateCards, m_PrivateCardsOrigins, m_PrivateCardsRoot, false);
			SwitchGroup(m_CombinationLabel, m_CombinationLabelRoot, m_CommonCardsRoot, false);

			m_Root.gameObject.SetActive(false);
		}

		m_Toggling = false;
	}

	/// <summary>
	/// After half a second, alternately plays the left and right pulse clips, waiting each clip's
	/// length between them. It runs until StopAllCoroutines is called in Toggle or SelectCard.
	/// </summary>
	private IEnumerator PulseRoutine()
	{
		if (ExtensionUINode.IsNULL(m_PrivateCardsRoot))
		{
			yield break;
		}

		UIAnimationClip pulseLeft = UIRender.GetAnimation("party_swap_pulse_left_card");
		UIAnimationClip pulseRight = UIRender.GetAnimation("party_swap_pulse_right_card");

		if (pulseLeft == null && pulseRight == null)
		{
			yield break;
		}

		yield return new WaitForSeconds(0.5f);

		while (true)
		{
			m_PrivateCardsRoot.Play(pulseLeft);

			if (pulseLeft != null)
			{
				yield return new WaitForSeconds(pulseLeft.Lenght);
			}

			m_PrivateCardsRoot.Play(pulseRight);

			if (pulseRight != null)
			{
				yield return new WaitForSeconds(pulseRight.Lenght);
			}
		}
	}

	private void SwitchGroup(List<UIPokerCard> _Cards, UINode[] _Source, UINode _Target, bool _Forward)
	{
		// Reads _Source at every index of _Cards, so _Source must be at least as long as the list.
		for (int i = 0; i < _Cards.Count; ++i)
		{
			SwitchGroup(_Cards[i], _Source[i], _Target, _Forward);
		}
	}

	/// <summary>
	/// Moves _Node under the overlay group when going forward, or back to its saved parent
	/// otherwise. Its world position is converted into the new parent's space first so it does not
	/// jump. With no parent to move to, the node is only unlinked.
	/// </summary>
	private void SwitchGroup(UINode _Node, UINode _Source, UINode _Target, bool _Forward)
	{
		if (ExtensionUINode.IsNULL(_Node))
		{
			return;
		}

		UINode target = _Forward ? _Target : _Source;

		if (ExtensionUINode.IsNULL(target))
		{
			if (ExtensionUINode.IsNotNULL(_Node.Parent))
			{
				_Node.Parent.UnlinkChild(_Node);
			}

			return;
		}

		Vector2 pos = target.transform.InverseTransformPoint(_Node.transform.position);

		target.LinkChild(_Node);
		_Node.Offset = pos;
	}

	/// <summary>
	/// Maps Phase into a sub-range without clamping the upper end. Phase 1 over (0, 0.6) gives
	/// about 1.67, which Unity's Lerp clamps to 1. Phase 0.3 gives 0.5 over (0, 0.6) and 0 over
	/// (0.6, 1).
	/// </summary>
	private float GetProgress(float _Min, float _Max)
	{
		return Mathf.Max(0, Phase - _Min) / (_Max - _Min);
	}

	private void AnimateOverlay()
	{
		m_Overlay.Alpha = Mathf.Lerp(0.0f, 0.75f, Phase);

		float label = GetProgress(0.6f, 1.0f);

		m_Label.Alpha = label;
		m_Timer.Alpha = label;
	}

	private void AnimateCombinationLabel()
	{
		if (ExtensionUINode.IsNULL(m_CombinationLabel))
		{
			return;
		}

		Vector2 source = m_CombinationLabelSourcePosition;
		Vector2 target = m_CombinationLabelTargetPosition;

		m_CombinationLabel.Offset = Vector2.Lerp(source, target, GetProgress(0.0f, 0.6f));
	}

	private void AnimateCommonCards()
	{
		AnimateCards(m_CommonCards, m_CommonCardsSourcePositions, m_CommonCardsTargetPositions, m_CommonCardsRotations, COMMON_CARDS_SCALE, GetProgress(0.0f, 0.6f));
	}

	private void AnimatePrivateCards()
	{
		AnimateCards(m_PrivateCards, m_PrivateCardsSourcePositions, m_PrivateCardsTargetPositions, m_PrivateCardsRotations, PRIVATE_CARDS_SCALE, GetProgress(0.6f, 1.0f));
	}

	/// <summary>
	/// Each card moves from its saved position to its row slot, turns from its saved z angle to
	/// upright, and scales from 1 to _Scale. count is the shortest of the inputs, so indexing stays
	/// within every array.
	/// </summary>
	private void AnimateCards(List<UIPokerCard> _Cards, Vector2[] _SourcePositions, Vector2[] _TargetPositions, float[] _Rotations, float _Scale, float _Progress)
	{
		if (_Cards == null || _SourcePositions == null || _TargetPositions == null || _Rotations == null)
		{
			return;
		}

		int count = Mathf.Min(new int[] { _Cards.Count, _SourcePositions.Length, _TargetPositions.Length, _Rotations.Length });

		for (int i = 0; i < count; ++i)
		{
			UIPokerCard card = _Cards[i];

			if (ExtensionUINode.IsNULL(card))
			{
				continue;
			}

			Vector2 sourcePosition = _SourcePositions[i];
			Vector2 targetPosition = _TargetPositions[i];

			Quaternion sourceRotation = Quaternion.Euler(0, 0, _Rotations[i]);
			Quaternion targetRotation = Quaternion.identity;

			Vector3 sourceScale = Vector3.one;
			Vector3 targetScale = new Vector3(_Scale, _Scale, 1);

			card.Offset = Vector2.Lerp(sourcePosition, targetPosition, _Progress);
			card.transform.rotation = Quaternion.Lerp(sourceRotation, targetRotation, _Progress);
			card.transform.localScale = Vector3.Lerp(sourceScale, targetScale, _Progress);
		}
	}
}
