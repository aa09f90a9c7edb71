/*
 * Applies one bet change to a player's chips on a cell when the state is stopped; a positive
 * Amount adds and a negative one takes back. Start and Update do nothing, so all the work happens
 * in Finish, reached through Stop. The local account's chips are pushed as new chips and clamped
 * to a per-cell limit, or removed newest first. An opponent's whole stack on the cell is replaced
 * by one re-split amount. Afterwards opponents' stacks may be faded and reordered, and a place or
 * remove sound plays.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RouletteAction
{
    internal class CreateBetState : IState
    {
        /// <summary>
        /// Set once Finish has applied the bet, so later Stop calls do nothing.
        /// </summary>
        private bool m_Done;

        public CreateBetState(Roulette _Roulette, float _StartTime, float _StopTime, Cell _TargetCell, 
                              PlayerRoulette _Owner, double _Amount, bool _PlaySound)
        {      
            StartTime     = _StartTime;
            StopTime      = _StopTime;
            Roulette      = _Roulette;
            TargetCell    = _TargetCell;
            Amount        = _Amount;
            Owner         = _Owner;
            PlaySound     = _PlaySound;
        }

        public bool IsInited
        {
            get; set;
        }

        public float StartTime
        {
            get; private set;
        }

        public float StopTime
        {
            get; private set;
        }

        public Roulette Roulette
        {
            get; private set;
        }

        public Cell TargetCell
        {
            get; private set;
        }

        public double Amount
        {
            get; private set;
        }

        public PlayerRoulette Owner
        {
            get; private set;
        }

        public bool PlaySound
        {
            get; private set;
        }

        public void Start()
        {
        }

        public void Stop()
        {
            Finish();
        }

        public void Update(float _Time)
        {
        }
        
        private void Finish()
        {
            if(m_Done)
			{
				return;
			}

			// When the owner is gone, Finish returns before m_Done is set, so no chips change.
			if(Owner == null || Owner.Leave)
			{
				return;
			}

			bool isAccountBet = Owner.Info != null && Owner.Info.IsAccount;
			
            bool fadeStackChips = false;

			// For opponent bets, fading is requested only when reordering is allowed and
			// ChipAnimator.LastNeedToFadeValue is not already set. The choice is kept for the fade
			// step further down.
			if(!isAccountBet && Roulette.ChipAnimator.CanReorderChips && !Roulette.ChipAnimator.LastNeedToFadeValue)
            {
                fadeStackChips = true;
                Roulette.ChipAnimator.NeedToFadeChips();
            }
            
            m_Done = true;
            
            List<Chip> oldBets = TargetCell.GetChipsByOwner(Owner);
            List<Chip> newBets = TargetCell.GetChipsByOwner(Owner);
            List<Chip> changedChips = new List<Chip>();
            
            // Sum of the owner's current chip costs on this cell before the change.
            long totalBetAmount = 0;
            foreach (Chip chip in newBets)
            {
                if (chip != null)
                {
                    totalBetAmount += chip.Cost;
                }
            }
            
            if (isAccountBet)
            {
                RemoveChipsFromTray();
                
                PushBet(Owner, TargetCell, Amount);
                newBets = TargetCell.GetChipsByOwner(Owner);

                // Per-cell cap of 20 chips minus the other players' chips. With 26 chips in the
                // cell and 8 of them this owner's, the owner may keep 20 - 18 = 2.
                int maxChipsInCell = 20 - (TargetCell.Chips.Count - newBets.Count);
                
                List<ChipType> newChipTypes = new List<ChipType>();
                foreach (var item in newBets)
                {
                    newChipTypes.Add(item.Type);
                }
                
                if(Amount > 0)
                {
                    // If clamping to 1..maxChipsInCell changes the chip count, PushBet is called
                    // with the negated total. The owner's chips are then removed and one chip per
                    // clamped type is pushed at that type's cost.
                    List<ChipType> clampedChipTypes = Roulette.ChipAnimator.ClampChipsStack(newChipTypes, 1, maxChipsInCell);
                    if(newBets.Count != clampedChipTypes.Count)
                    {
                        PushBet(Owner, TargetCell, -(totalBetAmount + Amount));
                        
                        foreach (var item in newBets)
                        {
                            if (item != null)
                            {
                                item.Remove();
                            }
                        }

                        foreach (var item in clampedChipTypes)
                        {
                            PushBet(Owner, TargetCell, Roulette.GetChipCostByType(item));
                        }
                    }
                }
                else
                {
                    // For a zero or negative Amount, the owner's chips are walked newest first and
                    // removed until the removed cost reaches -Amount; any overshoot is added back
                    // without animation. Amount -15 with newest chips 10 and 10 removes both (20)
                    // and re-adds 5.
                    double amount = 0;
                    newBets.Reverse();
                    foreach (var item in newBets)
                    {
                        if (item != null)
                        {
                            if (amount >= -Amount)
                            {
                                break;
                            }
                            amount += item.Cost;
                            item.Remove();
                        }
                    }

                    double delta = amount + Amount;
                    if (delta > 0f)
                    {
                        Roulette.ChipAnimator.AddChipsWithoutAnimation(Owner, TargetCell, delta, false, 0);
                    }
                }
                
                changedChips = TargetCell.GetChipsByOwner(Owner);
            }
            else
            {
                // An opponent's stack on the cell is rebuilt from scratch: all their chips are
                // removed, then the old total plus Amount is pushed as one freshly split amount.
                foreach (var item in newBets)
                {
                    if (item != null)
                    {
                        item.Remove();
                    }
                }

                PushBet(Owner, TargetCell, totalBetAmount + Amount);
            }

			if(Roulette.ChipAnimator.CanReorderChips && !isAccountBet)
            {
                if (fadeStackChips)
                {
                    // With a limited view, the general stack is hidden and only the visible
                    // place's stack is shown. When all can be shown, the general stack is shown
                    // and every player stack is hidden through place -1.
                    foreach (Cell cell in Roulette.Cells.Values)
                    {
                        if (!Roulette.VisibleChipStackPlace.CanShowAll())
                        {
                            cell.FadeGeneralStack(0f, true);
                            cell.FadePlayerStack(Roulette.VisibleChipStackPlace.Place, 1f, true);
                        }
                        else
                        {
                            cell.FadeGeneralStack(1f, true);
                            cell.FadePlayerStack(-1, 0f, true);
                        }
                    }
                }
                Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(Roulette.VisibleChipStackPlace.Place, fadeStackChips);
            }

			// Sounds play only when requested and when the stack is on show, either because all
			// stacks are shown or because this is the account's own bet.
			bool canShowAllStack = Roulette.VisibleChipStackPlace.CanShowAll() || isAccountBet;
            if (PlaySound && canShowAllStack)
            {
                if (Amount > 0f)
                {
                    if (TargetCell.Chips.Count == 0)
                    {
						Roulette.PlayPlaceFirstChipSfx();
                    }
                    else
                    {	
						Roulette.PlayPlaceNextChipSfx();
                    }
                }
                else
                {
                    // For the account, the removed count is the difference between the chip lists
                    // before and after. Exactly one gives the single-chip sound; any other count
                    // gives the remove-all sound.
                    int removed = (isAccountBet) ? (oldBets.Count - changedChips.Count) : (changedChips.Count);
                    if (removed == 1)
                    {
						Roulette.PlayRemoveOneChipSfx();
                    }
                    else
                    {
						Roulette.PlayRemoveAllChipSfx();
                    }
                }
            }
        }

        private void PushBet(PlayerRoulette _Player, Cell _Cell, double _Money)
        {
            // The amount is truncated to long and split into chip types. An Unknown type logs a
            // warning and stops, and the rest is not created. The last chip absorbs any remainder,
            // so if types costing 30 are returned for 35, the last chip gains 5.
            List<ChipType> chipsToCreate = ChipMath.ChangeChips(Roulette, (long)_Money, true);
            
            long remainder = (long)_Money;

            for (int i = 0; i < chipsToCreate.Count; i++)
            {
                var t = chipsToCreate[i];
                if (t == ChipType.Unknown)
                {
					Print.LogWarning("Can't create chip for " + _Money.ToString() + " money");
                    break;
                }

                Chip chip = Roulette.ChipStore.CreateChip(_Player, t, false);
                
                remainder -= chip.Cost;
                if (i == chipsToCreate.Count - 1 && remainder != 0)
                {
                    chip.Cost += remainder;
                }
                
                _Cell.AddChip(_Player.PlaceIndex, chip);
                chip.LabelDisabled = true;
            }
        }

        /// <summary>
        /// Removes one tray chip of the type whose cost equals Amount; nothing is removed for a
        /// zero or negative Amount.
        /// </summary>
        private void RemoveChipsFromTray()
        {
            GUIChipTray tray = null;
            bool res = Roulette.GUIPlayersAnim.GetChipTray(Owner, ref tray);
            if (res && tray != null)
            {
                if(Amount > 0)
                {
                    tray.RemoveChip(Owner, Roulette.GetChipTypeByCost((long)Amount));
                }
            }
        }
    }
}
