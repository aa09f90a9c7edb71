// Plain stand-in for the game's web side: over HTTP it answers every request, a GET or a POST for
// any host, with the file at the request's path in a folder (a folder's index.html for a folder;
// 404 when there is none), and logs each request with its body. The client reaches it as its
// HTTP proxy, so the host a URL names needs no name lookup; an https:// request comes as a CONNECT
// tunnel, which it ends with a certificate for the host signed by its own authority (the file
// CaFile, which the client is started to trust), and answers the same way. The folder's remote
// config also goes into the server lookup's reply.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace GameServer
{
    public partial class StubGameServer
    {
        public const int DEFAULT_HTTP_PORT = 8017;
        /// <summary>
        /// The remote config's path on the web side, also put in the lookup reply's "config".
        /// </summary>
        public const string REMOTE_CONFIG_PATH = "poker/automation/rc_settings.php";

        TcpListener m_HttpListener;
        X509Certificate2 m_Authority;
        readonly ConcurrentDictionary<string, X509Certificate2> m_Certificates = new ConcurrentDictionary<string, X509Certificate2>();

        /// <summary>The folder whose files the web side serves, or null when none is served.</summary>
        public string WebRoot { get; set; }
        /// <summary>The port of the web side, or 0 when it is not served.</summary>
        public int HttpPort { get; private set; }

        /// <summary>The PEM file of the authority that signs the web side's https certificates.</summary>
        public static string CaFile { get { return Path.Combine(Path.GetTempPath(), "GameServer-ca.pem"); } }

        /// <summary>Serves WebRoot over HTTP on 127.0.0.1:_Port (0 takes a free port).</summary>
        public void StartWeb(int _Port)
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=GameServer stand-in authority", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                m_Authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
            File.WriteAllText(CaFile, m_Authority.ExportCertificatePem());
            m_HttpListener = new TcpListener(IPAddress.Loopback, _Port);
            m_HttpListener.Start();
            HttpPort = ((IPEndPoint)m_HttpListener.LocalEndpoint).Port;
            StartThread(HttpLoop);
            Log("web side on 127.0.0.1:{0} serving {1}", HttpPort, WebRoot);
        }

        /// <summary>The lookup reply's "config" member: the folder's remote config, when it holds one.</summary>
        string LookupConfig()
        {
            string file = WebRoot == null ? null : Path.Combine(WebRoot, REMOTE_CONFIG_PATH);
            return file != null && File.Exists(file) ? ",\"config\":" + File.ReadAllText(file).Trim() : string.Empty;
        }

        void HttpLoop()
        {
            while (!m_Stopped)
            {
                TcpClient client;
                try { client = m_HttpListener.AcceptTcpClient(); }
                catch (Exception) { return; }
                StartThread(() => { using (client) AnswerHttp(client.GetStream()); });
            }
        }

        /// <summary>A certificate for _Host signed by the authority, with its key; made once a host.</summary>
        X509Certificate2 CertificateFor(string _Host)
        {
            return m_Certificates.GetOrAdd(_Host, SignedCertificate);
        }

        X509Certificate2 SignedCertificate(string _Host)
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=" + _Host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(_Host);
                request.CertificateExtensions.Add(names.Build());
                byte[] serial = new byte[8];
                RandomNumberGenerator.Fill(serial);
                using (X509Certificate2 signed = request.Create(m_Authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30), serial))
                    return X509CertificateLoader.LoadPkcs12(signed.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
            }
        }

        /// <summary>
        /// One request a connection: its line, headers and Content-Length body, then the file; or a
        /// CONNECT, whose tunnel carries the request over TLS.
        /// </summary>
        void AnswerHttp(Stream stream)
        {
            try
            {
                MemoryStream received = new MemoryStream();
                byte[] buffer = new byte[8192];
                int headerEnd;
                while ((headerEnd = IndexOfBlankLine(received)) < 0)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0) return;
                    received.Write(buffer, 0, read);
                }
                string[] lines = Encoding.ASCII.GetString(received.GetBuffer(), 0, headerEnd).Split("\r\n");
                string[] requestLine = lines[0].Split(' ');
                if (requestLine[0] == "CONNECT" && requestLine.Length > 1)
                {
                    Log("http {0}", lines[0]);
                    byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    stream.Write(established, 0, established.Length);
                    using (SslStream tls = new SslStream(stream))
                    {
                        tls.AuthenticateAsServer(CertificateFor(requestLine[1].Split(':')[0]));
                        AnswerHttp(tls);
                    }
                    return;
                }
                int length = 0;
                foreach (string line in lines)
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                while (received.Length < headerEnd + 4 + length)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0) break;
                    received.Write(buffer, 0, read);
                }
                byte[] body = new byte[received.Length - headerEnd - 4];
                Array.Copy(received.GetBuffer(), headerEnd + 4, body, 0, body.Length);

                string file = FileFor(requestLine.Length > 1 ? requestLine[1] : "/");
                byte[] content = file != null ? File.ReadAllBytes(file) : new byte[0];
                string status = file != null ? "200 OK" : "404 Not Found";
                Log("http {0} -> {1}{2}", lines[0], status, body.Length > 0 ? " body: " + BodyText(body) : string.Empty);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
            }
            catch (Exception e)
            {
                Log("http failed: {0}", e.Message);
            }
        }

        static int IndexOfBlankLine(MemoryStream _Data)
        {
            byte[] data = _Data.GetBuffer();
            for (int i = 0; i + 3 < _Data.Length; ++i)
                if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n')
                    return i;
            return -1;
        }

        /// <summary>
        /// The file in WebRoot at the path of a request target (a proxy's absolute URL or a plain
        /// path; the host and the query are left aside), or null when there is none.
        /// </summary>
        string FileFor(string _Target)
        {
            if (WebRoot == null) return null;
            Uri uri;
            string path = Uri.TryCreate(_Target, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http") ? uri.AbsolutePath : _Target.Split('?')[0];
            string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(WebRoot)) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
            if (!file.StartsWith(root, StringComparison.Ordinal)) return null;
            if (Directory.Exists(file)) file = Path.Combine(file, "index.html");
            return File.Exists(file) ? file : null;
        }

        /// <summary>A body as text, or its size when it is binary (an image).</summary>
        static string BodyText(byte[] _Body)
        {
            string text = Encoding.UTF8.GetString(_Body);
            foreach (char c in text)
                if (char.IsControl(c) && c != '\r' && c != '\n' && c != '\t')
                    return _Body.Length + " bytes";
            return text;
        }
    }
}
