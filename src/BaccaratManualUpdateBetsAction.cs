/*
 * Reconciles the chips on a manually controlled baccarat player's selected cells with the bet
 * amounts in the player's info. In instant mode each changed cell is rebuilt at once with hidden,
 * unlabeled chips, and any amount the chip breakdown could not reach is folded into the cost of
 * the player's last chip. Otherwise it first counts the chips all the changes need. It then gives
 * each selected cell a BaccaratUpdateCellBetAction on that cell's own ActionPool, and their
 * callbacks share one flag so the tray sound plays only on the first collected chip after each
 * make-bet start.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GameActions;

public class BaccaratManualUpdateBetsAction : GameActions.GameAction
{
    private Baccarat m_Baccarat;
    private PlayerBaccarat m_Player;
    private List<BccCellType> m_CellTypes;
    /// <summary>
    /// When true, Start builds the chips directly and queues no actions.
    /// </summary>
    private bool m_Instant;

    public BaccaratManualUpdateBetsAction(Baccarat _Baccarat, PlayerBaccarat _Player,List<BccCellType> _CellTypes, bool _Instant)
    {
        this.m_Baccarat = _Baccarat;
        this.m_Player = _Player;
        this.m_Instant = _Instant;
        this.m_CellTypes = _CellTypes;
    }

    public override void Start()
    {
        if (!this.m_Player.InGame())
        {
            Pop();
            return;
        }

        if (this.m_Instant)
        {
            foreach (BaccaratBetInfo b in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
            {
                if (!this.m_CellTypes.Contains(b.CellType))
                    continue;

                BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(b.CellType, this.m_Player.PlaceIndex);
                long amountDiff = (long)b.Amount - ChipMath.GetChipsAmount(this.m_Baccarat, cell.Chips.GetGeneralList());
                if (amountDiff == 0)
                    continue;

                // The cell is emptied and refilled from the full bet; bets under 0.1 leave it
                // empty.
                cell.Clear();

                if (b.Amount > 0.1)
                {
                    List<ChipType> chips = ChipMath.ChangeChips(this.m_Baccarat, (long)b.Amount, true, this.m_Baccarat.DealerAnimator.MaxChipsNumForBet);
                    foreach (ChipType amount in chips)
                    {
                        Chip chip = this.m_Baccarat.ChipStore.CreateChip(this.m_Player, amount, false);
                        chip.LabelDisabled = true;
                        chip.Invisible = true;
                        cell.AddChip(this.m_Player.PlaceIndex, chip);
                    }

                    // The chip breakdown can fall short of the bet, and the gap is then added to
                    // the cost of the player's last chip if that chip is valid. Example: a bet of
                    // 1005 built as chips worth 1000 gives betAmountDiff 5, so the last chip's
                    // cost rises by 5.
                    long betAmount = ChipMath.GetChipsAmount(this.m_Baccarat, chips);
                    long betAmountDiff = (long)b.Amount - betAmount;
                    if (betAmountDiff != 0)
                    {
                        List<Chip> chipStack = cell.GetChipsByOwner(this.m_Player);
                        if (chipStack.Count > 0)
                        {
                            Chip lastChip = chipStack[chipStack.Count - 1];
                            if (lastChip.Valid())
                                lastChip.Cost += betAmountDiff;
                            // Invalidate runs even when the last chip was not valid and its cost
                            // was left unchanged.
                            cell.Invalidate();
                        }
                    }
                }
            }
            Pop();
            return;

        }

        // Total chips that all selected changes need; it is used only as the chip count for the
        // tray sound.
        int betChipsCount = 0;
        bool collectBetSoundPlayed = false;
        foreach (BaccaratBetInfo b in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
        {
            if (!this.m_CellTypes.Contains(b.CellType))
                continue;

            BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(b.CellType, this.m_Player.PlaceIndex);
            long amountDiff = (long)b.Amount - ChipMath.GetChipsAmount(this.m_Baccarat, cell.Chips.GetGeneralList());
            if (amountDiff == 0)
                continue;

            // Multiplying by the sign gives the absolute difference, so removals are counted too:
            // -300 becomes 300.
            List<ChipType> chips = ChipMath.ChangeChips(this.m_Baccarat, amountDiff * (int)Math.Sign(amountDiff), true, this.m_Baccarat.DealerAnimator.MaxChipsNumForBet);
            betChipsCount += chips.Count;
        }

        // Unlike the counting pass, this loop does not skip cells whose chips already match. Every
        // selected cell gets an update action, and that action receives the target amount rather
        // than the difference.
        foreach (BaccaratBetInfo bi in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
        {
            if (!this.m_CellTypes.Contains(bi.CellType))
                continue;

            BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(bi.CellType, this.m_Player.PlaceIndex);
            // m_Instant is always false here, because the instant path returned above. The lambdas
            // capture betChipsCount and collectBetSoundPlayed as shared variables, so every cell's
            // callbacks use the same flag and see the final chip total.
            BaccaratUpdateCellBetAction updateCellBet = new BaccaratUpdateCellBetAction(this.m_Baccarat,
                                                                                        this.m_Player,
                                                                                        bi.Amount,
                                                                                        bi.CellType,
                                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex), 
                                                                                        this.m_Instant,
                                                                                        _OnFinishCollectOneChip:()=>
                                                                                        {
                                                                                            if(!collectBetSoundPlayed)
                                                                                                this.m_Baccarat.SoundStore.PutChipsInTraySound(betChipsCount, this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex).GetInputPos(this.m_Player, ChipType.Unknown));
                                                                                            collectBetSoundPlayed = true;                                             
                                                                                        },
                                                                                        _OnStartMakeBet:()=>{
                                                                                            collectBetSoundPlayed = false;
                                                                                        });
            // Queued on the cell's own ActionPool rather than on this action's Pool.
            cell.ActionPool.Add(updateCellBet);
        }

        Pop();
    }

    public override void Update()
    {
    }

    public override void Stop()
    {
    }

    public override void Abort()
    {
    }
}
