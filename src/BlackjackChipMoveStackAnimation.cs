/*
 * Slides a pile of chips horizontally to a target transform over a fixed time. Start first
 * re-stacks the pile through the chip store when its value differs from the wanted amount, then
 * gives each chip a target at the target's x and z but its own height. Update lerps by elapsed
 * time until Finished. Stop, also reached through Abort, snaps every chip to its target.
 */
using System;
using System.Collections.Generic;
using GameActions;
using UnityEngine;

public class BlackjackChipMoveStackAnimation : GameAction
{
    private List<Chip> m_Chips;
    private Transform m_Target;
    private float m_StartTime;
    private float m_Time;
    private IChipInfoData m_ChipInfo;
    private double m_FinalAmount;
    private ChipStoreBlackjack m_ChipStore;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackChipMoveStackAnimation(IChipInfoData _ChipInfo, ChipStoreBlackjack _ChipStore, List<Chip> _Chips, Transform _Target, float _Time, double _Amount, Action _OnStart, Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Chips = _Chips;
        m_Target = _Target;
        m_Time = _Time;
        m_ChipInfo = _ChipInfo;
        m_FinalAmount = _Amount;
        m_ChipStore = _ChipStore;
    }

    public override void Start()
    {
        m_StartTime = Time.time;

        // Re-stacking runs before Source and Target are recorded, so chips it leaves in the list
        // get positions too.
        if ( ChipMath.GetChipsAmount(m_ChipInfo, m_Chips) != m_FinalAmount )
            m_ChipStore.CrtBjChipStack(m_Chips, m_ChipInfo, m_FinalAmount, m_Target.position, false, Int32.MaxValue);

        foreach (Chip chip in m_Chips)
        {
            chip.Source = chip.transform.position;
            // Keeping each chip's own y moves the stack as a whole without flattening it.
            chip.Target = new Vector3(m_Target.position.x, chip.transform.position.y, m_Target.position.z);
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
        float length = Time.time - m_StartTime;
        // The ratio passes 1 on late frames, but Vector3.Lerp clamps it, so chips stop at their
        // targets.
        float lerp = _Stop ? 1f : length / m_Time;        

        foreach( Chip chip in m_Chips )
        {
            chip.transform.position = Vector3.Lerp(chip.Source, chip.Target, lerp);
            if ( _Stop )
                chip.Source = chip.Target;

        }
    }

    public override void Stop()
    {
        InternalUpdate(true);
        if (m_OnFinish != null)
            m_OnFinish();
    }

    public override void Abort()
    {
        Stop();
    }

    public bool Finished()
    {
        // Finished uses only m_Time; there is no delay term.
        return Time.time - m_StartTime >= m_Time;
    }
}
