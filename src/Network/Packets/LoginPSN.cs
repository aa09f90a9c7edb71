/*
 * Builds the LOGINPSN command with the auth code after -t, the client id after -s and the email
 * flag after -Y. The rest of the reply handling is left to LoginBase.
 */
using System;

namespace Network.Packets
{
    public class LoginPSN : LoginBase
    {
        public LoginPSN(string _AuthCode,
                     string _ClientId,
                     bool _RecieveEmails,
                     Action<Login.ResponseArgs> _Success,
                     Action<Login.ErrorArgs> _Failed,
                     Action _Cancelled)
            : base(string.Format("LOGINPSN -t{0} -s{1} -Y{2}",
                        _AuthCode,
                        _ClientId,
                        _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   false)
        {
        }
    }
}
