/*
 * Sends ACCEPTBUDDY for the given ID as a request with success and failure callbacks.
 */
using System;

namespace Network.Packets {
  public class AcceptBuddy : Packet {
    public AcceptBuddy(ulong _ID, Action _Success, Action<string> _Failed)
      : base(string.Format("ACCEPTBUDDY -n{0}", _ID), _Success, _Failed) { }
  }
}
