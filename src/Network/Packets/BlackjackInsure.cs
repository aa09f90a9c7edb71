namespace Network.Packets
{
    public class BlackjackInsure : Packet
    {
      /// <summary>
      /// Takes (-i1) or declines (-i0) the insurance offered for the place.
      /// </summary>
      public BlackjackInsure(ulong _DeskID, long _Place, long _DealID, bool _Insurance) : base(string.Format("BLACKJACK_INSURE -d{0} -p{1} -D{2} -i{3}", _DeskID, _Place, _DealID, _Insurance ? 1 : 0), true)
      {

      }
    }
}
