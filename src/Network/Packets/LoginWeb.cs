/*
 * Builds the LOGINGARBETIAAPI command with the token after -s and the email flag after -Y as 1 or
 * 0. Resend is false.
 */
using System;

namespace Network.Packets
{
    public class LoginWeb : LoginBase
    {
        public LoginWeb(string _Token,
                        bool _RecieveEmails,
                        Action<Login.ResponseArgs> _Success,
                        Action<Login.ErrorArgs> _Failed,
                        Action _Cancelled)
            : base(string.Format("LOGINGARBETIAAPI -s{0} -Y{1}", _Token, _RecieveEmails ? 1 : 0), _Success, _Failed, _Cancelled, false)
        {
        }
    }
}
