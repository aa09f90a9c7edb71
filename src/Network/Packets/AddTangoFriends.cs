/*
 * Sends ADDTANGOFRIENDS with the IDs comma-joined; as a non-request it gets no -x ID and no
 * callbacks.
 */
namespace Network.Packets {
  public class AddTangoFriends : Packet {
    public AddTangoFriends(string[] _IDList)
      : base(string.Format("ADDTANGOFRIENDS -f{0}", string.Join(",", _IDList)), true) { }
  } 
}
