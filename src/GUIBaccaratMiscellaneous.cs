/*
 * Holds the table overlay layers for hand info, per-player bet and win amount labels, and the bet
 * error balloon. Instantiate creates the object and then calls Create, which builds four child
 * nodes that share this node's rectangle. Bet and win labels are tracked in two maps keyed by the
 * player's place index and then by bet cell, so each place has at most one label per cell in each
 * map. ShowStackValue rebuilds a player's bet labels only when the ones shown no longer match the
 * player's bets, and only one error balloon exists at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIBaccaratMiscellaneous : UINode
{
    #region Fields
    private UINode m_HandInfoNode;
    private UINode m_StackValuesPlayerNode;
    private UINode m_StackValuesHostsNode;
    private UINode m_HintBalloonNode;

    private Baccarat m_Bcc;

    private GUIBetErrorBalloon m_BetErrorBalloon;

    /// <summary>
    /// Maps place index to cell to the bet amount label shown there; a place's entry is dropped as
    /// soon as its labels are removed or told to disappear.
    /// </summary>
    private readonly Dictionary<Int32, Dictionary<BccCellType, GUIBetStackValueBaccarat>> m_BetStackValues =
        new Dictionary<Int32, Dictionary<BccCellType, GUIBetStackValueBaccarat>>();

    private readonly Dictionary<Int32, Dictionary<BccCellType, GUIWinStackValueBaccarat>> m_WinStackValues =
        new Dictionary<Int32, Dictionary<BccCellType, GUIWinStackValueBaccarat>>();
    #endregion

    #region Init
    public static GUIBaccaratMiscellaneous Instantiate(Baccarat _Bcc)
    {
        // Create must follow object creation, because it builds the child nodes that every other
        // method uses.
        GUIBaccaratMiscellaneous result = UITools.CreateObject<GUIBaccaratMiscellaneous>(_Bcc, "misc");
        result.Create(_Bcc);
        return result;
    }

    public UINode HandInfoRoot { get { return m_HandInfoNode; } }

    private void Create(Baccarat _Bcc)
    {
        // The base node is sized first, so RectInLCS below already holds the table's rectangle.
        Create(_Bcc.RectInLCS);

        m_Bcc = _Bcc;
        m_HandInfoNode = Create(this, "hand_info", RectInLCS, false);
        m_HandInfoNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_StackValuesPlayerNode = Create(this, "stack_values", RectInLCS, false);
        m_StackValuesHostsNode = Create(this, "stack_values_hosts", RectInLCS, false);
        m_HintBalloonNode = Create(this, "error_messages", RectInLCS, false);
    }
    #endregion

    #region StackValues
    public void ShowWinStackValue(PlayerBaccarat _Player, BccCellType _CellType, double _Amount)
    {
        if (_Player == null)
            return;

        // Clears any earlier win label for this cell so the new one replaces it.
        RemoveWinStackValue(_Player, _CellType);

        if (!m_WinStackValues.ContainsKey(_Player.PlaceIndex))
            m_WinStackValues.Add(_Player.PlaceIndex, new Dictionary<BccCellType, GUIWinStackValueBaccarat>());

        // Win labels always go under the player layer, whatever kind of player this is.
        GUIWinStackValueBaccarat winStack = GUIWinStackValueBaccarat.Instantiate(m_StackValuesPlayerNode, "stack_" + _Player.PlaceIndex,
            m_StackValuesPlayerNode.RectInLCS, _Amount, _Player, _CellType, m_Bcc, true, true);

        m_WinStackValues[_Player.PlaceIndex][_CellType] = winStack;
    }

    public void ShowStackValue(PlayerBaccarat _Player)
    {
        if (_Player == null)
            return;

        // Skips the rebuild when every bet already has a label showing the same amount.
        if (CurrStackValueIsValid(_Player))
            return;
        
        // Old labels are removed at once rather than faded, since new ones take their place in the
        // same call.
        RemoveStackValue(_Player, true);

        // A new bet display clears any error balloon that is showing.
        if (m_BetErrorBalloon.IsNotNULL())
            m_BetErrorBalloon.Remove();

        List<BaccaratBetInfo> infos = new List<BaccaratBetInfo>(_Player.BccInfo.Bets);
        // Sorting a copy leaves the player's own bet list order untouched; cells farther from the
        // camera come first.
        infos.Sort(StacksOrderComparison(_Player));
        // Account players' labels go to the hosts layer, and all others go to the player layer.
        UINode parentNode = _Player.Info.IsAccount ? m_StackValuesHostsNode : m_StackValuesPlayerNode;

        foreach (BaccaratBetInfo info in infos)
        {
            // Amounts under one cent get no label.
            if (Math.Abs(info.Amount) < .01)
                continue;

            if (!m_BetStackValues.ContainsKey(_Player.PlaceIndex))
                m_BetStackValues.Add(_Player.PlaceIndex, new Dictionary<BccCellType, GUIBetStackValueBaccarat>());

            GUIBetStackValueBaccarat betStack = GUIBetStackValueBaccarat.Instantiate(parentNode, "stack_" + _Player.PlaceIndex,
                parentNode.RectInLCS, info.Amount, _Player, info.CellType, m_Bcc, true, false);

            m_BetStackValues[_Player.PlaceIndex][info.CellType] = betStack;
        }
    }

    public void RemoveWinStackValues(PlayerBaccarat _Player)
    {
        // No labels are stored for this place, so there is nothing to remove.
        if (!m_WinStackValues.ContainsKey(_Player.PlaceIndex))
            return;

        foreach (GUIWinStackValueBaccarat stack in m_WinStackValues[_Player.PlaceIndex].Values)
        {
            if (stack.IsNotNULL())
                stack.Remove();
        }

        m_WinStackValues.Remove(_Player.PlaceIndex);
    }

    private void RemoveWinStackValue(PlayerBase _Player, BccCellType _CellType)
    {
        if (!m_WinStackValues.ContainsKey(_Player.PlaceIndex))
            return;

        if (m_WinStackValues[_Player.PlaceIndex].ContainsKey(_CellType))
        {
            GUIWinStackValueBaccarat node = m_WinStackValues[_Player.PlaceIndex][_CellType];

            if (node.IsNotNULL())
                node.Remove();

            m_WinStackValues[_Player.PlaceIndex].Remove(_CellType);
        }
    }

    public void RemoveStackValue(PlayerBaccarat _Player, Boolean _Instant)
    {
        if (_Player == null)
            return;

        if (m_BetStackValues.ContainsKey(_Player.PlaceIndex))
        {
            foreach (GUIBetStackValueBaccarat stack in m_BetStackValues[_Player.PlaceIndex].Values)
            {
                if (stack.IsNotNULL())
                {
                    // When _Instant is false, each label plays its disappearance; either way the
                    // map entry is dropped now, so a later ShowStackValue creates fresh labels.
                    if (!_Instant)
                        stack.Disappear();
                    else
                        stack.Remove();
                }
            }
            m_BetStackValues.Remove(_Player.PlaceIndex);
        }
    }
    #endregion

    private Boolean CurrStackValueIsValid(PlayerBaccarat _Player)
    {
        // A player who is null or not in game never counts as matching, so ShowStackValue
        // rebuilds.
        if (_Player == null || !_Player.InGame())
            return false;

        // A zero total with no labels shown counts as matching; a zero total with labels still
        // present falls through to the per-bet check.
        if (Math.Abs(_Player.GetTotalBets()) < .01)
        {
            if (!m_BetStackValues.ContainsKey(_Player.PlaceIndex) || m_BetStackValues[_Player.PlaceIndex] == null ||
                m_BetStackValues[_Player.PlaceIndex].Count == 0)
                return true;
        }

        if (!m_BetStackValues.ContainsKey(_Player.PlaceIndex))
            return false;

        Dictionary<BccCellType, GUIBetStackValueBaccarat> stackValues = m_BetStackValues[_Player.PlaceIndex];

        // Each bet needs a label for its cell whose value is within .01, and a null label anywhere
        // fails the check; labels without a matching bet do not fail it.
        foreach (BaccaratBetInfo bet in _Player.BccInfo.Bets)
        {
            Boolean exist = false;

            foreach (KeyValuePair<BccCellType, GUIBetStackValueBaccarat> item in stackValues)
            {
                if (item.Value.IsNULL())
                    return false;

                if (item.Key == bet.CellType)
                {
                    if (Math.Abs(bet.Amount - item.Value.CurrValue) > .01)
                        return false;

                    exist = true;
                }
            }

            if (!exist)
                return false;
        }

        return true;
    }

    private Comparison<BaccaratBetInfo> StacksOrderComparison(PlayerBaccarat _Player)
    {
        return (_A, _B) =>
        {
            if (_Player == null)
                return 0;

            if (_A.CellType == _B.CellType)
                return 0;

            BaccaratCell cellA = m_Bcc.GetCell(_A.CellType, _Player.PlaceIndex);
            BaccaratCell cellB = m_Bcc.GetCell(_B.CellType, _Player.PlaceIndex);

            if (cellA == null || cellB == null)
                return 0;

            Vector3 posA = cellA.GetBetPosition();
            Vector3 posB = cellB.GetBetPosition();
            Vector3 camPos = m_Bcc.GUICamera.transform.position;

            // Heights are zeroed so only the horizontal distance to the camera counts.
            posA.y = posB.y = camPos.y = 0;

            Single distA = (camPos - posA).sqrMagnitude;
            Single distB = (camPos - posB).sqrMagnitude;

            // The nearer cell sorts later, so labels for far cells are created first.
            return distA < distB ? 1 : -1;
        };
    }

    public void ShowBetUnavilableBalloon(BccCellType _CellType, string _Message)
    {
        Boolean existBet = false;

        if (m_BetErrorBalloon.IsNotNULL())
        {
            // Records whether the balloon being replaced pointed at the same cell; this is passed
            // on as existBet.
            if (m_BetErrorBalloon.CellType == _CellType)
                existBet = true;

            m_BetErrorBalloon.Remove();
        }

        m_BetErrorBalloon = GUIBetErrorBalloon.Instantiate(m_HintBalloonNode, "error_balloon",
            m_HintBalloonNode.RectInLCS, _CellType, m_Bcc, m_Bcc.ManualPlayer, true,_Message,existBet);
        // Every call plays the unavailable-bet sound, even when it only replaces an existing
        // balloon.
        m_Bcc.SoundStore.BetUnavilableSound();
    }
}
