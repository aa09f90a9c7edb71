/*
 * Sends REDEEM with the URL-escaped code after -c.
 */
using UnityEngine;

namespace Network.Packets
{
    public class Redeem : Packet
    {
        public Redeem(string _Redeem)
            : base(string.Format("REDEEM -c{0}", WWW.EscapeURL(_Redeem)), true)
        {
        }
    }
}
