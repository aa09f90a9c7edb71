/*
 * Builds the LOGINTANGO command from seven values in a fixed order: app id after -i, then Tango
 * id, token, display name, first name and last name after -u, -t, -d, -f and -s. The email flag
 * comes last after -Y. The five user values are URL-escaped and the app id goes in as given.
 */
using System;
using UnityEngine;

namespace Network.Packets
{
    public class LoginTango : LoginBase
    {
        public LoginTango(string _AppID,
                                 string _TangoID,
                                 string _Token,
                                 string _DisplayName,
                                 string _FirstName,
                                 string _LastName,
                                 bool _RecieveEmails,
                                 Action<Login.ResponseArgs> _Success,
                                 Action<Login.ErrorArgs> _Failed,
                                 Action _Cancelled)
            : base(string.Format("LOGINTANGO -i{0} -u{1} -t{2} -d{3} -f{4} -s{5} -Y{6}",
                        _AppID,
                        WWW.EscapeURL(_TangoID),
                        WWW.EscapeURL(_Token),
                        WWW.EscapeURL(_DisplayName),
                        WWW.EscapeURL(_FirstName),
                        WWW.EscapeURL(_LastName),
                        _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   false)
        {
        }
    }
}
