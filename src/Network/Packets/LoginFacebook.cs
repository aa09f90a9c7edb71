/*
 * Builds the LOGINFACEBOOK command from the token and the -Y email flag. It is the only login verb
 * here that forwards the caller's _Resend value to LoginBase; every other one passes false.
 */
using System;

namespace Network.Packets
{
    public class LoginFacebook : LoginBase
    {
        public LoginFacebook(string _Token,
                             bool _RecieveEmails,
                             Action<Login.ResponseArgs> _Success,
                             Action<Login.ErrorArgs> _Failed,
                             Action _Cancelled,
                             bool _Resend)
            : base(string.Format("LOGINFACEBOOK -t{0} -Y{1}", _Token, _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   _Resend)
        {
        }
    }
}
