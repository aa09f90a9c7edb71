/*
 * Turns game events into JSON metric records and sends each one to AppConfig.METRICS_URL as a GET
 * query string. Static LogMetric builds a record through the single live instance, pushes it into
 * the inherited queue and flushes it; Send then expands each record into URL parameters and hands
 * back only the messages whose request succeeded. Awake registers the instance, subscribes to
 * purchase and network events and starts a ping loop, and OnDestroy undoes all of it. Purchase
 * events are filtered by a last-sent date kept in player prefs.
 */
using Network;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Prime31;
using System.Xml;

[AddComponentMenu("Scripts/Metrics/MetricsManager")]
public class MetricsManager : LogDispatcher
{
	private const int PING_DELAY = 60;
	private const string LASTSENDED_TRANSACTION_DATE_KEY = "LASTSENDED_TRANSACTION_DATE";

	private static MetricsManager m_Instance = null;

	private Guid m_SessionUUID = Guid.NewGuid();
	private int m_SequenceNum = 0;
		
	public static void LogMetric(MetricsEventType _Event, Dictionary<string, object> _Params = null)
	{
		if (m_Instance == null)
			return;
		try
		{
			// Nothing is logged when no instance has run Awake yet or after OnDestroy.
			m_Instance.PushLog(m_Instance.Event2JSON(_Event, _Params));
			m_Instance.FlushEventQueue();
		}
		catch (Exception e)
		{
			m_Instance.LogError("PushEvent exception, e: " + e.Message);
		}
	}

	protected override void Awake() 
	{
		m_Instance = this;
		base.Awake();
		EventSink.BoughtGold += OnBoughtGold;
		EventSink.BoughtLotteryTickets += OnBoughtLotteryTickets;
		EventSink.BoughtChips += OnChipsBought;
		EventSink.DisconnectedFromServer += OnDisconnected;
		EventSink.ConnectionFailed += OnConnectionFailed;
		StartCoroutine(PingSender());
	}

	private void OnDestroy()
	{
		m_Instance = null;
		EventSink.BoughtGold -= OnBoughtGold;
		EventSink.BoughtLotteryTickets -= OnBoughtLotteryTickets;
		EventSink.BoughtChips -= OnChipsBought;
		EventSink.DisconnectedFromServer -= OnDisconnected;
		EventSink.ConnectionFailed -= OnConnectionFailed;
		StopAllCoroutines();
	}

	protected override IEnumerator Send(List<string> _Messages, Action<List<string>> _Success)
	{
		// With no metrics URL every message is reported as handled, so the queue is emptied
		// without any request being made.
		if (string.IsNullOrEmpty(AppConfig.METRICS_URL))
		{
			if (_Success != null)
				_Success(_Messages);
			yield break;
		}

		List<string> sended = new List<string>();
		foreach (string message in _Messages)
		{
			// The rand value is the floor of Random.value times 1000, e.g. 0.4567 gives rand=456.
			string url = AppConfig.METRICS_URL + "?rand=" + Mathf.FloorToInt(UnityEngine.Random.value * 1000f);

			try
			{
				var dic = MiniJSON.Deserialize(message) as Dictionary<string, object>;
				foreach (var key in dic)
				{
					// The "params" value is appended as it stands, with no key, while every other
					// key becomes key=value, e.g. "&type=PING". If parsing fails, the error is
					// logged and the request still goes out with only the rand parameter.
					if (key.Key == "params")
						url += string.Format("&{0}", key.Value);
					else
						url += string.Format("&{0}={1}", key.Key, key.Value);
				}
			}
			catch (Exception _Ex)
			{
				LogError(string.Format("Cant parse event \"{0}\": {1}", message, _Ex));
			}

			yield return HttpManager.GETCoroutine(this.name, url, _Request => {
				if (_Request.IsSuccess)
					sended.Add(message);
			}, true, true);
		}
		// The callback gets only the messages whose GET reported success.
		if (_Success != null)
			_Success(sended);
	}

	private string Event2JSON(MetricsEventType _Event, Dictionary<string, object> _Params)
	{
		Dictionary<string, object> json = new Dictionary<string, object>();
		json["type"] = _Event.ToString();
		// The sequence starts at 0 for each instance and, together with the per-instance GUID,
		// orders events within one session.
		json["event_seq"] = m_SequenceNum++;
		json["time"] = Utility.GetUnixTicksTimeStamp();
		json["session_uuid"] = m_SessionUUID.ToString();
		json["params"] = Utility.GetRequestParams(false);

		if (_Params != null)
			json["args"] = WWW.EscapeURL(_Params.toJson());

		return MiniJSON.Serialize(json);
	}

	private IEnumerator PingSender()
	{
		// The first ping is sent at once, then one every 60 seconds until OnDestroy stops all
		// coroutines.
		while (true)
		{
			LogMetric(MetricsEventType.PING);
			yield return new WaitForSeconds(PING_DELAY);
		}
	}

	private void SendEvenStoreTransaction(string _Currency, double _Amount)
	{
		LogMetric(MetricsEventType.EVENT_STORE_TRANSACTION, new Dictionary<string, object>
		{
			{ "type", _Currency },
			{ "amount", _Amount.ToString() },
			{ "chips_balance", Account.instance.Info.Amount.ToString() },
			{ "lottery_balance", Account.instance.Info.LotteryTicketsNum.ToString() },
			{ "gold_balance", Account.instance.Info.Gold.ToString() },
		});
	}

	private bool IsAfterLastSend(DateTime _Date)
	{
		// With no stored date, or one that fails to parse, the purchase counts as new.
		if (!PlayerPrefsController.HasKey(LASTSENDED_TRANSACTION_DATE_KEY))
			return true;
		try
		{
			string str = PlayerPrefsController.GetString(LASTSENDED_TRANSACTION_DATE_KEY, string.Empty);
			DateTime localDate = XmlConvert.ToDateTime(str, XmlDateTimeSerializationMode.RoundtripKind);
			// The comparison is strict, so a purchase with exactly the stored date is skipped.
			return _Date > localDate;
		}
		catch (Exception e)
		{
			Print.LogException(e);
			return true;
		}
	}

	private void SaveLastSend(DateTime _Date)
	{
		// The round-trip format keeps the DateTime kind, so IsAfterLastSend reads back the same
		// value.
		var str = XmlConvert.ToString(_Date, XmlDateTimeSerializationMode.RoundtripKind);

		Print.Log("MetricsManager last date " + str);

		PlayerPrefsController.SetString(LASTSENDED_TRANSACTION_DATE_KEY, str);
	}

	private void CheckGoogleAvailable()
	{
		HttpManager.GET("google metrics", "https://google.com", _Request => {
			LogMetric(MetricsEventType.CHECK_GOOGLE_AVAILABILITY, new Dictionary<string, object> {
				{ "success", _Request.IsSuccess.ToString() },
				{ "error", _Request.Error }
			});
		}, true, false);
	}

	#region event handlers
	private void OnBoughtGold(BoughtGoldEventArgs _Args)
    {
        // Reporting happens only for purchases dated after the last reported one, and the stored
        // date then moves forward.
        if (IsAfterLastSend(_Args.Date))
		{
			SendEvenStoreTransaction("gold", _Args.Amount);
			SaveLastSend(_Args.Date);
		}
    }

	private void OnBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
	{
        if (IsAfterLastSend(_Args.Date))
		{
			SendEvenStoreTransaction("lottery", _Args.Amount);
			SaveLastSend(_Args.Date);
		}
	}

    private void OnChipsBought(BoughtChipsEventArgs _Args)
	{
		if (IsAfterLastSend(_Args.Date))
		{
			SendEvenStoreTransaction("chips", _Args.Amount);
			SaveLastSend(_Args.Date);
		}
	}

	private void OnDisconnected(DisconnectFromServerEventArgs _Args)
	{
		// Temporary disconnects are not reported.
		if (!_Args.Temporary)
			LogMetric(MetricsEventType.NETWORK_ERROR, new Dictionary<string, object> { { "reason", _Args.Reason } });
	}

	private void OnConnectionFailed(ConnectionFailedEventArgs _Args)
	{
		LogMetric(MetricsEventType.NETWORK_ERROR, new Dictionary<string, object> { { "reason", _Args.Reason } });
		// A reachability check follows the failure and logs its result as a separate metric.
		CheckGoogleAvailable();
	}
	#endregion
}
