/*
 * Sends NEED_TIMEOUT for the desk id given after -d.
 */
namespace Network.Packets
{
    public class NeedTimeout : Packet
    {
        public NeedTimeout(ulong _DeskId)
            : base(string.Format("NEED_TIMEOUT -d{0}", _DeskId), true)
        {
        }
    }
}
