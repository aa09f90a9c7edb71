using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    static class Frames
    {
        /// <summary>Runs frames until the condition holds, for at most ten seconds (or those given) of wall clock.</summary>
        public static bool RunUntil(Func<bool> _Done, int _Seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(_Seconds);
            while (!_Done())
            {
                if (DateTime.Now > end) return false;
                Engine.Step();
                Thread.Sleep(2);
            }
            return true;
        }
    }
}
