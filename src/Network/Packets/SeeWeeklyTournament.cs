/*
 * Asks the server for a weekly tournament's standings and turns the reply into an array of top
 * places and an array of rank entries. The constructor puts the tournament id and a friends flag
 * (1 or 0) into the command text. It also wraps the caller's success callback so that the callback
 * is handed the two arrays. That wrapper reads the fields when it is invoked, so it passes
 * whatever ResponseParser last stored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SeeWeeklyTournament : Packet
	{
		public SeeWeeklyTournament (bool _Friends, int _TournamentID, Action<WeeklyTournamentPlace[], WeeklyTournamentRank[]> _Success, Action<string> _Failed)
			: base (string.Format ("SEEWEEKLYTN -t{0} -f{1}", _TournamentID, _Friends ? 1 : 0), null, _Failed) {
			Success = delegate {
				if (_Success != null)
					_Success (m_Top, m_Ranks);
			};
		}

		public override void ResponseParser (XContainer _Packet) {
			try {
				XElement responseElement = _Packet.SelectSingleElement ("/R/R");
				// With no /R/R element the method returns without setting either IsOK or ErrorMSG.
				if (responseElement != null) {
					var codeAttr = responseElement.Attribute ("CODE");
					if (codeAttr != null) {
						if (codeAttr.Value == "ERROR") {
							ErrorMSG = responseElement.GetStrAttr ("MSG");
						}
						else if (codeAttr.Value == "OK") {
							// The TOP and RANKS results are kept only in private fields, which are
							// shown without any accessor.
							m_Top = WeeklyTournamentPlace.ParseAll (_Packet.SelectSingleElement ("/R/P/WEEKLY_TN/TOP"));

							// Missing RANK elements give an empty array, never null, once the code
							// is OK.
							List<WeeklyTournamentRank> ranks = new List<WeeklyTournamentRank>();
							var ranksElements = _Packet.SelectElements ("/R/P/WEEKLY_TN/RANKS/RANK");
							if (ranksElements != null) {
								foreach (var el in ranksElements) {
									ranks.Add (new WeeklyTournamentRank (el));
								}
							}
							m_Ranks = ranks.ToArray ();

							IsOK = true;
						}
					}
					else {
						// This is caught below, so a missing CODE ends as a logged exception plus
						// the generic format error text.
						throw new Exception ("Error in SEEWEEKLYTN response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private WeeklyTournamentPlace[] 	m_Top;
		private WeeklyTournamentRank[] 		m_Ranks;
	}
}
