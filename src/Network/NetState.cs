using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography;
using Core;

namespace Network
{
  /// <summary>
  /// Base network state class. Works with network communications.
  /// </summary>
  public abstract class NetState 
  {
    /// <summary>
    /// All the network status.
    /// </summary>
    public enum Status { Invalid, CantConnect, Disconnect, Connecting, Running, };

    /// <summary>
    /// Protocol state.
    /// </summary>
    /// <value>Get the value.</value>
    public Status State { get { return m_StateValue; } }

    /// <summary>
    /// The reason why protocol is this state.
    /// </summary>
    /// <value>Get the value.</value>
    public string StateReason { get { return m_StateReason; } }

    /// <summary>
    /// Time when net state are being launched.
    /// </summary>
    private static double m_LaunchTime = Utility.GetUnixTimeStamp();
    
    /// <summary>
    /// Time when net state are being paused.
    /// </summary>
    private static double m_PauseTime  = m_LaunchTime;

    /// <summary>
    /// Running time of NetState. Stop update when NetState pauses.
    /// </summary>
    /// <value>Get the value.</value>
    public double Time
    { 
      get
      {
        // While not Running the clock is frozen at the pause moment. On resume, SetState moves
        // m_LaunchTime forward by the paused span, so Time counts only running seconds. Example:
        // run 10 s, pause 5 s, run 3 s gives 13.
        return State != Status.Running ? (m_PauseTime - m_LaunchTime) : (Utility.GetUnixTimeStamp() - m_LaunchTime);
      }
    }

    /// <summary>
    /// Time when last packets came
    /// </summary>
    /// <value>Get and Set the value.</value>
    public long LastReceivedTime { get; protected set; }

    /// <summary>
    /// Secret key to encrypt protocol data.
    /// </summary>
    private string Secret { get; set; }

    /// <summary>
    /// Object for async lock
    /// </summary>
    protected object AsyncLock { get; private set; }

    /// <summary>
    /// Address (EndPoint) to connect the server.
    /// </summary>
    protected DnsEndPoint EndPoint { get; private set; }

    /// <summary>
    /// State type
    /// </summary>
    private Status m_StateValue;

    /// <summary>
    /// Reason why we are this state
    /// </summary>
    private string m_StateReason = string.Empty;

    /// <summary>
    /// Init net protocol.
    /// </summary>
    protected NetState(DnsEndPoint _EndPoint, string _Secret)
    {
      EndPoint = _EndPoint;
      Secret = _Secret;
      AsyncLock = new object();
    }

    /// <summary>
    /// Update net state.
    /// </summary>
    public abstract void Update();

    /// <summary>
    /// Send packet data to the net state.
    /// </summary>
    public abstract bool Send(Packet _Packet);

    /// <summary>
    /// Dispose the net state
    /// </summary>
    /// <param name="_Reason">Reason.</param>
    public abstract void Dispose(string _Reason);

    /// <summary>
    /// Use compression or not.
    /// </summary>
    /// <value><c>true</c> if compression; otherwise, <c>false</c>.</value>
    protected abstract bool Compression { get; }

    /// <summary>
    /// Set the state and reason.
    /// </summary>
    /// <param name="_Status">Status.</param>
    /// <param name="_Reason">Reason.</param>
    protected void SetState(Status _Status, string _Reason)
    {
      // CantConnect and Disconnect go to the error log; every other status goes to the normal log.
      var netMessage = string.Format("[NetState] {0} with reason: {1}", _Status, _Reason);
      if (_Status == Status.CantConnect || _Status == Status.Disconnect) Print.LogError(netMessage);
      else Print.Log(netMessage);

      m_StateReason = _Reason;
      // Only a real transition touches the clock. Repeating the current status just refreshes the
      // reason.
      if (_Status != m_StateValue)
      {
        if (_Status != Status.Running && m_StateValue == Status.Running)
        {
          // Leaving Running records when the clock stopped.
          m_PauseTime = Utility.GetUnixTimeStamp();
        } 
        else if (_Status == Status.Running) 
        {
          // Entering Running shifts the launch time by the paused span. Example: launch 40, paused
          // at 100, resumed at 130 gives launch 70, so Time stays 60 across the pause.
          m_LaunchTime += Utility.GetUnixTimeStamp() - m_PauseTime;
        }
        m_StateValue = _Status;
      }
    }

    /// <summary>
    /// Encrypt packet
    /// </summary>
    /// <returns>The encrypted data.</returns>
    /// <param name="_Data">The packet stream.</param>
    protected byte[] EncryptData(string _Data)
    {
      RijndaelManaged tRijndael = new RijndaelManaged();
      tRijndael.Mode = CipherMode.CBC;
      tRijndael.Padding = PaddingMode.PKCS7;
      tRijndael.KeySize = 128;
      tRijndael.BlockSize = 128;
		
      // The key is the UTF-8 secret cut to its first 16 bytes, or zero-padded up to 16, which
      // gives a 128-bit key.
      byte[] keyBytes = Encoding.UTF8.GetBytes(Secret), key = new byte[16];
		
      int len = keyBytes.Length;
      if (len > key.Length) len = key.Length;
      Array.Copy(keyBytes, key, len);

      tRijndael.Key = key;
      tRijndael.IV = key;

      var encryptor = tRijndael.CreateEncryptor();

      var plainData = Encoding.UTF8.GetBytes(_Data);
      return encryptor.TransformFinalBlock(plainData, 0, plainData.Length);
      
    }
    
    /// <summary>
    /// Parse the recved packet
    /// </summary>
    /// <param name="_Data">Data.</param>
    /// <param name="_ByteCount">Byte count.</param>
    protected void ParseRecvedData(byte[] _Data, int _ByteCount)
    {
      // Any decryption, decompression or dispatch failure is logged and swallowed here, so a bad
      // packet does not reach the receive loop.
      try
      {
        //==============================Aes Decoding Segment Start===========================
        RijndaelManaged tRijndael = new RijndaelManaged();
        tRijndael.Mode = CipherMode.CBC;
        tRijndael.Padding = PaddingMode.PKCS7;
        tRijndael.KeySize = 128;
        tRijndael.BlockSize = 128;
		
        // This key setup must match EncryptData byte for byte, or TransformFinalBlock fails on
        // padding and lands in the outer catch.
        byte[] keyBytes = Encoding.UTF8.GetBytes(Secret);
        byte[] key = new byte[16];
		
        int len = keyBytes.Length;
        if (len > key.Length) len = key.Length;
        Array.Copy(keyBytes, key, len);

        tRijndael.Key = key;
        tRijndael.IV = key;

        var decryptor = tRijndael.CreateDecryptor();
        
        // With compression on, the first 4 bytes of the buffer are the length header and are
        // skipped. _ByteCount is the ciphertext length after it.
        byte[] data = decryptor.TransformFinalBlock(_Data, Compression ? 4 : 0, _ByteCount);
        //===============================Aes Decoding Segment End============================
        
        if (Compression && data[0] == 90 && data[1] == 48) 
        {
          data = Compressor.Decompress(data, 2, data.Length - 2);
        }

        // isExistDoc turns true only after Load succeeds, so a parse failure also logs the message
        // below.
        bool isExistDoc = false;
        try {
          var document = XDocument.Load(XmlReader.Create(new StringReader(Encoding.UTF8.GetString(data)), m_Settings));
          isExistDoc = true;

          if (Print.Enabled) Print.Log(document.ToString());
          
          // Packets not consumed by ProcessPacket are passed on as events stamped with the local
          // receive time in ticks.
          if(!GameClient.instance.ProcessPacket(document)) {
            GameClient.instance.ProcessEvent(document, DateTime.Now.Ticks);
          }
          
        } catch (Exception e) {
          Print.LogError(string.Format("Error parsing xml document: {0}", Encoding.UTF8.GetString(data, 0, data.Length)));
        
          // Walks the whole inner-exception chain so wrapped XML errors are all logged.
          for ( ; e != null ; e = e.InnerException) {
            Print.LogException(e);
          }
        }

        if(!isExistDoc) {
          Print.LogError("The document couldn't be loaded");
        }

      } catch (Exception e) {
        Print.LogException(e);
      }
    }

    /// <summary>
    /// Settings for reader.
    /// </summary>
    private readonly XmlReaderSettings m_Settings = new XmlReaderSettings() { CheckCharacters = false, };

    /// <summary>
    /// Receive buffer
    /// </summary>
    protected byte[] m_RecvBuffer = new byte[1024 << 7];
  }
}
