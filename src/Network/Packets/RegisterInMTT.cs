/*
 * Sends MTT_REGISTER with the tournament id after -t and the category id after -c. Unlike the
 * other packets here, its failure action receives an ErrorType and not a string.
 */
using System;

namespace Network.Packets
{
    public class RegisterInMTT : Packet
    {
        public RegisterInMTT(int _TournamentID,
                             string _CategoryID,
                             Action _Success,
                             Action<ErrorType> _Failed,
                             Action _Cancel)
            : base(string.Format("MTT_REGISTER -t{0} -c{1}", _TournamentID, _CategoryID), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
