/*
 * Sends BUYITEM for an item ID as a request with callbacks, with resending turned off.
 */
using System;

namespace Network.Packets {
  public class BuyItem : Packet {
    public BuyItem(string _ItemID, Action _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("BUYITEM -tVR -i{0}", _ItemID), _Success, _Failed, _Cancel, false) { }
  }
}
