/*
 * Sends ADDFACEBOOKFRIENDS with the token inserted as given, without escaping, as a request with
 * callbacks.
 */
using System;

namespace Network.Packets {
  public class AddFacebookFriends : Packet {
    public AddFacebookFriends(string _Token, Action _Success, Action<string> _Failed)
      : base(string.Format("ADDFACEBOOKFRIENDS -t{0}", _Token), _Success, _Failed) { }
  }
}
