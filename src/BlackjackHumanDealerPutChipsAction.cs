/*
 * Animates a stack of chips dropping onto the dealer's tray by sampling a drop animation clip each
 * frame and copying the poses of its nested transforms onto the chips. Start fetches the chips
 * through the supplied delegate, copies the top chip's label text onto the bottom chip and records
 * the start time. Update advances the animation and pops once the phase reaches 1. Stop, which
 * Abort also uses, snaps the chips to the final pose, adds each live chip's type to a tray,
 * utilizes the chip and then clears the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanDealerPutChipsAction : GameActions.GameAction
{
    private List<Chip> m_Chips;
    private PlayerBase m_Player;
    private DealerTrayCollection m_Trays;
    private float m_StartTime;
    private Transform m_DropChipsPrefab;
    private Chip m_BottomChip;
    private Action m_OnStart;
    private Action m_OnFinish;
    private BlackjackDealerAnimator.GetChipsDelegate m_GetChipList;

    public BlackjackHumanDealerPutChipsAction(
        PlayerBase _Player,
        BlackjackDealerAnimator.GetChipsDelegate _GetChipList,
        DealerTrayCollection _Trays,
        Transform _DropChipsPrefab,
        IBjDj _BjDj,
        Action _OnStart,
        Action _OnFinish)
    {
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Player = _Player;
        m_GetChipList = _GetChipList;
        m_Trays = _Trays;
        m_DropChipsPrefab = _DropChipsPrefab;
    }

    public override void Start()
    {
        // The list is fetched when the action starts rather than when it is built. Index 0 is
        // treated as the bottom chip and the last index as the top chip.
        m_Chips = m_GetChipList();
        m_BottomChip = null;
        Chip topChip = null;
        if (m_Chips.Count > 0)
        {
            m_BottomChip = m_Chips[0];
            topChip = m_Chips[m_Chips.Count - 1];
        }
        if (m_BottomChip != null
            && !m_BottomChip.InStore
            && topChip != null
            && !topChip.InStore)
        {
            var s = topChip.Label.GetComponent<TextMesh>();
            if (s != null
                && !topChip.LabelDisabled)
            {
                m_BottomChip.LabelDisabled = false;
                m_BottomChip.SetText(s.text);
                m_BottomChip.UpdateLabelPos();
            }
        }

        m_StartTime = Time.time;
        if (m_OnStart != null)
            m_OnStart();
    }

    public override void Update()
    {
        InternalUpdate();
        if (Finished())
            Pop();
    }

    private void InternalUpdate(bool _Stop = false)
    {
        var phase = Phase();
        if (_Stop)
            phase = 1f;

        if (m_BottomChip != null
            && !m_BottomChip.InStore)
            m_BottomChip.UpdateLabelPos();

        var parent = m_DropChipsPrefab.parent;
        // With the parent detached, the sampled local values of the root are also its world
        // values. The original parent is put back after the loop.
        m_DropChipsPrefab.parent = null;
        var clip = m_DropChipsPrefab.GetComponent<Animation>().clip;
        clip.SampleAnimation(m_DropChipsPrefab.gameObject, phase * clip.length);
        for (int i = 0; i < m_Chips.Count; ++i)
        {
            var chip = m_Chips[i];
            if (chip == null
                || chip.InStore)
                continue;

            // Chip i follows the node i levels deep along first children, so chip 2 uses
            // root.GetChild(0).GetChild(0). A chip deeper than the chain returns null and stays
            // where it is.
            var pobj = GetChild(m_DropChipsPrefab, i);
            if (pobj == null)
                continue;

            chip.transform.position = pobj.position;
            var chipEuler = chip.transform.localEulerAngles;
            chip.transform.rotation = pobj.rotation;
            // Position and rotation come from the node, but the chip's own local z angle is kept.
            chip.transform.localEulerAngles = new Vector3(chip.transform.localEulerAngles.x, chip.transform.localEulerAngles.y, chipEuler.z);
        }
        m_DropChipsPrefab.parent = parent;

        if (_Stop)
        {
            foreach (var chip in m_Chips)
            {
                if (chip == null
                    || chip.InStore)
                    continue;

                // Every live chip goes into the third tray from the end of the collection.
                var place = m_Trays[m_Trays.Count - 3];
                place.AddChipInTheEnd(m_Player, chip.Type, true, false);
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
        return Phase() >= 1f;
    }

    private Transform GetChild(Transform _Root, int _Depth, int _Counter = 0)
    {
        if (_Depth == _Counter)
            return _Root;
        if (_Root.childCount == 0)
            return null;
        return GetChild(_Root.GetChild(0), _Depth, _Counter + 1);
    }

    private float Phase()
    {
        // The phase is elapsed time divided by clip length, clamped to 0..1. For example, 0.3 s
        // into a 0.6 s clip gives 0.5.
        return Mathf.Clamp01((Time.time - m_StartTime) / m_DropChipsPrefab.GetComponent<Animation>().clip.length);
    }
}
