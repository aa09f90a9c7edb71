/*
 * Animates one bet chip flying from a source point onto a table cell, then hands any change back.
 * The constructor stores a time window and a bet description. Start picks the chip type, creates a
 * temporary chip and takes a matching chip out of a visible opponent's tray. Update moves and
 * fades that chip each frame from the time passed in. Finish runs at the end of the flight or from
 * Stop: it removes the chip and starts the change animation, and the m_Done flag makes its work
 * happen once.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RouletteAction
{
    internal class AnimatedBetState : IState
    {
        /// <summary>
        /// Temporary chip that is moved during the flight and removed in Finish; it is never added
        /// to the cell here.
        /// </summary>
        private Chip m_FakeChip;
        private bool m_Done;
        /// <summary>
        /// Set in Start when the owner is another player whose place is hidden; it forces alpha 0
        /// in Update.
        /// </summary>
        private bool m_Invisible;

        public AnimatedBetState(Roulette _Roulette, float _StartTime, float _StopTime, 
                                ChipAnimator.AnimateBetDesc _Bet)
        {      
            StartTime     = _StartTime;
            StopTime      = _StopTime;
            Roulette      = _Roulette;
            Bet           = _Bet;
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

        public ChipAnimator.AnimateBetDesc Bet
        {
            get; private set;
        }

        public void Start()
        {
            long[] chipCosts = (Roulette.Session.Table as RouletteTableInfo).Category.Chips;
            ChipType chipType = ChipType.Unknown;
            // Scans the table category's chip costs from the last entry down and keeps the first
            // exact match with the bet amount. An explicit Bet.BetChip then overrides it, and Red
            // is the fallback when nothing matched.
            for(int i = chipCosts.Length - 1; i >= 0; i--)
            {
                if (Bet.BetAmount == chipCosts[i])
                {
                    chipType = Roulette.GetChipTypeByCost(chipCosts[i]);
                    break;
                }
            }
            
            if(Bet.BetChip != ChipType.Unknown)
            {
                chipType = Bet.BetChip;
            }
            else if(chipType == ChipType.Unknown)
            {
                chipType = ChipType.Red;
            }

            m_FakeChip = Roulette.ChipStore.CreateChip(Bet.Owner, chipType, false);
            
			if(Bet.Owner != null && 
			   Bet.Owner.Info.ID != Account.instance.ID && 
			   !Roulette.VisibleChipStackPlace.IsVisible(Bet.Owner.PlaceIndex))
			{
				m_Invisible = true;
			}

            // For a visible opponent who is still seated, a chip of the same type is taken out of
            // their GUI tray, so the chip appears to leave it.
            if(Bet.Owner != null && !Bet.Owner.Leave && !Bet.Owner.Info.IsAccount && 
               Roulette.VisibleChipStackPlace.IsVisible(Bet.Owner.PlaceIndex))
            {
                GUIChipTray tray = null;
                bool res = Roulette.GUIPlayersAnim.GetChipTray(Bet.Owner, ref tray);
                if (res && tray != null)
                {
                    tray.RemoveChip(Bet.Owner, chipType);
                }
            }
        }

        public void Stop()
        {
            Finish();
        }

        public void Update(float _Time)
        {
            if(m_Done)
            {
                return;
            }
            
            if(m_FakeChip == null)
            {
                return;
            }
            
            if (Bet.Owner == null || Bet.Owner.Leave)
            {
                Finish();
                return;
            }
            
            // Fraction of the window elapsed: with StartTime 2, StopTime 4 and _Time 3, t is 0.5.
            // A zero-length window gives 1, which avoids dividing by zero. t is not clamped, so it
            // passes 1 once the window is over.
            float t = (StopTime != StartTime) 
				? (_Time - StartTime) / (StopTime - StartTime)
				: 1f;
            
			// An opponent whose avatar is not shown skips straight to the end of the flight.
			if(Bet.Owner.Leave || (!Roulette.GUIPlayersAnim.PlayerAvatarIsVisible(Bet.Owner) && Bet.Owner.Info.ID != Account.instance.ID))
			{
				t = 1f;
			}

            // Equals sqrt(t), an ease-out: t 0.25 gives 0.5, so the chip covers half the path in
            // the first quarter of the time.
            float remap = Mathf.Sqrt(4f * t) / 2f;

            // Recomputed every frame at the slot whose index equals the cell's chip count, lifted
            // by one chip height, so the landing point follows changes to the stack.
            Vector3 targetPosition = Bet.TargetCell.GetChipPosition(Bet.TargetCell.Chips.Count)
                + Vector3.up * Roulette.ChipStore.ChipHeight();

            Vector3 source = Bet.Source;
            // When paying from the player's place, opponents start at their spawn point and the
            // local account starts at its tray input position; otherwise Bet.Source is used.
            if (Bet.PayFromPlayerPlace)
            {
                if(!Bet.Owner.Info.IsAccount)
                {
                    source = Roulette.ChipAnimator.GetOpponentsSpawnChipPlace(Bet.Owner);
                }
                else
                {
                    GUIChipTray tray = null;
                    bool res = Roulette.GUIPlayersAnim.GetChipTray(Bet.Owner, ref tray);
                    if (res && tray != null)
                    {
                        source = tray.GetInputPos(Bet.Owner, ChipType.Unknown);
                    }
                }  
            }

            m_FakeChip.transform.position = Vector3.Lerp(source, targetPosition, remap);
            
            m_FakeChip.transform.parent = Roulette.transform;
            
            if (!Bet.Owner.Info.IsAccount)
            {
				Renderer renderer = m_FakeChip.GetComponent<Renderer>();

				Color color = renderer.material.color;

                if(!Roulette.VisibleChipStackPlace.CanShowAll())
                {
					
					// With a limited view, a hidden opponent stays at 0, the visible place stays
					// at 1, and any other place fades out as 1 - t. When all stacks are shown, a
					// chip that is not yet opaque fades in with alpha t.
					float alpha = m_Invisible ? 0f : 
						Roulette.VisibleChipStackPlace.IsVisible(Bet.Owner.PlaceIndex) ? 1f : 1f - t;
					color = new Color(color.r, color.g, color.b, alpha);
					renderer.material.color = color;
                }
                else if(color.a != 1f)
                {
					color = new Color(color.r, color.g, color.b, t);
					renderer.material.color = color;
                }

				// A fully transparent chip is disabled while the view is limited.
				if(color.a == 0f && !Roulette.VisibleChipStackPlace.CanShowAll())
				{
					m_FakeChip.Enable(false);
				}
                m_FakeChip.LabelDisabled = !Roulette.VisibleChipStackPlace.CanShowAll();
            }
            
            // Vector3.Lerp clamps remap to 1, so the chip sits exactly on the target when Finish
            // runs.
            if(remap >= 1f)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (m_Done)
            {
                return;
            }
            
            m_Done = true;
            
            if (m_FakeChip != null)
            {
                m_FakeChip.Remove();
            }

            // Change is taken from the owner's chips on the target cell, newest first, collecting
            // types until their cost reaches Change. With Change 15 and newest chips 10 and 10,
            // both are taken (10, then 20 ≥ 15). Without an owner or a cell, the type list stays
            // null.
            if(Bet.Change > 0f)
            {
                List<ChipType> types = null;
                if (Bet.Owner != null && Bet.TargetCell != null)
                {
                    types = new List<ChipType>();

                    double changeAmount = 0;

                    List<Chip> chips = Bet.TargetCell.GetChipsByOwner(Bet.Owner);
                    chips.Reverse();
                    foreach (var item in chips)
                    {
                        if (item != null)
                        {
                            if (changeAmount >= Bet.Change)
                            {
                                break;
                            }
                            changeAmount += item.Cost;
                            types.Add(item.Type);
                        }
                    }
                }

                Roulette.ChipAnimator.PlayChangeAnimation(
                    Bet.Owner, Bet.Change, Bet.TargetCell, true, Vector3.zero, types);
            }
        }
    }
}
