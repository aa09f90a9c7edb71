/*
 * Builds the BLACKJACK_STAND command; place fills -p and hand fills -h, despite the parameter
 * order.
 */
namespace Network.Packets
{
    public class BlackjackStand : Packet
    {
      public BlackjackStand(ulong _DeskID, int _Hand, long _Place, long _DealID) : base(string.Format("BLACKJACK_STAND -d{0} -p{1} -h{2} -D{3}", _DeskID, _Place, _Hand, _DealID), true)
      {

      }
    }
}
