/*
 * Builds a payout table keyed by the first character of each symbol. Each value is a rows × 2
 * array of (match length, multiplier), ordered longest match first.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SlotsPayoutInfo
{
	public readonly Dictionary<char, int[,]> Info;

	public SlotsPayoutInfo(XElement _Node)
	{
		if (_Node == null)
		{
			// A missing node gives an empty table and logs an error.
			Info = new Dictionary<char, int[,]>();
			Print.LogError("Missing MATCHES node");
			return;
		}

		// Entries with an empty symbol or a non-positive length or multiplier are dropped. For
		// example, matches A/3/5 and A/5/20 give A → {{5,20},{3,5}}.
		Info = _Node.Elements("MATCH").
			Select(_Element => new
			{
				Symbol = _Element.GetStrAttr("SYMBOL", string.Empty),
				Count = _Element.GetIntAttr("LENGTH", 0),
				Multiplier = _Element.GetIntAttr("MULTIPLIER", 0)
			}).
			Where(_Info => !string.IsNullOrEmpty(_Info.Symbol) && _Info.Count > 0 && _Info.Multiplier > 0).
			GroupBy(_Element => _Element.Symbol[0]).
			ToDictionary(_Group => _Group.Key, _Group => _Group.OrderByDescending(_Info => _Info.Count).Select(_Info => new [] { _Info.Count, _Info.Multiplier }).ToArray().JaggedToMultidimensional());
	}
}
