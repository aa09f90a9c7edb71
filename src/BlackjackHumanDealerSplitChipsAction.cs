/*
 * Runs the dealer's chip-split animation for one hand of a player. Start builds a hand descriptor
 * from the player's place index, the hand id and the ids of all the player's hands, then passes
 * two callbacks to the dealer. The start callback stacks the live chips at the dealer's chip point
 * and parents them there. The finish callback reparents the chips, stacks them at the target
 * transform, restores their saved rotations and pops. Abort resets the dealer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameActions;

public class BlackjackHumanDealerSplitChipsAction : GameAction
{
    private BlackjackDealer m_Dealer;
    private PlayerBase m_Player;
    private Action m_OnStart;
    private Action m_OnFinish;
    private List<Chip> m_Chips;
    private int m_HandId;
    /// <summary>
    /// Maps each picked-up chip to its rotation before the move; OnMoveChipsFinished reads these
    /// back when the chips land.
    /// </summary>
    private Dictionary<Chip, Quaternion> m_RotationMap = new Dictionary<Chip,Quaternion>();
    private bool m_AnimationStarted;
    private Transform m_PrevParent;
    private Transform m_FinalPos;

    public BlackjackHumanDealerSplitChipsAction(BlackjackDealer _Dealer,
        int _HandId,
        PlayerBase _Player,
        List<Chip> _Chips,
        IChipInfoData _ChipInfo,
        ChipStoreBlackjack _ChipStore,
        Transform _Target,
        float _Time,
        double _Amount,
        Action _OnStart = null,
        Action _OnFinish = null)
    {
        m_Dealer = _Dealer;
        m_HandId = _HandId;
        m_Player = _Player;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Chips = _Chips;
        m_FinalPos = _Target;
    }
        
    public override void Start()
    {
        if (m_OnStart != null)
            m_OnStart();
        var info = m_Player.Info as BlackjackPlayerInfo;
        var handDesc = new BlackjackDealerAnimator.HandDescriptor(m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds(info.Hands));

        m_Dealer.SplitChips(handDesc, m_Chips, m_Player.PlaceIndex, null, OnMoveChipsStart, OnMoveChipsFinished);
    }
    
    public override void Stop()
    {
        if (m_OnFinish != null)
            m_OnFinish();
    }
    
    public override void Abort()
    {
        m_Dealer.Reset();
    }

    public override void Update()
    {
        
    }

    private void OnMoveChipsStart()
    {
        var diff = 0;
        foreach (var chip in m_Chips)
        {
            if (chip == null
                || chip.InStore)
                continue;
            
            // Only the former parent of the last live chip survives in this field, and every chip
            // is returned to that parent at the end.
            m_PrevParent = chip.transform.parent;
            // Chips stack upward 0.03 units apart, so the third live chip sits 0.06 above the chip
            // point.
            chip.transform.position = m_Dealer.ChipsPos.position + 0.03f * diff * Vector3.up;
            chip.transform.parent = m_Dealer.ChipsPos;
            m_RotationMap.Add(chip, chip.transform.rotation);
            diff += 1;
        }
    }

    private void OnMoveChipsFinished()
    {
        var diff = 0;
        foreach (var chip in m_Chips)
        {
            if (chip == null
                || chip.InStore)
                continue;
            
            chip.transform.parent = m_PrevParent;
            chip.transform.position = m_FinalPos.position + 0.03f * diff * Vector3.up;
            if(m_RotationMap.ContainsKey(chip))
                chip.transform.rotation = m_RotationMap[chip];
            diff += 1;
        }
        
        Pop();
    }
}
