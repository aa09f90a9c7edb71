using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Product statistics: what the player opens, clicks and sees. Each event is queued as JSON by
/// LogDispatcher (kept on disk until sent) and sent to the statistic hosts in RemoteConfig, signed
/// with the build's statistic secret. The events with the game's model as arguments stand in
/// StatisticManager.Events.cs.
/// </summary>
[AddComponentMenu("Scripts/Metrics/StatisticManager")]
public partial class StatisticManager : LogDispatcher
{
	private static StatisticManager m_Instance;

	private int m_SequenceNum;

	/// <summary>
	/// Created on first use and kept across scenes.
	/// </summary>
	public static StatisticManager instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = PluginUtility.CreateSinglton<StatisticManager>("StatisticManager");
			return m_Instance;
		}
	}

	/// <summary>
	/// The statistic session the server hands out at login ("sid"); sent back on the next login.
	/// </summary>
	public string ClientSessionID { get; set; }

	protected override void Awake()
	{
		m_Instance = this;
		base.Awake();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	#region Events
	public static void LogApplicationLaunched()
	{
		LogEvent("application_launched");
	}

	public static void LogApplicationLoaded(string _Screen)
	{
		LogEvent("application_loaded", "screen", _Screen);
	}

	public static void LogGamePaused()
	{
		LogEvent("game_paused");
	}

	public static void LogGameUnpaused()
	{
		LogEvent("game_unpaused");
	}

	public static void LogConnectionStart()
	{
		LogEvent("connection_start");
	}

	public static void LogConnectionStop()
	{
		LogEvent("connection_stop");
	}

	/// <summary>
	/// The difference between the device clock and the server clock, in milliseconds.
	/// </summary>
	public static void LogTimeDiff()
	{
		LogEvent("time_diff", "client_time", Utility.GetUnixMilliTimeStamp().ToString("0"), "server_time", Core.GameClient.instance.ServerTime.ToString());
	}

	/// <summary>
	/// The device's data the statistics group players by.
	/// </summary>
	public static void LogDiffData()
	{
		LogEvent("device_data", "model", SystemInfo.deviceModel, "os", HWUtils.getOSVersion(), "language", HWUtils.getCurrentLanguage(), "version", Application.version);
	}

	public static void LogMultiViewStatus(bool _Enabled)
	{
		LogEvent("multiview_status", "enabled", _Enabled);
	}

	public static void LogUIButtonClick(string _Button, Dictionary<string, object> _Params = null)
	{
		LogEvent("ui_button_click", ButtonClickArgs(_Button, _Params).ToArray());
	}

	public static void LogUIButtonClick(string _Button, GameID _GameID, Dictionary<string, object> _Params = null)
	{
		var args = ButtonClickArgs(_Button, _Params);
		args.Add("game");
		args.Add(_GameID);
		LogEvent("ui_button_click", args.ToArray());
	}

	private static List<object> ButtonClickArgs(string _Button, Dictionary<string, object> _Params)
	{
		var args = new List<object> { "button", _Button };
		if (_Params != null)
		{
			foreach (var pair in _Params)
			{
				args.Add(pair.Key);
				args.Add(pair.Value);
			}
		}
		return args;
	}

	public static void LogButtonPressed(string _Button, Vector2 _Position)
	{
		LogEvent("button_pressed", "button", _Button, "x", _Position.x, "y", _Position.y);
	}

	public static void LogUIViewShown(string _View)
	{
		LogEvent("ui_view_shown", "view", _View);
	}

	public static void LogErrorMessage(string _ErrorKey)
	{
		LogEvent("error_message", "error", _ErrorKey);
	}

	public static void LogTournamentListOpen(string _Source)
	{
		LogEvent("tournament_list_open", "source", _Source);
	}

	public static void LogTournamentListOpen(string _Source, UITournamentsList.ButtonType? _Button)
	{
		LogEvent("tournament_list_open", "source", _Source, "button", _Button);
	}

	public static void LogTournamentBuyinOpen(string _Source)
	{
		LogEvent("tournament_buyin_open", "source", _Source);
	}

	/// <summary>
	/// 0: declined, 1: rated, 2: asked later.
	/// </summary>
	public static void LogRateMe(int _Answer)
	{
		LogEvent("rate_me", "answer", _Answer);
	}

	public static void LogNotEnoughDialog()
	{
		LogEvent("not_enough_dialog");
	}

	public static void LogNoviceAnswer(bool _IsNovice)
	{
		LogEvent("novice_answer", "novice", _IsNovice);
	}

	public static void LogPokerTutorialFinished(int _Step)
	{
		LogEvent("poker_tutorial_finished", "step", _Step);
	}

	public static void LogRouletteTutorialFinished()
	{
		LogEvent("roulette_tutorial_finished");
	}

	public static void LogTableJoined(bool _Spectate)
	{
		LogEvent("table_joined", "spectate", _Spectate);
	}

	public static void LogBuyButtonClicked(string _ItemID)
	{
		LogEvent("buy_button_clicked", "item", _ItemID);
	}

	public static void LogTiersLoadedSuccess(StoreItem.ItemType _Group, System.Collections.Generic.List<StoreTier> _Tiers)
	{
		LogEvent("tiers_loaded", "group", _Group, "count", _Tiers == null ? 0 : _Tiers.Count);
	}

	public static void LogTiersLoadedFailed()
	{
		LogEvent("tiers_load_failed");
	}

	public static void LogStoreOfferwallClicked(string _Provider)
	{
		LogEvent("store_offerwall_clicked", "provider", _Provider);
	}

	public static void LogSupportProblemSolvedShowen()
	{
		LogEvent("support_problem_solved_shown");
	}

	public static void LogSupportProblemSolvedAnswered(bool _Solved)
	{
		LogEvent("support_problem_solved_answered", "solved", _Solved);
	}

	public static void LogDialogEnableNotificationsShown()
	{
		LogEvent("dialog_enable_notifications_shown");
	}

	public static void LogDialogEnableNotificationsOkClicked()
	{
		LogEvent("dialog_enable_notifications_ok");
	}

	public static void LogDialogEnableNotificationsCloseClicked()
	{
		LogEvent("dialog_enable_notifications_close");
	}

	public static void LogSocialLoginRewardLoginClicked()
	{
		LogEvent("social_login_reward_login");
	}

	public static void LogSocialLoginRewardCloseClicked()
	{
		LogEvent("social_login_reward_close");
	}

	public static void LogSocialLoginRewardDialogExistsShown()
	{
		LogEvent("social_login_reward_exists_shown");
	}

	public static void LogSocialLoginRewardDialogExistsKeepClicked()
	{
		LogEvent("social_login_reward_exists_keep");
	}

	public static void LogSocialLoginRewardDialogExistsSwitchClicked()
	{
		LogEvent("social_login_reward_exists_switch");
	}

	public static void LogUIMinibuttonWeights(Dictionary<string, int> _Weights)
	{
		LogEvent("ui_minibutton_weights", "weights", _Weights);
	}

	public static void LogUIMinibuttonClick(string _Button, Dictionary<string, int> _Weights)
	{
		LogEvent("ui_minibutton_click", "button", _Button, "weights", _Weights);
	}

	public static void LogMakeBetWithChip(string _Cell, double _ChipCost, ChipType _ChipType)
	{
		LogEvent("make_bet_chip", "cell", _Cell, "cost", _ChipCost, "chip", _ChipType);
	}

	public static void LogMinBetError(string _Cell, double _FixAmount, double _UserAmount)
	{
		LogEvent("min_bet_error", "cell", _Cell, "fix", _FixAmount, "amount", _UserAmount);
	}

	public static void LogMaxBetError(string _Cell, double _FixAmount, double _UserAmount)
	{
		LogEvent("max_bet_error", "cell", _Cell, "fix", _FixAmount, "amount", _UserAmount);
	}
	#endregion

	/// <summary>
	/// Queues one event: its name, the pairs of argument names and values, the session and the
	/// time. Nothing is queued before the scene's statistic object can be made (outside play).
	/// </summary>
	protected static void LogEvent(string _Event, params object[] _Args)
	{
		try
		{
			var args = new Dictionary<string, object>();
			for (int i = 0; i + 1 < _Args.Length; i += 2)
			{
				if (_Args[i + 1] != null)
					args[_Args[i].ToString()] = _Args[i + 1] is Enum ? _Args[i + 1].ToString() : _Args[i + 1];
			}
			var manager = instance;
			var json = new Dictionary<string, object>
			{
				{ "event", _Event },
				{ "seq", manager.m_SequenceNum++ },
				{ "time", Utility.ConvertToUnixMilliTimeStamp(DateTime.UtcNow) },
				{ "session", manager.ClientSessionID ?? string.Empty },
				{ "args", args }
			};
			manager.PushLog(MiniJSON.Serialize(json));
		}
		catch (Exception e)
		{
			Print.LogError("[StatisticManager] " + _Event + ": " + e.Message);
		}
	}

	/// <summary>
	/// Posts each event to the first statistic host that takes it; an event no host takes stays
	/// queued for the next round.
	/// </summary>
	protected override IEnumerator Send(List<string> _Messages, Action<List<string>> _Success)
	{
		string[] hosts = RemoteConfig.StatisticUrls;
		var sent = new List<string>();
		if (hosts == null || hosts.Length == 0)
		{
			// No host is configured: the events are dropped rather than kept forever.
			_Success(_Messages);
			yield break;
		}
		foreach (string message in _Messages)
		{
			foreach (string host in hosts)
			{
				var form = new WWWForm();
				form.AddField("ppid", AppConfig.STATISTIC_PPID ?? string.Empty);
				form.AddField("data", message);
				form.AddField("sign", Sign(message));
				bool done = false;
				yield return HttpManager.POSTCoroutine(name, host, form, _Request => done = _Request.IsSuccess);
				if (done)
				{
					sent.Add(message);
					break;
				}
			}
		}
		_Success(sent);
	}

	private static string Sign(string _Message)
	{
		using (var md5 = MD5.Create())
			return Utility.ByteArrayToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(_Message + (AppConfig.STATISTIC_SECRET_ID ?? string.Empty))));
	}
}
