/*
 * Plays a star effect that, after the base FX animation, fades a star image in, hides the stars on
 * the linked slots item, and fades the star out. Each LateUpdate, the FX target transform is moved
 * to the point supplied by the caller's callback, keeping its z. The completion callback set by
 * Play fires through InvokeCompleted, either when the FX component reports completion or when this
 * object is disabled, which also stops and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISlotsJackpotStarFX : UISlotsFX
{
    private UINode m_Star = null;
    private UISlotsItem m_SlotsItem = null;
    private Transform m_Target = null;

    private Action m_Completed = null;
    private Func<Vector2?> m_GetTargetPosition = null;

    public static UISlotsJackpotStarFX Create(UINode _Group, string _ID, Rect _Rect, UISlotsItem _SlotsItem, UIStyle _Style, SlotsSoundStore _SoundStore)
    {
        UISlotsJackpotStarFX tSlotsJackpotStarFX = UITools.CreateObject<UISlotsJackpotStarFX>(_Group, _ID);
        tSlotsJackpotStarFX.Create(_Rect, _SlotsItem, _Style, _SoundStore);

        return tSlotsJackpotStarFX;
    }

    /// <summary>
    /// Disabling counts as completion, so a caller waiting on it is released even if the effect is
    /// cut short; the object is then destroyed.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();
        InvokeCompleted();

        Stop();
        Destroy(gameObject);
    }
    
    private void LateUpdate()
    {
        if (m_Target != null && m_GetTargetPosition != null)
        {
            Vector2? tNewPosition = m_GetTargetPosition();
            // A null position leaves the target where it is for this frame.
            if (tNewPosition != null)
            {
                // Only x and y are replaced; z is kept.
                m_Target.position = m_Target.position.SetXY(tNewPosition.Value);
            }
        }
    }

    /// <summary>
    /// _Started runs at once, before the base playback; _Finished goes to the base Play, while
    /// _Completed is kept for InvokeCompleted.
    /// </summary>
    public void Play(Action _Started, Func<Vector2?> _GetTargetPosition, Action _Completed, Action _Finished)
    {
        m_Completed = _Completed;
        m_GetTargetPosition = _GetTargetPosition;

        if (_Started != null)
        {
            _Started();
        }

        Play(_Finished);
    }

    public override void Stop()
    {
        if (m_Star.IsNotNULL())
        {
            // Hides the star immediately when stopped.
            m_Star.Alpha = 0.0f;
        }

        base.Stop();
    }


    private void Create(Rect _Rect, UISlotsItem _SlotsItem, UIStyle _Style, SlotsSoundStore _SoundStore)
    {
        m_SlotsItem = _SlotsItem;
        
        Create(_Rect, "jackpot_star_fx", 1.0f, 10);

        SlotsJackpotStarFX tFX = FXNode.GetComponent<SlotsJackpotStarFX>();
        tFX.Initialize(_SoundStore);
        UINode tPivot = UITools.AttachNode<UINode>(tFX != null ? tFX.StarNode : null);
        if (tFX == null || tPivot.IsNULL())
        {
            return;
        }

        m_Target = tFX.Target;

        tFX.Completed = InvokeCompleted;

        // The star is centered on the pivot, transparent, and hidden until AnimationRoutine shows
        // it.
        m_Star = UIImage.Create(tPivot, "star", new Rect(-_Rect.size / 2.0f, _Rect.size), _Style);
        m_Star.Alpha = 0.0f;
        m_Star.Thickness = 40;
        m_Star.gameObject.SetActive(false);
    }

    protected override IEnumerator AnimationRoutine()
    {
        yield return base.AnimationRoutine();

        if (m_Star.IsNotNULL())
        {
            m_Star.gameObject.SetActive(true);

            yield return StarRoutine(1.0f, 0.5f);
            
            // The item's own stars are hidden at the moment the star is fully visible, before it
            // fades out.
            if (m_SlotsItem.IsNotNULL())
            {
                m_SlotsItem.ShowStars(false);
            }
            
            yield return StarRoutine(0.0f, 0.15f);
        }
    }

    private IEnumerator StarRoutine(float _Alpha, float _Duration)
    {
        if (m_Star.IsNULL())
        {
            yield break;
        }

        float tSource = m_Star.Alpha;
        float tTarget = Mathf.Clamp01(_Alpha);

        for (float tTime = 0.0f; tTime < _Duration;)
        {
            yield return null;

            tTime += Time.deltaTime;
            m_Star.Alpha = Mathf.Lerp(tSource, tTarget, tTime / _Duration);
        }

        m_Star.Alpha = tTarget;
    }

    private void InvokeCompleted()
    {
        if (m_Completed != null)
        {
            m_Completed();
        }
        // Cleared after the call so a second InvokeCompleted, such as from DoDisable after the FX
        // completes, does nothing.
        m_Completed = null;
    }
} // UISlotsJackpotStarFX
