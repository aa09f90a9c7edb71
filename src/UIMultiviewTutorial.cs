/*
 * Runs a full-screen overlay tutorial that guides the user, one prompt at a time, through enabling
 * multiview in settings, unlocking or entering the multiview layout, picking the table and
 * tournament slots, and finishing. Create builds the node, and CreateView either shows an intro
 * dialog or, when a step id is already recorded, starts BeginTutorialCoroutine straight away. That
 * coroutine pulls TutorialStepData objects lazily from the StepsRoutine iterator, which can also
 * yield null to wait a frame; each step supplies a tap point for the hand, a balloon rect, text
 * and a predicate that stays true while the step is still pending. OnProcessEvent swallows touches
 * over the overlay except the one the current step's predicate accepts. The static m_CurrentStepId
 * records how far the user got, so Restore can rebuild the tutorial and skip finished steps, and
 * KillTutorial clears it unless told to keep it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIMultiviewTutorial : UINode
{
    /// <summary>
    /// Declaration order matters: BeginTutorialCoroutine compares ids with "&lt;=" to skip steps on
    /// resume, so new steps must be inserted in the order they run.
    /// </summary>
    private enum StepId
    {
        NONE = 0,
        OPEN_SETTINGS,
        TOGGLE_ON,
        CLOSE_SETTINGS,
        UNLOCK,
        GOTO_MULTIVIEW,
        GOTO_TABLES,
        GOTOMULTI_DOUBLE,
        GOTO_TOURS,
        FINISH
    }

    /// <summary>
    /// One tutorial prompt, built by StepsRoutine and consumed by BeginTutorialCoroutine and
    /// OnProcessEvent while it is m_CurrentStepData.
    /// </summary>
    private class TutorialStepData
    {
        public string Text;
        /// <summary>
        /// Evaluated on demand rather than stored, because the targeted buttons and slots may move,
        /// appear or vanish while the step is shown.
        /// </summary>
        public System.Func<Vector2> TapCrdResolver;
        /// <summary>
        /// When true, OnProcessEvent lets only TwoFingerTap events through to the UI below;
        /// otherwise only TouchDown events pass.
        /// </summary>
        public bool TwoFinger;
        /// <summary>
        /// Returns true while the step is still pending and the given point is an acceptable tap;
        /// the coroutine waits while it holds, and a false result at step start ends the whole
        /// tutorial.
        /// </summary>
        public TutorialStepPossibilityHandler StepPossibilityResolver;
        public System.Func<Rect> BaloonRectResolver;

        public StepId StepId;
        /// <summary>
        /// Begin runs at the end of InitStep and End runs after the step completes or when the node
        /// is destroyed mid-step; the GOTO steps use the pair to subscribe to and unsubscribe from
        /// OnMultiviewChanged.
        /// </summary>
        public System.Action Begin;
        public System.Action End;

        public Rect GetRectForBaloon()
        {
            // With no resolver this yields an empty Rect.
            return BaloonRectResolver != null ? BaloonRectResolver() : new Rect();
        }

        public Vector2 GetTapCard()
        {
            // With no resolver this yields (0,0), which is the top-left corner rather than an
            // off-screen point like OutPos.
            return TapCrdResolver != null ? TapCrdResolver() : Vector2.zero;
        }
    }

    /// <summary>
    /// Used for StepPossibilityResolver; the argument is a screen point, either the step's own tap
    /// point or the position of an incoming touch.
    /// </summary>
    private delegate bool TutorialStepPossibilityHandler(Vector2 _Crd);

    /// <summary>
    /// Assigned in DoAwake; KillTutorial reaches the live overlay only through this reference.
    /// </summary>
    private static UIMultiviewTutorial m_Instance;

    /// <summary>
    /// Non-null only while a step is active; BeginTutorialCoroutine clears it before calling the
    /// step's End, so DoDestroy cannot run End a second time for a finished step.
    /// </summary>
    private TutorialStepData m_CurrentStepData;

    private UIHand m_Hand;
    private GUIPokerTutorialBalloon m_Balloon;



    /// <summary>
    /// Balloon size and screen-edge margin shared by the four corner rect properties below.
    /// </summary>
    private const int SLOT_HEIGHT = 300;
    private const int SLOT_WIDTH = 400;
    private const int SLOT_PADDING = 10;

    public static UIMultiviewTutorial Create()
    {
        UIMultiviewTutorial _Tutorial = UITools.CreateObject<UIMultiviewTutorial>(null, "multiview_tutorial");
        _Tutorial.CreateView();
        return _Tutorial;
    }


    /// <summary>
    /// Passing false clears the recorded step so Restore will not bring the tutorial back; passing
    /// true keeps it so a later Restore resumes after that step.
    /// </summary>
    public static void KillTutorial(bool _SaveState)
    {
        if (ExtensionUINode.IsNotNULL(m_Instance))
        {
            if (!_SaveState)
            {
                CurrentStepId = StepId.NONE;
            }

            m_Instance.Remove();
        }
    }


    public override UIEventType SupportEvents
    {
        get
        {
            // Subscribes to every event type so the overlay sees all input and can decide which
            // touches to block.
            return base.SupportEvents | UIEventType.All;
        }
    }




    private static string TutorialStepKey
    {
        get
        {
            return string.Format("TUTORIAL_STEP_{0}", Account.instance == null ? string.Empty : Account.instance.ID.ToString());
        }
    }

    /// <summary>
    /// Static, so progress survives destruction of the node; it is written in InitStep and cleared
    /// by KillTutorial(false) and Reset.
    /// </summary>
    private static StepId m_CurrentStepId = StepId.NONE;
    private static StepId CurrentStepId
    {
        get
        {
            return m_CurrentStepId;
        }
        set
        {
            m_CurrentStepId = value;
        }
    }


    /// <summary>
    /// Example on a 1920x1080 camera: x = 10, y = 1080 - 300 - 10 = 770, giving a 400x300 box in
    /// the lower-left corner.
    /// </summary>
    private Rect BottomLeftBaloonRect
    {
        get
        {
            float _Padding = SLOT_PADDING;
            float _Height = SLOT_HEIGHT;
            return new Rect(_Padding, UICamera.height - _Height - _Padding, SLOT_WIDTH, _Height);
        }
    }


    private Rect BottomRightBaloonRect
    {
        get
        {
            float _Padding = SLOT_PADDING;
            float _Height = SLOT_HEIGHT;
            float _Width = SLOT_WIDTH;
            // With a 1920x1080 camera: x = 1920 - 400 - 10 = 1510, y = 770.
            return new Rect(UICamera.width - _Width - _Padding, UICamera.height - _Height - _Padding, _Width, _Height);
        }
    }

    private Rect TopRightBaloonRect
    {
        get
        {
            float _Padding = SLOT_PADDING;
            float _Height = SLOT_HEIGHT;
            float _Width = SLOT_WIDTH;
            // With a 1920-wide camera: x = 1510, y = 10.
            return new Rect(UICamera.width - _Width - _Padding, _Padding, _Width, _Height);
        }
    }

    private Rect TopLeftBoloonRect
    {
        get
        {
            float _Padding = SLOT_PADDING;
            float _Height = SLOT_HEIGHT;
            float _Width = SLOT_WIDTH;
            return new Rect(_Padding, _Padding, _Width, _Height);
        }
    }

    private Vector2 OutPos
    {
        get
        {
            // A point 100 units past the bottom-right corner of the screen; resolvers return it
            // when their target is missing, so the hand points off-screen.
            return new Vector2(UICamera.width + 100f, UICamera.height + 100f);
        }
    }




    protected override void DoAwake()
    {
        base.DoAwake();

        // Registers with the MultiviewTutorial priority and is kept across scene loads, so the
        // overlay stays above the views while they change.
        m_Instance = this;
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.MultiviewTutorial);
    
        GameObject.DontDestroyOnLoad(this);

        // Cleared so no control keeps the hot state from before the overlay appeared.
        UIRender.HotControl = 0;
    }





    /// <summary>
    /// Undoes DoAwake's registration, stops any balloon tween so UpdateBalloonRect is no longer
    /// called, and runs the active step's End so its event subscription is removed.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
        UIRender.HotControl = 0;

        iTween.Stop(gameObject);

        if (m_CurrentStepData != null && m_CurrentStepData.End != null)
        {
            m_CurrentStepData.End();
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Guards against events arriving after the Unity object has been destroyed.
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // Hit-test passes go straight to the base class and are never consumed here.
        if (_Event.IsCheck)
        {
            base.OnProcessEvent(_Event);
            return;
        }

        // Escape quits the tutorial and clears progress, so it will not be restored.
        if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
        {
            KillTutorial(false);
            UseEvent(_Event);
            return;
        }

        // TouchUp is never consumed, and while no step is active, during the intro or between
        // steps, nothing is consumed at all.
        bool _CanUseEvent = _Event.Type != UIEventType.TouchUp && m_CurrentStepData != null;

        if (m_CurrentStepData != null)
        {
            // A single-finger step lets a TouchDown through only where its predicate accepts the
            // touch position, which for most steps is a hit test on the highlighted control.
            if (_Event.Type == UIEventType.TouchDown && !m_CurrentStepData.TwoFinger && m_CurrentStepData.StepPossibilityResolver(_Event.Position))
            {
                _CanUseEvent = false;
            }

            // Two-finger steps let only a TwoFingerTap through; single touches on them stay
            // blocked.
            if (_Event.Type == UIEventType.TwoFingerTap && m_CurrentStepData.TwoFinger && m_CurrentStepData.StepPossibilityResolver(_Event.Position))
            {
                _CanUseEvent = false;
            }
        }

        if (_CanUseEvent)
        {
            Vector2 _PosLCS = _Event.GetLocalPosition(transform);

            // A blocked event is consumed only inside this node's rect, and taking HotControl
            // keeps controls underneath from reacting to it.
            if (RectInLCS.Contains(_PosLCS))
            {
                UIRender.HotControl = UniqueID;
                UseEvent(_Event);
            }
        }

        base.OnProcessEvent(_Event);
    }

    /// <summary>
    /// Re-creates the overlay only when a step id is recorded, and CreateView then skips the intro
    /// and resumes.
    /// </summary>
    public static void Restore()
    {
        if (TutorialInProgress())
        {
            Create();
        }
    }

    public static bool TutorialInProgress()
    {
        return CurrentStepId != StepId.NONE;
    }

    private void Reset()
    {
        CurrentStepId = StepId.NONE;
    }




    private void CreateView()
    {
        // Sized to the full viewport so RectInLCS in OnProcessEvent covers the whole screen.
        this.Create(UICamera.viewPort);

        if (CurrentStepId == StepId.NONE)
        {
            CreateIntro();
        }
        else
        {
            StartCoroutine(BeginTutorialCoroutine());
        }
    }

    private void CreateIntro()
    {
        // Centered on the screen; on a 1920x1080 camera the box starts at x = 0.5 * (1920 - 765) =
        // 577.5, y = 0.5 * (1080 - 485) = 297.5.
        UISize _IntroSize = AppConfig.IS_HD ? new UISize(765F, 485F) : new UISize(765F, 485F);
        Rect _IntroRect = new Rect(0.5f * (UICamera.width - _IntroSize.width), 0.5f * (UICamera.height - _IntroSize.height), _IntroSize.width, _IntroSize.height);

        UIDialogModal _Dialog = null;
        bool _GotoTutorial = false;

        // Given to both the dialog and the window frame as their cancel action; only when the
        // intro balloon's callback has set _GotoTutorial does it start the step sequence,
        // otherwise it removes the dialog and this overlay.
        System.Action _Cancel = delegate ()
        {
            if (!_GotoTutorial)
            {
                _Dialog.Remove(false);
                Remove(-1F);
            }
            else
            {
                StartCoroutine(BeginTutorialCoroutine());
            }
        };

        _Dialog = UIDialogModal.Instantiate("intro_dialog", null, _IntroRect, delegate (Rect _Rect)
        {
            return UIWindowFrame.Create(this, "window", _IntroRect, delegate (UINode _Node, Rect _WindowRect)
            {
                UIStyle _WindowFrameStyle = UIUtils.GetWindowFrameStyle(_Cancel != null);


                Rect _InnerFrame = _WindowRect;
                // The inner frame stops short of the outer frame's bottom border;
                // CreateInnerFrame's callback replaces _InnerRect with the usable area inside it.
                _InnerFrame.height -= _WindowFrameStyle.Border.bottom;
                Rect _InnerRect = _WindowRect;

                UIUtils.CreateInnerFrame(_Node, _InnerFrame, delegate (Rect _FrameRect)
                {
                    _InnerRect = _FrameRect;
                }, false);


                UIStyle _GirlImageStyle = UIRender.GetStyle("tutorial_girl");
                UISize _GirlImageSize = _GirlImageStyle.GetSpriteSize(UIStyleStateType.Normal);
                float _GirlPadding = 10f;
                float _ImageBtm = 70f;
                // Places the girl against the inner rect's right and bottom edges, 10 units past
                // the right edge and 70 below the bottom, then raised by 34 units on the next
                // line; for a 745x400 inner area and a 300x400 sprite, x = 745 - 300 + 10 = 455
                // and y = 400 - 400 + 70 - 34 = 36.
                Rect _GirlRect = new Rect(_InnerRect.width - _GirlImageSize.width + _GirlPadding, _InnerRect.height - _GirlImageSize.height + _ImageBtm, _GirlImageSize.width, _GirlImageSize.height);

                _GirlRect.y -= 34f;
                UIImage.Create(_Node, "tutogirl", _GirlRect, _GirlImageStyle);
                // This balloon's callback marks that the user chose to continue and removes the
                // dialog.
                GUIPokerTutorialBalloon _IntroText = GUIPokerTutorialBalloon.Instantiate(_Node, null, delegate ()
                {
                    _GotoTutorial = true;

                    if (ExtensionUINode.IsNotNULL(_Dialog))
                    {
                        _Dialog.Remove();
                    }
                }, false, true);
                _IntroText.SetBackButtonState(false);

                float _XOffset = _InnerRect.x + 10f;
                // The balloon starts 10 units in from the inner edge, sits 30% of its height above
                // the girl's top, and ends at the girl's center less the sprite's left padding;
                // with the girl at x 455, width 300, padding 20 and inner x 0 the width is 605 -
                // 20 - 10 = 575.
                Rect _BalloonRect = new Rect(
                    _XOffset,
                    _GirlRect.y - 0.3f * _IntroText.Rect.height,
                    _GirlRect.center.x - _GirlImageStyle.Padding.left - _XOffset,
                    _IntroText.Rect.height);
                _IntroText.Rect = _BalloonRect;
                _IntroText.SetTipText(Language.Format("MULTI_TUTORIAL_INTRO_NAME", Language.Get(AppConfig.TUTORIAL_NAME)));

                return _WindowRect;
            }, _Cancel);

        }, UIDialogModal.PropertyFlag.Recenter | UIDialogModal.PropertyFlag.IsModal, _Cancel, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden);
    }

    private IEnumerator BeginTutorialCoroutine()
    {
        // Dark backdrop that ignores events, so all input filtering is done by OnProcessEvent.
        UIBlackScreen _BlackScreen = UIBlackScreen.Create(this, "background_tutorial", UICamera.ScreenRect);
        _BlackScreen.IgnoreEvents = true;


        // Captured once before any step runs, because InitStep overwrites CurrentStepId as the
        // steps advance.
        StepId _RestoredStepId = CurrentStepId;

        // The balloon's done callback ends the tutorial; it fires from the Next button that the
        // FINISH step makes visible.
        m_Balloon = GUIPokerTutorialBalloon.Instantiate(this, null, OnDoneButtonPRessed);
        m_Hand = UIHand.Create(this, "the_hand");

        m_Balloon.SetBackButtonVisibility(false);
        m_Balloon.SetNextButtonVisibility(false);
        m_Balloon.Rect = BottomLeftBaloonRect;

        // StepsRoutine runs lazily, so its waits and its checks on account and UI state happen
        // only when the previous step has finished.
        foreach (TutorialStepData _Step in StepsRoutine())
        {
            // A null item is a one-frame wait requested by StepsRoutine.
            if (_Step == null)
            {
                yield return null;
                continue;
            }

            //in restorer mode go to stepp that was stopped last session
            if (_Step.StepId <= _RestoredStepId)
            {
                // Any step whose id is not greater than the recorded one is skipped, so resuming
                // starts after the recorded step; on a fresh start the recorded id is NONE (0) and
                // nothing is skipped.
                continue;
            }

            InitStep(_Step);

            // If the step's target is not reachable when it starts, the remaining steps are
            // abandoned and the tutorial ends.
            if (!_Step.StepPossibilityResolver(_Step.GetTapCard()))
            {
                break;
            }


            // The predicate is polled once per frame at the step's tap point; the step ends the
            // first frame it returns false.
            while (_Step.StepPossibilityResolver(_Step.GetTapCard()))
            {
                yield return null;
            }

            m_CurrentStepData = null;

            if (_Step.End != null)
            {
                _Step.End();
            }
        }

        // Reached when the steps run out, end early or a step cannot start; progress is cleared
        // either way.
        KillTutorial(false);
    }





    private void InitStep(TutorialStepData _Step)
    {
        m_CurrentStepData = _Step;
        // Recorded before Begin runs, so a restore after this point resumes after this step.
        CurrentStepId = _Step.StepId;

        // GetTapCard is evaluated once here; the hand keeps this point even if the target later
        // moves, unless a predicate re-aims it as FINISH does.
        m_Hand.ShowAnnoyingTap(m_CurrentStepData.GetTapCard(), m_CurrentStepData.TwoFinger);
        AnimateBallon(m_CurrentStepData.GetRectForBaloon());
        m_Balloon.SetTipText(m_CurrentStepData.Text);


        if (m_CurrentStepData.Begin != null)
        {
            m_CurrentStepData.Begin();
        }
    }

    private bool TrueResolver(Vector2 _Crd)
    {
        return true;
    }

    private bool SwitchMultiviewToggleAvaible()
    {
        // The toggle counts as available only if it exists and passes Check at its own center
        // point.
        return ExtensionUINode.IsNotNULL(UISettingsGeneral.MultiviewToggle) && UISettingsGeneral.MultiviewToggle.Check(UISettingsGeneral.MultiviewToggle.RectInWCS.center);
    }






    /// <summary>
    /// Yields the steps in StepId order, each built just before it is needed, and yields null for
    /// single-frame waits; code between yields runs only when BeginTutorialCoroutine asks for the
    /// next item.
    /// </summary>
    private IEnumerable<TutorialStepData> StepsRoutine()
    {
        #region OPEN_SETTINGS
        // Skipped when multiview is already enabled for the account or the toggle is already
        // reachable.
        if (!Account.instance.EnableMultiview && !SwitchMultiviewToggleAvaible())
        {
            TutorialStepData _Step = new TutorialStepData();
            {
                // The button is looked up once, when this step is built; if it is not found, the
                // predicate returns false at once and the tutorial ends.
                UIButton _SettingsButton = null;

                //settings button is located in another menu main for table view
                if (AppConfig.IS_HD)
                {
                    if (ExtensionUINode.IsNotNULL(MenuBarHD.Instance))
                    {
                        _SettingsButton = MenuBarHD.Instance.SettingsButton;
                    }
                }
                else
                {
                    MenuMain _Menu = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.TOP_LEFT) as MenuMain;
                    if (ExtensionUINode.IsNotNULL(_Menu))
                    {
                        _SettingsButton = _Menu.SettingsButton;
                    }
                }

                _Step.BaloonRectResolver = () => BottomLeftBaloonRect;
                _Step.TapCrdResolver = delegate ()
                {
                    return ExtensionUINode.IsNotNULL(_SettingsButton) ? _SettingsButton.RectInWCS.center : OutPos;
                };
                _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_GOTO_SETTINGS");
                _Step.TwoFinger = false;

                _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (ExtensionUINode.IsNULL(_SettingsButton))
                    {
                        return false;
                    }

                    // Once the settings toggle is reachable the settings screen is considered open
                    // and the step completes.
                    if (SwitchMultiviewToggleAvaible())
                    {
                        return false;
                    }

                    return _SettingsButton.Check(_Crd);
                };
                _Step.StepId = StepId.OPEN_SETTINGS;
            }

            yield return _Step;
        }
#endregion


#region TOGGLE_ON
        TutorialStepData _CloseSettingsStep = new TutorialStepData();
        {
            TutorialStepData _Step = new TutorialStepData();
            _Step.BaloonRectResolver = () => BottomLeftBaloonRect;
            _Step.TapCrdResolver = delegate ()
            {
                return ExtensionUINode.IsNotNULL(UISettingsGeneral.MultiviewToggle) ? UISettingsGeneral.MultiviewToggle.RectInWCS.center : OutPos;
            };
            _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_TOGGLE_ON");
            _Step.TwoFinger = false;
            _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
            {
                if (!ExtensionUINode.IsNotNULL(UISettingsGeneral.MultiviewToggle))
                {
                    return false;
                }

                return UISettingsGeneral.MultiviewToggle.Check(_Crd);
            };
            _Step.StepId = StepId.TOGGLE_ON;
            // The step is built either way but yielded only while multiview is still disabled for
            // the account.
            if (!Account.instance.EnableMultiview)
            {
                yield return _Step;
            }

            _CloseSettingsStep = new TutorialStepData();
            {
                _CloseSettingsStep.BaloonRectResolver = () => BottomLeftBaloonRect;
                _CloseSettingsStep.TapCrdResolver = delegate ()
                {
                    return ExtensionUINode.IsNotNULL(UISettingsHelp.MenuCloseButton) ? UISettingsHelp.MenuCloseButton.RectInWCS.center : OutPos;
                };
                _CloseSettingsStep.Text = Language.Get("MULTI_TUTORIAL_STEP_CLOSE_SETTINGS");
                _CloseSettingsStep.TwoFinger = false;

                _CloseSettingsStep.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (!ExtensionUINode.IsNotNULL(UISettingsHelp.MenuCloseButton))
                    {
                        return false;
                    }

                    return UISettingsHelp.MenuCloseButton.Check(_Crd);
                };
                _CloseSettingsStep.StepId = StepId.CLOSE_SETTINGS;
            }

            // Yielded only if the settings close button exists at the moment this code runs;
            // otherwise the step is skipped.
            if (ExtensionUINode.IsNotNULL(UISettingsHelp.MenuCloseButton))
            {
                yield return _CloseSettingsStep;
            }
        }
        #endregion


        //wait until the multiview button or the unlock button is available
        m_Hand.gameObject.SetActive(false);

        // Captured once: whether the manager is locked picks the UNLOCK branch or the
        // multiview-button branch below.
        bool _Locked = ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && MultiviewManager.Instance.Locked;

        MenuMain _MainTopLeft = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.TOP_LEFT) as MenuMain;

        float _Start = Time.time;
        float _Wait = 2F;

        // Waits at most 2 seconds for the relevant button to pass Check at its center; the loop
        // also stops as soon as that button no longer exists.
        if (_Locked)
        {
            while (ExtensionUINode.IsNotNULL(MultiviewManager.Instance.LockButton) && ExtensionUINode.IsNotNULL(MultiviewManager.Instance.LockButton.Toggle))
            {
                bool _Present = MultiviewManager.Instance.LockButton.Toggle.Check(MultiviewManager.Instance.LockButton.Toggle.RectInWCS.center);
                if (_Present || Time.time - _Start >= _Wait)
                {
                    break;
                }

                yield return null;
            }
        }
        else
        {
            while (ExtensionUINode.IsNotNULL(_MainTopLeft) && ExtensionUINode.IsNotNULL(_MainTopLeft.MultiviewButton))
            {
                bool _Present = _MainTopLeft.MultiviewButton.Check(_MainTopLeft.MultiviewButton.RectInWCS.center);
                if (_Present || Time.time - _Start >= _Wait)
                {
                    break;
                }

                yield return null;
            }
        }

        m_Hand.gameObject.SetActive(true);


        bool _needToWaitSlash = ExtensionUINode.IsNotNULL(UISplash.Instance);
        System.Action onSplashRemoved = null;
        // The handler unsubscribes itself and releases the wait loop below; the flag is a captured
        // local shared with the loop.
        onSplashRemoved = () =>
        {
            if (ExtensionUINode.IsNotNULL(UISplash.Instance))
            {
                UISplash.OnSplashRemoved -= onSplashRemoved;
            }

            _needToWaitSlash = false;
        };

        // Steps that follow are not shown until the splash screen has been removed.
        if (_needToWaitSlash)
        {
            UISplash.OnSplashRemoved += onSplashRemoved;

            while (_needToWaitSlash)
            {
                yield return null;
            }
        }


        if (_Locked)
        {
            TutorialStepData _Step = new TutorialStepData();
            {
                _Step.BaloonRectResolver = () => BottomLeftBaloonRect;

                _Step.TapCrdResolver = delegate ()
                {
                    return ExtensionUINode.IsNotNULL(MultiviewManager.Instance.LockButton) ? MultiviewManager.Instance.LockButton.Toggle.RectInWCS.center : OutPos;
                };
                _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_UNLOCK_BUTTON");
                _Step.TwoFinger = false;

                _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (ExtensionUINode.IsNULL(MultiviewManager.Instance.LockButton) || ExtensionUINode.IsNULL(MultiviewManager.Instance.LockButton.Toggle))
                    {
                        return false;
                    }

                    // The step counts as complete once the manager is unlocked.
                    if (!MultiviewManager.Instance.Locked)
                    {
                        return false;
                    }

                    //settings are still open
                    if (ExtensionUINode.IsNotNULL(UISettingsHelp.MenuCloseButton))
                    {
                        // While the settings close button still passes Check at its center, the
                        // predicate returns false: at step start that ends the tutorial, and
                        // during the step it counts as completion.
                        if (UISettingsHelp.MenuCloseButton.Check(UISettingsHelp.MenuCloseButton.RectInWCS.center))
                        {
                            return false;
                        }
                    }

                    return MultiviewManager.Instance.LockButton.Toggle.Check(_Crd);
                };
                _Step.StepId = StepId.UNLOCK;
            }

            if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance.LockButton))
            {
                yield return _Step;
            }
        }
        else if (MultiviewManager.Instance.CurrentSlot != MultiviewSlot.TOP_LEFT)
        {
            MenuMain _MultiviewMenu = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.TOP_LEFT) as MenuMain;
            bool _Step2Done = false;

            // Any OnMultiviewChanged notification, whatever the slot, marks this step as done.
            System.Action<MultiviewSlot> onMultiviewChagnedDelegate = delegate (MultiviewSlot _Slot)
            {
                _Step2Done = true;
            };
            {
                TutorialStepData _Step = new TutorialStepData();
                {
                    _Step.BaloonRectResolver = () => BottomLeftBaloonRect;
                    _Step.TapCrdResolver = delegate ()
                    {
                        return ExtensionUINode.IsNotNULL(_MultiviewMenu) && ExtensionUINode.IsNotNULL(_MultiviewMenu.MultiviewButton) ?  _MultiviewMenu.MultiviewButton.RectInWCS.center : OutPos;
                    };
                    _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_GOTO_MULTIVIEW");
                    _Step.TwoFinger = false;

                    _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                    {
                        //already click
                        if (_Step2Done)
                        {
                            return false;
                        }

                        if (ExtensionUINode.IsNULL(_MultiviewMenu) || ExtensionUINode.IsNULL(_MultiviewMenu.MultiviewButton))
                        {
                            return false;
                        }

                        //still locked
                        if (MultiviewManager.Instance.Locked)
                        {
                            return false;
                        }

                        //settings are still open
                        if (ExtensionUINode.IsNotNULL(UISettingsHelp.MenuCloseButton))
                        {
                            if (UISettingsHelp.MenuCloseButton.Check(UISettingsHelp.MenuCloseButton.RectInWCS.center))
                            {
                                return false;
                            }
                        }

                        return _MultiviewMenu.MultiviewButton.Check(_Crd);
                    };
                    _Step.StepId = StepId.GOTO_MULTIVIEW;
                    _Step.Begin = delegate ()
                    {
                        if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && ExtensionUINode.IsNotNULL(MultiviewManager.Instance))
                        {
                            MultiviewManager.Instance.OnMultiviewChanged += onMultiviewChagnedDelegate;
                        }
                    };
                    _Step.End = delegate ()
                    {
                        if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && ExtensionUINode.IsNotNULL(MultiviewManager.Instance))
                        {
                            MultiviewManager.Instance.OnMultiviewChanged -= onMultiviewChagnedDelegate;
                        }
                    };
                }

                yield return _Step;
            }
        }
        else
        {
            float _SwitchStepTimeout = Time.time;
            while (Time.time - _SwitchStepTimeout < 0.5f)
            {
                yield return null;
            }
        }
        

        // Later steps aim the hand at slot centers, so they wait until any slot switch has
        // finished.
        while (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && MultiviewManager.Instance.IsSwitching)
        {
            yield return null;
        }

        // HD layouts use the bottom-right slot for tables, other layouts the bottom-left.
        MultiviewSlot _TableSlot = AppConfig.IS_HD ? MultiviewSlot.BOTTOM_RIGHT : MultiviewSlot.BOTTOM_LEFT;


        #region GOTO_TABLES
        {
            // Captured once so the predicate can tell whether the balloon tween has reached its
            // target.
            Rect _TableBaloonRect = BottomLeftBaloonRect;

            TutorialStepData _Step = new TutorialStepData();
            {
                _Step.BaloonRectResolver = () => _TableBaloonRect;
                _Step.TapCrdResolver = delegate ()
                {
                    return MultiviewManager.Instance.SlotCenter(_TableSlot);
                };
                _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_GOTO_TABLES");
                _Step.TwoFinger = false;

                _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (ExtensionUINode.IsNULL(MultiviewManager.Instance))
                    {
                        return false;
                    }

                    // During a switch, and while the balloon is still moving, the step reports
                    // pending without running a hit test.
                    if (MultiviewManager.Instance.IsSwitching)
                    {
                        return true;
                    }

                    if (MultiviewManager.Instance.Locked)
                    {
                        return false;
                    }

                    if (ExtensionUINode.IsNotNULL(m_Balloon) && m_Balloon.Rect != _TableBaloonRect)
                    {
                        return true;
                    }

                    // Runs a TouchDown hit test through UIRender at the point; this changes
                    // UIRender.HotControl, which is then read to see whether the manager took the
                    // touch in the table slot.
                    UIRender.Instance.Check(_Crd, UIEventType.TouchDown);
                    return UIRender.HotControl == MultiviewManager.Instance.UniqueID && MultiviewManager.Instance.CheckedSlot == _TableSlot;
                };
                _Step.StepId = StepId.GOTO_TABLES;
            }

            yield return _Step;
        }
        #endregion


        while (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && MultiviewManager.Instance.IsSwitching)
        {
            yield return null;
        }


        #region GOTOMULTI_DOUBLE
        {
            bool _Step4Done = false;

            System.Action<MultiviewSlot> onMultiviewChagnedDelegate = delegate (MultiviewSlot _Slot)
            {
                _Step4Done = true;
            };

            TutorialStepData _Step = new TutorialStepData();
            {
                _Step.BaloonRectResolver = () => BottomLeftBaloonRect;
                _Step.TapCrdResolver = delegate ()
                {
                    // The two-finger hand is centered on the viewport, not on a particular slot.
                    return UICamera.viewPort.center;
                };
                _Step.Text = Language.Get("MULTI_TUTORIAL_STEP_GOTOMULTI_DOUBLE");
                _Step.TwoFinger = true;

                _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (_Step4Done)
                    {
                        return false;
                    }

                    if (ExtensionUINode.IsNULL(MultiviewManager.Instance))
                    {
                        return false;
                    }

                    if (MultiviewManager.Instance.IsSwitching)
                    {
                        return true;
                    }

                    if (MultiviewManager.Instance.Locked)
                    {
                        return false;
                    }

                    // Once the current slot is no longer the table slot, the step counts as done.
                    if (MultiviewManager.Instance.CurrentSlot != _TableSlot)
                    {
                        return false;
                    }

                    // Same hit-test approach as GOTO_TABLES, but for a TwoFingerTap, and with any
                    // slot accepted as long as the manager takes the event.
                    UIRender.Instance.Check(_Crd, UIEventType.TwoFingerTap);
                    return UIRender.HotControl == MultiviewManager.Instance.UniqueID;
                };
                _Step.StepId = StepId.GOTOMULTI_DOUBLE;
                _Step.Begin = delegate ()
                {
                    if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance))
                    {
                        MultiviewManager.Instance.OnMultiviewChanged += onMultiviewChagnedDelegate;
                    }
                };
                _Step.End = delegate ()
                {
                    if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance))
                    {
                        MultiviewManager.Instance.OnMultiviewChanged -= onMultiviewChagnedDelegate;
                    }
                };
            }

            yield return _Step;
        }
        #endregion


        // The tournament and finish steps follow only when a slot switch is in progress at this
        // moment (or the manager is missing); otherwise the tutorial ends here.
        if (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && !MultiviewManager.Instance.IsSwitching)
        {
            yield break;
        }

        while (ExtensionUINode.IsNotNULL(MultiviewManager.Instance) && MultiviewManager.Instance.IsSwitching)
        {
            yield return null;
        }


        #region GOTO_TOURS
        // The FINISH predicate requires this slot to be current.
        MultiviewSlot _ToursSlot = MultiviewSlot.BOTTOM_LEFT;

        // Puts the balloon on the side opposite the first slot that has tournaments, checked in
        // the order BL, BR, TR, TL: BL gives BottomRight, BR gives BottomLeft, TR gives TopLeft,
        // TL gives TopRight, and no match gives BottomRight.
        System.Func<Rect> _ToursBaloonRectResolver = delegate ()
        {
            bool _Has = MenuUtils.HasTournaments(MultiviewSlot.BOTTOM_LEFT);
            if (_Has)
            {
                return BottomRightBaloonRect;
            }

            _Has = MenuUtils.HasTournaments(MultiviewSlot.BOTTOM_RIGHT);
            if (_Has)
            {
                return BottomLeftBaloonRect;
            }

            _Has = MenuUtils.HasTournaments(MultiviewSlot.TOP_RIGHT);
            if (_Has)
            {
                return TopLeftBoloonRect;
            }

            _Has = MenuUtils.HasTournaments(MultiviewSlot.TOP_LEFT);
            if (_Has)
            {
                return TopRightBaloonRect;
            }

            return BottomRightBaloonRect;
        };

        // Uses the same search order as the balloon resolver but falls back to TOP_LEFT when no
        // slot has tournaments.
        System.Func<MultiviewSlot> GetSlot = delegate ()
        {
            bool _Has = MenuUtils.HasTournaments(MultiviewSlot.BOTTOM_LEFT);
            if (_Has)
            {
                return MultiviewSlot.BOTTOM_LEFT;
            }

            _Has = MenuUtils.HasTournaments(MultiviewSlot.BOTTOM_RIGHT);
            if (_Has)
            {
                return MultiviewSlot.BOTTOM_RIGHT;
            }

            _Has = MenuUtils.HasTournaments(MultiviewSlot.TOP_RIGHT);
            if (_Has)
            {
                return MultiviewSlot.TOP_RIGHT;
            }

            return MultiviewSlot.TOP_LEFT;
        };

        {
            TutorialStepData _Step = new TutorialStepData();
            {
                _Step.TapCrdResolver = delegate ()
                {
                    return MultiviewManager.Instance.SlotCenter(GetSlot());
                };
                _Step.Text = Language.Get("MULT_TUTORIAL_STEP_GOTO_TOURS");
                _Step.TwoFinger = false;

                _Step.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (ExtensionUINode.IsNULL(MultiviewManager.Instance))
                    {
                        return false;
                    }

                    if (MultiviewManager.Instance.IsSwitching)
                    {
                        return true;
                    }

                    // The target rect is re-resolved on every call, so if tournament availability
                    // changes the balloon must tween again before the hit test runs.
                    if (ExtensionUINode.IsNotNULL(m_Balloon) && m_Balloon.Rect != _ToursBaloonRectResolver())
                    {
                        return true;
                    }

                    UIRender.Instance.Check(_Crd, UIEventType.TouchDown);
                    return UIRender.HotControl == MultiviewManager.Instance.UniqueID && MultiviewManager.Instance.CheckedSlot == GetSlot();
                };
                _Step.StepId = StepId.GOTO_TOURS;
                _Step.BaloonRectResolver = _ToursBaloonRectResolver;
            }

            yield return _Step;
        }
        #endregion


        #region FINISH
        {
            // The balloon's Next button becomes the Done button; pressing it calls the done
            // callback given in BeginTutorialCoroutine, which ends the tutorial.
            if (ExtensionUINode.IsNotNULL(m_Balloon))
            {
                m_Balloon.SetNextButtonVisibility(true);
                m_Balloon.SetNextButtonCustomText(Language.Get("MULT_TUTORIAL_BALLOON_DONE"));
            }

            TutorialStepData _CloseStep4 = null;
            // Captured once; the predicate compares the live balloon rect against it to detect the
            // end of the tween.
            Rect _Step4BaloonRect = BottomLeftBaloonRect;

            _CloseStep4 = new TutorialStepData();
            {
                _CloseStep4.BaloonRectResolver = () => _Step4BaloonRect;

                _CloseStep4.TapCrdResolver = delegate ()
                {
                    return ExtensionUINode.IsNotNULL(m_Balloon) && ExtensionUINode.IsNotNULL(m_Balloon.NextButton) ? m_Balloon.NextButton.RectInWCS.center : OutPos;
                };
                _CloseStep4.Text = Language.Get("MULT_TUTORIAL_STEP_FINISH");
                _CloseStep4.TwoFinger = false;

                _CloseStep4.StepPossibilityResolver = delegate (Vector2 _Crd)
                {
                    if (_CloseStep4 == null)
                    {
                        return false;
                    }

                    if (ExtensionUINode.IsNULL(m_Balloon) || ExtensionUINode.IsNULL(m_Balloon.NextButton))
                    {
                        return false;
                    }

                    if (m_Balloon.Rect != _Step4BaloonRect)
                    {
                        return true;
                    }

                    // Any slot other than BOTTOM_LEFT being current completes the step.
                    if (MultiviewManager.Instance.CurrentSlot != _ToursSlot)
                    {
                        return false;
                    }

                    // Begin hides the hand; the first check after the balloon settles shows it
                    // again on the Next button and fixes the tap point there, so later checks
                    // hit-test that button.
                    if (ExtensionUINode.IsNotNULL(m_Balloon) && ExtensionUINode.IsNotNULL(m_Hand) && !m_Hand.gameObject.activeSelf)
                    {
                        m_Hand.gameObject.SetActive(true);
                        m_Hand.ShowAnnoyingTap(m_Balloon.NextButton.RectInWCS.center);
                        Vector2 tapCrd = m_Balloon.NextButton.RectInWCS.center;
                        _CloseStep4.TapCrdResolver = delegate ()
                        {
                            return tapCrd;
                        };
                        return true;
                    }

                    return m_Balloon.NextButton.Check(_Crd);
                };
                _CloseStep4.StepId = StepId.FINISH;
                _CloseStep4.Begin = delegate ()
                {
                    if (ExtensionUINode.IsNotNULL(m_Hand))
                    {
                        m_Hand.gameObject.SetActive(false);
                    }
                };
            }

            yield return _CloseStep4;
        }
        #endregion


        yield break;
    }

    private void AnimateBallon(Rect _Target)
    {
        const string _RECT_ID = "balloon_rect";
        // Stopping the tween by name keeps at most one balloon tween running, so a new step
        // restarts the motion from wherever the balloon currently is.
        iTween.StopByName(gameObject, _RECT_ID);

        Hashtable _Hash = new Hashtable();
        {
            _Hash.Add("name", _RECT_ID);
            _Hash.Add("easetype", iTween.EaseType.linear);
            _Hash.Add("time", 0.5f);
            // iTween calls UpdateBalloonRect by name on each update over 0.5 seconds; predicates
            // that compare m_Balloon.Rect with their target keep a step pending until the tween
            // has brought the rect to that target.
            _Hash.Add("onupdate", "UpdateBalloonRect");

            _Hash.Add("from", m_Balloon.Rect);
            _Hash.Add("to", _Target);
        }

        iTween.ValueTo(gameObject, _Hash);
    }

    private void UpdateBalloonRect(Rect _Rect)
    {
        // Frames whose rect has no positive width are not applied to the balloon.
        if (ExtensionUINode.IsNotNULL(this) && ExtensionUINode.IsNotNULL(m_Balloon))
        {
            if(_Rect.width > 0)
                m_Balloon.Rect = _Rect;
        }
    }
    private void OnDoneButtonPRessed()
    {
        KillTutorial(false);
    }
}
