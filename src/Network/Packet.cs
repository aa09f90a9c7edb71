/*
 * Base class for command packets. Data holds the command string, and request packets get a
 * process-wide increasing ID appended as " -x<ID>". Subclasses pick a constructor that sets the
 * callbacks, then override ResponseParser or ParseData to read the XML reply under /R/R and /R/P
 * and set IsOK or the error. Once outside code sets Resolved, ResponseHandler runs Success or
 * Failed. Each callback runs inside a try, so an exception from it is logged rather than thrown.
 */
using System;
using System.Xml.Linq;
using Network.Packets;

namespace Network {
  public class Packet {
    static int m_UniqueID;
    double m_SendTime = -1;
    protected Packet(string _Command, bool _Resend = true) {
      Data = _Command;
      Resend = _Resend;
      // Error starts out non-null, so ErrorMSG can write into it before any reply arrives.
      Error = new ErrorType();
    }
    protected Packet(string _Command, bool _IsRequest, bool _Resend)
      : this(_Command, _Resend) {
      IsRequest = _IsRequest;
      // Only requests get an ID; e.g. command "DESK -t5" sent as the fourth request becomes "DESK
      // -t5 -x3".
      if (IsRequest) {
        ID = m_UniqueID++;
        Data += " -x" + ID; }
    }
    protected Packet(string _Command, Action _Success, Action _Fail = null, Action _Cancel = null, bool _Resend = true)
      : this(_Command, _Success != null || _Fail != null, _Resend) {
      Cancel = _Cancel;
      Success = _Success;
      Failed = _Fail;
    }
    protected Packet(string _Command, Action _Success, Action<string> _Fail, Action _Cancel = null, bool _Resend = true)
      : this(_Command, true, _Resend) {
      Cancel = _Cancel;
      Success = _Success;
      // The delegate reads Error when it runs, so it sees the error object the parser set or
      // replaced, not the one from construction.
      Failed = delegate() {
        if (_Fail != null) _Fail(Error.Text); };
    }
    protected Packet(string _Command, Action _Success, Action<ErrorType> _Fail, Action _Cancel = null, bool _Resend = true)
      : this(_Command, true, _Resend) {
      Cancel = _Cancel;
      Success = _Success;
      Failed = delegate() {
        if (_Fail != null) _Fail(Error); };
    }

    protected Packet(string _Command, bool _ByPassWaitingQueue, Action _Success = null, Action<string> _Failure = null, Action _Cancel = null, bool _Resend = true)
      : this(_Command, _Success, _Failure, _Cancel, _Resend) {
      ByPassWaitingQueue = _ByPassWaitingQueue;
    }

    /// <summary>
    /// Subclasses may set these but only Packet reads them; several subclasses overwrite Success
    /// after the base call so they can pass parsed data.
    /// </summary>
    protected Action Success { private get; set; }
    protected Action Failed { private get; set; }
    protected Action Cancel { private get; set; }
    protected bool IsOK { private get; set; }
    protected ErrorType Error { get; set; }
    protected string ErrorMSG { set { Error.Text = value; } }
    public string Data { get; private set; }
    public int ID { get; private set; }
    public bool IsRequest { get; private set; }
    public bool Resend { get; private set; }
    /// <summary>
    /// Set by requests that may go out before the login reply (settings, friends, achievements).
    /// </summary>
    public bool ByPassWaitingQueue { get; private set; }
    public bool Resolved { get; set; }
    public double SendTime { get { return m_SendTime; } set { m_SendTime = value; } }

    public virtual void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        // With no /R/R element neither IsOK nor Error changes, so the packet later fails with the
        // error it started with.
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            // On ERROR the whole error object is replaced, so Code and Text come from the reply; a
            // CODE other than ERROR or OK changes nothing.
            if (code.Value == "ERROR")
              Error = new ErrorType(root.GetStrAttr("ERROR_ID", string.Empty), root.GetStrAttr("MSG", string.Empty));
            else if (code.Value == "OK") {
              // ParseData runs before IsOK is set, so if it throws, the catch sets the format
              // error and the packet stays failed.
              ParseData(_Packet);
              IsOK = true; }
          } else
            throw new Exception("Error in packet response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        Error = new ErrorType("ERROR_INVALID_RESPONSE_FORMAT", Language.Get("ERROR_INVALID_RESPONSE_FORMAT"));
      }
    }

    public void ResponseHandler() {
      if (!Resolved)
        return;

      if (IsOK)
        InvokeSuccess();
      else
        InvokeFailed();
    }
    public virtual void OnSendPacket() { }
    public void InvokeSuccess() {
      if (Success != null)
        try { Success(); }
        catch (Exception ex) { Print.LogError("Error on packet success: " + ex); }
    }
    public void InvokeFailed() {
      if (Failed != null)
        try { Failed(); } catch (Exception ex) {
          Print.LogError("Error on packet failed: " + ex); } }
    public void InvokeCancel() {
      if (Cancel != null)
        try { Cancel(); }
        catch (Exception ex) { Print.LogError("Error on packet cancel: " + ex); }
    }
    protected virtual void ParseData(XContainer _Packet) { }

    public class ErrorType {
      public ErrorType() { }
      public ErrorType(string _Code, string _Text) {
        Code = _Code;
        Text = _Text;
      }
      public string Code { get; private set; }
      public string Text { get; set; }
    }
    public const string
      OLD_CLIENT_VERSION = "OLD_CLIENT_VERSION",
      WRONG_BUNDLE = "WRONG_BUNDLE",
      PLAYER_LIMIT_EXCEEDED = "PLAYER_LIMIT_EXCEEDED";
  }
}
