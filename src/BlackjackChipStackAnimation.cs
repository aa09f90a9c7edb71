/*
 * Re-stacks a bet pile with a sampled animation clip: chips lift to spread heights, then drop into
 * a neat column at the bet spot while their rotations ease to flat. Start skips all this, idling,
 * when the dealer animator reports the pile already matches the amount; otherwise it creates a
 * sampler object whose sampled y position drives the phase of every chip. Update eases rotations
 * and label positions until the sampler is done. Stop, also reached through Abort, flattens the
 * chips, re-stacks an oversized pile, labels only the top chip and destroys the sampler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameActions;
using UnityEngine;

public class BlackjackChipStackAnimation : GameAction
{
    private IChipInfoData m_ChipInfo;
    private List<Chip> m_Chips;
    private Quaternion[] m_SourceRots;
    private Vector3 m_BetPlace;
    private ChipStoreBlackjack m_ChipStore;
    private double m_FinalAmount;
    private PlayerBlackjack m_Player;
    private GameObject m_Sampler;
    private AnimationClip m_Clip;
    private AnimationSampler m_Anim;
    private float m_RotationPhase;
    private int m_Hand;
    private bool m_Idle;
    private IBjDj m_BjDj;
    private BlackjackDealerAnimator m_ChipAnimator;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;

    public 
        BlackjackChipStackAnimation(IChipInfoData _ChipInfo, BlackjackDealerAnimator _ChipAnimator, int _Hand, PlayerBlackjack _Player, ChipStoreBlackjack _ChipStore, List<Chip> _Chips,
        Vector3 _BetPlace, double _FinalAmount, IBjDj _BjDj, Action _OnStart, Action _OnFinish,
        bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_BjDj = _BjDj;
        m_ChipInfo = _ChipInfo;
        m_Chips = _Chips;
        m_BetPlace = _BetPlace;
        m_ChipStore = _ChipStore;
        m_FinalAmount = _FinalAmount;
        m_Player = _Player;
        m_ChipAnimator = _ChipAnimator;
        m_Hand = _Hand;
    }

    /// <summary>
    /// The lift spacing is 8 chip widths added to each chip's level.
    /// </summary>
    private float SpringMaxDistance { get { return 8f * m_ChipInfo.ChipWidth(); } }

    public override void Start()
    {
        // The result of ChipNumIsValid is negated: a pile that already matches the amount needs
        // no re-stack, so the action idles then. In idle it still calls OnStart and finishes right
        // away.
        bool numValid = !m_ChipAnimator.ChipNumIsValid(m_Player, m_FinalAmount, m_Hand);
        if (!numValid)
        {
            m_Idle = true;
            if (m_OnStart != null)
                m_OnStart();
            if (m_Instant)
                Pop();
            return;
        }
        m_Chips.RemoveAll(r => r == null);
        // Start rotations are taken after nulls are removed, so they line up with the list by
        // index.
        m_SourceRots = m_Chips.Select(x => x.transform.rotation).ToArray();
        m_RotationPhase = 0f;

        m_Sampler = new GameObject("sampler");
        // The clip's sampled y position becomes the 0–1 phase read by the callback.
        m_Clip = ResourceManager.Load("Animations/StackAnimation") as AnimationClip;

        foreach (Chip c in m_Chips)
        {
            c.LabelDisabled = false;
            c.UpdateLabelPos();
            c.EnableShadow(false);
        }

        if (m_Chips.Count > 1)
        {
            m_Chips[0].EnableShadow(true);
        }

        if ( m_BjDj != null )
            m_BjDj.StackSound(m_Chips.Count);

        // Up to phase 0.5 chips lift to the spread position; past it, Source is snapped to Target
        // and chips drop from the spread position into the stack.
        m_Anim = AnimationSampler.AttachSampler(m_Sampler.transform, _CurrPos => {
            float animationPhaze = _CurrPos.position.y;
            for (int i = 0; i < m_Chips.Count; i++)
            {
                if (m_Chips[i] == null)
                    continue;
                int count = m_Chips == null || m_Chips.Count == 0 ? 1 : Mathf.CeilToInt(m_Chips.Count / m_Chips.Count);
                if (count == 0)
                    count = 1;
                if ( animationPhaze > .5f && m_Chips[i].Source != m_Chips[i].Target )
                    m_Chips[i].Source = m_Chips[i].Target;
                if ( animationPhaze > .5f )
                    FinalAnimation(i, (animationPhaze - .5f) * 2f);
                else
                    UpAnimation(i, animationPhaze * 2f);
            }
        }, m_Clip, false, false);
        m_Anim.Start();
        // Re-stacking runs after the sampler starts but before Source is recorded, so the lift
        // begins from the re-stacked positions.
        if ( ChipMath.GetChipsAmount(m_ChipInfo, m_Chips) != m_FinalAmount )
            m_ChipStore.CrtBjChipStack(m_Chips, m_ChipInfo, m_FinalAmount, m_BetPlace, false, Int32.MaxValue);
        foreach (Chip chip in m_Chips)
        {
            if (chip != null)
                chip.Source = chip.transform.position;
        }
        if (m_OnStart != null)
            m_OnStart();
        if (m_Instant)
            Pop();
    }

    public override void Update()
    {
        InternalUpdate(false);
        if (Finished())
            Pop();
    }

    private void InternalUpdate(bool _Stop)
    {
        if (m_Idle)
            return;
        // Each frame adds deltaTime / clip length, about 0.0167 per frame for a 1 s clip at 60
        // fps; Quaternion.Lerp clamps the phase past 1, leaving chips flat.
        m_RotationPhase += Mathf.Clamp01(Time.deltaTime / m_Clip.length);
        if (_Stop == false)
        {
            // The bound on m_SourceRots guards against the list growing through re-stacking after
            // those rotations were recorded.
            for (int i = 0; i < m_Chips.Count && i < m_SourceRots.Length; i++)
            {
                m_Chips[i].transform.rotation = Quaternion.Lerp(m_SourceRots[i],
                    Quaternion.Euler(-90f, m_Chips[i].transform.eulerAngles.y, 0), m_RotationPhase);
            }
        }
        else
        {
            for (int i = 0; i < m_Chips.Count; i++)
            {
                m_Chips[i].transform.rotation = Quaternion.Euler(-90f, m_Chips[i].transform.eulerAngles.y, 0);
            }
        }
        foreach (Chip chip in m_Chips)
        {
            chip.UpdateLabelPos();
        }
    }

    private void UpAnimation(int _Index, float _Phase)
    {
        m_Chips[_Index].transform.position = Vector3.Lerp(
            m_Chips[_Index].Source,
            GetUpTarget(_Index),
            _Phase);
    }

    private void FinalAnimation(int _Index, float _Phase)
    {
        // Count / Count is integer division and gives 1 for any non-empty list, so stackId equals
        // the chip's index.
        int count = m_Chips == null || m_Chips.Count == 0 ? 1 : Mathf.CeilToInt(m_Chips.Count / m_Chips.Count);
        if (count == 0)
            count = 1;
        int stackId = Mathf.FloorToInt(((float)(_Index) / count));

        m_Chips[_Index].transform.position = Vector3.Lerp(
            GetUpTarget(_Index),
            GetStackTarget(stackId),
            _Phase);
    }

    private Vector3 GetStackTarget(int _Index)
    {
        return m_BetPlace + Vector3.up * m_ChipInfo.ChipWidth() * _Index;
    }

    private Vector3 GetUpTarget(int _Index)
    {
        // With a chip width of 0.03, index 2 lifts to 2 × (0.03 + 0.24) = 0.54 above the bet spot
        // and settles at 0.06.
        return m_BetPlace + Vector3.up * (m_ChipInfo.ChipWidth() + SpringMaxDistance) * _Index;
    }

    public override void Stop()
    {
        // OnFinish runs before the idle check, so an idle action still reports its finish.
        if (m_OnFinish != null)
            m_OnFinish();
        if (m_Idle)
            return;
        InternalUpdate(true);
        if (m_Chips.Count > m_ChipAnimator.MaxChipsNumForBet)
        {
            m_ChipStore.CrtBjChipStack(m_Chips, m_ChipInfo, m_FinalAmount, GetStackTarget(0), true, m_ChipAnimator.MaxChipsNumForBet);
        }
        if (!m_Anim.Done)
            m_Anim.Stop();
        foreach (Chip chip in m_Chips)
        {
            if (chip == null)
                continue;
            chip.EnableShadow(false);
            chip.Source = chip.transform.position;
            chip.Target = chip.Source;
            // Only the last chip keeps a visible label showing the final amount; every chip below
            // it has its label hidden.
            if (m_Chips.IndexOf(chip) == m_Chips.Count - 1 )
            {
                chip.transform.rotation = Quaternion.Euler(-90f, chip.transform.eulerAngles.y, chip.transform.eulerAngles.z);
                chip.SetLabelRotation(ChipStore.ChipLabelToPlayerRotation(m_Player));
                chip.SetText(m_FinalAmount);
                chip.UpdateLabelPos();
                chip.LabelDisabled = false;
            }
            else
            {
                chip.LabelDisabled = true;
            }
        }
        if (m_Sampler!= null)
            UnityEngine.Object.DestroyImmediate(m_Sampler);
        // After every shadow is turned off, only the bottom chip casts one.
        if (m_Chips.Count > 0)
            m_Chips[0].EnableShadow(true);
    }

    public override void Abort()
    {
        Stop();
    }

    public bool Finished()
    {
        // An idle action finishes at once; otherwise it waits for the sampler clip to end.
        return m_Idle || m_Anim.Done;
    }
}
