/*
 * Serializable tuning values for chip animations. Each group sets the easing curve and per-chip
 * move duration for one case: placing bets from the tray, or cancelling them back to it. The bulk
 * cases also add a delay between chips and a delay between stacks. The player class holds only the
 * reference pivot used by the bulk cases.
 */
using System;
using UnityEngine;

[Serializable]
public class ChipsAnimParams
{
    [Header("Create bet from tray")]
    public EaseFunction.Type CreateBetFromTrayFunction = EaseFunction.Type.EaseOutCubic;
    public float CreateBetFromTrayChipMoveDuration = 0.25f;

    [Header("Create bets from tray")]
    public EaseFunction.Type CreateBetsFromTrayFunction = EaseFunction.Type.EaseInOutCubic;
    public float CreateBetsFromTrayChipMoveDuration = 0.3f;
    public float CreateBetsFromTrayChipDelay = 0.025f;
    public float CreateBetsFromTrayStackDelay = 0.02f;

    [Header("Cancel bet from tray")]
    public EaseFunction.Type CancelBetFromTrayFunction = EaseFunction.Type.EaseInOutCubic;
    public float CancelBetFromTrayChipMoveDuration = 0.25f;

    [Header("Cancel bets to tray")]
    public EaseFunction.Type CancelBetsToTrayFunction = EaseFunction.Type.EaseInOutCubic;
    public float CancelBetsToTrayChipMoveDuration = 0.3f;
    public float CancelBetsToTrayChipDelay = 0.025f;
    public float CancelBetsToTrayStackDelay = 0.02f;
}

[Serializable]
public class ChipsAnimPlayerParams
{
    [Header("Create bets from tray")]
    public Vector2 CreateBetsFromTrayReferencePivot = new Vector2(5.35f, 2.18f);

    [Header("Cancel bets to tray")]
    public Vector2 CancelBetsToTrayReferencePivot = new Vector2(5.35f, 2.18f);
}
