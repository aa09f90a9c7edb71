namespace Network.Packets
{
    public class BlackjackConfirmBet : Packet
    {
      /// <summary>
      /// Confirms the bet made on the place for the deal.
      /// </summary>
      public BlackjackConfirmBet(ulong _DeskID, ulong _Bet, long _Place, long _DealID) : base(string.Format("BLACKJACK_BET -d{0} -p{1} -b{2} -D{3}", _DeskID, _Place, _Bet, _DealID), true)
      {

      }
    }
}
