// Plain stand-in for the game's server and its web side: the console program. See StubGameServer.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        const string USAGE = "usage: GameServer --script FILE [--port N (2043)] [--cm-port N (20011)] [--secret TEXT] [--www DIR] [--http-port N (8017)]";

        public static int Main(string[] _Args)
        {
            string script = null, secret = StubGameServer.DEFAULT_SECRET, www = null;
            int port = 2043, cmPort = StubGameServer.DEFAULT_CM_PORT, httpPort = StubGameServer.DEFAULT_HTTP_PORT;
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
                        case "--www": www = _Args[++i]; break;
                        case "--http-port": httpPort = int.Parse(_Args[++i]); break;
                        default: throw new ArgumentException("unknown option " + _Args[i]);
                    }
                }
                if (script == null) throw new ArgumentException("no script given");
                if (www != null && !Directory.Exists(www)) throw new ArgumentException("no folder " + www);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            using (StubGameServer server = new StubGameServer(ServerScript.Load(script), secret, Console.Out))
            {
                server.WebRoot = www;
                server.Start(port, cmPort);
                if (www != null) server.StartWeb(httpPort);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
