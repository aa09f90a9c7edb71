/*
 * Builds the BACCARAT_CANCELBET command with desk ID as -d, deal ID as -D and field place as -s.
 */
namespace Network.Packets
{   
    public class BaccaratCancelBet : Packet
    {
        public BaccaratCancelBet(ulong _DeskID, long _DealID, int _FieldPlace)
            : base(string.Format("BACCARAT_CANCELBET -d{0} -D{1} -s{2}", _DeskID, _DealID, _FieldPlace), true)
        {    
        }

    }
}
