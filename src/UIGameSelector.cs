/*
 * A collapsible game picker. Its header shows the current game. Opening it, by tapping, by
 * dragging the thumb or through a one-time tease, grows a clipped panel from MinRect to MaxRect
 * and reveals a scrolling list of game buttons. Picking a button asks Account to change game. A
 * single Phase value from 0 to 1 drives the whole layout through AnimateSelector, AnimateContent
 * and AnimateHeader; ToggleRoutine tweens Phase, while thumb drags set it directly. ProcessState
 * turns the start and end of each movement at phase 0 or 1 into the four states and runs their
 * side effects. The flags m_Toggling, m_Selecting and m_Switching stop overlapping input, and the
 * account's CurrentGameChanged event, subscribed while enabled, drives the switch and the closing
 * animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGameSelector : UINode {
    // ------------------------------------------------------------------------------------------------------------------
    // STATIC -----------------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    public static UIGameSelector Instance { get; private set; }

    // ------------------------------------------------------------------------------------------------------------------
    public static void Instantiate(
        UINode _Group,
        string _ID,
        Rect _Rect,
        float _Count = float.MaxValue,
        float _MinHeight = float.MinValue,
        float _MaxHeight = float.MaxValue
    ) {
        // Works as a singleton: a second call while an instance exists is ignored, so its rect and
        // limits never replace the first ones.
        if (Instance.IsNotNULL()) return;
        Instance = CreateObject<UIGameSelector>(_Group, _ID);
        Instance.Create(_Rect, _Count, _MinHeight, _MaxHeight);
    }

    // ------------------------------------------------------------------------------------------------------------------
    // MANUAL CLOSE LOGIC -----------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private const float SHOWREEL_SPEED = 5f;
    /// <summary>
    /// MANUAL_CLOSE_SPEED has three roles: the list's spring force outside the showreel, the flick
    /// speed in TouchCancel above which drag direction decides open or close, and the margin
    /// subtracted from UICamera.height when capping m_MaxHeight. SHOWREEL_SPEED is the slower
    /// spring force used only while BeginShowreel scrolls.
    /// </summary>
    private const float MANUAL_CLOSE_SPEED = 30f;

    // ------------------------------------------------------------------------------------------------------------------
    private GameID m_GameID = GameID.INVALID;
    /// <summary>
    /// m_State changes only in ProcessState. m_GameID is the game shown by the header and the
    /// active button, and it can differ from Account.instance.CurrentGame until SwitchGame runs.
    /// </summary>
    private GameSelectorState m_State = GameSelectorState.CLOSED;

    /// <summary>
    /// m_Rect is the collapsed header rect (MinRect). m_Count caps how many game rows the open
    /// panel makes room for, and the two heights clamp MaxRect.
    /// </summary>
    private Rect m_Rect;
    private float m_Count;
    private float m_MinHeight;
    private float m_MaxHeight;

    /// <summary>
    /// m_Toggle is the requested end state (true means open) that ToggleRoutine tweens toward.
    /// m_Phase is the current openness, from 0 (collapsed) to 1 (fully open), and is written only
    /// through Phase or Reset.
    /// </summary>
    private bool m_Toggle = false;
    private float m_Phase = 0f;

    /// <summary>
    /// m_Switching spans an Account game-change request from SelectGame. m_Selecting spans
    /// SelectRoutine until ToggleRoutine ends, and m_Toggling spans ToggleRoutine. While
    /// m_Selecting or m_Toggling is set, item taps are dropped; m_Selecting also blocks touches and
    /// Toggle.
    /// </summary>
    private bool m_Switching = false;
    private bool m_Selecting = false;
    private bool m_Toggling = false;

    /// <summary>
    /// Full-screen button behind the panel; tapping it closes the selector, and its alpha follows
    /// Phase up to 0.7.
    /// </summary>
    private UINode m_Overlay;

    /// <summary>
    /// m_Selector clips to its animated height. m_Content under it holds the background and
    /// m_Items, a vertical draggable whose Movable child carries the label and every game button,
    /// keyed by id in m_Games. m_Frame, m_Header and m_Thumb are resized along with m_Selector.
    /// </summary>
    private UINode m_Selector;
    private UINode m_Content;
    private UIDraggable m_Items;
    private UINode m_Frame;
    private RectOffset m_FramePadding;
    private UIGameSelectorHeader m_Header;
    private UIGameSelectorThumb m_Thumb;
    private Dictionary<GameID, UIGameSelectorItemButton> m_Games;

    // ------------------------------------------------------------------------------------------------------------------
    private bool m_Move = false;
    /// <summary>
    /// Drag bookkeeping for the thumb. m_MoveThreshold adds up vertical movement until a drag
    /// starts, m_MoveOffset keeps the grab point relative to the thumb, and m_MoveDelta holds the
    /// last delta for the release decision.
    /// </summary>
    private float m_MoveOffset = 0f;
    private float m_MoveThreshold = 0f;
    private Vector2 m_MoveDelta;

    // ------------------------------------------------------------------------------------------------------------------
    // ROUTINES ---------------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private IEnumerator m_ExpandRoutine;
    /// <summary>
    /// The IEnumerator fields are kept so Toggle can stop a running toggle, phase tween or
    /// header-restore routine by reference. m_ExpandCurrentRoutine is the handle of the current
    /// item's expand tween and is cleared when that tween finishes.
    /// </summary>
    private IEnumerator m_ToggleRoutine;
    private IEnumerator m_NormalRoutine;
    private Coroutine m_ExpandCurrentRoutine;

    // ------------------------------------------------------------------------------------------------------------------
    // EVENTS -----------------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    public event Action<GameID> OnGameChanged;
    /// <summary>
    /// OnGameSelectionStarted fires on entering OPENING. OnGameSelectionEnded fires on entering
    /// CLOSED, and from Reset when it catches up with a changed game. OnGameChanged carries
    /// m_GameID after a switch.
    /// </summary>
    public event Action OnGameSelectionStarted;
    public event Action OnGameSelectionEnded;

    // ------------------------------------------------------------------------------------------------------------------
    private void Create(Rect _Rect, float _Count, float _MinHeight, float _MaxHeight) {
        // The node is created on the camera viewport, not on _Rect; the panel's own parts are
        // children placed inside it.
        base.Create(UICamera.viewPort);

        m_Rect = _Rect;
        m_Count = _Count;
        // The open height is never below the collapsed height, and the panel's bottom stays at
        // least MANUAL_CLOSE_SPEED (30) short of UICamera.height. Example: a camera height of 900
        // and _Rect.y of 100 give a cap of 900 - 100 - 30 = 770.
        m_MinHeight = Mathf.Max(m_Rect.height, _MinHeight);
        m_MaxHeight = Mathf.Min(_MaxHeight, UICamera.height - _Rect.y - MANUAL_CLOSE_SPEED);
        m_GameID = Account.instance.CurrentGame;

        m_State = GameSelectorState.CLOSED;

        // The overlay starts invisible and inactive; SetContentVisible turns it on together with
        // m_Content.
        m_Overlay = UIButton.Create(this, "close", UICamera.ScreenRectOffset.Add(RectInLCS), string.Empty, UIRender.GetStyle("blank_image"), delegate () {
            Toggle(false);
        });
        m_Overlay.Alpha = 0f;
        m_Overlay.gameObject.SetActive(false);

        // Clipping lets m_Selector show only the part of the full-size content that fits its
        // current height.
        m_Selector = Create(this, "selector", MinRect, false);
        m_Selector.EnableAttribute(UIAttributeClipping.ID, true);

        m_Content = Create(m_Selector, "content", new Rect(Vector2.zero, MaxRect.size), false);
        m_Content.gameObject.SetActive(false);
        UIImage.Create(m_Content, "background", m_Content.RectInLCS, UIRender.GetStyle("casino_combobox_select"));

        // The items viewport sits below the header strip, from MinRect.height to MaxRect.height.
        // Its Movable is as tall as all rows, so the list can scroll when MaxRect is clamped
        // shorter than the content.
        m_Items = UIDraggable.Create(m_Content, "items", new Rect(0, MinRect.height, MaxRect.width, MaxRect.height - MinRect.height), Vector2.up, UIDraggable.DraggableBehavior.None);
        m_Items.RecenterSpringForce = MANUAL_CLOSE_SPEED;
        m_Items.Movable.RectInLCS = new Rect(0, 0, MaxRect.width, MaxContentHeight);

        UIText.Create(m_Items.Movable, "label", new Rect(0, 4, MaxRect.width, LabelHeight - 4), Language.Get("GAME_SELECTOR_OTHER_GAMES").ToUpperInvariant(), AppConfig.IS_HD ? UIRender.GetStyle("casino_game_list_select_game_hd") : UIRender.GetStyle("casino_game_list_select_game"));

        // Button texts are hidden on narrow panels: under 270 units wide in HD, under 450
        // otherwise.
        bool hideButtonsText = (AppConfig.IS_HD ? (RectInLCS.width < 270) : (MinRect.width < 450));
        // Tapping the header toggles with no explicit target, which flips m_Toggle.
        m_Header = UIGameSelectorHeader.Create(m_Selector, "header", m_Selector.RectInLCS, m_GameID, hideButtonsText, GamesSideOffsetH, () => Toggle());

        UIStyle frameStyle = (AppConfig.IS_HD) ? UIRender.GetStyle("button_frame_shadow_hd") : UIRender.GetStyle("button_frame_shadow");
        m_FramePadding = frameStyle.Padding;
        // The frame is the selector rect grown by the style's padding; AnimateSelector keeps it in
        // step.
        m_Frame = UIFrame.Create(this, "frame", m_FramePadding.Add(MinRect), frameStyle);

        m_Thumb = UIGameSelectorThumb.Create(this, "thumb", MinRect);
        // The thumb is the drag handle; its touch events set Phase directly instead of using the
        // timed tween.
        m_Thumb.TouchDown += TouchDown;
        m_Thumb.TouchMove += TouchMove;
        m_Thumb.TouchCancel += TouchCancel;

        CreateGames(hideButtonsText);

        // OPENING makes the same call, so each opening starts from the same list position that the
        // showreel later scrolls back from.
        m_Items.MoveToEnd(true);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void CreateGames(bool _HideIcons) {
        m_Games = new Dictionary<GameID, UIGameSelectorItemButton>();

        float gameWidth = MaxRect.width - 2f * GamesSideOffsetH;
        Rect gameRect;

        gameRect = new Rect(
            GamesSideOffsetH,
            LabelHeight,
            gameWidth,
            GameHeight
        );

        // The default game takes the first full-width row, just under the label.
        m_Games[AppConfig.DEFAULT_GAME_ID] = UIGameSelectorItemButton.Create(m_Items.Movable, "game", gameRect, AppConfig.DEFAULT_GAME_ID, this.SelectGame, IsNewGame(AppConfig.DEFAULT_GAME_ID), true, _HideIcons, gameRect, TooltipGame2);

        // Gives one full-width row when the game count is odd and two when it is even, so the
        // remaining games pair into half-width rows (given the default id is in GAMES_ID).
        // Example: 4 games give rowCount 2 and one paired row; 5 games give rowCount 1 and two
        // paired rows.
        int rowCount = 1 + (AppConfig.GAMES_ID.Count - 1) % 2;

        // Fills the full-width rows after the first with the earliest ids in GAMES_ID not yet
        // placed; rowIndex advances only when a game is placed.
        for (int rowIndex = 1, gameIndex = 0; rowIndex < rowCount; ++gameIndex) {
            GameID gameID = AppConfig.GAMES_ID[gameIndex];
            if (m_Games.ContainsKey(gameID)) continue;

            gameRect = new Rect(
                GamesSideOffsetH,
                LabelHeight + GameHeight * rowIndex++,
                gameWidth,
                GameHeight
            );

            m_Games[gameID] = UIGameSelectorItemButton.Create(m_Items.Movable, "game", gameRect, gameID, this.SelectGame, IsNewGame(gameID), true, _HideIcons, gameRect, TooltipGame2);

        }

        bool rightToLeft = Language.IsRTL;

        // Each id not yet placed gets a half-width cell. indexOffset counts only these cells:
        // indexOffset / 2 (integer division) gives the paired row, and its parity, shifted by
        // rowCount, picks the side.
        for (int gameIndex = 0, indexOffset = 0; gameIndex < AppConfig.GAMES_ID.Count; ++gameIndex) {
            GameID gameID = AppConfig.GAMES_ID[gameIndex];
            if (m_Games.ContainsKey(gameID)) continue;

            // Left-to-right with rowCount 2: the first paired game gives 2 % 2 = 0, which is not
            // 1, so it goes left and the next goes right. With rowCount 1, the first paired game
            // lands on the right. Right-to-left flips both cases.
            bool rightSide = ((rowCount + indexOffset) % 2 == (rightToLeft ? 0 : 1));

            float halfGameWidth = gameWidth / 2f;
            // The second rect covers the full row width at the same height and is passed next to
            // the half-width cell rect.
            m_Games[gameID] = UIGameSelectorItemButton.Create(
                m_Items.Movable,
                "game",
                new Rect(
                    rightSide ? (halfGameWidth + GamesSideOffsetH) : GamesSideOffsetH,
                    LabelHeight + (rowCount + indexOffset / 2) * GameHeight,
                    halfGameWidth,
                    GameHeight
                ),
                gameID,
                this.SelectGame,
                IsNewGame(gameID),
                false,
                _HideIcons,
                new Rect(
                    GamesSideOffsetH,
                    LabelHeight + (rowCount + indexOffset / 2) * GameHeight,
                    gameWidth,
                    GameHeight
                ),
                TooltipGame2
            );
            indexOffset++;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void TouchDown(UIEvent _Event) {
        // A press on the thumb stops all running tweens, so the drag starts from the current
        // Phase. Ignored while a selection is finishing.
        if (m_Selecting) return;
        StopAllCoroutines();
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void TouchMove(UIEvent _Event) {
        if (m_Selecting) return;

        Vector2 localPosition = _Event.GetLocalPosition(transform);
        m_MoveDelta = _Event.Delta;

        // A drag starts only after 5 units of vertical movement have been added up. Starting it
        // records the grab offset and calls ProcessState(true), which enters OPENING or CLOSING
        // only if Phase is at 0 or 1.
        if (!m_Move && m_MoveThreshold < 5f) {
            m_MoveThreshold += Mathf.Abs(m_MoveDelta.y);
            if (m_MoveThreshold >= 5f) {
                m_Move = true;
                m_MoveOffset = localPosition.y - m_Thumb.Position;
                m_MoveThreshold = 0f;
                ProcessState(true);
            }
        }

        if (m_Move) {
            // Phase is the finger's distance past the collapsed bottom, divided by the travel from
            // the collapsed to the open bottom; both ends are shifted by the grab offset. Example:
            // MinRect.yMax 100, MaxRect.yMax 500, offset 10 and finger at 210 give 100 / 400 =
            // 0.25.
            float min = MinRect.yMax + m_MoveOffset;
            float max = MaxRect.yMax + m_MoveOffset;
            float val = Mathf.Max(0f, localPosition.y - min);

            Phase = Mathf.Clamp01(val / (max - min));
            return;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void TouchCancel(UIEvent _Event) {
        if (m_Selecting) return;
        if (m_Move) {
            // On release, a fast flick (a last delta over 30 units) opens when moving toward
            // positive y, the opening direction, and closes otherwise. A slow release opens only
            // past phase 0.4. A release with no drag acts as a tap and flips the state.
            Toggle(Mathf.Abs(m_MoveDelta.y) > MANUAL_CLOSE_SPEED ? m_MoveDelta.y > 0f : Phase > .4f);
        } else {
            Toggle();
        }

        // Drag state is cleared only after Toggle has read m_MoveDelta.
        m_Move = false;
        m_MoveDelta = Vector2.zero;
        m_MoveOffset = 0f;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void Reset() {
        // Stopping all coroutines leaves set any flags those coroutines would have cleared, so
        // every flag is reset here as well.
        StopAllCoroutines();

        m_ToggleRoutine = null;
        m_ExpandRoutine = null;
        m_NormalRoutine = null;

        m_ExpandCurrentRoutine = null;

        m_Toggle = false;
        m_Toggling = false;
        m_Selecting = false;
        m_Switching = false;

        // Before Create has run there are no child nodes, so only the flags are reset.
        if (m_Selector.IsNULL()) return;

        m_Phase = 0f;
        AnimateSelector();
        AnimateContent();
        AnimateHeader();

        SetContentVisible(false);

        m_Header.SetAdditionalContentVisible(true);
        m_Header.DefaultIconScale = 1f;
        m_Header.DefaultIconActive = false;
        m_Header.TitleColor = m_Header.DefaultTitleColor;
        m_Header.IconOffset = 0f;
        m_Header.LogoOffset = 0f;
        m_Header.LogoHeight = MinRect.height - m_Header.TitleMinHeight;
        m_Header.TitleHeight = m_Header.TitleMinHeight;
        m_Header.TitleOffset = MinRect.height - m_Header.TitleMinHeight - m_Header.TitlePadding;

        // With Phase now 0, this settles the state to CLOSED and runs the CLOSED side effects,
        // unless the state was already CLOSED.
        ProcessState(false);

        // A game change that arrived while the selector was disabled, or in the middle of an
        // animation, is applied here and reported through both events.
        if (m_GameID != Account.instance.CurrentGame) {
            SwitchGame(Account.instance.CurrentGame);

            if (OnGameChanged != null) {
                OnGameChanged(m_GameID);
            }

            if (OnGameSelectionEnded != null) {
                OnGameSelectionEnded.Invoke();
            }
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    protected override void DoEnable() {
        base.DoEnable();
        // Reset runs before subscribing, so the layout is collapsed and matches the account's
        // current game first.
        Reset();

        Account.instance.CurrentGameChanged += OnCurrentGameChanged;
    }

    // ------------------------------------------------------------------------------------------------------------------
    protected override void DoDisable() {
        base.DoDisable();

        // The handler is detached while disabled; the Reset in DoEnable catches up with any change
        // missed in the meantime.
        Account.instance.CurrentGameChanged -= OnCurrentGameChanged;
    }

    // ------------------------------------------------------------------------------------------------------------------
    public void Tease(float _Delay = -1f) {
        // The tease can play only once per account: the watched flag is set when the tease is
        // scheduled, before the open and close play.
        if (CanTease) {
            Account.instance.CasinoGameSelectWatched = true;
            StartCoroutine(TeaseRoutine(_Delay));
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    public Coroutine Toggle(bool? _Toggle = null, float _Delay = -1f) {
        // Does nothing and returns null while a selection is finishing. Otherwise it stops every
        // toggle-related routine, so the new ToggleRoutine starts from the current Phase.
        if (m_Selecting) return null;

        if (m_ToggleRoutine.IsNotNULL()) {
            StopCoroutine(m_ToggleRoutine);
            m_ToggleRoutine = null;
        }

        if (m_ExpandRoutine.IsNotNULL()) {
            StopCoroutine(m_ExpandRoutine);
            m_ExpandRoutine = null;
        }

        if (m_NormalRoutine.IsNotNULL()) {
            StopCoroutine(m_NormalRoutine);
            m_NormalRoutine = null;
        }

        // A null argument flips the current target; true or false sets it. The click is logged
        // only when the target actually changes, and it is logged as a select during a game
        // switch.
        bool toggle = (_Toggle.HasValue ? _Toggle.Value : !m_Toggle);
        if (toggle ^ m_Toggle) {
            m_Toggle = toggle;
            if (!m_Switching) {
                StatisticManager.LogUIButtonClick("casino_combobox_toggle", new Dictionary<string, object>() { { "toggle", (m_Toggle ? "open" : "closed") } });
            } else {
                StatisticManager.LogUIButtonClick("casino_combobox_select");
            }
        }
        // The routine restarts even when the target is unchanged, which resumes a tween that a
        // touch stopped.
        return StartCoroutine(m_ToggleRoutine = ToggleRoutine(_Delay));
    }

    // ------------------------------------------------------------------------------------------------------------------
    private bool IsNewGame(GameID _GameID) {
        // A game counts as new when remote config lists it and it is not the game currently shown.
        return RemoteConfig.NewGameIDs.Contains(_GameID) && (m_GameID != _GameID);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void OnCurrentGameChanged(GameID _GameID) {
        // Stopped routines can no longer clear m_Selecting or m_Toggling, so in that case Reset
        // clears everything and applies the account's game itself.
        StopAllCoroutines();

        if (m_Selecting || m_Toggling) {
            Reset();
            return;
        }

        SwitchGame(_GameID);

        // If the panel is open, SelectRoutine closes it with a header flash, and OnGameChanged
        // fires when the close ends. If it is closed, the event fires at once.
        if (m_Toggle) {
            StartCoroutine(SelectRoutine());
        } else {
            Toggle(false);
            if (OnGameChanged != null) {
                OnGameChanged(m_GameID);
            }
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private int GetNewEventsCount(GameID _GameID) {
        int newQuests = DailyQuestManager.Instance.GetNewQuestsCount(_GameID);
        // Returns the count of new quests, or the count of incomplete ones when there are no new
        // quests; a zero here makes TooltipGame2 skip the tooltip.
        return (newQuests > 0) ? newQuests : DailyQuestManager.Instance.GetIncompleteQuests(_GameID);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private int GetQuestsCount(GameID _GameID) {
        int newQuests = DailyQuestManager.Instance.GetNewQuestsCount(_GameID);
        // Same rule as GetNewEventsCount; here it decides whether the tooltip gets a quests row
        // and feeds that row's badge.
        return (newQuests > 0) ? newQuests : DailyQuestManager.Instance.GetIncompleteQuests(_GameID);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void SelectGame(GameID _GameID) {
        if (m_Selecting || m_Toggling) return;
        // m_Switching marks the request as a selection, so Toggle logs it differently; both
        // callbacks clear it.
        m_Switching = true;
        Account.instance.TryChangeCurrentGame(_GameID, (_NewGameID) => {
            // The callbacks can arrive after this node is destroyed, so they return early in that
            // case.
            if (this.IsNULL()) return;

            // Closes here only if the shown game already equals the new id.
            if (m_GameID == _NewGameID) {
                Toggle(false);
            }

            if (OnGameChanged != null) {
                OnGameChanged(m_GameID);
            }
            m_Switching = false;
        }, () => {
            if (this.IsNULL()) return;
            // On failure the panel closes and the shown game stays as it was.
            Toggle(false);
            m_Switching = false;
        });
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void SwitchGame(GameID _GameID) {
        if (m_Header.IsNotNULL()) {
            m_Header.GameID = _GameID;
        }

        // Moves the active highlight from the old button to the new one; ids without a button are
        // skipped. m_GameID is updated only after the old button is cleared.
        if (m_Games.ContainsKey(m_GameID)) {
            m_Games[m_GameID].Active = false;
        }

        if (m_Games.ContainsKey(_GameID)) {
            m_Games[_GameID].Active = true;
        }

        m_GameID = _GameID;
        AnimateHeader();
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void TooltipGame2(GameID _GameID, UINode _Badge) {
        // No tooltip is shown during a selection, or when the game has neither new nor incomplete
        // quests.
        if (m_Selecting || GetNewEventsCount(_GameID) == 0) return;

        float height = TooltipTitleHeight;
        if (GetQuestsCount(_GameID) > 0) {
            height += TooltipContentHeight;
        }

        // The tooltip is centred on the pressed button in world space, placed TooltipOffset below
        // that button's centre, with its arrow at the top.
        Vector2 pressedPosition = m_Games[_GameID].RectInWCS.center;

        UITip.Instantiate(new Rect(pressedPosition.x - TooltipWidth / 2f, pressedPosition.y + TooltipOffset, TooltipWidth, height),
            UITip.ArrowAlignment.Top,
        delegate (UINode _Group, Rect _GroupRect) {
            UIText.Create(_Group, "title", new Rect(_GroupRect.x, _GroupRect.y, _GroupRect.width, TooltipTitleHeight), Language.Format("GAME_SELECTOR_NEW_EVENTS", Account.instance.GetTitleByGameID(_GameID)).ToUpperInvariant(), AppConfig.IS_HD ? UIRender.GetStyle("casino_game_tooltip_title_hd") : UIRender.GetStyle("casino_game_tooltip_title"));

            // priority counts the rows CreateTooltipContent adds; starting at 0 puts the quests
            // row right below the title, with no separator.
            int priority = 0;
            CreateTooltipContent(ref priority, _Group, _GroupRect, UIRender.GetStyle("casino_game_tooltip_dailyquests"), Language.Get("DAILY_QUESTS_TITLE").ToUpperInvariant(), delegate {
                // Opening the quests closes the tooltip first, then opens the news feed on daily
                // quests.
                UITip.DestroyInstance();
                MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.DailyQuests);
            }, delegate () {
                return GetQuestsCount(_GameID);
            }, delegate () {
                // The badge is MAJOR when there are new quests, and MINOR when only incomplete
                // ones remain.
                return
                    DailyQuestManager.Instance.GetNewQuestsCount(_GameID) > 0 ?
                    UIBadge.StateType.MAJOR :
                    UIBadge.StateType.MINOR;
            });
        }, _Badge, true, true, UIPriority.Popup);

    }

    // ------------------------------------------------------------------------------------------------------------------
    private void CreateTooltipContent(ref int _Priority, UINode _Group, Rect _Rect, UIStyle _IconStyle, string _Text, Action _Action, Func<int> _GetUnread, Func<UIBadge.StateType> _GetBadgeState) {
        // The is-check fails for a null delegate, so a row is built only when a getter exists and
        // reports unread items.
        if (_GetUnread is Func<int> && _GetUnread() > 0) {
            // Rows stack below the title: row n sits at the title height plus n times the content
            // height. Rows after the first get a separator line.
            UINode node = Create(_Group, "content", new Rect(_Rect.x, _Rect.y + _Priority * TooltipContentHeight + TooltipTitleHeight, _Rect.width, 80f));

            if (_Priority > 0) {
                float separatorX = AppConfig.IS_HD ? 65 : 110;
                UIImage.Create(node, "separator", new Rect(separatorX, 0, _Rect.width - separatorX + 14f, 2f), UIRender.GetStyle("white_pattern")).Color = new Color32(0, 0, 0, 64);
            }

            // The icon keeps its sprite's proportions, scaled to 0.5 in HD and 0.85 otherwise, and
            // is centred vertically in the row.
            UISize iconSize = _IconStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
            float iconScale = (AppConfig.IS_HD ? .5f : .85f);
            float iconX = (AppConfig.IS_HD ? 15 : 30);

            iconSize.width *= iconScale;
            iconSize.height *= iconScale;
            UIImage.Create(node, "icon", new Rect(iconX, (TooltipContentHeight - iconSize.height) / 2f, iconSize.width, iconSize.height), _IconStyle);

            UIText.Create(node, "title", new Rect(iconX, 0, _Rect.width - iconX - TooltipButtonSize.width, TooltipContentHeight), _Text, AppConfig.IS_HD ? UIRender.GetStyle("casino_game_tooltip_description_hd") : UIRender.GetStyle("casino_game_tooltip_description"));

            UIBadge.Create(node, "badge", (AppConfig.IS_HD ? new Vector2(45, 15) : new Vector2(95, 20)), _GetUnread, _GetBadgeState, TextAnchor.MiddleRight);

            UIButton.Create(node, "button", new Rect(_Rect.width - TooltipButtonSize.width, (TooltipContentHeight - TooltipButtonSize.height) / 2f, TooltipButtonSize.width, TooltipButtonSize.height), Language.Get("MENU_BASE_OPENURL_CONFIRM").ToUpperInvariant(), VipManager.instance.VipSkinEnabled ? (AppConfig.IS_HD ? UIRender.GetStyle("casino_game_tooltip_open_hd_vip") : UIRender.GetStyle("casino_game_tooltip_open_vip")) : (AppConfig.IS_HD ? UIRender.GetStyle("casino_game_tooltip_open_hd") : UIRender.GetStyle("casino_game_tooltip_open")), _Action, UIButtonHoverModificator.BelowTextAppearingEffect);

            // Advancing the shared counter places any later row beneath this one.
            _Priority++;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    // TOOLTIP ----------------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private float TooltipWidth => AppConfig.IS_HD ? 450 : 700;
    /// <summary>
    /// Tooltip layout metrics, with HD and non-HD values.
    /// </summary>
    private float TooltipOffset => AppConfig.IS_HD ? 10 : 30;
    private float TooltipTitleHeight => AppConfig.IS_HD ? 30 : 60;
    private float TooltipContentHeight => AppConfig.IS_HD ? 50 : 80;
    // ------------------------------------------------------------------------------------------------------------------
    private UISize TooltipButtonSize => AppConfig.IS_HD ? new UISize(110, 40) : new UISize(160, 60);

    // ------------------------------------------------------------------------------------------------------------------
    // ANIMATION & DATA -------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private float GamesSideOffsetH => AppConfig.IS_HD ? 2f : 5f;
    // ------------------------------------------------------------------------------------------------------------------
    private Rect MinRect => m_Rect;
    /// <summary>
    /// Height of the whole list: the label, one or two full-width rows, the paired rows, plus 3
    /// units. Example: 4 games give 2 + 1 = 3 rows; 5 games give 1 + 2 = 3 rows.
    /// </summary>
    private float MaxContentHeight => LabelHeight + (1 + (AppConfig.GAMES_ID.Count - 1) % 2 + (AppConfig.GAMES_ID.Count - (1 + (AppConfig.GAMES_ID.Count - 1) % 2)) / 2) * GameHeight + 3;
    private Rect MaxRect {
        get {
            Rect rect = m_Rect;
            // With the default m_Count of float.MaxValue, the product overflows to infinity and
            // Min picks the full list height. A smaller count limits the open panel to that many
            // rows before clamping.
            rect.height += Mathf.Min(LabelHeight + GameHeight * m_Count, MaxContentHeight);
            rect.height = Mathf.Clamp(rect.height, m_MinHeight, m_MaxHeight);
            return rect;
        }
    }
    private float LabelHeight => AppConfig.IS_HD ? 20 : 35;
    /// <summary>
    /// A game row is the header height plus 7 units in HD, or 15 otherwise.
    /// </summary>
    private float GameHeight => MinRect.height + (AppConfig.IS_HD ? 7 : 15);

    // ------------------------------------------------------------------------------------------------------------------
    public float Phase {
        get { return m_Phase; }
        private set {
            // Near-equal writes are ignored. The three layout passes run in this order because
            // AnimateContent reads the selector height that AnimateSelector just set, and
            // AnimateHeader reads button rects shifted by m_Items.
            if (Mathf.Approximately(value, m_Phase)) return;
            m_Phase = value;

            if (m_Selector.IsNULL()) return;

            AnimateSelector();
            AnimateContent();
            AnimateHeader();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void BeginShowreel() {
        // Scrolls the list slowly from its current offset back to zero while the header follows
        // the current game row; if the offset is already zero it finishes at once.
        if (m_Items.IsNULL() || m_Items.Movable.IsNULL()) return;

        Vector2 offset = -m_Items.Movable.Offset;
        if (Mathf.Approximately(offset.y, 0f)) {
            FinishShowreel();
            return;
        }

        m_Items.OnUpdate += UpdateShowreel;
        m_Items.OnFinish += FinishShowreel;
        // The spring force is SHOWREEL_SPEED only around the MoveBy call and is set back to
        // MANUAL_CLOSE_SPEED right after it.
        m_Items.RecenterSpringForce = SHOWREEL_SPEED;
        m_Items.MoveBy(offset, false);
        m_Items.RecenterSpringForce = MANUAL_CLOSE_SPEED;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void UpdateShowreel(bool _Instant = false, bool _Scrolled = false) {
        if (m_Items.IsNULL()) return;

        Vector2 gameOffset = GetGameOffset(m_GameID);
        // List input is blocked while the current game row is still above the list's offset, so an
        // early touch can't fight the scroll.
        m_Items.IgnoreEvents = gameOffset.y < m_Items.Offset.y;

        // A press or a scroll by the user ends the showreel; otherwise each update re-runs the
        // content and header layout.
        if (m_Items.Pressed || _Scrolled) {
            FinishShowreel(_Instant);
        } else {
            AnimateContent();
            AnimateHeader();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void FinishShowreel(bool _Instant = false) {
        if (m_Items.IsNULL()) return;

        // Once open and settled, the header drops its extras and the current button shows its own
        // title and icon.
        if (m_State == GameSelectorState.OPENED) {
            SetAdditionalContentVisible(false);
        }

        m_Items.IgnoreEvents = false;
        // Unsubscribing is harmless when not subscribed, which is why this also runs when no
        // showreel was started.
        m_Items.OnUpdate -= UpdateShowreel;
        m_Items.OnFinish -= FinishShowreel;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void SetContentVisible(bool _Value) {
        if (m_Overlay.IsNotNULL()) {
            m_Overlay.gameObject.SetActive(_Value);
        }
        if (m_Content.IsNotNULL()) {
            m_Content.gameObject.SetActive(_Value);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void SetAdditionalContentVisible(bool _Value) {
        // The header extras and the current button's title and icon are shown inversely, so only
        // one of them displays the game.
        if (m_Header.IsNotNULL()) {
            m_Header.SetAdditionalContentVisible(_Value);
        }
        if (m_Games.ContainsKey(m_GameID)) {
            m_Games[m_GameID].HideTitleAndIcon = _Value;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void UpdateGamesBadges() {
        // Refreshed on CLOSED, because IsNewGame depends on which game is shown.
        foreach (KeyValuePair<GameID, UIGameSelectorItemButton> entry in m_Games) {
            entry.Value.NewGame = IsNewGame(entry.Key);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void AnimateSelector() {
        Rect rect = MinRect;

        // The selector height moves from collapsed to open with Phase. The thumb sits 1 unit (HD)
        // or 2 units below its bottom.
        rect.height = Mathf.Lerp(MinRect.height, MaxRect.height, Phase);

        m_Selector.Rect = rect;
        m_Frame.Rect = m_FramePadding.Add(rect);

        m_Thumb.Phase = Phase;
        m_Thumb.Position = rect.yMax + (AppConfig.IS_HD ? 1 : 2);
        m_Overlay.Alpha = Mathf.Lerp(0f, .7f, Phase);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void AnimateContent() {
        Rect selector = m_Selector.Rect;
        Rect items = m_Items.Rect;

        // Bottom-aligns the list with the selector, so the list slides in from above as the panel
        // grows. Example: items height 400 and selector height 160 give y = -240; fully open, y
        // equals MinRect.height, where the list was created.
        items.y = selector.height - items.height;
        m_Items.Rect = items;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void AnimateHeader() {
        // Moves the header between the current game's row and its resting layout, depending on
        // where that row sits.
        Rect gameRect = GetGameRect(m_GameID);

        // While opening or open, the header shows its extras only when the game row's top is above
        // the header's bottom, i.e. when the row lies under the header.
        if (m_State == GameSelectorState.OPENING || m_State == GameSelectorState.OPENED) {
            SetAdditionalContentVisible(gameRect.y < m_Header.Rect.yMax);
        }

        if (m_State == GameSelectorState.CLOSING) {
            SetAdditionalContentVisible(gameRect.y < m_Header.Rect.yMax && !m_Items.IsSpring);
        }

        float prevTitleHeight = m_Header.TitleHeight;

        // t is the row's distance from the top measured in header heights, 0 at the top.
        // Mathf.Lerp clamps t, so any distance past one header height acts as 1. Example: a row at
        // y 60 under a 120-unit header gives t = 0.5.
        float t = Mathf.Max(0f, gameRect.y) / MinRect.height;
        // The icon and title follow the row's centre, but never rise above their centred resting
        // position.
        m_Header.IconOffset = Mathf.Max((MinRect.height - m_Header.IconHeight) / 2f, gameRect.center.y - m_Header.IconHeight / 2f);
        m_Header.BurgerPhase = Phase;

        // A big (full-width) row only grows the title toward its maximum height. A small row
        // shrinks it from maximum toward minimum, and during OPENING it may only shrink.
        if (m_Games[m_GameID].Big) {
            m_Header.TitleHeight = Mathf.Max(m_Header.TitleHeight, Mathf.Lerp(m_Header.TitleMinHeight, m_Header.TitleMaxHeight, t));
        } else {
            float value = Mathf.Lerp(m_Header.TitleMaxHeight, m_Header.TitleMinHeight, t);

            if (m_State == GameSelectorState.OPENING) {
                value = Mathf.Min(m_Header.TitleHeight, value);
            }

            m_Header.TitleHeight = value;
        }

        m_Header.TitleOffset = Mathf.Max(MinRect.height - m_Header.TitleHeight - m_Header.TitlePadding, gameRect.center.y - m_Header.TitleHeight / 2f);

        // While closing, a big row above the list's offset leaves the logo unchanged.
        if (m_State == GameSelectorState.CLOSING) {
            if (gameRect.y < m_Items.Offset.y && m_Games[m_GameID].Big) {
                return;
            }
        }

        // If the title has just grown for a big row, the logo is sized from the minimum-title
        // layout instead.
        prevTitleHeight = (m_Header.TitleHeight > prevTitleHeight && m_Games[m_GameID].Big) ? m_Header.TitleMinHeight : m_Header.TitleHeight;

        m_Header.LogoHeight = Mathf.Lerp(MinRect.height - prevTitleHeight, MinRect.height - m_Header.TitleMinHeight, t);
        m_Header.LogoOffset = Mathf.Lerp(0, m_Header.TitleMinHeight / 2f, t);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private Rect GetGameRect(GameID _GameID) {
        // Adds the list's position and scroll offset to a button rect to get selector-local
        // coordinates; unknown ids give an empty rect.
        if (!m_Games.ContainsKey(_GameID)) return new Rect();

        Rect rect = m_Games[_GameID].Rect;
        rect.y += m_Items.Offset.y + m_Items.Movable.Offset.y;

        return rect;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private Vector2 GetGameOffset(GameID _GameID) {
        if (!m_Games.ContainsKey(_GameID)) return Vector2.zero;

        Vector2 offset = m_Games[_GameID].Offset;
        offset.y += m_Items.Offset.y + m_Items.Movable.Offset.y;

        return offset;
    }

    // ------------------------------------------------------------------------------------------------------------------
    public bool CanTease => AppConfig.GAMES_ID.Count > 1 && !Account.instance.CasinoGameSelectWatched;

    // ------------------------------------------------------------------------------------------------------------------
    // PROCESS DIFFERENT PHASES -----------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private IEnumerator TeaseRoutine(float _Delay) {
        // Before teasing, waits for a logged-in account, no open dialog, and a multiview slot
        // other than ALL.
        yield return new WaitUntil(() => {
            if (Account.instance.Status != AccountStatus.Logged) return false;
            if (DialogManager.instance.IsAnyDialogActive) return false;
            if (MultiviewManager.Instance.CurrentSlot == MultiviewSlot.ALL) return false;
            return true;
        });

        // Opens after _Delay, waits for that toggle to finish, then closes after a further 1.5 s.
        yield return Toggle(true, _Delay);
        yield return Toggle(false, 1.5f);
    }

    // ------------------------------------------------------------------------------------------------------------------
    // PROCESS DIFFERENT PHASES -----------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------------------------
    private IEnumerator SelectRoutine() {
        // Toggle(false) must run before m_Selecting is set, because Toggle ignores calls while
        // selecting.
        Toggle(false);

        m_Selecting = true;

        Color color0 = new Color32(255, 255, 255, 255);
        Color color1 = m_Header.DefaultTitleColor;

        // Over 0.3 s the title fades from white to its default colour while the default icon
        // shrinks to nothing; the icon is then set back to scale 1 and deactivated. ToggleRoutine
        // clears m_Selecting and raises OnGameChanged when the close ends.
        IEnumerator routine = Coroutines.Update(null, (_Time) => {
            m_Header.TitleColor = Color.Lerp(color0, color1, _Time);
            m_Header.DefaultIconScale = (1f - _Time);
        }, null, .3f, -1f);

        yield return StartCoroutine(routine);

        m_Header.DefaultIconScale = 1f;
        m_Header.DefaultIconActive = false;
    }

    // ------------------------------------------------------------------------------------------------------------------
    private IEnumerator ToggleRoutine(float _Delay = -1f) {
        m_Toggling = true;

        if (_Delay > float.Epsilon) {
            yield return new WaitForSeconds(_Delay);
        }

        // Read before ProcessState runs, because that call turns OPENED into CLOSING.
        bool waitForExpand = (m_State == GameSelectorState.OPENED);

        // Only a resting state leads to OPENING or CLOSING; a toggle that interrupts a tween keeps
        // the current in-motion state.
        if (m_State == GameSelectorState.CLOSED || m_State == GameSelectorState.OPENED) {
            ProcessState(true);
        }

        // Before closing from fully open, waits for the current item's collapse tween, plus 0.3 s.
        // If that tween has already ended, the handle is null and the wait lasts one frame.
        if (waitForExpand) {
            yield return m_ExpandCurrentRoutine;
            yield return new WaitForSeconds(.3f);
        }

        float source = Phase;
        float target = (m_Toggle ? 1 : 0);

        // The duration scales with the remaining distance: opening from phase 0.25 takes 0.4 ×
        // 0.75 = 0.3 s, and a full close takes 0.4 s.
        m_ExpandRoutine = Coroutines.Update(null, (_Time) => {
            Phase = EaseFunction.EaseOut.Get(source, target, _Time);
        }, null, .4f * (m_Toggle ? (1f - Phase) : Phase), -1f);

        yield return StartCoroutine(m_ExpandRoutine);

        if (m_Selecting) {
            if (OnGameChanged != null) {
                OnGameChanged(m_GameID);
            }
        }

        m_Toggling = false;
        m_Selecting = false;

        // Settles to OPENED or CLOSED when the tween ended at 1 or at 0.
        if (m_State == GameSelectorState.CLOSING || m_State == GameSelectorState.OPENING) {
            ProcessState(false);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void ExpandCurrentItem(bool _Expand, float _Duration) {
        if (m_ExpandCurrentRoutine.IsNotNULL()) {
            StopCoroutine(m_ExpandCurrentRoutine);
        }

        // The duration scales with the distance as well: collapsing from 0.4 with _Duration 0.3
        // takes 0.12 s.
        float curPhase = m_Games[m_GameID].ExpandPhase;
        float target = (_Expand ? 1f : 0f);

        m_ExpandCurrentRoutine = StartCoroutine(Coroutines.Update(null, (_Phase) => {
            m_Games[m_GameID].ExpandPhase = EaseFunction.EaseOut.Get(curPhase, target, _Phase);
        }, () => {
            m_ExpandCurrentRoutine = null;
        },
        _Duration * Mathf.Abs(curPhase - target), -1f));
    }

    // ------------------------------------------------------------------------------------------------------------------
    private IEnumerator NormalRoutine() {
        // This method is not an iterator, so the start values are read when NormalRoutine is
        // called, not when the coroutine first runs. It eases the header's logo and title back to
        // their resting sizes and offsets.
        float startLogoOffset = m_Header.LogoOffset;
        float startLogoHeight = m_Header.LogoHeight;
        float startTitleOffset = m_Header.TitleOffset;
        float startTitleHeight = m_Header.TitleHeight;

        return Coroutines.Update(null, (_Time) => {
            float easedT = EaseFunction.EaseIn.Get(_Time);
            m_Header.LogoOffset = Mathf.Lerp(startLogoOffset, 0f, easedT);
            m_Header.LogoHeight = Mathf.Lerp(startLogoHeight, MinRect.height - m_Header.TitleMinHeight, easedT);
            m_Header.TitleHeight = Mathf.Lerp(startTitleHeight, m_Header.TitleMinHeight, easedT);
            m_Header.TitleOffset = Mathf.Lerp(startTitleOffset, MinRect.height - m_Header.TitleMinHeight - m_Header.TitlePadding, easedT);
        }, null, .3f, .3f);
    }

    // ------------------------------------------------------------------------------------------------------------------
    private void ProcessState(bool _Begin) {
        GameSelectorState state = m_State;

        // The state changes only when Phase sits at an end. At 0, a begin means OPENING and an end
        // means CLOSED; at 1, a begin means CLOSING and an end means OPENED. Between the ends
        // nothing changes.
        if (Mathf.Approximately(0f, Phase)) {
            state = _Begin ? GameSelectorState.OPENING : GameSelectorState.CLOSED;
        } else if (Mathf.Approximately(1f, Phase)) {
            state = _Begin ? GameSelectorState.CLOSING : GameSelectorState.OPENED;
        }

        // Each state's side effects run once, on entry.
        if (state == m_State) return;

        m_State = state;
        Rect gameRect = GetGameRect(m_GameID);

        switch (m_State) {
            case GameSelectorState.OPENING:
                if (OnGameSelectionStarted != null) {
                    OnGameSelectionStarted();
                }
                // The list jumps to its end and ignores input, so the later showreel scrolls back
                // through every game.
                if (m_Items.IsNotNULL()) {
                    m_Items.MoveToEnd(true);
                    m_Items.IgnoreEvents = true;
                }
                SetContentVisible(true);

                // The current row starts fully expanded, matching the collapsed header.
                m_Games[m_GameID].ExpandPhase = 1f;
                break;
            case GameSelectorState.OPENED:
                // If the current row is not fully inside the list viewport, the showreel scrolls
                // it back into view. Either way, the row then collapses over 0.3 s.
                if (gameRect.yMin < m_Items.Rect.yMin || gameRect.yMax > m_Items.Rect.yMax) {
                    BeginShowreel();
                } else {
                    FinishShowreel();
                }

                ExpandCurrentItem(false, 0.3f);
                break;
            case GameSelectorState.CLOSING:
                FinishShowreel();
                if (m_Items.IsNotNULL()) {
                    // Scrolls just enough to bring the current row fully into view. overlapTop is
                    // positive when the row sits above the viewport, and overlapBottom is negative
                    // when it sits below. Example: viewport top 100 and row top 60 give a move of
                    // +40.
                    float overlapTop = Mathf.Max(0, m_Items.Rect.yMin - gameRect.yMin);
                    float overlapBottom = Mathf.Min(0f, m_Items.Rect.yMax - gameRect.yMax);
                    m_Items.MoveBy(new Vector2(0, overlapTop + overlapBottom), m_Toggling);
                }

                AnimateHeader();
                ExpandCurrentItem(true, 0.3f);
                break;
            case GameSelectorState.CLOSED:
                if (OnGameSelectionEnded != null) {
                    OnGameSelectionEnded();
                }
                SetContentVisible(false);
                SetAdditionalContentVisible(true);
                UpdateGamesBadges();
                // Stored so that a new Toggle can stop the header restore.
                StartCoroutine(m_NormalRoutine = NormalRoutine());
                break;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------
    private enum GameSelectorState {
        /// <summary>
        /// OPENING and CLOSING are the moving states, entered when a movement begins at phase 0 or
        /// 1; CLOSED and OPENED are the resting states, reached when a movement ends there.
        /// </summary>
        CLOSED,
        CLOSING,
        OPENED,
        OPENING,
    }
}
