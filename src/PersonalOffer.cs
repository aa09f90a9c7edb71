/*
 * Holds a personal offer read from a server dictionary. Parse returns null unless a
 * "special_packs" entry exists with "enabled" true, and it turns an optional "time_limit" in
 * seconds into a finish time counted from the moment of parsing. Timeout and IsEnabled are
 * measured against the current clock on each read.
 */
using System;
using System.Collections.Generic;

public class PersonalOffer
{
	private string m_OfferID;
	private DateTime? m_FinishTime;

	public PersonalOffer()
	{
	}

	public TimeSpan Timeout
	{
		get
		{
			return FinishTime - DateTime.Now;
		}
	}

	public bool HasTimeLimit
	{
		get
		{
			return m_FinishTime != null;
		}
	}

	public DateTime FinishTime
	{
		get
		{
			var finishTime = m_FinishTime;
			return finishTime == null ? DateTime.Now : finishTime.Value;
		}
	}

	public string OfferID
	{
		get
		{
			return m_OfferID;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return FinishTime >= DateTime.Now;
		}
	}

	public static PersonalOffer Parse(Dictionary<string, object> _Dict)
	{
		if (_Dict == null)
		{
			return null;
		}

		var pack = _Dict.GetJson<Dictionary<string, object>>("special_packs");
		if (pack == null || !pack.GetJson<bool>("enabled"))
		{
			return null;
		}

		DateTime? finishTime = null;
		// A limit of 3600 gives a finish time one hour after Parse; a missing or non-integer value
		// leaves the offer without a limit.
		if (pack.ContainsKey("time_limit") && Int64.TryParse(pack["time_limit"].ToString(), out var timeout))
		{
			finishTime = DateTime.Now.AddSeconds(timeout);
		}

		return new PersonalOffer
			   {
				   m_OfferID = "special_packs",
				   m_FinishTime = finishTime
			   };
	}
}
