/*
 * Sends REMOVEGIFT in one of two forms: with an instance id after -a, or with a type id after -g
 * followed by -s1 or -s0. For example, type X with the sell flag set gives "REMOVEGIFT -gX -s1".
 * Both constructors pass false as the base class's last argument.
 */
using System;
using UnityEngine;

namespace Network.Packets
{
    public class RemoveGift : Packet
    {
        //-- Remove gift from inventory by instance ID
        public RemoveGift(string _ItemID,
                          Action _Success,
                          Action<string> _Failed,
                          Action _Cancel)
            : base(string.Format("REMOVEGIFT -a{0}", _ItemID), _Success, _Failed, _Cancel, false)
        {
        }

        //-- Remove gift from inventory by type ID (sell option)
        public RemoveGift(string _TypeID,
                          bool _IsSell,
                          Action _Success,
                          Action<string> _Failed,
                          Action _Cancel)
            : base(string.Format("REMOVEGIFT -g{0} -s{1}", _TypeID, _IsSell ? "1" : "0"), _Success, _Failed, _Cancel, false)
        {
        }
    }
}
