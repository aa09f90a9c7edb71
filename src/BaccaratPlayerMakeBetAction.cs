/*
 * Animates a bet. Chips worth the bet are created one after another, each taking a chip of its
 * type out of the player's tray, and are flown from the chip source to a stacked position on the
 * target cell. Update creates chips as their launch times pass, moves them and pops when the total
 * time is up. Chips join the cell only in Stop, which snaps them to their targets, hides them,
 * adds them to the cell and puts any shortfall onto the top chip's Cost.
 */
using System;
using System.Collections.Generic;
using Core;
using GameActions;
using UnityEngine;

public class BaccaratPlayerMakeBetAction : GameAction
{
    /// <summary>
    /// This is the longest allowed animation in seconds; CountAnimationTime shrinks the timing to
    /// fit within it.
    /// </summary>
    private const float MAX_ANIMATION_LEN = 1f;
    private const float OFFSET_TIME = 0.05f;
    private const float SHOOT_TIME = 0.13f;

    private Baccarat m_Bcc;
    private PlayerBaccarat m_Player;
    private BaccaratCell m_TargetCell;
    private BccCellType m_CellType;
    private Action m_Start;
    private Action m_Finish;
    private ChipStoreBaccarat m_ChipStore;
    private IChipFrom m_ChipFrom;
    private IChipTo m_ChipTo;
    private IChipTray m_ChipTray;
    private List<ChipType> m_Types;
    private List<Chip> m_NewChips = new List<Chip>();
    private List<ChipType> m_SpecificTypes;

    private float m_OffsetTime;
    private float m_ShootTime;
    private float m_StartTime;
    private long m_Bet;
    private int m_StartChipsNum;
    private bool m_Instant;
    private bool m_Finished = false;
    private bool m_SoundPlayed = false;

    public BaccaratPlayerMakeBetAction(PlayerBaccarat _Player, ChipStoreBaccarat _ChipStore, Baccarat _Bcc, long _Bet, BccCellType _CellType, IChipFrom _ChipFrom, IChipTo _ChipTo, IChipTray _ChipTray,
        List<ChipType> _SpecificTypes = null, Action _Start = null, Action _Finish = null, bool _Instant = false)
    {
        m_Player = _Player;
        m_Bcc = _Bcc;
        m_Bet = _Bet;
        m_CellType = _CellType;
        m_ChipStore = _ChipStore;
        m_ChipFrom = _ChipFrom;
        m_ChipTo = _ChipTo;
        m_ChipTray = _ChipTray;
        m_SpecificTypes = _SpecificTypes;
        m_Start = _Start;
        m_Finish = _Finish;
        m_Instant = _Instant;
    }

    public override void Start()
    {
        m_OffsetTime = OFFSET_TIME;
        m_ShootTime = SHOOT_TIME;
        m_StartTime = Time.time;

        // Given types are used as they are. Otherwise the absolute bet is split into chip types,
        // with the animator's MaxChipsNumForBet passed as the limit.
        m_Types = m_SpecificTypes != null ? m_SpecificTypes : ChipMath.ChangeChips(m_Bcc, Math.Abs(m_Bet), true, m_Bcc.DealerAnimator.MaxChipsNumForBet);
        m_TargetCell = m_Bcc.GetCell(m_CellType, m_Player.PlaceIndex);
        CountAnimationTime();

        if (m_Start != null)
        {
            m_Start();
        }

        // No chips, instant mode, or a source equal to the first chip's target leaves nothing to
        // fly, so the action pops at once.
        if (m_Instant || m_Types.Count == 0
            || m_ChipFrom.GetInputPos(m_Player, m_Types[0]) == m_ChipTo.GetChipToTarget(m_Player, m_Types[0]))
        {
            Pop();
        }
    }

    public override void Stop()
    {
        InternalUpdate(true);

        var targetChips = m_TargetCell.GetChipsByOwner(m_Player);
        var bet = ChipMath.GetChipsAmount(m_Bcc, m_NewChips);
        // Puts any gap between the bet and the created chips' value on the player's top chip in
        // the cell. For example, chips worth 1000 for a bet of 1050 raise that chip's Cost by 50.
        var diff = Math.Abs(m_Bet) - bet;
        if (diff != 0 && targetChips.Count > 0)
        {
            var toUpdateChip = targetChips[targetChips.Count - 1];
            if (toUpdateChip.Valid())
            {
                toUpdateChip.Cost += diff;
            }

            m_TargetCell.Invalidate();
        }

        if (!m_Finished)
        {
            m_Finished = true;
        }

        if (m_Finish != null)
        {
            m_Finish();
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

    public bool Finished()
    {
        return (Time.time - m_StartTime) / TotalTime() >= MAX_ANIMATION_LEN;
    }

    public override void Abort()
    {
        Stop();
    }

    private void InternalUpdate(bool _Stop)
    {
        int needChipsToMove = !_Stop ? Mathf.FloorToInt((Time.time - m_StartTime) / m_OffsetTime) : m_Types.Count - 1;
        // This loop catches up: it creates every chip whose launch time has passed, even when a
        // frame covers several offsets.
        while (m_NewChips.Count <= needChipsToMove && m_NewChips.Count < m_Types.Count)
        {
            var chip = CreateChip(m_Types[m_NewChips.Count]);
            // Each new chip is aimed one chip width higher than the one before it, so the third
            // chip's target is lifted by 2 * ChipWidth.
            m_ChipTray.RemoveChip(m_Player, chip.Type, false);
            chip.Source = m_ChipFrom.GetInputPos(m_Player, chip.Type) + new Vector3(0f, 1f, 0f) * 0.1f;
            chip.Target = m_ChipTo.GetChipToTarget(m_Player, chip.Type) + (m_NewChips.Count * m_Bcc.ChipWidth() * Vector3.up);
            chip.transform.localRotation = m_ChipTo.GetChipToRot();
            chip.SetLabelRotation(ChipStore.ChipLabelDefaultRotation());
            m_NewChips.Add(chip);
        }

        for (var i = 0; i < m_NewChips.Count; ++i)
        {
            var chip = m_NewChips[i];
            if (!chip.Valid()) // check is chip not utilized / exists, etc
                continue;

            float startTime = i * m_OffsetTime;
            float elapsedTime = Mathf.Max(0f, Time.time - (m_StartTime + startTime));
            float phase = !_Stop ? Mathf.Clamp01(elapsedTime / m_ShootTime) : 1f;
            MoveChip(chip, phase);

            // Chips are only moved during Update; they are handed to the cell here, on stop, once
            // their phase is 1.
            if (_Stop)
            {
                FinishMoveChip(chip);
            }
        }
    }

    private void FinishMoveChip(Chip _Chip)
    {
        _Chip.Source = _Chip.transform.position;
        _Chip.Target = _Chip.Source;
        _Chip.LabelDisabled = true;
        _Chip.Invisible = true;

        // The sound plays once per action, for the first landed chip, using the cell's chip count
        // from before that chip is added.
        if (!m_SoundPlayed)
        {
            m_Bcc.SoundStore.ManualPlayerChipOnChips(new ChipsCountInfo(m_Types.Count - 1, m_Types.Count - 1 + m_TargetCell.Chips.Count), m_TargetCell.GetWinPosition());
            m_SoundPlayed = true;
        }

        m_TargetCell.AddChip(m_Player.PlaceIndex, _Chip);
    }

    private void MoveChip(Chip _Chip, float _Phase)
    {
        _Chip.transform.position = Utility.EaseOutQuadFunc(_Chip.Source, _Chip.Target, _Phase);
        // Lifts the eased path into an arc. The extra height is half the flight distance times the
        // phase up to 0.5, and times 1 - phase after that, peaking at a quarter of the distance.
        // For example, a 2-unit flight rises 0.5 at phase 0.5.
        float middle = 0.5f * Vector3.Distance(_Chip.Source, _Chip.Target);
        float pos = _Phase <= 0.5f ? _Chip.transform.position.y + middle * _Phase : _Chip.transform.position.y + middle * (1f - _Phase);
        _Chip.transform.position = new Vector3(_Chip.transform.position.x, pos, _Chip.transform.position.z);
    }

    private float TotalTime()
    {
        return m_ShootTime + (m_Types.Count - 1) * m_OffsetTime;
    }

    private void CountAnimationTime()
    {
        // Scales shoot and offset times by the same ratio, keeping their 0.05 : 0.13 proportion,
        // so the total becomes MAX_ANIMATION_LEN. For example, 21 chips take 0.13 + 20 * 0.05 =
        // 1.13 s; the ratio is about 0.885, giving a shoot time of about 0.115 s and an offset of
        // about 0.044 s.
        float totalTime = TotalTime();
        if (totalTime > MAX_ANIMATION_LEN)
        {
            float offsetTimeFactor = m_OffsetTime / m_ShootTime;
            float ratio = MAX_ANIMATION_LEN / totalTime;
            m_ShootTime *= ratio;
            m_OffsetTime = offsetTimeFactor * m_ShootTime;
        }
    }

    private Chip CreateChip(ChipType _ChipType)
    {
        return m_ChipStore.CreateChip(m_Player, _ChipType, false);
    }
}
