/*
 * Manages the floating value, error and tip balloons over an SBPoker table, building on the base
 * GUIBaloonController that the factory sets up with the table's rect. Each Show method passes
 * AddBaloon a position and a factory lambda that takes an instant flag; the lambda builds the
 * balloon with its appear animation turned off when that flag is true. Error and decision-tip
 * balloons are single slots: making a new one first removes the old one. Confirmed-bet and win
 * balloons are kept in lists. OnBaloonRemoving clears these slots and lists whenever the base
 * removes a balloon, so they only hold live balloons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class GUIBaloonControllerSBPoker : GUIBaloonController {

    /// <summary>
    /// Confirmed-bet balloons made by ShowConfirmedBetBaloon; the ResetConfirmedBetsBaloons
    /// overloads remove only balloons in this list.
    /// </summary>
    readonly List<GUIInfoBaloon> m_ConfirmedBetBaloons = new List<GUIInfoBaloon>();
    readonly List<GUIStackValueBaloonTCPoker> m_WinStackBaloons = new List<GUIStackValueBaloonTCPoker>();
    /// <summary>
    /// Lifts every stack and tip balloon 0.05 units above its anchor so it sits clear of the chips.
    /// </summary>
    readonly Vector3 m_StackBaloonOffset = Vector3.up * 0.05f;

    SBPoker m_Table;
    GUIInfoBaloon m_ErrorBaloon;
    GUIPlayBaloonTCPoker m_DecisionTipBaloon;

    public GUIBaloonControllerSBPoker() {}
	
    /// <summary>
    /// Creates the controller object under the table and binds it to the table; use this instead of
    /// the public constructor, because Create sets m_Table, which the balloon factories rely on.
    /// </summary>
    public static GUIBaloonControllerSBPoker Instatiate(SBPoker _Table) {
        GUIBaloonControllerSBPoker instance = UITools.CreateObject<GUIBaloonControllerSBPoker>(_Table, "GUIInfoControllerTCPoker");
        instance.Create(_Table);
        return instance;
    }

    void Create(SBPoker _Table) {
        m_Table = _Table;
        base.Create(_Table.RectInLCS);
    }

    public event Action OnDecisionTipShown;

    public void ShowErrorBaloon(Vector3 _Pos, Vector3 _Offset, string _Error) {
        AddBaloon(_Pos, (_Instant) => CreateErrorBaloon(_Pos, _Offset, _Error, _Instant)); 
    }

    public void ShowWinStackValueBaloon(ChipsSystem.ChipStack _Stack, long _Amount) {
        // Anchors at the top chip when the stack has chips and at the stack base when it is empty.
        // This same point is the lookup key, so a later call for the same stack finds this
        // balloon.
        Vector3 pos = _Stack.Count > 0 ? _Stack.ChipPosition(_Stack.Count - 1) : _Stack.Position;
        GUIInfoBaloon baloon = FindBaloon(pos);
        // When a stack value balloon already sits at the anchor, only its text changes, so
        // repeated wins on one stack reuse one balloon. A balloon of another type at that point
        // falls through and a new one is added.
        if (baloon.IsNotNULL()) {
            GUIStackValueBaloonTCPoker stackBaloon = baloon as GUIStackValueBaloonTCPoker;
            if (stackBaloon.IsNotNULL()) {
                stackBaloon.UpdateText(Utility.ToDisplayCurrencyString(_Amount));
                return;
            }
        }

        AddBaloon(pos, (_Instant) => {
            GUIStackValueBaloonTCPoker stackBaloon = GUIStackValueBaloonTCPoker.Instantiate(
                this, 
                "baloon",
                RectInLCS,
                pos + m_StackBaloonOffset,
                Utility.ToDisplayCurrencyString(_Amount),
                GUIStackValueBaloonTCPoker.BaloonStyle.YELLOW_SMALL,
                m_Table.GUICamera,
                true,
                -1,
                !_Instant,
                0.8f,
                false,
                true
            );

            m_WinStackBaloons.Add(stackBaloon);

            return stackBaloon;
        });
    }

    public void ResetWinStackValueBaloons(float _FadeTime) {
        // Loops over a copy because OnBaloonRemoving takes entries out of m_WinStackBaloons, and
        // that list must not change while it is being looped over.
        List<GUIStackValueBaloonTCPoker> baloons = new List<GUIStackValueBaloonTCPoker>(m_WinStackBaloons);
        foreach (GUIStackValueBaloonTCPoker baloon in baloons)
            baloon.Disappear(_FadeTime);
    }

    public void ShowConfirmedBetsBaloons(IEnumerable<SBPokerCell> _Cells, SBPokerBetSet _Bets, bool _IsAccount) {
        // Sorts the cells from farthest to nearest to the camera before adding them, so nearer
        // balloons are added later. Cells whose bet amount is zero or less get no balloon.
        List<SBPokerCell> cells = OrderElementsByDistance(_Cells, _C => _C.Position).ToList();
        foreach (SBPokerCell cell in cells) {
            long amount = _Bets.GetBetAmount(cell.Type);
            if (amount > 0)
                ShowConfirmedBetBaloon(cell, amount, _IsAccount);
        }
    }

    public void ShowDecisionTipBaloon(Vector3 _Pos) {
        // The tip balloon replaces any earlier tip at once, and OnDecisionTipShown fires each time
        // a new tip balloon is built.
        AddBaloon(_Pos, (_Instant) => {
            if (m_DecisionTipBaloon.IsNotNULL())
                RemoveBaloon(m_DecisionTipBaloon, true);
            
            m_DecisionTipBaloon = GUIPlayBaloonTCPoker.Instantiate(
                this,
                "baloon",
                RectInLCS,
                _Pos + m_StackBaloonOffset,
                Language.Get("SBPOKER_BET_TIP"),
                m_Table.GUICamera,
                !_Instant
            );

            if (OnDecisionTipShown != null)
                OnDecisionTipShown();

            return m_DecisionTipBaloon;
        });
    }

    public void HideDecisionTipBaloon() {
        if (m_DecisionTipBaloon.IsNotNULL())
            m_DecisionTipBaloon.Disappear();
    }

    public void ResetConfirmedBetsBaloons(bool _Instant = false) {
		RemoveBaloons(_Baloon => m_ConfirmedBetBaloons.Contains(_Baloon), _Instant);
    }

    public void ResetConfirmedBetsBaloons(List<SBPokerCell> _Cells, bool _Instant) {
        if (_Cells == null)
            return;

        // Finds balloons by each cell's ChipStack.Position, which is the same key
        // ShowConfirmedBetBaloon registers under. Cells that have no balloon are dropped, and a
        // null list does nothing.
        List<GUIInfoBaloon> cellsBaloons = _Cells.Select(_Cell => FindBaloon(_Cell.ChipStack.Position)).Where(_B => _B.IsNotNULL()).ToList();

		RemoveBaloons(_Baloon => m_ConfirmedBetBaloons.Contains(_Baloon) && cellsBaloons.Contains(_Baloon), _Instant);
    }

    /// <summary>
    /// Runs for every balloon the base removes and clears whichever slot or list points at it, so
    /// later Show and Reset calls never touch a removed balloon.
    /// </summary>
    protected override void OnBaloonRemoving(Vector3 _Pos, GUIInfoBaloon _Baloon) {
        if (m_ErrorBaloon.IsEqual(_Baloon))
            m_ErrorBaloon = null;

        if (m_DecisionTipBaloon.IsEqual(_Baloon))
            m_DecisionTipBaloon = null;

        if (m_ConfirmedBetBaloons.Contains(_Baloon))
            m_ConfirmedBetBaloons.Remove(_Baloon);

        GUIStackValueBaloonTCPoker winStackBaloon = _Baloon as GUIStackValueBaloonTCPoker;
        if (winStackBaloon.IsNotNULL() && m_WinStackBaloons.Contains(winStackBaloon))
            m_WinStackBaloons.Remove(winStackBaloon);

        base.OnBaloonRemoving(_Pos, _Baloon);
    }

    IEnumerable<T> OrderElementsByDistance<T>(IEnumerable<T> _Source, Func<T, Vector3> _GetPosition) {
        // Squared distance keeps the same order as true distance without taking a square root;
        // OrderByDescending puts the farthest element first.
        return _Source.OrderByDescending(_Item => Vector3.SqrMagnitude(m_Table.GUICamera.transform.position - _GetPosition(_Item)));
    }

    GUIInfoBaloon CreateErrorBaloon(Vector3 _Pos, Vector3 _Offset, string _Error, bool _Instant) {
        if (m_ErrorBaloon.IsNotNULL())
            RemoveBaloon(m_ErrorBaloon, true);

        m_ErrorBaloon = GUIErrorBaloonTCPoker.Instantiate(this, "baloon", RectInLCS, _Pos + _Offset, _Error, m_Table.GUICamera, !_Instant);
        return m_ErrorBaloon;
    }

    void ShowConfirmedBetBaloon(SBPokerCell _Cell, long _Amount, bool _IsAccount) {
        ChipsSystem.ChipStack stack = _Cell.ChipStack;
        Vector3 pos = stack.Position;
        // The balloon stays registered at the stack base but is drawn at the top chip: the offset
        // is top chip position minus base, or zero for an empty stack.
        Vector3 offset = stack.Count > 0 ? stack.ChipPosition(stack.Count - 1) - stack.Position : Vector3.zero;

        bool isRight = IsCellBaloonRight(_Cell);

        AddBaloon(pos, (_Instant) => {
            GUIStackValueBaloonTCPoker stackBaloon = GUIStackValueBaloonTCPoker.Instantiate(
                this, 
                "baloon",
                RectInLCS,
                pos + offset + m_StackBaloonOffset,
                Utility.ToDisplayCurrencyString(_Amount),
                _IsAccount ? GUIStackValueBaloonTCPoker.BaloonStyle.YELLOW : GUIStackValueBaloonTCPoker.BaloonStyle.BLUE,
                m_Table.GUICamera,
                isRight,
                -1,
                !_Instant,
                1f,
                false,
                true
            );

            m_ConfirmedBetBaloons.Add(stackBaloon);

            return stackBaloon;
        });
    }

    /// <summary>
    /// Chooses which side the bet balloon's tail points to, from the local account's seat and the
    /// cell's seat. With no seated local player, placeIndex is -1 and the default branch applies.
    /// For example, with seat 1, an ANT cell at place 2 gives true and one at place 0 gives false.
    /// With seat 2, LUCKY3 and FIRST cells always give false. Bet types not listed give false.
    /// </summary>
    bool IsCellBaloonRight(SBPokerCell _Cell) {
        if (_Cell == null)
            return false;

        PlayerManualSBPoker player = m_Table.GetPlayerByID<PlayerManualSBPoker>(Account.instance.ID);
        int placeIndex = player == null ? -1 : player.PlaceIndex;

        switch (_Cell.Type) {
            case SBPokerBetType.ANT:
            case SBPokerBetType.LUCKY6:
            case SBPokerBetType.SECOND: {
                switch (placeIndex) {
                    case 0: return _Cell.Place == 0 || _Cell.Place == 1 || _Cell.Place == 2;
                    case 1: return _Cell.Place == 1 || _Cell.Place == 2;
                    case 2: return _Cell.Place == 2;

                    default: return _Cell.Place == 0 || _Cell.Place == 1;
                }
            }

            case SBPokerBetType.LUCKY3:
            case SBPokerBetType.FIRST: {
                switch (placeIndex) {
                    case 0: return _Cell.Place == 1 || _Cell.Place == 2;
                    case 1: return _Cell.Place == 2;
                    case 2: return false;

                    default: return _Cell.Place == 0;
                }
            }
        }

        return false;
    }
}
