/*
 * Brings a player's chips on one bet cell to a new total. Start takes one of these paths: it
 * rebuilds the cell at once in instant mode; it stops when the current total is within 0.1 of the
 * target; it queues a make-bet action for an increase; or, for a decrease, it queues a collect
 * action for the chips that add up to the decrease. If no chips add up to the decrease, it falls
 * back to collecting everything and betting the full total anew. Queued actions go into Pool, and
 * this action pops itself at the end of Start.
 */
using Core;
using GameActions;
using System;
using UnityEngine;

public class BaccaratUpdateCellBetAction : GameAction
{
    private Baccarat m_Baccarat;
    private PlayerBaccarat m_Player;
    private double m_CommonBet;
    private BccCellType m_CellType;
    private IChipFrom m_From;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;
    private Action m_OnFinishCollectOneChip;
    private Action m_OnStartMakeBet;

    public BaccaratUpdateCellBetAction(Baccarat _Baccarat, PlayerBaccarat _Player, double _CommonBet, BccCellType _CellType, IChipFrom _From, bool _Instant, Action _OnStart = null, Action _OnFinish = null, Action _OnFinishCollectOneChip = null, Action _OnStartMakeBet = null)
    {
        m_Baccarat = _Baccarat;
        m_Player = _Player;
        m_CommonBet = _CommonBet;
        m_CellType = _CellType;
        m_From = _From;
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_OnFinishCollectOneChip = _OnFinishCollectOneChip;
        m_OnStartMakeBet = _OnStartMakeBet;
    }

    public override void Start()
    {
        if (m_OnStart != null)
        {
            m_OnStart();
        }

        // A player who is out of the game ends the action without m_OnFinish being called.
        if (!m_Player.InGame())
        {
            Pop();
            return;
        }

        BaccaratCell cell = m_Baccarat.GetCell(m_CellType, m_Player.PlaceIndex);
        if (m_Instant)
        {
            InstantUpdate();
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
            Pop();
            return;
        }

        double oldBet = ChipMath.GetChipsAmount(m_Baccarat, cell.Chips.GetGeneralList());
        double diff = m_CommonBet - oldBet;
        if (Math.Abs(diff) < 0.1)
        {
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
            Pop();
            return;
        }

        if (diff > 0)
        {
            // Only the difference is bet, with the chip limit reduced by the chips already in the
            // cell. The cast drops any fraction, so a diff of 150.7 bets 150. The cell itself is
            // passed as the chip target.
            var newTypes = ChipMath.ChangeChips(m_Baccarat, (long)diff, true, m_Baccarat.DealerAnimator.MaxChipsNumForBet - cell.Chips.GetGeneralList().Count);
            var makeBet = new BaccaratPlayerMakeBetAction(m_Player, m_Baccarat.ChipStore, m_Baccarat, (long)diff, m_CellType, m_From, cell, m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), newTypes, m_OnStartMakeBet, () =>
            {
                // If the cell's chip count after the bet differs from what a fresh split of the
                // full total gives, the cell is rebuilt outright.
                var trueChipsTypes = ChipMath.ChangeChips(m_Baccarat, (long)m_CommonBet, true, m_Baccarat.DealerAnimator.MaxChipsNumForBet);
                if (cell.Chips.GetGeneralList().Count != trueChipsTypes.Count)
                {
                    InstantUpdate();
                }

                if (m_OnFinish != null)
                {
                    m_OnFinish();
                }
            }, m_Instant);
            Pool.Add(makeBet);
        }
        else
        {
            var cellChips = cell.Chips.GetGeneralList();
            double sum = 0;
            int chipToCollectIndex = 0;
            bool foundChipToCollect = false;
            // Adds costs from the start of the chip list until the running sum matches the
            // decrease within 0.1. For example, chips of 100, 100 and 100 with a target of 100
            // give diff -200, matched at index 1, so two chips are collected.
            for (; chipToCollectIndex < cellChips.Count; chipToCollectIndex++)
            {
                sum += cellChips[chipToCollectIndex].Cost;
                var diffVsSum = sum + diff;
                if (Math.Abs(diffVsSum) < 0.1)
                {
                    foundChipToCollect = true;
                    break;
                }
            }

            if (!foundChipToCollect)
            {
                // When no run of chips matches, all chips are collected and then the whole total
                // is bet again. Both actions are added to Pool in that order, and m_OnFinish goes
                // to the bet.
                BaccaratPlayerCollectChipsAction collectChips = new BaccaratPlayerCollectChipsAction(m_Player, cell.Chips, m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), null, null, m_Instant);
                Pool.Add(collectChips);
                BaccaratPlayerMakeBetAction makeBet = new BaccaratPlayerMakeBetAction(m_Player, m_Baccarat.ChipStore, m_Baccarat, (long)m_CommonBet, m_CellType, m_From, cell, m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), null, null, m_OnFinish, m_Instant);
                Pool.Add(makeBet);
            }
            else
            {
                // Here m_OnFinish ends the collect action, and m_OnFinishCollectOneChip runs as
                // each chip reaches the tray.
                BaccaratPlayerCollectChipsAction collectChips = new BaccaratPlayerCollectChipsAction(m_Player, cell.Chips, m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), m_Baccarat.GetPlayerTray(m_Player.PlaceIndex),
                    null, m_OnFinish, m_Instant, chipToCollectIndex + 1, m_OnFinishCollectOneChip);
                Pool.Add(collectChips);
            }
        }

        Pop();
    }

    public override void Stop()
    {
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
    }

    /// <summary>
    /// Replaces the cell's chips with a hidden set for the whole total. It then puts any remainder
    /// the split misses onto the player's top chip, as BaccaratPlayerMakeBetAction.Stop does.
    /// </summary>
    void InstantUpdate()
    {
        BaccaratCell cell = m_Baccarat.GetCell(m_CellType, m_Player.PlaceIndex);
        cell.Clear();

        var trueChipsTypes = ChipMath.ChangeChips(m_Baccarat, (long)m_CommonBet, true, m_Baccarat.DealerAnimator.MaxChipsNumForBet);
        foreach (var type in trueChipsTypes)
        {
            var chip = m_Baccarat.ChipStore.CreateChip(m_Player, type, false);
            chip.LabelDisabled = true;
            chip.Invisible = true;
            cell.AddChip(m_Player.PlaceIndex, chip);
        }

        var createdAmount = ChipMath.GetChipsAmount(m_Baccarat, trueChipsTypes);
        var diff = (long)m_CommonBet - createdAmount;
        if (diff != 0)
        {
            var chipsToUpdate = cell.GetChipsByOwner(m_Player);
            if (chipsToUpdate.Count > 0)
            {
                var toUpdateChip = chipsToUpdate[chipsToUpdate.Count - 1];
                if (toUpdateChip.Valid())
                {
                    toUpdateChip.Cost += diff;
                }

                cell.Invalidate();
            }
        }
    }
}
