/*
 * Moves chips from a table stack to the player's tray. Start picks the chips and records the start
 * time. Each Update launches chips one offset apart, moves every launched chip along an arc and
 * adds it to the tray when its flight ends, popping once the last flight's time is up. Stop lands
 * every remaining chip at once, utilizes the stack and then calls m_OnFinish.
 */
using System;
using System.Collections.Generic;
using Core;
using GameActions;
using UnityEngine;

public class BaccaratPlayerCollectChipsAction : GameAction
{
    /// <summary>
    /// Launch spacing and per-chip flight time, in seconds. n chips take (n - 1) * 0.1 + 0.2
    /// seconds, for example 0.6 s for five.
    /// </summary>
    private const float OFFSET_TIME = 0.1f;
    private const float SHOOT_TIME = 0.2f;

    private PlayerBaccarat m_Player;
    private TableChipStack m_CellStack;
    private IChipTray m_ChipTray;
    private IChipTo m_ChipTo;
    private List<Chip> m_ForRemoveChips;
    private List<Chip> m_AnimChips;
    private Action m_OnStart;
    private Action m_OnFinish;
    private bool m_Instant;

    private float m_OffsetTime;
    private float m_ShootTime;
    private float m_StartTime;

    /// <summary>
    /// A value of -1 collects the whole stack; any other value caps how many chips are taken.
    /// </summary>
    private int m_CollectFromTopCount;
    private Action m_OnFinishMovingChipToTray;

    public BaccaratPlayerCollectChipsAction(PlayerBaccarat _Player, TableChipStack _CellStack, IChipTray _ChipTray, IChipTo _ChipTo,
        Action _Start = null, Action _Finish = null, bool _Instant = false, int _CollectFromTopCount = -1, Action _OnFinishMovingChipToTray = null)
    {
        m_Player = _Player;
        m_CollectFromTopCount = _CollectFromTopCount;
        m_CellStack = _CellStack;
        m_ChipTray = _ChipTray;
        m_ChipTo = _ChipTo;
        m_OnStart = _Start;
        m_OnFinish = _Finish;
        m_Instant = _Instant;
        m_OnFinishMovingChipToTray = _OnFinishMovingChipToTray;
    }

    public override void Start()
    {
        m_OffsetTime = OFFSET_TIME;
        m_ShootTime = SHOOT_TIME;
        m_StartTime = Time.time;

        m_ForRemoveChips = new List<Chip>();
        List<Chip> chips = m_CellStack.GetGeneralList();
        // Walks from the end of the list, so the last chips are queued first. The count check
        // follows the add, so a count of 0 still takes one chip.
        for (var i = chips.Count - 1; i >= 0; i--)
        {
            var chip = chips[i];
            m_ForRemoveChips.Add(chip);
            if (m_ForRemoveChips.Count >= m_CollectFromTopCount && m_CollectFromTopCount != -1)
            {
                break;
            }
        }

        m_AnimChips = new List<Chip>();

        if (m_OnStart != null)
        {
            m_OnStart();
        }

        // Instant mode, or a player no longer in the game, skips the timed flight and pops at
        // once. Stop lands all selected chips whenever it runs.
        if (m_Instant || IsCorrupted())
        {
            Pop();
        }
    }

    public override void Stop()
    {
        InternalUpdate(true);

        if (m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Update()
    {
        InternalUpdate(false);

        if (Finished())
        {
            Pop();
        }
    }

    public override void Abort()
    {
        Stop();
    }

    bool IsCorrupted()
    {
        return m_Player.InGame() == false;
    }

    bool Finished()
    {
        return (Time.time - m_StartTime) / TotalTime() >= 1;
    }

    private void InternalUpdate(bool _Stop)
    {
        int needChipsToMove = !_Stop ? Mathf.FloorToInt((Time.time - m_StartTime) / m_OffsetTime) : m_ForRemoveChips.Count - 1;
        // Every chip up to needChipsToMove that is not yet launched is launched in queue order, so a
        // frame that skips several offsets launches all of them. On stop every remaining chip is
        // launched and lands at once.
        while (m_AnimChips.Count < m_ForRemoveChips.Count && m_AnimChips.Count <= needChipsToMove)
        {
            var chip = m_ForRemoveChips[m_AnimChips.Count];
            chip.Source = chip.transform.position;
            chip.SourceRot = chip.transform.rotation;
            chip.Target = m_ChipTo.GetChipToTarget(m_Player, chip.Type);
            chip.TargetRot = m_ChipTo.GetChipToRot();
            chip.Invisible = false;
            chip.LabelDisabled = false;
            m_AnimChips.Add(chip);
        }

        for (var i = 0; i < m_AnimChips.Count; ++i)
        {
            var chip = m_AnimChips[i];
            if (!chip.Valid())
                continue;

            // A launched chip is detached from its cell on every frame in which it is still valid;
            // the stack itself is utilized only on stop.
            if (chip.Cell != null)
            {
                chip.Cell.RemoveChip(chip);
            }

            // Chip i launches i offsets after the start. For example, chip 1 at 0.2 s has had 0.1
            // s of flight, giving phase 0.5. On stop every phase is forced to 1.
            float startTime = i * m_OffsetTime;
            float elapsedTime = Mathf.Max(0f, Time.time - (m_StartTime + startTime));
            float phase = !_Stop ? Mathf.Clamp01(elapsedTime / m_ShootTime) : 1f;
            MoveChip(chip, phase);

            // A chip stays in m_AnimChips after landing. The Valid checks keep it from being moved
            // or added to the tray again, because FinishAnimateChip utilizes it.
            if (phase >= 1f)
            {
                FinishAnimateChip(chip);
            }
        }

        if (_Stop)
        {
            m_CellStack.Utilize();
            m_AnimChips.Clear();
        }
    }

    private void MoveChip(Chip _Chip, float _Phase)
    {
        if (!_Chip.Valid())
        {
            return;
        }

        _Phase = EaseFunction.EaseOut.Get(_Phase);

        _Chip.transform.position = Vector3.Lerp(_Chip.Source, _Chip.Target, _Phase);
        // Arc height: over the first half of the eased phase p it rises linearly as 2p, from 0 to
        // 1. Over the second half it is EaseOut of 2 - 2p. The result is then scaled by 0.4 units
        // above the straight path.
        float height = _Phase - 0.5f;
        if (height < 0f)
        {
            height = 1f + height / 0.5f;
        }
        else
        {
            height = EaseFunction.EaseOut.Get(1f - height / 0.5f);
        }
        _Chip.transform.position += Vector3.up * height * 0.4f;

        _Chip.transform.rotation = Quaternion.Lerp(_Chip.SourceRot, _Chip.TargetRot, _Phase);
    }

    void FinishAnimateChip(Chip _Chip)
    {
        if (!_Chip.Valid())
        {
            return;
        }

        m_ChipTray.AddChipInTheEnd(m_Player, _Chip.Type, true, false);
        _Chip.Utilize();

        if (m_OnFinishMovingChipToTray != null)
        {
            m_OnFinishMovingChipToTray();
        }
    }

    float TotalTime()
    {
        return (m_ForRemoveChips.Count - 1) * m_OffsetTime + m_ShootTime;
    }
}
