/*
 * Builds the ROULETTE_CREATEBETS command from a table ID, an ID and bets joined as "hash=amount"
 * pairs; it passes no handlers, so no " -x" ID suffix is appended.
 */
using System.Globalization;
using UnityEngine;

namespace Network.Packets {
  public class CreateBets : Packet {
    public CreateBets(ulong _TableID, ulong _ID, params BetInfo2[] _Bets)
      : base(string.Format("ROULETTE_CREATEBETS -d{0} -s{1} -b{2}", _TableID, _ID, GenerateBetsList(_Bets)), true) { }
    
    /// <summary>
    /// Amounts use at most two decimals, for example 10.0 becomes "10" and 1.255 becomes "1.26".
    /// </summary>
    static string GenerateBetsList(BetInfo2[] _Bets) {
      string[] bets = new string[_Bets.Length];
      // InvariantCulture keeps a dot as decimal separator, so 2.5 stays "2.5" on any device
      // locale.
      for (int i=0; i<_Bets.Length; ++i) bets[i] = string.Format(CultureInfo.InvariantCulture, "{0}={1:0.##}", _Bets[i].Cell.Hash, _Bets[i].Amount);
      return string.Join(",", bets);
    }
  }
}
