using UnityEngine;
using System;

/// <summary>
/// The baccarat table's chip pool: chips are shown to the table's GUI camera and their labels face
/// the player's side of the table. The chips resting on the bet cells are drawn as batched stacks,
/// the account's own cells by their own managers so they sort apart.
/// </summary>
public class ChipStoreBaccarat : ChipStore, ICellChipsStacks
{
    private const int PLACES_COUNT = 5;

    public GUICamera LookCamera;

    private ChipCreatorManager m_CellStacksManager;
    private ChipStacksManagersCollection m_PlayersStacksManagers = new ChipStacksManagersCollection();

    public override Chip CreateChip(PlayerBase _Player, ChipType _ChipType, bool _Small = false)
    {
        Chip _chip = base.CreateChip(_Player, _ChipType, _Small);
        _chip.GUICamera = LookCamera;
        return _chip;
    }

    public virtual void Init(Baccarat _Bcc)
    {
        base.Init(_Bcc);
    }

    /// <summary>
    /// Labels grow for short text and shrink for long text, as on the blackjack table.
    /// </summary>
    protected override float GetCharacterSize(Int32 _MaxLen, float _BaseCharacterSize)
    {
        float _BaseLen = 3.5f;
        float _StepSize = 0.04f;
        return (_BaseCharacterSize + _StepSize * (_BaseLen - _MaxLen)) * 0.75f;
    }

    protected override void InitStacks()
    {
        base.InitStacks();
        m_StackMaterial.SetVector("_Direction", Vector3.up);
        m_StackMaterial.SetFloat("_GrowDirection", 0.0f);
        m_CellStacksManager = StacksManager("CellStacks", new int[] { 64, 128 });
        for (int i = 0; i < PLACES_COUNT; ++i)
        {
            m_PlayersStacksManagers.Add(i, StacksManager("PlayersStacks" + i, new int[] { 32 }));
        }
    }

    public ChipCreatorManager.ChipStack CreateStack(Vector3 _Pos)
    {
        return m_CellStacksManager.GetStack(_Pos);
    }

    public ChipCreatorManager.ChipStack CreateOwnStack(int _Place, Vector3 _Pos)
    {
        return m_PlayersStacksManagers.GetStack(_Place, _Pos);
    }

    public void UtilizeCellStack(ChipCreatorManager.ChipStack _ChipStack)
    {
        m_CellStacksManager.UtilizeStack(_ChipStack);
        m_CellStacksManager.SortGroups(true);
    }

    public void UtilizeOwnCellStack(int _Place, ChipCreatorManager.ChipStack _ChipStack)
    {
        m_PlayersStacksManagers.UtilizeStack(_Place, _ChipStack);
        m_PlayersStacksManagers.SortGroups();
    }

    /// <summary>
    /// A manager placed in the scene under _Name is reused; otherwise one is made under the store.
    /// </summary>
    private ChipCreatorManager StacksManager(string _Name, int[] _Groups)
    {
        ChipCreatorManager manager = null;
        Transform place = transform.Find(_Name);
        if (place != null)
        {
            manager = place.GetComponent<ChipCreatorManager>();
            if (manager != null)
                manager.Init(m_StackMaterial, m_StackMesh, Vector3.zero, Vector3.zero, ChipHeight(), m_ChipMaterial);
        }
        if (manager == null)
        {
            manager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, Vector3.zero, Vector3.zero, ChipHeight(), m_ChipMaterial);
            manager.transform.parent = transform;
            manager.transform.position = transform.position;
            manager.name = _Name;
        }
        manager.InitGroups(_Groups);
        return manager;
    }
}
