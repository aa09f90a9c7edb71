/*
 * Drives a make-bet hand: it snaps the hand to a start position, plays the make-bet clip, and when
 * the clip signals a take, flies the hand through the queued target positions one at a time. Each
 * flight reports progress through HandMoved. On arrival it plays a chip sound, raises ChipsStaged
 * and chains the next flight, or, after the last target, hides the hand and resumes the clip. The
 * clip's stage signal pauses it while a flight is pending, so the clip waits for the hand.
 * StopImpl raises the take and stage events still owed when the action is cut short.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class HandMakeBetAction : HandAction {
    /// <summary>
    /// Flight time per target for a right-handed player; FlyTime picks the left-handed value
    /// instead when Hands.LeftHanded is set.
    /// </summary>
    private const float  FLY_TIME_R          = 0.52f;
    /// <summary>
    /// Flight phase past which the hand opens and closes once for a regrip, right-handed variant;
    /// OpenHandPhase picks the left-handed value when needed.
    /// </summary>
    private const float  OPEN_HAND_PHASE_R   = 0.6153846f;
    private const float  FLY_TIME_L          = 0.56f;
    private const float  OPEN_HAND_PHASE_L   = 0.64285713f;
    private const float  MAX_REGRIP_WIDTH    = 0.3f;

    private readonly Vector3    m_StartPosition;
    private readonly Queue<Vector3> m_TargetPositions = new Queue<Vector3>();

    /// <summary>
    /// Target of the flight in progress; null before the take signal and after the last arrival,
    /// which tells OnChipsStaged and StopImpl that no flight is pending.
    /// </summary>
    private Vector3?                                           m_CurrentTarget;
    private Func<Vector3,Vector3,float,Vector3>                m_MoveFunction;

    public HandMakeBetAction(PlayerHands.PlayerHandsCore _Hands, Vector3 _StartPosition, 
        IEnumerable<Vector3> _TargetPositions,
        Func<Vector3,Vector3, float, Vector3> _MoveFunction) :
            base(_Hands)
    {
        m_StartPosition = _StartPosition;
        foreach (var position in _TargetPositions)
            m_TargetPositions.Enqueue(position);
        
        m_MoveFunction = _MoveFunction;
    }

    private float FlyTime
    {
        get { return Hands.LeftHanded ? FLY_TIME_L : FLY_TIME_R; }
    }
    
    private float OpenHandPhase
    {
        get { return Hands.LeftHanded ? OPEN_HAND_PHASE_L : OPEN_HAND_PHASE_R; }
    }

    public event Action ChipsTaked;
    public event System.Action<Vector3, float> HandMoved;
    public event Action ChipsStaged;

    protected override void Subscribe()
    {
        Hands.OnTakeChips += OnTakeChips;
        Hands.OnStageChips += OnChipsStaged;
        Hands.OnFinished += OnAnimationFinished;
    }

    protected override void StartImpl()
    {
        // An empty target list leaves nothing to fly to, so the action stops without showing the
        // hand.
        if (m_TargetPositions.Count <= 0)
        {
            Stop();
            return;
        }

        UpdateChipsCount();

        // A zero duration places the hand at the start position at once, before the clip begins.
        Hands.MoveHandTo(m_StartPosition, 0f);
        Hands.PlayMakeBet();
        
        FadeShow();
    }

    protected override void Unsubscribe()
    {
        Hands.OnTakeChips -= OnTakeChips;
        Hands.OnStageChips -= OnChipsStaged;
        Hands.OnFinished -= OnAnimationFinished;
    }

    protected override void StopImpl()
    {
        // Stopped before the take signal: report the take and load the first target so the loop
        // below stages it.
        if (m_TargetPositions.Count > 0 && m_CurrentTarget == null)
        {
            InvokeChipsTaked();
            m_CurrentTarget = m_TargetPositions.Dequeue();            
        }

        // One ChipsStaged per target still owed, the current one included; for a current target
        // plus two queued, three events fire and the queue ends empty.
        while (m_CurrentTarget != null)
        {
            InvokeChipsStaged();
            if (m_TargetPositions.Count > 0)
                m_CurrentTarget = m_TargetPositions.Dequeue();
            else
                m_CurrentTarget = null;
        }                                       
    }

    private void InvokeChipsTaked()
    {
        if (ChipsTaked != null)
            ChipsTaked();
    }

    private void InvokeHandMoved(Vector3 _Position, float _Phase)
    {
        if (HandMoved != null)
            HandMoved(_Position, _Phase);
    }    

    private void InvokeChipsStaged()
    {
        if (ChipsStaged != null)
            ChipsStaged();
    }    

    private void OnHandMoved(Vector3 _Position, float _Phase)
    {        
        InvokeHandMoved(_Position, _Phase);

        // The IsRegripActive check keeps the open-and-close from restarting on each later progress
        // callback past the threshold.
        if (_Phase > OpenHandPhase && !Hands.IsRegripActive)
            Hands.OpenAndCloseHand(MAX_REGRIP_WIDTH, 0.15f, 0.15f);

        if (Mathf.Approximately(1f, _Phase))
        {
            if (Hands.ChipsCountInfo.ChipsInHandCount > 0 && Hands.SoundStore != null)
                Hands.SoundStore.PlayChips(Hands.ChipsCountInfo.ChipsInHandCount, Hands.Root.gameObject);
            
            // The next flight calls back into this method, so arrivals chain until the queue is
            // empty.
            if (m_TargetPositions.Count > 0)
            {
                m_CurrentTarget = m_TargetPositions.Dequeue();
                Hands.MoveHandTo(m_CurrentTarget.Value, FlyTime, m_MoveFunction, OnHandMoved);
            }
            else
            {
                // Last arrival: hide the hand, resume the clip that OnChipsStaged paused, and
                // clear the target.
                FadeHide();
                Hands.ResumeAnimation();
                m_CurrentTarget = null;
            }
            InvokeChipsStaged();
            UpdateChipsCount();
        }
    }

    private void OnTakeChips()
    {
        InvokeChipsTaked();
        UpdateChipsCount();
                
        if (m_TargetPositions.Count > 0)
        {
            m_CurrentTarget = m_TargetPositions.Dequeue();
            Hands.MoveHandTo(m_CurrentTarget.Value, FlyTime, m_MoveFunction, OnHandMoved);
        }
        else
        {
            // With no target queued there is no flight to start, so the action ends here.
            Stop();
        }
    }    

    private void OnChipsStaged()
    {        
        // Pausing only while a flight is pending makes the clip wait for the hand; the last
        // arrival resumes it.
        if (m_CurrentTarget != null)
            Hands.PauseAnimation();
    }

    private void OnAnimationFinished()
    {
        Stop();
    }
}
