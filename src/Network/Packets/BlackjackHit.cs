namespace Network.Packets
{
    public class BlackjackHit : Packet
    {
      /// <summary>
      /// Asks for one more card on the hand; the place goes to -p and the hand to -h, as in
      /// BlackjackStand.
      /// </summary>
      public BlackjackHit(ulong _DeskID, int _Hand, long _Place, long _DealID) : base(string.Format("BLACKJACK_HIT -d{0} -p{1} -h{2} -D{3}", _DeskID, _Place, _Hand, _DealID), true)
      {

      }
    }
}
