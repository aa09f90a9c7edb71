/*
 * Builds a tooltip for a poker party type with a general party help section and, when party data
 * exists, a section for that party, then passes both to UITip with the caller's layout options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPartyTip
{
	public static void Instantiate(Rect _Rect, PokerPartyType _PartyType, bool _Upcoming, UITip.ArrowAlignment _ArrowAlignment = UITip.ArrowAlignment.Bottom, UINode _Observable = null, bool _Interactable = false, bool _Animated = false)
	{
		UIStyle headerStyle = UIRender.GetStyle("tournaments_window_text_header");
		UIStyle bodyStyle = UIRender.GetStyle("tournaments_window_text_body");
		string key = Language.Get("PARTY_HELP_TITLE", false, null).ToUpperInvariant();
		// Uppercased titles are the keys, so a party title equal to the help title replaces the
		// help entry.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary[key] = Language.Get("PARTY_HELP_DESCRIPTION", false, null);
		PartyData partyData = TournamentManager.Instance.GetPartyData(_PartyType);
		// With no data for this type, the tip shows only the help section.
		if (partyData != null)
		{
			string partyKey = partyData.FullTitle.ToUpperInvariant();
			// Upcoming parties show the unavailable notice instead of their description.
			dictionary[partyKey] = ((!_Upcoming) ? partyData.FullDescription : Language.Get("PARTY_RULE_UNAVAILABLE", false, null));
		}
		UITip.Instantiate(_Rect, dictionary, headerStyle, bodyStyle, _ArrowAlignment, _Observable, _Interactable, _Animated);
	}
}
