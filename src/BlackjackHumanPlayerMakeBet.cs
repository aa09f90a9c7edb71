/*
 * Animates a player's hand carrying a bet from the chip tray to a target spot. Start builds the
 * chip stack under a temporary root, gets a hand action from the player's hands, gives it live
 * chip counts and subscribes to its events. The hand animation only begins in LateUpdate, once
 * enough time has passed since the last bet animation on the table. While the hand moves, the root
 * follows an arched path and rotates. When chips are taken the counts move to the hand, and when
 * they are staged the chips go into the shared buffer. Stop and Abort both unsubscribe and destroy
 * the root, and Abort also utilizes any chips not yet delivered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameActions;

public class BlackjackHumanPlayerMakeBet : GameAction
{
    const float SPEED_UP = 1.25f;
    const float FADE_IN_TIME = 0.528f;
    const float FADE_OUT_TIME = 0.4f;

    private Blackjack m_Blackjack;
    private IChipInfoData m_ChipInfo;
    private double m_Amount;
    private ChipStoreBlackjack m_Store;
    private List<ChipType> m_SpecificType;
    private List<Chip> m_ChipsBuffer;
    private List<Chip> m_AnimationChips;
    private Vector3 m_TargetPos;
    private Transform m_ChipsRoot;
    private Transform m_PrevParent;
    private IChipTray m_ChipTray;
    private IChipFrom m_ChipSource;
    private PlayerBlackjack m_Player;
    private Quaternion m_StartRot, m_TargetRot;
    private Vector3 m_TopOffset;
    private System.Action m_OnStart;
    private Action m_OnStageChips;
    private System.Action m_OnFinish;
    private bool m_AnimationBegan;
    private float m_BetDelay = 0.5f; // delay between bet animations
    private PlayerHands m_PlayerHands;
    private HandMakeBetAction m_HandAction;
    private int m_ChipsInHand;
    private int m_ChipsOnTable;
    private bool m_Stopped;
    
    public BlackjackHumanPlayerMakeBet(PlayerBlackjack _Player,
        PlayerHands _PlayerHands,
        Blackjack _Blackjack,
        IChipInfoData _ChipInfo,
        ChipStoreBlackjack _ChipStore,
        List<Chip> _Chips,
        double _Amount,
        Vector3 _TargetPos,
        IChipTray _ChipTray,
        IChipFrom _ChipSource,
        List<ChipType> _SpecificType,
        Action _OnStart,
        Action _OnStageChips,
        Action _OnFinish)
    {
        m_OnStageChips = _OnStageChips;
        m_PlayerHands = _PlayerHands;
        m_Player = _Player;
        m_Blackjack = _Blackjack;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Amount = _Amount;
        m_Store = _ChipStore;
        m_ChipInfo = _ChipInfo;
        m_ChipsBuffer = _Chips;
        m_TargetPos = _TargetPos;
        m_ChipTray = _ChipTray;
        m_ChipSource = _ChipSource;
        m_SpecificType = _SpecificType;

        m_AnimationChips = new List<Chip>();
    }

    public override void Start()
    {
        // Each bet waits a random 0.4 to 0.6 s after the last bet animation started on the table,
        // replacing the field's initial 0.5.
        m_BetDelay = UnityEngine.Random.Range(0.4f, 0.6f);
        m_ChipsRoot = CreateChipsInTray();
        m_StartRot = m_ChipsRoot.rotation;
        // The target rotation is 270 degrees about the x axis; the zero-degree y rotation leaves
        // it unchanged.
        m_TargetRot = Quaternion.AngleAxis(0, Vector3.up) * Quaternion.AngleAxis(270, Vector3.right);
        // The peak of the arc is twenty chip widths above the straight path.
        m_TopOffset = m_Blackjack.ChipWidth() * 20 * Vector3.up;
        m_HandAction = m_PlayerHands.GetMakeBetAction(m_ChipsRoot.position,
            new []{ m_TargetPos },
            MoveHandFunction);
        // The hand action reads the counts through these closures, so it sees the later changes
        // made in OnChipsTaked and OnChipsStaged.
        m_HandAction.SetChipsCountInHandFunction(() => m_ChipsInHand);
        m_HandAction.SetChipsCountOnTableFunction(() => m_ChipsOnTable);
        m_HandAction.FadeInTime = FADE_IN_TIME;
        m_HandAction.FadeOutTime = FADE_OUT_TIME;
        m_HandAction.HandMoved += OnHandMoved;
        m_HandAction.ChipsTaked += OnChipsTaked;
        m_HandAction.ChipsStaged += OnChipsStaged;
        m_HandAction.Ended += OnHandActionEnded;

        if (m_OnStart != null)
            m_OnStart();
    }

    public override void Update()
    {
        
    }

    public override void LateUpdate()
    {
        if (!m_AnimationBegan && m_HandAction != null)
        {
            var dealerAnimator = m_Blackjack.DealerAnimator;
            // The dealer animator's shared start time throttles bets: if another bet started less
            // than m_BetDelay ago, the start is tried again next frame.
            if (Time.time - dealerAnimator.LastBetAnimationStartTime < m_BetDelay)
                return;
            
            m_HandAction.Start();
            dealerAnimator.LastBetAnimationStartTime = Time.time;           
            m_AnimationBegan = true;
        }
    }

    public override void Stop()
    {
        // Set first so that OnHandActionEnded no longer pops once this action is stopping.
        m_Stopped = true;
        if (m_HandAction != null)
        {
            m_HandAction.Stop();
            m_HandAction.HandMoved -= OnHandMoved;
            m_HandAction.ChipsTaked -= OnChipsTaked;
            m_HandAction.ChipsStaged -= OnChipsStaged;
            m_HandAction.Ended -= OnHandActionEnded;
        }
        if (m_ChipsRoot != null)
            UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
        if(m_OnFinish != null)
            m_OnFinish();
    }

    public override void Abort()
    {
        if (m_HandAction != null)
        {
            m_HandAction.HandMoved -= OnHandMoved;
            m_HandAction.ChipsTaked -= OnChipsTaked;
            m_HandAction.ChipsStaged -= OnChipsStaged;
            m_HandAction.Ended -= OnHandActionEnded;
            m_HandAction.Stop();
        }
        foreach (var chip in m_AnimationChips)
        {
            if (chip != null && !chip.InStore)
                chip.Utilize();
        }
        
        if (m_ChipsRoot != null)
            UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
    }

    private Transform CreateChipsInTray()
    {
        // Explicit types are copied so the caller's list is left as it was. Otherwise ChipMath
        // breaks the whole-number amount into types using the animator's per-bet chip limit.
        var chipTypes = m_SpecificType != null ? new List<ChipType>(m_SpecificType) : ChipMath.ChangeChips(m_ChipInfo, (long) m_Amount, true, m_Blackjack.DealerAnimator.MaxChipsNumForBet);
        m_ChipsOnTable = chipTypes.Count;
        var result = new GameObject().transform;
        for (int i = 0; i < chipTypes.Count; ++i)
        {
            // All chips are added to the tray first and then removed in reverse order, and each
            // new chip is placed at the tray's next position right after its removal.
            m_ChipTray.AddChipInTheEnd(m_Player, chipTypes[i], false, false);
        }

        for (int i = chipTypes.Count - 1; i >= 0; --i)
        {
            var type = chipTypes[i];
            var chip = m_Store.CreateChip(null, type, false);

            // Inserting at index 0 while iterating backwards keeps m_AnimationChips in the same
            // order as chipTypes.
            m_AnimationChips.Insert(0, chip);
            chip.LabelDisabled = true;

            m_ChipTray.RemoveChip(m_Player, type, true);

            var mat = Matrix4x4.TRS(m_ChipTray.GetNextPos(), m_ChipSource.GetInputRot(), Vector3.one);
            // The root takes the pose of the chip for index 0, which is the first chip in the
            // list.
            if (i == 0)
            {
                result.FromMatrix4x4(mat);
            }
            chip.transform.FromMatrix4x4(mat);
        }

        for (var i = 0; i < m_AnimationChips.Count; ++i)
        {
            var chip = m_AnimationChips[i];
            m_PrevParent = chip.transform.parent;
            chip.transform.parent = result;
            // Chips are restacked one chip width apart along the root's local forward axis, each
            // with a random whole-degree spin from -90 to 89. The top chip's rotation is reset
            // afterwards.
            chip.transform.localPosition = Vector3.forward * i * m_Blackjack.ChipWidth();
            chip.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-90, 90));
        }

        if (m_AnimationChips != null && m_AnimationChips.Count > 0)
        {
            var topChip = m_AnimationChips[m_AnimationChips.Count - 1];
            if (topChip != null && !topChip.InStore)
                topChip.transform.localRotation = Quaternion.identity;
        }

        BlackjackDealerAnimator.FixLastBetChip(m_Player, m_ChipInfo, m_Amount, m_AnimationChips);

        return result;
    }

    private void PushChipsInBuffer()
    {
        foreach (var chip in m_AnimationChips)
        {
            // Every chip goes back to the parent recorded for the last chip in CreateChipsInTray.
            chip.transform.parent = m_PrevParent;
        }

        m_ChipsBuffer.AddRange(m_AnimationChips);
        // Shadows are set before the list is cleared, because EnableShadows walks
        // m_AnimationChips.
        EnableShadows();
        m_AnimationChips.Clear();
    }

    private void EnableShadows()
    {
        Chip shadowedChip = null;
        foreach (var chip in m_AnimationChips)
        {
            if (chip == null
                || chip.InStore)
                continue;

            // Only the lowest live chip keeps a shadow; the shadows of all the others are turned
            // off.
            if (shadowedChip == null || chip.transform.position.y < shadowedChip.transform.position.y)
                shadowedChip = chip;
            chip.EnableShadow(false);
        }
        if (shadowedChip != null)
            shadowedChip.EnableShadow(true);
    }
    
    private Vector3 MoveHandFunction(Vector3 _Start, Vector3 _Target, float _Phase)
    {
        // coef rises from 0 at phase 0 to 1 at phase 0.5 and falls back to 0 at phase 1. For
        // example, phase 0.25 gives 0.5, which lifts the path by half the top offset.
        var coef = 1 - Mathf.Abs((_Phase - 0.5f) * 2);
        return Vector3.Lerp(_Start, _Target, _Phase) + m_TopOffset * coef;
    }

    private void OnHandMoved(Vector3 _Position, float _Phase)
    {
        m_ChipsRoot.position = _Position;
        m_ChipsRoot.rotation = Quaternion.Lerp(m_StartRot, m_TargetRot, _Phase);
    }

    private void OnChipsTaked()
    {
        m_ChipsInHand = m_ChipsOnTable;
        m_ChipsOnTable = 0;
    }

    private void OnChipsStaged()
    {
        PushChipsInBuffer();
        m_ChipsInHand = 0;
        if (m_OnStageChips != null)
            m_OnStageChips();
    }

    private void OnHandActionEnded()
    {
        if(!m_Stopped)
            Pop();
    }
}
