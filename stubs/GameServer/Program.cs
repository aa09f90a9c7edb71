// Plain stand-in for the game's server: the console program. See StubGameServer.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        const string USAGE = "usage: GameServer --script FILE [--port N (2043)] [--cm-port N (20011)] [--secret TEXT]";

        public static int Main(string[] _Args)
        {
            string script = null, secret = StubGameServer.DEFAULT_SECRET;
            int port = 2043, cmPort = StubGameServer.DEFAULT_CM_PORT;
            try
            {
                for (int i = 0; i < _Args.Length; ++i)
                {
                    switch (_Args[i])
                    {
                        case "--script": script = _Args[++i]; break;
                        case "--port": port = int.Parse(_Args[++i]); break;
                        case "--cm-port": cmPort = int.Parse(_Args[++i]); break;
                        case "--secret": secret = _Args[++i]; break;
                        default: throw new ArgumentException("unknown option " + _Args[i]);
                    }
                }
                if (script == null) throw new ArgumentException("no script given");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            using (StubGameServer server = new StubGameServer(ServerScript.Load(script), secret, Console.Out))
            {
                server.Start(port, cmPort);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
