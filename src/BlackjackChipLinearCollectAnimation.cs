/*
 * Flies chips one after another from where they lie into a chip tray along arcs, then registers
 * each landed chip with the tray and utilizes it. Start takes the chips out of the caller's list,
 * records each chip's position, rotation and a random arc height, and fits the timing into one
 * second. Update moves every chip by elapsed time and pops the action once Finished says the
 * delays and flight are over. Stop, also reached through Abort, lands every remaining chip at
 * once.
 */
using System;
using System.Collections.Generic;
using GameActions;
using UnityEngine;

public class BlackjackChipLinearCollectAnimation : GameAction
{
    private const float MAX_ANIMATION_TIME = 1f;
    private List<Chip> m_Chips;
    private float m_StartTime;
    private PlayerBase m_Player;
    private IChipTray m_Tray;
    private IChipFrom m_ChipSource;
    private Dictionary<Chip, Quaternion> m_SourceRotations;
    private Dictionary<Chip, float> m_Heights;
    private float m_StartTimeDelay;
    private float m_StopTimeDelay;
    private IBjDj m_BjDj;
    private int m_SoundCounter;
    private int m_RemoveFromTopNum;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackChipLinearCollectAnimation(PlayerBase _Player, List<Chip> _Chips, IChipTray _Tray, IChipFrom _ChipSource, IBjDj _BjDj, Action _OnStart, Action _OnFinish, bool _Instant, float _StartTimeDelay = 0f, float _StopTimeDelay = .5f, int _RemoveFromTopNum = -1)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_BjDj = _BjDj;
        m_Player = _Player;
        m_Tray = _Tray;
        m_ChipSource = _ChipSource;
        m_Chips = _Chips;
        m_StartTimeDelay = _StartTimeDelay;
        m_StopTimeDelay = _StopTimeDelay;
        m_RemoveFromTopNum = _RemoveFromTopNum;
    }

    private float ShootTime { get; set; }
    private float OffsetTime { get; set; }

    public override void Start()
    {
        // With a count given, only the top N chips fly: N is capped at the list size and those
        // chips are cut from the end of the caller's list, so 5 chips with N = 2 animates the last
        // two and leaves three.
        if (m_RemoveFromTopNum != -1 && m_Chips.Count > 0)
        {
            m_RemoveFromTopNum = Math.Min(m_Chips.Count, m_RemoveFromTopNum);
            List<Chip> toAnimate = new List<Chip>(m_Chips); //animate from top of stack
            m_Chips.RemoveRange(m_Chips.Count - m_RemoveFromTopNum, m_RemoveFromTopNum);
            m_Chips = toAnimate.GetRange(toAnimate.Count - m_RemoveFromTopNum, m_RemoveFromTopNum);
        }

        // The chips are copied into a fresh list and their source list is emptied, so the caller's
        // list no longer holds the chips that fly.
        List<Chip> chips = m_Chips;

        m_Chips = new List<Chip>();

        m_Chips.AddRange(chips);

        m_Chips.RemoveAll(r => r == null);

        chips.Clear();

        m_SoundCounter = m_Chips.Count - 1;
        ShootTime = .2f;
        OffsetTime = .1f;
        m_StartTime = Time.time;
        m_SourceRotations = new Dictionary<Chip, Quaternion>();
        m_Heights = new Dictionary<Chip, float>();
        foreach (Chip chip in m_Chips)
        {
            if (chip == null || chip.InStore)
                continue;

            chip.Source = chip.transform.position;
            if (!m_SourceRotations.ContainsKey(chip))
                m_SourceRotations.Add(chip, chip.transform.rotation);

            if (!m_Heights.ContainsKey(chip))
                m_Heights.Add(chip, UnityEngine.Random.Range(.15f, 1f));

            chip.SetText((double)chip.Cost);
            chip.LabelDisabled = false;
        }
        // Scaling keeps the ratio of gap to flight time: 10 chips give 10 × 0.1 + 0.1 = 1.1 s, so
        // both shrink by 1/1.1 to about 0.182 and 0.091, a total of exactly 1 s.
        float totTime = TotalTime();
        if (totTime > MAX_ANIMATION_TIME)
        {
            float offsetRatio = OffsetTime / ShootTime;
            float timeScale = MAX_ANIMATION_TIME / totTime;

            ShootTime *= timeScale;
            OffsetTime = offsetRatio * ShootTime;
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

    private float TotalTime()
    {
        // Chips launch OffsetTime apart and the last one still flies ShootTime, hence Count ×
        // OffsetTime plus ShootTime − OffsetTime.
        return m_Chips.Count * OffsetTime + (ShootTime - OffsetTime); 
    }

    private void InternalUpdate(bool _Stop)
    {
        // Nothing moves before the start delay unless a forced stop must place every chip.
        if (Time.time - m_StartTimeDelay - m_StartTime < 0f && !_Stop)
            return;

        for (int i = m_Chips.Count - 1; i >= 0; i--)
        {
            Chip chip = m_Chips[i];

            if (chip == null || chip.InStore)
                continue;

            if (!m_Heights.ContainsKey(chip) || !m_SourceRotations.ContainsKey(chip))
                continue;

            // Counting from the end makes the top chip launch first: with 3 chips, index 2 starts
            // at 0, index 1 after OffsetTime and index 0 after twice that.
            float launchOffset = (m_Chips.Count - 1 - i) * OffsetTime;
            float time = Mathf.Max(0f, Time.time - m_StartTimeDelay - (m_StartTime + launchOffset));

            if (time > 0f || _Stop)
                chip.EnableShadow(false);

            float t = _Stop ? 1f : Mathf.Clamp01(time / ShootTime);
            Vector3 start = chip.Source;
            float height1 = start.y;
            start.Set(start.x, 0f, start.z);
            Vector3 end = m_Tray.GetNextPos();
            end.Set(end.x, 0f, end.z);
            Vector3 middle = (end + start) / 2f;

            Vector3 middleLerpStartEnd = Vector3.Lerp(start, end, t);
            float chipHeight = m_Heights[chip];
            // xx scales a parabola over horizontal distance, so a chip rises its random height
            // above its source y at the midpoint and comes back to that y at the tray.
            float xx = chipHeight / (start - middle).sqrMagnitude;
            float currentHeight = -xx * (middleLerpStartEnd - middle).sqrMagnitude + chipHeight + height1;

            chip.transform.position = new Vector3(middleLerpStartEnd.x, currentHeight, middleLerpStartEnd.z);
            chip.transform.rotation = Quaternion.Lerp(m_SourceRotations[chip], m_ChipSource.GetInputRot(), t);

            if (t >= .8f && m_BjDj != null && m_SoundCounter == i)
            {
                --m_SoundCounter;
            }

            if (_Stop || Mathf.Approximately(1f, t))
            {
                chip.Source = chip.transform.position;
                chip.Target = chip.Source;

                // Each landed or force-stopped chip is added at the end of the tray by type before
                // being utilized.
                m_Tray.AddChipInTheEnd(m_Player, chip.Type, false, false);
                chip.Utilize();
            }
        }
    }

    public override void Stop()
    {
        InternalUpdate(true);
        m_Chips.Clear();

        if (m_OnFinish != null)
            m_OnFinish();
    }

    public override void Abort()
    {
        Stop();
    }

    public bool Finished()
    {
        // Both delays count toward the length: a 1 s flight, no start delay and the default 0.5 s
        // stop delay end the action after 1.5 s.
        return (Time.time - m_StartTime) / (TotalTime() + m_StartTimeDelay + m_StopTimeDelay) >= 1f;
    }
}
