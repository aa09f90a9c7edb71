/*
 * Runs the blackjack chip pool. CreateChip takes a pooled chip and resets its type, cost, mesh,
 * label and layer, and CrtBjChipStack uses it to rebuild a chip list as a vertical stack for an
 * amount. CreateBlackjackStack builds one dealer tray ChipCreatorManager on first use from a
 * rotated copy of the first small chip mesh, then hands out stacks from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChipStoreBlackjack : ChipStore
{
    private ChipCreatorManager m_BlackjackStackManager;
    public GUICamera LookCamera;

    public override Chip CreateChip(PlayerBase _Player, ChipType _ChipType, bool _Small = false)
    {
        // Keeps the pool stocked: when fewer than 20 chips remain, 100 more are prefetched so the
        // Dequeue below has a chip to take.
        if (m_ChipStore.Count < 20)
        {
            PrefetchChips(100);
        }
        Chip _chip = m_ChipStore.Dequeue();
        _chip.Owner = null;
        _chip.Type = _ChipType;
        _chip.GUICamera = LookCamera;
        // The mesh list is indexed by the chip type value minus one, so the first small mesh
        // matches the type whose value is 1.
        _chip.GetComponent<MeshFilter>().mesh = m_OwnChipsSmall[(int)_ChipType - 1];
        _chip.transform.localScale = Vector3.one;
        // The label's world rotation is saved before the chip is reset to its default angle, then
        // put back, so the label keeps its orientation.
        Quaternion _DefaultLabelRotation = Quaternion.identity;
        if(_chip.Label != null)
        {
            _DefaultLabelRotation = _chip.Label.transform.rotation;
        }
        _chip.transform.rotation = Quaternion.identity;
        _chip.transform.Rotate(ChipStore.DefaultChipAngle());        
        _chip.OriginCost = _chip.Cost = m_ChipInfoProvier.GetChipCostByType(_ChipType);
        if (_chip.Label != null)
        {
            _chip.SetLabelRotation(_DefaultLabelRotation);
            UpdateLabelColor(_chip.Label.GetComponent<TextMesh>(), "white", Utility.CashToCompactString(_chip.Cost));
            _chip.SetText(_chip.Cost);
            _chip.UpdateLabelPos();
        }
        _chip.ChipStore = this;
        _chip.Small = false;
        _chip.InStore = false;
        _chip.Enable(true);
        _chip.LabelDisabled = false;
        _chip.Invisible = false;
        _chip.gameObject.SetLayer(gameObject.layer, true);
        return _chip;
    }


    /// <summary>
    /// Returns the list's chips that are not already in the store, then refills the list with the
    /// chips ChipMath.ChangeChips picks for the truncated amount, at most _MaxChipsNum of them.
    /// Each chip sits one ChipWidth above the previous one, starting at _Pos, and has Source and
    /// Target set to that position.
    /// </summary>
    public void CrtBjChipStack(List<Chip> _Container, IChipInfoData _ChipInfo, double _Amount, Vector3 _Pos, bool _ShowTotalCost = false, int _MaxChipsNum = Int32.MaxValue)
    {
        foreach (Chip _chip in _Container)
        {
            if (_chip != null)
            {
                if (!_chip.InStore)
                {
                    _chip.Utilize();
                }
            }
        }
        _Container.Clear();
        List<ChipType> _ctl = ChipMath.ChangeChips(_ChipInfo, (long)_Amount, true, _MaxChipsNum);
        Int32 _pos_num = 0;
        Int64 _sum_cost = 0;
        foreach (ChipType _ct in _ctl)
        {
            Chip _c = CreateChip(null, _ct, false);
            _c.transform.position = _Pos + (Vector3.up * _ChipInfo.ChipWidth() * _pos_num);
            _c.Source = _c.transform.position;
            _c.Target = _c.transform.position;
            _c.gameObject.SetLayer(gameObject.layer, true);

            _pos_num++;
            _sum_cost += _c.Cost;
            _Container.Add(_c);

            if (_ShowTotalCost && _ctl.IndexOf(_ct) == (_ctl.Count - 1))
                _c.SetText(_sum_cost.ToString());
        }
        // When the chips do not add up to the amount, the difference is folded into the last
        // chip's FakeCost. For example, 1030 made of chips totalling 1000 with a last chip of 500
        // gives a FakeCost of 500 + 30 = 530.
        if((long)_Amount - _sum_cost != 0 && _Container.Count > 0)
        {            
            _Container[_Container.Count - 1].FakeCost = _ChipInfo.GetChipCostByType(_Container[_Container.Count - 1].Type) + ((long)_Amount - _sum_cost);
        }
    }

    public ChipCreatorManager.ChipStack CreateBlackjackStack(Vector3 _Pos, Quaternion _Rot)
    {
        CheckInitBlackjackTrayStack(_Pos, _Rot);
        // _Pos and _Rot only take effect on the first call, which builds the shared manager; later
        // calls reuse it.
        return m_BlackjackStackManager.GetStack(Vector3.zero);
    }

    public virtual void Init(Blackjack _Bj)
    {        
        base.Init(_Bj);
    }

    public override float ChipHeight()
    {
        return 0.03f;
    }

    protected override float GetCharacterSize(Int32 _MaxLen, float _BaseCharacterSize)
    {
        float _ResultSize = _BaseCharacterSize;
        float _BaseLen = 3.5f;
        float _StepSize = 0.04f;
        // Each character of max length below 3.5 adds 0.04 and each above takes 0.04 away, before
        // scaling by 0.75. For example, base 1 with length 5 gives (1 - 0.06) × 0.75 = 0.705.
        float _CorrectorStep = (_StepSize * (_BaseLen - _MaxLen));
        _ResultSize = _ResultSize + _CorrectorStep;
        return (_ResultSize) * 0.75f;
    }

    protected override void InitStacks()
    {
        base.InitStacks();
        // Both stack materials are moved to render queue 2000, Unity's opaque geometry queue.
        m_StackMaterial.renderQueue = 2000;
        m_TrayStackMaterial.renderQueue = 2000;
    }

    private void CheckInitBlackjackTrayStack(Vector3 _Pos, Quaternion _Rot)
    {
        if(m_BlackjackStackManager != null)
            return;
        // The arrays read from the mesh are copies, so rotating them by -90 degrees about X leaves
        // the small chip mesh itself unchanged.
        Mesh _ms = m_OwnChipsSmall[0];
        Vector3[] _vertices = _ms.vertices;
        Vector3[] _normals = _ms.normals;
        Vector2[] _uv = _ms.uv;
        int[] _triangles = _ms.triangles;
        Vector3 _CorrLocEulerAngles = new Vector3(-90f, 0, 0);

        for (int i = 0; i < _vertices.Length; i++)
        {
            _vertices[i] = Quaternion.Euler(_CorrLocEulerAngles) * _vertices[i];
            _normals[i] = Quaternion.Euler(_CorrLocEulerAngles) * _normals[i];
        }

        Mesh _ms_tray = new Mesh();

        _ms_tray.Clear();
        _ms_tray.vertices = _vertices;
        _ms_tray.normals = _normals;
        _ms_tray.uv = _uv;
        _ms_tray.triangles = _triangles;

        Vector3 _StacksDir = _Rot * Vector3.forward;
        m_TrayStackMaterial.SetVector("_Direction", _StacksDir);
        m_TrayStackMaterial.SetFloat("_GrowDirection", 0);

        // An existing DealerTrayStacks child is preferred. If it is missing or lacks a
        // ChipCreatorManager, a new manager is created below, parented to this store, placed at
        // its position and given that name.
        Transform _Place = transform.Find("DealerTrayStacks");
        if (_Place != null)
        {
            m_BlackjackStackManager = _Place.GetComponent<ChipCreatorManager>();
            m_BlackjackStackManager.Init(m_TrayStackMaterial, _ms_tray, _Pos, new Vector3(90, 0, 0), ChipHeight(), m_ChipMaterial, null);
        }

        if (m_BlackjackStackManager == null)
        {
            m_BlackjackStackManager = ChipCreatorManager.Instantiate(m_TrayStackMaterial, _ms_tray, _Pos, new Vector3(90, 0, 0), ChipHeight(), m_ChipMaterial, null);
            m_BlackjackStackManager.transform.parent = transform;
            m_BlackjackStackManager.transform.position = transform.position;
            m_BlackjackStackManager.name = "DealerTrayStacks";
        }

    }
}
