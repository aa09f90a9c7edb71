using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using UnityEngine;

//----------------------------------------------

/// <summary>
/// Helper class to print from a concurrent Thread to the Unity Console.
/// </summary>
public class Print : MonoBehaviour
{
    private static bool m_Enabled = false;
    private static int m_MainThreadId;
    private static int m_LastRecordsToKeep = 0;

    private static object m_SyncRoot = new object();

    private static Print m_Instance;
    private static Queue<LogRecord> m_LastRecordsQueue = new Queue<LogRecord>();
    private static Queue<LogRecord> m_PendingRecordsQueue = new Queue<LogRecord>();

    private static bool IsMainThread { get { return m_MainThreadId == Thread.CurrentThread.ManagedThreadId; } }

    /// <summary>
    /// Gets or sets a value indicating whether the print logging is enabled.
    /// </summary>
    public static bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }

    /// <summary>
    /// Gets or sets how many last records to keep.
    /// If this value is zero or less, it won't keep any last records.
    /// </summary>
    public static int LastRecordsToKeep { get { return m_LastRecordsToKeep; } set { m_LastRecordsToKeep = value; } }

    //----------------------------------------------

    private static void LogOrQueue(LogRecord _Record)
    {
        // One lock guards both queues and the enabled check. This keeps the history and the
        // pending queue in step when several threads log at the same time.
        lock (m_SyncRoot)
        {
            // The history is kept even while logging is disabled, so GetLastRecords still returns
            // recent entries when nothing reaches the console.
            if (m_LastRecordsToKeep > 0)
            {
                m_LastRecordsQueue.Enqueue(_Record);
                // The history holds at most LastRecordsToKeep entries. With 3 kept, a fourth
                // record drops the oldest. If the limit is lowered later, only one entry is
                // dropped per new record, so the queue shrinks over time, not at once.
                if (m_LastRecordsQueue.Count > m_LastRecordsToKeep)
                    m_LastRecordsQueue.Dequeue();
            }

            // A disabled logger still adds to the history but never reaches the console and never
            // queues for Update.
            if (!m_Enabled)
                return;

            // Off the main thread, records are written at once only before Initialize has created
            // the instance; after that they wait for Update, because the Unity console must be
            // called from the main thread.
            if (IsMainThread || m_Instance == null)
                _Record.DoLog();
            else
                m_PendingRecordsQueue.Enqueue(_Record);
        }
    }

    private void Update()
    {
        lock (m_SyncRoot)
        {
            // DoLog runs inside the lock, so background threads that log while this runs are
            // blocked until the queue is cleared. Records added after Clear wait for the next
            // frame.
            foreach (LogRecord Record in m_PendingRecordsQueue)
            {
                Record.DoLog();
            }

            m_PendingRecordsQueue.Clear();
        }
    }

    private void Awake()
    {
        // The main thread id is taken here because Awake runs on the main thread. Until it runs,
        // the id stays zero and IsMainThread is false for every thread.
        m_MainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    //----------------------------------------------

    /// <summary>
    /// Initialize the <see cref="Print"/> utility.
    /// </summary>
    /// <param name="_LastRecordsToKeep">How many last records the <see cref="Print"/> utility should keep.</param>
    public static void Initialize(int _LastRecordsToKeep)
    {
        // A second call has no effect, including a different history size.
        if (m_Instance != null)
            return;

        m_LastRecordsToKeep = _LastRecordsToKeep;

        // we can't use concurrent logging in start or awake because the thread Id will be incorrect 
        m_Instance = new GameObject("Print").AddComponent<Print>();
        // The logger survives scene loads, so queued records are still written after a scene
        // change.
        DontDestroyOnLoad(m_Instance);
    }

    /// <summary>
    /// Gets the last records logged so far.
    /// </summary>
    /// <returns></returns>
    public static string GetLastRecords()
    {
        // Until Initialize has run, this returns the fixed text shown, even if history was kept.
        if (m_Instance == null)
            return "Print not yet created!";

        StringBuilder Builder = new StringBuilder();

        lock (m_SyncRoot)
        {
            // The history is copied inside the lock so that a logging thread cannot change the
            // queue while it is read.
            foreach (LogRecord Record in m_LastRecordsQueue)
                Builder.AppendLine(Record.ToString());

            return Builder.ToString();
        }
    }

    /// <summary>
    /// Log a formatted message.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    public static void Log(object _Message)
    {
        Log(_Message, null);
    }

    /// <summary>
    /// Log a formatted message.
    /// This method can be associated with an object context.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    /// <param name="_Context">The <see cref="UnityEngine.Object"/> to which the message applies.</param>
    public static void Log(object _Message, UnityEngine.Object _Context)
    {
        LogOrQueue(new ObjectRecord(_Message, _Context, LogType.Log));
    }

    /// <summary>
    /// Log a warning message to the *Unity Console.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    public static void LogWarning(object _Message)
    {
        LogWarning(_Message, null);
    }

    /// <summary>
    /// Log a warning message to the *Unity Console.
    /// This method can be associated with an object context.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    /// <param name="_Context">The <see cref="UnityEngine.Object"/> to which the message applies.</param>
    public static void LogWarning(object _Message, UnityEngine.Object _Context)
    {
        LogOrQueue(new ObjectRecord(_Message, _Context, LogType.Warning));
    }

    /// <summary>
    /// Log an error message.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    public static void LogError(object _Message)
    {
        LogError(_Message, null);
    }

    /// <summary>
    /// Log an error message.
    /// This method can be associated with an object context.
    /// </summary>
    /// <param name="_Message">The log message.</param>
    /// <param name="_Context">The <see cref="UnityEngine.Object"/> to which the message applies.</param>
    public static void LogError(object _Message, UnityEngine.Object _Context)
    {
        LogOrQueue(new ObjectRecord(_Message, _Context, LogType.Error));
    }

    /// <summary>
    /// A variant of Debug.Log that logs an exception message. 
    /// </summary>
    /// <param name="_Exception">Runtime Exception.</param>
    public static void LogException(Exception _Exception)
    {
        LogException(_Exception, null);
    }

    /// <summary>
    /// A variant of Debug.Log that logs an exception message.
    /// This method can be associated with an object context.
    /// </summary>
    /// <param name="_Exception">Runtime Exception.</param>
    /// <param name="_Context">Object to which the message applies.</param>
    public static void LogException(Exception _Exception, UnityEngine.Object _Context)
    {
        LogOrQueue(new ExceptionRecord(_Exception, _Context));
    }

    //----------------------------------------------

    private abstract class LogRecord
    {
        protected readonly UnityEngine.Object m_Context;

        protected LogRecord(UnityEngine.Object _Context) { m_Context = _Context; }

        public abstract void DoLog();
    }

    // -------------------------------------

    private class ObjectRecord : LogRecord
    {
        private readonly string m_Message;
        private readonly LogType m_Type;

        public ObjectRecord(string _Message, UnityEngine.Object _Context, LogType _Type) : base(_Context)
        {
            m_Message = _Message;
            m_Type = _Type;
        }

        /// <summary>
        /// The message is turned into a string when the record is made, on the caller's thread, so
        /// later changes to the object do not alter the queued text. A null message becomes "Null".
        /// </summary>
        public ObjectRecord(object _Message, UnityEngine.Object _Context, LogType _Type) : this(_Message == null ? "Null" : _Message.ToString(), _Context, _Type)
        {
        }

        // -------------------------------------

        public override void DoLog()
        {
            string Message = m_Message;

            // Types other than Log, Warning and Error write nothing; the public methods only
            // create these three.
            switch (m_Type)
            {
                case LogType.Log:
                    Debug.Log(Message, m_Context);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(Message, m_Context);
                    break;
                case LogType.Error:
                    Debug.LogError(Message, m_Context);
                    break;
            }
        }

        // -------------------------------------

        public override string ToString()
        {
            // m_Context.name is read here, and ToString is only called from GetLastRecords, so the
            // name is taken when the history is read, not when the entry was logged.
            if (m_Context != null)
                return string.Format("[{0}] {1}: {2}", m_Type, m_Context.name, m_Message);
            else
                return string.Format("[{0}] {1}", m_Type, m_Message);
        }
    }

    // -------------------------------------

    private class ExceptionRecord : LogRecord
    {
        private readonly Exception m_Exception;

        public ExceptionRecord(Exception _Exception, UnityEngine.Object _Context) : base(_Context)
        {
            m_Exception = _Exception;
        }

        // -------------------------------------

        public override void DoLog()
        {
            Debug.LogException(m_Exception, m_Context);
        }

        // -------------------------------------

        public override string ToString()
        {
            // Only the exception message goes into the history; the stack trace reaches the
            // console alone.
            if (m_Context != null)
                return string.Format("[{0}] {1}: {2}", LogType.Exception, m_Context.name, m_Exception.Message);
            else
                return string.Format("[{0}] {1}", LogType.Exception, m_Exception.Message);
        }
    }
}
