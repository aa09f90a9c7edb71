/*
 * Sends ACCEPT_GIFT for an offer, with -a1 to accept and -a0 to decline.
 */
namespace Network.Packets {
  public class AcceptGift : Packet {
    public AcceptGift(ulong _OfferID, bool _Accept)
      : base(string.Format("ACCEPT_GIFT -o{0} -a{1}", _OfferID, _Accept ? "1" : "0"), true, true) { }
  }
}
