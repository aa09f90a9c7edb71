/*
 * Confirms roulette bets with ROULETTE_CONFIRMBETS, building the -b list from each bet's cell hash
 * and amount.
 */
using System.Globalization;
using UnityEngine;

namespace Network.Packets {
  public class ConfirmBetsUtils {
    public static string GetBetsParam(RouletteBetInfo[] _Bets) {
      // Null or empty bets give an empty string, so -b is left out; the leading space separates it
      // from the -s value.
      return _Bets == null || _Bets.Length == 0? string.Empty : " -b" + CreateBetsRequest(_Bets);
    }
    public static string CreateBetsRequest(RouletteBetInfo[] _Bets) {
      string[] bets = new string[_Bets.Length];
      for (int i=0; i<bets.Length; ++i)
        bets[i] = string.Format(CultureInfo.InvariantCulture, "{0}={1}", Cell.GetHashForCellTypes(_Bets[i].Cells), _Bets[i].Amount);
      return string.Join(",", bets);
    }
  }

  public class ConfirmBets : Packet {
    /// <summary>
    /// The one callback serves as both fail and cancel; if it is null, the packet is not a request.
    /// </summary>
    public ConfirmBets(ulong _TableID, ulong _ID, RouletteBetInfo[] _Bets, bool _Resend, System.Action _Failed)
      : base(string.Format("ROULETTE_CONFIRMBETS -d{0} -s{1}{2}", _TableID, _ID, ConfirmBetsUtils.GetBetsParam(_Bets)), null, _Failed, _Failed, false) { }
  }
}
