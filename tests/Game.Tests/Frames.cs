using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    static class Frames
    {
        /// <summary>Runs frames until the condition holds, for at most ten seconds of wall clock.</summary>
        public static bool RunUntil(Func<bool> _Done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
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
