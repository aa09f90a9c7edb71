/*
 * Builds the LOGINOD command from the refresh token after -t, a fixed -o1 and the email flag after
 * -Y as 1 or 0. LoginBase then appends the common parameters.
 */
using System;
using UnityEngine;

namespace Network.Packets
{
    public class LoginOdnoklassniki : LoginBase
    {
        public LoginOdnoklassniki(string _RefreshToken,
                                  bool _RecieveEmails,
                                  Action<Login.ResponseArgs> _Success,
                                  Action<Login.ErrorArgs> _Failed,
                                  Action _Cancelled)
            : base(string.Format("LOGINOD -t{0} -o1 -Y{1}", _RefreshToken, _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   false)
        {
        }
    }
}
