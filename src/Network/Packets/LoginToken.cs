/*
 * Builds the LOGINTOKEN command with only the token after -t. There is no email flag, and resend
 * is false.
 */
using System;

namespace Network.Packets
{
    public class LoginToken : LoginBase
    {
        public LoginToken(string _Token,
                          Action<Login.ResponseArgs> _Success,
                          Action<Login.ErrorArgs> _Failed,
                          Action _Cancelled)
            : base(string.Format("LOGINTOKEN -t{0}", _Token), _Success, _Failed, _Cancelled, false)
        {
        }
    }
}
