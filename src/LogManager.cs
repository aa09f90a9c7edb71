/*
 * Sends Unity's log messages to an HTML file while logging is enabled, with one timestamped file
 * per session in a "logs" folder under the persistent data path. Awake sets up Print with a small
 * in-memory buffer and leaves it disabled. EnableLogging creates an HtmlLogger, opens its file and
 * subscribes it to Application.logMessageReceivedThreaded. DisableLogging, which OnDisable also
 * runs, unsubscribes the logger and closes the file. The HtmlLogger catches and discards every
 * exception in its own methods, so a file error turns logging off without affecting the caller.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class LogManager : MonoBehaviour {

    #region LogFiles
    /// <summary>
    /// The active logger; null means logging is off, and EnableLogging and DisableLogging check it
    /// so that repeated calls do nothing.
    /// </summary>
    private ILogger m_Logger;
    #endregion

    #region Properties
    /// <summary>
    /// Passed to Print.Initialize in Awake.
    /// </summary>
    public const int LOG_LINES_TO_KEEP_IN_MEMORY = 10;
    #endregion

    #region Methods
    #region `ILogger' implemetation
    /// <summary>
    /// Init must run before LogHandler is subscribed, and Destroy after it is removed, as
    /// EnableLogging and DisableLogging do.
    /// </summary>
    private interface ILogger {
        void Init();
        void Destroy();
        void LogHandler(string _LogString, string _StackTrace, LogType _Type);
    }

    /// <summary>
    /// Implementation whose methods do nothing.
    /// </summary>
    private class NullLogger : ILogger {
        #region ILogger implementation
        public void Init() {
        }

        public void Destroy() {
        }

        public void LogHandler(string _LogString, string _StackTrace, LogType _Type) {
        }
        #endregion
    }

    private class HtmlLogger : ILogger {
        #region Data
        /// <summary>
        /// Stays null if Init fails; Destroy and LogHandler check it, so a failed open makes the
        /// logger inert.
        /// </summary>
        private TextWriter m_TextWriter;
        #endregion

        #region ILogger implementation
        public void Init() {
            try {
                // LogFileName is read at this point and resolves to the second, so two Inits
                // within the same second target the same path.
                string filePath = HWPath.Combine(LogManager.LogDirectory, LogManager.LogFileName + ".html");
                // File.CreateText overwrites any file already at that path.
                m_TextWriter = File.CreateText(filePath);
                m_TextWriter.WriteLine("<html><body bgcolor=\"black\">");

                Print.Log("Created log file: " + filePath);
            } catch {
            }
        }

        /// <summary>
        /// Writes the closing tags so the page is complete, then nulls the writer so a second call
        /// does nothing.
        /// </summary>
        public void Destroy() {
            try {
                if (m_TextWriter != null) {
                    m_TextWriter.WriteLine("</body></html>");
                    m_TextWriter.Dispose();
                    m_TextWriter = null;
                }
            } catch {
            }
        }

        /// <summary>
        /// Runs from logMessageReceivedThreaded, so it can be called on any thread; locking the
        /// writer keeps entries from different threads from interleaving.
        /// </summary>
        public void LogHandler(string _LogString, string _StackTrace, LogType _Type) {
            try {
                if(m_TextWriter != null) {
                    lock (m_TextWriter) {
                        string timeStamp = System.DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        // Escapes angle brackets so message text such as List<int> shows literally
                        // instead of being parsed as tags.
                        _LogString = _LogString.Replace("<", "&lt;");
                        _LogString = _LogString.Replace(">", "&gt;");

                        // Assert, Error and Exception are red, Log is gray and Warning is yellow.
                        // Each entry is a paragraph with a white timestamp and a small gray stack
                        // trace.
                        switch(_Type) {
                        case LogType.Assert:
                        case LogType.Error:
                        case LogType.Exception:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"red\">{1}</font><br>", timeStamp, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);

                            break;
                        case LogType.Log:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"gray\">{1}</font><br>", timeStamp, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);

                            break;
                        case LogType.Warning:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"yellow\">{1}</font><br>", timeStamp, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);

                            break;
                        }

                        // Flushing after each entry keeps the file current up to the last message,
                        // even if the process ends abruptly.
                        m_TextWriter.Flush();
                    }
                }
            } catch {
            }
        }
        #endregion
    }
    #endregion
    #endregion
    #region Properties
    public static string LogFileName {
        get {
            // hh is a 12-hour clock, so the tt AM/PM marker is what tells morning from evening.
            return String.Format("Log-{0:yyyy-MM-dd_hh-mm-ss-tt}", DateTime.Now);
        }
    }
    public static string LogDirectory {
        get {
            // The folder is created on every read if it is missing, so callers can write into the
            // returned path immediately.
            string logDirectory = HWPath.Combine(HWPath.PersistentDataPath, "logs");

            if(!Directory.Exists(logDirectory)) {
                Directory.CreateDirectory(logDirectory);
            }

            return logDirectory;
        }
    }
    #endregion

    #region MonoBehavior implementation
    /// <summary>
    /// Print stays off until EnableLogging turns it on.
    /// </summary>
    private void Awake() {
        Print.Initialize(LOG_LINES_TO_KEEP_IN_MEMORY);
        Print.Enabled = false;
    }

    /// <summary>
    /// Releases the log file whenever the component is disabled or destroyed.
    /// </summary>
    private void OnDisable() {
        DisableLogging();
    }
    #endregion

    #region Methods
    private void EnableLogging() {
        if(m_Logger != null) {
            return;
        }

        Print.Enabled = true;
        m_Logger = new HtmlLogger();
        if(m_Logger != null) {
			m_Logger.Init();
			// Subscribing after Init ensures the writer exists before the first message arrives.
			Application.logMessageReceivedThreaded += m_Logger.LogHandler;
		}

    }

    private void DisableLogging() {
        if(m_Logger == null) {
            return;
        }

        Print.Enabled = false;
        // Unsubscribing before Destroy stops new messages from reaching the handler while the
        // writer is being closed.
        Application.logMessageReceivedThreaded -= m_Logger.LogHandler;
        if(m_Logger != null) {
            m_Logger.Destroy();
        }
        m_Logger = null;
    }
    #endregion
}
