/*
 * Builds the BACCARAT_CREATEBET command: deal ID as -D, desk ID as -d, then the five bet amounts
 * and -c set to 1 or 0 from _Confirm.
 */
namespace Network.Packets
{ 
    public class BaccaratCreateBet : Packet
    {
        public BaccaratCreateBet(ulong _DeskID, long _DealID, ulong _PlayerBet, ulong _BankerBet, ulong _TieBet, ulong _PlayerPairBet, ulong _BankerPairBet, bool _Confirm)
            : base(string.Format("BACCARAT_CREATEBET -D{0} -d{1} -p{2} -b{3} -t{4} -P{5} -B{6} -c{7}", _DealID, _DeskID, _PlayerBet, _BankerBet, _TieBet, _PlayerPairBet, _BankerPairBet, _Confirm ? "1" : "0"), true)
        {
        }
    }
}
