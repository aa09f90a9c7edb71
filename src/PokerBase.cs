/*
 * Builds and runs the shared poker table screen on top of Table. Initialize creates a tree of
 * UINode roots, the sound store, the menu, the screen, the floor, the table art and the
 * combination label, and subclasses fill in the seats and dealer chair through virtual hooks. The
 * highlighted hand comes in through SetCardCombination. A lock flag and a changed flag gate it
 * before it reaches listeners as the CombinationUpdated event. Screen mode is read lazily from
 * per-game settings, cached, and written back on change before ScreenModeChanged fires. Card
 * counts, labels and table styles are derived from the game ID, party data and the session's table
 * info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PokerBase : Table
{
	/// <summary>
	/// Hides the base Settings with the poker-typed settings, which are looked up by GameID on
	/// every read rather than cached.
	/// </summary>
	public new PokerSettings Settings
	{
		get
		{
			return GameSettings.Get<PokerSettings>(GameID);
		}
	}
	
	//--------------------------------------------------------------------------
	
	public enum ScreenModeType
	{
		/// <summary>
		/// The aliases at the end share values with earlier members, so the distinct integer values
		/// run from 0 to 6, and Enum.IsDefined in ScreenMode accepts exactly those.
		/// </summary>
		Left = 0,
		Right,
		DownCenter,
		DownRight,
		LeftChat,
		RightChat,
		DownChat,
		Default = Left,
		DefaultChat = LeftChat,
		DownRightChat = DownChat,
	}
	
	//--------------------------------------------------------------------------
	
	public event Action ScreenModeChanged;
	/// <summary>
	/// Raised only from UpdateCardCombination, when the highlighted combination has changed and the
	/// lock is off.
	/// </summary>
	public event Action CombinationUpdated;
	
	//--------------------------------------------------------------------------
	
	public bool IsOmaha
	{
		get { return GameID == GameID.OMAHA; }
	}
	
	//--------------------------------------------------------------------------
	
	public int CommonCardsCount
	{
		get
		{
			// Five board cards by default; a party table with party data from TournamentManager
			// overrides this, and missing party data keeps the default.
			var value = 5;
			
			if (IsParty)
			{
				var data = TournamentManager.Instance.GetPartyData(PartyType);
				
				if (data != null)
				{
					value = data.CommonCardsCount;
				}
			}
			
			return value;
		}
	}
	
	public int PrivateCardsCount
	{
		get
		{
			// Omaha deals four hole cards and every other game two; party data, when it is found,
			// overrides either default.
			var value = IsOmaha ? 4 : 2;

			if (IsParty)
			{
				var data = TournamentManager.Instance.GetPartyData(PartyType);
				
				if (data != null)
				{
					value = data.PrivateCardsCount;
				}
			}

			return value;
		}
	}
	
	//--------------------------------------------------------------------------
	
	private ScreenModeType? m_ScreenMode;
	
	protected GUIPokerControlBar m_PokerScreenPanel;
	/// <summary>
	/// Stays null for PokerTutorial, which skips menu and screen creation in Initialize, so members
	/// that use it check IsNotNULL first.
	/// </summary>
	protected GUIPokerScreen m_PokerScreen;
	
	/// <summary>
	/// Read through GameEndedPhase; while it is true, GetHighlightedCardCombinationIndex reports 0.
	/// </summary>
	protected bool m_GameEndedPhase = false;
	protected bool m_GameSuspendPhase = false;
	
	//--------------------------------------------------------------------------
	
	public GUIPokerControlBar ControlBar
	{
		get { return m_PokerScreenPanel; }
	}
	
	//--------------------------------------------------------------------------
	
	private UICombinationLabel m_CombinationLabel;

	public UICombinationLabel CombinationLabel
	{
		get { return m_CombinationLabel; }
	}

	//--------------------------------------------------------------------------
	
	protected bool m_CardCombinationLocked = false;
	/// <summary>
	/// The lock flag holds back CombinationUpdated, and the changed flag records a change not yet
	/// sent, so unlocking can still deliver it.
	/// </summary>
	protected bool m_CardCombinationChanged = false;
	
	/// <summary>
	/// Set together by SetCardCombination and cleared by ResetCardCombination, so HighlightedCards
	/// is null after a reset.
	/// </summary>
	private CardInfo[] m_HighlightedCards;
	private CardCombination m_HighlightedCardCombination;

	public CardInfo[] HighlightedCards
	{
		get { return m_HighlightedCards; }
	}
	
	public CardCombination HighlightedCardCombination
	{
		get { return m_HighlightedCardCombination; }
	}

	//--------------------------------------------------------------------------
	
	public override Rect ChatButtonRect
	{
		get
		{
			// Without a poker screen, as in the tutorial, an empty Rect at the origin is returned
			// instead.
			if (m_PokerScreen.IsNotNULL())
				return m_PokerScreen.ChatButton.RectInWCS;
			
			return new Rect();
		}
	}
		
	//--------------------------------------------------------------------------
	
	public ScreenModeType ScreenMode
	{
		get
		{
			// The first read loads the stored int from settings and caches it, and later reads and
			// SetScreenMode use the cache. A stored value outside 0 to 6, for example 9, falls
			// back to DownCenter instead of being cast.
			if (!m_ScreenMode.HasValue)
			{
				var screenModeType = Settings.TableScreenMode;
				
				if (Enum.IsDefined(typeof(ScreenModeType), screenModeType))
				{
					m_ScreenMode = (ScreenModeType)screenModeType;
				}
				else
				{
					m_ScreenMode = ScreenModeType.DownCenter;
				}
			}
			
			return m_ScreenMode.Value;
		}
	}
	
	public void SetScreenMode(ScreenModeType _Value, bool _SaveInPrefs = true)
	{
		// Comparing the nullable with a value is false while nothing is cached, so a first call
		// before any read stores the value and fires the event even when it equals the saved
		// setting.
		if (m_ScreenMode == _Value)
			return;
		
		// Passing false changes only the cached mode and leaves the stored setting as it was; the
		// int written here is read back through the same Enum.IsDefined check.
		if (_SaveInPrefs)
		{
			Settings.TableScreenMode = (int)_Value;
		}
		
		m_ScreenMode = _Value;
		InvokeScreenModeChanged();
	}
	
	public void LockCardCombination(bool _Value)
	{
		if (_Value == m_CardCombinationLocked)
			return;
		
		// Locking drops any pending change, so only changes made while locked are sent on unlock;
		// unlocking calls UpdateCardCombination to send them.
		m_CardCombinationLocked = _Value;
		
		if (!m_CardCombinationLocked)
		{
			UpdateCardCombination();
		}
		else
		{
			m_CardCombinationChanged = false;
		}
	}

	public void ResetCardCombination()
	{
		// Forces the lock off and marks a change, so listeners hear about the cleared highlight
		// even if it was locked or the combination was already None.
		m_CardCombinationLocked = false;
		m_CardCombinationChanged = true;
		
		m_HighlightedCards = null;
		m_HighlightedCardCombination = CardCombination.None;
		
		UpdateCardCombination();
	}
	
	public void RefreshCardCombination()
	{
		// Marks a change without altering the stored combination, so listeners are told again
		// unless the lock is on.
		m_CardCombinationChanged = true;
		UpdateCardCombination();
	}
	
	public int GetHighlightedCardCombinationIndex()
	{
		// Once the game has ended, the index is 0 whatever combination is highlighted.
		if (GameEndedPhase)
		{
			return 0;
		}
		
		// RoyalFlush and FiveOfKind get fixed indices, and None and HighCard share 0. Any other
		// combination maps to 12 minus its enum integer, so a member with value 5 gives 7.
		switch (m_HighlightedCardCombination)
		{
			case CardCombination.RoyalFlush: return 9;
			case CardCombination.FiveOfKind: return 10;
			case CardCombination.None:
			case CardCombination.HighCard: return 0;
			default: return (12 - (int)m_HighlightedCardCombination);
		}
	}
	
	//--------------------------------------------------------------------------
	
	public UINode RootForRaise { get; private set; }

	//--------------------------------------------------------------------------
	
	public void InvokeScreenModeChanged()
	{
		// The null check skips invoking an event that has no subscribers. Being public, it can
		// also be raised when the mode has not changed.
		if (ScreenModeChanged != null)
		{
			ScreenModeChanged.Invoke();
		}
	}
	
	//--------------------------------------------------------------------------
	
	public virtual void OnKeyboardRectChanged(float _Height, bool _IsEditing)
	{
	}

	//--------------------------------------------------------------------------
	
	public GUIPokerScreenAnimatorHD ScreenAnimator { get; private set; }

	//--------------------------------------------------------------------------
	
	protected UINode m_RootForBackground;
	/// <summary>
	/// These are created in Initialize. Board holds a board-background node with the shadows,
	/// places and table-element roots, plus the pot and board-card nodes.
	/// </summary>
	protected UINode m_RootForBoardBackground;
	protected UINode m_RootForTableShadows;
	protected UINode m_RootForPokerPlaces;
	protected UINode m_RootForTable;
	protected UINode m_RootForBoard;
	protected UINode m_RootForBoardCards;
	protected UINode m_RootForBoardPot;
	protected UINode m_RootForMenu;
	protected UINode m_RootForScreen;
	protected UINode m_RootForScreenPanel;
	protected UINode m_RootForOverlay;
	protected UINode m_RootForReply;
	
	/// <summary>
	/// The table title text created in CreateCommonUI; it stays null for party tables or when the
	/// title is empty.
	/// </summary>
	protected UIText m_Label;

	public UINode Board
	{
		get { return m_RootForBoard; }
	}
	
	public UINode Overlay
	{
		get { return m_RootForOverlay; }
	}
	
	//--------------------------------------------------------------------------
	
	public bool GameEndedPhase { get { return m_GameEndedPhase; } }
	
	//--------------------------------------------------------------------------
	
	public virtual bool IsPlayerSitout { get { return true; } }
	
	/// <summary>
	/// With these base defaults, the menu treats the player as sitting out but unable to sit out or
	/// stand up. Subclasses override them to enable the stand-up and sit-out buttons.
	/// </summary>
	public virtual bool CanSitOut { get { return false; } }
	
	public virtual bool CanStandUp { get { return false; } }

	public virtual bool EnableMiscButtons { get { return true; } }

	//--------------------------------------------------------------------------

	protected PlacePositionConfig[] DefaultPositions
	{
		get
		{
			// Builds a fresh array of nine seat layouts on every read, with LocalIndex 0 to 8.
			// Seats 0 to 4 face LEFT and seats 5 to 8 face RIGHT, and card orientation runs LEFT,
			// MIDDLE, RIGHT in groups of three. Omaha changes seat 2's y position and seat 4's
			// chip and card rects.
			var positions = new PlacePositionConfig[]
			{
				new PlacePositionConfig()
				{
					LocalIndex = 0,
					Position = new Vector2(86, -410),
					ChairRect = new Rect(54, 158, 0, 0),
					Orientation = PlayerViewOrientation.LEFT,
					ButtonRect = new Rect(22, -19, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.LEFT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-82, 159, 0, 0),
						CardsRect = new Rect(-35, 150, 0, 0),
						StakeChipsRect = new Rect(88, 192, 0, 0),
						StakeRect = new Rect(62, 191, 10, 20),
						StickerOffset = new Vector2(0, 12),
					}
				},

				new PlacePositionConfig()
				{
					LocalIndex = 1,
					Position = new Vector2(272, -340),
					ChairRect = new Rect(-2, 154, 0, 0),
					Orientation = PlayerViewOrientation.LEFT,
					ButtonRect = new Rect(39, -1, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.LEFT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-80, 129, 0, 0),
						CardsRect = new Rect(-35, 132, 0, 0),
						StakeChipsRect = new Rect(-24, 170, 0, 0),
						StakeRect = new Rect(-50, 170, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},
				
				new PlacePositionConfig()
				{
					LocalIndex = 2,
					Position = new Vector2(286, IsOmaha?-162:-150),
					ChairRect = new Rect(-7, 140, 0, 0),
					Orientation = PlayerViewOrientation.LEFT,
					ButtonRect = new Rect(50, 67, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.LEFT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-76, 52, 0, 0),
						CardsRect = new Rect(-35, 68, 0, 0),
						StakeChipsRect = new Rect(-21, 23, 0, 0),
						StakeRect = new Rect(-47, 23, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},

				new PlacePositionConfig()
				{
					LocalIndex = 3,
					Position = new Vector2(142, -28),
					ChairRect = new Rect(30, 115, 0, 0),
					Orientation = PlayerViewOrientation.LEFT,
					ButtonRect = new Rect(28, 83, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.MIDDLE,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(4, -66, 0, 0),
						CardsRect = new Rect(-35, 15, 0, 0),
						StakeChipsRect = new Rect(56, -23, 0, 0),
						StakeRect = new Rect(30, -23, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},
				
				new PlacePositionConfig()
				{
					LocalIndex = 4,
					Position = new Vector2(-158, -12),
					ChairRect = new Rect(60, 117, 0, 0),
					Orientation = PlayerViewOrientation.LEFT,
					ButtonRect = new Rect(19, 93, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.MIDDLE,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = IsOmaha ? new Rect(32.9f, -29.2f, 0, 0) : new Rect(-31, -7, 0, 0),
						CardsRect = IsOmaha ? new Rect(155, 60, 0, 0) : new Rect(155, 84, 0, 0),
						StakeChipsRect = new Rect(142, 9, 0, 0),
						StakeRect = new Rect(138, 8, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},

				new PlacePositionConfig()
				{
					LocalIndex = 5,
					Position = new Vector2(-382, -28),
					ChairRect = new Rect(88, 114, 0, 0),
					Orientation = PlayerViewOrientation.RIGHT,
					ButtonRect = new Rect(6, 83, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.MIDDLE,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(74, -65, 0, 0),
						CardsRect = new Rect(155, 15, 0, 0),
						StakeChipsRect = new Rect(64, -25, 0, 0),
						StakeRect = new Rect(60, -26, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},
				
				new PlacePositionConfig()
				{
					LocalIndex = 6,
					Position = new Vector2(-526, -150),
					ChairRect = new Rect(118, 136, 0, 0),
					Orientation = PlayerViewOrientation.RIGHT,
					ButtonRect = new Rect(-22, 67, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.RIGHT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(183, 50, 0, 0),
						CardsRect = new Rect(155, 68, 0, 0),
						StakeChipsRect = new Rect(140, 23, 0, 0),
						StakeRect = new Rect(136, 23, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},

				new PlacePositionConfig()
				{
					LocalIndex = 7,
					Position = new Vector2(-512, -340),
					ChairRect = new Rect(118, 154, 0, 0),
					Orientation = PlayerViewOrientation.RIGHT,
					ButtonRect = new Rect(-9, -1, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.RIGHT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(178, 129, 0, 0),
						CardsRect = new Rect(155, 133, 0, 0),
						StakeChipsRect = new Rect(136, 170, 0, 0),
						StakeRect = new Rect(132, 170, 0, 0),
						StickerOffset = Vector2.zero,
					}
				},
				
				new PlacePositionConfig()
				{
					LocalIndex = 8,
					Position = new Vector2(-326, -410),
					ChairRect = new Rect(65, 157, 0, 0),
					Orientation = PlayerViewOrientation.RIGHT,
					ButtonRect = new Rect(14, -19, 84, 84),
					CardsOrientation = PlayerViewCardsOrientation.RIGHT,
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(177, 159, 0, 0),
						CardsRect = new Rect(155, 150, 0, 0),
						StakeChipsRect = new Rect(32, 191, 0, 0),
						StakeRect = new Rect(28, 191, 0, 0),
						StickerOffset = new Vector2(0, 12),
					}
				},
			};
			
			return positions;
		}
	}
	
	protected virtual List<UIMenu.ButtonConfig> MenuButtonConfigs
	{
		get
		{
			// A new list with fresh delegates is built on every read; the delegates read Session
			// and the Can flags when they are invoked, not when the list is built.
			var list = new List<UIMenu.ButtonConfig>();
			
			// Leave passes a second flag that is true only when a session exists and is not
			// spectating.
			list.Add(
				new UIMenu.ButtonConfig
				(
					"GAME_MENU_LEAVE",
					delegate{ QuitToMenu(true,
					                     Session != null && !Session.Spectate); }
				));
			
			// Stand-up is offered only outside tournaments and only while CanStandUp holds.
			list.Add(
				new UIMenu.ButtonConfig
				(
					"GAME_MENU_STANDUP",
					delegate{ StandUp(); },
					delegate { return (Session != null && !Session.IsTournament && CanStandUp); }
				));
			
			// One button works in both directions: it sits out when that is allowed, and otherwise
			// returns a sitting-out player to the game. In HD it is also shown for a sitting-out
			// player who can stand up, and the second predicate, paired with the resume text key,
			// tests that same sitting-out case.
			list.Add(
				new UIMenu.ButtonConfig
				(
					"GAME_MENU_SIT_OUT",
					delegate
					{
						if (CanSitOut)
						{
							SitOut();
						}
						else if (IsPlayerSitout)
						{
							ReturnToPoker();
						}
					},
					delegate { return (Session != null && !Session.IsTournament && (CanSitOut || (AppConfig.IS_HD && IsPlayerSitout && CanStandUp))); },
					delegate { return (Session != null && !Session.IsTournament && IsPlayerSitout && CanStandUp); },
					"POKER_RESUME_SITOUT_BUTTON",
					true
				));
			
			return list;
		}
	}
	
	public virtual void SitOut()
	{
		// Base tables cannot sit out; subclasses that report CanSitOut override this.
		Print.LogError("Can't sit out on this table!");
	}

	public void ReturnToPoker()
	{
		// Needs a live Session with a table, and all three callbacks are empty, so the reply is
		// not acted on here.
		GameClient.instance.Send(new Network.Packets.ReturnToPoker(Session.Table.ID, delegate {}, delegate (string _Error) { }, delegate {}));
	}
	
	//--------------------------------------------------------------------------
	
	public void CreateCardCombinationsPanel()
	{
		if (m_PokerScreen.IsNotNULL())
		{
			m_PokerScreen.CreateCardCombinationsPanel();
		}
	}
	
	public void StandUp()
	{
		// A request that is not allowed is only logged; an allowed request's reply goes to
		// OnHandEndedForSwitchToMTT.
		if (!CanStandUp)
		{
			Print.LogError("You can't stand up right now!");
			return;
		}
		
		GameClient.instance.Send(new Network.Packets.StandupPoker(Session.Table.ID, OnHandEndedForSwitchToMTT));
	}

	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		return new GUIPlayerChatView.BaloonStyle
		(
			GUIPlayerChatView.BaloonAlign.CENTER,
			GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop
		);
	}

	/// <summary>
	/// The number of cards that make up the combination: 1 for HighCard, 2 for Pair, 3 for
	/// ThreeOfKind, 4 for TwoPairs and FourOfKind, and 5 for every other value, including
	/// RoyalFlush, FiveOfKind and None.
	/// </summary>
	public int GetCombinationCardsNum(CardCombination _Combination)
	{
		switch (_Combination)
		{
			case CardCombination.HighCard:
			{
				return 1;
			}
			
			case CardCombination.Pair:
			{
				return 2;
			}
			
			case CardCombination.ThreeOfKind:
			{
				return 3;
			}
			
			case CardCombination.TwoPairs:
			case CardCombination.FourOfKind:
			{
				return 4;
			}
			
			default:
			{
				return 5;
			}
		}
	}

	//--------------------------------------------------------------------------
	
	protected override void DoAwake()
	{
		base.DoAwake();
		// Builds the table node under the UI camera's viewport once the base Table has run its own
		// awake step.
		Create(UICamera.viewPort);
	}
	
	//--------------------------------------------------------------------------
	
	private SoundStore InstantiateSoundStore()
	{
		var prefabPath = "Prefabs/PokerSoundStore";
		var prefab = ResourceManager.Load(prefabPath);
		
		// Returns null when the prefab can't be loaded, so SoundStore can be null after
		// Initialize.
		if (prefab == null)
		{
			Print.LogError(string.Format("Can't load prefab at path '{0}'", prefabPath));
			return null;
		}
		
		var go = Instantiate(prefab) as GameObject;
		// Parenting to the table means the store is destroyed along with it in Unity.
		go.transform.parent = transform;
		prefab = null;
		
		var store = go.GetComponent<PokerSoundStore>();
		// The store is initialised with this table and its Slot.
		store.Initialize(this, Slot);

		return store;
	}

	protected void Initialize(GameID _GameID, bool _CreateControls = true)
	{
		// The order is: base setup, camera, node tree, sound store, menu and screen, and last the
		// floor, table art and label, which are placed under the nodes made earlier.
		base.Initialize(_GameID);

		GUICamera = CreateGUICamera();

		m_RootForBackground = UINode.Create(this, "Background", RectInLCS, false);
		
		// Board holds the board background, which contains the shadows, places and table elements,
		// followed by the pot and board cards. The combination label is added under BoardCards at
		// the end.
		m_RootForBoard = UINode.Create(this, "Board", RectInLCS);
		m_RootForBoardBackground = UINode.Create(m_RootForBoard, "Board", m_RootForBoard.RectInLCS);
		m_RootForTableShadows = UINode.Create(m_RootForBoardBackground, "Shadows", m_RootForBoardBackground.RectInLCS);
		m_RootForPokerPlaces = UINode.Create(m_RootForBoardBackground, "Places", m_RootForBoardBackground.RectInLCS);
		m_RootForPokerPlaces.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_RootForTable = UINode.Create(m_RootForBoardBackground, "BackgroundElements", m_RootForBoardBackground.RectInLCS);
		m_RootForBoardPot = UINode.Create(m_RootForBoard, "BoardPot", m_RootForBoard.RectInLCS);
		m_RootForBoardCards = UINode.Create(m_RootForBoard, "BoardCards", m_RootForBoard.RectInLCS);
		
		m_RootForOverlay = UINode.Create(this, "Overlay", RectInLCS);
		m_RootForReply = UINode.Create(this, "Reply", RectInLCS, false);
		
		// HD creates Menu here and later scales the whole board to 80%. SD creates Menu further
		// down together with RootForRaise, which stays null in HD.
		if (AppConfig.IS_HD)
			m_RootForMenu = UINode.Create(this, "Menu", RectInLCS, false);
		
		m_RootForScreen = UINode.Create(this, "Screen", RectInLCS, false);

		SoundStore = InstantiateSoundStore();

		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
		UIRootForMessage = UINode.Create(this, "UIRootForMessage", RectInLCS, false);
		
		if (AppConfig.IS_HD)
		{
			ScreenAnimator = GUIPokerScreenAnimatorHD.Create(this);
			Board.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
		}
		else
		{
			m_RootForMenu = UINode.Create(this, "Menu", RectInLCS, false);
			RootForRaise = UINode.Create(this, "Raise", RectInLCS, false);
		}
		
		m_RootForScreenPanel = UINode.Create(this, "ScreenPanel", RectInLCS, false);

		// Tutorials get no menu or poker screen, which leaves m_PokerScreen null. Pro tables force
		// the HD suffix on this node.
		if(!(this is PokerTutorial))
		{
			if (Session != null && Session.Table.IsPro)
			{
				EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.HD));
			}
			
			// MENU
			if (AppConfig.IS_HD)
			{
				GUIPokerMenuHD.Instantiate(m_RootForMenu, "poker_menu", m_RootForMenu.RectInLCS, this, MenuButtonConfigs);
			}
			else
			{
				GUIGameMenuSD.Instantiate(m_RootForMenu, "poker_menu", m_RootForMenu.RectInLCS, this, UIRender.GetStyle("game_menu_button"), MenuButtonConfigs);
			}
			
			// SCREEN
			m_PokerScreen = GUIPokerScreen.Instantiate(m_RootForScreen, this, _CreateControls);
		}
		
		// The floor and table art come last because they go under the background, shadow, place
		// and table roots built above.
		CreateFloor();
		CreateCommonUI();
		
		// COMBINATION LABEL
		m_CombinationLabel = UICombinationLabel.Create(m_RootForBoardCards, "combination_label", new Rect(-100, 22, 200, 22), this);
	}

	/// <summary>
	/// The table's game camera, fitted into its slot. The board is drawn by the UI camera, so this
	/// one draws nothing itself.
	/// </summary>
	private GUICamera CreateGUICamera()
	{
		GameObject cameraObject = new GameObject("GUICamera", typeof(Camera), typeof(GUICamera));
		cameraObject.layer = gameObject.layer;
		cameraObject.transform.parent = transform;
		cameraObject.GetComponent<Camera>().enabled = false;

		GUICamera guiCamera = cameraObject.GetComponent<GUICamera>();
		guiCamera.Init(this);
		return guiCamera;
	}

	private void CreateFloor()
	{
		// The floor covers the table rect grown by the UI camera's screen offset, with the HD or
		// SD floor style.
		UIPokerFloor.Create
		(
			m_RootForBackground,
			"PokerFloor",
			UICamera.ScreenRectOffset.Add(RectInLCS),
			UIStyleStateType.Normal,
			false,
			AppConfig.IS_HD ? UIRender.GetStyle("poker_floor_hd") : UIRender.GetStyle("poker_floor")
		);
	}
	
	private UIStyle GetTableLogo()
	{
		// Omaha takes precedence over boost; any other table gets the standard poker logo.
		if (IsOmaha)
			return UIRender.GetStyle("omaha_table_logo");
		else if (IsBoost)
			return UIRender.GetStyle("boost_table_logo");
		else
			return UIRender.GetStyle("poker_table_logo");
	}

	private UIStyle GetTableStyle(PokerTableInfo _TableInfo)
	{
		// The suffix is chosen in this order: party, then final desk, then VIP or pro. A null
		// table, or one with none of these, uses the plain poker_table style.
		string suffix = string.Empty;
		
		if (_TableInfo != null)
		{
			if (_TableInfo.IsParty)
			{
				suffix = "_party";
			}
			else if (_TableInfo.IsFinalDesk)
			{
				suffix = "_final";
			}
			else if (_TableInfo.IsVip || _TableInfo.IsPro)
			{
				suffix = "_vip";
			}
		}
		
		return UIRender.GetStyle("poker_table" + suffix);
	}
	
	protected virtual void CreateCommonUI()
	{
		// Session must be set. The explicit cast throws if the table is not a PokerTableInfo,
		// while a null table passes and gives a non-party layout.
		PokerTableInfo tableInfo = (PokerTableInfo)Session.Table;
		bool isParty = tableInfo != null && tableInfo.IsParty;
		
		//
		// Table
		//
		var style = GetTableStyle(tableInfo);
		// The table rect is twice the sprite width and centred on x = 0. A 500 by 300 sprite, for
		// example, gives x -500, y -(300+70)/2 = -185, width 1000 and height 300, so it spans y
		// from -185 to 115.
		var styleShadowL = UIRender.GetStyle("poker_table_shadow_left");
		var styleShadowR = UIRender.GetStyle("poker_table_shadow_right");
		
		// Table rect
		var tableRect = new Rect
		(
			-style.SpriteSize.width,
			-(style.SpriteSize.height + 70) / 2,
			style.SpriteSize.width * 2,
			style.SpriteSize.height
		);

		// Chair
		CreateDealerChair(tableInfo);
		
		// Shadow
		var tableShadow = UINode.Create
		(
			m_RootForTableShadows,
			"PokerTableShadow",
			new Rect
			(
				tableRect.xMin - 36,
				tableRect.yMin + 31,
				styleShadowL.SpriteSize.width * 4,
				styleShadowL.SpriteSize.height * 2
			)
		);
		// The shadow box starts 36 left of the table's xMin and 31 past its yMin, and is four
		// shadow-sprite widths by two sprite heights. The left and right images each take half of
		// it, split at its centre.
		var tsLeft = UIImage.Create
		(
			tableShadow,
			"left",
			new Rect
			(
				tableShadow.RectInLCS.x,
				tableShadow.RectInLCS.y,
				tableShadow.RectInLCS.width / 2,
				tableShadow.RectInLCS.height
			),
			styleShadowL
		);
		var tsRight = UIImage.Create
		(
			tableShadow,
			"right",
			new Rect
			(
				tableShadow.RectInLCS.center.x,
				tableShadow.RectInLCS.y,
				tableShadow.RectInLCS.width / 2,
				tableShadow.RectInLCS.height
			),
			styleShadowR
		);
		
		// Poker places
		CreateAndInitPokerPlaces();
		
		// Table
		var backTable = UINode.Create(m_RootForTable, "PokerTable", tableRect);
		
		// The table art fills backTable, which is the computed table rect placed under the
		// table-elements root.
		UIPokerTable.Create
		(
			backTable,
			"PokerTable",
			backTable.RectInLCS,
			style
		);
		
		//
		// Logo
		//
		var styleLogo = GetTableLogo();
		var styleTitle = UIRender.GetStyle("table_lable_tournaments");
		
		string title = GetLabel().ToUpperInvariant();
		// Non-party tables shift the logo by -13 + 10 = -3 on y and the title by -13; party tables
		// use no offset.
		float logoOffset = isParty ? 0 : -13;
		
		if (isParty)
		{
			// Party tables show the party logo obtained from TournamentManager, with styleLogo
			// passed along. It is inset 172 on the left and right and 88 at top and bottom, and
			// tinted with a fixed colour.
			UIWebImage.Create
			(
				backTable,
				"sign",
				new RectOffset(172, 172, 88, 88).Remove(backTable.RectInLCS),
				TournamentManager.Instance.GetPartyLogo(PartyType, styleLogo),
				styleLogo
			).Color = new Color32(191, 134, 72, 255);
		}
		else if (!UIStyle.IsNullOrNone(styleLogo))
		{
			// Other tables centre the logo sprite on the table at its natural size, when the logo
			// style exists.
			var logoSize = styleLogo.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
			
			UIImage.Create
			(
				backTable,
				"sign",
				new Rect
				(
					backTable.RectInLCS.center.x - logoSize.width / 2,
					backTable.RectInLCS.center.y - logoSize.height / 2 + logoOffset + 10,
					logoSize.width,
					logoSize.height
				),
				styleLogo
			);
		}

		//
		// Title
		//
		if (!IsParty && !string.IsNullOrEmpty(title))
		{
			// The check uses the instance's IsParty. The label height is the style's height for a
			// fixed sample string at the table width, not for the title itself. The label spans
			// the whole table width and starts half a logo height past the centre, plus the
			// offset.
			var labelDesignSize = string.IsNullOrEmpty(title) ? 0 : styleTitle.CalcHeight("labelValue", RectInLCS.width);
			
			m_Label = UIText.Create
			(
				backTable,
				"label_on_table",
				new Rect(0, backTable.RectInLCS.center.y + styleLogo.SpriteSize.height / 2 + logoOffset, backTable.RectInLCS.width, labelDesignSize),
				title,
				styleTitle,
				false
			);
		}
	}
	
	/// <summary>
	/// An empty hook, called from CreateCommonUI before the shadow is built;
	/// CreateAndInitPokerPlaces below is called before the table art.
	/// </summary>
	protected virtual void CreateDealerChair(PokerTableInfo _TableInfo)
	{
	}

	protected virtual void CreateAndInitPokerPlaces()
	{
	}

	protected void SetCardCombination(CardCombination _Combination, CardInfo[] _Cards)
	{
		// The changed flag is overwritten rather than OR-ed, so a change still pending from an
		// earlier call is dropped if this call repeats the current combination. New cards with the
		// same combination alone don't notify listeners.
		m_CardCombinationChanged = (m_HighlightedCardCombination != _Combination);
		
		m_HighlightedCards = _Cards;
		m_HighlightedCardCombination = _Combination;
		
		UpdateCardCombination();
	}

	protected virtual void UpdateCardCombination()
	{
		// All three conditions must hold. With no subscriber the flag stays set, so the next
		// update after someone subscribes still fires.
		if (!m_CardCombinationLocked && m_CardCombinationChanged && CombinationUpdated != null)
		{
			m_CardCombinationChanged = false;
			CombinationUpdated.Invoke();
		}
	}
	
	protected string GetLabel()
	{
		// Returns empty text without a session or table. Tournament desks get their own text, and
		// any other desk type falls through to the private, pro or buy-in text below.
		if (Session == null || Session.Table == null)
			return string.Empty;
		
		var pokerTournamentTableInfo = Session.Table as PokerTournamentTableInfo;
		
		if (pokerTournamentTableInfo != null)
		{
			switch (pokerTournamentTableInfo.DeskType)
			{
				// SitNGo and MTT format the pot with the same flags and Boost with a different
				// set; the shootout rounds pass their round number, 1 to 3.
				case DeskType.SITNGO:
				{
					return Language.Format("POKER_TOURNAMENT_SINTGO_TABLE_TEXT",
						Utility.ToDisplayCurrencyString(pokerTournamentTableInfo.TournamentPot, true, false, false, true));
				}
				
				case DeskType.SHOOTOUT_ROUND_1: return Language.Format("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT", 1);
				case DeskType.SHOOTOUT_ROUND_2: return Language.Format("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT", 2);
				case DeskType.SHOOTOUT_ROUND_3: return Language.Format("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT", 3);
				
				case DeskType.BOOST:
				{
					return Language.Format("POKER_TOURNAMENT_BOOST_TABLE_TEXT",
						Utility.ToDisplayCurrencyString(pokerTournamentTableInfo.TournamentPot, false, false, true, true));
				}
				
				case DeskType.MTT:
				{
					return Language.Format("POKER_TOURNAMENT_MTT_TABLE_TEXT",
						Utility.ToDisplayCurrencyString(pokerTournamentTableInfo.TournamentPot, true, false, false, true));
				}
			}
		}
		
		if (Session.Table.Private)
			return Language.Get("POKER_PRIVATE_TABLE_TEXT");
		
		return Session.Table.IsPro
			? Language.Format("POKER_PRO_TABLE_BUYIN", Session.Table.Buyin)
			: Language.Format("LOBBY_POKER_BUYIN", Session.Table.Buyin);
	}

	/// <summary>
	/// Returns -1 unless a subclass overrides it, and TimeToEndOfWarningPhase passes the value
	/// straight through.
	/// </summary>
	protected virtual float TimeToEndOfOwnStake() { return -1; }
	public override float TimeToEndOfWarningPhase() { return TimeToEndOfOwnStake(); }
}
