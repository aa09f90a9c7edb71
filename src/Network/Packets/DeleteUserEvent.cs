/*
 * Sends DELETEUSEREVENT for the given ID as a request with success and failure callbacks.
 */
using System;

namespace Network.Packets {
  public class DeleteUserEvent : Packet {
    public DeleteUserEvent(ulong _ID, Action _Success, Action<string> _Failed)
      : base(string.Format("DELETEUSEREVENT -n{0}", _ID), _Success, _Failed) { }
  }
}
