/*
 * Chip cell tied to one seat and bet type: chips sit at its child "Pos", and won-stack positions
 * come from that seat's setup for its bet type.
 */
using UnityEngine;
using ChipsSystem;
using System;

public class TCPokerCell : ChipsSystem.Cell
{
    private int                             m_Place;
    private TCPokerBetType                  m_Type;
    private TCPokerTableSetup.WinStackPositions m_WinStackPositions;

    public int Place
    {
        get { return m_Place; }
    }

    public TCPokerBetType Type
    {
        get { return m_Type; }
    }

    /// <summary>
    /// The maximum depends on the bet type, per the seat's win-stack setup.
    /// </summary>
    public int WonStacksMaxCount
    {
        get { return m_WinStackPositions.GetWinStacksCount(Type); }
    }

    /// <summary>
    /// Expects a child named "Pos"; its position and rotation, plus the first MeshRenderer found in
    /// children, go to the base cell.
    /// </summary>
    public void Init(ChipsFactory _ChipsFactory, IChipExchanger _ChipExchanger, Int32 _StackLimit,
                     Single _ChipScale, CellStyle _Style, TCPokerBetType _Type, Int32 _Place, TCPokerTableSetup.WinStackPositions _WinStackPositions)
    {
        Transform posTransform = transform.Find("Pos");

        base.Init(_ChipsFactory, GetComponentInChildren<MeshRenderer>(), posTransform.position, posTransform.rotation,
            _ChipExchanger, _StackLimit, _ChipScale, _Style);

        m_Type = _Type;
        m_Place = _Place;
        m_WinStackPositions = _WinStackPositions;
    }

    protected override Vector3 GetWinStackPostion(int _Index)
    {
        return m_WinStackPositions.GetWinStackPosition(Type, _Index).position;
    }

    protected override Quaternion GetWinStackRotation(int _Index)
    {
        return m_WinStackPositions.GetWinStackPosition(Type, _Index).rotation;
    }
}
