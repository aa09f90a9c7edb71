// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through .NET; a coroutine yielding a WWW
// waits until it is done. LoadFromCacheOrDownload with a CachedAssetBundle keeps the bundle in the cache folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer m_Transfer = new WebTransfer();
        readonly string m_Url;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string contentType = null;
            Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            if (h.TryGetValue("Content-Type", out contentType)) h.Remove("Content-Type");
            else if (postData != null) contentType = "application/x-www-form-urlencoded";
            m_Transfer.Start(postData == null ? "GET" : "POST", url, postData, contentType, h, 0);
        }
        // A bundle through the cache: read from its cache file when there, else downloaded and kept there.
        WWW(string url, string cacheFile)
        {
            m_Url = url;
            bool cached = File.Exists(cacheFile);
            if (!cached) m_Transfer.SaveTo = cacheFile;
            m_Transfer.Start("GET", cached ? cacheFile : url, null, null, new Dictionary<string, string>(), 0);
        }

        public override bool keepWaiting { get { return !m_Transfer.Done; } }
        public bool isDone { get { return m_Transfer.Done; } }
        public float progress { get { return m_Transfer.DownloadProgress; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Transfer.Done ? m_Transfer.Error : null; } }
        public byte[] bytes { get { return m_Transfer.Done ? m_Transfer.Data : new byte[0]; } }
        public int bytesDownloaded { get { return (int)m_Transfer.BytesDownloaded; } }
        public string text { get { return m_Transfer.Done ? Encoding.UTF8.GetString(m_Transfer.Data) : string.Empty; } }
        // As Unity's: the names in capitals, and the response's status line under STATUS.
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                if (!m_Transfer.Done) return headers;
                foreach (KeyValuePair<string, string> h in m_Transfer.Headers) headers[h.Key.ToUpperInvariant()] = h.Value;
                if (m_Transfer.StatusLine != null) headers["STATUS"] = m_Transfer.StatusLine;
                return headers;
            }
        }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (m_Transfer.Done) t.LoadImage(m_Transfer.Data);
                return t;
            }
        }
        public AssetBundle assetBundle { get { return m_Transfer.Done ? AssetBundle.LoadFromMemory(m_Transfer.Data) : null; } }

        public void Dispose() { if (!m_Transfer.Done) m_Transfer.Abort(); }

        public static string EscapeURL(string s) { return UnityWebRequest.EscapeURL(s); }
        public static string EscapeURL(string s, Encoding e) { return UnityWebRequest.EscapeURL(s, e); }
        public static string UnEscapeURL(string s) { return UnityWebRequest.UnEscapeURL(s); }
        public static string UnEscapeURL(string s, Encoding e) { return UnityWebRequest.UnEscapeURL(s, e); }

        /// <summary>
        /// This overload and the next one cache nothing: the version or hash is ignored and every
        /// call downloads the URL again, whereas Unity serves a cached copy of a matching version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
        // Kept in Caching.defaultCache under <name>/<hash>, where Caching.IsVersionCached looks.
        public static WWW LoadFromCacheOrDownload(string url, CachedAssetBundle cachedBundle, uint crc = 0)
        {
            // The crc argument is never checked here, while Unity fails the load when a nonzero
            // crc does not match the bundle.
            return new WWW(url, Path.Combine(Caching.VersionFolder(cachedBundle.name, cachedBundle.hash), "__data"));
        }
    }

    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");

        bool Multipart { get { return m_FileNames.Exists(f => f != null); } }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        /// <summary>
        /// The part is always labelled charset utf-8 whatever e is, where Unity uses e's web name.
        /// A null value is sent as empty text in this stub instead of failing in GetBytes.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\""); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { Add(fieldName, contents, fileName ?? "file.dat", mimeType); }

        void Add(string name, byte[] value, string fileName, string type)
        {
            m_Names.Add(name);
            m_Values.Add(value);
            m_FileNames.Add(fileName);
            m_Types.Add(type);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                if (!Multipart)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) s.WriteByte((byte)'&');
                        Write(s, UnityWebRequest.EscapeURL(m_Names[i]) + "=" + UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return s.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    Write(s, "--" + m_Boundary + "\r\n");
                    string disposition = "Content-Disposition: form-data; name=\"" + m_Names[i] + "\"";
                    if (m_FileNames[i] != null) disposition += "; filename=\"" + m_FileNames[i] + "\"";
                    Write(s, disposition + "\r\nContent-Type: " + m_Types[i] + "\r\n\r\n");
                    s.Write(m_Values[i], 0, m_Values[i].Length);
                    Write(s, "\r\n");
                }
                Write(s, "--" + m_Boundary + "--\r\n");
                return s.ToArray();
            }
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
