/*
 * Animates a hand collecting bets, where each bet is a queue of chip stacks and the action works
 * through a queue of bets. It flies to the first stack's bottom and takes the chips only once both
 * the fly-in has ended and the clip has signalled a take, whichever comes last. Further stacks of
 * the same bet are reached by an arched hop to their top and a slide down. After a bet's last
 * stack the clip resumes and the hand either pushes back to the target position or, for a stage
 * stack, ends the bet at once. OnAnimationEnding loads the next bet and sets TakeAfterTake, and
 * OnAfterTransition restarts the fly-in for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class HandTakeBetAction : HandAction {
    /// <summary>
    /// Durations passed to MoveHandTo, CloseHand and OpenHand for the fly-in, the hop between
    /// stacks, the slide down, the push-back and the fly-in to a following bet.
    /// </summary>
    private const float FLY_TO_BET_TIME    = 0.3771429f;
    private const float RETAKE_TIME        = 0.4f;
    private const float SLIDE_DOWN_TIME    = 0.15f;
    private const float FLY_BACK_TIME      = 0.3045714f;
    private const float BIND_TIME_TRANS    = 0.16f;
    /// <summary>
    /// Hop phase after which the hand opens to regrip before sliding down.
    /// </summary>
    private const float START_REGRIP_PHASE = 0.7f;
    private const float MAX_REGRIP_WIDTH   = 0.17f;
    
    /// <summary>
    /// Called when the push-back starts, so the target is read at that moment rather than at
    /// construction.
    /// </summary>
    private readonly Func<Vector3> m_GetTargetPosition;
    /// <summary>
    /// Stacks left in the bet being taken; null between bets and after stopping.
    /// </summary>
    private Queue<StackPositionInfo> m_CurrentBetQueue;

    /// <summary>
    /// Stack the hand is heading to; null means no stack is pending, which OnRetakingMove,
    /// OnAfterTransition and OnAnimationFinished treat as the end of the work.
    /// </summary>
    private StackPositionInfo? m_CurrentBetPosition;    
    /// <summary>
    /// Peak lift of the push-back arc; m_RetakeTopOffset is the lower peak used for hops between
    /// stacks.
    /// </summary>
    private Vector3 m_TopOffset;
    private Vector3 m_RetakeTopOffset;

    //these moving function make angles in movement of hand    
    private Func<Vector3,Vector3,float,Vector3> m_FlyToBetMoveFunction;
    private Func<Vector3,Vector3,float,Vector3> m_RetakeMoveFunction;
    private Func<Vector3,Vector3,float,Vector3> m_SlideDownMoveFunction;
    private Func<Vector3,Vector3,float,Vector3> m_PushBackMoveFunction;
    /// <summary>
    /// Handshake flags: TakeChips runs from OnFirstMove or OnAnimationTakeChips only once both are
    /// set, from whichever event arrives second.
    /// </summary>
    private bool m_FirstMoveFinished;
    private bool m_TakeChipsReceived;               
    /// <summary>
    /// Set once the push-back starts, so StopImpl does not raise ChipsTaked again for that stack.
    /// </summary>
    private bool m_CurrentBetTaken;

    public HandTakeBetAction(PlayerHands.PlayerHandsCore _Hands, 
        IEnumerable<IEnumerable<StackPositionInfo>> _BetPositions, Func<Vector3> _GetTargetPosition) : 
            base(_Hands)
    {
        m_GetTargetPosition = _GetTargetPosition;
        
        m_TopOffset = 0.6f * Vector3.up;
        m_RetakeTopOffset = 0.3f * Vector3.up;                        
        
        // Null bet lists are skipped; an empty list still becomes an empty queue.
        foreach (var _Bets in _BetPositions.Where(_Bets => _Bets != null))
        {
            var queue = new Queue<StackPositionInfo>();
            foreach (var position in _Bets)
                queue.Enqueue(position);                            
            m_BetsPositions.Enqueue(queue);         
        }        

        // Defaults that the Set...MoveFunction methods can replace before the moves that use them.
        m_FlyToBetMoveFunction = EaseFunction.EaseOut.Get;                
        m_RetakeMoveFunction = InterceptMoveFunction;        
        m_SlideDownMoveFunction = Vector3.Lerp;        
        m_PushBackMoveFunction = PushBackMoveFunction;
    }
    
    private readonly Queue<Queue<StackPositionInfo>> m_BetsPositions = new Queue<Queue<StackPositionInfo>>();

    /// <summary>
    /// Raised when a hop over a stack ends, just as the slide down begins.
    /// </summary>
    public event Action RetakingMoveFinished;

    public event Action ChipsTaked;
    
    public event System.Action<Vector3, float> HandMoved;

    public event Action ChipsStaged;

    public void SetFlyToBetMoveFunction(Func<Vector3, Vector3, float, Vector3> _Function)
    {
        m_FlyToBetMoveFunction = _Function;
    }

    public void SetRetakeMoveFunction(Func<Vector3, Vector3, float, Vector3> _Function)
    {
        m_RetakeMoveFunction = _Function;
    }

    public void SetSlideDownMoveFunction(Func<Vector3, Vector3, float, Vector3> _Function)
    {
        m_SlideDownMoveFunction = _Function;
    }

    public void SetPushBackMoveFunction(Func<Vector3, Vector3, float, Vector3> _Function)
    {
        m_PushBackMoveFunction = _Function;
    }

    protected override void Subscribe()
    {
        Hands.OnTakeChips += OnAnimationTakeChips;
        Hands.OnFinished += OnAnimationFinished;
        Hands.OnStageChips += OnStageChips;
        Hands.OnAfterTransition += OnAfterTransition;
    }    

    protected override void StartImpl()
    {        
        // Loads the first bet and its first stack; if there is no bet or the first bet is empty,
        // the action stops before the clip plays.
        if (m_BetsPositions.Count > 0)
        {
            m_CurrentBetQueue = m_BetsPositions.Dequeue();
            if (m_CurrentBetQueue.Count > 0)
                m_CurrentBetPosition = m_CurrentBetQueue.Dequeue();            
        }

        if (m_CurrentBetPosition == null)
        {
            Stop();
            return;            
        }

        UpdateChipsCount();

        Hands.PlayTakeBet();
        // OnFirstMove records the arrival for the take handshake.
        Hands.MoveHandTo(m_CurrentBetPosition.Value.BottomPosition, FLY_TO_BET_TIME, m_FlyToBetMoveFunction, OnFirstMove);

        FadeShow();
    }

    protected override void Unsubscribe()
    {
        Hands.OnTakeChips -= OnAnimationTakeChips;
        Hands.OnStageChips -= OnStageChips;
        Hands.OnFinished -= OnAnimationFinished;
        Hands.OnAfterTransition -= OnAfterTransition;        
    }

    protected override void StopImpl()
    {        
        //if stop pressed in the half of flyToBet move
        if (m_CurrentBetQueue == null)
        {
            if (m_BetsPositions.Count > 0)
                m_CurrentBetQueue = m_BetsPositions.Dequeue();            
        }
        
        // Drains the current bet and then each queued bet. A stage stack raises ChipsStaged; any
        // other raises ChipsTaked unless its push-back already started, and a bet ending on a
        // non-stage stack also gets a closing ChipsStaged. For a current untaken stack A with B
        // queued this gives ChipsTaked, ChipsTaked, ChipsStaged.
        while (m_CurrentBetQueue != null)
        {
            if (m_CurrentBetPosition == null && m_CurrentBetQueue.Count > 0)
                m_CurrentBetPosition = m_CurrentBetQueue.Dequeue();

            while (m_CurrentBetPosition != null)
            {
                if (m_CurrentBetPosition.Value.IsStagePosition)
                    InvokeChipsStaged();
                else if (!m_CurrentBetTaken)
                    InvokeChipsTaked();
                m_CurrentBetTaken = false;

                if (m_CurrentBetQueue.Count > 0)
                {
                    m_CurrentBetPosition = m_CurrentBetQueue.Dequeue();
                }
                else
                {
                    if (m_CurrentBetPosition != null && !m_CurrentBetPosition.Value.IsStagePosition)
                        InvokeChipsStaged();
                    m_CurrentBetPosition = null;
                }
            }

            m_CurrentBetQueue = null;
            if (m_BetsPositions.Count > 0)
                m_CurrentBetQueue = m_BetsPositions.Dequeue();            
        }
        
        // Leaves no bet or stack pending once every owed event has been raised.
        m_CurrentBetPosition = null;
        m_CurrentBetQueue = null;        
    }

    private void InvokeChipsTaked()
    {
        if (ChipsTaked != null)
            ChipsTaked();
    }

    private void InvokeChipsStaged()
    {
        if (ChipsStaged != null)
            ChipsStaged();
    }    

    private void InvokeHandMoved(Vector3 _Position, float _Phase)
    {
        if (HandMoved != null)
            HandMoved(_Position, _Phase);
    }    

    private void OnFirstMove(Vector3 _Position, float _Phase)
    {
        InvokeHandMoved(_Position, _Phase);
        // On arrival the take runs now if the clip's signal already came; otherwise
        // OnAnimationTakeChips runs it later.
        if (Mathf.Approximately(1f, _Phase))
        {
            m_FirstMoveFinished = true;
            if (m_TakeChipsReceived)
                TakeChips();
        }
    }

    private void OnRetakingMove(Vector3 _Position, float _Phase)
    {
        InvokeHandMoved(_Position, _Phase);

        // No stack left to slide onto, so the action ends.
        if (m_CurrentBetPosition == null)
        {
            Stop();
            return;
        }

        if (Mathf.Approximately(1f, _Phase))
        {                        
            // The hand closes over the same time as the slide down; OnSlideDownMove takes the
            // chips on arrival.
            Hands.CloseHand(SLIDE_DOWN_TIME);
            Hands.MoveHandTo(m_CurrentBetPosition.Value.BottomPosition, SLIDE_DOWN_TIME, m_SlideDownMoveFunction, OnSlideDownMove);
            if (RetakingMoveFinished != null)
                RetakingMoveFinished();
        }
        else
        if (_Phase > START_REGRIP_PHASE && !Hands.IsRegripActive)
        {
            // The IsRegripActive check makes the open and the pickup sound happen once per hop.
            Hands.OpenHand(MAX_REGRIP_WIDTH, SLIDE_DOWN_TIME);
            if (Hands.SoundStore != null)
                Hands.SoundStore.PickupChipsSound(Hands.ChipsRoot.gameObject);
        }
    }    

    private void OnSlideDownMove(Vector3 _Position, float _Phase)
    {        
        InvokeHandMoved(_Position, _Phase);
        if (Mathf.Approximately(1f, _Phase))
        {
            // TakeChips runs UpdateChipsCount before the sound below reads the count in hand.
            TakeChips();
            if (Hands.ChipsCountInfo.ChipsInHandCount > 0 && Hands.SoundStore != null)
                Hands.SoundStore.ChipsInHandSound(Hands.ChipsCountInfo.ChipsInHandCount, Hands.ChipsRoot.gameObject);
        }
    }

    /// <summary>
    /// Ends the current bet and loads the next; TakeAfterTake becomes true only when a next bet
    /// with at least one stack exists. With no next bet the hand fades; a next bet with no stacks
    /// leaves TakeAfterTake false and no stack pending.
    /// </summary>
    private void OnAnimationEnding()
    {
        m_CurrentBetPosition = null;
        m_CurrentBetQueue = null;
        m_CurrentBetTaken = false;
        
        //check if this is a last bet
        bool takeAfterTake = m_BetsPositions.Count > 0;
        if (takeAfterTake)
        {
            m_CurrentBetQueue = m_BetsPositions.Dequeue();
            if (m_CurrentBetQueue.Count > 0)
                m_CurrentBetPosition = m_CurrentBetQueue.Dequeue();
            else            
                takeAfterTake = false;            
        }
        else
        {
            FadeHide();
        }
        
        Hands.TakeAfterTake = takeAfterTake;                
    }

    private void TakeChips()
    {
        // A stage stack finishes with ChipsStaged; any other stack counts as taken.
        bool stage = m_CurrentBetPosition != null && m_CurrentBetPosition.Value.IsStagePosition;
        if (stage)
            InvokeChipsStaged();
        else
            InvokeChipsTaked();
        
        UpdateChipsCount();

        // More stacks in this bet: hop to the next one's top, and OnRetakingMove continues the
        // chain.
        if (m_CurrentBetQueue != null && m_CurrentBetQueue.Count > 0)
        {
            m_CurrentBetPosition = m_CurrentBetQueue.Dequeue();
            Hands.MoveHandTo(m_CurrentBetPosition.Value.TopPosition, RETAKE_TIME, m_RetakeMoveFunction, OnRetakingMove);
        }
        else
        {
            // Bet done: let the clip paused by OnAnimationTakeChips continue.
            Hands.ResumeAnimation();
            if (stage)
            {
                OnAnimationEnding();
            }
            else
            {                
                m_CurrentBetTaken = true;
                // Push-back progress is only forwarded; the clip's stage signal later finishes the
                // bet through OnStageChips.
                Hands.MoveHandTo(m_GetTargetPosition(), FLY_BACK_TIME, m_PushBackMoveFunction, InvokeHandMoved);
            }
        }
    }      

    /// <summary>
    /// Straight line plus a triangular lift peaking at phase 0.5: at phase 0.25 progress is 1 -
    /// |(-0.25)*2| = 0.5, a lift of 0.15 up; at phases 0 and 1 the lift is zero, so the hop lands
    /// exactly on the target.
    /// </summary>
    private Vector3 InterceptMoveFunction(Vector3 _Start, Vector3 _Target, float _Phase)
    {
        float progress = 1f - Mathf.Abs((_Phase - 0.5f) * 2f);        
        return Vector3.Lerp(_Start, _Target, _Phase) + m_RetakeTopOffset * progress;
    }    

    /// <summary>
    /// Same arc shape as the hop but with the higher 0.6 peak; at phase 0.5 the hand is 0.6 above
    /// the straight line.
    /// </summary>
    private Vector3 PushBackMoveFunction(Vector3 _Start, Vector3 _Target, float _Phase)
    {
        float progress = 1f - Mathf.Abs((_Phase - 0.5f) * 2f);                
        return Vector3.Lerp(_Start, _Target, _Phase) + m_TopOffset * progress;
    }

    private void OnAnimationTakeChips()
    {        
        m_TakeChipsReceived = true;

        // Pausing while a stack is pending holds the clip until the hand has taken the chips.
        if (m_CurrentBetPosition != null)
            Hands.PauseAnimation();

        if (m_FirstMoveFinished)
        {
            TakeChips();
        }
    }

    /// <summary>
    /// Clip's stage signal after a push-back: report it, refresh the count and move on to the next
    /// bet.
    /// </summary>
    private void OnStageChips()
    {
        InvokeChipsStaged();
        UpdateChipsCount();
        OnAnimationEnding();        
    }

    /// <summary>
    /// Needs a loaded next stack; resets the handshake flags and flies in to that stack so the take
    /// handshake starts over.
    /// </summary>
    private void OnAfterTransition()
    {
        if (m_CurrentBetPosition == null)
            return;
        m_FirstMoveFinished = false;        
        m_TakeChipsReceived = false;
        Hands.MoveHandTo(m_CurrentBetPosition.Value.BottomPosition, BIND_TIME_TRANS, m_FlyToBetMoveFunction, OnFirstMove);        
    }

    private void OnAnimationFinished()
    {
        // A loaded next stack keeps the action running past the clip's finish signal.
        if (m_CurrentBetPosition == null)
            Stop();
    }

    /// <summary>
    /// Immutable stack description: the top is the hop target, the bottom the fly-in and slide-down
    /// target, and the stage flag makes its take raise ChipsStaged instead of ChipsTaked.
    /// </summary>
    public struct StackPositionInfo
    {
        private readonly Vector3 m_TopPosition;
        private readonly Vector3 m_BottomPosition;
        private readonly bool m_IsStagePosition;

        /// <summary>
        /// Stacks are non-stage unless stated.
        /// </summary>
        public StackPositionInfo(Vector3 _TopPosition, Vector3 _BottomPosition, bool _IsStagePosition = false)
        {
            m_TopPosition = _TopPosition;
            m_BottomPosition = _BottomPosition;
            m_IsStagePosition = _IsStagePosition;
        }

        public Vector3 TopPosition
        {
            get
            {
                return m_TopPosition;
            }
        }

        public Vector3 BottomPosition
        {
            get
            {
                return m_BottomPosition;
            }
        }

        public bool IsStagePosition
        {
            get
            {
                return m_IsStagePosition;
            }
        }
    }
}
