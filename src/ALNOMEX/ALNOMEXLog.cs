/*
 * Routes log text to an Android Java logging class and keeps a bounded in-memory history of recent
 * lines. Log picks a severity handler from the group name and prefixes the text with the group and
 * a thread tag. It sends the line to LogAndroid, which makes one lock-guarded Java call per
 * message, and queues a copy in StringsLog, which GetLog renders on demand. Most Log methods carry
 * Conditional("AQUALOG"), so without that symbol their calls, and the evaluation of their
 * arguments, are compiled away. LogContext buffers text during a using block and emits it through
 * Leave when disposed. ExceptionLogger holds reported exceptions until a handler is installed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace ALNOMEX
{
    // The default log handler
    internal static class LogAndroid
    {
        /// <summary>
        /// Tag passed as the first argument of every Java log call.
        /// </summary>
        const string mName = "Unity";

        /// <summary>
        /// Creates a new Java class handle on every call; each caller disposes it right after its
        /// single static call, so no handle outlives one message.
        /// </summary>
        static UnityEngine.AndroidJavaClass getLog()
        {
            return new UnityEngine.AndroidJavaClass("com.ixvevik.aquapolisgame.Log");
        }

        public static void Log(string msg)
        {
            // All three methods lock on the same mLock, so Java calls from different threads are
            // serialized.
            lock (mLock)
            {
                using (UnityEngine.AndroidJavaClass log = getLog())
                    log.CallStatic("LogInfo", mName, msg);
            }
        }

        public static void LogWarning(string msg)
        {
            lock (mLock)
            {
                using (UnityEngine.AndroidJavaClass log = getLog())
                    log.CallStatic("LogWarning", mName, msg);
            }
        }

        public static void LogError(string msg)
        {
            lock (mLock)
            {
                using (UnityEngine.AndroidJavaClass log = getLog())
                    log.CallStatic("LogError", mName, msg);
            }
        }


        /// <summary>
        /// Static field initializers run before the class is first used, so the lock object exists
        /// before any of the methods can lock on it.
        /// </summary>
        static object mLock = new object ();
    }

    public static class ExceptionLogger
    {
        /// <summary>
        /// Stays null until Initialize is given a logger; while it is null, Log buffers exceptions
        /// instead of dropping them.
        /// </summary>
        static Action<Exception, bool> mLogger = null;
        /// <summary>
        /// Exceptions reported before a logger exists; it has no size limit and is emptied only by
        /// Initialize with a non-null logger.
        /// </summary>
        static List<Exception> mNotSended = new List<Exception>();

        public static void Initialize(Action<Exception, bool> logger)
        {
            mLogger = logger;
            // Passing null removes the logger but keeps the buffer, so later reports accumulate
            // again.
            if (mLogger != null)
            {
                // Replays buffered exceptions in report order, always passing false as the flag,
                // because only the Exception objects were stored.
                mNotSended.ForEach(x => mLogger(x, false));
                mNotSended.Clear();
            }
        }

        public static void Log(Exception e, bool saveSaveFile = false)
        {
            if (mLogger != null)
                mLogger(e, saveSaveFile);
            else
                mNotSended.Add(e);
        }
    }


    public static class Log
    {
        /// <summary>
        /// Trace and the default group both map to the info call; only Warning and Error reach the
        /// Java warning and error methods.
        /// </summary>
        static readonly Action<string> mTrace   = LogAndroid.Log;
        static readonly Action<string> mLog     = LogAndroid.Log;
        static readonly Action<string> mWarning = LogAndroid.LogWarning;
        static readonly Action<string> mError   = LogAndroid.LogError;


        public static string GetLog (bool reverse = false)
        {
            return StringsLog.GetLog (reverse);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "warning" or an empty group falls through to
        /// mLog.
        /// </summary>
        static Action<string> GetHandler (string group)
        {
            if (group == "Warning")
                return mWarning;
            else if (group == "Error")
                return mError;
            else if (group == "Trace")
                return mTrace;
            else
                return mLog;
        }

        // Creates an anonymous context that, upon disposal through the `using`
        // statement, performs Leave().
        [System.Diagnostics.DebuggerHidden]
        public static LogContext /* IDisposable */ Enter (string group = "")
        {
            // Not conditional: a context is built even without AQUALOG, but the Leave call inside
            // Dispose is compiled out, so disposing it then prints nothing.
            return LogContext.Create (group);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Leave (LogContext ctx)
        {
            Action<string> handler = GetHandler (ctx.Group);
            handler ("[" + ctx.Group + "]" + GetThreadTag () + ":  " + ctx);
            // Stores a deferred format in which {1} is the context object itself. Its text is read
            // only when the history is built, so appends made after leaving appear in GetLog,
            // while the Android line holds the text as it was at leave time. The thread tag is
            // captured now.
            StringsLog.AddStringLog ("[{0}]{2}:  {1}", ctx.Group, ctx, GetThreadTag ());
        }


        /// <summary>
        /// Threads with managed id 1 get no tag; any other id gets " #id". For example, id 7 with
        /// group Net gives "[Net] #7:  msg".
        /// </summary>
        private static string GetThreadTag ()
        {
            int id = Thread.CurrentThread.ManagedThreadId;
            if (id == 1)
                return string.Empty;
            return " #" + id;
        }


        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Write (string group, string format, params object[] args)
        {
            // Formats once, before the handler runs. The result goes to the history through
            // AppendLine, so braces produced by the arguments are not parsed a second time.
            string message = string.Format (format, args);
            Action<string> handler = GetHandler (group);
            handler ("[" + group + "]" + GetThreadTag () + ":  " + message);
            StringsLog.AddStringLog ("[" + group + "]" + GetThreadTag () + ":  " + message);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Write (string group, string message)
        {
            Action<string> handler = GetHandler (group);
            string tmpMes;
            // Builds the prefixed line once and reuses it for the history entry.
            handler (tmpMes = "[" + group + "]" + GetThreadTag () + ":  " + message);
            StringsLog.AddStringLog (tmpMes);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Error (string message)
        {
            // Unlike Write and Leave, Error, Warning and Trace add no group or thread prefix; the
            // message goes out as given.
            mError (message);
            StringsLog.AddStringLog (message);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Error (string format, params object[] args)
        {
            Error (string.Format (format, args));
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Warning (string message)
        {
            mWarning (message);
            StringsLog.AddStringLog (message);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void WarningIfFail (Func<bool> test, string format, params object[] args)
        {
            // The message is formatted before the test runs, so the formatting cost is paid even
            // when the check passes.
            WarningIfFail (test, string.Format (format, args));
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void WarningIfFail (Func<bool> test, string message)
        {
            // Logs only when test returns false. The test is invoked only in AQUALOG builds, so
            // the program must not depend on any side effects it has.
            if (test ())
                return;
            mWarning (message);
            StringsLog.AddStringLog (message);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Warning (string format, params object[] args)
        {
            Warning (string.Format (format, args));
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Trace (string message)
        {
            mTrace (message);
            StringsLog.AddStringLog (message);
        }

        [System.Diagnostics.Conditional("AQUALOG")]
        [System.Diagnostics.DebuggerHidden]
        public static void Trace (string format, params object[] args)
        {
            Trace (string.Format (format, args));
        }

        /// <summary>
        /// Not conditional: exceptions reach ExceptionLogger in every build.
        /// </summary>
        public static void ReportException (Exception e, bool saveSaveFile = false)
        {
            ExceptionLogger.Log (e, saveSaveFile);
        }



        // class that contains last strings for logs
        class StringsLog
        {
            /// <summary>
            /// Capacity of the history; once it is full, each new entry pushes out the oldest.
            /// </summary>
            const int MaxStrings = 100;

            /// <summary>
            /// Holds closures rather than strings, so formatting waits until BuildStrings. The
            /// queue also serves as the lock object for adds and builds.
            /// </summary>
            static Queue<Action<StringBuilder>> mStringsLog = new Queue<Action<StringBuilder>>();

            public StringsLog ()
            {
            }

            
            /// <summary>
            /// Plain text is appended verbatim followed by a line break; braces are not
            /// interpreted.
            /// </summary>
            public static void AddStringLog (string s)
            {
                AddStringLog (x => {
                    x.AppendLine (s);
                });
            }

            /// <summary>
            /// The objects in obs are formatted each time the log is built, not when the entry is
            /// added.
            /// </summary>
            public static void AddStringLog (string s, params object[] obs)
            {
                AddStringLog (x => {
                    x.AppendFormat (s, obs);
                    x.AppendLine ();
                });
            }

            static void AddStringLog (Action<StringBuilder> log)
            {
                if (log == null)
                    return;
                lock (mStringsLog)
                {
                    // Count never exceeds MaxStrings. At 100 entries the oldest is dropped before
                    // the new one is queued, so after the 101st add the history holds entries 2 to
                    // 101.
                    if (mStringsLog.Count == MaxStrings)
                    {
                        mStringsLog.Dequeue ();
                    }
                    mStringsLog.Enqueue (log);
                }
            }

            public static void BuildStrings (StringBuilder bld, bool reverse = false)
            {
                // The closures run while the lock is held, so concurrent adds wait until the whole
                // text has been built.
                lock (mStringsLog)
                {
                    if (reverse == false)
                    {
                        // Forward order runs from oldest to newest.
                        mStringsLog.ForEach (x => x (bld));
                    }
                    else
                    {
                        // Copies the entries into a list so the queue itself is not reordered; the
                        // newest entry comes first.
                        var list = new List<Action<StringBuilder>>(mStringsLog);
                        list.Reverse ();
                        list.ForEach (x => x (bld));
                    }
                }
            }

            public static string GetLog (bool reverse = false)
            {
                // Every call re-runs all stored closures and builds a fresh string; with nothing
                // logged yet, the result is empty.
                StringBuilder bld = new StringBuilder ();
                BuildStrings (bld, reverse);
                return bld.ToString ();
            }
        }

        // The Logger context type. This is what you receive upon calling
        // Enter()
        public class LogContext : IDisposable
        {
            /// <summary>
            /// Text gathered while the context is open; Leave emits it as a single message.
            /// </summary>
            StringBuilder sb    = new StringBuilder();
            string        group = string.Empty;

            LogContext (string group)
            {
                this.group = group;
            }

            #region Public methods

            public string Group  { get { return group; } }

            // Factory for creating new LogContexts.
            public static LogContext Create (string group)
            {
                return new LogContext (group);
            }

            [System.Diagnostics.Conditional("AQUALOG")]
            public void Clear ()
            {
                // Setting Length to 0 empties the buffer and keeps the builder's capacity.
                sb.Length = 0;
            }

            // Wrappers around StringBuilder's methods.
            [System.Diagnostics.Conditional("AQUALOG")]
            public void AppendFormat (string format, params object[] args)
            {
                // Locks on the context because StringBuilder is not thread-safe and appends may
                // come from several threads.
                lock (this)
                {
                    sb.AppendFormat (format, args);
                }
            }

            [System.Diagnostics.Conditional("AQUALOG")]
            public void Append (string str)
            {
                lock (this)
                {
                    sb.Append (str);
                }
            }

            [System.Diagnostics.Conditional("AQUALOG")]
            public void AppendLine (string message)
            {
                lock (this)
                {
                    sb.AppendLine (message);
                }
            }

            [System.Diagnostics.Conditional("AQUALOG")]
            public void AppendFormatLine (string format, params object[] args)
            {
                lock (this)
                {
                    sb.AppendFormat (format, args);
                    // Uses Environment.NewLine, the same separator that AppendLine writes.
                    sb.Append (Environment.NewLine);
                }
            }

            #endregion

            #region Implementation of IDisposable

            /// <summary>
            /// Each Dispose emits the current buffer through Leave; the buffer is not cleared
            /// afterwards.
            /// </summary>
            public void Dispose ()
            {
                Log.Leave (this);
            }

            #endregion

            #region Object overrides

            public override string ToString()
            {
                return sb.ToString ();
            }

            public string ToString( bool bIncludeGroup )
            {
                // Gives the same prefixed line that Leave sends to the handler, for example
                // "[Net]:  text" on the thread with managed id 1.
                if( bIncludeGroup )
                   return "[" + Group + "]" + GetThreadTag () + ":  " + this;
                return ToString ();
            }

            #endregion
        }

    }
}
