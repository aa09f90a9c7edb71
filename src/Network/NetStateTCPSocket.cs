/*
 * A TCP client transport built on the encryption, state and parsing helpers of the base class. The
 * constructor either connects straight to a literal IP or first resolves the host name
 * asynchronously, and both paths lead to BeginConnect. OnConnect then switches the state to
 * Running and starts a receive loop of OnReceive and DataReceive that re-arms itself after each
 * chunk. Incoming bytes collect in the shared receive buffer until a whole frame, prefixed with a
 * 4-byte big-endian length, is present; that frame is handed to ParseRecvedData. Every failure
 * path goes through the private Dispose, which records the status and closes the socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Network
{
  /// <summary>
  /// Drived class of NetState
  /// </summary>
  public class NetStateTCPSocket : NetState
  {
    /// <summary>
    /// Offset of data in the buffer
    /// </summary>
    private int m_RecvOffset = 0;

    /// <summary>
    /// TCP Socket
    /// </summary>
    private Socket m_Socket = null;

    /// <summary>
    /// Delegate for receive event
    /// </summary>
    private AsyncCallback m_OnReceive;
    
    /// <summary>
    /// Init and connect to host.
    /// </summary>
    public NetStateTCPSocket(DnsEndPoint _EndPoint, string _Secret) : base(_EndPoint, _Secret)
    {
      // The callback is created once and reused for every BeginReceive, including the re-arm in
      // DataReceive.
      m_OnReceive = new AsyncCallback(OnReceive);
      try 
      {
        IPAddress tIPAddress;
        if (IPAddress.TryParse(_EndPoint.Host, out tIPAddress))
        {// If the specified host is an ip address.
          // A literal address skips DNS entirely, so the state goes to Connecting inside
          // BeginConnect.
          BeginConnect(new IPEndPoint(tIPAddress, _EndPoint.Port));
        } 
        else
        {// If the specified host is an domain.
          SetState(Status.Connecting, string.Format("Begin resolve host address: {0}", _EndPoint.Host));
          Dns.BeginGetHostAddresses(_EndPoint.Host, new AsyncCallback(OnDnsResolve), null);
        }
        // Initialising this to the current ticks means idle time is measured from construction,
        // before any data has arrived.
        LastReceivedTime = DateTime.Now.Ticks;
      }
      catch (Exception e) 
      {
        // This catches synchronous failures such as socket creation or starting DNS; asynchronous
        // failures are reported from the callbacks instead.
        Dispose(Status.CantConnect, string.Format("Cant connect or resolve to host {0}: {1}", EndPoint, e.Message));
      }
    }
    
    /// <summary>
    /// Use compression or not
    /// </summary>
    protected override bool Compression { get { return true; } }

    /// <summary>
    /// Nothing to update.
    /// </summary>
    public override void Update()
    {
    }

    /// <summary>
    /// Send data asynchronously.
    /// </summary>
    public override bool Send(Packet _Packet)
    {
      if (m_Socket == null) 
      {
        Print.LogError("Send Error: m_Socket == null");
        return false;
      }

      if (State != Status.Running)
      {
        Print.LogError("Send Error: m_Status != Status.Running");
        return false;
      }

      #region socket error checking
      if (!m_Socket.Connected) 
      {
        Dispose("Cant send data to socket. Socket is not connected.");
        return false;
      }
      #endregion

      if (string.IsNullOrEmpty(_Packet.Data))
      {
        Print.LogError("Send Error: packet is null or empty");
        return false;
      }
      
      // Time excludes periods spent outside Running, so this stamp is on the same clock that
      // SetState pauses and resumes.
      _Packet.SendTime = Time;

      byte[] byteData = EncryptData(_Packet.Data);
      byte[] sendingBuffer;
      // Payloads up to 240 bytes get a single length byte. For example, 100 encrypted bytes go out
      // as 101 bytes with a first byte of 100.
      if (byteData.Length <= 240) /// 1 byte length.
      {
        sendingBuffer = new byte[byteData.Length + 1];
        sendingBuffer[0] = (byte)(byteData.Length);
        Buffer.BlockCopy(byteData, 0, sendingBuffer, 1, byteData.Length);
      }
      else    /// Long packet.
      {
        sendingBuffer = new byte[byteData.Length + 5];
        // 0xFF marks the long form, followed by a big-endian length. For example, 300 bytes are
        // prefixed with FF 00 00 01 2C, giving 305 bytes in total.
        sendingBuffer[0] = 0xFF; /// 4 byte length.
        sendingBuffer[1] = (byte)(byteData.Length >> 24);
        sendingBuffer[2] = (byte)(byteData.Length >> 16);
        sendingBuffer[3] = (byte)(byteData.Length >> 8);
        sendingBuffer[4] = (byte)(byteData.Length);
        Buffer.BlockCopy(byteData, 0, sendingBuffer, 5, byteData.Length);
      }

      try
      {
        // No completion callback is passed, so only exceptions thrown by BeginSend itself reach
        // the catch below.
        m_Socket.BeginSend(sendingBuffer, 0, sendingBuffer.Length, SocketFlags.None, null, m_Socket);        
      }
      catch (Exception e)
      {
        Dispose("Cant send data to socket: " + e.Message);
        return false;
      }
      if (Print.Enabled) Print.Log(_Packet.Data);
      return true;
    }

    /// <summary>
    /// Dispose the net stream.
    /// </summary>
    public override void Dispose(string _Reason)
    {
      Dispose(Status.Disconnect, _Reason);
    }

    /// <summary>
    /// Dispose the net
    /// </summary>
    /// <param name="_Status">New status of net state.</param>
    /// <param name="_Reason">Reason why we use this status.</param>
    private void Dispose(Status _Status, string _Reason)
    {
      SetState(_Status, _Reason);

      if (m_Socket != null)
      {
        try
        {
          m_Socket.Shutdown(SocketShutdown.Both);
          m_Socket.Close();
        }
        catch (Exception e)
        {
          Print.LogError("[NetState] Dispose Exception, message  = " + e.Message);
        }
      }
      // After this, Send fails at its null check until a new instance connects.
      m_Socket = null;
      m_OnReceive = null;
    }

    /// <summary>
    /// Begin connect to a end point
    /// </summary>
    /// <param name="_EndPoint">End point (ip : port) to connect.</param>
    private void BeginConnect(IPEndPoint _EndPoint)
    {
      SetState(Status.Connecting, string.Format("Begin connect to host {0}: ", EndPoint));
      // The socket is created with the resolved address's family, so IPv4 and IPv6 results both
      // work.
      m_Socket = new Socket(_EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      m_Socket.BeginConnect(_EndPoint, new AsyncCallback(OnConnect), m_Socket);
     
    }

    /// <summary>
    /// Event for socket dns resolve
    /// </summary>
    private void OnDnsResolve(IAsyncResult _Result)
    {
      try
      {
        var ipAddresses = Dns.EndGetHostAddresses(_Result);
        if(ipAddresses != null && ipAddresses.Length > 0)
        {
          Print.Log(string.Format("[NetState] Success resolve host address {0}: {1}", EndPoint.Host, ipAddresses[0]));
          // Only the first resolved address is tried.
          BeginConnect(new IPEndPoint(ipAddresses[0], EndPoint.Port));
        } 
        else 
        {
          // Throwing here sends an empty result down the same CantConnect path as a resolver
          // exception.
          throw new Exception("There's no ip address for this host.");
        }
      }
      catch (Exception e) 
      {
        Dispose(Status.CantConnect, string.Format("Cant resolve host address {0}: {1}", EndPoint.Host, e.Message));
      }
    }

    /// <summary>
    /// Event on when connect to the asyncResult
    /// </summary>
    private void OnConnect(IAsyncResult _AsyncResult)
    {
      // This is the socket that BeginConnect passed as its state object.
      Socket netSocket = (Socket)_AsyncResult.AsyncState;
      try
      {
        if (netSocket.Connected)
        {
          netSocket.EndConnect(_AsyncResult);
          SetState(Status.Running, string.Format("Connection success to host {0}", EndPoint));
          // Publishing the socket and starting the first receive happen under the same lock that
          // DataReceive uses when it re-arms the receive.
          lock (AsyncLock) 
          { 
            m_Socket = netSocket;
            m_Socket.BeginReceive( m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, m_OnReceive, m_Socket);
          }
        }
        else
        {
          Dispose(Status.CantConnect, string.Format("Cant connect to host {0}", EndPoint));
        }
      }
      catch (Exception e)
      {
        Dispose(Status.CantConnect, string.Format("Cant connect to host {0}: {1}", EndPoint, e.Message));
      }
    }

    /// <summary>
    /// On when receive the data. Read next loop.
    /// </summary>
    /// <param name="_Socket">TCP socket.</param>
    /// <param name="_ByteCount">Byte count.</param>
    private void DataReceive(Socket _Socket, int _ByteCount)
    {
      // Returning here without calling BeginReceive ends the receive loop once the state has left
      // Running.
      if (State != Status.Running)
      {
        return;
      }

      try 
      {
        if (_ByteCount > 0)
        {
          // The new bytes were written at the old offset by the previous BeginReceive, so the
          // offset now marks the end of the valid data.
          m_RecvOffset += _ByteCount;

          while (true) 
          {
            if (m_RecvOffset < 4) break;
            // The header is read big-endian. For example, bytes 00 00 01 00 give l = 256, so the
            // frame needs 260 bytes in the buffer.
            int l = (m_RecvBuffer[0] << 24) | (m_RecvBuffer[1] << 16) | (m_RecvBuffer[2] << 8) | m_RecvBuffer[3];
            // A negative value means the top bit was set. The upper bound keeps l + 4 from
            // overflowing int.
            if (l < 0 || l > int.MaxValue - 4) throw new InvalidDataException("Invalid packet length " + l);
            // The buffer grows before the completeness check so the next BeginReceive has room for
            // the rest of the frame.
            if ((l + 4) > m_RecvBuffer.Length) ResizeBuffer( l + 4 );
            if (m_RecvOffset < (l + 4)) break;
            
            // Because Compression is true, ParseRecvedData starts decrypting at offset 4 and skips
            // this length header.
            ParseRecvedData(m_RecvBuffer, l);
            m_RecvOffset -= (l + 4);
            // Any bytes of the next frame are moved to the front, so the header is always read
            // from index 0.
            if (m_RecvOffset > 0) Array.Copy(m_RecvBuffer, l + 4, m_RecvBuffer, 0, m_RecvOffset);
          }

          lock (AsyncLock)
          {
            try 
            {
              // Reception resumes after the partial data, into whatever space is left.
              _Socket.BeginReceive(m_RecvBuffer, m_RecvOffset, m_RecvBuffer.Length - m_RecvOffset, SocketFlags.None, m_OnReceive, _Socket);
            } 
            catch (Exception e) 
            {
              Dispose("Cant receive data from socket: " + e.Message);
            }
          }
        }
        else
        {
          // Zero bytes means the peer closed the connection, or OnReceive substituted 0 after
          // EndReceive failed.
          Dispose("Cant receive data from socket, byteCount <= 0");
        }

        // This is also reached after the zero-byte Dispose above.
        LastReceivedTime = DateTime.Now.Ticks;
      }
      catch (Exception e)
      {
        Dispose("Cant receive data from socket: " + e.Message);
      }
    }

    /// <summary>
    /// When data received.
    /// </summary>
    private void OnReceive(IAsyncResult _AsyncResult)
    {
      int byteCount = 0;
      Socket netSocket = null;
      try {
        netSocket = (Socket)_AsyncResult.AsyncState;
        // Any exception here leaves byteCount at 0, which DataReceive treats as a disconnect.
        byteCount = netSocket == null ? 0 : netSocket.EndReceive(_AsyncResult);
      }
      catch (Exception e) {
        Print.LogError("[NetState] OnReceive Exception, message = " + e.Message);
      }
     
      DataReceive(netSocket, byteCount);     
    }

    /// <summary>
    /// Expand the buffer length.
    /// </summary>
    private void ResizeBuffer(int _ExpectedLength)
    {
      int tNewLength = m_RecvBuffer.Length;
      while (tNewLength < _ExpectedLength)
      {
        // Doubling past this would overflow, so the exact requested size is used instead.
        if (tNewLength > int.MaxValue / 2)
        {
          tNewLength = _ExpectedLength;
          break;
        }
        // Growth is by doubling. Starting from 131072, a request for 200000 gives 262144.
        tNewLength <<= 1;
      }

      byte[] tNewBuffer = new byte[tNewLength];
      // Only the first m_RecvOffset bytes are copied, which is the data received but not yet
      // parsed.
      Array.Copy(m_RecvBuffer, tNewBuffer, m_RecvOffset);
      m_RecvBuffer = tNewBuffer;

      Print.LogError("[Net state] Recv buffer resized to " + tNewLength);
    }
  }
}
