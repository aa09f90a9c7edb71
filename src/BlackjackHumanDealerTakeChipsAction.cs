/*
 * Animates the dealer collecting an amount from a player's hand. Start gathers the chips already
 * on that hand and asks ChipMath for a chip breakdown of the amount relative to them, within the
 * dealer's stack limit. It creates those chips from the store, labels the top one with the amount
 * and starts the dealer's take animation. Midway the chips are pinned to the dealer's take bones;
 * at the end they are reparented, the lowest one gets a shadow and the action pops. Stop keeps the
 * chips in the shared buffer while the player is still in game and otherwise utilizes them.
 */
using System.Collections.Generic;
using UnityEngine;
using GameActions;

public class BlackjackHumanDealerTakeChipsAction : GameAction
{
    private double m_Amount;
    private ChipStoreBlackjack m_Store;
    private IChipInfoData m_ChipInfo;
    private List<ChipType> m_Types;
    private List<Chip> m_AnimationChips = new List<Chip>();
    private List<Chip> m_ChipsBuffer;
    private PlayerBase m_Player;
    private Blackjack m_Blackjack;
    private Transform m_PrevParent;
    private int m_HandId;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;
    private List<List<Chip>> m_RelativeChips;

    public BlackjackHumanDealerTakeChipsAction(int _HandId, Blackjack _Blackjack, PlayerBase _Player, IChipInfoData _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, List<List<Chip>> _RelativeChips, bool _Insurance, List<Chip> _Chips, IBjDj _BjDj,
        System.Action _OnStart, System.Action _OnFinish)
    {
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_HandId = _HandId;
        m_Blackjack = _Blackjack;
        m_Player = _Player;
        m_Amount = _Amount;
        m_Store = _ChipStore;
        m_ChipInfo = _ChipInfo;
        m_ChipsBuffer = _Chips;
        m_RelativeChips = _RelativeChips;
    }

    public override void Start()
    {
        var handChips = new List<Chip>();
        // A null outer list and null inner lists are skipped, which can leave the reference list
        // empty.
        if (m_RelativeChips != null)
        {
            foreach (var chipsOnHand in m_RelativeChips)
            {
                if(chipsOnHand != null)
                    handChips.AddRange(chipsOnHand);
            }
        }
        
        // The cast to long drops the fraction of the amount, so 12.7 is treated as 12.
        m_Types = ChipMath.ChangeChipsRelative(m_ChipInfo, handChips, (long)m_Amount, m_Blackjack.DealerAnimator.ChipStackLimit);
        foreach (var type in m_Types)
        {
            var chip = m_Store.CreateChip(null, type, false);
            m_AnimationChips.Add(chip);
        }
        if (m_AnimationChips.Count > 0)
            m_AnimationChips[m_AnimationChips.Count - 1].SetText(m_Amount);
        // The reservation on tray 1 starts at zero chips; OnTakeChips repeats it with the real
        // chip count once the chips reach the bones.
        m_Blackjack.TableSetup.DealerTrays[1].ReservePlace4Chips(0, 3);

        var info = m_Player.Info as BlackjackPlayerInfo;
        var handDesc = new BlackjackDealerAnimator.HandDescriptor(m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds(info.Hands));
        m_Blackjack.Dealer.TakeChips(m_AnimationChips, handDesc, OnTakeChips, OnstageChips, null, m_AnimationChips.Count);

        if (m_OnStart != null)
            m_OnStart();
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
        m_Blackjack.Dealer.Reset();
        DestroyAnimatedChips();
    }

    public override void Stop()
    {
        // m_PrevParent holds the parent recorded for the last chip pinned to a bone. It stays null
        // if no chip was pinned, and then the chips are not reparented.
        for (int i = 0; i < m_AnimationChips.Count; i++)
        {
            var chip = m_AnimationChips[i];
            if (m_PrevParent != null)
                chip.transform.parent = m_PrevParent;
        }

        if (!PlayerBaseExtension.InGame(m_Player))
            DestroyAnimatedChips();
        else
            PushChipInBuffer();

        if (m_OnFinish != null)
            m_OnFinish();
    }

    private void PushChipInBuffer()
    {
        m_ChipsBuffer.AddRange(m_AnimationChips);
    }

    private void DestroyAnimatedChips()
    {
        foreach (var chip in m_AnimationChips)
        {
            if (chip != null && !chip.InStore)
                chip.Utilize();
        }
    }

    void OnTakeChips()
    {
        for (var i = 0; i < m_AnimationChips.Count; i++)
        {
            var chip = m_AnimationChips[i];
            if (chip == null
                || chip.InStore)
                continue;
            
            // Chip i uses bone i, so the bone list needs at least as many entries as there are
            // chips.
            var bone = m_Blackjack.Dealer.TakeChipsBones[i];
            if (bone != null)
            {
                // The chip's local y angle is applied again as a spin about the bone's forward
                // axis after the bone rotation is copied.
                float chipZRot = chip.transform.localEulerAngles.y;
                m_PrevParent = chip.transform.parent;

                chip.transform.position = bone.position;
                chip.transform.rotation = bone.rotation;
                chip.transform.rotation *= Quaternion.AngleAxis(chipZRot, Vector3.forward);
                chip.transform.parent = bone;

                // Only the top chip, the last in the list, keeps its label.
                chip.LabelDisabled = i != m_AnimationChips.Count - 1;
                chip.UpdateLabelPos();
            }
        }

        m_Blackjack.TableSetup.DealerTrays[1].ReservePlace4Chips(m_AnimationChips.Count, 3);
    }

    private void OnstageChips()
    {
        Chip shadowedChip = null;
        foreach (var chip in m_AnimationChips)
        {
            if (chip == null
                || chip.InStore)
                continue;

            chip.transform.parent = m_PrevParent;
            // The chip with the lowest world height is the one that gets the shadow.
            if((shadowedChip == null || chip.transform.position.y < shadowedChip.transform.position.y))
                shadowedChip = chip;
        }
        if (shadowedChip != null)
            shadowedChip.EnableShadow(true);

        Pop();
    }
}
