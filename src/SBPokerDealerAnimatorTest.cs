/*
 * An on-screen test panel drives the poker table's dealer animations by hand. Awake finds the
 * SBPoker table and selects seat 0. OnGUI then draws, on every GUI pass, toggles for seats, Lucky
 * 6 and bet types, plus buttons that deal, store and open cards, pay wins or losses and move the
 * GUI camera. Deal and payout buttons turn the current toggles and amount into request objects and
 * hand them to the table's DealerAnimator. The toggle, bet-type and amount fields keep the panel's
 * state between passes, and the helper controls return their new values each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AvatarType = ChipsSystem.PlayerAvatar;

public class SBPokerDealerAnimatorTest : MonoBehaviour
{
    /// <summary>
    /// Sizes the seat toggle array, so the deal, pay and sit loops over m_PlayersToggle cover seats
    /// 0 to 2.
    /// </summary>
    private const int PLAYERS_COUNT = 3;

    /// <summary>
    /// Found once in Awake; every button reaches the dealer, hands, cells and camera through it.
    /// </summary>
    private SBPoker                 m_Table;
    /// <summary>
    /// One toggle per seat; seat 0 starts selected in Awake.
    /// </summary>
    private bool[]                  m_PlayersToggle = new bool[PLAYERS_COUNT];
    private bool                    m_LuckySix      = true;
    /// <summary>
    /// Starts empty, so no bet cells match a payout until at least one bet type is ticked.
    /// </summary>
    private SBPokerBetType[]        m_SelectedBetTypes = new SBPokerBetType[0];
    /// <summary>
    /// One amount serves both as the win payout per cell and as the lost bet size per cell.
    /// </summary>
    private long                    m_Amount = 100;

    private void Awake()
    {
        m_Table = FindObjectOfType<SBPoker>();
        m_PlayersToggle[0] = true;
    }

    /// <summary>
    /// Used by the Store cards button so the hands hold placed cards with known faces before the
    /// dealer collects them.
    /// </summary>
    private void OpenCards()
    {
        foreach (var hand in m_Table.PlayerCardHands)
        {
            foreach (var card in hand.Cards)
            {
                // Every card is forced to the ace of clubs so the collect animation has face-up
                // cards to show.
                card.Info = new CardInfo(CardSuite.Clubs, CardValue.Ace);
                card.Place();
            }
        }

        foreach (var card in m_Table.DealerCardHand.Cards)
        {
            card.Info = new CardInfo(CardSuite.Clubs, CardValue.Ace);
            card.Place();
        }
    }

    /// <summary>
    /// Controls are laid out in rows by a running y: seat toggles at 70, dealing at 120, card
    /// opening at 180, bet types from 240, payouts at 400, seating at 470.
    /// </summary>
    private void OnGUI()
    {
        for (int i=0; i < m_PlayersToggle.Length; i++)
            m_PlayersToggle[i] = GUI.Toggle(new Rect(10 + i*110, 70, 100, 40), m_PlayersToggle[i], "Player_" + i);

        int y = 120;

        if (GUI.Button(new Rect(10, y, 100, 40), "Deal cards"))
        {
            // Hands are cleared first so a new deal doesn't add to cards left from an earlier one.
            ResetCards();

            DealCards(m_PlayersToggle, m_LuckySix);
        }

        m_LuckySix = GUI.Toggle(new Rect(120, y, 100, 40), m_LuckySix, "Lucky 6");

        if (GUI.Button(new Rect(200, y, 100, 40), "Store cards"))
        {
            OpenCards();

            m_Table.DealerAnimator.ResetCards(m_Table.PlayerCardHands, m_Table.DealerCardHand);
        }

        y += 60;

        // Index i goes 0 to 2 while the button labels read 1 to 3.
        for (int i=0; i<3; i++)
        {
            if (GUI.Button(new Rect(10 + i*110, y, 100, 40), "Open card" + (i+1)))
            {
                // Each button opens one dealer card, always shown as the ace of diamonds.
                m_Table.DealerAnimator.OpenCard(m_Table.DealerCardHand, new CardInfo(CardSuite.Diamonds, CardValue.Ace), i);
            }
        }

        y += 60;

		m_SelectedBetTypes = GetToggle(new Rect(10, y, 100, 40), m_SelectedBetTypes);
		m_Amount = GetLongField(new Rect(120, y, 100, 40), m_Amount);

        y += 160;

        if (GUI.Button(new Rect(10, y, 100, 40), "Pay win"))
        {
            // Each toggled seat is paid on its own, with its own owner and cell list.
            for (int i = 0; i < m_PlayersToggle.Length; i++)
            {
                if (m_PlayersToggle[i])
                {
                    // Payouts run over selected bet cells in reverse order.
                    SBPokerCell[] cells = m_Table.CellsManager.GetPlayerCells(i)
                        .Where(_Cell => m_SelectedBetTypes.Any(_Type => _Cell.Type == _Type))
                        .Reverse()
                        .ToArray();

                    var owner = m_Table.BetsManager.GetPlayer(i);

                    foreach (var cell in cells)
                    {
                        m_Table.DealerAnimator.Payout(owner, new[] { new SBPokerDealerPayoutAction.PayoutInfo(cell, m_Amount) });
                    }

                    // Gathers the owner's chips on each paid cell's main stack, plus each won
                    // stack where the owner has a positive cost, so all of them go back to the
                    // tray together.
                    var stacks = new List<ChipsSystem.StackActionInfo>();

                    foreach (var cell in cells)
                    {
                        stacks.Add(new ChipsSystem.StackActionInfo(cell.ChipStack, cell.ChipStack.GetTotalCostByOwner(owner)));

                        foreach (var wonStack in cell.WonChipStacks)
                        {
                            long stackCost = wonStack.GetTotalCostByOwner(owner);

                            if (stackCost > 0)
                                stacks.Add(new ChipsSystem.StackActionInfo(wonStack, stackCost));
                        }
                    }

	                // Chips move back to the tray only after all dealer payout actions finish; won
	                // stacks are then removed.
	                m_Table.DealerAnimator.WaitForActionsEnds(() =>
	                {
		                owner.MoveStacksToTray(stacks, false, false, null, () =>
		                {
			                foreach (var cell in cells)
				                cell.UtilizeAllWonStacks();
		                });
	                });
                }
            }
        }

        if (GUI.Button(new Rect(120, y, 100, 40), "Pay lose"))
        {
            for (int i = 0; i < m_PlayersToggle.Length; i++)
            {
                if (m_PlayersToggle[i])
                {
                    // Loss payouts keep the cells in their listed order, unlike the reversed order
                    // for wins.
                    var cells = m_Table.CellsManager.GetPlayerCells(i)
                        .Where(_Cell => m_SelectedBetTypes.Contains(_Cell.Type))
                        .ToArray();
                    var bets = cells
                        .Select(_Cell => new ChipsSystem.BetInfo(_Cell, m_Amount))
                        .ToList();

                    AvatarType player = m_Table.BetsManager.GetPlayer(i);

                    // Bets are placed from the tray first so the cells hold chips for the dealer
                    // to take.
                    player.CreateBetsFromTray(bets, false);

                    List<SBPokerDealerPayoutAction.PayoutInfo> payoutInfos = new List<SBPokerDealerPayoutAction.PayoutInfo>();

                    foreach (var cell in cells)
                    {
                        // A payout of zero makes the dealer take the bets as lost.
                        payoutInfos.Add(new SBPokerDealerPayoutAction.PayoutInfo(cell, () => 0));
                    }

                    m_Table.DealerAnimator.Payout(m_Table.BetsManager.GetPlayer(i), payoutInfos.ToArray());
                }
            }
        }

        y += 70;

        if (GUI.Button(new Rect(10, y, 100, 40), "Sit"))
        {
            int place = 0;

            // With several seats toggled, the highest toggled seat is used.
            for (int i = 0; i < m_PlayersToggle.Length; ++i)
                if (m_PlayersToggle[i])
                    place = i;

            m_Table.GUICamera.ShowPlace(place);
        }

        if (GUI.Button(new Rect(120, y, 100, 40), "Stand"))
            m_Table.GUICamera.Spectate();
    }

    /// <summary>
    /// The dealer hand and every player hand are reset with true, the same way for all seats.
    /// </summary>
    private void ResetCards()
    {
        m_Table.DealerCardHand.Reset(true);

        foreach (var hand in m_Table.PlayerCardHands)
            hand.Reset(true);
    }

    private void DealCards(bool[] _PlayersToggle, bool _Lucky6)
    {
        DealCardsInfo dealerCards;
        List<DealCardsInfo> cards = new List<DealCardsInfo>();

        // One entry per toggled seat, in seat order, each sized for three cards.
        for (int i=0; i<_PlayersToggle.Length; i++)
        {
            if (_PlayersToggle[i])
                cards.Add(new DealCardsInfo(m_Table.PlayerCardHands[i], new CardInfo[3]));
        }

        // With Lucky 6 the dealer gets three cards, otherwise two.
        if (_Lucky6)
            dealerCards = new DealCardsInfo(m_Table.DealerCardHand, new CardInfo[3]);
        else
            dealerCards = new DealCardsInfo(m_Table.DealerCardHand, new CardInfo[2]);

        // Wraps each seat's request in a function in the same order as cards, as DealCards takes
        // providers rather than values.
        Func<DealCardsInfo>[] listFunc = new Func<DealCardsInfo>[cards.Count];

        for (int i = 0; i < cards.Count; i++)
        {
            // Copies the loop index so each closure captures its own value rather than the final
            // count.
            int index = i;
            listFunc[i] = () => cards[index];
        }

        m_Table.DealerAnimator.DealCards(listFunc, () => dealerCards, CardSet.CardBackStyle.RED);
    }

	/// <summary>
	/// Returns the field's value for this pass: with 100 shown, typing 1005 yields 1005, while
	/// typing 10a yields 100, and the next pass redraws "100", so invalid edits disappear.
	/// </summary>
	private long GetLongField(Rect _Rect, long _Value)
	{
		string str = _Value.ToString();
		string val = GUI.TextField(_Rect, str);

		// An unchanged text keeps the value; text that isn't a valid long is ignored and the
		// previous value kept.
		if (val.Equals(str))
			return _Value;

		long parsed;
		if (long.TryParse(val, out parsed))
			return parsed;

		return _Value;
	}

	/// <summary>
	/// The selection is rebuilt from scratch each pass, so the result lists ticked types in enum
	/// order, not in the order they were clicked.
	/// </summary>
	private SBPokerBetType[] GetToggle(Rect _Rect, SBPokerBetType[] _Toggle)
	{
		var toggled = new List<SBPokerBetType>();
		// Each enum value gets one row, so the row count grows with the number of bet types.
		var values = Enum.GetValues(typeof(SBPokerBetType));

		for (int i=0; i<values.Length; i++)
		{
			var type = (SBPokerBetType)values.GetValue(i);
			// Toggles are stacked 30 pixels apart, one row per bet type value.
			bool isToggled = GUI.Toggle(new Rect(_Rect.x, _Rect.y + i*30, 100, 30), _Toggle.Contains(type), type.ToString());

            if (isToggled)
                toggled.Add(type);
		}

		return toggled.ToArray();
	}
}
