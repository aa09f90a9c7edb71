namespace Network.Packets
{
    public class BlackjackDoubleDown : Packet
    {
      /// <summary>
      /// Doubles the bet on the hand for exactly one more card; the place goes to -p and the hand
      /// to -h, as in BlackjackStand.
      /// </summary>
      public BlackjackDoubleDown(ulong _DeskID, int _Hand, long _Place, long _DealID) : base(string.Format("BLACKJACK_DOUBLEDOWN -d{0} -p{1} -h{2} -D{3}", _DeskID, _Place, _Hand, _DealID), true)
      {

      }
    }
}
