/*
 * Runs one slot machine table. It turns server round events into SlotsRound objects, then plays
 * each finished spin out as a queue of presentation steps before another spin is allowed. Spin
 * starts the reel animation and sends a bet or next request. Setup takes the result, stops the
 * reels and calls OnSpinFinished, which fills m_Processes with steps that each end by calling
 * NextProcess. When the queue drains, NextState takes the highest-priority pending item (bonus,
 * extra free spins, free spin round, jackpot winners, jackpot, second chance) or goes idle and
 * schedules automatic spins. Initialize must run before CreateView, and Play releases any steps
 * queued before the player was ready.
 */
using Network;
using Network.Packets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Slots : Table, IEventPresenter
{
  /// <summary>
  /// Seconds between jackpot stat requests made from DoUpdate. RefreshJackpot also drops any
  /// response that arrives within this many seconds of the last jackpot update.
  /// </summary>
  private const float JACKPOT_REFRESH_FREQUENCY = 20f;
  /// <summary>
  /// Pause that OnSpinFinished adds after a spin with winning lines. The longer value applies when
  /// a bonus, jackpot, extra free spins or a free, second chance or auto spin follows; otherwise
  /// the shorter one applies.
  /// </summary>
  private const float MAX_SHOW_LINES_TIME = 2.6f;
  private const float MIN_SHOW_LINES_TIME = 0.6f;
  private SlotsCamera m_SlotsCamera;
  /// <summary>
  /// Set once by Play. Until then, OnSpinFinished queues steps without starting them, and NextState
  /// does nothing.
  /// </summary>
  private bool m_PlayerReady;
  private bool m_Initialized;
  /// <summary>
  /// True from the moment NextProcess runs a queued step. Only NextProcess clears it, when it finds
  /// the queue empty. CanSpin, OnSpinFinished and NextState all refuse to act while it is set.
  /// </summary>
  private bool m_ProcessesRunning;
  private SlotsLobbyAnimator m_Animator;
  /// <summary>
  /// Backing value for CanStop; the property setter also drives the spin button.
  /// </summary>
  private bool m_CanStop;
  /// <summary>
  /// Stake removed from the displayed balance when a spin starts: bet times BetMultiplier, or 0 for
  /// free and second chance spins. EmergencyStopSpin adds it back to the displayed balance.
  /// </summary>
  private long m_LastBet;
  /// <summary>
  /// Time of the last spin start or jackpot setup. RefreshJackpot uses it to discard stat responses
  /// that would overwrite fresher data.
  /// </summary>
  private float m_JackpotRefreshTime;
  /// <summary>
  /// Time when DoUpdate next requests jackpot stats; RefreshJackpot moves it forward on each
  /// request.
  /// </summary>
  private float m_JackpotNextRefreshTime;
  /// <summary>
  /// Jackpot info held back because the spin result carried jackpot stars. NextState turns it into
  /// the star animation and clears it. EventSink_SlotsJackpotWinners may replace it with a newer
  /// info that has the same ID.
  /// </summary>
  private SlotsJackpotInfo m_JackpotInfo;
  /// <summary>
  /// Free spins awarded by the last result. While it is above zero, NextState queues the free spins
  /// window, and closing that window resets it to zero.
  /// </summary>
  private int m_ExtraFreeSpins;
  /// <summary>
  /// Start time of the current spin; the CanStop setter measures the half-second stop delay from
  /// it.
  /// </summary>
  private float m_SpinTime;
  private SlotsSpinType m_SpinType;
  /// <summary>
  /// These three args are stored by SetFreeSpins, SetSecondChance and SetBonus. Each one waits
  /// until NextState queues its steps and nulls the field, so each set of args is presented once.
  /// </summary>
  private SlotsFreeSpinRoundEventArgs m_FreeSpinArgs;
  private SlotsSecondChanceRoundEventArgs m_SecondChanceArgs;
  private SlotsBonusRoundEventArgs m_BonusArgs;
  private SlotsRound m_Round;
  /// <summary>
  /// Presentation steps run one after another. A step must call NextProcess itself, directly or
  /// from a callback, or the chain stops and CanSpin stays false.
  /// </summary>
  private Queue<Action> m_Processes;
  /// <summary>
  /// Jackpot winner events in arrival order. NextState dequeues one at a time, and only when the
  /// rule on jackpot IDs allows it.
  /// </summary>
  private Queue<SlotsJackpotWinnersEventArgs> m_JackpotWinnersInfo;
  /// <summary>
  /// Screen-sized RGB texture that is handed to every window and bonus view as its blur backdrop.
  /// </summary>
  private Texture2D m_BlurTexture;
  private UINode m_BonusView;
  private UISlotsView m_SlotsView;
  private UISlotsLogo m_SlotsLogo;
  private UISlotsJackpot m_SlotsJackpot;
  private GUIControlBarSlots m_ControlBar;
  private UINode m_WindowNode;
  private UISlotsPaytableWindow m_PaytableWindow;
  private UISlotsBetTutorial m_BetTutorial;
  /// <summary>
  /// True while a reward, bonus or free spins window is open, or while an automatic spin waits for
  /// this slot's view. TimeToEndOfWarningPhase reports it as 1 or -1.
  /// </summary>
  private bool m_Spell;
  private SlotsTypeInfo m_TypeInfo;
  /// <summary>
  /// Colour set indexed by line number. It is used only when the type info has no line data of its
  /// own.
  /// </summary>
  private SlotsLinesColors m_LineColors;

  protected override string DialogLeaveTableTitleKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOT_TITLE";
    }
  }

  protected override string DialogLeaveTableTextKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOT_TEXT";
    }
  }

  public override string DialogLeaveTableAndJoinOtherTitleKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOT_AND_JOIN_OTHER_TITLE";
    }
  }

  public override string DialogLeaveTableAndJoinOtherTextKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOT_AND_JOIN_OTHER_TEXT";
    }
  }

  public override string DialogLeaveTableForQuestTextKey
  {
    get
    {
      return "WARNING_LEAVE_SLOT_QUEST_BODY";
    }
  }

  public override string DialogLeaveTableChangeGameTextKey
  {
    get
    {
      return "EXTERNAL_APP_OPEN_WARNING_SLOT";
    }
  }

  public override string DialogLeaveTablesChangeGameTextKey
  {
    get
    {
      return "EXTERNAL_APPS_OPEN_WARNING_SLOT";
    }
  }

  public override string DialogLeaveTableForMTTTextKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOT_TEXT_FOR_MTT";
    }
  }

  public override string DialogLeaveTablesForMTTTextKey
  {
    get
    {
      return "DIALOG_LEAVE_SLOTS_TEXT_FOR_MTT";
    }
  }

  /// <summary>
  /// Table info given to Initialize. CreateView reads it for the paytable window and the first
  /// RefreshTable.
  /// </summary>
  private TableInfo State { get; set; }

  public int LinesCount
  {
    get
    {
      if (this.m_TypeInfo != null)
        return this.m_TypeInfo.LinesCount;
      return 0;
    }
  }

  public int BetMultiplier
  {
    get
    {
      if (this.SlotsTableInfo != null)
        return this.SlotsTableInfo.BetMultiplier;
      return 0;
    }
  }

  /// <summary>
  /// With no session the table counts as spectated, and the setter does nothing. Spin sends
  /// spectators to TableManager.Play instead of spinning.
  /// </summary>
  private bool Spectate
  {
    get
    {
      if (this.Session == null)
        return true;
      return this.Session.Spectate;
    }
    set
    {
      if (this.Session == null || this.Session.Spectate == value)
        return;
      this.Session.Spectate = value;
    }
  }

  public PlayerInfo Player { get; set; }

  public SlotsType SlotsType
  {
    get
    {
      if (this.SlotsTableInfo != null)
        return this.SlotsTableInfo.SlotsType;
      return SlotsType.INVALID;
    }
  }

  public string CategoryID
  {
    get
    {
      if (this.SlotsTableInfo != null)
        return this.SlotsTableInfo.CategoryID;
      return string.Empty;
    }
  }

  /// <summary>
  /// Taken from the live session table, so it follows the table that EventSink_ConnectionState
  /// swaps in. It is null when that table is not a SlotsTableInfo.
  /// </summary>
  private SlotsTableInfo SlotsTableInfo
  {
    get
    {
      if (this.Session != null)
        return this.Session.Table as SlotsTableInfo;
      return null;
    }
  }

  public SlotsSoundStore SlotsSoundStore
  {
    get
    {
      return this.SoundStore as SlotsSoundStore;
    }
  }

  public override Rect ChatButtonRect
  {
    get
    {
      return new Rect();
    }
  }

  protected override float FadeTime
  {
    get
    {
      return 0.0f;
    }
  }

  private long DealID
  {
    get
    {
      if (this.m_Round != null)
        return this.m_Round.DealID;
      return 0;
    }
  }

  /// <summary>
  /// m_SpinType is set by Spin and set back to NONE near the end of OnSpinFinished. It therefore
  /// covers the reel animation and the wait for the server result, but not the presentation steps.
  /// </summary>
  public bool IsSpinning
  {
    get
    {
      return this.m_SpinType != SlotsSpinType.NONE;
    }
  }

  public bool IsAutoSpin
  {
    get
    {
      return this.m_SpinType == SlotsSpinType.AUTO_SPIN;
    }
  }

  private bool IsFreeSpin
  {
    get
    {
      return this.m_SpinType == SlotsSpinType.FREE_SPIN;
    }
  }

  private bool IsSecondChanceSpin
  {
    get
    {
      return this.m_SpinType == SlotsSpinType.SECOND_CHANCE_SPIN;
    }
  }

  public bool AutoSpinEnabled
  {
    get
    {
      // Auto spin needs both the control bar toggle and a current round; with no round it reports
      // false even if the toggle is on.
      if (ExtensionUINode.IsNotNULL(this.m_ControlBar) && this.m_ControlBar.AutoSpin)
        return this.m_Round != null;
      return false;
    }
  }

  public bool FreeSpinEnabled
  {
    get
    {
      // True during a free spin round, or while the logo still counts remaining free spins.
      // ProcessFreeSpinsCount keeps that count up to date.
      if (this.m_Round == null || this.m_Round.RoundType != SlotsRoundType.FREE_SPIN)
        return ExtensionUINode.IsNotNULL(this.m_SlotsLogo) && this.m_SlotsLogo.FreeSpin > 0;
      return true;
    }
  }

  public bool SecondChanceSpinEnabled
  {
    get
    {
      if (this.m_Round != null)
        return this.m_Round.RoundType == SlotsRoundType.SECOND_CHANCE_SPIN;
      return false;
    }
  }

  public bool CanSpin
  {
    get
    {
      // Spinning needs a spin, free spin or second chance round, a ready player, an empty step
      // queue and no step running. UpdateControlRoutine and SpinDelayRoutine poll this until it
      // holds.
      if (this.m_Round != null && (this.m_Round.RoundType == SlotsRoundType.SPIN || this.m_Round.RoundType == SlotsRoundType.FREE_SPIN || this.m_Round.RoundType == SlotsRoundType.SECOND_CHANCE_SPIN) && (this.m_PlayerReady && this.m_Processes.Count == 0))
        return !this.m_ProcessesRunning;
      return false;
    }
  }

  public bool CanStop
  {
    get
    {
      return this.m_CanStop;
    }
    set
    {
      if (value == this.m_CanStop)
        return;
      this.m_CanStop = value;
      if (!ExtensionUINode.IsNotNULL(this.m_ControlBar))
        return;
      // Button delay is what remains of half a second since the spin started. For example,
      // enabling 0.2 s after the start gives 0.3 s, enabling after 0.5 s gives 0, and disabling
      // always gives 0.
      float a = !this.m_CanStop ? 0.0f : Mathf.Max(0.0f, 0.5f - Time.time + this.m_SpinTime);
      this.m_ControlBar.SpinButton.SetActive(this.m_CanStop, a);
      this.m_ControlBar.SpinButton.SetSpin(!this.m_CanStop, a);
    }
  }

  public bool PresenterIsEnabled
  {
    get
    {
      return true;
    }
  }

  /// <summary>
  /// Sends the leave request when one was made, and mutes this table's sounds before the base
  /// detach.
  /// </summary>
  public override void OnDetachView()
  {
    if (this.LeaveRequest)
      TableManager.Instance.Leave(this.Session.Table, null);
    if (this.SoundStore != null)
      this.SoundStore.Enabled = false;
    base.OnDetachView();
  }

  /// <summary>
  /// Every event subscribed here has a matching unsubscribe in DoDestroy. Each handler ignores
  /// events for other tables through ExtensionTable.CheckEvent.
  /// </summary>
  protected override void DoAwake()
  {
    base.DoAwake();
    this.Create(UICamera.viewPort);
    EventSink.SlotsRound += new SlotsRoundEventHandler(this.EventSink_SlotsRound);
    EventSink.SlotsBonusRound += new SlotsBonusRoundEventHandler(this.EventSink_SlotsBonusRound);
    EventSink.SlotsSecondChanceRound += new SlotsSecondChanceRoundEventHandler(this.EventSink_SlotsSecondChanceRound);
    EventSink.SlotsFreeSpinRound += new SlotsFreeSpinRoundEventHandler(this.EventSink_SlotsFreeSpinRound);
    EventSink.SlotsResultRound += new SlotsResultRoundEventHandler(this.EventSink_SlotsResultRound);
    EventSink.SlotsJackpotWinners += new SlotsJackpotWinnersEventHandler(this.EventSink_SlotsJackpotWinners);
    EventSink.ConnectionState += new ConnectionStateEventHandler(this.EventSink_ConnectionState);
    EventSink.SlotsPlayerJoin += new SlotsPlayerJoinEventHandler(this.EventSink_SlotsPlayerJoin);
    EventSink.SlotsPlayerLeave += new SlotsPlayerLeaveEventHandler(this.EventSink_SlotsPlayerLeave);
  }

  /// <summary>
  /// Also releases the presenter registration and the event delay started by Spin, removes the
  /// multiview camera, and stops the current round through NewRound(null).
  /// </summary>
  protected override void DoDestroy()
  {
    base.DoDestroy();
    EventSink.SlotsRound -= new SlotsRoundEventHandler(this.EventSink_SlotsRound);
    EventSink.SlotsBonusRound -= new SlotsBonusRoundEventHandler(this.EventSink_SlotsBonusRound);
    EventSink.SlotsSecondChanceRound -= new SlotsSecondChanceRoundEventHandler(this.EventSink_SlotsSecondChanceRound);
    EventSink.SlotsFreeSpinRound -= new SlotsFreeSpinRoundEventHandler(this.EventSink_SlotsFreeSpinRound);
    EventSink.SlotsResultRound -= new SlotsResultRoundEventHandler(this.EventSink_SlotsResultRound);
    EventSink.SlotsJackpotWinners -= new SlotsJackpotWinnersEventHandler(this.EventSink_SlotsJackpotWinners);
    EventSink.ConnectionState -= new ConnectionStateEventHandler(this.EventSink_ConnectionState);
    EventSink.SlotsPlayerJoin -= new SlotsPlayerJoinEventHandler(this.EventSink_SlotsPlayerJoin);
    EventSink.SlotsPlayerLeave -= new SlotsPlayerLeaveEventHandler(this.EventSink_SlotsPlayerLeave);
    EventManager.Instance.UnregisterPresenter(this);
    EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
    if (this.m_SlotsCamera != null)
      this.m_SlotsCamera.Remove(-1f);
    this.NewRound(null);
  }

  /// <summary>
  /// In multiview each slot draws on its own game layer, so the requested layer is replaced by the
  /// one for this slot.
  /// </summary>
  public override void SetLayer(int _Layer)
  {
    _Layer = !Account.instance.EnableMultiview ? _Layer : Layers.GetGameLayerBySlot(this.Slot);
    base.SetLayer(_Layer);
  }

  /// <summary>
  /// Processing starts only after Initialize. The current round updates every frame regardless.
  /// </summary>
  protected override void DoUpdate()
  {
    base.DoUpdate();
    if (this.m_Initialized)
    {
      // Keeps pulling buffered events for this table until EventBuffer.Update returns false, so
      // all events waiting this frame are handled before the round update.
      bool processed = this.ProcessOneEvent();
      while (processed)
        processed = this.ProcessOneEvent();
      // Polling is held back while steps are queued, so a jackpot refresh cannot change the
      // display in the middle of a spin presentation.
      if ((double) Time.time >= (double) this.m_JackpotNextRefreshTime && (this.m_Processes == null || this.m_Processes.Count == 0))
        this.RefreshJackpot();
    }
    if (this.m_Round == null)
      return;
    this.m_Round.Update();
  }

  /// <summary>
  /// Runs once; later calls return at once. CreateView depends on the type info, blur texture and
  /// state set up here.
  /// </summary>
  public void Initialize(GameID _GameID, Session _Session, TableInfo _State, UISlotsLoader _SlotsLoader)
  {
    if (this.m_Initialized)
      return;
    this.m_Initialized = true;
    this.Initialize(_GameID);
    this.TouchOffset = UICamera.ScreenRectOffset;
    this.m_Animator = !ExtensionUINode.IsNotNULL(_SlotsLoader) ? null : _SlotsLoader.Animator;
    this.m_JackpotWinnersInfo = new Queue<SlotsJackpotWinnersEventArgs>();
    this.m_Processes = new Queue<Action>();
    this.m_JackpotRefreshTime = Time.time;
    this.m_JackpotNextRefreshTime = Time.time + JACKPOT_REFRESH_FREQUENCY;
    // Blur texture size is the screen rect scaled down. For example, a 1920x1080 rect with scale
    // 0.25 gives 480x270, with both values floored.
    float downsampleScale = ScreenshotManager.Instance.CalcDownsampleTextureScale(1);
    int width = Mathf.FloorToInt(UICamera.ScreenRect.width * downsampleScale);
    int height = Mathf.FloorToInt(UICamera.ScreenRect.height * downsampleScale);
    this.m_BlurTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
    SlotsTableInfo slotsTableInfo = _State as SlotsTableInfo;
    // Without type info a blank SlotsTypeInfo is used, so m_TypeInfo is never null after this
    // point.
    this.m_TypeInfo = (!(slotsTableInfo != null) || slotsTableInfo.TypeInfo == null ? new SlotsTypeInfo(null) : slotsTableInfo.TypeInfo);
    this.LoadLinesColors(this.m_TypeInfo.LineDatas);
    // Session must be assigned before InstantiateSoundStore, because the prefab path uses
    // SlotsType, which is read through Session.Table.
    this.Session = _Session;
    this.State = _State;
    this.SoundStore = this.InstantiateSoundStore();
    // The table's first player is taken as this client's player; with no table info or player list
    // it stays null and the table is spectated.
    this.Player = this.TableInfo == null || this.TableInfo.Players == null ? null : this.TableInfo.Players.FirstOrDefault<PlayerInfo>();
  }

  /// <summary>
  /// Builds the UI under the reels view: bonus layer, optional multiview camera, window layer,
  /// logo, control bar, swipe panel, jackpot panel, bet tutorial, menu bar and paytable. It ends
  /// with RefreshTable so the view shows the current table state.
  /// </summary>
  public void CreateView()
  {
    this.m_SlotsView = UISlotsView.Create(this, UICamera.ScreenRect, this, this.m_TypeInfo, SlotsUtils.GetColumnCount(), SlotsUtils.GetRowCount(), this.SlotsTableInfo != null && this.SlotsTableInfo.JackpotInfo != null);
    this.m_BonusView = UINode.Create(this, "bonus_view", UICamera.ScreenRect, false);
    this.m_BonusView.gameObject.SetActive(false);
    if (Account.instance.EnableMultiview)
    {
      GameObject gameObject = new GameObject("SlotsCamera");
      this.m_SlotsCamera = gameObject.AddComponent<SlotsCamera>();
      this.m_SlotsCamera.Init(this);
    }
    this.m_WindowNode = UINode.Create(this, "window_node", UICamera.ScreenRect, false);
    this.m_SlotsLogo = UISlotsLogo.Create(this.m_SlotsView.LogoNode, this.m_SlotsView.LogoNode.RectInLCS, this.SlotsType);
    // Control bar bet choices are the category bet amounts in their listed order, or null when the
    // category or its bets are missing.
    this.m_ControlBar = GUIControlBarSlots.Create(this.m_SlotsView.ControlNode, this.m_SlotsView.ControlNode.RectInLCS, this, this.SlotsTableInfo != null && this.SlotsTableInfo.Category != null && this.SlotsTableInfo.Category.Bets != null ? this.SlotsTableInfo.Category.Bets.Select<SlotsBetInfo, long>(_Bet => _Bet.Amount).ToArray<long>() : null, this.SlotsSoundStore);
    // Swiping down on the reels starts a regular spin unless a free spin, second chance, spin or
    // auto spin is already active. The second callback asks the reels to stop.
    UISlotsSwipePanel.Create(this.m_SlotsView.ReelsNode, "reels_swipe_panel", this.m_SlotsView.ReelsNode.RectInLCS, UISlotsSwipePanel.SwipeType.Down, (Action) (() =>
    {
      if (this.FreeSpinEnabled || this.SecondChanceSpinEnabled || (this.IsSpinning || ExtensionUINode.IsNotNULL(this.m_ControlBar) && this.m_ControlBar.AutoSpin))
        return;
      this.Spin(SlotsSpinType.REGULAR_SPIN);
    }), new Action(this.StopSpin));
    // Jackpot panel layout. The pivot hangs from the right edge of the jackpot node at jackpotTop,
    // and its height fills the space down to the bottom margin. Without HD that space is the view
    // height minus 160.
    float jackpotScale = !AppConfig.IS_HD ? 1f : 0.85f;
    float jackpotTop = !AppConfig.IS_HD ? 70f : MenuBarHD.ViewHeight + 80f;
    float jackpotBottomMargin = !AppConfig.IS_HD ? 90.0f : 80.0f;
    float jackpotHeight = this.RectInLCS.height - jackpotTop - jackpotBottomMargin;
    Rect jackpotNodeRect = this.m_SlotsView.JackpotNode.RectInLCS;
    UINode uiNode = UINode.Create(this.m_SlotsView.JackpotNode, "jackpot_pivot", new Rect(jackpotNodeRect.xMax - 10f, jackpotTop, 0.0f, 0.0f), false);
    // Height is divided by the scale because the node is then scaled down. For example, 850 units
    // of space at scale 0.85 gives a local height of 1000, which shows as 850 on screen.
    uiNode.RectInLCS = new Rect(-200f, 0.0f, 200f, jackpotHeight / jackpotScale);
    uiNode.transform.localScale = new Vector3(jackpotScale, jackpotScale, 1f);
    this.m_SlotsJackpot = UISlotsJackpot.Create(uiNode, "jackpot", new Rect(0.0f, 0.0f, 200f, 200f), new Rect(0.0f, 0.0f, 200f, uiNode.RectInLCS.height), (_ShowStars, _ShowPayouts) => StatisticManager.LogSlotsJackotTableStateChanging(this.SlotsType, this.CategoryID, _ShowStars, _ShowPayouts));
    this.m_BetTutorial = UISlotsBetTutorial.Create(this.m_SlotsView.TutorialNode, "raise_bet_tutorial", this.m_SlotsView.TutorialNode.RectInLCS, this.m_SlotsJackpot, this.m_SlotsView.GetReel(this.m_SlotsView.ReelsCount - 1), this.m_SlotsView.JackpotStarStyle, this.SlotsSoundStore);
    GUISlotsMenuBar.Create(this.m_SlotsView.MenuNode, this.m_SlotsView.MenuNode.RectInLCS, this);
    SlotsTableInfo state = this.State as SlotsTableInfo;
    // The paytable exists only when the state is slots table info. Its page callback logs a
    // statistic only while the window is visible.
    if (state != null)
      this.m_PaytableWindow = UISlotsPaytableWindow.Instantiate(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, this.m_TypeInfo, this.SlotsSoundStore, (Action<int>) (_Page =>
      {
        if (!ExtensionUINode.IsNotNULL(this.m_PaytableWindow) || !this.m_PaytableWindow.gameObject.activeInHierarchy)
          return;
        StatisticManager.LogSlotsPaytableClicked(this.SlotsType, this.CategoryID, _Page);
      }));
    this.RefreshTable(state);
  }

  /// <summary>
  /// Runs once. The player spectates when there is no player or the player is not an account. If
  /// OnSpinFinished queued steps before this call, NextProcess starts them now; with an empty queue
  /// it goes straight to NextState.
  /// </summary>
  public void Play()
  {
    if (this.m_PlayerReady)
      return;
    this.m_PlayerReady = true;
    this.Spectate = this.Player == null || !this.Player.IsAccount;
    this.PlayAmbiance();
    EventManager.Instance.RegisterPresenter(this);
    if (this.m_ProcessesRunning)
      return;
    this.NextProcess();
  }

  public override void QuitToMenu(bool _RateMeRequest, bool _Confirmation, string _DialogTitle = null, string _DialogText = null, Action<bool> _Complete = null, MultiviewSlot? _MultiviewSlot = new MultiviewSlot?(), bool _LeaveRequest = true)
  {
    // Auto spin is switched off first so that no delayed automatic spin starts while the table is
    // closing.
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
      this.m_ControlBar.AutoSpin = false;
    base.QuitToMenu(_RateMeRequest, _Confirmation, _DialogTitle, _DialogText, _Complete, _MultiviewSlot, _LeaveRequest);
  }

  protected override void CloseTable(bool _RateMeRequest, bool _LeaveRequest)
  {
    // Dropping the queue means no further presentation step runs after the table closes.
    if (this.m_Processes != null)
      this.m_Processes.Clear();
    this.SlotsSoundStore.Enabled = false;
    base.CloseTable(_RateMeRequest, _LeaveRequest);
  }

  public void Leave()
  {
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
      this.m_ControlBar.AutoSpin = false;
    // With a lobby animator, the player confirms in a dialog, then a loader splash plays before
    // quitting. Without one, the table quits at once and asks for confirmation only when the
    // player is seated.
    if (this.m_Animator != null)
    {
      MultiviewManager.Instance.SwitchToView(this.Slot, true);
      this.CreateLeaveDialog(Language.Get(this.DialogLeaveTableTitleKey, false, null), Language.Get(this.DialogLeaveTableTextKey, false, null), (Action<bool>) (_Quit =>
      {
        if (!_Quit)
          return;
        if (this.m_Processes != null)
          this.m_Processes.Clear();
        this.SlotsSoundStore.Enabled = false;
        new UISlotsLoader.LoaderFactory(this.SlotsType, null, this.m_Animator, this.Slot).Instantiate(string.Empty, (Action<IUISplash>) (_Splash =>
        {
          UISlotsLoader uiSlotsLoader = _Splash as UISlotsLoader;
          if (ExtensionUINode.IsNotNULL(uiSlotsLoader))
            uiSlotsLoader.ShowSplashScreen(this, (Action) (() =>
            {
              // The splash callback can fire after this table is destroyed, so it quits only if
              // the table still exists.
              if (!ExtensionUINode.IsNotNULL(this))
                return;
              this.QuitToMenu(false, false, null, null, null, new MultiviewSlot?(), true);
            }));
          else
            this.QuitToMenu(false, false, null, null, null, new MultiviewSlot?(), true);
        }));
      }));
    }
    else
      this.QuitToMenu(false, !this.Spectate, null, null, null, new MultiviewSlot?(), true);
  }

  public void Standup()
  {
    // The processing overlay stays up until the standup request succeeds, fails or is cancelled;
    // all three callbacks remove it.
    UIProcessing.Instantiate();
    GameClient.instance.Send(new StandupSlots(this.Session.Table.ID, new Action(UIProcessing.DestroyInstance), _Error => UIProcessing.DestroyInstance(), new Action(UIProcessing.DestroyInstance)));
  }

  public void Spin(SlotsSpinType _SpinType)
  {
    // A spectator's spin request asks TableManager to seat the player at this table instead of
    // spinning.
    if (this.Spectate)
    {
      TableManager.Instance.Play(this.Session.Table, new int?(), null, new ExternalApp.Location?(), true, null);
    }
    else
    {
      if (this.IsSpinning || !this.CanSpin)
        return;
      SlotsTableInfo slotsTableInfo = this.SlotsTableInfo;
      if (slotsTableInfo == null || this.Player == null)
        return;
      long amount = (long) this.Player.DAmount;
      long betAmount = !ExtensionUINode.IsNotNULL(this.m_ControlBar) ? slotsTableInfo.Category.MinBet : this.m_ControlBar.Bet;
      // Stake for a paid spin. For example, bet 50 with multiplier 25 takes 1250 from a balance of
      // 1000 or more. Free and second chance spins cost 0 and always pass the balance check.
      this.m_LastBet = _SpinType != SlotsSpinType.FREE_SPIN && _SpinType != SlotsSpinType.SECOND_CHANCE_SPIN ? betAmount * (long) this.BetMultiplier : 0L;
      // When the balance is too low, auto spin is switched off, the spin button is made available
      // again and the chip purchase dialog opens. No spin state changes.
      if (amount < this.m_LastBet)
      {
        if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
        {
          this.m_ControlBar.Bet = betAmount;
          this.m_ControlBar.AutoSpin = false;
          this.m_ControlBar.UpdateButtonsStates();
          this.m_ControlBar.SpinButton.SetActive(true, 0.0f);
          this.m_ControlBar.SpinButton.SetSpin(true, 0.0f);
        }
        this.ShowDialogChipsBuyInGame(this.m_LastBet, null, null);
      }
      else
      {
        // Setting m_SpinType here makes IsSpinning true, which blocks any further Spin until
        // OnSpinFinished resets it.
        this.m_SpinType = _SpinType;
        this.m_SpinTime = Time.time;
        this.m_JackpotRefreshTime = Time.time;
        if (this.m_SpinType == SlotsSpinType.FREE_SPIN)
          this.m_SlotsView.SetBonusReels();
        else
          this.m_SlotsView.SetRegularReels();
        if (ExtensionUINode.IsNotNULL(this.m_BetTutorial))
          this.m_BetTutorial.Hide();
        if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
        {
          this.m_ControlBar.Bet = betAmount;
          // The stake leaves the displayed balance at once, and the balance is locked until
          // ProcessPayout shows the real balance.
          this.m_ControlBar.RemoveBalance(this.m_LastBet, false);
          this.m_ControlBar.SetLastWin();
          this.m_ControlBar.SetBalanceLocked(true);
          this.m_ControlBar.UpdateButtonsStates();
          this.m_ControlBar.SpinButton.SetActive(false, 0.0f);
          this.m_ControlBar.SpinButton.SetSpin(false, 0.0f);
        }
        // Game-type events are held back through EventManager while the spin plays. The idle
        // branch of NextState and DoDestroy end the delay.
        EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
        if (!ExtensionUINode.IsNotNULL(this.m_SlotsView))
          return;
        this.m_SlotsView.StartSpin((Action) (() =>
        {
          // Deal ID is captured when the request is sent. A failure reply for an older deal is
          // ignored, so it cannot stop a later spin.
          long dealId = this.DealID;
          Action<string> emergencyStop = (Action<string>) (_Message =>
          {
            if (!ExtensionUINode.IsNotNULL(this) || dealId != this.DealID)
              return;
            this.EmergencyStopSpin();
            Print.LogError(string.Format("SPIN FAILED : {0}", _Message));
            UIDialogText.Instantiate("spin_failed", Language.Get("ERROR", false, null), Language.Get("SLOTS_DIALOG_SPIN_FAILED_TEXT", false, null), true, UIDialog.BehaviourType.HideIfHidden, false);
          });
          // Free and second chance spins ask the server for the next step of the current deal.
          // Paid spins place a bet with the chosen amount and the auto spin flag. Failure and
          // cancellation both trigger EmergencyStopSpin with a dialog.
          if (this.IsFreeSpin || this.IsSecondChanceSpin)
            GameClient.instance.Send(new SlotsNext(slotsTableInfo.ID, dealId, null, emergencyStop, () => emergencyStop("Spin cancelled")));
          else
            GameClient.instance.Send(new SlotsBet(slotsTableInfo.ID, betAmount, this.IsAutoSpin, dealId, null, emergencyStop, () => emergencyStop("Spin cancelled")));
        }));
      }
    }
  }

  /// <summary>
  /// Adapter for a result event; null args or missing parts go on as nulls to the overload below.
  /// </summary>
  public void Setup(SlotsResultRoundEventArgs _SpinArgs)
  {
    SlotsSpinInfo _SpinInfo = null;
    SlotsJackpotInfo _JackpotInfo = null;
    if (_SpinArgs != null)
    {
      _SpinInfo = _SpinArgs.SpinInfo;
      _JackpotInfo = _SpinArgs.JackpotInfo;
    }
    this.Setup(_SpinInfo, _JackpotInfo);
  }

  /// <summary>
  /// With no spin info it updates the jackpot and aborts any running spin. Otherwise it stores the
  /// extra free spins and the jackpot, then lands the reels on the result: it stops the running
  /// reel animation, or places symbols directly when nothing is spinning. _Finished then disables
  /// stopping, resets the spin button and hands the spin info to OnSpinFinished.
  /// </summary>
  public void Setup(SlotsSpinInfo _SpinInfo, SlotsJackpotInfo _JackpotInfo)
  {
    if (_SpinInfo == null)
    {
      this.SetupJackpot(_JackpotInfo, null);
      this.EmergencyStopSpin();
    }
    else
    {
      SlotsReelInfo[] reelInfos = _SpinInfo.ReelInfos;
      SlotsJackpotStarsInfo jackpotStarsInfo = _SpinInfo.JackpotStarsInfo;
      this.m_ExtraFreeSpins = _SpinInfo.ExtraFreeSpins;
      // When the result carries jackpot stars, SetupJackpot holds the jackpot back for NextState
      // to animate instead of showing it now.
      this.SetupJackpot(_JackpotInfo, jackpotStarsInfo);
      Action _Finished = (Action) (() =>
      {
        this.CanStop = false;
        if (ExtensionUINode.IsNotNULL(this.m_ControlBar) && ExtensionUINode.IsNotNULL(this.m_ControlBar.SpinButton))
        {
          this.m_ControlBar.SpinButton.SetSpin(!this.FreeSpinEnabled && !this.SecondChanceSpinEnabled && !this.AutoSpinEnabled, 0.0f);
          this.m_ControlBar.SpinButton.SetActive(false, 0.0f);
        }
        this.OnSpinFinished(_SpinInfo);
      });
      if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      {
        if (this.IsSpinning)
          this.m_SlotsView.StopSpin(this.IsAutoSpin | this.AutoSpinEnabled, _SpinInfo.FreeSpin, reelInfos, jackpotStarsInfo, _Finished);
        else
          this.m_SlotsView.Setup(reelInfos, _SpinInfo.FreeSpin, jackpotStarsInfo, _Finished);
      }
      else
        _Finished();
    }
  }

  /// <summary>
  /// Manual stop works only during a spin, after CanStop was enabled. The spin button is left in
  /// spin mode only if no free, second chance or auto spin will follow.
  /// </summary>
  public void StopSpin()
  {
    if (!this.IsSpinning || !this.CanStop)
      return;
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.ManualStopSpin();
    if (!ExtensionUINode.IsNotNULL(this.m_ControlBar))
      return;
    this.m_ControlBar.SpinButton.SetActive(false, 0.0f);
    this.m_ControlBar.SpinButton.SetSpin(!this.FreeSpinEnabled && !this.SecondChanceSpinEnabled && !this.AutoSpinEnabled, 0.0f);
  }

  /// <summary>
  /// Aborts a spin whose result failed or never arrived. Pending bonus, free spin, jackpot and
  /// winner data are dropped, auto spin is turned off and the stake goes back to the displayed
  /// balance. OnSpinFinished(null) then runs the step chain, where each step skips its effects for
  /// null spin info and the shown win becomes 0.
  /// </summary>
  public void EmergencyStopSpin()
  {
    if (!this.IsSpinning)
      return;
    this.m_BonusArgs = null;
    this.m_FreeSpinArgs = null;
    this.m_JackpotInfo = null;
    this.m_ExtraFreeSpins = 0;
    if (this.m_JackpotWinnersInfo != null)
      this.m_JackpotWinnersInfo.Clear();
    if (ExtensionUINode.IsNotNULL(this.m_SlotsLogo))
      this.m_SlotsLogo.FreeSpin = 0;
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
    {
      this.m_ControlBar.AutoSpin = false;
      this.m_ControlBar.AddBalance(this.m_LastBet, true);
    }
    if (!ExtensionUINode.IsNotNULL(this.m_SlotsView))
      return;
    this.m_SlotsView.StopSpin(this.m_ControlBar.AutoSpin ? 20 : 40, this.m_ControlBar.AutoSpin ? 0 : 5, () => this.OnSpinFinished(null));
  }

  /// <summary>
  /// Opening the paytable logs the page it opens on.
  /// </summary>
  public void Paytable()
  {
    if (!ExtensionUINode.IsNotNULL(this.m_PaytableWindow))
      return;
    this.m_PaytableWindow.Show(0.2f);
    StatisticManager.LogSlotsPaytableClicked(this.SlotsType, this.CategoryID, this.m_PaytableWindow.CurrentPageIndex);
  }

  /// <summary>
  /// Only stores the args; NextState queues the steps for them once the current presentation ends.
  /// </summary>
  public void SetFreeSpins(SlotsFreeSpinRoundEventArgs _FreeSpinArgs)
  {
    this.m_FreeSpinArgs = _FreeSpinArgs;
  }

  public void SetSecondChance(SlotsSecondChanceRoundEventArgs _SecondChanceArgs)
  {
    this.m_SecondChanceArgs = _SecondChanceArgs;
  }

  public void SetBonus(SlotsBonusRoundEventArgs _BonusArgs)
  {
    this.m_BonusArgs = _BonusArgs;
  }

  /// <summary>
  /// Shows the tutorial only for a bet amount found in the category. The tutorial receives that
  /// bet's star count. Win lines are hidden while it shows and come back in detail afterwards,
  /// unless a spin has started by then.
  /// </summary>
  public void ShowBetTutorial(long _Bet)
  {
    SlotsTableInfo slotsTableInfo = this.SlotsTableInfo;
    if (slotsTableInfo == null)
      return;
    SlotsCategory category = slotsTableInfo.Category;
    if (category == null | !ExtensionUINode.IsNotNULL(this.m_BetTutorial) || (!ExtensionUINode.IsNotNULL(this.m_SlotsJackpot) || category.Bets == null))
      return;
    SlotsBetInfo slotsBetInfo = ((IEnumerable<SlotsBetInfo>) category.Bets).FirstOrDefault<SlotsBetInfo>(_Info => (long) _Info.Amount == _Bet);
    if (slotsBetInfo == null)
      return;
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.HideLines(0.0f, null);
    this.m_BetTutorial.Show(slotsBetInfo.Stars, (Action) (() =>
    {
      if (!ExtensionUINode.IsNotNULL(this) || !ExtensionUINode.IsNotNULL(this.m_SlotsView) || this.IsSpinning)
        return;
      this.m_SlotsView.ShowDetailedLines();
    }));
  }

  /// <summary>
  /// Accepts only jackpot-got events for the same slots type and category as this table.
  /// </summary>
  public bool SupportsEvent(ServerEventArgs _Args)
  {
    if (_Args is SlotsJackpotGotEventArgs)
    {
      SlotsJackpotGotEventArgs jackpotGotEventArgs = (SlotsJackpotGotEventArgs) _Args;
      if (jackpotGotEventArgs.SlotsType == this.SlotsType)
        return jackpotGotEventArgs.CategoryID == this.CategoryID;
    }
    return false;
  }

  public void PresentEvent(ServerEventArgs _Args)
  {
    if (!(_Args is SlotsJackpotGotEventArgs))
      return;
  }

  public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
  {
    return false;
  }

  public override UINode GetGiftView(ulong _PlayerID)
  {
    return null;
  }

  public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
  {
    return null;
  }

  /// <summary>
  /// Reports the balance only for this table's own player; any other player, or a null one, gives
  /// 0.
  /// </summary>
  public override double GetPlayerAmount(PlayerInfo _PlayerInfo)
  {
    if (this.Player != null && _PlayerInfo != null && _PlayerInfo.ID == this.Player.ID)
      return this.Player.DAmount;
    return 0.0;
  }

  /// <summary>
  /// A player can be invited only when none of their game tables is a slots table with this type
  /// and category. A null player cannot be invited.
  /// </summary>
  public override bool CanInvitePlayer(PlayerInfo _Player)
  {
    if (_Player != null)
      return !_Player.InGameTables.Any<TableInfo>((Func<TableInfo, bool>) (_Table =>
      {
        if (_Table is SlotsTableInfo && ((SlotsTableInfo) _Table).SlotsType == this.SlotsType)
          return ((SlotsTableInfo) _Table).CategoryID == this.CategoryID;
        return false;
      }));
    return false;
  }

  /// <summary>
  /// Line data from the type info, looked up by ID, takes precedence. The index into m_LineColors
  /// is used only when there is no line data. Every miss logs an error and returns a default
  /// colour.
  /// </summary>
  public SlotsLineColor GetLineColor(string _LineID, int _LineIndex)
  {
    if (string.IsNullOrEmpty(_LineID))
    {
      Print.LogError(string.Format("[SlotsTypeInfo] Color for _LineID == {0} not found", _LineID));
      return new SlotsLineColor();
    }
    if (this.m_TypeInfo.LineDatas != null && this.m_TypeInfo.LineDatas.Length > 0)
    {
      LineData lineData = ((IEnumerable<LineData>) this.m_TypeInfo.LineDatas).FirstOrDefault<LineData>(_LineData => _LineData.ID == _LineID);
      if (lineData == null)
      {
        Print.LogError(string.Format("[SlotsTypeInfo] Color for _LineID == {0} not found", _LineID));
        return new SlotsLineColor();
      }
      return lineData.Color;
    }
    if (this.m_LineColors != null && this.m_LineColors.Length > _LineIndex && _LineIndex >= 0)
      return this.m_LineColors[_LineIndex];
    Print.LogError(string.Format("[SlotsTypeInfo] Color for _LineIndex == {0} not found", _LineIndex));
    return new SlotsLineColor();
  }

  /// <summary>
  /// Only the departure of this table's own player matters. The table drops to spectating with a
  /// zero balance. When the player left from the table, it asks to observe the same table and
  /// refreshes from the reply; on error or cancellation it quits with an error.
  /// </summary>
  private void EventSink_SlotsPlayerLeave(SlotsPlayerLeaveEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args) || this.Player == null || _Args.PlayerID != this.Player.ID)
      return;
    this.Player = null;
    this.Spectate = true;
    this.SetBalance(0L, false);
    if (!_Args.FromTable)
      return;
    UIProcessing.Instantiate();
    GameClient.instance.Send(new ObserveSlotsTable(this.Session.Table.ID, false, new int?(), (Action<TableInfo>) (_Table =>
    {
      this.RefreshTable(_Table as SlotsTableInfo);
      UIProcessing.DestroyInstance();
    }), (Action<string>) (_Error =>
    {
      Print.LogError("Couldn't observe table after leaving: " + _Error);
      UIProcessing.DestroyInstance();
      this.QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_SLOT", false, null), false);
    }), (Action) (() =>
    {
      UIProcessing.DestroyInstance();
      this.QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_SLOT", false, null), false);
    })));
  }

  /// <summary>
  /// The joining player becomes this table's player. The table spectates unless that player is an
  /// account, and the balance shows the player's amount or 0.
  /// </summary>
  private void EventSink_SlotsPlayerJoin(SlotsPlayerJoinEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    this.Player = _Args.PlayerInfo;
    this.Spectate = this.Player == null || !this.Player.IsAccount;
    this.SetBalance(this.Player != null ? (long) this.Player.DAmount : 0L, false);
  }

  private void EventSink_SlotsRound(SlotsRoundEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    // Each supported round type replaces the current round through NewRound. The remaining types
    // arrive through their own events; anything else is only logged.
    switch (_Args.RoundType)
    {
      case SlotsRoundType.IDLE:
        this.NewRound(new SlotsRoundIdle(this, _Args));
        break;
      case SlotsRoundType.SPIN:
        this.NewRound(new SlotsRoundSpin(this, _Args));
        break;
      case SlotsRoundType.PAUSE:
        this.NewRound(new SlotsRoundPause(this, _Args));
        break;
      default:
        Print.LogWarning(string.Format("Slots round '{0}' doesn't supported.", _Args.RoundType));
        break;
    }
  }

  private void EventSink_SlotsResultRound(SlotsResultRoundEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    this.NewRound(new SlotsRoundResult(this, _Args));
  }

  private void EventSink_SlotsBonusRound(SlotsBonusRoundEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    this.NewRound(new SlotsRoundBonus(this, _Args));
  }

  private void EventSink_SlotsSecondChanceRound(SlotsSecondChanceRoundEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    this.NewRound(new SlotsRoundSecondChance(this, _Args));
  }

  private void EventSink_SlotsFreeSpinRound(SlotsFreeSpinRoundEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    this.NewRound(new SlotsRoundFreeSpin(this, _Args));
  }

  /// <summary>
  /// Winner events are always queued. When a held-back jackpot has the same ID as the next jackpot
  /// in the event, the newer info replaces it. NextState then presents them if nothing else is
  /// running.
  /// </summary>
  private void EventSink_SlotsJackpotWinners(SlotsJackpotWinnersEventArgs _Args)
  {
    if (!ExtensionTable.CheckEvent(this, _Args))
      return;
    if (this.m_JackpotWinnersInfo != null)
      this.m_JackpotWinnersInfo.Enqueue(_Args);
    if (this.m_JackpotInfo != null && _Args.NextJackpotInfo != null && this.m_JackpotInfo.ID == _Args.NextJackpotInfo.ID)
      this.m_JackpotInfo = _Args.NextJackpotInfo;
    this.NextState();
  }

  /// <summary>
  /// Runs after a reconnect, when State is true. The table must appear in the reconnect list, or
  /// this table quits with an error. Otherwise the new table info replaces the session table and
  /// stale buffered events for it are cleared.
  /// </summary>
  private void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
  {
    if (!this.m_Initialized || !_Args.State)
      return;
    SlotsTableInfo slotsTableInfo = null;
    if (_Args.Tables != null)
    {
      foreach (TableInfo table in _Args.Tables)
      {
        if (table != null && table.ID == this.Session.Table.ID)
        {
          slotsTableInfo = table as SlotsTableInfo;
          break;
        }
      }
    }
    if (slotsTableInfo == null)
    {
      this.QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_SLOT", false, null), false);
    }
    else
    {
      this.Session.Table = slotsTableInfo;
      EventBuffer.CleanListenTable(this.Session.Table.ID);
      // During a spin, the reels stop on the spin info held by the refreshed table, and the round
      // args are invoked again. When not spinning, RefreshTable redraws the whole state.
      if (this.IsSpinning)
      {
        slotsTableInfo.InvokeRoundArgs();
        if (!ExtensionUINode.IsNotNULL(this.m_SlotsView))
          return;
        this.m_SlotsView.StopSpin(this.IsAutoSpin, slotsTableInfo.SpinInfo != null && slotsTableInfo.SpinInfo.FreeSpin, slotsTableInfo.SpinInfo == null ? null : slotsTableInfo.SpinInfo.ReelInfos, slotsTableInfo.SpinInfo == null ? null : slotsTableInfo.SpinInfo.JackpotStarsInfo, () => this.OnSpinFinished(slotsTableInfo.SpinInfo));
      }
      else
        this.RefreshTable(slotsTableInfo);
    }
  }

  protected override void LoadMessage()
  {
  }

  /// <summary>
  /// Reports 1 while m_Spell is set and -1 otherwise.
  /// </summary>
  public override float TimeToEndOfWarningPhase()
  {
    return !this.m_Spell ? -1f : 1f;
  }

  /// <summary>
  /// A round with the same deal ID as the current one is ignored, so repeated events do not restart
  /// it. Otherwise the old round is stopped first, the new one is started, and NextState gets a
  /// chance to present pending items. Null only stops and clears the current round.
  /// </summary>
  private void NewRound(SlotsRound _Round)
  {
    if (this.m_Round != null)
    {
      if (_Round != null && this.m_Round.DealID == _Round.DealID)
        return;
      this.m_Round.Stop();
    }
    this.m_Round = _Round;
    if (this.m_Round == null)
      return;
    this.m_Round.Start();
    this.NextState();
  }

  /// <summary>
  /// Redraws the table from table info without animation. It lands the reels through Setup, invokes
  /// the round args, sets the balance with a deferred update, and picks the bet from the spin info
  /// or the category minimum. The spin button is enabled only when a regular manual spin is
  /// possible.
  /// </summary>
  private void RefreshTable(SlotsTableInfo _SlotsTableInfo)
  {
    SlotsSpinInfo _SpinInfo = null;
    SlotsJackpotInfo _JackpotInfo = null;
    if (_SlotsTableInfo != null)
    {
      _SpinInfo = _SlotsTableInfo.SpinInfo;
      _JackpotInfo = _SlotsTableInfo.JackpotInfo;
    }
    this.Setup(_SpinInfo, _JackpotInfo);
    if (_SlotsTableInfo != null)
      _SlotsTableInfo.InvokeRoundArgs();
    if (this.Player != null)
      this.SetBalance((long) this.Player.DAmount, true);
    if (!ExtensionUINode.IsNotNULL(this.m_ControlBar))
      return;
    if (_SpinInfo != null)
      this.m_ControlBar.Bet = _SpinInfo.Bet;
    else if (_SlotsTableInfo != null)
      this.m_ControlBar.Bet = _SlotsTableInfo.Category.MinBet;
    bool _Spinning = this.CanSpin && !this.FreeSpinEnabled && (!this.SecondChanceSpinEnabled && !this.IsSpinning) && !this.AutoSpinEnabled;
    this.m_ControlBar.UpdateButtonsStates();
    this.m_ControlBar.SpinButton.SetSpin(_Spinning, 0.0f);
    this.m_ControlBar.SpinButton.SetActive(_Spinning, 0.0f);
  }

  /// <summary>
  /// The next poll is scheduled before the request is sent, so a slow or lost reply does not cause
  /// repeated requests.
  /// </summary>
  private void RefreshJackpot()
  {
    this.m_JackpotNextRefreshTime = Time.time + JACKPOT_REFRESH_FREQUENCY;
    GameClient.instance.Send(new SlotsJackpotStats(this.CategoryID, this.SlotsType, (Action<SlotsJackpotInfo>) (_JackpotInfo =>
    {
      // A reply is dropped if the table is gone, if steps are queued, or if the jackpot was
      // updated within the last 20 s. For example, a spin at t=100 makes a reply at t=106 stale,
      // since 6 is not more than 20.
      if (!ExtensionUINode.IsNotNULL(this) || (double) Time.time - (double) this.m_JackpotRefreshTime <= JACKPOT_REFRESH_FREQUENCY || this.m_Processes != null && this.m_Processes.Count > 0)
        return;
      this.m_JackpotRefreshTime = Time.time;
      this.UpdateJackpot(_JackpotInfo);
      this.EnableJackpot(_JackpotInfo != null);
    }), null, null));
  }

  /// <summary>
  /// Jackpot panel, paytable jackpot page, shifted reels layout and bet tutorial are all switched
  /// together.
  /// </summary>
  public void EnableJackpot(bool _Enable)
  {
    if (ExtensionUINode.IsNotNULL(this.m_SlotsJackpot))
      this.m_SlotsJackpot.SetEnabled(_Enable);
    if (ExtensionUINode.IsNotNULL(this.m_PaytableWindow))
      this.m_PaytableWindow.SetJackpotPageEnabled(_Enable);
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.Shifted = _Enable;
    if (!ExtensionUINode.IsNotNULL(this.m_BetTutorial))
      return;
    this.m_BetTutorial.SetEnabled(_Enable);
  }

  /// <summary>
  /// Null jackpot info leaves the panel unchanged; turning the panel off is left to EnableJackpot.
  /// </summary>
  private void UpdateJackpot(SlotsJackpotInfo _JackpotInfo)
  {
    if (!ExtensionUINode.IsNotNULL(this.m_SlotsJackpot) || _JackpotInfo == null)
      return;
    this.m_SlotsJackpot.SetJackpot(_JackpotInfo);
  }

  /// <summary>
  /// Ignored while a step chain runs. Otherwise it replaces the queue with the post-spin steps:
  /// second chance finish, reel effects, combination effects or restored last win, lines, payout,
  /// and a pause when there are winning lines. It then clears the spin type and starts the chain if
  /// the player is ready.
  /// </summary>
  private void OnSpinFinished(SlotsSpinInfo _SpinInfo = null)
  {
    if (this.m_ProcessesRunning)
      return;
    this.m_Processes.Clear();
    if (this.IsSecondChanceSpin)
      this.m_Processes.Enqueue(() => this.FinishSecondChance(_SpinInfo));
    this.m_Processes.Enqueue(() => this.ProcessReelFX(_SpinInfo));
    // IsSpinning is read before the reset at the end of this method. A real spin gets win effects;
    // a result placed by RefreshTable only restores the last win display.
    if (this.IsSpinning)
      this.m_Processes.Enqueue(() => this.ProcessCombinationFX(_SpinInfo));
    else
      this.m_Processes.Enqueue(() => this.ProcessRestoreLastWin(_SpinInfo));
    this.m_Processes.Enqueue(() => this.ProcessLines(_SpinInfo));
    this.m_Processes.Enqueue(() => this.ProcessPayout(_SpinInfo));
    if (_SpinInfo != null && _SpinInfo.LineInfos != null && _SpinInfo.LineInfos.Length > 0)
      this.m_Processes.Enqueue((Action) (() =>
      {
        // Pause before NextState runs. Example: a plain win with nothing following waits 0.6 s,
        // but the same win before a bonus or during auto spin waits 2.6 s.
        float _Delay = this.m_BonusArgs == null && this.m_JackpotInfo == null && (this.m_ExtraFreeSpins <= 0 && !this.FreeSpinEnabled) && (!this.SecondChanceSpinEnabled && !this.AutoSpinEnabled) ? MIN_SHOW_LINES_TIME : MAX_SHOW_LINES_TIME;
        this.NextProcess(_Delay);
      }));
    // Clearing the spin type here makes IsSpinning false, so NextState can act once the queued
    // steps drain.
    this.m_SpinType = SlotsSpinType.NONE;
    if (!this.m_PlayerReady)
      return;
    this.NextProcess();
  }

  /// <summary>
  /// Intro window first; opening it starts the bonus view, and closing it creates the bonus
  /// content. When the bonus ends, a payout window shows the reward; opening it removes the bonus
  /// view, and closing it restores ambience and calls _Finished.
  /// </summary>
  private void RegularBonus(SlotsBonusRoundEventArgs _BonusArgs, Action _Finished)
  {
    UISlotsBonus bonus = null;
    UISlotsRegularBonusWindow bonusWindow = UISlotsRegularBonusWindow.Create(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, _BonusArgs.BonusType, (Action) (() =>
    {
      this.PlayBonusEntrySound();
      this.m_Spell = true;
      MultiviewManager.Instance.WarningViewSlot(this);
      bonus = UISlotsBonus.Create(this.m_BonusView, "bonus", UICamera.ScreenRectOffset.Remove(this.m_BonusView.RectInLCS), _BonusArgs, this.SlotsSoundStore, this.m_BlurTexture, (Action) (() =>
      {
        UISlotsPayoutWindow.Instantiate(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, Language.Get("SLOTS_CONGRATULATIONS", false, null), SlotsUtils.GetBonusRewardSubtitle(_BonusArgs.BonusType), _BonusArgs.Payout, (Action) (() =>
        {
          this.PlayRewardSound();
          this.m_Spell = true;
          MultiviewManager.Instance.WarningViewSlot(this);
          this.ToggleBonus(false);
        }), (Action) (() =>
        {
          this.m_Spell = false;
          this.PlayAmbienceSound();
          if (_Finished == null)
            return;
          _Finished();
        })).Show(0.2f);
      }));
      this.ToggleBonus(true);
    }), (Action) (() =>
    {
      this.m_Spell = false;
      this.StopBonusEntrySound();
      this.PlayBonusAmbianceSound();
      if (!ExtensionUINode.IsNotNULL(bonus))
        return;
      bonus.CreateContent(null);
    }));
    this.HidePaytable(true);
    bonusWindow.Show(0.2f);
  }

  /// <summary>
  /// Plays the bonus over the reels, using the reel items that show this bonus type's symbol. When
  /// it finishes it clears m_Spell and calls NextProcess.
  /// </summary>
  private void OverlayBonus(SlotsBonusRoundEventArgs _BonusArgs, Action _Finished)
  {
    this.ToggleBonus(true);
    if (this.SlotsSoundStore != null)
      this.SlotsSoundStore.PlayOverlayBonusEntrySound();
    this.m_Spell = true;
    MultiviewManager.Instance.WarningViewSlot(this);
    UISlotsBonus uiSlotsBonus = UISlotsBonus.Create(this.m_BonusView, "bonus", this.m_BonusView.RectInLCS, this.m_SlotsView.ReelsRect, this.m_SlotsView.GetReelsItems(SlotsUtils.GetBonusSymbol(_BonusArgs.BonusType)), _BonusArgs, this.SlotsSoundStore, this.m_BlurTexture, (Action) (() =>
    {
      this.m_Spell = false;
      this.NextProcess();
    }));
    uiSlotsBonus.CreateContent(null);
  }

  /// <summary>
  /// Hiding also removes every node under the bonus view, so the next bonus starts empty.
  /// </summary>
  private void ToggleBonus(bool _Value)
  {
    if (ExtensionUINode.IsNotNULL(this.m_BonusView))
    {
      if (!_Value)
        this.m_BonusView.RemoveAllNodes();
      this.m_BonusView.gameObject.SetActive(_Value);
    }
  }

  /// <summary>
  /// With no winners, or if the window cannot be created, _Finished runs at once so the chain goes
  /// on.
  /// </summary>
  public void ShowJackpotWinners(SlotsJackpotRankInfo[] _Ranks, int _Count, Action _Finished)
  {
    if (_Count > 0)
    {
      UISlotsWindow uiSlotsWindow = UISlotsFXWindow.Instantiate(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, _Group => UISlotsJackpotFX.Create(_Group, "jackpot_fx", _Group.RectInLCS, _Ranks, _Count, this.SoundStore as SlotsSoundStore), (Action) (() =>
      {
        this.m_Spell = true;
        MultiviewManager.Instance.WarningViewSlot(this);
      }), (Action) (() =>
      {
        this.m_Spell = false;
        if (_Finished == null)
          return;
        _Finished();
      }));
      if (ExtensionUINode.IsNotNULL(uiSlotsWindow))
      {
        this.HidePaytable(true);
        uiSlotsWindow.Show(0.2f);
      }
      else
      {
        if (_Finished == null)
          return;
        _Finished();
      }
    }
    else
    {
      if (_Finished == null)
        return;
      _Finished();
    }
  }

  /// <summary>
  /// Prefab path depends on SlotsType. A failed load logs an error and returns null, and every
  /// sound helper below then does nothing.
  /// </summary>
  private SoundStore InstantiateSoundStore()
  {
    UnityEngine.Object original = ResourceManager.Load(string.Format("Prefabs/SlotsSoundStore_{0}", this.SlotsType));
    if (original == null)
    {
      Print.LogError(string.Format("Can't load prefab at path '{0}'", "Prefabs/SlotsSoundStore_{0}"));
      return null;
    }
    GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(original);
    gameObject.transform.parent = this.transform;
    SoundStore component = gameObject.GetComponent<SlotsSoundStore>();
    component.Initialize(this, this.Slot);
    return component;
  }

  /// <summary>
  /// Returns false without a session, which ends the loop in DoUpdate.
  /// </summary>
  private bool ProcessOneEvent()
  {
    if (this.Session != null)
      return EventBuffer.Update(this.Session.Table.ID);
    return false;
  }

  /// <summary>
  /// Null spin info skips the effect; otherwise the reels view calls NextProcess when its effect
  /// ends.
  /// </summary>
  private void ProcessReelFX(SlotsSpinInfo _SpinInfo)
  {
    if (_SpinInfo == null)
    {
      this.NextProcess();
    }
    else
    {
      this.m_SlotsView.PlayReelFX(_SpinInfo.ReelInfos, new Action(this.NextProcess));
    }
  }

  /// <summary>
  /// GetFxID picks the effect. Screen effects play by ID, and win effects also get the counted
  /// payout stages from GetPayouts. An empty or unknown ID continues at once.
  /// </summary>
  private void ProcessCombinationFX(SlotsSpinInfo _SpinInfo)
  {
    if (_SpinInfo == null)
    {
      this.NextProcess();
    }
    else
    {
      SlotsWinThresholdsInfo thresholdInfo = this.m_TypeInfo.ThresholdInfo;
      string fxId = this.GetFxID(_SpinInfo, thresholdInfo);
      if (SlotsUtils.IsScreenFX(fxId))
      {
        this.m_SlotsView.PlayScreenFX(fxId, new Action(this.NextProcess));
      }
      else if (SlotsUtils.IsWinFX(fxId))
      {
        // Payout stages are measured against the full stake, the spin bet times BetMultiplier, the
        // same base GetFxID uses.
        long[] payouts = this.GetPayouts(_SpinInfo.Bet * (long) this.BetMultiplier, _SpinInfo.Payout, thresholdInfo);
        this.m_SlotsView.PlayWinFX(fxId, payouts, new Action(this.NextProcess));
      }
      else
        this.NextProcess();
    }
  }

  /// <summary>
  /// Chooses the win effect by payout as a percent of the stake, then by the longest winning line.
  /// Example: bet 100, multiplier 20 and payout 30000 give 1500 %. With thresholds big 1000, huge
  /// 2500 and super 5000, that is "big_win_fx". Super and huge need strictly more than their
  /// threshold, big needs at least its threshold, and a zero threshold is skipped.
  /// </summary>
  private string GetFxID(SlotsSpinInfo _SpinInfo, SlotsWinThresholdsInfo _Thresholds)
  {
    if (_SpinInfo == null || _SpinInfo.LineInfos == null || (_SpinInfo.LineInfos.Length == 0 || _SpinInfo.Payout == 0L))
      return string.Empty;
    long totalStake = _SpinInfo.Bet * (long) this.BetMultiplier;
    if (_Thresholds != null && totalStake > 0L)
    {
      int payoutPercent = (int) ((float) _SpinInfo.Payout / (float) totalStake * 100f);
      if (_Thresholds.SuperWin > 0 && payoutPercent > _Thresholds.SuperWin)
        return "super_win_fx";
      if (_Thresholds.HugeWin > 0 && payoutPercent > _Thresholds.HugeWin)
        return "huge_win_fx";
      if (_Thresholds.BigWin > 0 && payoutPercent >= _Thresholds.BigWin)
        return "big_win_fx";
    }
    // Guarded above to be non-empty, so Max always has values. A longest line of 4 or 5 picks an
    // effect; any other length picks none.
    switch (((IEnumerable<SlotsLineInfo>) _SpinInfo.LineInfos).Select<SlotsLineInfo, int>(_Line => _Line.Length).Max())
    {
      case 4:
        return "four_of_a_kind_fx";
      case 5:
        return "five_of_a_kind_fx";
      default:
        return string.Empty;
    }
  }

  /// <summary>
  /// Splits a payout into count-up stages capped at each threshold amount. Example: _Bet 2000 gives
  /// one percent of 20; thresholds 1000/2500/5000 give 20000/50000/100000. A payout of 30000 gives
  /// [30000], and 120000 gives [50000, 100000, 120000]. A payout below the big win amount gives
  /// just [payout]; a zero payout or no thresholds gives an empty array.
  /// </summary>
  private long[] GetPayouts(long _Bet, long _Payout, SlotsWinThresholdsInfo _Thresholds)
  {
    List<long> longList = new List<long>();
    if (_Payout > 0L && _Thresholds != null)
    {
      double onePercentOfBet = (double) _Bet / 100.0;
      long bigWinAmount = (long) (onePercentOfBet * (double) _Thresholds.BigWin);
      long hugeWinAmount = (long) (onePercentOfBet * (double) _Thresholds.HugeWin);
      long superWinAmount = (long) (onePercentOfBet * (double) _Thresholds.SuperWin);
      if (_Thresholds.BigWin > 0 && _Payout >= bigWinAmount)
        longList.Add(_Payout <= hugeWinAmount ? _Payout : hugeWinAmount);
      if (_Thresholds.HugeWin > 0 && _Payout > hugeWinAmount)
        longList.Add(_Payout <= superWinAmount ? _Payout : superWinAmount);
      if (_Thresholds.SuperWin > 0 && _Payout > superWinAmount)
        longList.Add(_Payout);
      if (longList.Count == 0)
        longList.Add(_Payout);
    }
    return longList.ToArray();
  }

  /// <summary>
  /// Shows the win, unlocks the balance that Spin locked, and shows the player's real amount.
  /// </summary>
  private void ProcessPayout(SlotsSpinInfo _SpinInfo)
  {
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
    {
      this.m_ControlBar.SetWin(_SpinInfo != null ? _SpinInfo.Payout : 0L);
      this.m_ControlBar.SetBalanceLocked(false);
      this.SetBalance(this.Player != null ? (long) this.Player.DAmount : 0L, false);
    }
    this.NextProcess();
  }

  /// <summary>
  /// Short line display is given 2.6 s, and the chain does not wait for it.
  /// </summary>
  private void ProcessLines(SlotsSpinInfo _SlotsSpin)
  {
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView) && _SlotsSpin != null)
    {
      this.m_SlotsView.SetLines(_SlotsSpin.LineInfos);
      this.m_SlotsView.ShowShortLines(2.6f);
    }
    this.NextProcess();
  }

  /// <summary>
  /// Waits for the 0.25 s fade before continuing, or continues at once without a reels view.
  /// </summary>
  private void ProcessHideLines()
  {
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.HideLines(0.25f, new Action(this.NextProcess));
    else
      this.NextProcess();
  }

  /// <summary>
  /// Used when a result is placed without spinning. The last win is marked only for a positive
  /// payout.
  /// </summary>
  private void ProcessRestoreLastWin(SlotsSpinInfo _SpinInfo)
  {
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
    {
      this.m_ControlBar.SetWin(_SpinInfo.Payout);
      if (_SpinInfo.Payout > 0L)
        this.m_ControlBar.SetLastWin();
    }
    this.NextProcess();
  }

  /// <summary>
  /// Runs the jackpot star animation. The first callback closes the payouts list and makes it
  /// ignore events. The second gives the star rank's centre as the target, or null when that node
  /// is missing. The third shows the new jackpot, and the fourth lets the payouts react again. The
  /// chain continues without waiting; the next queued step is a 1 s pause.
  /// </summary>
  private void ProcessJackpot(SlotsJackpotInfo _JackpotInfo)
  {
    if (_JackpotInfo != null)
    {
      this.m_SlotsView.ShowJackpotStar((Action) (() =>
      {
        if (ExtensionUINode.IsNULL(this.m_SlotsJackpot) || ExtensionUINode.IsNULL(this.m_SlotsJackpot.Payouts))
          return;
        this.m_SlotsJackpot.Payouts.IgnoreEvents = true;
        this.m_SlotsJackpot.Payouts.Toggle(new bool?(false), false);
      }), (Func<Vector2?>) (() =>
      {
        if (ExtensionUINode.IsNULL(this.m_SlotsJackpot) || ExtensionUINode.IsNULL(this.m_SlotsJackpot.StarRank) || ExtensionUINode.IsNULL(this.m_SlotsJackpot.StarRank.Star))
          return new Vector2?();
        return new Vector2?(this.m_SlotsJackpot.StarRank.Star.RectInWCS.center);
      }), () => this.UpdateJackpot(_JackpotInfo), (Action) (() =>
      {
        if (!ExtensionUINode.IsNotNULL(this.m_SlotsJackpot) || !ExtensionUINode.IsNotNULL(this.m_SlotsJackpot.Payouts))
          return;
        this.m_SlotsJackpot.Payouts.IgnoreEvents = false;
      }));
    }
    this.NextProcess();
  }

  private void ProcessFreeSpinsStarted()
  {
    // Skipped when nothing was awarded or there is no logo to show the count on.
    if (ExtensionUINode.IsNULL(this.m_SlotsLogo) || this.m_ExtraFreeSpins <= 0)
    {
      this.NextProcess();
    }
    else
    {
      UISlotsWindow window = UISlotsFreeSpinsWindow.Instantiate(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, this.m_SlotsLogo.FreeSpin, this.m_ExtraFreeSpins, SlotsUtils.GetFreeSpinsRules(this.SlotsType), (Action) (() =>
      {
        this.PlayFreeSpinsEntrySound();
        this.m_Spell = true;
        MultiviewManager.Instance.WarningViewSlot(this);
      }), (Action) (() =>
      {
        this.m_ExtraFreeSpins = 0;
        this.m_Spell = false;
        this.NextProcess();
      }));
      // The window opens only after the item effect, and closing it resets m_ExtraFreeSpins so
      // NextState does not queue it again.
      this.m_SlotsView.PlayItemFX('#', "slots_freespins_fx", new Action(this.PlayFreeSpinsSound), (Action) (() =>
      {
        if (!ExtensionUINode.IsNotNULL(window))
          return;
        this.HidePaytable(true);
        window.Show(0.2f);
      }));
    }
  }

  private void ProcessFreeSpinsFinished(SlotsFreeSpinRoundEventArgs _FreeSpinArgs)
  {
    // The total is shown only when the series has ended (Count is 0 or less) and paid something.
    if (_FreeSpinArgs == null || _FreeSpinArgs.Count > 0 || _FreeSpinArgs.TotalPayout <= 0L)
    {
      this.NextProcess();
    }
    else
    {
      UISlotsWindow uiSlotsWindow = UISlotsPayoutWindow.Instantiate(this.m_WindowNode, this.m_WindowNode.RectInLCS, this.m_BlurTexture, Language.Get("SLOTS_CONGRATULATIONS", false, null), Language.Numeric("SLOTS_FREE_SPINS_FINISHED_SUBTITLE", _FreeSpinArgs.Series), _FreeSpinArgs.TotalPayout, (Action) (() =>
      {
        this.PlayRewardSound();
        this.m_Spell = true;
        MultiviewManager.Instance.WarningViewSlot(this);
      }), (Action) (() =>
      {
        this.m_Spell = false;
        this.NextProcess();
      }));
      this.HidePaytable(true);
      uiSlotsWindow.Show(0.2f);
    }
  }

  /// <summary>
  /// The logo count is set after the view's count change finishes. That count keeps FreeSpinEnabled
  /// true, which makes NextState schedule the next free spin.
  /// </summary>
  private void ProcessFreeSpinsCount(SlotsFreeSpinRoundEventArgs _FreeSpinArgs)
  {
    int _Count = _FreeSpinArgs != null ? _FreeSpinArgs.Count : 0;
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.FreeSpinsCountChanged(_Count, (Action) (() =>
      {
        if (ExtensionUINode.IsNotNULL(this.m_SlotsLogo))
          this.m_SlotsLogo.FreeSpin = _FreeSpinArgs != null ? _FreeSpinArgs.Count : 0;
        this.NextProcess();
      }));
    else
    {
      if (ExtensionUINode.IsNotNULL(this.m_SlotsLogo))
        this.m_SlotsLogo.FreeSpin = _FreeSpinArgs != null ? _FreeSpinArgs.Count : 0;
      this.NextProcess();
    }
  }

  /// <summary>
  /// Plays the effect on the bonus symbol for this bonus type and continues when it ends; null args
  /// skip it.
  /// </summary>
  private void ProcessRegularBonusFX(SlotsBonusRoundEventArgs _BonusArgs)
  {
    if (_BonusArgs == null)
    {
      this.NextProcess();
    }
    else
    {
      this.m_SlotsView.PlayItemFX(SlotsUtils.GetBonusSymbol(_BonusArgs.BonusType), "slots_regular_bonus_fx", new Action(this.PlayBonusSound), new Action(this.NextProcess));
    }
  }

  private void ProcessRegularBonus(SlotsBonusRoundEventArgs _BonusArgs)
  {
    if (_BonusArgs == null)
    {
      this.NextProcess();
    }
    else
    {
      this.RegularBonus(_BonusArgs, new Action(this.NextProcess));
    }
  }

  private void ProcessOverlayBonus(SlotsBonusRoundEventArgs _BonusArgs)
  {
    if (_BonusArgs == null)
    {
      this.NextProcess();
    }
    else
    {
      this.OverlayBonus(_BonusArgs, new Action(this.NextProcess));
    }
  }

  /// <summary>
  /// After the winners window, the jackpot panel collapses. The next jackpot is shown only when no
  /// held-back jackpot is waiting for its own animation.
  /// </summary>
  private void ProcessJackpotWinners(SlotsJackpotWinnersEventArgs _Args)
  {
    if (_Args == null)
      this.NextProcess();
    else
      this.ShowJackpotWinners(_Args.Ranks, _Args.Count, (Action) (() =>
      {
        if (ExtensionUINode.IsNotNULL(this.m_SlotsJackpot))
          this.m_SlotsJackpot.Toggle(new bool?(false));
        if (this.m_JackpotInfo == null)
        {
          this.UpdateJackpot(_Args.NextJackpotInfo);
          this.EnableJackpot(_Args.NextJackpotInfo != null);
        }
        this.NextProcess();
      }));
  }

  /// <summary>
  /// Tells the server the bonus is done for this deal. The chain continues after _Delay whether the
  /// request succeeds, fails or is cancelled, provided the table still exists.
  /// </summary>
  private void ProcessBonusFinished(float _Delay)
  {
    if (this.TableInfo != null)
      GameClient.instance.Send(new SlotsNext(this.TableInfo.ID, this.DealID, (Action) (() =>
      {
        if (!ExtensionUINode.IsNotNULL(this))
          return;
        this.NextProcess(_Delay);
      }), (Action<string>) (_Error =>
      {
        if (!ExtensionUINode.IsNotNULL(this))
          return;
        this.NextProcess(_Delay);
      }), (Action) (() =>
      {
        if (!ExtensionUINode.IsNotNULL(this))
          return;
        this.NextProcess(_Delay);
      })));
    else
      this.NextProcess(_Delay);
  }

  /// <summary>
  /// Without a reels view or args, the step continues at once.
  /// </summary>
  private void StartSecondChance(SlotsSecondChanceRoundEventArgs _SecondChanceRoundArgs)
  {
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView) && _SecondChanceRoundArgs != null)
      this.m_SlotsView.StartSecondChance(_SecondChanceRoundArgs, new Action(this.NextProcess));
    else
      this.NextProcess();
  }

  /// <summary>
  /// Queued first by OnSpinFinished for a second chance spin, so the view finishes it before any
  /// reel effects.
  /// </summary>
  private void FinishSecondChance(SlotsSpinInfo _SpinInfo)
  {
    if (ExtensionUINode.IsNotNULL(this.m_SlotsView))
      this.m_SlotsView.FinishSecondChance(_SpinInfo, new Action(this.NextProcess));
    else
      this.NextProcess();
  }

  /// <summary>
  /// Runs the next queued step, or marks the chain idle and lets NextState decide what follows. The
  /// running flag is set before the step is invoked, because the step may call back into this
  /// method synchronously.
  /// </summary>
  private void NextProcess()
  {
    Action action = null;
    if (this.m_Processes != null && this.m_Processes.Count > 0)
      action = this.m_Processes.Dequeue();
    if (action != null)
    {
      this.m_ProcessesRunning = true;
      action();
    }
    else
    {
      this.m_ProcessesRunning = false;
      this.NextState();
    }
  }

  /// <summary>
  /// Unity cannot start a coroutine on an inactive object, so an inactive table, or a delay at or
  /// below float.Epsilon, continues at once.
  /// </summary>
  private void NextProcess(float _Delay)
  {
    if ((double) _Delay > (double) float.Epsilon && this.gameObject.activeInHierarchy)
      this.StartCoroutine(Coroutines.Delay(new Action(this.NextProcess), _Delay));
    else
      this.NextProcess();
  }

  /// <summary>
  /// Acts only when no spin, no step chain and a ready player. Exactly one pending item is handled
  /// per call, in the order of the branches. Each branch takes its args out of its field before
  /// queueing, so the args are presented once. NextProcess running dry calls back here for the next
  /// item.
  /// </summary>
  private void NextState()
  {
    if (this.IsSpinning || this.m_ProcessesRunning || !this.m_PlayerReady)
      return;
    // Cancels earlier control refresh and delayed spin coroutines, so at most one of each is
    // pending after this call.
    this.StopAllCoroutines();
    if (this.m_BonusArgs != null)
    {
      SlotsBonusRoundEventArgs bonusArgs = this.m_BonusArgs;
      this.m_BonusArgs = null;
      // Lines are hidden first. A regular bonus gets a symbol effect and a full-screen bonus; any
      // other type overlays the reels. Both end by telling the server the bonus is done, followed
      // by a 1.5 s pause.
      this.m_Processes.Enqueue(new Action(this.ProcessHideLines));
      if (SlotsUtils.IsRegularBonus(bonusArgs.BonusType))
      {
        this.m_Processes.Enqueue(() => this.ProcessRegularBonusFX(bonusArgs));
        this.m_Processes.Enqueue(() => this.ProcessRegularBonus(bonusArgs));
      }
      else
        this.m_Processes.Enqueue(() => this.ProcessOverlayBonus(bonusArgs));
      this.m_Processes.Enqueue(() => this.ProcessBonusFinished(1.5f));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else if (this.m_ExtraFreeSpins > 0)
    {
      this.m_Processes.Enqueue(new Action(this.ProcessHideLines));
      this.m_Processes.Enqueue(new Action(this.ProcessFreeSpinsStarted));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else if (this.m_FreeSpinArgs != null)
    {
      SlotsFreeSpinRoundEventArgs freeSpinArgs = this.m_FreeSpinArgs;
      this.m_FreeSpinArgs = null;
      this.m_Processes.Enqueue(() => this.ProcessFreeSpinsFinished(freeSpinArgs));
      this.m_Processes.Enqueue(() => this.ProcessFreeSpinsCount(freeSpinArgs));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else if (this.m_JackpotWinnersInfo != null && this.m_JackpotWinnersInfo.Count > 0 && (this.m_JackpotWinnersInfo.Peek() != null && (this.m_JackpotInfo == null || this.m_JackpotInfo.ID > this.m_JackpotWinnersInfo.Peek().JackpotID)))
    {
      // Reached only when no jackpot is held back, or the held-back jackpot's ID is greater than
      // the oldest winners event's jackpot ID. For example, held ID 7 with winners for 6 are shown
      // now, while winners for 7 wait until jackpot 7 is animated.
      SlotsJackpotWinnersEventArgs jackpotWinnersInfo = this.m_JackpotWinnersInfo.Dequeue();
      this.m_Processes.Enqueue(() => this.ProcessJackpotWinners(jackpotWinnersInfo));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else if (this.m_JackpotInfo != null)
    {
      SlotsJackpotInfo jackpotInfo = this.m_JackpotInfo;
      this.m_JackpotInfo = null;
      this.m_Processes.Enqueue(new Action(this.ProcessHideLines));
      this.m_Processes.Enqueue(() => this.ProcessJackpot(jackpotInfo));
      // Queued as a step, NextProcess(1f) holds the chain for one second after the star animation.
      this.m_Processes.Enqueue(() => this.NextProcess(1f));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else if (this.m_SecondChanceArgs != null)
    {
      SlotsSecondChanceRoundEventArgs secondChanceArgs = this.m_SecondChanceArgs;
      this.m_SecondChanceArgs = null;
      this.m_Processes.Enqueue(() => this.StartSecondChance(secondChanceArgs));
      if (this.m_ProcessesRunning)
        return;
      this.NextProcess();
    }
    else
    {
      // Idle state: delayed events are released, win lines show in detail unless another automatic
      // spin follows, and the control bar and balance are refreshed. Then the next free, second
      // chance or auto spin is scheduled after 0.6 s.
      EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
      if (ExtensionUINode.IsNotNULL(this.m_SlotsView) && !this.FreeSpinEnabled && (!this.SecondChanceSpinEnabled && !this.AutoSpinEnabled))
        this.m_SlotsView.ShowDetailedLines();
      if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
      {
        bool _Spinning = this.CanSpin && !this.FreeSpinEnabled && (!this.SecondChanceSpinEnabled && !this.AutoSpinEnabled);
        this.m_ControlBar.UpdateButtonsStates();
        this.m_ControlBar.SpinButton.SetActive(_Spinning, 0.0f);
        this.m_ControlBar.SpinButton.SetSpin(_Spinning, 0.0f);
      }
      this.OnHandEndedForSwitchToMTT();
      // The coroutine refreshes the buttons again once CanSpin holds, since a round may become
      // spinnable after this point.
      this.StartCoroutine(this.UpdateControlRoutine());
      this.SetBalance(this.Player != null ? (long) this.Player.DAmount : 0L, false);
      if (this.FreeSpinEnabled)
        this.StartCoroutine(this.SpinDelayRoutine(0.6f, SlotsSpinType.FREE_SPIN));
      else if (this.SecondChanceSpinEnabled)
        this.StartCoroutine(this.SpinDelayRoutine(0.6f, SlotsSpinType.SECOND_CHANCE_SPIN));
      else if (this.AutoSpinEnabled)
        this.StartCoroutine(this.SpinDelayRoutine(0.6f, SlotsSpinType.AUTO_SPIN));
    }
  }

  /// <summary>
  /// A deferred update goes through SetBalanceDeferred; otherwise the balance is set immediately.
  /// Without a control bar nothing happens.
  /// </summary>
  private void SetBalance(long _Amount, bool _Deferred = false)
  {
    if (!ExtensionUINode.IsNotNULL(this.m_ControlBar))
      return;
    if (_Deferred)
      this.m_ControlBar.SetBalanceDeferred(_Amount);
    else
      this.m_ControlBar.SetBalance(_Amount, false);
  }

  /// <summary>
  /// Resets the refresh clock so polled stats do not overwrite this data within 20 s. A jackpot
  /// with stars waits in m_JackpotInfo for NextState; otherwise it is shown now. A null jackpot
  /// disables the jackpot UI.
  /// </summary>
  private void SetupJackpot(SlotsJackpotInfo _JackpotInfo, SlotsJackpotStarsInfo _JackpotStarsInfo)
  {
    this.m_JackpotRefreshTime = Time.time;
    if (_JackpotStarsInfo != null)
      this.m_JackpotInfo = _JackpotInfo;
    else
      this.UpdateJackpot(_JackpotInfo);
    this.EnableJackpot(_JackpotInfo != null);
  }

  /// <summary>
  /// Waits until CanSpin holds, then sets the buttons. The spin button is active only when a manual
  /// regular spin is possible.
  /// </summary>
  private IEnumerator UpdateControlRoutine()
  {
    if (!this.CanSpin)
      yield return new WaitUntil(() => this.CanSpin);
    if (ExtensionUINode.IsNotNULL(this.m_ControlBar))
    {
      bool _Spinning = this.CanSpin && !this.FreeSpinEnabled && (!this.SecondChanceSpinEnabled && !this.AutoSpinEnabled);
      this.m_ControlBar.UpdateButtonsStates();
      this.m_ControlBar.SpinButton.SetActive(_Spinning, 0.0f);
      this.m_ControlBar.SpinButton.SetSpin(_Spinning, 0.0f);
    }
  }

  /// <summary>
  /// Automatic spin: waits until spinning is allowed and no dialog is open. In one multiview mode
  /// it also waits until this slot or all slots are shown, holding m_Spell meanwhile. After _Delay
  /// seconds it spins.
  /// </summary>
  private IEnumerator SpinDelayRoutine(float _Delay, SlotsSpinType _SpinType)
  {
    if (!this.CanSpin)
      yield return new WaitUntil(() => this.CanSpin);
    yield return new WaitWhile(() => DialogManager.instance.IsAnyDialogActive);
    if (Account.instance.EnableMultiview && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1 && (MultiviewManager.Instance.CurrentSlot != this.Slot && MultiviewManager.Instance.CurrentSlot != MultiviewSlot.ALL))
    {
      this.m_Spell = true;
      yield return new WaitUntil((Func<bool>) (() =>
      {
        if (MultiviewManager.Instance.CurrentSlot != this.Slot)
          return MultiviewManager.Instance.CurrentSlot == MultiviewSlot.ALL;
        return true;
      }));
      this.m_Spell = false;
    }
    yield return new WaitForSeconds(_Delay);
    this.Spin(_SpinType);
  }

  /// <summary>
  /// Assigns colours to the line data when present, or else fills m_LineColors.
  /// </summary>
  private void LoadLinesColors(LineData[] _LineDatas)
  {
    this.LoadExactLinesColors(_LineDatas);
  }

  /// <summary>
  /// Loads the colour set made for exactly _Count lines; logs and returns null when none exists.
  /// </summary>
  private SlotsLinesColors GetColors(int _Count)
  {
    string path = "Lines/LinesColors_" + _Count;
    SlotsLinesColors slotsLinesColors = Resources.Load<SlotsLinesColors>(path);
    if (slotsLinesColors == null)
      Print.LogError(string.Format("[SlotsTypeInfo] There is no '{0}.asset'", path));
    return slotsLinesColors;
  }

  private void LoadExactLinesColors(LineData[] _LineDatas)
  {
    if (_LineDatas == null || _LineDatas.Length == 0)
    {
      // Without line data, colours come from m_LineColors by line index, sized from the grid.
      this.LoadExactLinesColors(SlotsUtils.GetRowCount(), SlotsUtils.GetColumnCount());
    }
    else
    {
      SlotsLinesColors colors = this.GetColors(_LineDatas.Length);
      if (colors == null)
      {
        this.LoadApproximateLinesColors(_LineDatas);
      }
      else
      {
        // Colours are copied onto the line data in order, so GetLineColor finds them through each
        // line's ID.
        for (int index = 0; index < _LineDatas.Length; ++index)
          _LineDatas[index].Color = colors[index];
      }
    }
  }

  private void LoadExactLinesColors(int _ColumnCount, int _RowCount)
  {
    // Count is _ColumnCount raised to the power _RowCount, floored. For example, 3 and 5 give 243
    // and load "Lines/LinesColors_243".
    int _Count = Mathf.FloorToInt(Mathf.Pow((float) _ColumnCount, (float) _RowCount));
    this.m_LineColors = this.GetColors(_Count);
    if (!(this.m_LineColors == null))
      return;
    this.LoadApproximateLinesColors(_Count);
  }

  /// <summary>
  /// Fallback when no exact set exists. It uses the smallest set that has at least as many colours
  /// as there are lines.
  /// </summary>
  private void LoadApproximateLinesColors(LineData[] _LineDatas)
  {
    if (_LineDatas == null || _LineDatas.Length == 0)
    {
      Print.LogError("[SlotsTypeInfo] LinesInfo is null or empty");
    }
    else
    {
      SlotsLinesColors[] colorSets = Resources.LoadAll<SlotsLinesColors>("Lines/");
      if (colorSets != null && colorSets.Length > 0)
      {
        // Sets are sorted by colour count, so the first set that fits is the smallest. For
        // example, 25 lines with sets of 10, 20, 30 and 50 use the set of 30.
        Array.Sort<SlotsLinesColors>(colorSets, (_A, _B) => _A.Length.CompareTo(_B.Length));
        foreach (SlotsLinesColors colors in colorSets)
        {
          if (_LineDatas.Length <= colors.Length)
          {
            for (int index = 0; index < _LineDatas.Length; ++index)
              _LineDatas[index].Color = colors[index];
            return;
          }
        }
      }
      Print.LogError(string.Format("[SlotsTypeInfo] There is no colors for {0} lines.", _LineDatas.Length));
    }
  }

  /// <summary>
  /// Same smallest-fitting search as above, but the chosen set becomes m_LineColors. A count of
  /// zero only logs an error.
  /// </summary>
  private void LoadApproximateLinesColors(int _Count)
  {
    if (_Count == 0)
    {
      Print.LogError("[SlotsTypeInfo] Lines Count is zero");
    }
    else
    {
      SlotsLinesColors[] colorSets = Resources.LoadAll<SlotsLinesColors>("Lines/");
      if (colorSets != null && colorSets.Length > 0)
      {
        Array.Sort<SlotsLinesColors>(colorSets, (_A, _B) => _A.Length.CompareTo(_B.Length));
        foreach (SlotsLinesColors slotsLinesColors in colorSets)
        {
          if (_Count <= slotsLinesColors.Length)
          {
            this.m_LineColors = slotsLinesColors;
            return;
          }
        }
      }
      Print.LogError(string.Format("[SlotsTypeInfo] There is no colors for {0} lines.", _Count));
    }
  }

  /// <summary>
  /// Instant hide is used before reward and bonus windows, so the paytable never stays open
  /// underneath them.
  /// </summary>
  private void HidePaytable(bool _Instant)
  {
    if (!ExtensionUINode.IsNotNULL(this.m_PaytableWindow))
      return;
    if (_Instant)
      this.m_PaytableWindow.Hide(0.0f);
    else
      this.m_PaytableWindow.Hide(0.2f);
  }

  /// <summary>
  /// Each sound helper below does nothing when no sound store was loaded.
  /// </summary>
  private void PlayAmbiance()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayAmbianceSound();
  }

  private void PlayFreeSpinsSound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayFreeSpinsSound();
  }

  private void PlayBonusSound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayBonusSound();
  }

  private void PlayBonusEntrySound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayBonusEntrySound();
  }

  private void PlayOverlayBonusEntrySound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayOverlayBonusEntrySound();
  }

  private void StopBonusEntrySound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.StopBonusEntrySound();
  }

  private void PlayAmbienceSound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayAmbianceSound();
  }

  private void PlayBonusAmbianceSound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayBonusAmbianceSound();
  }

  private void PlayFreeSpinsEntrySound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayFreeSpinsEntrySound();
  }

  private void PlayRewardSound()
  {
    if (this.SlotsSoundStore == null)
      return;
    this.SlotsSoundStore.PlayRewardSound();
  }
}
