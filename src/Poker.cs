#if (UNITY_IOS && !UNITY_EDITOR) || UNITY_ANDROID
#define NATIVE
#endif
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Network;

public class Poker : PokerEventBased
{
    private const int STANDUP_AFTER_TIMEOUT_THRESHOLD = 3;
    
	public event Action<int> PlayerSitOut;

    #region from UIPokerGameHudEventBased

    private double m_LastBuyin;

    protected override List<UIMenu.ButtonConfig> MenuButtonConfigs
    {
        get
        {
            List<UIMenu.ButtonConfig> buttonConfigs = base.MenuButtonConfigs;
            buttonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_REPLAY_LIST", () =>
            {
                UIDialogReplayList.Instantiate(GameID, ReplayRecorder);
            }));
            if (!AppConfig.IS_HD && CanInvite)
            {
                buttonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_INVITE", () =>
                {
                    UIDialogTableInvite.Instantiate(this);
                }));
            }
            return buttonConfigs;
        }
    }

    #endregion

    #region PokerBase overrides

    public override bool IsPlayerSitout
	{
		get
		{
			PlayerBase player = GetPlayerByID(Account.instance.ID);
			if (player != null)
			{
				var pokerPlayer = (PlayerManualPoker)player;
				return pokerPlayer.Phase == PokerPlayerPhase.Sitout;
			}
			else
			{
				return true;
			}
		}
	}
	public override bool CanSitOut
	{
		get
		{
			return !Session.Spectate && !IsPlayerSitout;
		}
	}
	public override bool CanStandUp
	{
		get
		{
            return !Session.Spectate;
		}
	}

    private bool m_PlayerCanCheck;
    private ReplayRecorder ReplayRecorder { get; set; }

    private PokerBase.ScreenModeType m_PreviousScreenMode;
    private float m_OwnStakeStartTime = 0.0f;
    private float m_OwnStakeTime = 0.0f;

    private bool m_ReturnAfterDisconnect;
    
    private bool m_GameHasBeenPlayed;
    private TournamentWinEventArgs m_TournamentWinEventArgs;
    private MTTInviteToTableEventArgs m_MTTInviteToTableEventArgs;

    protected override bool CanQuitNowForMTT
    {
        get 
        {
            return Players.Length <= 1 || base.CanQuitNowForMTT;
        }
    }

    #endregion

    #region TableBase overrides

    protected override void DoAwake()
    {
        base.DoAwake();

        EventSink.TimeOut += EventSink_TimeOut;
        EventSink.PlayerStakePrivate += EventSink_PlayerStakePrivate;
        EventSink.ConnectionState += EventSink_ConnectionState;
        EventSink.TournamentWin += EventSink_TournamentWin;
        EventSink.MTTInviteToTable += EventSink_MTTInviteToTable;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        EventSink.TimeOut -= EventSink_TimeOut;
        EventSink.PlayerStakePrivate -= EventSink_PlayerStakePrivate;
        EventSink.ConnectionState -= EventSink_ConnectionState;
        EventSink.TournamentWin -= EventSink_TournamentWin;
        EventSink.MTTInviteToTable -= EventSink_MTTInviteToTable;

        // Unitialize players
        UnitializePlayers();
    }


    public override void Initialize(GameID _GameID, Session _Session, PokerTableState _State, bool _CreateControls = true)
	{
        base.Initialize(_GameID, _Session, _State, _CreateControls);

		// get type, check for parameter
		m_PokerScreenPanel = GUIPokerControlBar.Create(m_RootForScreenPanel, RectInLCS, this);

		FastActionsPanel = UIFastActionsPanel.Create(this, "FastActionsPanel", RectInLCS, this, 
            AppConfig.IS_HD ? new Vector2(-50.0f, 0) : new Vector2(-60, -100));

        if (!AppConfig.IS_HD)
        {
            CreateChat(RectInLCS, false);
        }
        
        ReplayRecorder = ReplayRecorder.Create(this, "replay_recorder", _State);
        OnRemove += new Action<UINode>((UINode a) =>
        {
            ReplayRecorder.ReplayTableClosed();
        });

        // Gifts given at the table fly from the giver's gift box to the receiver's, over the seats.
        GUIGiftAnimator.Instantiate(this);

        IsInited = true;
        UpdateTable(true);
	}

	public override void ShowChat(string _Text = null)
	{
        if(AppConfig.IS_HD)
        {
            var screenHD = m_PokerScreen as GUIPokerScreenHD;
            if (screenHD.IsNotNULL())
            {
                screenHD.OpenChat( _Text);
            }
        }
        else
        {
            base.ShowChat(_Text);
        }
	}
	
	public override void OnKeyboardRectChanged(float _Height, bool _IsEditing)
	{
		base.OnKeyboardRectChanged(_Height, _IsEditing);
		
		this.ScreenAnimator.KeyboardHeight = _Height;
		bool keyboardHidden = Mathf.Approximately(_Height, 0.0f);
		
		switch (ScreenMode)
		{
			case ScreenModeType.Default:
			case ScreenModeType.Right:
			case ScreenModeType.DownCenter:
			case ScreenModeType.DownRight:
			{
				if (!keyboardHidden)
				{
					m_PreviousScreenMode = ScreenMode;
					SetScreenMode(ScreenMode == ScreenModeType.Default ? ScreenModeType.DefaultChat :
						ScreenMode == ScreenModeType.Right ? ScreenModeType.RightChat : ScreenModeType.DownRightChat, false);
				} 
			} break;
			default:
			{
				if (keyboardHidden)
				{
					SetScreenMode(m_PreviousScreenMode, false);
				}
				else if (_IsEditing)
				{
					InvokeScreenModeChanged();
				}
			} break;
		}
	}
	
	public override void SitOut()
	{
        if (!CanSitOut)
		{
			LogError("I can't sit out right noww!");
            return;
		}

        UIProcessing.Instantiate();
        GameClient.instance.Send(
            new Network.Packets.SitOutPoker(this.Session.Table.ID, _Time =>
            {
                UIProcessing.DestroyInstance();
                StartSitout(_Time);
            },
            _Error =>
            {
                UIProcessing.DestroyInstance();
            },            
            UIProcessing.DestroyInstance
            ));
	}

    protected override void UpdateTable(bool _Created)
    {
        base.UpdateTable(_Created);

        PokerPlayerInfo me = State.Players.FirstOrDefault(_Player => _Player.IsAccount);

        if (me != null)
        {
            m_LastBuyin = me.DAmount;

            if (!me.Folded && !_Created && State.GameInProgress)
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
            }
            else
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
            }

            if (State.PrivateCards != null)
            {
                ManualPlayer.SetCards(State.PrivateCards, false);
            }
        }

        // sends by state
        SetCardsReceived(true);
    }

    #endregion


    private void UninitializeCommonUI()
    {
        m_RootForTableShadows.RemoveAllNodes();
        m_RootForTable.RemoveAllNodes();
    }

    /// <summary>
    /// Uninitialize the players
    /// </summary>
    private void UnitializePlayers()
	{
        foreach (PlayerPoker player in Players.OfType<PlayerPoker>())
        {
            if (player is PlayerManualPoker)
            {
                (player as PlayerManualPoker).Phase = PokerPlayerPhase.None;
            }
            UnitializeAndRemovePlayer(player);
        }
    }

    protected override string PrefixLog(string _Log)
    {
        return Session.Table.ID + " : " + base.PrefixLog(_Log);
    }

	private void StartSitout(int _Time)
	{
        var playerView = PlayersAnimator.GetPlayerView(Account.instance.ID);
        if (playerView.IsNULL())
        {
            return;
        }

        PlayersAnimator.EndTimeout(playerView.Player.PlaceIndex);
        playerView.StartTimeout(_Time, -1);

		if (ManualPlayer != null)
        {
			ManualPlayer.SetPhase(PokerPlayerPhase.Sitout);
        }

		if (PlayerSitOut != null)
        {
			PlayerSitOut(_Time);
        }
	}

    protected override void ShowWinnersCoroutineDone()
    {
        base.ShowWinnersCoroutineDone();
        if (m_TournamentWinEventArgs != null)
        {
            EventManager.Instance.EnqueueEvent(m_TournamentWinEventArgs);
            m_TournamentWinEventArgs = null;
        }

        TryProcessInviteToMTT();
        ReplayRecorder.FinishCurrentRecord();

        OnHandEndedForSwitchToMTT();
    }

    protected override void CleanupTable()
    {
        base.CleanupTable();
        Settings.TrySetRateMeMaxUserMoney(Account.instance.Info.Amount);
    }

    private bool ShouldShowRateMeWindow(PlayerPoker _Player)
    {
        Log("Checking if player meets RateMe requirments");

        PokerTableInfo pokerTable = Session.Table as PokerTableInfo;
        if (pokerTable != null && pokerTable.DeskType == global::DeskType.NEWBIE)
        {
            Log("Player is playing as newbie. Don't show RateMe.");
            return false;
        }

        if (Account.instance.HasPurchases)
        {
            Log("Player has already made purchases from the device. Don't show Rate Me dialog.");
            return false;
        }

        if (Account.instance.Info == null)
        {
            Log("Player info is null. Dont show RateMe");
            return false;
        }

        if (Account.instance.Info.Amount < RemoteConfig.RateMinAmount)
        {
            Log(string.Format("Player.Money ({0}) is less than RateMinAmount ({1}). Dont show RateMe",
                _Player.Info.Amount, RemoteConfig.RateMinAmount));
            return false;
        }

        if (Account.instance.StartUpDate.AddDays(RemoteConfig.RateMaxDays) < DateTime.Now)
        {
            Log(string.Format("Player playerd more than {0} days. Dont show RateMe", RemoteConfig.RateMaxDays));
            return false;
        }

        if (_Player.Money / m_LastBuyin < 1f + RemoteConfig.RateWinCoeff)
        {
            Log(string.Format("Player won {3}%, less than {0}% from money he took to game (BuyIn was {1}, player won {2}). Dont show RateMe",
                RemoteConfig.RateWinCoeff * 100f,
                Utility.CashToCompactString(m_LastBuyin),
                Utility.CashToCompactString(_Player.Money),
                (_Player.Money / m_LastBuyin - 1d) * 100d));
            return false;
        }

        if (Account.instance.Info.Amount < Settings.RateMeMaxUserMoney)
        {
            Log(string.Format("Player.Money ({0}) is less Max money he ever had ({1}) by {2}. Dont show RateMe",
                Account.instance.Info.Amount, Settings.RateMeMaxUserMoney,
                Settings.RateMeMaxUserMoney - Account.instance.Info.Amount));
            return false;
        }

        if (!Settings.RateMeEnabled)
        {
            Log("Player already declined RateMe window. Dont show RateMe");
            return false;
        }

        return true;
    }

    protected override float TimeToEndOfOwnStake()
    {
        var playerView = PlayersAnimator.GetPlayerView(Account.instance.ID);
        if (playerView.IsNULL())
        {
            return -1f;
        }

        return m_OwnStakeTime - (TimeProvider.Time - m_OwnStakeStartTime);
    }

    private void ActualizeMTTTable(Action _OnFinish = null)
    {
        ClearTable();

        GameClient.instance.Send(new Network.Packets.PlayNowPokerMTT(
            _TableInfo =>
            {
                Log(string.Format("MTT. Reseat from {0} to {1}", Session.Table.ID, _TableInfo.ID));
                if (Session.Table.ID != _TableInfo.ID)
                {
                    EventBuffer.FinishListenTable(Session.Table.ID);
                    EventBuffer.BeginListenTable(_TableInfo.ID);
                }
                Session.Table = _TableInfo;
                RestoreTableState(Session.Table, _OnFinish);
            },
            _Error =>
            {
                LogError("Error on reconnect to table: " + _Error);
                QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_TABLE", false, null), false);
                if (_OnFinish != null)
                {
                    _OnFinish();
                }
            },
            () =>
            {
                QuitToMenu(false, false, null, null, null, null, true);
                if (_OnFinish != null)
                {
                    _OnFinish();
                }
            }));
    }

    private void ClearTable()
    {
        IsInited = false;
        UnitializePlayers();
        FreePokerPlaces();
        UninitializeCommonUI();

        State.TableMoney = 0;
        UpdatePotLabel(State.TableMoney);
        ResetCardCombination();
        BoardCards.DeleteAllCards(false);
    }

    private void RestoreTableState(TableInfo _TableInfo, Action _OnFinish = null)
    {
        GameClient.instance.Send(new Network.Packets.ObservePokerTable(_TableInfo.ID, false, null,
            _State =>
            {
                State = _State;
                RemoveInfoLabel();
                CreateCommonUI();
                UpdateTable(false);
                m_ReturnAfterDisconnect = true;
                ReplayRecorder.NewReplay(_State, ((PokerTableInfo)Session.Table).BlindsToString());

                PlayerInfo me = _State.Players.FirstOrDefault(_Player => _Player.IsAccount);
                if (me != null)
                {
                    GameClient.instance.Send(new Network.Packets.JoinPokerTable(_TableInfo.ID, me.Place, me.DAmount,
                        _TableInfo.AutoRebuyEnabled ?? false,
                        () =>
                        {
                            LogError("Sit now");
                            IsInited = true;
                            if (_OnFinish != null)
                            {
                                _OnFinish();
                            }
                        },
                        _Msg =>
                        {
                            LogError(_Msg);
                            IsInited = true;
                            if (_OnFinish != null)
                            {
                                _OnFinish();
                            }
                        },
                        () =>
                        {
                            LogError("Sit canceled");
                            if (_OnFinish != null)
                            {
                                _OnFinish();
                            }
                        }));
                }
                else
                {
                    IsInited = true;
                }
            },
            _Error =>
            {
                LogError("Error on reconnect to table: " + _Error);
                QuitWithError(Language.Get("ERROR_PACKET_SPECTATE", false, null), false);
                if (_OnFinish != null)
                {
                    _OnFinish();
                }
            },
            () =>
            {
                QuitToMenu(false, false, null, null, null, null, true);
                if (_OnFinish != null)
                {
                    _OnFinish();
                }
            }));
    }

    private bool TryProcessInviteToMTT()
    {
        if (m_MTTInviteToTableEventArgs == null)
        {
            return false;
        }

        m_MTTInviteToTableEventArgs = null;

        float scale = ScreenshotManager.Instance.CalcDownsampleTextureScale(1);
        int width = Mathf.FloorToInt(UICamera.ScreenRect.width * scale);
        int height = Mathf.FloorToInt(UICamera.ScreenRect.height * scale);
        Texture2D blurTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

        UISlotsWindow splash = null;
        splash = UISlotsWindow.Create(this, "splash", UICamera.ScreenRectOffset.Add(RectInLCS), blurTexture,
            (UINode _Root, Rect _Rect) =>
            {
                UIStyle style = VipManager.instance.VipSkinEnabled
                    ? UIRender.GetStyle("blurred_loader_text_vip")
                    : UIRender.GetStyle("blurred_loader_text");
                style.ContentOffset.y = 0f;
                UIText.Create(_Root, "text", _Rect, Language.Get("TOURNAMENT_MTT_WAIT_FOR_TRANSFER", false, null), style, false, null);
            },
            () =>
            {
                ActualizeMTTTable(() =>
                {
                    if (splash.IsNotNULL())
                    {
                        splash.Hide(0.2f);
                    }
                });
            },
            () =>
            {
                if (blurTexture != null)
                {
                    UnityEngine.Object.Destroy(blurTexture);
                }
            });
        splash.Show(0.2f);

        return true;
    }

    private void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
    {
        LogWarning("Poker EventSink_ConnectionState " + _Args.State);

        if (!IsInited)
        {
            return;
        }

        if (_Args.State)
        {
            PokerTableInfo table = null;
            if (_Args.Tables != null && !Session.Table.IsMTT)
            {
                ClearTable();
                foreach (TableInfo tableInfo in _Args.Tables)
                {
                    if (tableInfo.ID == Session.Table.ID)
                    {
                        table = tableInfo as PokerTableInfo;
                        break;
                    }
                }
            }

            if (table != null)
            {
                RestoreTableState(table);
            }
            else if (Session.Table.IsMTT)
            {
                ActualizeMTTTable();
            }
            else
            {
                QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_TABLE", false, null), false);
            }
        }
    }

    protected override void EventSink_GameStarted(GameStartedEventArgs _Args)
    {
        base.EventSink_GameStarted(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        m_GameHasBeenPlayed = true;
        m_IsNewHand = false;
        SetCardsReceived(false);

        if (ManualPlayer != null && ManualPlayer.Phase != PokerPlayerPhase.Sitout)
        {
            var playerView = PlayersAnimator.GetPlayerView(Account.instance.ID);
            if (playerView.IsNotNULL() && playerView.Player.Money == 0d && !Session.IsTournament && !DidBuyInThisRound)
            {
                Action standup = () =>
                {
                    GameClient.instance.Send(new Network.Packets.StandupPoker(Session.Table.ID, () =>
                    {
                        Session.Spectate = true;
                    }));
                };

                UIDialogChipsBuyInGame.Instantiate(this, Session.Table, playerView.Player ?? Account.instance.DialogHolder,
                    (_Amount, _AutoRebuyEnabled) =>
                    {
                        Session.AutoRebuyEnabled = _AutoRebuyEnabled;
                        GameClient.instance.Send(new Network.Packets.SetPokerMoney(Session.Table.ID, _Amount, _AutoRebuyEnabled,
                            () =>
                            {
                                Session.Spectate = false;
                                DidBuyInThisRound = true;
                                ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
                            },
                            () =>
                            {
                                UIProcessing.DestroyInstance();
                                standup();
                            }));
                    },
                    standup, Session.AutoRebuyEnabled);
            }
            else
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
            }
        }

        if (!Session.Spectate)
        {
            MarathonInfo.WasGame = true;
        }
    }

    protected override void EventSink_NewHand(NewHandEventArgs _Args)
    {
        base.EventSink_NewHand(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.State != null)
        {
            UpdateAllPlayers(_Args.State.Players.Select<PokerPlayerInfo, PlayerInfo>(_Player => _Player));
        }

        ReplayRecorder.NewReplay(_Args.State ?? State, ((PokerTableInfo)Session.Table).BlindsToString());
    }

    protected override void EventSink_PlayerEnterGame(PlayerEnterGameEventArgs _Args)
    {
        base.EventSink_PlayerEnterGame(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Player.IsAccount)
        {
            Session.Spectate = false;
            m_LastBuyin = _Args.Player.DAmount;
        }
    }

    protected override void EventSink_PlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (IsMTT && IsMyPlace(_Args.Who) && TryProcessInviteToMTT())
        {
            return;
        }

        base.EventSink_PlayerLeaveGame(_Args);

        if (IsTournament)
        {
            if (PokerPlayers.Length == 0 && m_GameHasBeenPlayed)
            {
                QuitToMenu(true, false, null, null, null, null, true);
            }
        }
        else if (CanQuitNowForMTT)
        {
            OnHandEndedForSwitchToMTT();
        }
    }

    protected override void EventSink_PlayerReturned(PlayerReturnedEventArgs _Args)
    {
        if (m_ReturnAfterDisconnect)
        {
            m_ReturnAfterDisconnect = false;
            return;
        }

        base.EventSink_PlayerReturned(_Args);
    }

    protected override void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
    {
        base.EventSink_PlayerStake(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == 1)
        {
            if (IsMyPlace(_Args.Who))
            {
                if (ShouldHideDialogs())
                {
                    DialogManager.instance.Hide();
                }
                MultiviewManager.Instance.WarningViewSlot(this);
                m_OwnStakeTime = _Args.Time;
                m_OwnStakeStartTime = TimeProvider.Time;
            }
            else
            {
                m_OwnStakeTime = 0f;
                m_OwnStakeStartTime = 0f;
            }
        }
        else if (IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Call(CallEventArgs _Args)
    {
        base.EventSink_Call(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_DONE && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Raise(RaiseEventArgs _Args)
    {
        base.EventSink_Raise(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_DONE && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Bet(BetEventArgs _Args)
    {
        base.EventSink_Bet(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_DONE && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Fold(FoldEventArgs _Args)
    {
        base.EventSink_Fold(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_DONE && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
            PlayerManualPoker manualPlayer = GetPlayer(_Args.Who) as PlayerManualPoker;
            if (manualPlayer != null)
            {
                manualPlayer.DoFold(false, false);
            }
            HidePanel();
        }
    }

    protected override void EventSink_Check(CheckEventArgs _Args)
    {
        base.EventSink_Check(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == CommonActionEventArgs.STATUS_DONE && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
            PlayerManualPoker manualPlayer = GetPlayer(_Args.Who) as PlayerManualPoker;
            if (manualPlayer != null)
            {
                manualPlayer.DoCheck(false, false);
            }
            HidePanel();
        }
    }

    protected override void EventSink_Ante(AnteEventArgs _Args)
    {
        base.EventSink_Ante(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == CommonActionEventArgs.STATUS_REQUESTED && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
    }

    private void EventSink_TournamentWin(TournamentWinEventArgs _Args)
    {
        if (this.IsNotNULL() && Session != null && Session.Table != null && Session.Table.ID == _Args.DeskID)
        {
            m_TournamentWinEventArgs = _Args;
        }
    }

    private void EventSink_MTTInviteToTable(MTTInviteToTableEventArgs _Args)
    {
        if (this.IsNotNULL() && IsMTT)
        {
            m_MTTInviteToTableEventArgs = _Args;
        }
    }

    private void EventSink_TimeOut(TimeOutEventArgs _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        PlayerPoker player = GetPlayer(_Args.Who);
        if (player == null)
        {
            Print.Log("EventSink_TimeOut player is null, who=" + _Args.Who);
            return;
        }

        if (player.Info.IsAccount)
        {
            var manualPlayer = (PlayerManualPoker)player;
            Print.Log("Manual player imeout: " + manualPlayer.TimeoutActionsCount);

            if (manualPlayer.Phase == PokerPlayerPhase.DoingStake)
            {
                if (manualPlayer.TimeoutActionsCount >= STANDUP_AFTER_TIMEOUT_THRESHOLD && CanStandUp && !Session.IsTournament)
                {
                    Print.Log("Manual player standup after timeout");
                    StandUp();
                    return;
                }

                if (m_PlayerCanCheck)
                {
                    HidePanel();
                    manualPlayer.DoCheck(true, true);
                }
                else
                {
                    HidePanel();
                    manualPlayer.DoFold(true, true);
                }
            }
        }
    }

    private void EventSink_PlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
    {
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        m_PlayerCanCheck = _Args.Check;
    }

    private void HidePanel()
    {
        if (m_PokerScreenPanel.IsNotNULL())
        {
            m_PokerScreenPanel.HideInstantActionsButtons();
        }
    }

    protected override void EventSink_CardTransferRequest(CardTransferRequestEventArgs _Args)
    {
        base.EventSink_CardTransferRequest(_Args);
        if (!this.CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == 1 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        if (_Args.Status == 2 && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    public override void OnDetachView()
    {
        if (LeaveRequest)
        {
            TableManager.Instance.Leave(Session.Table, null);
        }

        if (ManualPlayer != null && ShouldShowRateMeWindow(ManualPlayer))
        {
            GameManager.instance.DrawRateMeDialog(
                () => { Settings.RateMeEnabled = false; },
                () => { Settings.RateMeEnabled = false; },
                () => { Settings.RateMeEnabled = false; });
        }

        DialogManager.instance.OnStartResolver = DialogManager.StartResolver;
        DialogManager.instance.OnHideResolver = DialogManager.HideResolver;

        if (m_TournamentWinEventArgs != null)
        {
            EventManager.Instance.EnqueueEvent(m_TournamentWinEventArgs);
            m_TournamentWinEventArgs = null;
        }
        m_MTTInviteToTableEventArgs = null;

        base.OnDetachView();
    }

    private bool ShouldHideDialogs()
    {
        return !Session.Spectate;
    }
}
