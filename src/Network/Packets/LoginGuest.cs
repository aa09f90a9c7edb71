/*
 * Builds the guest login command, with the URL-escaped nickname after -n and the email flag after
 * -Y as 1 or 0. Resend is passed as false.
 */
using System;
using UnityEngine;

namespace Network.Packets
{
    public class LoginGuest : LoginBase
    {
        public LoginGuest(string _Nick,
                          bool _RecieveEmails,
                          Action<Login.ResponseArgs> _Success,
                          Action<Login.ErrorArgs> _Failed,
                          Action _Cancelled)
            : base(string.Format("LOGINGUEST -n{0} -Y{1}", WWW.EscapeURL(_Nick), _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   false)
        {
        }
    }
}
