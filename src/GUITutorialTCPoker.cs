/*
 * Runs a first-time tutorial at a three-card poker table by showing an animated hand or finger
 * over the ante cell, the combinations button, the play button and the confirm button. It listens
 * to table, control bar and balloon events, and to round and bet events of the local player once
 * the player whose ID matches the account joins; these events start or stop steps. Each step is a
 * TutorialStep whose coroutine runs on this node: it waits a delay, waits for its animation
 * condition, plays a hand animation and may repeat. Starting a step stops any running one, so at
 * most one plays at a time. Completion flags are loaded from PlayerPrefs per player ID and written
 * back when they change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUITutorialTCPoker : UINode
{
    public enum TutorialStepType
    {
        ANTE_BET,       // Подсказка FTUE - Ante ставка.
        /// <summary>
        /// Hint over the combinations button, offered when the decision round starts.
        /// </summary>
        COMBINATIONS,
        PLAY,           // Подсказка про Play.
        CONFIRM_BETS    // Подсказка про ставки (конфирм).
    }

    /// <summary>
    /// Holds one hint's lifecycle: Allowed asks the start resolver, Start launches Animation on the
    /// holder, Stop cancels it and reports false to the finish callback, and a natural end reports
    /// true.
    /// </summary>
    private class TutorialStep
    {
        private readonly Func<bool>        m_StartResolver;
        private readonly Func<bool>        m_AnimationResolver;
        private readonly Action<bool>      m_OnFinish;
        /// <summary>
        /// Enumerated afresh on each loop pass through GetEnumerator, so every repetition restarts
        /// the HandMoveAnimation iterator from its top and builds a new hand.
        /// </summary>
        private readonly IEnumerable       m_AnimationRoutine;
        private readonly MonoBehaviour     m_CoroutineHolder;

        /// <summary>
        /// Seconds between repetitions; zero or less, including the default -1, plays the animation
        /// once.
        /// </summary>
        private readonly Single            m_RepeatRate;
        private readonly Single            m_Delay;

        private Coroutine                  m_Coroutine;
        private Boolean                    m_InProgress;
        /// <summary>
        /// True only while the animation routine itself runs, not during the delay, the condition
        /// wait or the repeat pause.
        /// </summary>
        private Boolean                    m_Animating;

        public TutorialStep(
          Func<bool>       _StartResolver
        , Func<bool>       _AnimationResolver
        , Action<bool>     _OnFinish
        , IEnumerable      _AnimationRoutine
        , MonoBehaviour    _CoroutineHolder
        , Single           _Delay
        , Single           _RepeatRate = -1f)
        {
            m_StartResolver     = _StartResolver;
            m_AnimationResolver = _AnimationResolver;
            m_OnFinish          = _OnFinish;
            m_AnimationRoutine  = _AnimationRoutine;
            m_CoroutineHolder   = _CoroutineHolder;
            m_RepeatRate        = _RepeatRate;
            m_Delay             = _Delay;
        }

        public Boolean Allowed
        {
            get { return m_StartResolver.Invoke(); }
        }

        public Boolean InProgress
        {
            get { return m_InProgress; }
        }

        public Boolean Animating
        {
            get { return m_Animating; }
        }

        /// <summary>
        /// Does not check InProgress; TryStartStep does that before calling.
        /// </summary>
        public void Start()
        {
            m_Coroutine = m_CoroutineHolder.StartCoroutine(Animation());
            m_InProgress = true;
        }

        /// <summary>
        /// Does nothing when idle; otherwise it stops the coroutine and runs Finish(false), so the
        /// finish callback still clears the animation nodes on cancel.
        /// </summary>
        public void Stop()
        {
            if (!m_InProgress)
            {
                return;
            }

            m_CoroutineHolder.StopCoroutine(m_Coroutine);

            Finish(false);
        }

        /// <summary>
        /// With ANTE_BET's delay 3 and repeat 10: wait 3 s, wait until the chat is closed, play,
        /// wait 10 s, and loop. A step with a positive repeat rate never reaches Finish(true) and
        /// ends only through Stop; COMBINATIONS has the default -1, plays once and reports true.
        /// </summary>
        private IEnumerator Animation()
        {
            if (m_Delay > 0f)
            {
                yield return new WaitForSeconds(m_Delay);
            }

            while (true)
            {
                yield return WaitForCondition(m_AnimationResolver);
                m_Animating = true;
                yield return m_AnimationRoutine.GetEnumerator();
                m_Animating = false;

                if (m_RepeatRate <= 0f)
                {
                    break;
                }

                yield return new WaitForSeconds(m_RepeatRate);
            }

            Finish(true);
        }

        /// <summary>
        /// A null condition passes at once; otherwise it polls once per frame until the condition
        /// holds.
        /// </summary>
        private IEnumerator WaitForCondition(Func<Boolean> _Condition)
        {
            if (_Condition == null)
            {
                yield break;
            }
            while (!_Condition.Invoke())
            {
                yield return null;
            }
        }

        /// <summary>
        /// State is cleared before the callback runs, so the callback sees a stopped step.
        /// </summary>
        private void Finish(bool _Finished)
        {
            m_Coroutine = null;
            m_InProgress = false;
            m_Animating = false;

            if (m_OnFinish != null)
            {
                m_OnFinish.Invoke(_Finished);
            }
        }
    }

    private TCPoker m_Table;
    /// <summary>
    /// Local player's manual controller, null until that player joins; every start resolver
    /// requires it to be non-null.
    /// </summary>
    private PlayerManualTCPoker m_Player;
    private UInt64              m_PlayerID;
    /// <summary>
    /// Parent of the hand nodes; every finish callback clears all of its children.
    /// </summary>
    private UINode              m_AnimationRoot;

    /// <summary>
    /// Cached completion flags; the properties below write changes through to PlayerPrefs.
    /// </summary>
    private Boolean                                                m_StepAnteCompleted;
    private Boolean                                                m_StepCombinationsCompleted;
    private Boolean                                                m_StepPlayCompleted;
    private Boolean                                                m_StepConfirmBetsCompleted;
    private Dictionary<TutorialStepType, TutorialStep>            m_TutorialSteps;

    /// <summary>
    /// Creates the node under the table, then runs Create, which wires it to that table.
    /// </summary>
    public static GUITutorialTCPoker Instantiate(TCPoker _TCPoker)
    {
        var tutorial = UITools.CreateObject<GUITutorialTCPoker>(_TCPoker, "Tutorial");
        tutorial.Create(_TCPoker);
        return tutorial;
    }

    //  FTUE step - Ante bet.
    private Boolean StepAnteCompleted
    {
        get { return m_StepAnteCompleted; }
        set
        {
            // Skips the PlayerPrefs write when the value does not change.
            if (value == m_StepAnteCompleted) return;
            m_StepAnteCompleted = value;
            PlayerPrefsController.SetBool(TUTORIAL_ANTE_BET_KEY, m_StepAnteCompleted);
        }
    }

    //  FTUE step - Combinations.
    private Boolean StepCombinationsCompleted
    {
        get { return m_StepCombinationsCompleted; }
        set
        {
            if (value == m_StepCombinationsCompleted) return;
            m_StepCombinationsCompleted = value;
            PlayerPrefsController.SetBool(TUTORIAL_COMBINATIONS_KEY, m_StepCombinationsCompleted);
        }
    }

    //  FTUE step - Play.
    private Boolean StepPlayCompleted
    {
        get { return m_StepPlayCompleted; }
        set
        {
            if (value == m_StepPlayCompleted) return;
            m_StepPlayCompleted = value;
            PlayerPrefsController.SetBool(TUTORIAL_PLAY_KEY, m_StepPlayCompleted);
        }
    }

    //  FTUE step - Confirm bets.
    private Boolean StepConfirmBetsCompleted
    {
        get { return m_StepConfirmBetsCompleted; }
        set
        {
            if (value == m_StepConfirmBetsCompleted) return;
            m_StepConfirmBetsCompleted = value;
            PlayerPrefsController.SetBool(TUTORIAL_CONFIRM_BETS_KEY, m_StepConfirmBetsCompleted);
        }
    }


    /// <summary>
    /// Each key joins a fixed prefix with the player ID, so each account on a device keeps its own
    /// tutorial progress.
    /// </summary>
    private String TUTORIAL_ANTE_BET_KEY
    {
        get { return Utility.CombineKey("TCsPOKER_TUTORIAL_STEP_ANTE_SHOWN", m_PlayerID.ToString()); }
    }

    private String TUTORIAL_COMBINATIONS_KEY
    {
        get { return Utility.CombineKey("TCPOKER_TUTORIAL_STEP_COMBINATIONS_SHOWN", m_PlayerID.ToString()); }
    }

    private String TUTORIAL_PLAY_KEY
    {
        get { return Utility.CombineKey("TCPOKER_TUTORIAL_STEP_PLAY_SHOWN", m_PlayerID.ToString()); }
    }

    private String TUTORIAL_CONFIRM_BETS_KEY
    {
        get { return Utility.CombineKey("TCPOKER_TUTORIAL_STEP_CONFIRM_BETS_SHOWN", m_PlayerID.ToString()); }
    }

    /// <summary>
    /// Returns false for a step type that has no entry.
    /// </summary>
    public Boolean IsAnimating(TutorialStepType _StepType)
    {
        return m_TutorialSteps.ContainsKey(_StepType) && m_TutorialSteps[_StepType].Animating;
    }

    /// <summary>
    /// Order matters: m_PlayerID must be set before the key properties are read, and
    /// m_AnimationRoot before InitSteps, because HandMoveAnimation receives the root when the steps
    /// are built.
    /// </summary>
    private void Create(TCPoker _Table)
    {
        Create(_Table.RectInLCS);

        m_AnimationRoot = UINode.Create(this, "root", RectInLCS, false);

        m_PlayerID = Account.instance.ID;

        m_Table = _Table;

        m_Table.PlayerAdded += OnPlayerAdded;
        m_Table.PlayerRemoved += OnPlayerRemoved;
        m_Table.ControlBar.OnCombinationsOpened += OnControlBarCombinationsOpened;
        m_Table.ControlBar.OnButtonConfirmClicked += OnButtonConfirmClicked;
        m_Table.BaloonController.OnPlayTipShown += OnPlayTipShown;

        // Backing fields are set directly so loading does not write the same values back.
        m_StepAnteCompleted = PlayerPrefsController.GetBool(TUTORIAL_ANTE_BET_KEY);
        m_StepCombinationsCompleted = PlayerPrefsController.GetBool(TUTORIAL_COMBINATIONS_KEY);
        m_StepPlayCompleted = PlayerPrefsController.GetBool(TUTORIAL_PLAY_KEY);
        m_StepConfirmBetsCompleted = PlayerPrefsController.GetBool(TUTORIAL_CONFIRM_BETS_KEY);

        InitSteps();
    }

    //  Анимацию можно показывать, только пока чат закрыт.
    private Boolean ShowAnimationResolver()
    {
        return !m_Table.ChatIsShown();
    }

    /// <summary>
    /// Arguments per step: start resolver, animation condition, finish callback, animation,
    /// coroutine holder, delay and repeat rate. Only COMBINATIONS marks itself complete from its
    /// callback, and |= keeps an earlier true when it is cancelled. The other steps are completed
    /// by game events. CONFIRM_BETS has no delay, also waits until 5 s have passed since the last
    /// UI interaction, and repeats every 5 s.
    /// </summary>
    private void InitSteps()
    {
        m_TutorialSteps = new Dictionary<TutorialStepType, TutorialStep>
        {
            {
                TutorialStepType.ANTE_BET,
                    new TutorialStep(
                        () => !StepAnteCompleted && m_Player != null
                    , ShowAnimationResolver
                    ,_Finished => m_AnimationRoot.RemoveAllNodes()
                    , HandMoveAnimation(m_AnimationRoot, false, () => GetCellUIPosition(TCPokerBetType.ANT))
                    , this
                    , 3
                    , 10)
            },
            {
                TutorialStepType.COMBINATIONS,
                    new TutorialStep(
                        () => !StepCombinationsCompleted && m_Player != null
                    , ShowAnimationResolver
                    , _Finished => { m_AnimationRoot.RemoveAllNodes(); StepCombinationsCompleted |= _Finished; }
                    , HandMoveAnimation(m_AnimationRoot, true, () => m_Table.ControlBar.CombinationButton.IsNotNULL() ? m_Table.ControlBar.CombinationButton.RectInWCS.center : Vector2.zero, 1)
                    , this
                    , 3)
            },
            {
                TutorialStepType.PLAY,
                    new TutorialStep(
                        () => !StepPlayCompleted && m_Player != null
                    , ShowAnimationResolver
                    ,_Finished => m_AnimationRoot.RemoveAllNodes()
                    , HandMoveAnimation(m_AnimationRoot, true, () => m_Table.ControlBar.PlayButton.IsNotNULL() ? m_Table.ControlBar.PlayButton.RectInWCS.center : Vector2.zero, 1)
                    , this
                    , 3
                    , 10)
            },
            {
                TutorialStepType.CONFIRM_BETS,
                    new TutorialStep(
                        () => !StepConfirmBetsCompleted && m_Player != null
                    , () => ShowAnimationResolver() && Time.realtimeSinceStartup - UIRender.Instance.LastInteractionTime > 5.0f
                    , _Finished => m_AnimationRoot.RemoveAllNodes()
                    , HandMoveAnimation(m_AnimationRoot, true, () => m_Table.ControlBar.ConfirmButton.IsNotNULL() ? m_Table.ControlBar.ConfirmButton.RectInWCS.center : Vector2.zero, 1)
                    , this
                    , 0
                    , 5)
            }
        };
    }

    /// <summary>
    /// Does nothing for an unknown, disallowed or already running step; otherwise it stops every
    /// running step before starting this one.
    /// </summary>
    private void TryStartStep(TutorialStepType _Type)
    {
        if (!m_TutorialSteps.ContainsKey(_Type))
        {
            return;
        }

        if (m_TutorialSteps[_Type].Allowed && !m_TutorialSteps[_Type].InProgress)
        {
            StopAllSteps();
            m_TutorialSteps[_Type].Start();
        }
    }

    private void StopAllSteps()
    {
        foreach (var step in m_TutorialSteps)
        {
            if (!step.Value.InProgress)
            {
                continue;
            }
            step.Value.Stop();
        }
    }

    private void StopStep(TutorialStepType _Type)
    {
        if (!m_TutorialSteps.ContainsKey(_Type))
        {
            return;
        }
        if (!m_TutorialSteps[_Type].InProgress)
        {
            return;
        }
        m_TutorialSteps[_Type].Stop();
    }

    /// <summary>
    /// _Player is null when the matching player is not a PlayerManualTCPoker, since the caller
    /// casts with as.
    /// </summary>
    private void PlayerManualAdded(PlayerManualTCPoker _Player)
    {
        if (_Player == null)
        {
            return;
        }
        m_Player = _Player;
        m_Player.OnRoundBetsStarted += OnRoundBetsStarted;
        m_Player.OnRoundBetsEnded += OnRoundBetsEnded;
        m_Player.OnRoundDecisionStarted += OnRoundDecisionStarted;
        m_Player.OnRoundDecisionEnded += OnRoundDecisionEnded;
        m_Player.OnPlayerBetCreated += OnBetCreated;
        m_Player.OnPlayerBetCanceled += OnBetCanceled;
    }

    /// <summary>
    /// Steps are stopped before unsubscribing and clearing m_Player, so no hint outlives the
    /// player.
    /// </summary>
    private void PlayerManualRemoved()
    {
        if (m_Player == null)
        {
            return;
        }

        StopAllSteps();

        m_Player.OnRoundBetsStarted -= OnRoundBetsStarted;
        m_Player.OnRoundBetsEnded -= OnRoundBetsEnded;
        m_Player.OnRoundDecisionStarted -= OnRoundDecisionStarted;
        m_Player.OnRoundDecisionEnded -= OnRoundDecisionEnded;
        m_Player.OnPlayerBetCreated -= OnBetCreated;
        m_Player.OnPlayerBetCanceled -= OnBetCanceled;
        m_Player = null;
    }

    /// <summary>
    /// Maps the seat's cell position through GUICamera into a UI point, then through the table
    /// transform. It returns zero when there is no player or no cell. It runs through a lambda when
    /// the animation plays, so it uses the current layout.
    /// </summary>
    private Vector2 GetCellUIPosition(TCPokerBetType _BetType)
    {
        if (m_Player == null)
        {
            return Vector2.zero;
        }

        var targetCell = m_Table.CellsManager.GetCell(m_Player.PlaceIndex, _BetType);

        if (targetCell == null)
        {
            return Vector2.zero;
        }

        return m_Table.transform.TransformPoint(m_Table.GUICamera.WorldToUIPoint(targetCell.Position));
    }

    /// <summary>
    /// Only the player whose ID equals the account ID drives the tutorial.
    /// </summary>
    private void OnPlayerAdded(PlayerBase _Player)
    {
        if (_Player.Info == null || _Player.Info.ID != m_PlayerID)
        {
            return;
        }
        PlayerManualAdded(_Player as PlayerManualTCPoker);
    }

    private void OnPlayerRemoved(PlayerBase _Player)
    {
        if (_Player.Info == null || _Player.Info.ID != m_PlayerID)
        {
            return;
        }
        PlayerManualRemoved();
    }

    private void OnRoundBetsStarted()
    {
        TryStartStep(TutorialStepType.ANTE_BET);
    }

    /// <summary>
    /// The end of the betting round cancels the ante and confirm hints.
    /// </summary>
    private void OnRoundBetsEnded()
    {
        StopStep(TutorialStepType.ANTE_BET);
        StopStep(TutorialStepType.CONFIRM_BETS);
    }

    private void OnRoundDecisionStarted()
    {
        TryStartStep(TutorialStepType.COMBINATIONS);
    }

    /// <summary>
    /// PLAY is marked complete only when the decision taken was PLAY.
    /// </summary>
    private void OnRoundDecisionEnded()
    {
        if (m_Player != null && m_Player.TCPokerPlayerInfo != null && m_Player.TCPokerPlayerInfo.Decision == ThreeCardPokerPlayerInfo.DecisionType.PLAY)
        {
            StepPlayCompleted = true;
        }

        StopStep(TutorialStepType.COMBINATIONS);
        StopStep(TutorialStepType.PLAY);
    }

    /// <summary>
    /// Any new bet marks the ante step complete, then offers the confirm hint.
    /// </summary>
    private void OnBetCreated(BetInfoBase<TCPokerBetType> _Bet)
    {
        StepAnteCompleted = true;
        StopStep(TutorialStepType.ANTE_BET);
        TryStartStep(TutorialStepType.CONFIRM_BETS);
    }

    /// <summary>
    /// The confirm hint stays while any positive bet remains.
    /// </summary>
    private void OnBetCanceled(BetInfoBase<TCPokerBetType> _Bet)
    {
        if (!m_Player.TCPokerPlayerInfo.BetSet.HasPositiveBets())
        {
            StopStep(TutorialStepType.CONFIRM_BETS);
        }
    }

    private void OnControlBarCombinationsOpened()
    {
        StepCombinationsCompleted = true;
        StopStep(TutorialStepType.COMBINATIONS);
    }

    private void OnButtonConfirmClicked()
    {
        StepConfirmBetsCompleted = true;
        StopStep(TutorialStepType.CONFIRM_BETS);
    }

    private void OnPlayTipShown()
    {
        TryStartStep(TutorialStepType.PLAY);
    }

    /// <summary>
    /// The hand is created only when enumeration starts, with the finger style and an HD or SD
    /// size, or the hand style with no size. The target point is read after the delay, and the hand
    /// is removed after the move; on Stop, RemoveAllNodes clears a hand left mid-move.
    /// </summary>
    private IEnumerable HandMoveAnimation(UINode _Root, Boolean _Finger, Func<Vector2> _Point, Single _Delay = 0.0f)
    {
        var hand = UIFinger.Instantiate(_Root, _Finger ? (AppConfig.IS_HD ? UIRender.GetStyle("tcpoker_tutorial_finger_hd") : UIRender.GetStyle("tcpoker_tutorial_finger")) : UIRender.GetStyle("tcpoker_tutorial_hand"), _Finger ? (AppConfig.IS_HD ? (Vector2?)new Vector2(180f, 300f) : (Vector2?)new Vector2(220f, 340f)) : null);

        if (_Delay > 0f)
        {
            yield return new WaitForSeconds(_Delay);
        }

        yield return hand.MoveTouchRemove(_Point(), 1f, 0.3f, 1f);
        hand.Remove(-1f);
    }

    /// <summary>
    /// The player's events are released first, then the table, control bar and balloon
    /// subscriptions made in Create.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        PlayerManualRemoved();
        m_Table.PlayerAdded -= OnPlayerAdded;
        m_Table.PlayerRemoved -= OnPlayerRemoved;
        m_Table.ControlBar.OnCombinationsOpened -= OnControlBarCombinationsOpened;
        m_Table.ControlBar.OnButtonConfirmClicked -= OnButtonConfirmClicked;
        m_Table.BaloonController.OnPlayTipShown -= OnPlayTipShown;
    }
}
