/*
 * Runs a scripted, offline poker lesson inside a multiview slot. Instantiate picks or refuses a
 * slot, and Create builds the table, tutorial girl image, tip balloon and board, then starts step
 * 1. The lesson is a chain of coroutines, Step1 to Step46, started by name from the balloon's Back
 * and Next handlers. Each step sets its tip, drives the table with fixed cards, stakes and bot
 * moves, then writes its own number into m_CurStepNum, which Back, Next and CloseTutorial all
 * read. Table moves go through DoGameActionCoroutine, and an animated finger presses control-bar
 * buttons because the bar ignores input. Steps 30, 36, 39 and 41 call OnNextButtonClick
 * themselves, so the step after each starts without a Next press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using System.Linq;
using Quareno;

/// <summary>
/// Registers itself as an event presenter at the end of Create and unregisters in DoDestroy;
/// PresentEvent does nothing with what it receives.
/// </summary>
public class PokerTutorial : PokerBase, IEventPresenter
{
	/// <summary>
	/// Total width the balloon loses entering step 15 and regains going back to step 14; spread
	/// over 15 frames that is 100 / 15 ≈ 6.67 per frame.
	/// </summary>
	private const float BALLOON_ANIM_WIDTH_DIFF = 100f;
	/// <summary>
	/// Frame count for the balloon resize in steps 14 and 15 and for the fades in step 32; Step15
	/// also writes this constant into m_CurStepNum, so its value doubles as that step's number.
	/// </summary>
	private const int BALLON_ANIM_FRAMES_COUNT = 15;
	/// <summary>
	/// Chips of the scripted raise in step 32: the slider glides from 20 to this value, the player
	/// raises by it, and John calls it in step 33.
	/// </summary>
	private const float RAISE_AMOUNT = 50f;

	/// <summary>
	/// Moves DoGameActionCoroutine can play; BET changes nothing beyond stopping the seat's timer.
	/// </summary>
	private enum GameAction
	{
		SMALL_BLIND,
		BIG_BLIND,
		FOLD,
		CHECK,
		BET,
		CALL,
		RAISE
	}
	
	/// <summary>
	/// Set at the end of Create; until then Back, Next and the nav-button helpers return at once,
	/// so no step can start on a half-built screen.
	/// </summary>
	private bool m_Initialized;
	/// <summary>
	/// Created on first use in Step19 and reused by steps 23, 29, 32, 39 and 41, which assume it
	/// already exists.
	/// </summary>
	private UIFinger m_Finger;
	/// <summary>
	/// Starts at m_DealerRectSelf for hand one, slides to m_DealerRectJohn in Step36, and Step16
	/// snaps it back.
	/// </summary>
	private UINode m_DealerChip;
	/// <summary>
	/// Created once in Step3; Step32 fades it out and back in HD.
	/// </summary>
	private UINode m_CardCombinationsWindow;
	private UIImage m_TutorialGirl;
	private UIPokerActionInfoBar m_ActionsBar;
	/// <summary>
	/// Chip spots beside the player's seat and John's seat, computed in CreateCommonUI from the
	/// seat rects.
	/// </summary>
	private Rect m_DealerRectSelf;
	private Rect m_DealerRectJohn;
	private GUIPokerTutorialBalloon m_Balloon;
	/// <summary>
	/// Assigned inside the window builder callback in Step3; steps 4 to 12, 22 and 31 highlight
	/// rows in it and ResetTable reverts it.
	/// </summary>
	private UIPokerCardCombinations m_CardCombinations;
	/// <summary>
	/// Taken from the control bar in Step32 and driven only by the script.
	/// </summary>
	private UIRaiseBet m_RaiseControl;
	private UIBoardCards m_BoardCards;
	/// <summary>
	/// Smith sits on position config 0, the player on 4 and John on 8; see
	/// CreateAndInitPokerPlaces.
	/// </summary>
	private UIPokerPlace m_PlaceSelf;
	private UIPokerPlace m_PlaceJohn;
	private UIPokerPlace m_PlaceSmith;
	/// <summary>
	/// Null until steps 14 and 15 create them; from Step16 on, the steps cast and use all three
	/// without null checks.
	/// </summary>
	private GUIPlayerViewPortraitPoker m_PlayerViewSelf;
	private GUIPlayerViewPortraitPoker m_PlayerViewJohn;
	private GUIPlayerViewPortraitPoker m_PlayerViewSmith;
	/// <summary>
	/// Number of the last step that reached its end; 0 before Create, so the first Next starts
	/// Step1.
	/// </summary>
	private int m_CurStepNum;

	/// <summary>
	/// Only when multiview is on and a table view exists does it scan the open views; it then picks
	/// a slot and, unless refused, creates the view there and runs Create on it.
	/// </summary>
	public static void Instantiate(bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.ALL)
	{
		// An unset novice flag is stored as true before any other check.
		if (TexasSettings.Instance.IsNovice == null)
		{
			TexasSettings.Instance.IsNovice = true;
		}

		if (Account.instance.EnableMultiview && TableManager.Instance.HasTableView())
		{
			// If a tutorial view is already open, focus it instead of opening a second one.
			foreach (MultiviewNode view in MultiviewManager.Instance.Views)
			{
				if (view is PokerTutorial)
				{
					MultiviewManager.Instance.SwitchToView(view.Slot);
					return;
				}

				if (view.IsNotNULL())
				{
					// Mode1 refuses while any non-temporary table is open; Mode2 refuses only when
					// a view already holds the requested slot. Either way the blocking view is
					// focused, an error dialog is shown and the error is logged.
					if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1 && view is Table && !((Table) view).IsTemporal ||
					    AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && _Slot == view.Slot)
					{
						MultiviewManager.Instance.SwitchToView(view.Slot);
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
							Language.Get("ERROR_TUTORIAL_ALREADY_TABLE"));
						StatisticManager.LogErrorMessage("ERROR_TUTORIAL_ALREADY_TABLE");
						return;
					}
				}
			}
		}

		// Outside Mode2 the slot is always bottom-right. In Mode2 an explicit slot wins; with ALL,
		// bottom-left is used when only bottom-right holds a Poker view, and the call fails when
		// both do. A Poker view only in bottom-left still leaves bottom-right.
		MultiviewSlot slot = MultiviewSlot.BOTTOM_RIGHT;
		if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
		{
			if (_Slot != MultiviewSlot.ALL)
			{
				slot = _Slot;
			}
			else if (MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT) is Poker &&
					 !(MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT) is Poker))
			{
				slot = MultiviewSlot.BOTTOM_LEFT;
			}
			else if (MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT) is Poker &&
			         MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT) is Poker)
			{
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
					Language.Get("ERROR_TUTORIAL_ALREADY_TABLE"));
				StatisticManager.LogErrorMessage("ERROR_TUTORIAL_ALREADY_TABLE");
				return;
			}
		}

		// Create runs only after the view exists and is attached to the chosen slot.
		PokerTutorial tutorialScreen = MenuUtils.CreateAndAttachView<PokerTutorial>(slot, _Switch);
		tutorialScreen.Create();
	}

	public override bool IsTutorial
	{
		get { return true; }
	}
	public bool PresenterIsEnabled
	{
		// Active only in SD and only while this tutorial's slot is the current multiview slot.
		get { return !AppConfig.IS_HD && MultiviewManager.Instance.CurrentSlot == Slot; }
	}
	public bool SupportsEvent(ServerEventArgs _Args)
	{
		return _Args.HasValidView(UIContentStyle.Table);
	}
	public void PresentEvent(ServerEventArgs _Args)
	{
	}

	/// <summary>
	/// Order matters: session and base screen first, then the control bar and screen or menu, the
	/// girl image, balloon, action bar and board cards, and only then the flag and the first step.
	/// </summary>
	private void Create()
	{
		Session = Session.CreateSingle();
		Initialize(GameID.POKER, false);
		m_PokerScreenPanel = GUIPokerControlBar.Create(m_RootForScreenPanel, RectInLCS, this);
		// The bar never reacts to taps; steps point the finger at its buttons and apply the chosen
		// move themselves.
		m_PokerScreenPanel.IgnoreEvents = true;
		
		if (AppConfig.IS_HD)
		{
			GUIPokerScreen.Instantiate(m_RootForScreen, this);
			GUIPokerMenuHD.Instantiate(m_RootForMenu, "poker_menu", m_RootForMenu.RectInLCS, this, MenuButtonConfigs);
		}
		else
		{
			GUIPokerTutorialScreenSD.Instantiate(this, CloseTutorial);
		}
		
		// HD puts the girl at the left edge above an 88-unit band, SD at the right edge above the
		// SD control panel; the +34 in both branches is taken back below.
		UIStyle hdTutorialGirlStyle = UIRender.GetStyle("tutorial_girl");
		Rect hdTutorialGirlRect;
		if (AppConfig.IS_HD)
		{
			hdTutorialGirlRect = new Rect(
				RectInLCS.x, 
				RectInLCS.height - 88f - hdTutorialGirlStyle.SpriteSize.height + 34 + 2, 
				hdTutorialGirlStyle.SpriteSize.width, 
				hdTutorialGirlStyle.SpriteSize.height);
		}
		else
		{
			hdTutorialGirlRect = new Rect(
				RectInLCS.width - hdTutorialGirlStyle.SpriteSize.width,
				RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT - hdTutorialGirlStyle.SpriteSize.height + 19 + 34,
				hdTutorialGirlStyle.SpriteSize.width,
				hdTutorialGirlStyle.SpriteSize.height);
		}
		// Net result: HD y = height − 88 − spriteHeight + 2, SD y = height − PANEL_HEIGHT −
		// spriteHeight + 19.
		hdTutorialGirlRect.y -= 34f;
		m_TutorialGirl = UIImage.Create(this, "TutorialGirl", hdTutorialGirlRect, hdTutorialGirlStyle);
		// The balloon's Back and Next buttons drive the whole step chain.
		m_Balloon = GUIPokerTutorialBalloon.Instantiate(this, OnBackButtonClick, OnNextButtonClick);
		
		SetScreenMode(ScreenModeType.DownRight);
		m_ActionsBar = UIPokerActionInfoBar.Instantiate(m_RootForBoard, false, 0, 0);
		m_ActionsBar.Hide();
		m_BoardCards = UIBoardCards.Create(m_RootForBoardCards, this, new Vector2(0f, -35f));
		
		// Must come before OnNextButtonClick, whose guard would otherwise drop the call; with
		// m_CurStepNum still 0 that call starts Step1.
		m_Initialized = true;
		
		OnNextButtonClick();
		// Paired with UnregisterPresenter in DoDestroy.
		EventManager.Instance.RegisterPresenter(this);
	}

	protected override void DoDestroy()
	{
		EventManager.Instance.UnregisterPresenter(this);
	}

	protected override void LoadMessage()
	{
	}

	/// <summary>
	/// Returns false while _Player belongs to none of the three scripted views, for example before
	/// step 14 seats anyone.
	/// </summary>
	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		GUIPlayerViewPortraitPoker view = GetPlayerView(_Player);
		if (view.IsNULL())
			return false;
		_Rect = view.RectInWCS;
		return true;
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		// Only the player's own seat can return a gift view; any other ID, including the
		// ulong.MaxValue the bots carry, gives null.
		GUIPlayerViewPortraitPoker view = m_PlayerViewSelf.IsNotNULL() && m_PlayerViewSelf.Player.Info.ID == _PlayerID ? m_PlayerViewSelf : null;
		return view.IsNULL() ? null : view.GiftView;
	}

	/// <summary>
	/// The scripted seats; John and Smith share an ID, so they are told apart by their player.
	/// </summary>
	private GUIPlayerViewPortraitPoker GetPlayerView(PlayerBase _Player)
	{
		// Views are compared by player reference, and null views are skipped, so this is usable
		// before the seats are filled.
		foreach (GUIPlayerViewPortraitPoker view in new[] { m_PlayerViewSelf, m_PlayerViewJohn, m_PlayerViewSmith })
		{
			if (view.IsNotNULL() && view.Player == _Player)
				return view;
		}
		return null;
	}
	
	public override bool EnableMiscButtons
	{
		get { return false; }
	}

	/// <summary>
	/// Reads m_PlaceSelf and m_PlaceJohn, so it needs CreateAndInitPokerPlaces to have set them.
	/// Self spot: x = seat.x − chipWidth − 15, y = seat.y − 5. John's spot: x = seat.xMax −
	/// chipWidth/2 + 5, y = seat.y + 168. Example: a 30-wide chip and a seat at x 400 put the self
	/// spot at 355.
	/// </summary>
	protected override void CreateCommonUI()
	{
		base.CreateCommonUI();
		UIStyle dealerChipStyle = UIRender.GetStyle("dealer_chip");
		m_DealerRectSelf = new Rect(
			m_PlaceSelf.Rect.x - dealerChipStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).width - 15, 
			m_PlaceSelf.Rect.y - 5, 
			dealerChipStyle.SpriteSize.width, 
			dealerChipStyle.SpriteSize.height);
		m_DealerRectJohn = new Rect(
			m_PlaceJohn.Rect.xMax - 0.5f * dealerChipStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).width + 5, 
			m_PlaceJohn.Rect.y + 168, 
			dealerChipStyle.SpriteSize.width, 
			dealerChipStyle.SpriteSize.height);
		
		m_DealerChip = UIImage.Create(m_RootForBoard, "DealerChip", m_DealerRectSelf, dealerChipStyle);
	}
	
	protected override void CreateAndInitPokerPlaces()
	{
		PlacePositionConfig[] placePositionConfigs = DefaultPositions;
		// Configs 0 and 8 are moved to y −410, with different x for HD and SD, before their seats
		// are built.
		placePositionConfigs[0].Position = new Vector2((AppConfig.IS_HD) ? 50 : 20, -410.0f);
		placePositionConfigs[8].Position = new Vector2((AppConfig.IS_HD) ? -290.0f : -230.0f, -410.0f);
		// The same three indices go to every CreatePlace call; the third argument numbers the
		// seats 0, 1 and 2.
		int[] disabledPlaces = new []{0, 4, 8};

		m_PlaceSmith = placePositionConfigs[0].CreatePlace(m_RootForPokerPlaces, disabledPlaces, 0, this);
		m_PlaceSelf = placePositionConfigs[4].CreatePlace(m_RootForPokerPlaces, disabledPlaces, 1, this);
		m_PlaceJohn = placePositionConfigs[8].CreatePlace(m_RootForPokerPlaces, disabledPlaces, 2, this);

		// Empty chairs stay visible until steps 14 and 15 seat a player view and hide them.
		m_PlaceSmith.ShowChair();
		m_PlaceSelf.ShowChair();
		m_PlaceJohn.ShowChair();
	}

	/// <summary>
	/// Back does not always go one step back. Steps 1 to 15 step back by one, any step from 16 to
	/// 35 restarts Step16, and any step after 35 restarts Step35. Examples: at 10 it runs Step9, at
	/// 16 it replays Step16, at 29 it runs Step16, at 40 it runs Step35. This is why Step16 and
	/// Step35 rebuild the table from fixed values.
	/// </summary>
	private void OnBackButtonClick()
	{
		if (!m_Initialized)
		{
			return;
		}
		
		int prevStepNum = m_CurStepNum - 1;
		if (m_CurStepNum >= 16 && m_CurStepNum <= 35)
		{
			prevStepNum = 16;
		}
		else if (m_CurStepNum > 35)
		{
			prevStepNum = 35;
		}
		// At step 1 the target would be 0, which is logged and ignored; Step1 also turns Back off.
		if (prevStepNum <= 0)
		{
			Print.LogError(string.Format("Invalid nextStepNum={0}. Should be greater than 0.", prevStepNum));
			return;
		}
		// Unity's string overload starts the coroutine by name with false as _IsForward, so the
		// StepN methods are found only by name and renaming one breaks navigation to it.
		string methodName = GetStepCoroutineName(prevStepNum);
		StartCoroutine(methodName, false);
	}
	
	/// <summary>
	/// Always advances by one: from m_CurStepNum N it starts StepN+1 with _IsForward true.
	/// </summary>
	private void OnNextButtonClick()
	{
		if (!m_Initialized)
		{
			return;
		}
		
		int nextStepNum = m_CurStepNum + 1;
		string methodName = GetStepCoroutineName(nextStepNum);
		StartCoroutine(methodName, true);
	}

	/// <summary>
	/// Example: 7 gives "Step7", the method name that StartCoroutine looks up.
	/// </summary>
	private string GetStepCoroutineName(int _StepNum)
	{
		return string.Format("Step{0}", _StepNum);
	}

	/// <summary>
	/// Does nothing if the view already exists. Otherwise it builds a PlayerTutorialPoker under
	/// this object from the account's balance, avatar, ID and nick, with DAmount fixed at 200 as
	/// for the bots, and seats its view at m_PlaceSelf.
	/// </summary>
	private void CreateSelfPlayerView()
	{
		if (m_PlayerViewSelf.IsNULL())
		{
			PlayerTutorialPoker newPlayer = Utility.CreateObject<PlayerTutorialPoker>(transform, "SelfPlayer");
			PokerPlayerInfo playerInfo = new PokerPlayerInfo
			{
				Amount = Account.instance.Info.RealAmount,
				Avatar = Account.instance.Info.Avatar,
				DAmount = 200,
				ID = Account.instance.ID,
				Nick = Account.instance.Info.Nick
			};
			newPlayer.Initialize(this, playerInfo);
			m_PlayerViewSelf = GUIPlayerViewPortraitMultipleCards.Instantiate(m_RootForBoard, this, m_PlaceSelf, newPlayer);
		}
	}

	/// <summary>
	/// Same build as the player's own seat, but with an empty avatar, the nick John, ulong.MaxValue
	/// as ID and no amount set.
	/// </summary>
	private void CreateJohnPlayerView()
	{
		if (m_PlayerViewJohn.IsNULL())
		{
			PlayerTutorialPoker newPlayer = Utility.CreateObject<PlayerTutorialPoker>(transform, "JohnPlayer");
			PokerPlayerInfo playerInfo = new PokerPlayerInfo
			{
				Avatar = string.Empty,
				DAmount = 200,
				ID = ulong.MaxValue,
				Nick = "John"
			};
			newPlayer.Initialize(this, playerInfo);
			m_PlayerViewJohn = GUIPlayerViewPortraitMultipleCards.Instantiate(m_RootForBoard, this, m_PlaceJohn, newPlayer);
		}
	}
	
	/// <summary>
	/// Mirrors CreateJohnPlayerView for Smith's seat at m_PlaceSmith.
	/// </summary>
	private void CreateSmithPlayerView()
	{
		if (m_PlayerViewSmith.IsNULL())
		{
			PlayerTutorialPoker newPlayer = Utility.CreateObject<PlayerTutorialPoker>(transform, "SmithPlayer");
			PokerPlayerInfo playerInfo = new PokerPlayerInfo
			{
				Avatar = string.Empty,
				DAmount = 200,
				ID = ulong.MaxValue,
				Nick = "Smith"
			};
			newPlayer.Initialize(this, playerInfo);
			m_PlayerViewSmith = GUIPlayerViewPortraitMultipleCards.Instantiate(m_RootForBoard, this, m_PlaceSmith, newPlayer);
		}
	}

	/// <summary>
	/// Steps call this once their animations end; before Create finishes it is a no-op.
	/// </summary>
	private void EnableNavButtons()
	{
		if (!m_Initialized)
		{
			return;
		}
		m_Balloon.SetBackButtonState(true);
		m_Balloon.SetNextButtonState(true);
	}

	/// <summary>
	/// Called at the start of animated steps so Back and Next cannot be pressed while the step is
	/// still yielding.
	/// </summary>
	private void DisableNavButtons()
	{
		if (!m_Initialized)
		{
			return;
		}
		m_Balloon.SetBackButtonState(false);
		m_Balloon.SetNextButtonState(false);
	}

	/// <summary>
	/// Empties the table before a deal: used by Step16 and Step35. Needs all three player views and
	/// the combinations content, which steps 3, 14 and 15 create on the way forward. Stacks are set
	/// by the calling steps, not here.
	/// </summary>
	private void ResetTable()
	{
		m_PlayerViewSelf.ResetToDefaultState();
		m_PlayerViewJohn.ResetToDefaultState();
		m_PlayerViewSmith.ResetToDefaultState();

		m_BoardCards.DeleteAllCards(true);
		
		CombinationLabel.Hide();
		m_CardCombinations.RevertToNormalState();
		m_ActionsBar.Hide();
		// Clears dimming on any card the board still lists after the delete call, such as those
		// dimmed at a showdown.
		foreach (UIPokerCard card in m_BoardCards.Cards)
		{
			card.DisableDim();
		}
	}

	/// <summary>
	/// Plays one scripted move on a seat and updates that player's state label, stake, money and
	/// the stake shown on the view, with a sound per move.
	/// </summary>
	private IEnumerator DoGameActionCoroutine(GUIPlayerViewPortraitPoker _PlayerView, GameAction _Action, float _Amount, bool _WithTimeout = true)
	{
		// The cast throws if the view's player is not a PlayerPoker.
		PlayerPoker player = (PlayerPoker) _PlayerView.Player;
		// With timeout, the seat shows a 60-second countdown for one second, so the bot's move
		// appears after a one-second pause.
		if (_WithTimeout)
		{
			_PlayerView.StartTimeout(60f);
			yield return new WaitForSeconds(1f);
		}
		// Always called, so it also ends a longer countdown started earlier, such as the
		// 300-second one a step gives the player before the finger presses a button.
		_PlayerView.StopTimeout();

		switch (_Action)
		{
				// Blinds overwrite Stake instead of adding to it, so they must open a hand; Money
				// still drops. Example: Step16 sets money to 200, and John's small blind of 10
				// leaves Stake 10 and Money 190.
				case GameAction.SMALL_BLIND:
				{
					player.State = "POKER_PLAYER_SMALL_BLIND";
					player.Stake = _Amount;
					player.Money -= _Amount;
					_PlayerView.SetStake(player.Stake);
					SoundStore.PlaySfx2D("PostBet");
				}
				break;
				
				case GameAction.BIG_BLIND:
				{
					player.State = "POKER_PLAYER_BIG_BLIND";
					player.Stake = _Amount;
					player.Money -= _Amount;
					_PlayerView.SetStake(player.Stake);
					SoundStore.PlaySfx2D("PostBet");
				}
				break;
				
				case GameAction.FOLD:
				{
					player.State = "POKER_PLAYER_FOLD";
					_PlayerView.ShowDim();
					_PlayerView.HidePocketCards(true);
					SoundStore.PlaySfx2D("PostFold");
				}
				break;
				
				case GameAction.CHECK:
				{
					player.State = "POKER_PLAYER_CHECK";
					SoundStore.PlaySfx2D("PlayerCheck");
				}
				break;
				
				// No label, stake or sound; only the timer stop above takes effect.
				case GameAction.BET:
				break;
				
				// Calls add to the stake already posted: John's blind of 10 plus his call of 10 in
				// Step20 gives Stake 20 and Money 180.
				case GameAction.CALL:
				{
					player.State = "POKER_PLAYER_CALL";
					player.Stake += _Amount;
					player.Money -= _Amount;
					_PlayerView.SetStake(player.Stake);
					SoundStore.PlaySfx2D("PostBet");
				}
				break;
				
				// _Amount is the extra chips put in, not the new total: John's raise of 40 in
				// Step26 takes his stake from 20 to 60 and his money from 180 to 140.
				case GameAction.RAISE:
				{
					player.State = "POKER_PLAYER_RAISE";
					player.Stake += _Amount;
					player.Money -= _Amount;
					_PlayerView.SetStake(player.Stake);
					SoundStore.PlaySfx2D("PostRaise");
				}
				break;
		}
	}
	
	protected override List<UIMenu.ButtonConfig> MenuButtonConfigs
	{
		get
		{
			List<UIMenu.ButtonConfig> result = new List<UIMenu.ButtonConfig>();
			// Leave exists only outside multiview; it reports the lesson through CloseTutorial and
			// then quits to the menu.
			if (!Account.instance.EnableMultiview)
			{
				result.Add(new UIMenu.ButtonConfig(
					"GAME_MENU_LEAVE",
					() =>
					{
						CloseTutorial();
						QuitToMenu(false, false);
					}));
			}

			// Stand up and sit out get no action and a lambda that always returns false.
			result.Add(new UIMenu.ButtonConfig("GAME_MENU_STANDUP", null, () => { return false; }));
			result.Add(new UIMenu.ButtonConfig("GAME_MENU_SIT_OUT", null, () => { return false; }));

			return result;
		}
	}

	/// <summary>
	/// Skips the call when the girl image is absent.
	/// </summary>
	private void SetTutorialGirlAlpha(float _Alpha)
	{
		if (m_TutorialGirl.IsNotNULL())
		{
			m_TutorialGirl.SetAlpha(_Alpha);
		}
	}

	/// <summary>
	/// Counts the lesson as completed for analytics only once step 22 has been reached; the reached
	/// step is logged either way. Called from the SD screen's close callback, the Leave item and
	/// the Play Now button.
	/// </summary>
	private void CloseTutorial()
	{
		if (m_CurStepNum >= 22)
		{
			AnalyticsManager.TrackTutorialComplete();
		}
		StatisticManager.LogPokerTutorialFinished(m_CurStepNum);
	}
	#region Steps

	/// <summary>
	/// Opening step: all three chairs are shown, Back is turned off because there is no step 0 and
	/// Next is turned on; the tip is formatted with the localized tutorial name.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step1(bool _IsForward)
	{
		m_PlaceSelf.ShowChair();
		m_PlaceJohn.ShowChair();
		m_PlaceSmith.ShowChair();
		
		m_Balloon.SetTipText(Language.Format("POKER_TUTORIAL_TIP_1", Language.Get(AppConfig.TUTORIAL_NAME)));
		m_Balloon.SetBackButtonState(false);
		m_Balloon.SetNextButtonState(true);
		m_CurStepNum = 1;
		yield return null;
	}

	/// <summary>
	/// Steps 2 to 12 set only the tip, enable both buttons and, from step 4 on, highlight one hand
	/// ranking, from high card up to straight flush.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step2(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_2"));
		EnableNavButtons();
		m_CurStepNum = 2;
		yield return null;
	}

	/// <summary>
	/// Creates the combinations window the first time it is reached in either direction, then
	/// reverts any highlight, which also clears Step4's when coming back.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step3(bool _IsForward)
	{
		if (m_CardCombinationsWindow.IsNULL())
		{
			Rect frameRect = RectInLCS;
			if (AppConfig.IS_HD)
			{
				// In HD the window takes the rect of the animator's combination-panel button in
				// its current mode, falling back to the whole screen rect with a logged error; SD
				// uses a fixed 300 × 568 frame at (10, 8).
				Rect? cardCombinationsWindowRect = ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CombinationPanel);
				if (cardCombinationsWindowRect != null)
				{
					frameRect = cardCombinationsWindowRect.Value;
				}
				else
				{
					Print.LogError("No rect for combinations panel found!");
				}
			}
			else
			{
				frameRect = new Rect(10f, 8f, 300f, 568f);
			}
			// The builder callback creates the content inside the frame's inner rect, stores it in
			// m_CardCombinations and returns its rect to the frame; padding is 5/5/4/4 in HD and
			// 10/15/8/8 in SD.
			m_CardCombinationsWindow = UIWindowFrame.Create(
				this,
				"combinations_window",
				frameRect,
				(frame, windowRect) =>
					{
						m_CardCombinations = UIPokerCardCombinations.Create(frame, "combinations_content", windowRect, this);
						return m_CardCombinations.Rect;
					},
				null, 
				(AppConfig.IS_HD) ? new RectOffset(5, 5, 4, 4) : new RectOffset(10, 15, 8, 8), false);
		}
		
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_3"));
		EnableNavButtons();
		
		m_CardCombinations.RevertToNormalState();
		m_CurStepNum = 3;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step4(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_4"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.HighCard);
		m_CurStepNum = 4;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step5(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_5"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.Pair);
		m_CurStepNum = 5;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step6(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_6"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.TwoPairs);
		m_CurStepNum = 6;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step7(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_7"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.ThreeOfKind);
		m_CurStepNum = 7;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step8(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_8"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.Straight);
		m_CurStepNum = 8;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step9(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_9"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.Flush);
		m_CurStepNum = 9;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step10(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_10"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.FullHouse);
		m_CurStepNum = 10;
		yield return null;
	}
	
	[UsedImplicitly]
	private IEnumerator Step11(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_11"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.FourOfKind);
		m_CurStepNum = 11;
		yield return null;
	}

	[UsedImplicitly]
	private IEnumerator Step12(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_12"));
		EnableNavButtons();
		m_CardCombinations.HighlightCombination(CardCombination.StraightFlush);
		m_CurStepNum = 12;
		yield return null;
	}

	/// <summary>
	/// Undoes Step14 when coming back: hides the player's seat view without destroying it, shows
	/// the empty chair again and clears Step12's highlight.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step13(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_13"));
		EnableNavButtons();
		if (m_PlayerViewSelf.IsNotNULL())
		{
			m_PlayerViewSelf.gameObject.SetActive(false);
		}
		m_PlaceSelf.ShowChair();
		m_CardCombinations.RevertToNormalState();
		m_CurStepNum = 13;
		yield return null;
	}

	/// <summary>
	/// Seats the player, creating the view the first time and reactivating it after Step13; in HD a
	/// chat line announces the entry with the current time.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step14(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_14"));
		EnableNavButtons();
		if (m_PlayerViewSelf.IsNULL())
		{
			CreateSelfPlayerView();
		}
		m_PlayerViewSelf.gameObject.SetActive(true);
		m_PlaceSelf.HideChair();
		if (AppConfig.IS_HD)
		{
			string text = Language.Format(
				"POKER_CHAT_PLAYER_ENTERED_GAME",
				DateTime.Now.ToString("HH:mm"),
				m_PlayerViewSelf.Player.Info.Nick);
			AddChatText(new ChatText{ Text = text, Date = DateTime.Now });
		}

		// Runs only on the way back from 15: the bots are hidden but kept, their chairs return and
		// the balloon widens again. Over 15 frames SD moves x left and grows width by 100/15 each,
		// a total of −100 x and +100 width that keeps the right edge fixed; HD grows width only.
		if (!_IsForward)
		{
			DisableNavButtons();
			if (m_PlayerViewJohn.IsNotNULL())
			{
				m_PlayerViewJohn.gameObject.SetActive(false);
			}
			if (m_PlayerViewSmith.IsNotNULL())
			{
				m_PlayerViewSmith.gameObject.SetActive(false);
			}
			m_PlaceJohn.ShowChair();
			m_PlaceSmith.ShowChair();
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				m_Balloon.Rect = new Rect(
					m_Balloon.Rect.x - ((AppConfig.IS_HD) ? 0f : BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT),
					m_Balloon.Rect.y,
					m_Balloon.Rect.width + BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT,
					m_Balloon.Rect.height);
				yield return new WaitForEndOfFrame();
			}
			EnableNavButtons();
		}
		m_CurStepNum = 14;
		yield return null;
	}

	/// <summary>
	/// Forward only: creates or reactivates both bots, hides their chairs, announces them in HD
	/// chat and narrows the balloon by the 100 units Step14 adds back. Back from 16 replays 16, so
	/// later steps never return here.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step15(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_15"));
		if (_IsForward)
		{
			DisableNavButtons();
			if (m_PlayerViewJohn.IsNULL())
			{
				CreateJohnPlayerView();
			}
			if (m_PlayerViewSmith.IsNULL())
			{
				CreateSmithPlayerView();
			}
			m_PlayerViewJohn.gameObject.SetActive(true);
			m_PlayerViewSmith.gameObject.SetActive(true);
			m_PlaceJohn.HideChair();
			m_PlaceSmith.HideChair();
			if (AppConfig.IS_HD)
			{
				string johnEnteredText = Language.Format(
					"POKER_CHAT_PLAYER_ENTERED_GAME",
					DateTime.Now.ToString("HH:mm"),
					m_PlayerViewJohn.Player.Info.Nick);
				AddChatText(new ChatText{ Text = johnEnteredText, Date = DateTime.Now });
				string smithEnteredText = Language.Format(
					"POKER_CHAT_PLAYER_ENTERED_GAME",
					DateTime.Now.ToString("HH:mm"),
					m_PlayerViewSmith.Player.Info.Nick);
				AddChatText(new ChatText{ Text = smithEnteredText, Date = DateTime.Now });
			}

			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				m_Balloon.Rect = new Rect(
					m_Balloon.Rect.x + ((AppConfig.IS_HD) ? 0f : BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT),
					m_Balloon.Rect.y,
					m_Balloon.Rect.width - BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT,
					m_Balloon.Rect.height);
				yield return new WaitForEndOfFrame();
			}
			EnableNavButtons();
		}
		// The constant equals 15, so step 15 is recorded.
		m_CurStepNum = BALLON_ANIM_FRAMES_COUNT;
		yield return null;
	}

	/// <summary>
	/// Start of hand one and the landing point of every Back pressed from steps 16 to 35: the table
	/// is reset, the dealer chip snaps to the player's seat, and John posts 10 and Smith 20, each
	/// after a one-second pause.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step16(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_16"));
		DisableNavButtons();
		ResetTable();
		m_DealerChip.Rect = m_DealerRectSelf;

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		// Stacks are reassigned so replaying the hand always starts from 200 each.
		playerSmith.Money = playerJohn.Money = playerSelf.Money = 200;

		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.SMALL_BLIND, 10, true));
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.BIG_BLIND, 20, true));
		EnableNavButtons();
		m_CurStepNum = 16;
		yield return null;
	}
	
	/// <summary>
	/// Forward only: the bots get pocket cards 1.5 s apart, the player gets J♣ K♣, then a
	/// 300-second turn starts with call 20 or raise 40. Going back from 18 only restores the tip
	/// and keeps the dealt cards.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step17(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_17"));
		if (_IsForward)
		{
			DisableNavButtons();
			m_PlayerViewJohn.DealPocketCards(true);
			yield return new WaitForSeconds(1.5f);
			m_PlayerViewSmith.DealPocketCards(true);
			yield return new WaitForSeconds(1.5f);
			CardInfo[] selfCards = new []
			{
				new CardInfo(CardSuite.Clubs, CardValue.Jack),
				new CardInfo(CardSuite.Clubs, CardValue.King),
			};
			m_PlayerViewSelf.DealPlayerCards(selfCards, true);
			yield return new WaitForSeconds(1.5f);
			SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
			m_PlayerViewSelf.StartTimeout(300f);
			m_ActionsBar.RecalculateText(false, 20, 40);
			m_ActionsBar.Show();
			// The cast relies on the control bar being the SD type whenever IS_HD is false; SD
			// shows its actions panel explicitly.
			if (!AppConfig.IS_HD)
			{
				((GUIPokerControlBarSD) (m_PokerScreenPanel)).ShowActionsPanel();
			}
			// Call 20 matches Smith's big blind; the same 20 and 40 go to the actions bar text
			// above.
			PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
			{
				Bet = 0,
				Call = 20,
				Check = false,
				Max = 100,
				Raise = 40
			};
			m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
			yield return new WaitForSeconds(0.3f);
			EnableNavButtons();
		}
		m_CurStepNum = 17;
		yield return null;
	}

	/// <summary>
	/// Tip only; the player's turn from Step17 stays on screen.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step18(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_18"));
		EnableNavButtons();
		m_CurStepNum = 18;
		yield return null;
	}

	/// <summary>
	/// First scripted tap: the finger moves to the Call button's world-space center, touches and
	/// lifts. The buttons and bar are then hidden and the player's call of 20 is applied at once,
	/// taking money from 200 to 180, and John's countdown marks him as next.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step19(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_19"));
		DisableNavButtons();
		
		if (m_Finger.IsNULL())
		{
			m_Finger = UIFinger.Instantiate(
				this, 
				(AppConfig.IS_HD) ? UIRender.GetStyle("tutorial_finger_hd") : UIRender.GetStyle("tutorial_finger"));
		}

		Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
		yield return m_Finger.MoveTouchRemove(callButtonRect.center, 1f, 0.3f);
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.CALL, 20, false));
		m_PlayerViewJohn.StartTimeout(300f);
		
		EnableNavButtons();
		m_CurStepNum = 19;
		yield return null;
	}

	/// <summary>
	/// John completes his small blind with an instant call of 10, then Smith checks after the
	/// one-second timeout.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step20(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_20"));
		DisableNavButtons();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CALL, 10, false));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.CHECK, 0));
		EnableNavButtons();
		m_CurStepNum = 20;
		yield return null;
	}
	
	/// <summary>
	/// Flop: emptying every State removes the previous round's action labels, then the board is
	/// rebuilt without animation as J♦ 9♣ 2♣, so Cards[0] is J♦. The player may now check (Call 0,
	/// Check true) or raise 20.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step21(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_21"));
		DisableNavButtons();

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		List<CardInfo> flopCards = new List<CardInfo>
		{
			new CardInfo(CardSuite.Diamonds, CardValue.Jack),
			new CardInfo(CardSuite.Clubs, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Two),
		};
		m_BoardCards.ResetCardsHighlight();
		m_BoardCards.DeleteAllCards(false);
		m_BoardCards.CreateCards(flopCards.ToArray());
		yield return new WaitForSeconds(0.9f);
		
		SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
		m_PlayerViewSelf.StartTimeout(300f);
		PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
		{
			Bet = 0,
			Call = 0,
			Check = true,
			Max = 100,
			Raise = 20
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
		m_ActionsBar.RecalculateText(true, 0, 20);
		m_ActionsBar.Show();
		EnableNavButtons();
		m_CurStepNum = 21;
		yield return null;
	}
	
	/// <summary>
	/// Explains the pair of jacks by highlighting Cards[0] (J♦) and the player's PlayerCards[0]
	/// (J♣). Reaching this step is what CloseTutorial counts as completion.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step22(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_22"));
		DisableNavButtons();

		CombinationLabel.Show(CardCombination.Pair);
		m_CardCombinations.HighlightCombination(CardCombination.Pair);
		m_BoardCards.Cards[0].EnableHighlight();
		m_PlayerViewSelf.PlayerCards[0].EnableHighlight();
		
		yield return new WaitForSeconds(1.5f);
		EnableNavButtons();
		m_CurStepNum = 22;
		yield return null;
	}
	
	/// <summary>
	/// The finger presses Check, the player's check is applied instantly and John's turn timer
	/// starts.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step23(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_23"));
		DisableNavButtons();
		
		Rect checkButtonRect = m_PokerScreenPanel.ButtonCheck.RectInWCS;
		yield return m_Finger.MoveTouchRemove(checkButtonRect.center, 1f, 0.3f);
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.CHECK, 0, false));
		m_PlayerViewJohn.StartTimeout(300f);
		EnableNavButtons();
		m_CurStepNum = 23;
		yield return null;
	}

	/// <summary>
	/// John checks at once, then Smith after his one-second timeout.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step24(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_24"));
		DisableNavButtons();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CHECK, 0, false));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.CHECK, 0));
		EnableNavButtons();
		m_CurStepNum = 24;
		yield return null;
	}
	
	/// <summary>
	/// Turn: after a one-second pause the labels are cleared and Q♠ goes into board slot 3, the
	/// fourth card.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step25(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_25"));
		DisableNavButtons();
		yield return new WaitForSeconds(1);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		CardInfo turnCard = new CardInfo(CardSuite.Spades, CardValue.Queen);
		m_BoardCards.CreateCard(3, turnCard, 0);
		
		yield return new WaitForSeconds(0.8f);
		m_PlayerViewJohn.StartTimeout(300f);
		EnableNavButtons();
		m_CurStepNum = 25;
		yield return null;
	}
	
	/// <summary>
	/// John raises 40 (stake 20 → 60) and Smith folds, which dims his seat and hides his cards; the
	/// player is then offered call 40 or raise 80.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step26(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_26"));
		DisableNavButtons();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.RAISE, 40, false));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.FOLD, 0));

		SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
		m_PlayerViewSelf.StartTimeout(300f);
		
		PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
		{
			Bet = 0,
			Call = 40,
			Check = false,
			Max = 100,
			Raise = 80
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
		m_ActionsBar.RecalculateText(false, 40, 80);
		m_ActionsBar.Show();
		yield return new WaitForSeconds(0.5f);

		EnableNavButtons();
		m_CurStepNum = 26;
		yield return null;
	}

	/// <summary>
	/// Steps 27 and 28 change only the tip and leave the buttons as Step26 enabled them.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step27(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_27"));
		m_CurStepNum = 27;
		yield return null;
	}
	
	[UsedImplicitly]
	private IEnumerator Step28(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_28"));
		m_CurStepNum = 28;
		yield return null;
	}
	
	/// <summary>
	/// The finger presses Call and the player's 40 takes stake from 20 to 60 and money from 180 to
	/// 140.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step29(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_29"));
		DisableNavButtons();
		yield return new WaitForSeconds(1f);

		Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
		yield return m_Finger.MoveTouchRemove(callButtonRect.center, 1f, 0.3f);
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.CALL, 40, false));

		EnableNavButtons();
		m_CurStepNum = 29;
		yield return null;
	}
	
	/// <summary>
	/// River: 5♣ goes into slot 4, giving the player five clubs, and the check or raise-20 choice
	/// is shown.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step30(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_30"));
		DisableNavButtons();
		yield return new WaitForSeconds(1f);
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		CardInfo riverCard = new CardInfo(CardSuite.Clubs, CardValue.Five);
		m_BoardCards.CreateCard(4, riverCard, 0);
		
		yield return new WaitForSeconds(0.8f);
		
		SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
		m_PlayerViewSelf.StartTimeout(300f);
		PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
		{
			Bet = 0,
			Call = 0,
			Check = true,
			Max = 100,
			Raise = 20
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
		m_ActionsBar.RecalculateText(true, 0, 20);
		m_ActionsBar.Show();
		
		yield return new WaitForSeconds(1f);
		EnableNavButtons();
		m_CurStepNum = 30;
		yield return null;
		
		// Runs after m_CurStepNum is 30 and one more frame has passed, so Next starts Step31
		// without a press.
		OnNextButtonClick();
	}

	/// <summary>
	/// Flush: the highlight moves off J♦ (Cards[0]) onto the board clubs 9♣, 2♣ and 5♣ (slots 1, 2
	/// and 4) and the player's K♣; the player's J♣ stays highlighted from Step22 as the fifth club.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step31(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_31"));
		DisableNavButtons();

		CombinationLabel.Show(CardCombination.Flush);
		m_CardCombinations.HighlightCombination(CardCombination.Flush);
		m_BoardCards.Cards[0].DisableHighlight();
		m_BoardCards.Cards[1].EnableHighlight();
		m_BoardCards.Cards[2].EnableHighlight();
		m_BoardCards.Cards[4].EnableHighlight();
		m_PlayerViewSelf.PlayerCards[1].EnableHighlight();
		
		yield return new WaitForSeconds(1.5f);
		EnableNavButtons();
		m_CurStepNum = 31;
		yield return null;
	}
	
	/// <summary>
	/// Scripted raise: after 2.5 s the side panel fades out, the finger taps Raise, drags the
	/// slider from 20 to 50 and taps Raise again, the raise is applied, and the panel fades back
	/// in.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step32(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_32"));
		DisableNavButtons();

		yield return new WaitForSeconds(2.5f);
		if (AppConfig.IS_HD)
		{
			// Alpha = 1 − (i + 1) / 15 gives about 0.933 on the first frame and exactly 0 on the
			// 15th; HD fades the combinations window, SD fades the balloon and girl.
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				float alpha = 1f - (i + 1f) / BALLON_ANIM_FRAMES_COUNT;
				m_CardCombinationsWindow.SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				float alpha = 1f - (i + 1f) / BALLON_ANIM_FRAMES_COUNT;
				m_Balloon.SetAlpha(alpha);
				SetTutorialGirlAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
		}

		Rect raiseButtonRect = m_PokerScreenPanel.ButtonRaise.RectInWCS;
		yield return m_Finger.MoveAndClick(raiseButtonRect.center, 1f, 0.3f);

		// The slider ignores input so only the script moves it; Show(20, 140, 20, true) opens it
		// before the finger goes down on the 20 position.
		m_RaiseControl = m_PokerScreenPanel.RaiseControlSlider;
		m_RaiseControl.IgnoreEvents = true;
		m_RaiseControl.Show(20, 140, 20, true);
		m_RaiseControl.CurrentState = UIRaiseBet.State.Normal;
		float time = 0f;
		Vector2 fingerpos = m_RaiseControl.CenterForValue(20);
		// The finger is placed 15 units off the slider position on y, here and on every frame of
		// the drag.
		fingerpos.y += 15f;
		yield return m_Finger.MoveAndTouch(fingerpos, 0.5f, 0.3f);
		m_RaiseControl.Slider.Pressed = true;
		// For two seconds the value eases from 20 to 50 with SmoothStep and the finger follows it;
		// time grows by TimeProvider.DeltaTime after each frame. Example: at 1 s the value is
		// SmoothStep(20, 50, 0.5) = 35.
		while (time < 2f)
		{
			float newVal = Mathf.SmoothStep(20, RAISE_AMOUNT, time / 2f);
			m_RaiseControl.UpdateVal(newVal, true);
			fingerpos = m_RaiseControl.CenterForValue(newVal);
			fingerpos.y += 15f;
			m_Finger.MoveInstant(fingerpos);
			yield return new WaitForEndOfFrame();
			time += TimeProvider.DeltaTime;
		}
		// Sets exactly 50, since the loop stops at whatever value its last frame reached.
		m_RaiseControl.UpdateVal(RAISE_AMOUNT, true);
		m_Finger.TouchUp(0.5f);
		m_RaiseControl.Slider.Pressed = false;
		m_RaiseControl.CurrentState = UIRaiseBet.State.Normal;
		raiseButtonRect = m_PokerScreenPanel.ButtonRaise.RectInWCS;
		// This finger call is not yielded; the step paces itself with the fixed 2.3 s wait below.
		m_Finger.MoveTouchRemove(raiseButtonRect.center, 1f);
		
		yield return new WaitForSeconds(2.3f);
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		m_RaiseControl.Hide();
		// The player raises 50: stake 60 → 110, money 140 → 90.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.RAISE, RAISE_AMOUNT, false));

		// Alpha (i + 1) / 15 climbs to exactly 1 on the 15th frame.
		if (AppConfig.IS_HD)
		{
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				float alpha = (i + 1f) / BALLON_ANIM_FRAMES_COUNT;
				m_CardCombinationsWindow.SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
			{
				float alpha = (i + 1f) / BALLON_ANIM_FRAMES_COUNT;
				m_Balloon.SetAlpha(alpha);
				SetTutorialGirlAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
		}
		
		EnableNavButtons();
		m_CurStepNum = 32;
		yield return null;
	}
	
	/// <summary>
	/// John calls the 50 after his one-second timeout (stake 60 → 110), then both labels are
	/// cleared.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step33(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_33"));
		DisableNavButtons();
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CALL, RAISE_AMOUNT));
		yield return new WaitForSeconds(0.5f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
		playerJohn.State = playerSelf.State = string.Empty;
		
		yield return new WaitForSeconds(1f);
		EnableNavButtons();
		m_CurStepNum = 33;
		yield return null;
	}
	
	/// <summary>
	/// The player's showdown: state, stake (280) and money (350) are set to fixed figures rather
	/// than summed from the hand. Both cards are shown above the avatar with the winner effect, and
	/// the two non-club board cards, J♦ and Q♠ in slots 0 and 3, are dimmed.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step34(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_34"));
		DisableNavButtons();
		yield return new WaitForSeconds(1f);
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		playerSelf.State = "POKER_PLAYER_FLUSH";
		playerSelf.Stake = 280;
		playerSelf.Money = 350;
		m_PlayerViewSelf.SetStake(playerSelf.Stake);
		CardInfo[] playerCards = m_PlayerViewSelf.PlayerCards.Select(_Item => _Item.Card).ToArray();
		m_PlayerViewSelf.ShowCardsAboveAvatar(playerCards);
		m_PlayerViewSelf.EnableWinnerEffect();
		
		m_BoardCards.Cards[0].EnableDim();
		m_BoardCards.Cards[3].EnableDim();
		
		if (AppConfig.IS_HD)
		{
			// The HD chat line lists the five clubs with the localized suit name.
			string suiteClubs = Language.Get("POKER_CARD_SUITE_CLUBS"); 
			string text = Language.Format(
				"POKER_CHAT_PLAYER_WON",
				DateTime.Now.ToString("HH:mm"),
				playerSelf.Info.Nick,
				Utility.ToDisplayCurrencyString(280, true, false, false),
				Language.Get("POKER_PLAYER_FLUSH"),
				string.Format("K{0} J{0} 2{0} 5{0} 9{0}", suiteClubs)
			);
			AddChatText(new ChatText{ Text = text, Date = DateTime.Now });
		}
		
		EnableNavButtons();
		m_CurStepNum = 34;
		yield return null;
	}

	/// <summary>
	/// Between hands: after half a second the table is reset and both bots go back to 200, while
	/// the player's money keeps Step34's value. Back from any later step lands here.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step35(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_35"));
		DisableNavButtons();
		yield return new WaitForSeconds(0.5f);
		ResetTable();

		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		playerJohn.Money = 200;
		playerSmith.Money = 200;

		EnableNavButtons();
		m_CurStepNum = 35;
		yield return null;
	}
	
	/// <summary>
	/// Hand two: the dealer chip glides to John's spot, Smith posts 10, the player posts 20 as big
	/// blind and the player gets 4♣ A♠. Smith then raises 30 (stake 10 → 40), and the step chains
	/// into Step37.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step36(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_36"));
		DisableNavButtons();

		float time = 0f;
		Rect startRect = m_DealerChip.Rect;
		Rect finishRect = m_DealerRectJohn;
		// SmoothStep on x and y over one second: at time 0.5 the factor is 0.5, so the chip sits
		// at the midpoint; the assignment after the loop lands it exactly on finishRect.
		while (time < 1f)
		{
			Rect newRect = new Rect(
				Mathf.SmoothStep(startRect.x, finishRect.x, time / 1f),
				Mathf.SmoothStep(startRect.y, finishRect.y, time / 1f),
				startRect.width, 
				startRect.height);
			m_DealerChip.Rect = newRect;
			yield return new WaitForEndOfFrame();
			time += TimeProvider.DeltaTime;
		}
		m_DealerChip.Rect = finishRect;
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.SMALL_BLIND, 10, true));
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.BIG_BLIND, 20, true));
		yield return new WaitForSeconds(1f);
		m_PlayerViewJohn.DealPocketCards(true);
		yield return new WaitForSeconds(1.5f);
		m_PlayerViewSmith.DealPocketCards(true);
		yield return new WaitForSeconds(1.5f);
		CardInfo[] selfCards = new []
		{
			new CardInfo(CardSuite.Clubs, CardValue.Four),
			new CardInfo(CardSuite.Spades, CardValue.Ace),
		};
		m_PlayerViewSelf.DealPlayerCards(selfCards, true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.RAISE, 30, true));
		yield return new WaitForSeconds(0.5f);
		
		EnableNavButtons();
		m_CurStepNum = 36;
		yield return null;
		OnNextButtonClick();
	}
	
	/// <summary>
	/// The player's turn with call 20 or raise 40, the same buttons, bar and SD actions panel as
	/// Step17.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step37(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_37"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(0.5f);
		SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
		m_PlayerViewSelf.StartTimeout(300f);
		if (!AppConfig.IS_HD)
		{
			((GUIPokerControlBarSD) (m_PokerScreenPanel)).ShowActionsPanel();
		}
		PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
		{
			Bet = 0,
			Call = 20,
			Check = false,
			Max = 100,
			Raise = 40
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
		m_ActionsBar.RecalculateText(false, 20, 40);
		m_ActionsBar.Show();
		
		yield return new WaitForSeconds(0.3f);
		EnableNavButtons();
		m_CurStepNum = 37;
		yield return null;
	}
	
	/// <summary>
	/// Tip only; the buttons stay as Step37 left them.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step38(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_38"));
		m_CurStepNum = 38;
		yield return null;
	}
		
	/// <summary>
	/// The finger presses Call and the player adds 20, then John calls 40. Labels are cleared and
	/// the flop 10♠ J♥ 3♣ replaces the board. Smith raises 40, and the step chains into Step40.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step39(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_39"));
		DisableNavButtons();

		Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
		yield return m_Finger.MoveTouchRemove(callButtonRect.center, 1f, 0.3f);
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();

		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.CALL, 20, false));
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CALL, 40));
		yield return new WaitForSeconds(1f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		
		yield return new WaitForSeconds(0.5f);
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		yield return new WaitForSeconds(1f);
		List<CardInfo> flopCards = new List<CardInfo>
		{
			new CardInfo(CardSuite.Spades, CardValue.Ten),
			new CardInfo(CardSuite.Hearts, CardValue.Jack),
			new CardInfo(CardSuite.Clubs, CardValue.Three),
		};
		m_BoardCards.DeleteAllCards(false);
		m_BoardCards.CreateCards(flopCards.ToArray());
		yield return new WaitForSeconds(1.8f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.RAISE, 40, true));
		yield return new WaitForSeconds(0.5f);
		EnableNavButtons();
		m_CurStepNum = 39;
		yield return null;
		OnNextButtonClick();
	}
	
	/// <summary>
	/// Offers the player call 40 or raise 80 and waits for Next.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step40(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_40"));
		DisableNavButtons();
		yield return new WaitForSeconds(0.5f);
		
		SoundStore.PlaySfx2D("PlayerTurnStart", -1f, true);
		m_PlayerViewSelf.StartTimeout(300f);
		
		PlayerStakeEventArgsPrivate stakeArgs = new PlayerStakeEventArgsPrivate
		{
			Bet = 0,
			Call = 40,
			Check = false,
			Max = 100,
			Raise = 80
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(stakeArgs);
		m_ActionsBar.RecalculateText(false, 40, 80);
		m_ActionsBar.Show();

		EnableNavButtons();
		m_CurStepNum = 40;
		yield return null;
	}
	
	/// <summary>
	/// Plays the rest of hand two without the player. The finger presses Fold, and the bots play
	/// the turn A♣ and the river 9♥ before Smith wins; the step then chains into Step42.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step41(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_41"));
		DisableNavButtons();

		Rect foldButtonRect = m_PokerScreenPanel.ButtonFold.RectInWCS;
		yield return m_Finger.MoveTouchRemove(foldButtonRect.center, 1f, 0.3f);
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();

		// Folding dims the player's seat and hides the pocket cards; Step45 lifts the dim.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.FOLD, 0, false));
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CALL, 40));
		yield return new WaitForSeconds(1f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		
		yield return new WaitForSeconds(0.5f);
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		CardInfo turnCard = new CardInfo(CardSuite.Clubs, CardValue.Ace);
		m_BoardCards.CreateCard(3, turnCard, 0);
		
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.RAISE, 20, true));
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CALL, 20, true));
		yield return new WaitForSeconds(1f);
		
		yield return new WaitForSeconds(0.5f);
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		CardInfo riverCard = new CardInfo(CardSuite.Hearts, CardValue.Nine);
		m_BoardCards.CreateCard(4, riverCard, 0);
		
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.CHECK, 0, true));
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.CHECK, 0, true));
		yield return new WaitForSeconds(2f);
		
		// Smith's cards 8♣ Q♦ show above his avatar and, with 10♠, J♥ and 9♥ in slots 0, 1 and 4,
		// form a straight; slots 2 (3♣) and 3 (A♣) are dimmed. His shown stake becomes 240 and 240
		// is added to his money.
		m_PlayerViewSmith.HidePocketCards(false);
		m_PlayerViewSmith.ShowCardsAboveAvatar(new[]
		{
			new CardInfo(CardSuite.Clubs, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Queen),
		});
		m_PlayerViewSmith.EnableWinnerEffect();
		m_PlayerViewSmith.SetStake(240);

		m_PlayerViewSmith.PlayerCards[0].EnableHighlight();
		m_PlayerViewSmith.PlayerCards[1].EnableHighlight();
		m_BoardCards.Cards[0].EnableHighlight();
		m_BoardCards.Cards[1].EnableHighlight();
		m_BoardCards.Cards[2].EnableDim();
		m_BoardCards.Cards[3].EnableDim();
		m_BoardCards.Cards[4].EnableHighlight();
		playerSmith.State = "POKER_PLAYER_STRAIGHT";
		playerSmith.Money += 240;
		playerJohn.State = string.Empty;
		CombinationLabel.Show(CardCombination.Straight);
		
		if (AppConfig.IS_HD)
		{
			string text = Language.Format(
				"POKER_CHAT_PLAYER_WON",
				DateTime.Now.ToString("HH:mm"),
				playerSmith.Info.Nick,
				Utility.ToDisplayCurrencyString(240, true, false, false),
				Language.Get("POKER_PLAYER_STRAIGHT"),
				string.Format("8{0} Q{1} 10{2} J{3} 9{4}",
					Language.Get("POKER_CARD_SUITE_CLUBS"),
					Language.Get("POKER_CARD_SUITE_DIAMONDS"),
					Language.Get("POKER_CARD_SUITE_SPADES"),
					Language.Get("POKER_CARD_SUITE_HEARTS"),
					Language.Get("POKER_CARD_SUITE_HEARTS"))
			);
			AddChatText(new ChatText{ Text = text, Date = DateTime.Now });
		}
		
		yield return new WaitForSeconds(1.5f);

		EnableNavButtons();
		m_CurStepNum = 41;
		yield return null;
		OnNextButtonClick();
	}
	
	/// <summary>
	/// Steps 42 to 44 change only the tip; Step41 left the buttons enabled.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step42(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_42"));
		m_CurStepNum = 42;
		yield return null;
	}
	
	[UsedImplicitly]
	private IEnumerator Step43(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_43"));
		m_CurStepNum = 43;
		yield return null;
	}
	
	[UsedImplicitly]
	private IEnumerator Step44(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_44"));
		m_CurStepNum = 44;
		yield return null;
	}

	/// <summary>
	/// Clears hand two: board and player cards are removed, John's pocket cards hidden, Smith's
	/// shown cards taken away, labels emptied and the fold dim lifted from the player's seat.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step45(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_45"));
		DisableNavButtons();
		yield return new WaitForSeconds(0.5f);
		CombinationLabel.Hide();
		m_BoardCards.DeleteAllCards(true);
		m_PlayerViewSelf.DeletePlayerCards(false);
		m_PlayerViewJohn.HidePocketCards(true);
		m_PlayerViewSmith.HideCardsAboveAvatar();

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player; 
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player; 
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		m_PlayerViewJohn.HidePocketCards(true);
		m_PlayerViewSelf.HideDim();

		EnableNavButtons();
		m_CurStepNum = 45;
		yield return null;
	}
	
	/// <summary>
	/// Final step: both buttons stay disabled. After two seconds a Play Now button appears in the
	/// balloon; it calls CloseTutorial and asks TableManager for a poker table, passing a callback
	/// that opens the main menu.
	/// </summary>
	[UsedImplicitly]
	private IEnumerator Step46(bool _IsForward)
	{
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_46"));
		DisableNavButtons();
		yield return new WaitForSeconds(2f);
		
		UIStyle playNowStyle = UIRender.GetStyle("tutorial_button_play_now");
		// The root is 230 × 50 at balloon-local (27, 150); the button is offset by (−115, −25),
		// half its size, so it is centered on the root's origin and scaling the root grows it
		// around that point.
		UINode playNowRoot = UINode.Create(m_Balloon, "PlayNowRoot",
			new Rect(
				m_Balloon.RectInLCS.x + 27, 
				m_Balloon.RectInLCS.y + 150, 
				230, 
				50));			
		UIButton playNowButton = UIButton.Create(playNowRoot, "PlayNowButton",
			new Rect(-115, -25, playNowRoot.RectInLCS.width, playNowRoot.RectInLCS.height), true, true, false, Language.Get("MAIN_PLAY_NOW"),
			playNowStyle, () =>
			{
				CloseTutorial();
				TableManager.Instance.PlayNow(GameID.POKER, () => MenuMain.Instantiate());
			}, UIButtonHoverModificator.AppearingEffect);
		// Pop-in: scale eases 0.5 → 1.05 over 0.3 s, then settles 1.05 → 1.0 over 0.1 s; each loop
		// is followed by an exact assignment because its last frame stops short of the target.
		playNowRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		float duration = 0.3f;
		float time = 0f;
		Vector3 startScale = new Vector3(0.5f, 0.5f, 1f);
		Vector3 finishScale = new Vector3(1.05f, 1.05f, 1f);
		while (time < duration)
		{
			Vector3 newScale = new Vector3(
				Mathf.SmoothStep(startScale.x, finishScale.x, time / duration),
				Mathf.SmoothStep(startScale.y, finishScale.y, time / duration),
				1f);
			playNowRoot.transform.localScale = newScale;
			yield return new WaitForEndOfFrame();
			time += TimeProvider.DeltaTime;
		}
		playNowRoot.transform.localScale = finishScale;
		duration = 0.1f;
		time = 0f;
		startScale = finishScale;
		finishScale = new Vector3(1f, 1f, 1f);
		while (time < duration)
		{
			Vector3 newScale = new Vector3(
				Mathf.SmoothStep(startScale.x, finishScale.x, time / duration),
				Mathf.SmoothStep(startScale.y, finishScale.y, time / duration),
				1f);
			playNowRoot.transform.localScale = newScale;
			yield return new WaitForEndOfFrame();
			time += TimeProvider.DeltaTime;
		}
		playNowRoot.transform.localScale = finishScale;

		// Back and Next stay disabled from here on, leaving the Play Now button as the way on from
		// the balloon.
		m_CurStepNum = 46;
		yield return null;
	}
	
	#endregion
}
