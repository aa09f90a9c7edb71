/*
 * Builds the BLACKJACK_SURRENDER command with a ulong hand; place fills -p and hand fills -h.
 */
namespace Network.Packets
{
  public class BlackjackSurrender : Packet
  {
    public BlackjackSurrender(ulong _DeskId, ulong _Hand, long _Place, long _DealID) : base(string.Format("BLACKJACK_SURRENDER -d{0} -p{1} -h{2} -D{3}", _DeskId, _Place, _Hand, _DealID), true) { }
  }
}
