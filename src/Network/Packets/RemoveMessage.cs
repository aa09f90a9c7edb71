/*
 * Sends REMOVEMESSAGE with the id after -t.
 */
namespace Network.Packets
{
    public class RemoveMessage : Packet
    {
        public RemoveMessage(ulong _ID)
            : base(string.Format("REMOVEMESSAGE -t{0}", _ID), true)
        {
        }
    }
}
