/*
 * Manages the per-seat overlay labels on the blackjack table: one bet-amount label per hand, one
 * insurance label per seat, and the insurance and next-round balloons, plus the glow on a seat's
 * betting zone. Labels live under a shared stack_values node created in Create, which must run
 * before any Show call. ShowStackValue compares the shown labels with the player's current hands
 * through CurrStackValueIsValid and rebuilds them only on a mismatch.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBlackjackMiscellaneous : UINode {
    private Blackjack m_Bj;
    private UINode m_stackValuesNode;
    private UINode m_HandInfoNode;
    private UINode m_HandInfoNodeTop;
    /// <summary>
    /// Indexed by seat index, then by hand number, to the label showing that hand's bet.
    /// </summary>
    private Dictionary<int, Dictionary<int, GUIStackValue>> m_StackValues = new Dictionary<int, Dictionary<int, GUIStackValue>>();

    private GUIInsuranceLabel m_InsuranceLabel;
    private GameObject m_Glow;
    /// <summary>
    /// At most one insurance label per seat. The entry removes itself when the label is removed.
    /// </summary>
    private Dictionary<int, GUIStackValue> m_InsuranceValues = new Dictionary<int, GUIStackValue>();
    private GUINextRoundLabel m_NextRoundLabel;

    public static GUIBlackjackMiscellaneous Instantiate(Blackjack _Blackjack) {
        GUIBlackjackMiscellaneous data = UITools.CreateObject<GUIBlackjackMiscellaneous>(_Blackjack, "misc");
        data.Create(_Blackjack);
        return data;
    }

    public UINode HandInfoRoot { get { return m_HandInfoNode; } }
    public UINode HandInfoRootTop { get { return m_HandInfoNodeTop; } }

    public void RemoveNextRoundLabel() {
       if (m_NextRoundLabel.IsNotNULL())
            m_NextRoundLabel.Disappear();
    }

    public void ShowWaitForNextRoundBaloon() {
        if (m_NextRoundLabel.IsNotNULL())
            m_NextRoundLabel.Remove();
        // Any existing label is removed immediately rather than faded out, so a new one never
        // overlaps it.
        m_NextRoundLabel = GUINextRoundLabel.Instantiate(this, "next_round", m_Bj);
    }

    public void ShowGlow(int _Place) {
        // The first child of the seat's bets zone is treated as the glow object. Only the last one
        // shown is kept, so HideGlow hides just that one.
        m_Glow = m_Bj.TableSetup.PlayerPlaces[_Place].BetsZone.GetChild(0).gameObject;
        m_Glow.SetActive(true);
        m_Glow.GetComponent<Animation>().Play("Glow_Place_Bet_off", PlayMode.StopAll);
    }

    public void HideGlow() {
        if (m_Glow != null)
            m_Glow.SetActive(false);
    }

    public void RemoveStackValue(PlayerBlackjack _Player, bool _Instant) {
        if (_Player == null)
            return;

        if (m_StackValues.ContainsKey(_Player.PlaceIndex)) {
            foreach (GUIStackValue sv in m_StackValues[_Player.PlaceIndex].Values) {
                if (sv.IsNotNULL()) {
                    // Labels fade out unless an instant removal is asked for. In both cases the
                    // seat entry is dropped at once.
                    if (!_Instant)
                        sv.Disappear();
                    else {
                        sv.Remove();
                    }
                }
            }
            m_StackValues.Remove(_Player.PlaceIndex);
        }
    }

    public void ShowMakeBetBaloon(bool _Show) {

    }

    public void ShowStackValue(PlayerBlackjack _Player, bool _Temporary = false) {
        if (_Player == null)
            return;

        if (CurrStackValueIsValid(_Player))
            return;

        // Old labels fade while new ones are created. A hand whose top chip is missing or still in
        // store gets no label, so the count check in CurrStackValueIsValid fails and the next call
        // rebuilds.
        RemoveStackValue(_Player, false);
        foreach (BlackjackHandInfo handInfo in _Player.BjInfo.Hands) {
            if (!m_StackValues.ContainsKey(_Player.PlaceIndex)) {
                m_StackValues.Add(_Player.PlaceIndex, new Dictionary<int, GUIStackValue>());
            }
            Chip c = m_Bj.DealerAnimator.GetTopChip(_Player, handInfo.Number);
            if (c == null || c.InStore)
                continue;
            GUIStackValue sv = GUIStackValue.Instantiate(m_stackValuesNode, "stack_" + _Player.PlaceIndex + "_" + handInfo.Number, m_stackValuesNode.RectInLCS, handInfo.Amount, _Player, handInfo.Number, m_Bj, true, _Temporary, false);
            m_StackValues[_Player.PlaceIndex][handInfo.Number] = sv;
        }
    }

    public void ShowInsuranceValue(PlayerBlackjack _Player) {
        if (_Player == null)
            return;

        if (m_InsuranceValues.ContainsKey(_Player.PlaceIndex) && m_InsuranceValues[_Player.PlaceIndex].IsNotNULL())
            return;

        if (_Player.BjInfo.Hands == null || _Player.BjInfo.Hands.Length == 0)
            return;
        // Insurance is read only from the first hand.
        BlackjackHandInfo handInfo = _Player.BjInfo.Hands[0];
        if (handInfo.Insurance <= 0)
            return;
        Chip c = m_Bj.DealerAnimator.GetTopChipInsurance(_Player, handInfo.Number);
        if (c == null || c.InStore)
            return;

        GUIStackValue sv = GUIStackValue.Instantiate(m_stackValuesNode, "stack_insurance_" + _Player.PlaceIndex, m_stackValuesNode.RectInLCS, handInfo.Insurance, _Player, handInfo.Number, m_Bj, true, true, true);
        m_InsuranceValues[_Player.PlaceIndex] = sv;
        // Clears the seat entry when the label goes away, so a later call can show a new one.
        sv.OnRemove += (UINode obj) => {
            if (_Player != null) {
                m_InsuranceValues.Remove(_Player.PlaceIndex);
            }
        };
    }

    public void ShowInsurranceBalloon() {
        if (m_InsuranceLabel.IsNULL())
            m_InsuranceLabel = GUIInsuranceLabel.Instantiate(this, "insurance_label", m_Bj);
    }

    public void RemoveInsuranceBalloon() {
        if (m_InsuranceLabel.IsNotNULL()) {
            m_InsuranceLabel.Disappear();
        }
    }

    private bool CurrStackValueIsValid(PlayerBlackjack _Player) {
        // A player not in the game always counts as stale, which forces a rebuild.
        if (_Player == null || !_Player.InGame())
            return false;

        // With no bet at all, an empty or absent label set is already correct. If labels still
        // exist, the full comparison below runs.
        if (_Player.GetTotalBetForAllHands() == 0.0) {
            if (!m_StackValues.ContainsKey(_Player.PlaceIndex) || m_StackValues[_Player.PlaceIndex] == null || m_StackValues[_Player.PlaceIndex].Count == 0)
                return true;
        }

        if (!m_StackValues.ContainsKey(_Player.PlaceIndex))
            return false;

        var stackValues = m_StackValues[_Player.PlaceIndex];

        // Needs exactly one label per hand, each matching the hand's amount within 0.01. Worked:
        // amount 25 against a shown value of 25.005 passes; against 24.9 it fails.
        if (_Player.BjInfo.Hands.Length != stackValues.Count)
            return false;

        foreach (BlackjackHandInfo handInfo in _Player.BjInfo.Hands) {
            var found = false;

            foreach (var pair in stackValues) {
                if (pair.Value.IsNULL())
                    return false;

                if (pair.Key == handInfo.Number) {
                    if (System.Math.Abs(handInfo.Amount - pair.Value.CurrValue) > 0.01)
                        return false;
                    else
                        found = true;
                }
            }

            if (!found)
                return false;
        }

        return true;
    }

    private void Create(Blackjack _Blackjack) {
        Create(_Blackjack.RectInLCS);
        m_Bj = _Blackjack;

        m_HandInfoNode = UINode.Create(this, "hand_info", RectInLCS);
        m_HandInfoNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_HandInfoNodeTop = UINode.Create(this, "hand_info", RectInLCS);

        m_stackValuesNode = UINode.Create(this, "stack_values", RectInLCS);
    }
}
