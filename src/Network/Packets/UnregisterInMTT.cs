/*
 * Sends MTT_UNREGISTER with the tournament ID as -t and the category as -c, inserting the category
 * unescaped.
 */
using System;


namespace Network.Packets
{
	public class UnregisterInMTT : Packet {
		public UnregisterInMTT (int _TournamentID, string _CategoryID, Action _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("MTT_UNREGISTER -t{0} -c{1}", _TournamentID, _CategoryID), 
			      _Success, _Failed, _Cancel, true) { }
	}
}
