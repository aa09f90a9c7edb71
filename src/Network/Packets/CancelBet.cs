/*
 * Sends ROULETTE_CANCELBETS as a resendable non-request, listing the bets as negated amounts.
 */
using System.Globalization;
using UnityEngine;

namespace Network.Packets {
  public class CancelBet : Packet {
    public CancelBet(ulong _TableID, ulong _ID, bool _All, params BetInfo2[] _Bets)
      : base(string.Format("ROULETTE_CANCELBETS -d{0} -s{1} -b{2} -a{3}", _TableID, _ID, GenerateBetsList(_Bets), _All ? "1" : "0"), true) { }
    
    static string GenerateBetsList(BetInfo2[] _Bets) {
      string[] bets = new string[_Bets.Length];
      // Each entry is hash=-amount with at most two decimals in invariant culture, e.g. amount 2.5
      // gives h=-2.5; no bets give an empty -b.
      for (int i=0; i<_Bets.Length; ++i) bets[i] = string.Format(CultureInfo.InvariantCulture, "{0}={1:0.##}", _Bets[i].Cell.Hash, -_Bets[i].Amount);
      return string.Join(",", bets);
    }
  }
}
