/*
 * Runs a step-by-step roulette tutorial over the table and keeps the current step in
 * PlayerPrefsController, so it survives restarts. CheckAction and NextAction advance the step, and
 * each step is shown as a framed text window with an arrow pointed at the control it concerns. Bet
 * errors passed to ShowBetError replace the shown step for a short time. In tutorial mode a
 * GUIFinger animation taps each finger step's target, and its touch-down callback performs that
 * step: choosing a chip, placing fake chips from the scripted BetsMap, or spinning. Instantiate
 * runs Create, and Init must run after it; Update and OnProcessEvent do nothing until Init has set
 * m_Inited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUITutorial : UINode
{
    /// <summary>
    /// After a bet, HideAction keeps the SPIN hint hidden for this many seconds. Subtracting it
    /// from m_LastBetTime makes the hint eligible at once.
    /// </summary>
    private const float WAIT_FOR_BET_DELAY = 2.0f;
    /// <summary>
    /// GetFadePhase takes this many seconds to ramp alpha from 0 to 1. CheckAction will not dismiss
    /// an error step until the step has been up for this long.
    /// </summary>
    private const float FADE_TIME = 0.2f;
    /// <summary>
    /// Wait after a normal step switch before its fade-in starts.
    /// </summary>
    private const float FADE_DELAY = 0.2f;
    /// <summary>
    /// NeedShow clears an error step once it has been up for longer than this.
    /// </summary>
    private const float INSTANT_ACTION_DELAY = 2.0f;
    private const float INSTANT_ACTION_MIN_TIME = 0.2f;
    /// <summary>
    /// Serves as the fade delay for error steps in GetFadePhase, and also as the fraction of camera
    /// height that JumpRect uses as the bounce amplitude.
    /// </summary>
    private const float FADE_BET_ERROR_DELAY = 0.05f;

    /// <summary>
    /// PlayerPrefs flag set the first time FINISH is reached, so the finished statistic is logged
    /// once per install.
    /// </summary>
    private const string TUTORIAL_FINISHED_EVENT_KEY = "TUTORIAL_FINISHED_EVENT_KEY";

    private Roulette            m_Roulette;
    /// <summary>
    /// NeedShow hides normal steps while m_WaitForSpin is set and m_AfterSpin is not. A counted
    /// spin sets m_AfterSpin and clears m_WaitForSpin.
    /// </summary>
    private bool                m_WaitForSpin;
    private bool                m_AfterSpin;
    private bool                m_Inited;
    private bool                m_ShowWindow;
    /// <summary>
    /// Time of the last bet-related touch. HideAction compares it with WAIT_FOR_BET_DELAY to hold
    /// back the SPIN hint.
    /// </summary>
    private float               m_LastBetTime;
    /// <summary>
    /// Time of the last touch-up while the window was shown. GetPhase measures the bounce cycle
    /// from it.
    /// </summary>
    private float               m_LastTouchTime;
    /// <summary>
    /// Fade-in clock: each step switch, error start or error dismissal resets it, which restarts
    /// GetFadePhase at 0.
    /// </summary>
    private float               m_SwitchActionTime;
    private float               m_InstantActionTime;
    /// <summary>
    /// Once set, each MAKE_BET delays the SPIN hint. The first bet is exempt.
    /// </summary>
    private bool                m_FirstBet;
    /// <summary>
    /// Nesting counter for HideTutorial and UnhideTutorial. Any positive value hides the window.
    /// </summary>
    private int                 m_HideRequests;
    /// <summary>
    /// Cached step. UNKNOWN means it has not yet been read from PlayerPrefs through the
    /// CurrentAction getter.
    /// </summary>
    private TutorialAction      m_CurrAction;

    /// <summary>
    /// Error step shown in place of the current step while it is not UNKNOWN. See ShowAction.
    /// </summary>
    private TutorialAction      m_ErrorAction;
    private double              m_BetErrorAmount;
    private Cell                m_BetErroCell;

    private UINode              m_Window;
    private UIImage             m_WindowFrame;
    private UIImage             m_WindowArrow;
    private UIText              m_Text;
    private UINode              m_TutorialLogo;

    private UIStyle             m_ArrowStyle;
    private UIStyle             m_WindowStyle;
    private UIStyle             m_LabelStyle;

    /// <summary>
    /// Scripted chip and bet sequence that drives the CHOOSE_CHIP and MAKE_BET steps. InitBetsMap
    /// fills it.
    /// </summary>
    private BetsMap             m_BetsMap = new BetsMap();
    /// <summary>
    /// GetWindowForTargetPlace measures the label only when its text differs from m_ContentCache.
    /// </summary>
    private string              m_ContentCache;
    private Vector2             m_ContentSizeCache;
    private TutorialWindowCrd   m_CrdCache;
    /// <summary>
    /// Frame time of m_CrdCache. The starting value of -1 forces a layout on the first read.
    /// </summary>
    private float               m_CrdCacheTime = -1;

    /// <summary>
    /// Chips placed by the finger, stacked per cell. The first chip in a cell also gets a shadow.
    /// FadeChipsCoroutine removes them all.
    /// </summary>
    private Dictionary<Cell, List<Chip>>    m_FakeChips = new Dictionary<Cell, List<Chip>>();
    /// <summary>
    /// Cleared by a touch-down outside the window that dismissed a step, and set again on touch-up.
    /// This stops the release of that same touch from also dismissing the next step.
    /// </summary>
    private bool                            m_ResetTouchDown = true;

    private GUIFinger           m_Finger;
    private bool                m_WaitForTapFinished;
    /// <summary>
    /// Set when tutorial mode starts. The finger waits 3 seconds after it.
    /// </summary>
    private float               m_TutorialStartTime;

    /// <summary>
    /// Empty parent node for the logo that CreateTutorialLogo builds.
    /// </summary>
    private UINode              m_TutorialLogoNode;

    /// <summary>
    /// One frame's layout. WindowRect and ArrowRect are relative to DrawArea's corner, and
    /// OffsetRect adds that corner back. UpsideDown means the window sits on the other side of the
    /// target.
    /// </summary>
    private class TutorialWindowCrd 
    {
        public Rect     WindowRect              { get; set; }
        public Rect     ArrowRect               { get; set; }
        public Rect     DrawArea                { get; set; }
        public bool     UpsideDown              { get; set; }
    }

    /// <summary>
    /// The order of the values matters. The code compares steps with &lt; and &gt;, NextAction adds
    /// 1, and SPIN divides the finger-guided steps from the hint steps after it. Values from
    /// BET_UNAVAIBLE_CELL_MIN onward appear only as m_ErrorAction, through ShowBetError.
    /// </summary>
    public enum TutorialAction : int
    {
        UNKNOWN                                 = 0x0,
        TUTORIAL_ENTRY                          = 0x1,
        CHOOSE_CHIP                             = 0x2,
        MAKE_BET                                = 0x3,
        SPIN                                    = 0x4,
        REPEAT                                  = 0x5,   
        CANCEL_LAST                             = 0x6,
        CLEAR_ALL                               = 0x7,
        CHAT                                    = 0x8,
        BETSINFO                                = 0x9,
        FINISH                                  = 0xa,
        BET_UNAVAIBLE_CELL_MIN                  = 0xb,
        BET_UNAVAIBLE_CELL_MAX                  = 0xc,
        BET_UNAVAIBLE_TOTAL_MAX                 = 0xd,
        BET_UNAVAIBLE_PLAYER_MONEY_LIMIT        = 0xe,
        BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT = 0xf,
        BET_UNAVAIBLE_ANONCE_LIMIT              = 0x10,

    }

    /// <summary>
    /// One scripted bet: a chip type plus cell numbers. Cell.IntToType maps the numbers to cell
    /// types, and Roulette.FindCellByTypes looks up the cell.
    /// </summary>
    private class BetDesc
    {
        private int[]   m_CellNumbers;

        public BetDesc(ChipType _ChipType, params int[] _CellNumbers)
        {
            ChipType = _ChipType;
            m_CellNumbers = _CellNumbers;
        }

        public ChipType ChipType { get;   private set; }

        public Cell GetCell(Roulette _Roulette)
        {
            return _Roulette.FindCellByTypes(GetCellTypes(m_CellNumbers));
        }

        private CellType[] GetCellTypes(params int[] _Numbers)
        {
            List<CellType>  lTypesList = new List<CellType>();
            for (int i = 0; i < _Numbers.Length; i++)
            {
                lTypesList.Add(Cell.IntToType(_Numbers[i]));
            }

            return lTypesList.ToArray();
        }
    }

    /// <summary>
    /// One chip's part of the script: a CHOOSE_CHIP step followed by one MAKE_BET step per added
    /// bet.
    /// </summary>
    private class BetsListForOneChip
    {
        private ChipType        m_ChipType;
        private List<BetDesc>   m_Bets;
        private int             m_CurrBetIndex;
        private TutorialAction  m_CurrAction = TutorialAction.CHOOSE_CHIP;

        public BetsListForOneChip(ChipType _ChipType)
        {
            m_ChipType = _ChipType;
            m_Bets = new List<BetDesc>();
            m_CurrBetIndex = 0;
        }

        /// <summary>
        /// Index equals Count only after every bet has had a Next call. A list with no bets reads
        /// as done from the start.
        /// </summary>
        public bool IsDone { get { return m_CurrBetIndex == m_Bets.Count; } }
        public TutorialAction CurrAction { get { return m_CurrAction; } }
        public ChipType ChipType { get { return m_ChipType; } }

        public void AddBet(params int[] _CellNumbers)
        {
            m_Bets.Add(new BetDesc(m_ChipType, _CellNumbers));
        }

        /// <summary>
        /// The first call only switches CHOOSE_CHIP to MAKE_BET, and each later call moves to the
        /// next bet. A list of 7 bets therefore needs 8 calls to reach IsDone.
        /// </summary>
        public void Next()
        {
            if (m_CurrAction == TutorialAction.CHOOSE_CHIP)
            {
                m_CurrAction = TutorialAction.MAKE_BET;
                return;
            }

            m_CurrBetIndex++;
        }

        /// <summary>
        /// Valid only while not IsDone. At that point the index equals Count and would index past
        /// the list.
        /// </summary>
        public Cell GetCell(Roulette _Roulette)
        {
            return m_Bets[m_CurrBetIndex].GetCell(_Roulette);
        }
    }

    /// <summary>
    /// Sequence of per-chip lists. While the script is built, the index points at the last list so
    /// AddBet targets it. Start rewinds to the first list, and Next walks through them.
    /// </summary>
    private class BetsMap
    {
        private List<BetsListForOneChip>    m_BetsList;
        private int                         m_CurrListIndex;

        public BetsMap()
        {
            m_BetsList = new List<BetsListForOneChip>();
            // -1 so the first NewChip moves the index to 0.
            m_CurrListIndex = -1;
        }

        /// <summary>
        /// While the script is built the index is Count - 1, so the map is not done. Start or Next
        /// makes it done.
        /// </summary>
        public bool IsDone { get { return m_CurrListIndex == m_BetsList.Count; } }

        public TutorialAction CurrAction
        {
            get 
            { 
                if (IsDone)
                {
                    return TutorialAction.UNKNOWN;
                }
                return m_BetsList[m_CurrListIndex].CurrAction; 
            }
        }

        /// <summary>
        /// Precondition: not IsDone. The index would be out of range otherwise.
        /// </summary>
        public ChipType CurrentChipType { get { return m_BetsList[m_CurrListIndex].ChipType; } }

        public void NewChip(ChipType _ChipType)
        {
            m_BetsList.Add(new BetsListForOneChip(_ChipType));
            ++m_CurrListIndex;
        }

        public void AddBet(params int[] _CellNumbers)
        {
            m_BetsList[m_CurrListIndex].AddBet(_CellNumbers);
        }

        public void Start()
        {
            m_CurrListIndex = 0;
        }

        /// <summary>
        /// Moves the current list forward and, when that list finishes, steps to the next one. With
        /// the Red list holding 7 bets, the 8th call leaves the index at 1 (Blue).
        /// </summary>
        public void Next()
        {
            m_BetsList[m_CurrListIndex].Next();
            if (m_BetsList[m_CurrListIndex].IsDone)
            {
                m_CurrListIndex++;
            }
        }

        public Cell GetCell(Roulette _Roulette)
        {
            return m_BetsList[m_CurrListIndex].GetCell(_Roulette);
        }
    }



    /// <summary>
    /// Creates the node under the roulette and runs Create. The caller must still call Init before
    /// it becomes active.
    /// </summary>
    public static GUITutorial Instantiate(Roulette _Roulette)
    {
        GUITutorial l_Ret = UITools.CreateObject<GUITutorial>(_Roulette, "Tutorial");
        l_Ret.Create(_Roulette);
        return l_Ret;
    }

    /// <summary>
    /// PlayerPrefs key for the saved step.
    /// </summary>
    string ActionKey { get { return "TUTORIAL_CURRENT_ACTION_KEY"; } }


    /// <summary>
    /// The first read with a live session loads the saved step. A saved step from CHOOSE_CHIP to
    /// SPIN with no error means the guided part was left unfinished, so SkipTutorial runs; below
    /// SPIN it jumps to REPEAT. Skipped steps are then passed over. For example, a saved CHAT in a
    /// single session becomes BETSINFO. While the script is unfinished, a bet step is replaced in
    /// the field, without saving, by whichever of CHOOSE_CHIP or MAKE_BET the map is on.
    /// </summary>
    public TutorialAction CurrentAction 
    {
        get 
        {
            if (m_CurrAction == TutorialAction.UNKNOWN && ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.Session != null)
            {
                m_CurrAction = (TutorialAction)PlayerPrefsController.GetInt(ActionKey, (int)TutorialAction.TUTORIAL_ENTRY);

                if (m_CurrAction > TutorialAction.TUTORIAL_ENTRY && m_ErrorAction == TutorialAction.UNKNOWN && m_CurrAction <= TutorialAction.SPIN)
                {
                    SkipTutorial();
                }

                while (SkipAction(m_CurrAction))
                {
                    m_CurrAction = (TutorialAction)((int)m_CurrAction + 1);
                }
            }

            if (!m_BetsMap.IsDone)
            {
                if (m_CurrAction == TutorialAction.MAKE_BET || m_CurrAction == TutorialAction.CHOOSE_CHIP)
                {
                    m_CurrAction = m_BetsMap.CurrAction;
                }
            }
            return m_CurrAction;
        }
        // Writes the step to PlayerPrefs on every set, so the tutorial resumes from it later.
        private set 
        {
            PlayerPrefsController.SetInt(ActionKey, (int)value);
            m_CurrAction = value;
        }
    }

    /// <summary>
    /// Step that drives the window, its text, its position and input handling. An active error
    /// takes precedence over the current step.
    /// </summary>
    TutorialAction ShowAction 
    {
        get { return m_ErrorAction == TutorialAction.UNKNOWN ? CurrentAction : m_ErrorAction; }
    }

    /// <summary>
    /// True only for forced, non-instant steps other than SPIN: TUTORIAL_ENTRY, CHOOSE_CHIP,
    /// MAKE_BET and FINISH.
    /// </summary>
    bool CanTapThrough
    {
        get { return !(ActionIsInstant(ShowAction) || !ActionIsForced(ShowAction) || ShowAction == TutorialAction.SPIN); }
    }

    /// <summary>
    /// The setter rebuilds or removes the window only when the value actually changes, so Update
    /// can assign it every frame cheaply.
    /// </summary>
    bool ShowWindow
    {
        get { return m_ShowWindow; }
        set
        {
            if (m_ShowWindow == value)
            {
                return;
            }

            m_ShowWindow = value;
            UpdateWindowView();
        }
    }

    #region Private

    /// <summary>
    /// Undoes both subscriptions made in Init.
    /// </summary>
    void OnDisable()
    {
        EventSink.GameActionSpin -= EventSink_GameActionSpin;
        m_Roulette.OnSwitchToSpectate -= OnSwitchToSpectate;
    }

    /// <summary>
    /// Per frame, in order: end tutorial mode if needed, decide visibility, lay out and fade the
    /// window, start the tutorial at TUTORIAL_ENTRY, and keep the finger on target.
    /// </summary>
    void Update ()
    {
        if (!m_Inited)
        {
            return;
    }

        // Tutorial mode was left elsewhere while the finger was still animating, so it is hidden
        // at once.
        if (!m_Roulette.TutorialMode && m_Finger.InProgress)
        {
            FinishTutorial(true);
        }

        // Past SPIN with no error but still in tutorial mode: leave tutorial mode, letting the
        // finger finish.
        if (CurrentAction > TutorialAction.SPIN && m_ErrorAction == TutorialAction.UNKNOWN && m_Roulette.TutorialMode)
        {
            FinishTutorial();
        }

        if (!NeedShow())
        {
            ShowWindow = false;
            return;
        }

        if (HideAction())
        {
            ShowWindow = false;
            return;
        }

        ShowWindow = true;
        // The rect getters all read Crd, which is cached for the frame, so these assignments share
        // one layout.
        m_WindowFrame.Rect = WindowRect;
        m_WindowArrow.Rect = ArrowRect;
        Vector3 v = m_WindowArrow.transform.eulerAngles;
        v.z = (Crd.UpsideDown ? 180 : 0);
        m_WindowArrow.transform.eulerAngles = v;
        m_Text.Rect = LabelRect;
        m_Text.Text = GetActionText();

        // Steps with empty text, from TUTORIAL_ENTRY to SPIN, keep the window object inactive even
        // though ShowWindow stays true.
        if (m_Text.Text == string.Empty)
        {
            m_Window.gameObject.SetActive(false);
        }
        else
        {
            m_Window.gameObject.SetActive(true);
        }

        // Alpha only. It stays 0 until the fade delay has passed since m_SwitchActionTime.
        SetFadeColor(m_WindowFrame);
        SetFadeColor(m_WindowArrow);
        SetFadeColor(m_Text);

        if (!m_Roulette.IsTournament)
        {
            // Only non-tournament tables can start the tutorial from TUTORIAL_ENTRY.
            CheckTutorialMode();
        }

        // false: keep an animating finger on its target, or start a new tap if it is idle.
        ProcessCurrActionWithFinger(false);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (!m_Inited)
        {
            return;
        }

        // Hit test against the resting window rect in this node's space, not against the bouncing
        // JumpRect.
        bool l_MousePosInTutorialWindow = OffsetRect.Contains(_Event.Position);
        bool l_CanProcessSpin = ShowAction == TutorialAction.SPIN || ShowAction == TutorialAction.MAKE_BET;
        bool l_BetChecked = false;

        // While an error is shown, every event refreshes the bet time. This holds the SPIN hint
        // back for WAIT_FOR_BET_DELAY after the error clears.
        if (ShowAction == m_ErrorAction)
        {
            m_LastBetTime = Time.time;
        }

        // && binds tighter than ||, so any touch-down or move counts here. A touch-up counts only
        // inside the window and when the step is not tap-through.
        if (l_CanProcessSpin)
        {
            if (l_MousePosInTutorialWindow && !CanTapThrough && _Event.Type == UIEventType.TouchUp ||
                (_Event.Type ==  UIEventType.TouchDown ||
                 _Event.Type == UIEventType.TouchMove))
            {
                m_LastBetTime = Time.time;
            }
        }

        // Pressing inside the window during MAKE_BET is passed to CheckAction, which advances only
        // under its own rules. The window is hidden, and the event is not consumed below.
        if (ShowAction == TutorialAction.MAKE_BET)
        {
            if (_Event.Type == UIEventType.TouchDown || _Event.Type == UIEventType.TouchMove)
            {
                if (l_MousePosInTutorialWindow)
                {
                    CheckAction(ShowAction);
                    ShowWindow = false;
                    l_BetChecked = true;
                }
            }
        }

        // Only CHOOSE_CHIP consumes events that land inside its window, so they do not reach the
        // controls underneath.
        if (!l_BetChecked && l_MousePosInTutorialWindow)
        {
            if (ActionUsesEvent(ShowAction))
            {
                UseEvent(_Event);
            }
        }

		if (ShowWindow)
		{
		    if (_Event.Type == UIEventType.TouchUp)
		    {
		        m_LastTouchTime = Time.time;
		    }

		    // Non-forced steps, that is the hint steps and error steps, are dismissed by releasing
		    // inside the window or by pressing outside it.
		    if (!ActionIsForced(ShowAction))
		    {
		        if ((_Event.Type == UIEventType.TouchUp && OffsetRect.Contains(_Event.Position) && m_ResetTouchDown) ||
		            (_Event.Type == UIEventType.TouchDown && !OffsetRect.Contains(_Event.Position)))
		        {
                    // Blocks the release of this same touch from dismissing the step that follows.
                    if (_Event.Type == UIEventType.TouchDown)
                    {
                        m_ResetTouchDown = false;
                    }
                    
                    CheckAction(ShowAction);
                }
		    }

            if (_Event.Type == UIEventType.TouchUp)
            {
                m_ResetTouchDown = true;
            }
		}
	}
    #endregion

    public void Init()
    {
        if (CurrentAction == TutorialAction.SPIN)
        {
            m_FirstBet = true;
        }

        if (CurrentAction > TutorialAction.SPIN)
        {
            m_WaitForSpin = true;
        }
        m_SwitchActionTime = Time.time;
        EventSink.GameActionSpin += EventSink_GameActionSpin;
        m_Roulette.OnSwitchToSpectate += OnSwitchToSpectate;
        m_Inited = true;
        m_ArrowStyle = UIRender.GetStyle("tutorial_arrow");
        m_WindowStyle = UIRender.GetStyle("tutorial_window");
        m_LabelStyle = UIRender.GetStyle("tutorial_text");
    }

    /// <summary>
    /// Errors that do not map to an instant step map to UNKNOWN and are ignored. Otherwise the
    /// error replaces the shown step, and its expiry and fade clocks restart.
    /// </summary>
    public void ShowBetError(Roulette.BetErrorCode _Error, double _FixAmount, double _UserAmount, Cell _Cell)
    {
        TutorialAction l_Action = BetError2Action(_Error);
        if (!ActionIsInstant(l_Action))
        {
            return;
        }

        m_ErrorAction = TutorialAction.UNKNOWN;
        
        // A rejected bet during MAKE_BET still counts as that step. m_LastBetTime is then pulled
        // back so the rejected bet does not hold back the SPIN hint.
        if (CurrentAction == TutorialAction.MAKE_BET)
        {
            CheckAction(CurrentAction);
            m_LastBetTime -= WAIT_FOR_BET_DELAY;
        }

        m_ErrorAction = l_Action;
        m_BetErrorAmount = _FixAmount;

        m_InstantActionTime = Time.time;
        m_SwitchActionTime = Time.time;

        m_BetErroCell = _Cell;

        // Min and max cell errors are logged with a hash of the cell's types, the allowed amount
        // and the attempted amount.
        if (_Error == Roulette.BetErrorCode.MAX_CELL_LIMIT)
        {
            StatisticManager.LogMaxBetError(Cell.GetHashForCellTypes(_Cell.Types).ToString(), _FixAmount, _UserAmount);
        }

        if (_Error == Roulette.BetErrorCode.MIN_CELL_LIMIT)
        {
            StatisticManager.LogMinBetError(Cell.GetHashForCellTypes(_Cell.Types).ToString(), _FixAmount, _UserAmount);
        }
    }

    /// <summary>
    /// Handles a performed step. It may dismiss the shown error, advance the current step, refresh
    /// the bet timer, and log the finish once.
    /// </summary>
    public void CheckAction(TutorialAction _Action)
    {
        // A matching error is dismissed only after FADE_TIME. A tap in its first 0.2 s falls
        // through to the rest.
        if (m_ErrorAction != TutorialAction.UNKNOWN &&
            m_ErrorAction == _Action && (Time.time - m_SwitchActionTime) > FADE_TIME)
        {
            m_ErrorAction = TutorialAction.UNKNOWN;
            m_SwitchActionTime = Time.time;
            return;
        }

        // FINISH is never advanced past.
        if (_Action == CurrentAction && CurrentAction != TutorialAction.FINISH)
        {
            // Finger steps advance only in tutorial mode. Other steps advance whenever they are
            // performed.
            if ((IsFingerAction(CurrentAction) && m_Roulette.TutorialMode) || !IsFingerAction(CurrentAction))
            {
                // Reaching SPIN or later in tutorial mode leaves tutorial mode before advancing
                // and hides the finger at once.
                if ((int)CurrentAction >= (int)TutorialAction.SPIN && m_Roulette.TutorialMode)
                {
                    FinishTutorial(true);
                }

                FinishAction(_Action);
                NextAction();
                // Steps after SPIN wait for a counted spin unless one has already happened.
                if ((int)CurrentAction > (int)TutorialAction.SPIN && !m_AfterSpin)
                {
                    m_WaitForSpin = true;
                }
            }          
        }
        
        if (_Action == TutorialAction.MAKE_BET)
        {
            m_LastBetTime = Time.time;
            // The first bet is exempt from the SPIN-hint delay.
            if (!m_FirstBet)
            {
                m_FirstBet = true;
                m_LastBetTime -= WAIT_FOR_BET_DELAY;
            }
        }

        if (CurrentAction == TutorialAction.FINISH && PlayerPrefsController.GetInt(TUTORIAL_FINISHED_EVENT_KEY, 0) == 0)
        {
            PlayerPrefsController.SetInt(TUTORIAL_FINISHED_EVENT_KEY, 1);

            StatisticManager.LogRouletteTutorialFinished();
        }
    }

    /// <summary>
    /// Calls must be paired with UnhideTutorial. HideAction hides the window while the count is
    /// above zero.
    /// </summary>
    public void HideTutorial()
    {
        m_HideRequests++;
    }

    public void UnhideTutorial()
    {
        m_HideRequests--;
    }

    /// <summary>
    /// Sizes the node to the control bar and builds the bet script. Init later uses m_Roulette, and
    /// Update uses m_Finger, so this must run first.
    /// </summary>
    void Create(Roulette _Roulette)
    {
        base.Create(_Roulette.GUIControlBar.Rect);
        m_Roulette = _Roulette;
        InitBetsMap();

        m_TutorialLogoNode = UINode.Create(this, "logonode", new Rect(0, 0, 0, 0));

        m_Finger = GUIFinger.Instantiate(this);
        m_Finger.Hide();
    }

    #region Positions
    /// <summary>
    /// Time.time does not change within a frame, so every getter read during one Update reuses a
    /// single GetWindowForTargetPlace call.
    /// </summary>
    TutorialWindowCrd Crd 
    {
        get 
        { 
            if (m_CrdCacheTime != Time.time)
            {
                m_CrdCacheTime = Time.time;
                m_CrdCache = GetWindowForTargetPlace();
            }

            return m_CrdCache;
        }
    }

    /// <summary>
    /// Resting window rect in this node's space: DrawArea's corner plus the window's relative
    /// offset.
    /// </summary>
    Rect OffsetRect 
    {
        get
        { 
            TutorialWindowCrd l_WindowCrd = Crd;

            return new Rect(l_WindowCrd.DrawArea.x + l_WindowCrd.WindowRect.x, 
                            l_WindowCrd.DrawArea.y + l_WindowCrd.WindowRect.y,
                            l_WindowCrd.WindowRect.width,
                            l_WindowCrd.WindowRect.height);
        }
    }


    /// <summary>
    /// Window rect placed at the bouncing position; its size stays the same.
    /// </summary>
    Rect WindowRect
    {
        get
        {
            TutorialWindowCrd l_WindowCrd = Crd;

            Rect l_ReturnRect = new Rect(0, 0,
                l_WindowCrd.WindowRect.width,
                l_WindowCrd.WindowRect.height);

            return new Rect(JumpRect.x + l_ReturnRect.x, 
                            JumpRect.y + l_ReturnRect.y, 
                            l_ReturnRect.width, 
                            l_ReturnRect.height);
        }
    }

    /// <summary>
    /// Bounce offset: GetPhase (0 to 1) times FADE_BET_ERROR_DELAY times camera height. For a
    /// height of 768 at phase 0.5 that is 19.2, subtracted from y, or added when UpsideDown.
    /// </summary>
    Rect JumpRect
    {
        get
        {
            Rect l_ReturnRect = OffsetRect;
            float l_Phase = GetPhase();
            float l_Height = l_Phase * FADE_BET_ERROR_DELAY * UICamera.height;

            if (Crd.UpsideDown)
            {
                l_Height *= -1;
            }

            l_ReturnRect.y -= l_Height;

            return l_ReturnRect;
        }
    }

    Rect ArrowRect 
    {
        get 
        { 
            TutorialWindowCrd l_WindowCrd = Crd;

            // When upside down the arrow is moved by one sprite width and one sprite height; in
            // that case Update turns it 180° about z.
            return new Rect(JumpRect.x + l_WindowCrd.ArrowRect.x + (l_WindowCrd.UpsideDown ? m_ArrowStyle.SpriteSize.width : 0),
                            JumpRect.y + l_WindowCrd.ArrowRect.y + (l_WindowCrd.UpsideDown ? m_ArrowStyle.SpriteSize.height : 0),
                            l_WindowCrd.ArrowRect.width,
                            l_WindowCrd.ArrowRect.height);
        }
    }

    /// <summary>
    /// Window rect inset by the window style's borders on all four sides.
    /// </summary>
    Rect LabelRect
    {
        get 
        { 
            return new Rect(WindowRect.x + m_WindowStyle.Border.left,
                WindowRect.y + m_WindowStyle.Border.top,
                WindowRect.width - m_WindowStyle.Border.left - m_WindowStyle.Border.right,
                WindowRect.height - m_WindowStyle.Border.bottom - m_WindowStyle.Border.top);
        }
    }

    /// <summary>
    /// Non-HD: a band 1.01 times the camera width, centred, with a fixed top and height. HD: the
    /// camera width less 320 and centred; for example, a width of 1024 gives 704 wide at x 160.
    /// </summary>
    Rect TutorialLogoRect
    {
        get
        {
            if (!AppConfig.IS_HD)
            {
                float l_Top = 58f;
                float l_Width = 1.01f * UICamera.width;
                float l_Height = 154f;
                return new Rect(0.5f * (UICamera.width - l_Width), l_Top, l_Width, l_Height);
            }

            float l_HdWidth = UICamera.width - 320f;
            float l_HdHeight = 110f;
            float l_HdTop = UICamera.height - l_HdHeight + 12f;
            return new Rect(0.5f * (UICamera.width - l_HdWidth), l_HdTop, l_HdWidth, l_HdHeight);
        }
    }
    #endregion

    /// <summary>
    /// Lays out the window and arrow around the shown step's target point.
    /// </summary>
    TutorialWindowCrd GetWindowForTargetPlace()
    {
        Vector2 l_Pos = GetActionPos(ShowAction);
        string l_Content = GetActionText();

        // Re-measure the text only when it changes.
        if (l_Content != m_ContentCache)
        {
            m_ContentCache = l_Content;
            m_ContentSizeCache = m_LabelStyle.CalcSize(m_ContentCache);
        }

        // Width fits the text plus side borders. Height is the larger of 20% of the camera height
        // and the text height.
        Vector2 l_WindowSize = new Vector2(m_ContentSizeCache.x + m_WindowStyle.Border.left + m_WindowStyle.Border.right,
                                           Mathf.Max(0.2f * UICamera.height, m_ContentSizeCache.y));

        // A target too close to y = 0 to fit the window plus arrow puts the window on the other
        // side of the target.
        bool l_WindowUpside = l_Pos.y < (l_WindowSize.y + m_ArrowStyle.SpriteSize.height);
        // Centred on the target, but x is clamped to [-12, cameraWidth + 12 - windowWidth].
        Vector2 l_LowerLeft = new Vector2(Mathf.Clamp(l_Pos.x - 0.5f * l_WindowSize.x, -12, UICamera.width + 12 - l_WindowSize.x),
                                          l_WindowUpside ? l_Pos.y + m_ArrowStyle.SpriteSize.height : l_Pos.y - l_WindowSize.y);
        Vector2 l_ArrowOffset = l_WindowUpside ? new Vector2(0, 16) : new Vector2(0, -9);
        // Fraction of the window width where the target lies. Example: width 400, target x 100,
        // clamped left edge -12 gives (100 - 200 + 12) / 200 = -0.44, then (1 - 0.44) / 2 = 0.28,
        // and the arrow centre lands at -12 + 112 = 100. An unclamped window gives 0.5.
        float l_ArrowCenterPhase = (l_Pos.x - 0.5f * l_WindowSize.x - l_LowerLeft.x) / (0.5f * l_WindowSize.x);
        l_ArrowCenterPhase = (1 + l_ArrowCenterPhase) / 2;

        // Keeps the arrow at least 10% in from the window's left edge.
        const float kEps = 0.1f;
        l_ArrowCenterPhase = Mathf.Max(kEps, l_ArrowCenterPhase);

        Rect l_WindowRect = new Rect(l_LowerLeft.x, l_LowerLeft.y + (l_WindowUpside ? m_ArrowStyle.SpriteSize.height : 0), l_WindowSize.x, l_WindowSize.y);

        Rect l_ArrowRect = new Rect(l_WindowRect.x + l_ArrowOffset.x + l_ArrowCenterPhase * (l_WindowRect.width - 2 * l_ArrowOffset.x) - 0.5f * m_ArrowStyle.SpriteSize.width,
                                    l_WindowRect.y + l_WindowRect.height - m_ArrowStyle.SpriteSize.height - l_ArrowOffset.y,
                                    m_ArrowStyle.SpriteSize.width, m_ArrowStyle.SpriteSize.height);

        Rect l_DrawArea = new Rect(l_WindowRect.x,
                                    l_WindowRect.y - (l_WindowUpside ? m_ArrowStyle.SpriteSize.height : 0),
                                            l_WindowRect.height + l_ArrowRect.height, l_WindowRect.width);

        // Window and arrow rects become relative to DrawArea's corner.
        l_WindowRect = new Rect(l_WindowRect.x - l_DrawArea.x, l_WindowRect.y - l_DrawArea.y,
                                l_WindowRect.width, l_WindowRect.height);

        l_ArrowRect = new Rect(l_ArrowRect.x - l_DrawArea.x, l_ArrowRect.y - l_DrawArea.y - (l_WindowUpside ? l_WindowRect.height - 4 : 0),
                                l_ArrowRect.width, l_ArrowRect.height);

        return new TutorialWindowCrd() { WindowRect = l_WindowRect, ArrowRect = l_ArrowRect, DrawArea = l_DrawArea, UpsideDown = l_WindowUpside };
    }

    /// <summary>
    /// Converts the step's world target into this node's local space; z is dropped.
    /// </summary>
    Vector2 GetActionPos(TutorialAction _Action)
    {
        Vector2 l_Ret = GetWorldActionPos(_Action);
        return (Vector2)transform.InverseTransformPoint(l_Ret);
    }

    /// <summary>
    /// World-space target for each step. TUTORIAL_ENTRY and unlisted steps give the origin. Cell
    /// errors point at the rejected cell, and the other errors point at info bar markers.
    /// </summary>
    Vector2 GetWorldActionPos(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.TUTORIAL_ENTRY:
                return Vector2.zero;
            case TutorialAction.CHOOSE_CHIP:
                return m_Roulette.GUIControlBar.GetChooseChipRect(m_BetsMap.CurrentChipType).center;
            case TutorialAction.MAKE_BET:
                return GetTutorialMakeBetCrd();
            case TutorialAction.SPIN:
                return m_Roulette.GUIControlBar.SpinButtonRect.center;
            case TutorialAction.CANCEL_LAST:
                return m_Roulette.GUIControlBar.CancelButtonRect.GetTopCenterPoint();
            case TutorialAction.REPEAT:
                return m_Roulette.GUIControlBar.RepeatButtonRect.GetTopCenterPoint();
            case TutorialAction.CLEAR_ALL:
                return m_Roulette.GUIControlBar.ClearButtonRect.GetTopCenterPoint();
            case TutorialAction.CHAT:
                return m_Roulette.GUIControlBar.ChatButtonRect.GetTopCenterPoint();
            case TutorialAction.BETSINFO:
                return m_Roulette.GUIControlBar.GetBetsInfoButtonOffset();
            case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
                return GetMakeBetCrd(m_BetErroCell);
            case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
                return GetMakeBetCrd(m_BetErroCell);
            case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
                return m_Roulette.GUIInfoBar.BalancePointer;
            case TutorialAction.BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT:
                return m_Roulette.GUIInfoBar.TotalBetPointer;
            case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
                return m_Roulette.GUIInfoBar.TotalBetPointer;
            case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
                return m_Roulette.GUIInfoBar.TotalBetPointer;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Steps up to SPIN have no text. Error texts include m_BetErrorAmount formatted as currency.
    /// </summary>
    string GetActionText()
    {
        switch (ShowAction)
        {
            case TutorialAction.TUTORIAL_ENTRY:
                return string.Empty;
            case TutorialAction.CHOOSE_CHIP:
                return string.Empty;
            case TutorialAction.MAKE_BET:
                return string.Empty;
            case TutorialAction.SPIN:
                return string.Empty;
            case TutorialAction.CANCEL_LAST:
                return Language.Get("GAME_TUTORIAL_CANCEL_LAST");
            case TutorialAction.REPEAT:
                return Language.Get("GAME_TUTORIAL_REPEAT");
            case TutorialAction.CLEAR_ALL:
                return Language.Get("GAME_TUTORIAL_CLEAR_ALL");
            case TutorialAction.CHAT:
                return Language.Get("GAME_TUTORIAL_CHAT");
            case TutorialAction.BETSINFO:
                return Language.Get("GAME_TUTORIAL_BETS_INFO");
            case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
                return Language.Format("GAME_TUTORIAL_MAX_CELL_BET", m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
            case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
                return Language.Format("GAME_TUTORIAL_MIN_CELL_BET", m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
            case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
                return Language.Format("GAME_TUTORIAL_MAX_BET_LIMIT", m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
            case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
                return Language.Format("GAME_TUTORIAL_CHIPS_LIMIT", m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
            case TutorialAction.BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT:
                return Language.Get("NOT_ENOUGH_CHIPS_TITLE");
            case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
                return Language.Get("GAME_TUTORIAL_ANONCE_LIMIT");
        }

        return string.Empty;
    }

    /// <summary>
    /// Decides visibility. It also has a side effect: an error older than INSTANT_ACTION_DELAY is
    /// cleared and the fade clock restarts.
    /// </summary>
    bool NeedShow()
    {
        if (m_Roulette.Session.Spectate)
        {
            return false;
        }

        if (!m_Inited)
        {
            return false;
        }

        if (m_ErrorAction != TutorialAction.UNKNOWN && (Time.time - m_InstantActionTime > INSTANT_ACTION_DELAY))
        {
            m_ErrorAction = TutorialAction.UNKNOWN;
            m_SwitchActionTime = Time.time;
        }

        // With no error, nothing shows at UNKNOWN or FINISH, or while a spin is awaited.
        if (m_ErrorAction == TutorialAction.UNKNOWN)
        {
            if (CurrentAction == TutorialAction.UNKNOWN || CurrentAction == TutorialAction.FINISH || (m_WaitForSpin && !m_AfterSpin))
            {
                return false;
            }
        }

        // Outside tutorial mode, steps up to SPIN show only when EnoughtTimeForTutorial agrees.
        if (CurrentAction <= TutorialAction.SPIN && !m_Roulette.TutorialMode &&
            !EnoughtTimeForTutorial() && m_ErrorAction == TutorialAction.UNKNOWN)
        {
            return false;
        }

        // Tournaments show error steps only.
        if (m_Roulette.IsTournament && m_ErrorAction == TutorialAction.UNKNOWN)
        {
            return false;
        }

        // Needs a local manual player. BETSINFO shows only in orthogonal view, error steps also
        // show when bets are allowed in perspective, and other steps need any view mode but None.
        if (ExtensionUINode.IsNotNULL(m_Roulette) &&
            UICamera.instance != null &&
            m_Roulette.GetPlayerByID(Account.instance.ID) != null &&
            m_Roulette.GetPlayerByID(Account.instance.ID) is PlayerManual)
        {
            PlayerManual.ViewMode l_Mode = (m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual).GetViewMode();

            switch (ShowAction)
            {
                case TutorialAction.TUTORIAL_ENTRY:
                    return true;
                case TutorialAction.CHOOSE_CHIP:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.MAKE_BET:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.SPIN:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.CANCEL_LAST:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.REPEAT:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.CLEAR_ALL:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.CHAT:
                    return l_Mode != PlayerManual.ViewMode.None;
                case TutorialAction.BETSINFO:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal;
                case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
                case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
                case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
                case TutorialAction.BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
                case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
                case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
                    return l_Mode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
            }
        }

        return false;
    }

    /// <summary>
    /// Hides on any outstanding HideTutorial call. SPIN is also hidden for WAIT_FOR_BET_DELAY after
    /// the last bet when no error is shown.
    /// </summary>
    bool HideAction()
    {
        if (m_HideRequests > 0)
        {
            return true;
        }

        if (CurrentAction == TutorialAction.SPIN &&
            Time.time - m_LastBetTime < WAIT_FOR_BET_DELAY && 
            m_ErrorAction == TutorialAction.UNKNOWN)
        {
            return true;
        }

        return false;
    }

    bool ActionUsesEvent(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.CHOOSE_CHIP:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Forced steps cannot be dismissed by tapping the window. Only performing them moves on.
    /// </summary>
    bool ActionIsForced(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.TUTORIAL_ENTRY:
            case TutorialAction.CHOOSE_CHIP:
            case TutorialAction.MAKE_BET:
            case TutorialAction.SPIN:
            case TutorialAction.FINISH:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Steps created from bet errors. Only these are accepted by ShowBetError.
    /// </summary>
    bool ActionIsInstant(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
            case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
            case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
            case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
            case TutorialAction.BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT:
            case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
                return true;
        }

        return false;
    }

    /// <summary>
    /// CHAT is skipped in single-player sessions, both when loading the step and in NextAction.
    /// </summary>
    bool SkipAction(TutorialAction _Action)
    {
        if (_Action == TutorialAction.CHAT && m_Roulette.Session.IsSingle)
        {
            return true;
        }

        return false;
    }

    bool ActionIsDone(TutorialAction _Action)
    {
        return PlayerPrefsController.GetInt(ActionKey + "_" + _Action, 0) == 1;
    }

    /// <summary>
    /// Sets the per-step done flag under ActionKey + "_" + step name, and restarts the fade clock
    /// for the next step.
    /// </summary>
    void FinishAction(TutorialAction _Action)
    {
        PlayerPrefsController.SetInt(ActionKey + "_" + _Action, 1);
        m_SwitchActionTime = Time.time;
    }

    #region Relative inner positions

    /// <summary>
    /// Target of the current scripted bet.
    /// </summary>
    Vector2 GetTutorialMakeBetCrd()
    {
        return GetMakeBetCrd(m_BetsMap.GetCell(m_Roulette));
    }

    /// <summary>
    /// A null cell gives the origin. Otherwise the cell's tap view is projected to a UI point by
    /// GUICamera, then turned into world space by the roulette's transform.
    /// </summary>
    Vector2 GetMakeBetCrd(Cell _Cell)
    {
        if (_Cell == null)
        {
            return Vector2.zero;
        }

        return (Vector2)m_Roulette.transform.TransformPoint(m_Roulette.GUICamera.WorldToUIPoint(_Cell.m_TapView.transform.position));
    }

    CellType[] GetCellTypes(params int[] _Numbers)
    {
        List<CellType>  l_Ret = new List<CellType>();

        for (int i = 0; i < _Numbers.Length; i++)
        {
            l_Ret.Add(Cell.IntToType(_Numbers[i]));
        }

        return l_Ret.ToArray();
    }

    /// <summary>
    /// Unlisted codes give UNKNOWN, which ShowBetError ignores.
    /// </summary>
    TutorialAction BetError2Action(Roulette.BetErrorCode _Code)
    {
        switch (_Code)
        {
            case Roulette.BetErrorCode.PLAYER_TOURNAMENT_MONEY_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_PLAYER_TOURNAMENT_MONEY_LIMIT;
            case Roulette.BetErrorCode.PLAYER_MONEY_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT;
            case Roulette.BetErrorCode.MAX_CELL_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_CELL_MAX;
            case Roulette.BetErrorCode.MIN_CELL_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_CELL_MIN;
            case Roulette.BetErrorCode.TABLE_BET_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_TOTAL_MAX;
            case Roulette.BetErrorCode.ANONCE_LIMIT:
                return TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT;
        }
        return TutorialAction.UNKNOWN;
    }

    #endregion

    #region Adds on error (fading,    etc)
    /// <summary>
    /// Bounce cycle of 3.3 s measured from the last touch-up: 0 for 3 s, then a rise to 1 and back
    /// to 0 over 0.3 s. For example, 3.075 s after the touch gives (0.075 / 0.3) × 2 = 0.5, and
    /// 3.225 s gives 2 - 1.5 = 0.5.
    /// </summary>
    float GetPhase()
    {
        float l_Time = 3;
        float l_FadeFactor = 0.3f;

        float l_LastTouchDelta;
        // The modulo repeats the bounce every 3.3 s until the next touch-up resets the clock.
        l_LastTouchDelta = (Time.time - m_LastTouchTime) % (l_Time + l_FadeFactor);
        float l_JumpPhase = 0.0f;

        if (l_LastTouchDelta > l_Time)
        {
            float l_LastTouchFadeDelta = l_LastTouchDelta - l_Time;
            l_JumpPhase = l_LastTouchFadeDelta / l_FadeFactor;
            l_JumpPhase *= 2.0f;
            if (l_JumpPhase > 1.0f)
            {
                l_JumpPhase = 2.0f - l_JumpPhase;
            }
        }

        return l_JumpPhase;
    }

    /// <summary>
    /// Alpha for the window. It is 0 until the delay has passed, then ramps over FADE_TIME. For a
    /// normal step, 0.3 s after a switch gives (0.3 - 0.2) / 0.2 = 0.5.
    /// </summary>
    float GetFadePhase()
    {
        float l_Factor = m_ErrorAction == TutorialAction.UNKNOWN ? FADE_DELAY : FADE_BET_ERROR_DELAY;

        float l_TimeElapsedSinceSwitch = Time.time - m_SwitchActionTime;

        float l_PhaseForColors = l_TimeElapsedSinceSwitch > l_Factor ? Mathf.Min(1.0f, (l_TimeElapsedSinceSwitch - l_Factor) / FADE_TIME) : 0.0f;

        return l_PhaseForColors;
    }

    /// <summary>
    /// Keeps the node's RGB and replaces only alpha. Null nodes are skipped.
    /// </summary>
    void SetFadeColor(UINode _Node)
    {
        if (ExtensionUINode.IsNULL(_Node))
        {
            return;
        }

        Color l_Color = _Node.Color;
        l_Color.a = GetFadePhase();
        _Node.Color = l_Color;
    }
    #endregion

    #region Actions

    /// <summary>
    /// During bet steps the script advances first. The saved step moves by one only when the script
    /// is done or the step is not a bet step. Example: the last Blue MAKE_BET empties the map, and
    /// MAKE_BET + 1 gives SPIN, which is saved. From TUTORIAL_ENTRY, the saved step becomes
    /// CHOOSE_CHIP.
    /// </summary>
    void NextAction()
    {
        bool l_Bets = CurrentAction == TutorialAction.CHOOSE_CHIP || CurrentAction == TutorialAction.MAKE_BET;

        if (l_Bets && !m_BetsMap.IsDone)
        {
            m_BetsMap.Next();
        }

        if (m_BetsMap.IsDone || !l_Bets)
        {
            CurrentAction = CurrentAction + 1;

            while (SkipAction(CurrentAction))
            {
                CurrentAction = CurrentAction + 1;
            }
        }

        // true: start or retarget the finger for the new step.
        ProcessCurrActionWithFinger(true);
    }

    void ProcessCurrActionWithFinger(bool _NewActionProcessed)
    {
        // The finger runs only in tutorial mode, and only from 3 s after it started.
        if (!m_Roulette.TutorialMode || (Time.time - m_TutorialStartTime) < 3.0f)
        {
            return;
        }

        // For the same step, only check that the moving finger still points at the target.
        if (!_NewActionProcessed && m_Finger.InProgress)
        {
            m_Finger.CheckTapTarget(GetActionPos(CurrentAction));
            return;
        }

        if (!m_WaitForTapFinished)
        {
            if (_NewActionProcessed || !m_Finger.InProgress)
            {
                Vector2 l_Offset = GetActionPos(CurrentAction);

                if (!m_WaitForTapFinished || !m_Finger.InProgress)
                {
                    // An idle finger starts a tap with the three callbacks; an animating one is
                    // redirected to the new target.
                    if (!m_Finger.InProgress)
                    {
                        m_Finger.Tap(OnTouchDown, OnFingerMove, OnFingerANimationFinished, l_Offset, 1, true, true);
                        m_WaitForTapFinished = true;
                    }
                    else
                    {
                        m_Finger.ReTap(l_Offset);
                    }
                    m_WaitForTapFinished = false;
                }
            }
        }
    }

    /// <summary>
    /// Red: 7 bets, 3 on one set of cell numbers and 4 on another; Blue: 2 bets. That makes 2
    /// CHOOSE_CHIP steps and 9 MAKE_BET steps.
    /// </summary>
    void InitBetsMap()
    {
        m_BetsMap.NewChip(ChipType.Red);
        m_BetsMap.AddBet(35);
        m_BetsMap.AddBet(35);
        m_BetsMap.AddBet(35);
        m_BetsMap.AddBet(26, 27, 29, 30);
        m_BetsMap.AddBet(26, 27, 29, 30);
        m_BetsMap.AddBet(26, 27, 29, 30);
        m_BetsMap.AddBet(26, 27, 29, 30);

        m_BetsMap.NewChip(ChipType.Blue);
        m_BetsMap.AddBet(2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35);
        m_BetsMap.AddBet(25,26,27,28,29,30,31,32,33,34,35,36);
        
        
        // Building leaves the index on the last list, so Start must rewind it before use.
        m_BetsMap.Start();
    }
    #endregion

    /// <summary>
    /// Starts the tutorial at TUTORIAL_ENTRY with no error. It records the start time, hides
    /// opponents' chips, clears the local bets, advances to CHOOSE_CHIP, shows the logo, hides
    /// players on non-HD and sets tutorial mode. Because NextAction leaves TUTORIAL_ENTRY, later
    /// frames skip all of this.
    /// </summary>
    void CheckTutorialMode()
    {
        if (CurrentAction == TutorialAction.TUTORIAL_ENTRY && m_ErrorAction == TutorialAction.UNKNOWN)
        {
            m_TutorialStartTime = Time.time;
            m_Roulette.GUIControlBar.ShowOpponentsChips(false);

            PlayerManual l_Player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;

            if (l_Player != null)
            {
                l_Player.ClearAllBets();
            }

            NextAction();
            CreateTutorialLogo();

            if (!AppConfig.IS_HD)
            {
                m_Roulette.GUIPlayersAnim.HideAllPlayersAndCHairs(true);
            }

            m_Roulette.TutorialMode = true;
        }
    }

    #region Tutorial Fake chips

    /// <summary>
    /// Single sessions always have time. Otherwise the timer's Duration minus Timeout must exceed
    /// 20; for example, 30 - 5 = 25 passes.
    /// </summary>
    bool EnoughtTimeForTutorial()
    {
        if (m_Roulette.Session.IsSingle)
        {
            return true;
        }

        return m_Roulette.Timer.Duration - m_Roulette.Timer.Timeout > 20.0f;
    }

    /// <summary>
    /// Creates a display chip for the local player from ChipStore and stacks it on the cell.
    /// </summary>
    void AddFakeChip(Cell _Cell, ChipType _ChipType)
    {
        Chip l_Chip = m_Roulette.ChipStore.CreateChip(m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerRoulette, _ChipType, false);

        GameObject l_Shadow = null;
        // First chip in a cell: the cell gets a new list, a shadow and the first-chip sound. Later
        // chips play the next-chip sound.
        if (!m_FakeChips.ContainsKey(_Cell))
        {
            m_FakeChips[_Cell] = new List<Chip>();
            l_Shadow = GameObject.Instantiate(m_Roulette.ChipStore.ChipShadow, Vector3.zero, m_Roulette.ChipStore.ChipShadow.transform.rotation);

            m_Roulette.PlayPlaceFirstChipSfx();
        }
        else
        {
            m_Roulette.PlayPlaceNextChipSfx();
        }

        List<Chip> ChipsList = m_FakeChips[_Cell];
        ChipsList.Add(l_Chip);

        // Each chip sits 0.04 higher than the one below, so the third is 0.12 above the cell.
        float d = 0.04f;
        l_Chip.transform.position = _Cell.transform.position + d * Vector3.up * ChipsList.Count;

        if (l_Shadow != null)
        {
            l_Shadow.transform.parent = l_Chip.transform;
            l_Shadow.transform.localPosition = Vector3.zero;
        }

        // The stack label is created once, then its text is refreshed for the grown stack.
        if (l_Chip.Label == null)
        {
            l_Chip.Label = m_Roulette.ChipStore.GetLabel(ChipsList);
        }
        else
        {
            l_Chip.Label.GetComponent<TextMesh>().text = m_Roulette.ChipStore.GetTextForStackLabel(ChipsList);
        }
    }
    #endregion

    void FadeChips()
    {
        // Cancels any running fade on this node before restarting it. The logo fade runs on
        // m_TutorialLogo and is not affected.
        StopAllCoroutines();
        StartCoroutine(FadeChipsCoroutine());
    }

    /// <summary>
    /// Waits 3 s, fades every fake chip's alpha from 1 to 0 over 1 s (0.5 at 3.5 s), then removes
    /// the chips and clears the map.
    /// </summary>
    IEnumerator FadeChipsCoroutine()
    {
        float l_Delay = 3;
        float l_FadeTime = 1;

        float l_TimeStart = Time.time;

        while (Time.time - l_TimeStart < l_Delay)
        {
            yield return null;
        }

        while ((Time.time - l_TimeStart - l_Delay) < l_FadeTime)
        {
            float l_Phase = Mathf.Clamp01((Time.time - l_TimeStart - l_Delay) / l_FadeTime);
            foreach (List<Chip> l_Chips in m_FakeChips.Values)
            {
                foreach (Chip l_Chip in l_Chips)
                {
                    if (l_Chip != null)
                    {
                        l_Chip.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1 - l_Phase);
                    }
                }
            }

            yield return null;
        }

        foreach (List<Chip> l_Chips in m_FakeChips.Values)
        {
            foreach (Chip l_Chip in l_Chips)
            {
                if (l_Chip != null)
                {
                    l_Chip.Remove();
                }
            }
        }

        m_FakeChips.Clear();
    }

    /// <summary>
    /// Showing creates only the missing parts. Hiding removes the window node, and parts that read
    /// as null through ExtensionUINode.IsNULL are created again on the next show.
    /// </summary>
    void UpdateWindowView()
    {
        if (m_ShowWindow)
        {
            if (ExtensionUINode.IsNULL(m_Window))
            {
                m_Window = UINode.Create(this, "tutorial_window", RectInLCS);
            }

            if (ExtensionUINode.IsNULL(m_WindowFrame))
            {
                m_WindowFrame = UIImage.Create(m_Window, "window_frame", WindowRect, m_WindowStyle);
            }

            if (ExtensionUINode.IsNULL(m_WindowArrow))
            {
                m_WindowArrow = UIImage.Create(m_Window, "window_arrow", ArrowRect, m_ArrowStyle);
            }

            if (ExtensionUINode.IsNULL(m_Text))
            {
                m_Text = UIText.Create(m_Window, "text", LabelRect, GetActionText(), m_LabelStyle);
            }
        }
        else if (ExtensionUINode.IsNotNULL(m_Window))
        {
            m_Window.Remove();
        }
    }

    /// <summary>
    /// The frame and text share TutorialLogoRect. The fade runs as a coroutine on the logo node
    /// itself.
    /// </summary>
    void CreateTutorialLogo()
    {
        m_TutorialLogo = UINode.Create(m_TutorialLogoNode, "tutorial_logo", new Rect(0f, 0f, 0f, 0f));
        UIImage.Create(m_TutorialLogo, "window_frame", TutorialLogoRect, m_WindowStyle);
        UIText.Create(m_TutorialLogo, "tutorial_text", TutorialLogoRect, Language.Get("MAIN_FLOATING_TUTORIAL"), UIRender.GetStyle("tutorial_logo_ltext"));

        m_TutorialLogo.StartCoroutine(FadeLogoIn());
    }

    /// <summary>
    /// The logo stays invisible for 1.5 s, then alpha ramps to 1 over 0.5 s and ends at white. Each
    /// step checks the node because FinishTutorial may remove it mid-fade.
    /// </summary>
    IEnumerator FadeLogoIn()
    {
        const float l_Alpha0 = 0.0f;
        const float l_Alpha1 = 1.0f;
        float l_Phase = 0.0f;
        const float l_Duration = 0.5f;
        const float l_Delay = 1.5f;

        if (ExtensionUINode.IsNotNULL(m_TutorialLogo))
        {
            m_TutorialLogo.Color = new Color(0f, 0f, 0f, 0f);
        }

        yield return new WaitForSeconds(l_Delay);

        float l_StartTime = Time.time;

        while ((l_Phase = Mathf.Clamp01((Time.time - l_StartTime) / l_Duration)) < 1.0f)
        {
            if (ExtensionUINode.IsNotNULL(m_TutorialLogo))
            {
                m_TutorialLogo.Color = new Color(1f, 1f, 1f, l_Phase * (l_Alpha1 - l_Alpha0));
            }
            yield return null;
        }

        if (ExtensionUINode.IsNotNULL(m_TutorialLogo))
        {
            m_TutorialLogo.Color = Color.white;
        }

        yield break;
    }

    /// <summary>
    /// Removes the logo, shows players again and leaves tutorial mode. A normal finish lets an
    /// animating finger play its exit, while an emergency hides it at once.
    /// </summary>
    void FinishTutorial(bool _Emergency = false)
    {
        if (ExtensionUINode.IsNotNULL(m_TutorialLogo))
        {
            m_TutorialLogo.Remove();
        }

        m_Roulette.GUIPlayersAnim.HideAllPlayersAndCHairs(false);

        m_Roulette.TutorialMode = false;

        if (!_Emergency)
        {
            if (m_Finger.InProgress)
            {
                m_Finger.Disappear();
            }
        }
        else
        {
            m_Finger.Hide();
        }
    }

    /// <summary>
    /// Steps below SPIN jump to REPEAT, and the jump is saved. SPIN and later steps keep their
    /// value.
    /// </summary>
    void SkipTutorial()
    {
        if (CurrentAction < TutorialAction.SPIN)
        {
            CurrentAction = TutorialAction.REPEAT;
        }

        FinishTutorial();
    }

    private void EventSink_GameActionSpin(GameActionSpinEventArgs _Args)
    {
        // Events for another roulette are ignored.
        if (!m_Roulette.CheckEvent(_Args))
        {
            return;
        }

        bool l_TimerStarted = Mathf.Approximately(_Args.Remaining, 0f);
        bool l_FirstSpinCache = m_Roulette.FirstSpin;

        // The first spin and events whose remaining time is about 0 do not count as a spin.
        if (l_FirstSpinCache || l_TimerStarted)
        {
            return;
        }

        // Later steps may now show.
        m_AfterSpin = true;
        m_WaitForSpin = false;

        FadeChips();

        if (m_Roulette.TutorialMode)
        {
            SkipTutorial();
        }
    }

    #region Finger callbacks

    /// <summary>
    /// When the finger touches its target, the step is performed and, if that is implemented,
    /// passed to CheckAction.
    /// </summary>
    void OnTouchDown()
    {
        TutorialAction l_Action = CurrentAction;

        if (FingerImplementedActionCheck(l_Action))
        {
            CheckAction(l_Action);
        }
    }

    void OnFingerMove()
    {
        m_Roulette.Tablo.SetActiveCells(null, true, 1.0f);
    }

    /// <summary>
    /// CHOOSE_CHIP selects the scripted chip and, on non-HD, switches the player's view. MAKE_BET
    /// highlights the scripted cell and stacks a fake chip on it. SPIN spins and ends the tutorial.
    /// Other steps return false and are not checked.
    /// </summary>
    bool FingerImplementedActionCheck(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.CHOOSE_CHIP:
                m_Roulette.GUIControlBar.SwitchChip(m_BetsMap.CurrentChipType);

                if (!AppConfig.IS_HD)
                {
                    PlayerManual l_Player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;

                    if (l_Player != null)
                    {
                        l_Player.SwitchToViewFromPerspective();
                    }
                }
                return true;

            case TutorialAction.MAKE_BET:
                m_Roulette.Tablo.SetActiveCells(new Cell[] { m_BetsMap.GetCell(m_Roulette) }, true, 1.0f);
                AddFakeChip(m_BetsMap.GetCell(m_Roulette), m_BetsMap.CurrentChipType);
                return true;

            case TutorialAction.SPIN:
                m_Roulette.CurrControlRound.DoSpin();
                FinishTutorial();
                return true;
        }

        return false;
    }

    /// <summary>
    /// Lets ProcessCurrActionWithFinger start a new tap.
    /// </summary>
    void OnFingerANimationFinished()
    {
        m_WaitForTapFinished = false;
    }

    /// <summary>
    /// In CheckAction these steps advance only while in tutorial mode.
    /// </summary>
    bool IsFingerAction(TutorialAction _Action)
    {
        switch (_Action)
        {
            case TutorialAction.CHOOSE_CHIP:
            case TutorialAction.MAKE_BET:
            case TutorialAction.SPIN:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Spectating clears the fake chips and the guided steps.
    /// </summary>
    void OnSwitchToSpectate()
    {
        FadeChips();
        SkipTutorial();
    }
    #endregion
}
