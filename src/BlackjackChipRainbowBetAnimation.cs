/*
 * Builds a bet by spawning chips of computed or given types one by one at the player's chip
 * source, taking each out of the tray and flying it onto the bet spot. InternalUpdate creates
 * chips as time passes, at one per OffsetTime, then moves each through a short draw phase toward a
 * point in front of its source and an arc onto the pile. The new chips are appended to the
 * caller's pile list, so both lists grow together. Stop, also reached through Abort, creates and
 * lands any chips still owed, re-stacks an oversized pile and sets the labels and text on the top
 * chips.
 */
using System;
using System.Collections.Generic;
using GameActions;
using UnityEngine;
using Object = UnityEngine.Object;

public class BlackjackChipRainbowBetAnimation : GameAction
{
    private const float MAX_ANIMATION_LEN = 1f;
    private double m_Amount;
    private ChipStoreBlackjack m_Store;
    private List<Chip> m_Chips;
    private Dictionary<Chip, TransformPoints> m_TransformPoints;
    private IChipInfoData m_ChipInfo;
    private List<ChipType> m_Types;
    private float m_StartTime;
    private IChipTray m_ChipTray;
    private IChipFrom m_ChipSource;
    private Vector3 m_To;
    private PlayerBase m_Player;
    private List<Chip> m_PreChips;
    private double m_CostOfChips;
    private double m_FinalAmount;
    private List<ChipType> m_SpecificTypes;
    private BlackjackDealerAnimator m_Dealer;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackChipRainbowBetAnimation(PlayerBase _Player, IChipInfoData _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount,
        IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, List<ChipType> _SpecificTypes, IBjDj _BjDj, BlackjackDealerAnimator _Dealer, Action _OnStart, Action _OnFinish,
        bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Dealer = _Dealer;
        m_Amount = _Amount;
        m_Store = _ChipStore;
        m_ChipInfo = _ChipInfo;
        m_ChipTray = _ChipTray;
        m_ChipSource = _ChipSource;
        m_To = _To;
        m_Player = _Player;
        m_PreChips = _Chips;
        m_Chips = new List<Chip>();
        m_SpecificTypes = _SpecificTypes;
    }

    private float ShootTime { get; set; }
    private float OffsetTime { get; set; }

    private float DrawPhase { get { return .2f; } }

    public override void Start()
    {
        ShootTime = .3f;
        OffsetTime = .175f;
        // Without given types the amount is split into chip types, limited to the dealer's chip
        // count per bet; given types are copied.
        m_Types = m_SpecificTypes == null ? ChipMath.ChangeChips(m_ChipInfo, (long)m_Amount, true, m_Dealer.MaxChipsNumForBet) : new List<ChipType>(m_SpecificTypes);
        m_StartTime = Time.time;
        m_TransformPoints = new Dictionary<Chip, TransformPoints>();
        m_CostOfChips = ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips);
        // m_FinalAmount, the pile's value before the animation plus the bet, is the text shown on
        // the top chip.
        m_FinalAmount = m_CostOfChips + m_Amount;

        // With 0.3 s flights 0.175 s apart the total is Count × 0.175 + 0.125, so up to 5 chips
        // fit in one second and 6 (1.175 s) get both times scaled down by the same ratio.
        float totTime = TotalTime();
        if (totTime > MAX_ANIMATION_LEN)
        {
            float offsetRatio = OffsetTime/ShootTime;
            float timeScale = MAX_ANIMATION_LEN/totTime;

            ShootTime *= timeScale;
            OffsetTime = offsetRatio*ShootTime;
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
        return m_Types.Count * OffsetTime + (ShootTime - OffsetTime); 
    }

    private struct TransformPoints
    {
        public Quaternion SourceRot;
        public Quaternion TargetRot;
        public Vector3 DrawPos;
        public float Height;
    }
    private void InternalUpdate(bool _Stop)
    {
        // Chip k is created once k × OffsetTime has passed, which matches the launch offset i ×
        // OffsetTime used below; a forced stop creates every chip still missing.
        int numWhichShouldStarted = _Stop ? m_Types.Count : Mathf.FloorToInt((Time.time - m_StartTime)/OffsetTime);
        while ( numWhichShouldStarted >= m_Chips.Count && m_Chips.Count < m_Types.Count)
        {
            Chip chip = CreateChip(m_Store, m_Types[m_Chips.Count]);
            m_CostOfChips += chip.Cost + chip.FakeCost;
            chip.Source = m_ChipSource.GetInputPos(m_Player, chip.Type);
            chip.transform.rotation = m_ChipSource.GetInputRot();
            // m_PreChips grows as chips are added, so each new chip's target sits 0.03 higher than
            // the previous one.
            chip.Target = m_To + UnityEngine.Vector3.up*.03f*m_PreChips.Count;
            m_ChipTray.RemoveChip(m_Player, chip.Type, true);
            chip.transform.position = chip.Source;
            m_Chips.Add(chip);
            // Only the first chip of an empty bet gets a shadow.
            if ( m_Chips.Count == 1 && m_PreChips.Count == 0 )
                chip.EnableShadow(true);
            m_PreChips.Add(chip);

            Quaternion rotation = Quaternion.Euler(-90f, UnityEngine.Random.Range(0,360), 0f);
            // The last chip is turned so its label faces the player; the others get a random yaw.
            if (m_Types.Count == m_Chips.Count)
                rotation = Quaternion.Euler(new Vector3(-90f, ChipStore.ChipLabelToPlayerRotation(m_Player).eulerAngles.z - chip.Label.transform.localEulerAngles.z, chip.transform.eulerAngles.z));

            if ( !m_TransformPoints.ContainsKey(chip) )
                m_TransformPoints.Add(chip, new TransformPoints(){ SourceRot = chip.transform.rotation, TargetRot = rotation, DrawPos = chip.Source + .3f*chip.transform.forward + .1f*UnityEngine.Vector3.up, Height = UnityEngine.Random.Range(.15f, 1f)});
        }

        for (int i = 0; i < m_Chips.Count; i++)
        {
            Chip chip = m_Chips[i];

            if (chip == null || chip.InStore)
                continue;

            float launchOffset = i * OffsetTime;
            float time = Mathf.Max(0f, Time.time - (m_StartTime + launchOffset));
            float t = _Stop ? 1f : Mathf.Clamp01(time / ShootTime);

            // The first 20% of a flight is the draw phase; Source is overwritten with the current
            // position each frame, so the arc starts where the draw ended.
            if (t <= DrawPhase)
            {
                float drawPhaseTime = t/DrawPhase;

                TransformPoints transformPoints;
                if ( m_TransformPoints.TryGetValue(chip, out transformPoints) )
                {
                    chip.transform.position = Vector3.Lerp(chip.Source, transformPoints.DrawPos, drawPhaseTime);
                }
                chip.Source = chip.transform.position;
            }
            else if (t <= 1f)
            {
                // ct maps t from 0.2–1 onto 0–1, so t = 0.6 gives ct = 0.5.
                float ct = ( t - DrawPhase ) / ( 1f - DrawPhase );
                Vector3 start = chip.Source;
                start.Set(start.x, 0f, start.z);
                Vector3 end = chip.Target;
                end.Set(end.x, 0f, end.z);
                Vector3 middle = (end + start) / 2f;

                Vector3 middleLerpStartEnd = Vector3.Lerp(start, end, ct);
                float chipHeight = 0f;
                TransformPoints transformPoints;
                if (m_TransformPoints.TryGetValue(chip, out transformPoints))
                {
                    chipHeight = transformPoints.Height;
                    chip.transform.rotation = Quaternion.Lerp(transformPoints.SourceRot, transformPoints.TargetRot, ct);
                }
                // The arc peaks at the chip's random height above the target y at the midpoint and
                // ends at the target y.
                float xx = chipHeight / (end - middle).sqrMagnitude;
                if ((end - middle).sqrMagnitude == 0f)
                {
                    Print.LogError("start == end");
                    float currentHeight = -(middleLerpStartEnd - middle).sqrMagnitude + chipHeight + chip.Target.y;
                    chip.transform.position = new Vector3(middleLerpStartEnd.x, currentHeight, middleLerpStartEnd.z);
                }
                else
                {
                    float currentHeight = -xx*(middleLerpStartEnd - middle).sqrMagnitude + chipHeight + chip.Target.y;
                    chip.transform.position = new Vector3(middleLerpStartEnd.x, currentHeight, middleLerpStartEnd.z);
                    
                }
            }

            // The top chip shows the final amount once it lands.
            if (Mathf.Approximately(t, 1f) && i == m_Types.Count - 1)
            {
                chip.SetText(m_FinalAmount);
            }
            if (_Stop)
            {
                if (Mathf.Approximately(t, 1f) && i == m_Types.Count - 1)
                {
                    chip.SetText(m_FinalAmount);
                }
                chip.Source = chip.transform.position;
                chip.Target = chip.Source;
                TransformPoints transformPoints;
                if (m_TransformPoints.TryGetValue(chip, out transformPoints))
                {
                    chip.transform.rotation = transformPoints.TargetRot;
                }
            }
        }

    }

    public override void Stop()
    {
        InternalUpdate(true);

        double costOfPreviousChips = ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips);

        // A pile that is now longer than the dealer allows is re-stacked at the bet spot.
        if (m_PreChips.Count > m_Dealer.MaxChipsNumForBet)
        {
            m_Store.CrtBjChipStack(m_PreChips, m_ChipInfo,
                costOfPreviousChips, m_To, true, m_Dealer.MaxChipsNumForBet);
        }

        long finalCost = 0;
        int top = m_PreChips.Count - 1;

        for (int i = 0; i < m_PreChips.Count; i++)
        {
            Chip chip = m_PreChips[i];
            if (chip == null || chip.InStore)
                continue;

            finalCost += chip.Cost;
            // With 6 chips top is 5, so chips 0 and 1 lose their labels if this action created
            // them, while chips 2 to 5 are turned flat, face the player and show the final amount.
            if (i < top - 3)
            {
                if (m_Chips.Contains(chip))
                {
                    chip.LabelDisabled = true;
                }
            }
            else
            {
                chip.transform.rotation = Quaternion.Euler(-90f, chip.transform.eulerAngles.y, chip.transform.eulerAngles.z);
                chip.SetLabelRotation(ChipStore.ChipLabelToPlayerRotation(m_Player));
                chip.UpdateLabelPos();
                chip.SetText(m_FinalAmount);
            }
            if (i == top)
            {
                // When the bet exceeds the pile's chip value, the difference is added to the top
                // chip's cost as FakeCost.
                long preAmount = ((long)ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips));
                if (m_Amount - preAmount > 0)
                {
                    chip.FakeCost = m_ChipInfo.GetChipCostByType(chip.Type) + (long)m_Amount - preAmount;
                }
            }
        }
        if (m_OnFinish != null)
            m_OnFinish();
    }

    public override void Abort()
    {
        Stop();
    }

    public bool Finished()
    {
        // Finished compares elapsed time only with TotalTime; there is no delay term.
        return (Time.time - m_StartTime) / TotalTime() >= 1f;
    }

    private Chip CreateChip(ChipStoreBlackjack _Store, ChipType _ChipType)
    {
        return _Store.CreateChip(null, _ChipType, false);
    }
}
