/*
 * Builds and runs the dialog where the player picks a buy-in category and registers for the
 * current MTT tournament. Create loads the schedule and takes its current tournament. The base
 * class then calls the banner, inner-content and buttons builders defined here, after which the
 * dialog state is set and category info is requested from the server every 3 seconds. Both the
 * wheel's category callback and each server reply go through SetActualCategoriesInfo, which fills
 * the info rows and fades in the difference from the previous reply. Status and schedule events
 * call UpdateDialogState, which rebuilds the buttons and swaps the wheel for a status text;
 * DoEnable attaches these handlers and DoDisable detaches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using UnityEngine;
using Time = UnityEngine.Time;

/// <summary>
/// Notification dialog for registration at an MTT tournament.
/// </summary>
public class UIMTTTournament : UIDialogNotificationContent
{
    #region Fields

    /// <summary>
    /// Row column layout: the name column runs from x 20 to 260, the separator bullet from 269 to
    /// 289, and the value column starts at 330 and is 150 wide.
    /// </summary>
    const float COL1_POS_X = 20f;
    const float COL2_POS_X = 330f;
    const float COL1_WIDTH = 240f;
    const float COL2_WIDTH = 150f;
    const string SEP_STR = "•";
    const float SEP_WIDTH = 20f;
    const float SEP1_POS_X = 269f;
    /// <summary>
    /// The row pitch is ROW_HEIGHT + ROW_MARGIN = 36. Both the background strips and the text rows
    /// step by this amount, so they stay aligned.
    /// </summary>
    const float ROW_HEIGHT = 34f;
    const float ROW_MARGIN = 2f;

    private TournamentInfo m_Tournament;
    /// <summary>
    /// Holds the last category info array received from the server. The next reply is compared
    /// against it to animate changes, and the payout-table button reads it. It is null until the
    /// first reply arrives.
    /// </summary>
    private MTTRegistrationCategoryInfo[] m_ActualCategoriesInfo;

    /// <summary>
    /// Holds the category chosen on the wheel. It is compared with CategoryID.ToString() of the
    /// info entries, and it stays empty until the wheel reports a category.
    /// </summary>
    private string m_CategoryID = string.Empty;

    private UIText m_RoomNumberText;
    private UIText m_PlayersAmountText;
    private UIText m_BankText;
    private UIText m_BlindesSpeedText;
    private UIText m_WinnerPlacesText;
    private UIText m_BuyIn;
    private UIButton m_RewardedPlacesButton;
    private UIBuyInWheelMTT m_Wheel;
    private UIText m_WheelText;
    private UIText m_StatusText;
    private UIText m_TimerText;
    private UINode m_Button;
    #endregion

    #region Properties

    protected override Action<Rect> CreateBannerNode
    {
        get
        {
            // The room-number subtitle starts as a single space and is filled in later by
            // SetActualCategoriesInfo. The help icon is a 37-px square centred 58.5 px in from the
            // right edge; the invisible button over it is 80 px, so it gives a larger hit area
            // around the same centre.
            return _Rect =>
            {               
                UIText title = null;
                CreateBanner(this, _Rect, BannerColor.Red, ref title, ref m_RoomNumberText, Language.Get("TOURNAMENTS_MTT_TITLE_SHORT"), " ", null, UIRender.GetStyle("room_number_subtitle"));
                
                Vector2 button_pos = new Vector2(_Rect.xMax - 37f / 2 - 40f, _Rect.yMin + 36f);
                UINode help_image = UIImage.Create(this, "tournament_help_button_image",
                    new Rect(button_pos.x - 37f / 2, button_pos.y - 37f / 2, 37, 37), UIRender.GetStyle("help_icon2"));
                
                // The button is declared before it is assigned because the click lambda passes it
                // to the tip as the anchor. A local variable cannot be used inside its own
                // initializer.
                UINode help = null;
                help = UIButton.Create(this, "tournament_help_button", new Rect(button_pos.x - 80f / 2, button_pos.y - 80f / 2, 80, 80), null, null, () =>
                {
                    // The tip appears just below the help icon and is 25 px wider than the dialog
                    // on each side.
                    float x = RectInWCS.x - 25f;
                    float y = help_image.RectInWCS.yMax + 5;
                    float width = RectInWCS.width + 50f;
                    float height = 120f;

                    UITip.Instantiate(new Rect(x, y, width, height),
                                        Language.Get("TOURNAMENTS_MTT_TITLE"), UIRender.GetStyle("tournaments_window_text_header"),
                                        Language.Get("TOURNAMENTS_MTT_DESCRIPTION"), UIRender.GetStyle("tournaments_window_text_body"),
                                        UITip.ArrowAlignment.Top, help);
                });
            };
        }
    }

    protected override Func<Rect, Rect> CreateInnerContentNode
    {
        get
        {
            return CreateInnerFrameContent;
        }
    }

    protected override Func<Rect, Rect> CreateTextsNode
    {
        get
        {
            // No texts section is supplied for this dialog.
            return null;
        }
    }

    protected override Func<Rect, Rect> CreateButtonsNode
    {
        get
        {
            return _Rect =>
            {
                // The buttons area is fixed at 96 px high. The timer and its label only exist
                // while the tournament is active.
                _Rect.height = 96f;
                if (m_Tournament.IsActive)
                {
                    // The timer sits 20 px from the left and 62 px above the dialog bottom, and
                    // its label occupies the 25 px directly above it.
                    Rect rect = new Rect(20f, RectInLCS.yMax - 50 - 12, 170f, 50f);
                    m_TimerText = UIText.Create(this, "timer_label", new Rect(rect.x, rect.y - 25f, rect.width, 25f), string.Empty, UIRender.GetStyle("mtt_select_category_time_remains"));
                    UITimer timer_node = null;
                    timer_node = UITimer.Create(this, "timer", rect, new UISize(25f, 50f),
                        () =>
                        {
                            // Each tick reads the remaining time. Once it reaches zero or less,
                            // the timer removes itself and its label, but it still returns the
                            // value.
                            TimeSpan time = m_Tournament.TimeToFinish;

                            if (time <= TimeSpan.Zero)
                            {
                                if (timer_node.IsNotNULL())                                
                                    timer_node.Remove();

                                if (m_TimerText.IsNotNULL())
                                    m_TimerText.Remove();                                
                            }

                            return time;
                        }, true, UIRender.GetStyle("timer_dots"), UIRender.GetStyle("timer_digits"), true);    
                }
                // This is an empty container that UpdateDialogState fills with buttons. It must
                // exist before Create calls UpdateDialogState.
                m_Button = UINode.Create(this, "buttons", _Rect);

                return _Rect;
            };
        }
    }

    #endregion

    #region Methods

    public override void Create(Rect _Rect, Action _Close)
    {        
        // The schedule is read and the current tournament stored before base.Create runs. The
        // builders it triggers, such as the buttons builder, read m_Tournament.IsActive.
        TournamentManager.Instance.MTTSchedule.Read();
        m_Tournament = TournamentManager.Instance.MTTSchedule.Current;

        base.Create(_Rect, _Close);
        UpdateDialogState();
        // The first call is immediate and later calls come every 3 seconds. InvokeRepeating looks
        // the method up by its string name, so renaming UpdateCategoryInfo breaks the polling
        // without a compile error.
        InvokeRepeating("UpdateCategoryInfo", 0f, 3f);
    }

    protected override void DoEnable()
    {
        // These subscriptions pair one-to-one with the removals in DoDisable, so a disabled dialog
        // receives no events.
        TournamentManager.Instance.MTTStatusUpdated += OnMTTStatusUpdated;
        TournamentManager.Instance.MTTSchedule.OnFinished += OnMTTRegistrationFinished;
        EventSink.BalanceUpdate += EventSink_BalanceUpdate;

        base.DoEnable();
    }

    protected override void DoDisable()
    {
        TournamentManager.Instance.MTTStatusUpdated -= OnMTTStatusUpdated;
        TournamentManager.Instance.MTTSchedule.OnFinished -= OnMTTRegistrationFinished;
        EventSink.BalanceUpdate -= EventSink_BalanceUpdate;

        base.DoDisable();
    }

    /// <summary>
    /// Called by the wheel when the selection changes; repeating the same ID does nothing. The ID
    /// is stored even if the categories are unavailable.
    /// </summary>
    private void OnUpdateCategory(string _CategoryID)
    {
        if (_CategoryID == m_CategoryID)
            return;

        m_CategoryID = _CategoryID;

        Categories categories = TournamentManager.Instance.GetMTTCategories();
        if (categories == null)
            return;

        PokerMTTCategory category = (PokerMTTCategory)categories.GetCategoryByID(_CategoryID);
        categories.Current = category;

        if (m_BuyIn.IsNotNULL())
            m_BuyIn.Text = Language.Format("TOURNAMENT_MTT_BUYIN_FEE", Utility.ToDisplayCurrencyString(category.TournamentBuyIn, true, false, false, true, false), Utility.ToDisplayCurrencyString(category.TournamentFee, true, false, false, true, false));

        // The stored array is passed in, so the old and new lookups find the same entry. The rows
        // refresh for the new category, and no change animation runs because every compared value
        // is equal.
        SetActualCategoriesInfo(m_ActualCategoriesInfo);
    }

    private Rect CreateInnerFrameContent(Rect _Rect)
    {
        // The frame is 377 px high. One top strip at y 50 and three middle strips at 86, 122 and
        // 158 leave next_row_y at 194.
        _Rect.height = 377f;

        UIUtils.CreateInnerFrame(this, _Rect, null, false, null);
        UINode inner_frame = UINode.Create(this, "inner_frame", _Rect);

        float x = inner_frame.RectInLCS.center.x - 548f / 2;

        // This rect is 144 px high (4 × 36), covering the four info rows that CreateContentMiddle
        // places over the strips.
        Rect middle_rect = new Rect(x, 50f, 548f, 144f);
        UIImage.Create(inner_frame, "top", new Rect(x, 50f, 548f, ROW_HEIGHT), UIRender.GetStyle("background_transparent_top"));
        float row_y = 50f;
        for (int n = 0; n < 3; n++)
        {
            row_y += ROW_HEIGHT + ROW_MARGIN;
            UIImage.Create(inner_frame, "middle", new Rect(x, row_y, 548f, ROW_HEIGHT), UIRender.GetStyle("background_transparent_middle"));
        }

        float next_row_y = row_y + ROW_HEIGHT + ROW_MARGIN;

        Rect bottom_rect = new Rect(x, next_row_y, 548f, 60f);
        UIImage.Create(inner_frame, "bottom", bottom_rect, UIRender.GetStyle("background_transparent_bottom"));
        UIImage.Create(inner_frame, "triangle", new Rect(inner_frame.RectInLCS.center.x - 12f, next_row_y + 60f, 24f, 16f), UIRender.GetStyle("background_transparent_triangle"));       

        CreateContentMiddle(inner_frame, middle_rect);
        CreateContentBottom(inner_frame, bottom_rect);

        float wheel_height = 50f;
        // The bottom block spans 194 to 254 and the triangle 254 to 270, so with a 6-px gap the
        // wheel starts at 276.
        float wheel_y = next_row_y + 60f + 16f + 6f;

        Rect wheel_rect = new Rect(inner_frame.RectInLCS.center.x - 550f / 2, wheel_y, 550f, wheel_height);        
        m_Wheel = UIBuyInWheelMTT.Create(inner_frame, "tournament_wheel", wheel_rect, OnUpdateCategory);

        // The initial balance comes from RealAmount, while later updates in
        // EventSink_BalanceUpdate use FreeAmount.
        m_WheelText = UIText.Create(inner_frame, "tournament_reward_string", new Rect(wheel_rect.x, wheel_rect.yMax, wheel_rect.width, 45f), GetBalanceText(Account.instance.Info.RealAmount), UIRender.GetStyle("sitngo_buyin_comment"));

		// The status text shares the wheel's y, and UpdateDialogState shows only one of them at a
		// time.
		m_StatusText = UIText.Create(inner_frame, "text", new Rect(0.0f, wheel_y, _Rect.width, 95.0f), string.Empty, UIRender.GetStyle("mtt_success_registration_wait"));

        return _Rect;
    }

    private void CreateContentMiddle(UINode _Parent, Rect _Rect)
    {
        float rowY = 0f;

        UINode middle = UINode.Create(_Parent, "middle", _Rect);
        middle.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // The rows sit at y 0, 36, 72 and 108 inside the middle node. rowY finishes at 108, the
        // winner-places row, which the tip button then uses.
        m_PlayersAmountText = CreateTextValueRow(middle, rowY, Language.Get("MTT_PLAYERS"));
        rowY += ROW_HEIGHT + ROW_MARGIN;
        m_BankText = CreateTextValueRow(middle, rowY, Language.Get("MTT_PRIZE_POOL"));
        rowY += ROW_HEIGHT + ROW_MARGIN;
        m_BlindesSpeedText = CreateTextValueRow(middle, rowY, Language.Get("MTT_INCREASE_BET_RATE"));
        rowY += ROW_HEIGHT + ROW_MARGIN;
        m_WinnerPlacesText = CreateTextValueRow(middle, rowY, Language.Get("MTT_WINNER_PLACES"));

        UIStyle style = UIRender.GetStyle("help_icon_4");
        // The button is parented to _Parent rather than middle, so _Rect.y is added to its
        // position. It is a ROW_HEIGHT square at the right end of the winner-places row, shrunk by
        // the style padding.
        m_RewardedPlacesButton = UIButton.Create(_Parent, "tip_button", 
            style.Padding.Remove(new Rect(_Rect.xMax - ROW_HEIGHT, _Rect.y + rowY, ROW_HEIGHT, ROW_HEIGHT)), null, style, () =>
            {
                // The handler shows the payout table for the selected category. If any piece is
                // missing (info, MTT data, category or table), it returns without showing
                // anything.
                MTTRegistrationCategoryInfo catInfo = m_ActualCategoriesInfo == null ? null : m_ActualCategoriesInfo.FirstOrDefault(_Info => _Info.CategoryID.ToString() == m_CategoryID);
                if (catInfo == null)
                    return;

                MTTData mttData = TournamentManager.Instance.MTTData;
                if (mttData == null)
                    return;

                PokerMTTCategory cat = TournamentManager.Instance.GetMTTCategories().GetCategoryByID(m_CategoryID) as PokerMTTCategory;
                if (cat == null)
                    return;

                MTTData.PayoutTable payoutTable = mttData.GetPayoutTable(catInfo.PayoutTableID);
                if (payoutTable == null)
                    return;

                UIDialogMTTTournamentPayoutTable.Instantiate(catInfo.PrizePool, cat.TournamentBuyIn, cat.TournamentFee, payoutTable);
            });

        // The button stays hidden until SetActualCategoriesInfo finds a payout table for the
        // selected category.
        m_RewardedPlacesButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates a name label, a bullet and a value text on one row, and returns only the value text
    /// so callers can update it later.
    /// </summary>
    private UIText CreateTextValueRow(UINode _Root, float _RowPosY, string _Text, string _DefaultValue = "")
    {
        UIStyle style_name = UIRender.GetStyle("mtt_select_category_column_place_left");
        UIStyle style_sep = UIRender.GetStyle("sitngo_buyin_separator");
        UIStyle style_value = UIRender.GetStyle("mtt_select_category_values_column");

        UIText.Create(_Root, "text", new Rect(COL1_POS_X, _RowPosY, COL1_WIDTH, ROW_HEIGHT), _Text, style_name);
        UIText.Create(_Root, "separator", new Rect(SEP1_POS_X, _RowPosY, SEP_WIDTH, ROW_HEIGHT), SEP_STR, style_sep);
        return UIText.Create(_Root, "value", new Rect(COL2_POS_X, _RowPosY, COL2_WIDTH, ROW_HEIGHT), _DefaultValue, style_value);
    }

    private void CreateContentBottom(UINode _Parent, Rect _Rect)
    {
        UINode bottom = UINode.Create(_Parent, "bottom", _Rect);

        // The buy-in text is centred in the bottom block, 450 × 40. OnUpdateCategory fills it.
        m_BuyIn = UIText.Create(bottom, "buyin",
            new Rect(bottom.RectInLCS.center.x - 225, bottom.RectInLCS.center.y - 20, 450, 40), string.Empty, UIRender.GetStyle("mtt_buyin_bottom_content"));
    }

    private void UpdateCategoryInfo()
    {
        GameClient.instance.Send(new GetMTTRegistrationCategoriesInfo(m_Tournament.ID, _Info =>
        {
            // The reply can arrive after the dialog has been destroyed, so the Unity null check
            // guards the update.
            if (this.IsNotNULL())
                SetActualCategoriesInfo(_Info);
        }));
    }

    /// <summary>
    /// Finds the entry for m_CategoryID in both the previous and the new array and refreshes every
    /// row from the new one. If the categories are unavailable, it returns early without storing
    /// the array. If there is no matching entry or no MTT data, the rows are left unchanged but the
    /// array is still stored.
    /// </summary>
    private void SetActualCategoriesInfo(MTTRegistrationCategoryInfo[] _CategoriesInfo)
    {
        Categories categories = TournamentManager.Instance.GetMTTCategories();

        if (categories == null)
            return;

        MTTRegistrationCategoryInfo actualCategoryInfo = null;
        MTTRegistrationCategoryInfo newCategoryInfo = null;       

        if (m_ActualCategoriesInfo != null)
            actualCategoryInfo = m_ActualCategoriesInfo.FirstOrDefault(_Info => _Info.CategoryID.ToString() == m_CategoryID);
        if (_CategoriesInfo != null)
            newCategoryInfo = _CategoriesInfo.FirstOrDefault(_Info => _Info.CategoryID.ToString() == m_CategoryID);

        if (newCategoryInfo != null)
        {
            MTTData mttData = TournamentManager.Instance.MTTData;

            if (mttData != null)
            {
                if (m_RoomNumberText.IsNotNULL())
                    m_RoomNumberText.Text = Language.Format("ROOM_NUMBER", newCategoryInfo.Room);

                if (m_PlayersAmountText.IsNotNULL())
                    m_PlayersAmountText.Text = Language.Format("PLAYERS_AMOUNT_ROOM_CAPACITY", newCategoryInfo.RegisteredCount, newCategoryInfo.Capacity);

                if (m_BankText.IsNotNULL())
                    m_BankText.Text = Utility.ToDisplayCurrencyString(newCategoryInfo.PrizePool, false, false, true, true, false);

                MTTData.PayoutTable payoutTable = mttData.GetPayoutTable(newCategoryInfo.PayoutTableID);

                if (m_WinnerPlacesText.IsNotNULL())
                    m_WinnerPlacesText.Text = payoutTable == null ? "0" : payoutTable.RewardedPlaces.ToString();

                if (m_RewardedPlacesButton.IsNotNULL())
                    m_RewardedPlacesButton.gameObject.SetActive(payoutTable != null);

                PokerMTTCategory category = categories.GetCategoryByID(m_CategoryID) as PokerMTTCategory;
                if (category != null)
                {
                    if (m_BlindesSpeedText.IsNotNULL())
                        m_BlindesSpeedText.Text = Language.Numeric("MINUTES", category.IncreaseBetRate);
                }


                // Changes are animated only when the same category and room appear in consecutive
                // arrays. For example, 40 registered players followed by 43 passes a difference of
                // 3 to AnimateChangeAmount. A new room or category replaces the values silently.
                if (actualCategoryInfo != null && newCategoryInfo.CategoryID == actualCategoryInfo.CategoryID && newCategoryInfo.Room == actualCategoryInfo.Room)
                {
                    if (newCategoryInfo.RegisteredCount != actualCategoryInfo.RegisteredCount)
                        StartCoroutine(AnimateChangeAmount(m_PlayersAmountText, Utility.ToDisplayCurrencyString(newCategoryInfo.RegisteredCount - actualCategoryInfo.RegisteredCount, false, true, true, false, false)));

                    if (newCategoryInfo.PrizePool != actualCategoryInfo.PrizePool)
                        StartCoroutine(AnimateChangeAmount(m_BankText, Utility.ToDisplayCurrencyString(newCategoryInfo.PrizePool - actualCategoryInfo.PrizePool, true, true, true, true, false)));

                    MTTData.PayoutTable actualPayoutTable = mttData.GetPayoutTable(actualCategoryInfo.PayoutTableID);
                    // The winner-places change is animated only when both the old and the new
                    // payout tables exist.
                    if (actualPayoutTable != null && payoutTable != null && actualPayoutTable.RewardedPlaces != payoutTable.RewardedPlaces)
                        StartCoroutine(AnimateChangeAmount(m_WinnerPlacesText, Utility.ToDisplayCurrencyString(payoutTable.RewardedPlaces - actualPayoutTable.RewardedPlaces, false, true, true, false, false)));
                }
            }
        }

        // Stored last, so the comparison above always uses the previous reply.
        m_ActualCategoriesInfo = _CategoriesInfo;
    }

    /// <summary>
    /// Places a temporary text 15 px to the right of the value's rendered end. It fades in over 0.2
    /// s, holds for 1 s, fades out over 0.2 s and is then removed.
    /// </summary>
    private IEnumerator AnimateChangeAmount(UIText _ValueNode, string _ChangeString)
    {
        Rect rect = _ValueNode.Rect;

        float x = 15f + rect.x + _ValueNode.TextStyle.CalcScreenWidth(_ValueNode.Text); 

        UIStyle style = UIRender.GetStyle("mtt_select_category_values_column");

        UIText changeText = UIText.Create(_ValueNode.Parent, "text", new Rect(x, rect.y, style.CalcScreenWidth(_ChangeString), rect.height), _ChangeString, style);
        changeText.Alpha = 0f;

        yield return AnimateAlpha(changeText, 0.2f, 1f);

        yield return new WaitForSeconds(1f);

        yield return AnimateAlpha(changeText, 0.2f, 0f);
        changeText.Remove();
    }
    
    private IEnumerator AnimateAlpha(UINode _Node, float _Duration, float _Alpha)
    {
        float startTime = Time.time;

        // If the node is already at the target alpha, the coroutine exits at once.
        if (_Node.Alpha.CompareTo(_Alpha) == 0)
            yield break;

        float alphaDif = _Alpha - _Node.Alpha;

        while (Time.time < startTime + _Duration)
        {
            // The fade is linear: each frame adds a deltaTime-weighted share of the total
            // difference. At 60 fps, going from 0 to 1 over 0.2 s adds about 0.083 per frame for
            // roughly 12 frames.
            _Node.Alpha += alphaDif * Time.deltaTime / _Duration;
            yield return new WaitForEndOfFrame();

            // Stops if the dialog was destroyed while waiting for the frame to end.
            if (this.IsNULL())
                yield break;
        }

        // Snaps to the target, covering any overshoot or undershoot left by the frame steps.
        _Node.Alpha = _Alpha;
    }

    private void OnMTTRegistrationFinished(TournamentInfo _MTTTournamentInfo)
    {
        // The else binds to the inner if. For this tournament, a status other than NOT_REGISTERED
        // or UNDEFINED closes the dialog, and those two statuses refresh it. Events for other
        // tournaments are ignored.
        if (_MTTTournamentInfo.ID == m_Tournament.ID)
            if (TournamentManager.Instance.MTTStatus != MTTStatus.NOT_REGISTERED && TournamentManager.Instance.MTTStatus != MTTStatus.UNDEFINED)
                m_Close.SafeInvoke();
            else
                UpdateDialogState();
    }

    private void OnMTTStatusUpdated(MTTStatus _Status, string _CategoryID)
    {
        // After registration, the wheel moves to the category the player registered in, and then
        // the state is refreshed.
        if (m_Wheel.IsNotNULL() && _Status == MTTStatus.REGISTERED)
            m_Wheel.UpdateCategory(_CategoryID, true);

        UpdateDialogState();
    }

    /// <summary>
    /// There are three states. When inactive, the dialog shows a close button and the "registration
    /// finished" text. When active and registered, it shows a cancel button and the waiting text.
    /// When active and not registered, it shows the register button, the wheel and the balance, and
    /// the status text is hidden.
    /// </summary>
    private void UpdateDialogState()
    {
        bool registered = TournamentManager.Instance.MTTStatus == MTTStatus.REGISTERED;
        bool active = m_Tournament.IsActive;

        if (m_TimerText.IsNotNULL())
            m_TimerText.Text = registered ? Language.Get("TOURNAMENTS_MTT_START_SOON") : Language.Get("TOURNAMENTS_MTT_REGISTRATION_FINISH");

        if (m_Button.IsNotNULL())
        {
            // The buttons are removed and rebuilt on every call, so each state starts from an
            // empty container.
            m_Button.RemoveAllNodes();

            if (!active)
                CreateButtons(m_Button, m_Button.RectInLCS, GetRegisterationCompletedButtons());
            else if (registered)
                CreateButtons(m_Button, m_Button.RectInLCS, GetRegisteredButtons());
            else
                CreateButtons(m_Button, m_Button.RectInLCS, GetNotRegisteredButtons());
        }

        if (m_Wheel.IsNotNULL())
            m_Wheel.gameObject.SetActive(active && !registered);

        if (m_WheelText.IsNotNULL())
            m_WheelText.gameObject.SetActive(active && !registered);

        if (m_StatusText.IsNotNULL())
        {
            m_StatusText.gameObject.SetActive(registered || !active);

            if (!active)
                m_StatusText.Text = Language.Get("TOURNAMENT_REGISTRATION_FINISHED");
            else if (registered)
                m_StatusText.Text = Language.Get("TOURNAMENT_SUCCESS_REGISTRATION_WAIT");
        }
    }

    private void EventSink_BalanceUpdate(BalanceUpdateEventsArgs _Args)
    {
        // This refreshes the balance line under the wheel with the free amount from the event.
        if (m_WheelText.IsNotNULL())
            m_WheelText.Text = GetBalanceText(_Args.FreeAmount);
    }

    private UIContentButton[] GetNotRegisteredButtons()
    {
        return new UIContentButton[]
        {
            new UIContentButton
            {
                Text = Language.Get("REGISTER"),
                Type = UIContentButton.ButtonType.PositiveRadial,
                Delegate = () => TournamentManager.Instance.RegisterInMTT(m_Tournament, m_CategoryID, m_Close),                
                DontCloseOnPress = true,
                HotKey = KeyCode.Return
            }
        };
    }

    private UIContentButton[] GetRegisterationCompletedButtons()
    {
        return new UIContentButton[]
        {
            new UIContentButton
            {
                // No delegate is set, so pressing this button only closes the dialog.
                Text = Language.Get("DIALOG_CHIPS_CLOSE"),
                Type = UIContentButton.ButtonType.NeutralRadial,
                HotKey = KeyCode.Return
            }
        };      
    }
    private UIContentButton[] GetRegisteredButtons()
    {
        return new UIContentButton[]
        {
            new UIContentButton
            {
                Text = Language.Get("GENERAL_CANCEL"),
                Type = UIContentButton.ButtonType.NeutralRadial,
                Delegate = () => UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("MTT_REGISTRATION_CANCEL_TITLE"),
                        Language.Get("MTT_REGISTRATION_CANCEL_DESCRIPTION"), new UIContentButton[]
                        {
                            new UIContentButton
                            {
                                Text = Language.Get("GENERAL_CANCEL"),
                                Type = UIContentButton.ButtonType.AttentionRadial,
                                Delegate = () => TournamentManager.Instance.UnregisterInMTT(m_Tournament, m_CategoryID)
                            }
                        }, true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false),
                DontCloseOnPress = true
            }
        };
    }

    private string GetBalanceText(double _Amount)
    {
        // The formatted balance line is converted to upper case with the invariant culture.
        return Language.Format("DIALOG_CHIPS_BALANCE", Utility.ToDisplayCurrencyString(_Amount, false, false, true, true, false)).ToUpperInvariant();
    }
    #endregion
}
