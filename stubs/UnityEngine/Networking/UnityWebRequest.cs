// Stand-in for the Unity engine: UnityWebRequest with its download and upload handlers, real HTTP through .NET.
// SendWebRequest answers an operation a coroutine can yield; it completes on the frame loop.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbDELETE = "DELETE";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        WebTransfer m_Transfer;
        UnityWebRequestAsyncOperation m_Operation;
        string m_Url;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { m_Url = url; }
        public UnityWebRequest(string url, string method) { m_Url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            m_Url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string method { get; set; }
        public string url { get { return m_Transfer != null && m_Transfer.Done ? m_Transfer.FinalUrl : m_Url; } set { m_Url = value; } }
        public Uri uri { get { return new Uri(url); } set { m_Url = value.ToString(); } }
        public int timeout { get; set; }
        /// <summary>
        /// redirectLimit, chunkedTransfer and useHttpContinue are only stored here and never reach
        /// the transfer, whereas Unity applies them.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return m_Transfer != null && m_Transfer.Done; } }
        public bool isNetworkError { get { return isDone && m_Transfer.NetworkError; } }
        public bool isHttpError { get { return isDone && !m_Transfer.NetworkError && m_Transfer.ResponseCode >= 400; } }
        public Result result
        {
            get
            {
                if (!isDone) return Result.InProgress;
                if (m_Transfer.NetworkError) return Result.ConnectionError;
                return m_Transfer.ResponseCode >= 400 ? Result.ProtocolError : Result.Success;
            }
        }
        public string error { get { return isDone ? m_Transfer.Error : null; } }
        public long responseCode { get { return isDone ? m_Transfer.ResponseCode : 0; } }
        public float downloadProgress { get { return m_Transfer == null ? 0f : m_Transfer.DownloadProgress; } }
        /// <summary>
        /// Jumps straight to 1 once a request is sent, with no values in between, unlike Unity's
        /// measured upload progress.
        /// </summary>
        public float uploadProgress { get { return m_Transfer == null ? 0f : 1f; } }
        public ulong downloadedBytes { get { return m_Transfer == null ? 0 : m_Transfer.BytesDownloaded; } }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public string GetRequestHeader(string name) { string v; return m_Headers.TryGetValue(name, out v) ? v : null; }
        public string GetResponseHeader(string name)
        {
            string v;
            return isDone && m_Transfer.Headers.TryGetValue(name, out v) ? v : null;
        }
        public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(m_Transfer.Headers) : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation here, where Unity throws because the
            // request was already sent.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Transfer = new WebTransfer();
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            string contentType = uploadHandler != null ? uploadHandler.contentType : null;
            Dictionary<string, string> headers = new Dictionary<string, string>(m_Headers);
            string explicitType;
            if (headers.TryGetValue("Content-Type", out explicitType)) { contentType = explicitType; headers.Remove("Content-Type"); }
            m_Transfer.Start(method, m_Url, body, contentType, headers, timeout);
            WebTransfer transfer = m_Transfer;
            UnityWebRequestAsyncOperation op = m_Operation;
            Engine.AddPoller(() =>
            {
                if (!transfer.Done) return false;
                if (downloadHandler != null) downloadHandler.Receive(transfer.Data);
                op.Complete();
                return true;
            });
            return m_Operation;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort() { if (m_Transfer != null) m_Transfer.Abort(); }

        /// <summary>
        /// Only aborts an unfinished transfer. The dispose flags are not read and the handlers are
        /// not disposed, while Unity disposes them when those flags are true.
        /// </summary>
        public void Dispose()
        {
            if (m_Transfer != null && !m_Transfer.Done) m_Transfer.Abort();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE"); }
        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = Encoding.UTF8.GetBytes(EscapeURL(postData ?? string.Empty));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (KeyValuePair<string, string> h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> f in formFields) form.AddField(f.Key, f.Value);
            return Post(uri, form);
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '+') bytes.Add((byte)' ');
                else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(e.GetBytes(s[i].ToString()));
            }
            return e.GetString(bytes.ToArray());
        }

        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; private set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] m_Data;

        public bool isDone { get { return m_Data != null; } }
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

        internal virtual void Receive(byte[] bytes) { m_Data = bytes; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler.text; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get { return m_Texture; } }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            m_Texture = new Texture2D(2, 2);
            m_Texture.LoadImage(bytes);
        }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>
        /// The url, hash and crc arguments are ignored, so no CRC check or caching happens, unlike
        /// Unity.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { }

        public AssetBundle assetBundle { get { return data != null ? AssetBundle.LoadFromMemory(data) : null; } }

        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
        /// <summary>
        /// nonReadable is ignored and the request is the same as the one-argument overload.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null); }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc), null);
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; contentType = "application/octet-stream"; }
    }
}
