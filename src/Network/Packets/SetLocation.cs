/*
 * Sends UPDATELOCATION with invariant-culture coordinates, so decimals use a dot, e.g. -a55.75
 * -b37.61, whatever the device locale.
 */
using System;
using System.Globalization;


namespace Network.Packets
{
	public class SetLocation : Packet {
		public SetLocation (float _Latitude, float _Longitude, Action _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format (CultureInfo.InvariantCulture, "UPDATELOCATION -a{0} -b{1}", _Latitude, _Longitude), 
			      _Success, _Failed, _Cancel, true) { }
	}
}
