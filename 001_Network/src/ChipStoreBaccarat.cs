using UnityEngine;
using System;

/// <summary>
/// The baccarat table's chip pool: chips are shown to the table's GUI camera and their labels face
/// the player's side of the table.
/// </summary>
public class ChipStoreBaccarat : ChipStore
{
    public GUICamera LookCamera;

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
}
