/*
 * Sends a sticker ID to a table's chat with CHATSTICKER, as a request with success and failure
 * callbacks.
 */
using System;
using UnityEngine;

namespace Network.Packets {
  public class ChatSticker : Packet {
    public ChatSticker(ulong _TableID, long _StickerId, Action _Success, Action<string> _Failed)
      : base(string.Format("CHATSTICKER -d{0} -s{1}", _TableID, _StickerId), _Success, _Failed) { }
  }
}
