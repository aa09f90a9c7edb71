/*
 * Performs one plain HTTP/1.0 GET over a TcpClient and reports the outcome through a callback,
 * with Text holding the body and Error the failure. GET creates an instance and starts an
 * asynchronous connect. OnConnect sends the request line and starts a single receive. OnReceive
 * parses that one read, checks the status line and a marker header, closes the socket and posts
 * the callback through ThreadDispatcher. Only an exception thrown synchronously inside GET calls
 * the callback directly, on the caller's thread.
 */
namespace Core
{
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
 
public class HttpClient
{
    /*================================================*/
    #region Private members variables
    /*================================================*/

    private readonly byte[] m_Buffer = new byte[512];
    private readonly String m_Request;
    private          TcpClient m_Tcp;

    /// <summary>
    /// Header names are matched case-insensitively, so ValidateResponse finds the marker header
    /// regardless of its case.
    /// </summary>
    private readonly Dictionary<String, String> m_ResponseHeaders = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// May be null; every call site checks it first.
    /// </summary>
    private readonly Action<HttpClient> m_Finished;
    private readonly String m_LogName;

    #endregion

    /*================================================*/
    #region Private methods
    /*================================================*/

    private HttpClient(String _LogName, String _Request, Action<HttpClient> _Finished)
    {
        this.m_Request = _Request;
        this.m_LogName = _LogName;
        this.m_Finished = _Finished;
    }

    #endregion

    /*================================================*/
    #region Public members variables
    /*================================================*/

    public String Text { get; private set; }

    public String Error { get; private set; }

    #endregion

    /*================================================*/
    #region Public methods
    /*================================================*/

    public static void GET(String _LogName, String _Host, int _Port, String _Request, Action<HttpClient> _Finished)
    {
        if(Print.Enabled)  Print.Log(String.Format("[HttpClient] Begin request for {0}: {1}", _LogName, _Request));
        HttpClient client = new HttpClient(_LogName, _Request, _Finished);

        try
        {
            // Connect only begins the connection; exceptions thrown synchronously here, for
            // example for invalid arguments, end the request right away.
            client.Connect(_Host, _Port);
        }
        catch (Exception ex)
        {
            client.Error = "[HttpClient] Exception: '" + ex.Message;

            if (Print.Enabled) Print.LogError(client.Error);
            if (_Finished != null)
                _Finished(client);
        }
    }

    private void Connect(String _Host, Int32 _Port)
    {
        this.m_Tcp = new TcpClient();
        this.m_Tcp.BeginConnect(_Host, _Port, this.OnConnect, this.m_Tcp);
    }

    private void OnConnect(IAsyncResult _AsyncResult)
    {
        TcpClient tcp = (TcpClient)_AsyncResult.AsyncState;
        try
        {
            // When the socket is not connected, Error is set and the callback is posted without
            // calling EndConnect.
            if (tcp.Connected)
            {
                tcp.EndConnect(_AsyncResult);
                String request = String.Format("GET {0} HTTP/1.0\r\n\r\n", this.m_Request);
                Byte[] data = Encoding.UTF8.GetBytes(request);
                // The send is not awaited; the receive into m_Buffer starts immediately after it
                // is issued.
                tcp.Client.BeginSend(data, 0, data.Length, SocketFlags.None, null, tcp.Client);
                tcp.Client.BeginReceive(this.m_Buffer, 0, this.m_Buffer.Length, SocketFlags.None, this.OnReceive, tcp.Client);
            }
            else
            {
                this.Error = "[HttpClient] Connection failed.";
                if (this.m_Finished != null)
                    ThreadDispatcher.BeginInvoke<HttpClient>(this.m_Finished, this);
            }
        }
        catch (Exception ex)
        {
            if(Print.Enabled) Print.LogError(ex);
            if (this.m_Finished != null)
                ThreadDispatcher.BeginInvoke<HttpClient>(this.m_Finished, this);
        }
    }

    private void OnReceive(IAsyncResult _Result)
    {
        Int32 count = 0;
        try
        {
            Socket socket = (Socket)_Result.AsyncState;
            // A null socket or a failed EndReceive leaves count at 0, which is reported as an
            // empty response.
            count = socket != null ? socket.EndReceive(_Result) : 0;
        }
        catch (Exception ex)
        {
            Print.LogError("[HttpClient] Exception: " + ex.Message);
        }

        if (count > 0)
        {
            // Only this single read is parsed, at most the length of m_Buffer; further bytes of
            // the response are not read.
            String body = Encoding.UTF8.GetString(this.m_Buffer, 0, count);
            this.ParseResponse(body);
            this.ValidateResponse();
        }
        else this.Error = "[HttpClient] Empty response.";

        // The socket is closed before the callback is posted, so callers see a finished request.
        if (this.m_Tcp != null) this.m_Tcp.Close();
        if (Print.Enabled)
        {
            if (String.IsNullOrEmpty(this.Error))
                Print.Log(String.Format("[HttpClient] Finish request for {0}: {1}, url: {2}", 
                            this.m_LogName, this.Text, this.m_Request));
            else
                Print.LogError(String.Format("[HttpClient] Finish request for {0} with ERROR: {1}, url: {2}",
                            this.m_LogName, this.Error, this.m_Request));
        }

        if (this.m_Finished != null)
            ThreadDispatcher.BeginInvoke<HttpClient>(this.m_Finished, this);
    }

    private void ParseResponse(String _Value)
    {
        if (String.IsNullOrEmpty(_Value))
        {
            this.Error = "[HttpClient] Empty response";
            return;
        }

        // Headers end at the first blank line. For example, "HTTP/1.0 200 OK\r\nP-Magic-Token:
        // i-am-here\r\n\r\n{...}" yields the status "HTTP/1.0", "200", "OK", one header and the
        // body "{...}". Only the second part becomes Text.
        String[] headersBody = _Value.Split(new String[] { "\r\n\r\n" }, StringSplitOptions.None);
        if (headersBody.Length > 0)
        {
            String[] headers = headersBody[0].Split(new String[] { "\r\n" }, StringSplitOptions.None);
            if (headers.Length > 0)
            {
                String[] status = headers[0].Split(new Char[] { ' ' }, 3);
                String protocol = status[0];
                String code = status.Length > 1 ? status[1] : "";
                String message = status.Length > 2 ? status[2] : "";

                // Only the exact code "200" with the message "OK" is accepted; anything else sets
                // Error.
                if (code != "200" || message != "OK")
                {
                    this.Error = String.Format("[HttpClient] Protocol: '{0}' ErrorCode: '{1}' ErrorMessage: '{2}'", protocol, code, message);
                }
            }

            if (headers.Length > 1)
            {
                for (Int32 i = 1; i < headers.Length; ++i)
                {
                    // Splitting on every ':' keeps only the text between the first and second
                    // colon as the value.
                    String[] header = headers[i].Split(new Char[] { ':' });
                    if (header.Length > 1)
                        this.m_ResponseHeaders[header[0]] = header[1].Trim();
                }
            }
        }

        if (headersBody.Length > 1)
            this.Text = headersBody[1];
    }

    /// <summary>
    /// Passes only when no error is set and either of the two marker headers equals "i-am-here",
    /// ignoring case. In every other case Error is set to the invalid-headers message, which
    /// replaces any status error text.
    /// </summary>
    private void ValidateResponse()
    {
        if (String.IsNullOrEmpty(this.Error))
        {
            if (this.m_ResponseHeaders.ContainsKey("P-Magic-Token")
                && this.m_ResponseHeaders["P-Magic-Token"].Equals("i-am-here", StringComparison.OrdinalIgnoreCase))
                return;
            if (this.m_ResponseHeaders.ContainsKey("x-amz-meta-magic-token")
                && this.m_ResponseHeaders["x-amz-meta-magic-token"].Equals("i-am-here", StringComparison.OrdinalIgnoreCase))
                return;
        }

        this.Error = "[HttpClient] Invalid response headers.";
    }

    #endregion
}
}
