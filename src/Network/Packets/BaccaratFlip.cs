/*
 * Builds BACCARAT_FLIP with deal ID as -D, desk ID as -d and place as -c.
 */
namespace Network.Packets
{
    public class BaccaratFlip : Packet
    {
        public BaccaratFlip(ulong _DeskID, long _DealID, int  _Place)
            : base(string.Format("BACCARAT_FLIP -D{0} -d{1} -c{2}", _DealID, _DeskID, _Place), true)
        {
        }
    }
}
