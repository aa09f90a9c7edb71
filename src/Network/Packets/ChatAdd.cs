/*
 * Sends a chat line to a table with CHATADD, URL-escaping the text before it joins the command.
 */
using System;
using UnityEngine;

namespace Network.Packets {
  public class ChatAdd : Packet {
    public ChatAdd(ulong _TableID, string _Text, Action _Success, Action<string> _Failed)
      : base(string.Format("CHATADD -d{0} -m{1}", _TableID, WWW.EscapeURL(_Text)), _Success, _Failed) { }
  }
}
