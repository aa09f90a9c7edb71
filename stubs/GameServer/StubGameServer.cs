// Plain stand-in for the game's server. It keeps no game rules: it answers the client's server
// lookup (the CM request, raw HTTP) with its own address, and on the client's TCP connection it
// answers each request and pushes events as its script says, in the client's wire format:
//   client -> server: a frame of 1 length byte (up to 240) or 0xFF and a 4-byte big-endian length,
//                     then the AES-128-CBC cipher text (key = IV = the connection secret) of the
//                     command text "VERB -aX -bY ... -x<id>";
//   server -> client: a 4-byte big-endian length, then the AES cipher text of the XML reply,
//                     long replies as "Z0" and their zlib stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class StubGameServer : IDisposable
    {
        /// <summary>
        /// The connection secret the client is built with (GameClient.CONNECTION_SECRET).
        /// </summary>
        public const string DEFAULT_SECRET = "CONNECTION_SECRET_PLACEHOLDER";
        public const int DEFAULT_CM_PORT = 20011;
        /// <summary>
        /// Replies longer than this go out compressed.
        /// </summary>
        public const int COMPRESS_FROM = 512;

        readonly ServerScript m_Script;
        readonly byte[] m_Key;
        readonly TextWriter m_Log;
        readonly List<Connection> m_Connections = new List<Connection>();
        TcpListener m_Listener;
        TcpListener m_CMListener;
        volatile bool m_Stopped;

        public StubGameServer(ServerScript _Script, string _Secret = DEFAULT_SECRET, TextWriter _Log = null)
        {
            m_Script = _Script;
            m_Log = _Log ?? TextWriter.Null;
            byte[] secret = Encoding.UTF8.GetBytes(_Secret);
            m_Key = new byte[16];
            Array.Copy(secret, m_Key, Math.Min(secret.Length, m_Key.Length));
        }

        /// <summary>The TCP port the game protocol listens on.</summary>
        public int Port { get; private set; }
        /// <summary>The port of the server lookup, or 0 when it is not served.</summary>
        public int CMPort { get; private set; }

        /// <summary>Raised on a connection's thread for each command received.</summary>
        public event Action<string> CommandReceived;

        /// <summary>
        /// Listens on 127.0.0.1: the game protocol on _Port (0 takes a free port) and, unless
        /// _CMPort is negative, the server lookup on _CMPort.
        /// </summary>
        public void Start(int _Port = 0, int _CMPort = -1)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, _Port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            StartThread(AcceptLoop);

            if (_CMPort >= 0)
            {
                m_CMListener = new TcpListener(IPAddress.Loopback, _CMPort);
                m_CMListener.Start();
                CMPort = ((IPEndPoint)m_CMListener.LocalEndpoint).Port;
                StartThread(CMLoop);
            }
            Log("listening on 127.0.0.1:{0}{1}", Port, CMPort > 0 ? ", server lookup on port " + CMPort : "");
        }

        /// <summary>Sends an event to every connected client.</summary>
        public void Push(string _Xml)
        {
            foreach (Connection connection in Snapshot())
                connection.Send(_Xml);
        }

        public void Dispose()
        {
            m_Stopped = true;
            try { m_Listener?.Stop(); } catch (Exception) { }
            try { m_CMListener?.Stop(); } catch (Exception) { }
            try { m_HttpListener?.Stop(); } catch (Exception) { }
            foreach (Connection connection in Snapshot())
                connection.Close();
        }

        List<Connection> Snapshot()
        {
            lock (m_Connections) return new List<Connection>(m_Connections);
        }

        void Log(string _Format, params object[] _Args)
        {
            lock (m_Log) m_Log.WriteLine("[GameServer] " + string.Format(_Format, _Args));
        }

        static void StartThread(ThreadStart _Body)
        {
            new Thread(_Body) { IsBackground = true }.Start();
        }

        #region Server lookup

        void CMLoop()
        {
            while (!m_Stopped)
            {
                TcpClient client;
                try { client = m_CMListener.AcceptTcpClient(); }
                catch (Exception) { return; }
                StartThread(() => AnswerLookup(client));
            }
        }

        /// <summary>
        /// Answers one HTTP/1.0 GET with this server's address as JSON, with the header the
        /// client checks, in a single write (the client reads one chunk).
        /// </summary>
        void AnswerLookup(TcpClient _Client)
        {
            using (_Client)
            {
                try
                {
                    NetworkStream stream = _Client.GetStream();
                    StringBuilder request = new StringBuilder();
                    byte[] buffer = new byte[1024];
                    while (request.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0) break;
                        request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }
                    string requestLine = request.ToString().Split('\n')[0].Trim();
                    Log("server lookup: {0}", requestLine);

                    string body = string.Format("{{\"host\":\"127.0.0.1\",\"port\":{0}{1}}}", Port, LookupConfig());
                    string response = "HTTP/1.0 200 OK\r\nContent-Type: application/json\r\nP-Magic-Token: i-am-here\r\n"
                                      + "Content-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body;
                    byte[] data = Encoding.UTF8.GetBytes(response);
                    stream.Write(data, 0, data.Length);
                }
                catch (Exception e)
                {
                    Log("server lookup failed: {0}", e.Message);
                }
            }
        }

        #endregion

        #region Game protocol

        void AcceptLoop()
        {
            while (!m_Stopped)
            {
                TcpClient client;
                try { client = m_Listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Connection connection = new Connection(this, client);
                lock (m_Connections) m_Connections.Add(connection);
                Log("client connected from {0}", client.Client.RemoteEndPoint);
                foreach (ServerScript.Push push in m_Script.OnConnect)
                    connection.SendLater(push.Delay, Fill(push.Xml, null));
                StartThread(connection.ReadLoop);
            }
        }

        void OnCommand(Connection _Connection, string _Command)
        {
            Log("<- {0}", _Command);
            Action<string> received = CommandReceived;
            if (received != null) received(_Command);

            Request request = new Request(_Command);
            string reply = m_Script.ReplyFor(request.Verb);
            if (reply != null)
                _Connection.Send(Fill(reply, request));
            foreach (ServerScript.Push push in m_Script.PushesAfter(request.Verb))
                _Connection.SendLater(push.Delay, Fill(push.Xml, request));
        }

        /// <summary>Fills the placeholders {ID}, {TIME} and {-k} of a script's XML.</summary>
        static string Fill(string _Xml, Request _Request)
        {
            StringBuilder result = new StringBuilder();
            int pos = 0;
            while (pos < _Xml.Length)
            {
                int open = _Xml.IndexOf('{', pos);
                int close = open < 0 ? -1 : _Xml.IndexOf('}', open);
                if (close < 0)
                {
                    result.Append(_Xml, pos, _Xml.Length - pos);
                    break;
                }
                result.Append(_Xml, pos, open - pos);
                string name = _Xml.Substring(open + 1, close - open - 1);
                if (name == "ID")
                    result.Append(_Request != null ? _Request.ID : string.Empty);
                else if (name == "TIME")
                    result.Append(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                else if (name.Length == 2 && name[0] == '-')
                    result.Append(SecurityElement.Escape(_Request != null ? _Request.Arg(name[1]) : string.Empty));
                else
                    result.Append(_Xml, open, close - open + 1);
                pos = close + 1;
            }
            return result.ToString();
        }

        byte[] Encrypt(byte[] _Data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_Key;
                return aes.EncryptCbc(_Data, m_Key, PaddingMode.PKCS7);
            }
        }

        string Decrypt(byte[] _Data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_Key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(_Data, m_Key, PaddingMode.PKCS7));
            }
        }

        /// <summary>A reply's frame: length, then the cipher text of the XML or of "Z0" and its zlib stream.</summary>
        byte[] Frame(string _Xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(_Xml);
            if (data.Length > COMPRESS_FROM)
            {
                MemoryStream packed = new MemoryStream();
                packed.WriteByte((byte)'Z');
                packed.WriteByte((byte)'0');
                using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
                    zlib.Write(data, 0, data.Length);
                data = packed.ToArray();
            }
            byte[] cipher = Encrypt(data);
            byte[] frame = new byte[cipher.Length + 4];
            frame[0] = (byte)(cipher.Length >> 24);
            frame[1] = (byte)(cipher.Length >> 16);
            frame[2] = (byte)(cipher.Length >> 8);
            frame[3] = (byte)cipher.Length;
            Buffer.BlockCopy(cipher, 0, frame, 4, cipher.Length);
            return frame;
        }

        class Request
        {
            public readonly string Verb;
            public readonly string ID = string.Empty;
            readonly Dictionary<char, string> m_Args = new Dictionary<char, string>();

            public Request(string _Command)
            {
                string[] tokens = _Command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Verb = tokens.Length > 0 ? tokens[0] : string.Empty;
                for (int i = 1; i < tokens.Length; ++i)
                    if (tokens[i].Length >= 2 && tokens[i][0] == '-')
                        m_Args[tokens[i][1]] = tokens[i].Substring(2);
                m_Args.TryGetValue('x', out ID);
                ID = ID ?? string.Empty;
            }

            public string Arg(char _Key)
            {
                string value;
                return m_Args.TryGetValue(_Key, out value) ? value : string.Empty;
            }
        }

        class Connection
        {
            readonly StubGameServer m_Server;
            readonly TcpClient m_Client;
            readonly NetworkStream m_Stream;
            volatile bool m_Closed;

            public Connection(StubGameServer _Server, TcpClient _Client)
            {
                m_Server = _Server;
                m_Client = _Client;
                m_Stream = _Client.GetStream();
            }

            public void ReadLoop()
            {
                try
                {
                    while (!m_Closed)
                    {
                        int first = m_Stream.ReadByte();
                        if (first < 0) break;
                        int length = first;
                        if (first == 0xFF)
                        {
                            byte[] size = ReadExactly(4);
                            length = (size[0] << 24) | (size[1] << 16) | (size[2] << 8) | size[3];
                        }
                        m_Server.OnCommand(this, m_Server.Decrypt(ReadExactly(length)));
                    }
                }
                catch (Exception e)
                {
                    if (!m_Closed) m_Server.Log("connection error: {0}", e.Message);
                }
                m_Server.Log("client disconnected");
                Close();
            }

            byte[] ReadExactly(int _Count)
            {
                byte[] data = new byte[_Count];
                m_Stream.ReadExactly(data, 0, _Count);
                return data;
            }

            public void Send(string _Xml)
            {
                if (m_Closed) return;
                byte[] frame = m_Server.Frame(_Xml);
                try
                {
                    lock (this) m_Stream.Write(frame, 0, frame.Length);
                    m_Server.Log("-> {0}", _Xml);
                }
                catch (Exception e)
                {
                    m_Server.Log("send failed: {0}", e.Message);
                    Close();
                }
            }

            public void SendLater(double _Seconds, string _Xml)
            {
                if (_Seconds <= 0) Send(_Xml);
                else Task.Delay(TimeSpan.FromSeconds(_Seconds)).ContinueWith(_ => Send(_Xml));
            }

            public void Close()
            {
                m_Closed = true;
                lock (m_Server.m_Connections) m_Server.m_Connections.Remove(this);
                try { m_Client.Close(); } catch (Exception) { }
            }
        }

        #endregion
    }
}
