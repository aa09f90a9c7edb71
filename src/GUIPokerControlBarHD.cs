/*
 * The HD poker control bar keeps no buttons of its own: every action button property reads and
 * writes an entry, keyed by button type, in the table's screen animator, and the hit rects come
 * from that animator's layout for the current screen mode. Create builds the optional party rules
 * and tournament rating buttons and the screen buttons, registers focus and screen-mode handlers,
 * and then resets the bar to the no-phase state. Blind, ante, bet and raise events work out the
 * amount the player must call and restyle the call button. When that amount changes, the call
 * button ignores input, and Update lifts that block half a second later.
 */
using System;
using UnityEngine;

public class GUIPokerControlBarHD : GUIPokerControlBar
{
	/// <summary>
	/// The getter looks the button up in Table.ScreenAnimator.Buttons, and `as` yields null if the
	/// stored node is not a GUIPokerScreenButton. The setter replaces that entry, so anything else
	/// reading the animator's map sees the new button.
	/// </summary>
	public override GUIPokerScreenButton ButtonCheck
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Check] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Check] = value;
		}
	}

	public override GUIPokerScreenButton ButtonFold
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Fold] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Fold] = value;
		}
	}

	public override GUIPokerScreenButton ButtonCheckFold
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CheckFold] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CheckFold] = value;
		}
	}

	public override GUIPokerScreenButton ButtonCall
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Call] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Call] = value;
		}
	}

	/// <summary>
	/// Unlike the other accessors, this one returns the raw UINode with no cast, so any node type
	/// can serve as the raise element.
	/// </summary>
	public override UINode RaiseMovingNode
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Raise];
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Raise] = value;
		}
	}

	public override GUIPokerScreenButton ButtonCallAny
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CallAny] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CallAny] = value;
		}
	}

	/// <summary>
	/// Text buttons made by CreateTextScreenButton are parented to the bar itself.
	/// </summary>
	protected override UINode RootForControlButtons
	{
		get
		{
			return this;
		}
	}

	/// <summary>
	/// When the animator has no rect for this button in the current mode, a zero-sized rect at the
	/// origin is returned instead of a null. The rect properties below follow the same pattern.
	/// </summary>
	protected override Rect CheckRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Check);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	protected override Rect FoldRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Fold);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	protected override Rect CheckFoldRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CheckFold);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	protected override Rect CallRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Call);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	protected override Rect CallAnyRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CallAny);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	protected override Rect RaiseRect
	{
		get
		{
			Rect? rect = this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Raise);
			return (!rect.HasValue) ? default(Rect) : rect.Value;
		}
	}

	public override Rect RaiseControlRect
	{
		get
		{
			// The panel is 300 high, or 200 in any of the three chat screen modes. The slider
			// resize in Poker_ScreenModeChanged relies on this height.
			int controlHeight = 300;
			if (this.Poker.IsNotNULL() && (this.Poker.ScreenMode == PokerBase.ScreenModeType.LeftChat || this.Poker.ScreenMode == PokerBase.ScreenModeType.DownChat || this.Poker.ScreenMode == PokerBase.ScreenModeType.RightChat))
			{
				controlHeight = 200;
			}
			// The raise button's own rect is used when that button exists; otherwise the
			// animator's mode rect is used.
			Rect rect = this.RaiseRect;
			if (this.ButtonRaise.IsNotNULL())
			{
				rect = this.ButtonRaise.Rect;
			}
			// The panel is 140 wide, centred on the button and ending at its top edge. For
			// example, a button at x 500, y 600, width 100 gives a rect at x 480, y 300, width
			// 140, height 300.
			return new Rect(rect.center.x - 70f, rect.y - (float)controlHeight, 140f, (float)controlHeight);
		}
	}

	/// <summary>
	/// The lock is timed with realtimeSinceStartup, so a paused timeScale does not stretch it.
	/// After 0.5 s the call button's IgnoreEvents is cleared again on every frame.
	/// </summary>
	private void Update()
	{
		if (Time.realtimeSinceStartup - this.m_LastBetTime >= 0.5f)
		{
			this.ChangeCallButtonState(false);
		}
	}

	public override void Create(Rect _Rect, PokerBase _Poker)
	{
		base.Create(_Rect, _Poker);
		if (_Poker.IsNotNULL() && _Poker.IsParty)
		{
			// The rules button opens a 600 by 400 tip centred on the bar's centre in LCS
			// coordinates.
			this.CreateTextScreenButton("rules_sceenbutton", Language.Get("HELP_STRATEGY_PAGE", false, null).ToUpperInvariant(), UIRender.GetStyle("party_rules_label"), delegate(UIButton _RulesButton)
			{
				UIPartyTip.Instantiate(new Rect(this.RectInLCS.center.x - 300f, this.RectInLCS.center.y - 200f, 600f, 400f), _Poker.PartyType, false, UITip.ArrowAlignment.None, _RulesButton, true, true);
			});
		}
		if (_Poker.IsNotNULL() && _Poker.IsMTT)
		{
			this.CreateTextScreenButton("side_button_rating_mtt", Language.Get("TOURNAMENT_MTT_RATING", false, null), UIRender.GetStyle("party_rules_label"), delegate(UIButton _Button)
			{
				UIDialogMTTTournamentRating.Instantiate(null, this.Table);
			});
		}
		// The screen buttons must exist in the animator's map before the loop gives each of them
		// the chat focus group.
		this.CreateScreenButtons();
		foreach (UINode uinode in this.Table.ScreenAnimator.Buttons.Values)
		{
			uinode.BecomeFocusController(this.Table.ChatFocusGroupID);
		}
		// This starts the bar with both the deferred and the instant button groups disabled.
		this.PhaseNone();
		if (this.Poker.IsNotNULL())
		{
			// DoDestroy removes this subscription again.
			this.Poker.ScreenModeChanged += this.Poker_ScreenModeChanged;
		}
	}

	/// <summary>
	/// The slider takes the new panel height plus the all-in extension, and its y moves by the
	/// height difference so its bottom edge stays put. For example, going from the 300 to the 200
	/// variant gives yShift = 100, so the slider moves down 100 and shrinks by 100.
	/// </summary>
	public void Poker_ScreenModeChanged()
	{
		if (this.RaiseControlSlider.IsNotNULL())
		{
			float height = this.RaiseControlSlider.Rect.height;
			float sliderHeight = this.RaiseControlRect.height + UIRaiseBet.AllinButtonExtension;
			float yShift = height - sliderHeight;
			this.RaiseControlSlider.Rect = new Rect(this.RaiseControlSlider.Rect.x, this.RaiseControlSlider.Rect.y + yShift, this.RaiseControlSlider.Rect.width, sliderHeight);
		}
	}

	protected override void EventSink_PlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args)
	{
		base.EventSink_PlayerPhaseChanged(_Args);
		// Once the player leaves the DoingStake phase, the call label goes back to the zero-amount
		// form.
		if (this.Poker.CheckEvent(_Args) && _Args.PrevPhase == PokerPlayerPhase.DoingStake)
		{
			this.UpdateActionButtonLabels(0L);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// All five stake events share one handler, and DoDestroy unsubscribes each of them.
		EventSink.BigBlind += this.EventSink_CommonStake;
		EventSink.Raise += this.EventSink_CommonStake;
		EventSink.Bet += this.EventSink_CommonStake;
		EventSink.SmallBlind += this.EventSink_CommonStake;
		EventSink.Ante += this.EventSink_CommonStake;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (this.Poker.IsNotNULL())
		{
			this.Poker.ScreenModeChanged -= this.Poker_ScreenModeChanged;
		}
		EventSink.BigBlind -= this.EventSink_CommonStake;
		EventSink.Raise -= this.EventSink_CommonStake;
		EventSink.Bet -= this.EventSink_CommonStake;
		EventSink.SmallBlind -= this.EventSink_CommonStake;
		EventSink.Ante -= this.EventSink_CommonStake;
	}

	protected void EventSink_CommonStake(CommonActionEventArgs _Args)
	{
		if (this.Poker.CheckEvent(_Args) && _Args.Status == CommonActionEventArgs.STATUS_DONE)
		{
			if (this.ManualPlayer != null && (this.ManualPlayer.Phase == PokerPlayerPhase.DoingStake || this.ManualPlayer.Phase == PokerPlayerPhase.StandBy))
			{
				long totalBet = _Args.TotalBetAmount;
				long stake = (long)this.ManualPlayer.Stake;
				// The call amount is the table's total bet minus this player's stake, floored at
				// zero and then capped by their money. For example, a total of 400, a stake of 100
				// and money of 250 give 300, which is capped to 250.
				long callAmount = (totalBet <= stake) ? 0L : (totalBet - stake);
				if (callAmount > (long)this.ManualPlayer.Money)
				{
					callAmount = (long)this.ManualPlayer.Money;
				}
				this.UpdateActionButtonLabels(callAmount);
				// This runs only when the call button is in its toggle form, that is, when masking
				// with Toggle does not give Text. Instant text buttons are left to
				// ShowInstantActionsButtons.
				if ((this.ButtonCall.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != GUIPokerScreenButton.ButtonType.Text)
				{
					GUIPokerScreenButton.ButtonType buttonType = GUIPokerScreenButton.ButtonType.Toggle;
					if (callAmount == 0L)
					{
						buttonType |= GUIPokerScreenButton.ButtonType.Disabled;
					}
					this.ButtonCall.CurrentType = buttonType;
					// When the amount changes, a call armed for the old amount is cancelled and
					// untoggled, and the button ignores input until Update releases it 0.5 s
					// later.
					if (this.m_LastBet != callAmount)
					{
						if (this.ButtonCall.Toggled)
						{
							this.DeferredCall(false);
							this.ButtonCall.Toggled = false;
						}
						this.m_LastBetTime = Time.realtimeSinceStartup;
						this.ChangeCallButtonState(true);
					}
				}
				// The amount is recorded even when the button is not a toggle, so the next event
				// compares against it.
				this.m_LastBet = callAmount;
				return;
			}
			// Without a manual player who is staking or standing by, the label just resets to
			// zero.
			this.UpdateActionButtonLabels(0L);
		}
	}

	protected override void HideDeferredActionsButtons()
	{
		// Call-any and check/fold are always forced into disabled toggles. Fold, check and call
		// only gain the Disabled flag while in toggle form, so their instant text form is left
		// untouched.
		this.ButtonCallAny.CurrentType = (GUIPokerScreenButton.ButtonType.Toggle | GUIPokerScreenButton.ButtonType.Disabled);
		this.ButtonCheckFold.CurrentType = (GUIPokerScreenButton.ButtonType.Toggle | GUIPokerScreenButton.ButtonType.Disabled);
		if ((this.ButtonFold.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonFold.CurrentType |= GUIPokerScreenButton.ButtonType.Disabled;
		}
		if ((this.ButtonCheck.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonCheck.CurrentType |= GUIPokerScreenButton.ButtonType.Disabled;
		}
		if ((this.ButtonCall.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonCall.CurrentType |= GUIPokerScreenButton.ButtonType.Disabled;
		}
	}

	protected override void ShowDeferredActionsButtons()
	{
		base.ShowDeferredActionsButtons();
		// Resetting the last bet makes the next stake event with a non-zero amount count as a
		// change. Call starts as a disabled toggle until such an event enables it.
		this.m_LastBet = 0L;
		GUIPokerScreenButton.ButtonType buttonType = GUIPokerScreenButton.ButtonType.Toggle;
		GUIPokerScreenButton.ButtonType currentType = buttonType | GUIPokerScreenButton.ButtonType.Disabled;
		this.ButtonCall.CurrentType = currentType;
		(this.ButtonRaise as GUIPokerScreenButton).CurrentType = (GUIPokerScreenButton.ButtonType.Text | GUIPokerScreenButton.ButtonType.Disabled);
	}

	public override void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig)
	{
		base.ShowInstantActionsButtons(_StakeConfig);
		// A null config means no action is offered, so both ShowInstantActionsButtons(null) in the
		// phase methods and this path disable the instant buttons.
		if (_StakeConfig == null)
		{
			this.HideInstantActionsButtons();
			return;
		}
		GUIPokerScreenButton.ButtonType buttonType = GUIPokerScreenButton.ButtonType.Text;
		GUIPokerScreenButton.ButtonType disabledButtonType = buttonType | GUIPokerScreenButton.ButtonType.Disabled;
		// Fold is always enabled. Raise is enabled when either a raise or a bet amount is
		// positive.
		this.ButtonFold.CurrentType = buttonType;
		this.ButtonCheck.CurrentType = ((!_StakeConfig.Check) ? disabledButtonType : buttonType);
		this.ButtonCall.CurrentType = ((_StakeConfig.Call <= 0L) ? disabledButtonType : buttonType);
		(this.ButtonRaise as GUIPokerScreenButton).CurrentType = ((_StakeConfig.Raise <= 0L && _StakeConfig.Bet <= 0L) ? disabledButtonType : buttonType);
	}

	public override void HideInstantActionsButtons()
	{
		base.HideInstantActionsButtons();
		GUIPokerScreenButton.ButtonType buttonType = GUIPokerScreenButton.ButtonType.Text | GUIPokerScreenButton.ButtonType.Disabled;
		// Only buttons in text form are disabled here, which leaves deferred toggles alone. Raise
		// is disabled in every case.
		if ((this.ButtonCheck.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) == GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonCheck.CurrentType = buttonType;
		}
		if ((this.ButtonFold.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) == GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonFold.CurrentType = buttonType;
		}
		if ((this.ButtonCall.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) == GUIPokerScreenButton.ButtonType.Text)
		{
			this.ButtonCall.CurrentType = buttonType;
		}
		(this.ButtonRaise as GUIPokerScreenButton).CurrentType = buttonType;
	}

	/// <summary>
	/// Before the first game, when sitting out and with no phase, the same step runs: disable the
	/// deferred group and then, through the null config, the instant group.
	/// </summary>
	protected override void PhaseBeforeFirstGame()
	{
		base.PhaseBeforeFirstGame();
		this.HideDeferredActionsButtons();
		this.ShowInstantActionsButtons(null);
	}

	protected override void PhaseSitout()
	{
		base.PhaseSitout();
		this.HideDeferredActionsButtons();
		this.ShowInstantActionsButtons(null);
	}

	protected override void PhaseNone()
	{
		base.PhaseNone();
		this.HideDeferredActionsButtons();
		this.ShowInstantActionsButtons(null);
	}

	protected override void UpdateActionButtonLabels(long _Amount)
	{
		base.UpdateActionButtonLabels(_Amount);
		if (this.ButtonCall.IsNotNULL())
		{
			// A positive amount switches both the text and toggle styles to their wrap_hd
			// variants. Zero or less uses the plain hd styles.
			this.ButtonCall.TypeTextStyle = UIRender.GetStyle(("poker_panel_button_" + ((_Amount <= 0L) ? "hd" : "wrap_hd")).ToLowerInvariant());
			this.ButtonCall.TypeToggleStyle = UIRender.GetStyle(("poker_panel_toggle_" + ((_Amount <= 0L) ? "hd" : "wrap_hd")).ToLowerInvariant());
		}
	}

	private void ChangeCallButtonState(bool _IgnoreEvents)
	{
		this.ButtonCall.IgnoreEvents = _IgnoreEvents;
	}

	private void CreateTextScreenButton(string _Name, string _Text, UIStyle _TextStyle, Action<UIButton> _Action)
	{
		UIButton button = null;
		// The button variable is declared before Create, so the click delegate can pass the
		// finished button to the action. The button sits at x 0, 160 above the bar's bottom, with
		// a height of 45 and a width measured from the text.
		button = UIButton.Create(this.RootForControlButtons, _Name, new Rect(0f, this.RectInLCS.height - 160f, _TextStyle.CalcScreenWidth(_Text), 45f), _Text, _TextStyle, delegate
		{
			_Action(button);
		}, null);
		button.SetAlpha(0.8f);
	}

	/// <summary>
	/// This is the last computed call amount, used to tell whether a stake event changed what must
	/// be called.
	/// </summary>
	private long m_LastBet;

	/// <summary>
	/// This is the realtime at which the call button was last locked. It starts at zero, so the
	/// first Update releases the button at once.
	/// </summary>
	private float m_LastBetTime;
}
