/*
 * Creates a tutorial end effect on the shared FX node and, each LateUpdate, moves its target
 * transform to the point returned by the caller's callback. Nothing moves when the
 * SlotsJackpotStarFX component or the callback is missing.
 */
using System;
using UnityEngine;

public class UISlotsJackpotTutorialEndFx : UISlotsFX
{
    private Func<Vector2?> m_GetTargetPoint = null;
    private Transform m_Target = null;

    public static UISlotsJackpotTutorialEndFx Create(UINode _Group, Rect _Rect, Func<Vector2?> _GetTargetPoint, SlotsSoundStore _SoundStore )
    {
        UISlotsJackpotTutorialEndFx tSlotsJackpotEndFX = UITools.CreateObject<UISlotsJackpotTutorialEndFx>(_Group, "jackpot_star_fx_END");
        tSlotsJackpotEndFX.Create( _Rect, _GetTargetPoint, _SoundStore);

        return tSlotsJackpotEndFX;
    }

    private void LateUpdate()
    {
        if (m_Target == null || m_GetTargetPoint == null)
        {
            return;
        }

        Vector2? tNewPosition = m_GetTargetPoint();
        if (tNewPosition != null)
        {
            // The Vector2 converts to a Vector3 with z 0, so the whole position, z included, is
            // replaced.
            m_Target.position = tNewPosition.Value;
        }
    }

    private void Create(Rect _Rect, Func<Vector2?> _GetTargetPoint,  SlotsSoundStore _SoundStore)
    {
        // Stored before base creation; following starts only once m_Target is set below.
        m_GetTargetPoint = _GetTargetPoint;

        Create(_Rect, "jackpot_star_fx_END", 1.0f, 10);

        SlotsJackpotStarFX tFX = FXNode.GetComponent<SlotsJackpotStarFX>();
        if (tFX == null)
        {
            return;
        }
        
        tFX.Initialize(_SoundStore);

        m_Target = tFX.Target;
    }
} // UISlotsJackpotTutorialEndFx
