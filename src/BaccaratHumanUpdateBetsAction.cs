/*
 * Brings the chips shown on a human player's baccarat cells in line with the bet amounts in the
 * player's info. In instant mode it rebuilds each changed selected cell on the spot. Otherwise it
 * compares each selected cell's chip total with its bet and records top-of-stack removals and
 * exact additions as diffs. It then turns those diffs into take-bet and make-bet actions added to
 * Pool, and merges a lone removal plus an equal addition into one take-bet pass. A last pass over
 * every bet handles cells no diff covered by queuing a removal, an addition, or a full clear and
 * re-add, and Start pops itself once everything is queued.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GameActions;

public class BaccaratHumanUpdateBetsAction : GameActions.GameAction
{
    /// <summary>
    /// Planned removal from the top of a cell's stack. ChipTypes holds the types of the valid chips
    /// among those to go, and only its Count is used when the removal request is built.
    /// </summary>
    private class RmStackDiff
    {
        public readonly TableChipStack Stack;
        public readonly List<ChipType> ChipTypes;

        public RmStackDiff(TableChipStack _Stack, List<ChipType> _ChipTypes)
        {
            this.Stack = _Stack;
            this.ChipTypes = _ChipTypes;
        }
    }

    /// <summary>
    /// Planned addition to a cell: the chip breakdown from ChipMath.ChangeChips and the amount it
    /// must total; one is created only after the breakdown is checked to match that amount exactly.
    /// </summary>
    private class AddChipsDiff
    {
        public readonly BaccaratCell Cell;
        public readonly List<ChipType> ChipTypes;
        public readonly long Amount;

        public AddChipsDiff(BaccaratCell _Cell, List<ChipType> _ChipTypes, long _Amount)
        {
            this.Cell = _Cell;
            this.ChipTypes = _ChipTypes;
            this.Amount = _Amount;
        }
    }

    private PlayerBaccarat m_Player;
    private Baccarat m_Baccarat;
    /// <summary>
    /// Only bets on these cell types are handled in instant mode and in the first planning pass;
    /// the final pass looks at every bet.
    /// </summary>
    private List<BccCellType> m_CellTypes;
    /// <summary>
    /// When true, chips are created straight into the cells and no animation actions are queued.
    /// </summary>
    private bool m_Instant;

    public BaccaratHumanUpdateBetsAction(PlayerBaccarat _Player, Baccarat _Baccarat, List<BccCellType> _CellTypes, bool _Instant)
    {
        this.m_Player = _Player;
        this.m_Baccarat = _Baccarat;
        this.m_CellTypes = _CellTypes;
        this.m_Instant = _Instant;
    }

    /// <summary>
    /// Chip-count cap for one BaccaratHumanPlayerMakeBet batch, taken from the dealer animator's
    /// stack limit; it is distinct from MaxChipsNumForBet, which caps the chips in a single cell.
    /// </summary>
    private int MaxChipsNum
    {
        get{
            return this.m_Baccarat.DealerAnimator.ChipStackLimit;
        }
    }

    public override void Start()
    {
        // A player out of the game gets no chip changes, and the action ends at once.
        if(!this.m_Player.InGame())
        {
            Pop();
            return;
        }

        if(this.m_Instant)
        {
            foreach(BaccaratBetInfo bi in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
            {
                if(!this.m_CellTypes.Contains(bi.CellType))
                    continue;

                BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(bi.CellType, this.m_Player.PlaceIndex);
                // The bet amount is truncated to a whole number before comparing, so a bet of
                // 100.6 against chips worth 100 counts as matching and the cell is skipped.
                long amountDiff = (long)bi.Amount - ChipMath.GetChipsAmount(this.m_Baccarat, cell.Chips.GetGeneralList());
                if(amountDiff == 0)
                    continue;

                // The old chips are dropped and the stack is rebuilt from the full bet; a bet
                // under 0.1 leaves the cell empty.
                cell.Clear();

                if(bi.Amount > 0.1)
                {
                    // Uses the full bet, since the cell was just cleared.
                    List<ChipType> chips = ChipMath.ChangeChips(this.m_Baccarat, (long)bi.Amount, true, this.m_Baccarat.DealerAnimator.MaxChipsNumForBet);
                    foreach(ChipType amount in chips)
                    {
                        Chip chip = this.m_Baccarat.ChipStore.CreateChip(this.m_Player, amount, false);
                        cell.AddChip(this.m_Player.PlaceIndex, chip);
                        chip.LabelDisabled = true;
                    } 
                }                
            }

            Pop();
            return;
        }

        // Cell types that received a planned diff in the first pass; the final pass skips them so
        // no cell is handled twice.
        HashSet<BccCellType> closeBetActions = new HashSet<BccCellType>();
        List<BaccaratHumanUpdateBetsAction.RmStackDiff> rmStackDiffs = new List<BaccaratHumanUpdateBetsAction.RmStackDiff>();
        List<BaccaratHumanUpdateBetsAction.AddChipsDiff> addChipsDiffs = new List<BaccaratHumanUpdateBetsAction.AddChipsDiff>();
        foreach(BaccaratBetInfo bi in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
        {
            if(!this.m_CellTypes.Contains(bi.CellType))
                continue;

            BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(bi.CellType, this.m_Player.PlaceIndex);
            long amountDiff = (long)bi.Amount - ChipMath.GetChipsAmount(this.m_Baccarat, cell.Chips.GetGeneralList());
            if(amountDiff == 0)
                continue;

            if(amountDiff > 0)
            {
                // Room left in the cell. With MaxChipsNumForBet 20 and 18 chips already there,
                // only 2 new chips may be used; if ChangeChips cannot reach the exact difference
                // within that, no diff is recorded and the final pass rebuilds the cell.
                int chipNumLimit = this.m_Baccarat.DealerAnimator.MaxChipsNumForBet - cell.Chips.GetGeneralList().Count;
                List<ChipType> chipTypes = ChipMath.ChangeChips(this.m_Baccarat, amountDiff, true, chipNumLimit);
                long amount = ChipMath.GetChipsAmount(this.m_Baccarat, chipTypes);
                // The addition stands only if the breakdown totals exactly amountDiff and the cell
                // has room for at least one more chip.
                bool addIsValid = amount - amountDiff == 0 && chipNumLimit > 0;
                if(addIsValid)
                {
                    BaccaratHumanUpdateBetsAction.AddChipsDiff action = new BaccaratHumanUpdateBetsAction.AddChipsDiff(cell, chipTypes, amountDiff);
                    addChipsDiffs.Add(action);
                    if(!closeBetActions.Contains(cell.CellType))
                        closeBetActions.Add(cell.CellType);
                }
            }
            else
            {
                // Walks down from the top chip, summing costs until they match the amount to shed
                // within 0.1. Example: costs bottom to top of 100, 50, 25 with the bet cut from
                // 175 to 100 give amountDiff -75; the sum is 25 at i 0 and 75 at i 1, so the top
                // two chips are removed.
                List<Chip> chipStack = cell.Chips.GetGeneralList();
                double diffSum = 0.0;
                int i = 0;
                bool triggerRemove = false;
                for(;i < chipStack.Count;i++)
                {
                    diffSum += chipStack[chipStack.Count - 1 - i].Cost;
                    if(Math.Abs(diffSum + amountDiff) < 0.1)
                    {
                        triggerRemove = true;
                        break;
                    }
                }

                // A bet under 0.1 removes the whole stack even when no top run matched. If neither
                // holds, for instance when the bet drops from 175 to 60, nothing is planned and
                // the final pass clears and refills the cell.
                triggerRemove = triggerRemove || Math.Abs(bi.Amount) < 0.1;
                if(triggerRemove)
                {
                    // i is where the match was found, so i + 1 chips are taken; in the zero-bet
                    // case every chip in the stack is counted.
                    int chipNumLimitForRm = Math.Abs(bi.Amount) < 0.1 ? chipStack.Count : i + 1;
                    List<ChipType> chipTypes = new List<ChipType>();
                    // Indices run from the top chip down. Invalid chips are left out of ChipTypes,
                    // so the removal count can be smaller than the number of chips spanned.
                    for(int j = chipStack.Count - 1; j >= chipStack.Count - chipNumLimitForRm; j--)
                    {
                        Chip chip = chipStack[j];
                        if(chip.Valid())
                            chipTypes.Add(chip.Type);
                    }

                    BaccaratHumanUpdateBetsAction.RmStackDiff action = new BaccaratHumanUpdateBetsAction.RmStackDiff(cell.Chips, chipTypes);
                    rmStackDiffs.Add(action);
                    if(!closeBetActions.Contains(cell.CellType))
                        closeBetActions.Add(cell.CellType);
                }  
            }
        }

        // Exactly one removal and one addition are merged into a single take-bet pass carrying
        // both requests. This happens only when the source cell's whole stack equals the added
        // amount and both stacks together stay under MaxChipsNumForBet.
        if(rmStackDiffs.Count == 1 && addChipsDiffs.Count == 1)
        {
            List<Chip> chips = rmStackDiffs[0].Stack.GetGeneralList();
            // The total of the whole source stack, not just the chips picked for removal, must
            // equal the added amount.
            long amount = ChipMath.GetChipsAmount(this.m_Baccarat, chips);
            
            if(amount == addChipsDiffs[0].Amount && addChipsDiffs[0].Cell.Chips.GetGeneralList().Count + chips.Count < this.m_Baccarat.DealerAnimator.MaxChipsNumForBet)
            {
                List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> rm = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();
                rm.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(rmStackDiffs[0].Stack, rmStackDiffs[0].ChipTypes.Count));
                List<BaccaratHumanPlayerMakeBet.BetRequest> add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
                add.Add(new BaccaratHumanPlayerMakeBet.BetRequest(addChipsDiffs[0].Cell, addChipsDiffs[0].Amount, addChipsDiffs[0].ChipTypes));
                BaccaratHumanPlayerTakeBetAction.TakeBetActionPass pass = new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(rm, add);

                // Clearing both lists keeps the batch steps below from queuing these diffs a
                // second time.
                rmStackDiffs.Clear();
                addChipsDiffs.Clear();

                BaccaratHumanPlayerTakeBetAction takeAction = new BaccaratHumanPlayerTakeBetAction(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                                                    new List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass>{pass}, 
                                                                                                    this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex), 
                                                                                                    this.m_Baccarat.DealerAnimator, 
                                                                                                    this.m_Baccarat);
                Pool.Add(takeAction);
            }
        }

        // All remaining removals go into one multi-take action, which is added to Pool before any
        // of the additions below.
        if(rmStackDiffs.Count > 0)
        {
            List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> rmChipsRequests = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();
            foreach(BaccaratHumanUpdateBetsAction.RmStackDiff diff in rmStackDiffs)
                rmChipsRequests.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(diff.Stack, diff.ChipTypes.Count));

            BaccaratHumanPlayerMultiTakeBetAction removeAction = new BaccaratHumanPlayerMultiTakeBetAction(this.m_Player, rmChipsRequests,
                                                                                                            this.m_Baccarat.DealerAnimator,
                                                                                                            this.m_Baccarat);
            Pool.Add(removeAction);
        }        

        if(addChipsDiffs.Count > 0)
        {
            // Additions are split into MakeBet batches whose chip count stays within MaxChipsNum.
            // Example: with a limit of 10 and diffs of 4, 5 and 3 chips, the first batch takes 4 +
            // 5. At i 2 the total would be 12, so that batch is queued and a new one starts with
            // 3; that batch is queued at i 3 when the list runs out.
            int toMove = 0;
            List<BaccaratHumanPlayerMakeBet.BetRequest> add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
            for(int i = 0;;i++)
            {
                // A batch is flushed when the list is used up or when the next diff would push it
                // past the limit.
                if(i >= addChipsDiffs.Count || toMove + addChipsDiffs[i].ChipTypes.Count > this.MaxChipsNum)
                {
                    BaccaratHumanPlayerMakeBet makeAction = new BaccaratHumanPlayerMakeBet(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                                            this.m_Baccarat, this.m_Baccarat, this.m_Baccarat.ChipStore, add,
                                                                                            this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex),
                                                                                            this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex));
                    Pool.Add(makeAction);
                    add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
                    toMove = 0;
                }

                if(i < addChipsDiffs.Count)
                {
                    BaccaratHumanUpdateBetsAction.AddChipsDiff diff = addChipsDiffs[i];                    
                    toMove += diff.ChipTypes.Count;
                    add.Add(new BaccaratHumanPlayerMakeBet.BetRequest(diff.Cell, diff.Amount, diff.ChipTypes));
                }

                // Once i passes the end, the flush resets toMove and nothing more is added, so the
                // loop stops here.
                if(toMove <= 0)
                    break;
            }
        }

        // Final pass over every bet, selected or not, for cells with no planned diff; the
        // difference is recomputed from the chips currently in the cell.
        foreach(BaccaratBetInfo bi in (this.m_Player.Info as BaccaratPlayerInfo).Bets)
        {
            BaccaratCell cell = this.m_Baccarat.GUITabloControl.GetCell(bi.CellType, this.m_Player.PlaceIndex);
            if(closeBetActions.Contains(cell.CellType))
                continue;

            long amountDiff = (long)bi.Amount - ChipMath.GetChipsAmount(this.m_Baccarat, cell.Chips.GetGeneralList());
            if(amountDiff == 0)
                continue;

            if(amountDiff > 0)
            {
                int chipNumLimit = this.m_Baccarat.DealerAnimator.MaxChipsNumForBet - cell.Chips.GetGeneralList().Count;
                List<ChipType> chipTypes = ChipMath.ChangeChips(this.m_Baccarat, amountDiff, true, chipNumLimit);
                long amount = ChipMath.GetChipsAmount(this.m_Baccarat, chipTypes);
                // Same exact-fit test as the first pass. When it fails, the cell is emptied and
                // refilled with the full bet instead.
                bool addIsValuid = amount - amountDiff == 0 && chipNumLimit > 0;
                if(addIsValuid)
                {
                    List<BaccaratHumanPlayerMakeBet.BetRequest> add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
                    BaccaratHumanPlayerMakeBet.BetRequest addRequest = new BaccaratHumanPlayerMakeBet.BetRequest(cell, amountDiff, chipTypes);
                    add.Add(addRequest);

                    BaccaratHumanPlayerMakeBet addAction = new BaccaratHumanPlayerMakeBet(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat, this.m_Baccarat, this.m_Baccarat.ChipStore, add,
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex));
                    Pool.Add(addAction);
                }
                else
                {
                    List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> rm = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();
                    // -1 is passed where the whole stack is taken off, in place of a chip count.
                    rm.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(cell.Chips, -1));

                    BaccaratHumanPlayerTakeBetAction rmAction = new BaccaratHumanPlayerTakeBetAction(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        new List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass>{new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(rm, null)}, 
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex), 
                                                                        this.m_Baccarat.DealerAnimator, 
                                                                        this.m_Baccarat);

                    List<BaccaratHumanPlayerMakeBet.BetRequest> add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
                    List<ChipType> chipTypesForAdd = ChipMath.ChangeChips(this.m_Baccarat, (long)bi.Amount, true, this.m_Baccarat.DealerAnimator.MaxChipsNumForBet);
                    BaccaratHumanPlayerMakeBet.BetRequest addRequest = new BaccaratHumanPlayerMakeBet.BetRequest(cell, (long)bi.Amount, chipTypesForAdd);
                    add.Add(addRequest);

                    BaccaratHumanPlayerMakeBet addAction = new BaccaratHumanPlayerMakeBet(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat, this.m_Baccarat, this.m_Baccarat.ChipStore, add,
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex));

                    // The removal is added to Pool before the refill.
                    Pool.Add(rmAction);
                    Pool.Add(addAction);
                }
            }
            else
            {
                List<Chip> chipStack = cell.Chips.GetGeneralList();
                double diffSum = 0.0;
                int i = 0;
                bool triggerRemove = false;
                for(;i < chipStack.Count;i++)
                {
                    diffSum += chipStack[chipStack.Count - 1 - i].Cost;
                    if(Math.Abs(diffSum + amountDiff) < 0.1)
                    {
                        triggerRemove = true;
                        break;
                    }
                }

                triggerRemove = triggerRemove || Math.Abs(bi.Amount) < 0.1;
                if(triggerRemove)
                {
                    List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> rm = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();
                    // A bet under 0.1 removes the whole stack (-1); otherwise the request covers
                    // the top i + 1 chips found by the walk above.
                    int chipNumLimit = Math.Abs(bi.Amount) < 0.1 ? -1 : i + 1;
                    rm.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(cell.Chips, chipNumLimit));

                    BaccaratHumanPlayerTakeBetAction rmAction = new BaccaratHumanPlayerTakeBetAction(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        new List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass>{new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(rm, null)}, 
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex), 
                                                                        this.m_Baccarat.DealerAnimator, 
                                                                        this.m_Baccarat);
                    Pool.Add(rmAction);
                }
                else
                {
                    // No top run of chips matches the drop, so the cell is emptied and refilled
                    // with the full bet; here the refill's chip count is capped at 64 rather than
                    // at MaxChipsNumForBet.
                    List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> rm = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();
                    rm.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(cell.Chips, -1));

                    BaccaratHumanPlayerTakeBetAction rmAction = new BaccaratHumanPlayerTakeBetAction(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        new List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass>{new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(rm, null)}, 
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex), 
                                                                        this.m_Baccarat.DealerAnimator, 
                                                                        this.m_Baccarat);

                    List<BaccaratHumanPlayerMakeBet.BetRequest> add = new List<BaccaratHumanPlayerMakeBet.BetRequest>();
                    List<ChipType> chipTypesForAdd = ChipMath.ChangeChips(this.m_Baccarat, (long)bi.Amount, true, 64);
                    BaccaratHumanPlayerMakeBet.BetRequest addRequest = new BaccaratHumanPlayerMakeBet.BetRequest(cell, (long)bi.Amount, chipTypesForAdd);
                    add.Add(addRequest);

                    BaccaratHumanPlayerMakeBet addAction = new BaccaratHumanPlayerMakeBet(this.m_Player, this.m_Baccarat.DealerAnimator.GetPlayerHands(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat, this.m_Baccarat, this.m_Baccarat.ChipStore, add,
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex),
                                                                        this.m_Baccarat.GetPlayerTray(this.m_Player.PlaceIndex));

                    Pool.Add(rmAction);
                    Pool.Add(addAction);
                }
            }
        }
        
        // Pop runs only after every action for this update has been added to Pool.
        Pop();
    }

    /// <summary>
    /// Stop, Update and Abort are empty because all the work happens in Start.
    /// </summary>
    public override void Stop()
    {
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
    }
}
