/*
 * Animates one chip group's pay change. Start calls Group.PayChange and records the distinct chip
 * types involved. Update feeds Group its move progress, and near the end hands the chips to the
 * owner's tray and finishes the group. For the local account's own groups, the control-bar chips
 * of those types shrink and regrow during the last SCALE_TIME seconds. Stop completes that scaling
 * and finishes the group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RouletteAction
{
    class ChangeBetState : IState
    {
        private const float SCALE_TIME = 0.3f;

        private bool m_SoundDone;
        readonly List<ChipType> m_ChangeTypes = new List<ChipType>();

        public ChangeBetState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;
            Roulette = _Roulette;
            Group = _Group;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        private Roulette Roulette { get; set; }
        private ChipAnimator.Group Group { get; set; }

        public void Start()
        {
            Group.PayChange();
            foreach (var stack in Group.Stacks.Values)
            {
                foreach (var chip in stack.Chips)
                {
                    if (!m_ChangeTypes.Contains(chip.Type))
                        m_ChangeTypes.Add(chip.Type);
                }
            }
        }

        public void Stop()
        {
            AnimateControlBar(StopTime);
            Group.Finish();
            Group.Clear();
        }

        public void Update(float _Time)
        {
            float moveStart = StartTime;
            float moveEnd = StopTime - SCALE_TIME;
            // Movement uses the time before the last SCALE_TIME seconds. Example: a state running
            // from 10 to 10.7 moves from 10 to 10.4, so at 10.2 the progress is 0.5.
            float progress = moveEnd != moveStart ? (_Time - moveStart) / (moveEnd - moveStart) : 1;
            if (progress >= 1.0f)
                AnimateControlBar(_Time);

            if (Group.Complete)
                return;

            Group.Update(progress);
            // At 90% progress the chips go to the owner's tray if one is found, the scales reset
            // to 1, and the group is finished and cleared.
            if (progress >= 0.9f)
            {
                GUIChipTray trayOwner = null;
                if (Group.Owner != null && !Group.Owner.Leave &&
                    Roulette.GUIPlayersAnim.GetChipTray(Group.Owner, ref trayOwner) && trayOwner != null)
                {
                    foreach (var stack in Group.Stacks.Values)
                    {
                        foreach (var chip in stack.Chips)
                        {
                            if (chip != null)
                                trayOwner.AddChipInTheEnd(Group.Owner, chip.Type, true);
                        }
                    }
                }

                SetScales(Mathf.Clamp01(1));
                Group.Finish();
                Group.Clear();
            }
        }

        /// <summary>
        /// Only groups owned by the local account drive the control bar. The placement sound plays
        /// at most once per state.
        /// </summary>
        private void AnimateControlBar(float _Time)
        {
            if (Group.Owner == null || Group.Owner.Leave || Group.Owner.Info.ID != Account.instance.ID)
                return;

            if (!m_SoundDone && Group.Stacks.Count > 0)
            {
                m_SoundDone = true;
                // If we can see ALL stacks - need to play sound just once
                if (Group.Owner.Info.ID == Account.instance.ID || Roulette.VisibleChipStackPlace.CanShowAll())
                    Roulette.PlayPlaceNextChipSfx();
            }

            float startShowTime = StopTime - SCALE_TIME;
            float endShowTime = StopTime;
            float phaseInTime = startShowTime + 0.5f * (endShowTime - startShowTime);
            if (phaseInTime == 0 || _Time < startShowTime || endShowTime == startShowTime)
            {
                SetScales(Mathf.Clamp01(1));
                return;
            }

            // The scale falls linearly to 0 at the middle of the last SCALE_TIME window and rises
            // back to 1 at StopTime. Example: with StopTime 10.7 the scale is 1 at 10.4, 0 at
            // 10.55 and 0.5 at 10.625.
            float phase = (phaseInTime - _Time) / (0.5f * (endShowTime - startShowTime));
            if (_Time > phaseInTime)
            {
                phase = (_Time - phaseInTime) / (0.5f * (endShowTime - startShowTime));
            }

            SetScales(Mathf.Clamp01(phase));
        }

        private void SetScales(float _Phase)
        {
            foreach (var chip in m_ChangeTypes)
                Roulette.GUIControlBar.AnimateChip(chip, _Phase);
        }
    }
}
