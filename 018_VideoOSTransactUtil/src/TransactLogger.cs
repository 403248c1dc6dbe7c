/*
 * The product's logger. Entries go to the product's event log (VersionConstants.EventLogName),
 * which the tray's Log window shows; under Mono the event log is kept in files when
 * MONO_EVENTLOG_TYPE=local:<folder> is set. Debug entries, and every entry when the event log
 * cannot be written, go to System.Diagnostics.Trace instead. Logging never throws.
 */
using System;
using System.Diagnostics;
using VideoOS.Transact.Version;

namespace VideoOS.Transact
{
    /// <summary>
    /// Writes the product's log entries.
    /// </summary>
    public static class TransactLogger
    {
        // The longest message an event log entry takes.
        private const int MaxMessageLength = 31000;
        private static readonly object _lock = new object();
        private static EventLog _eventLog;
        private static bool _eventLogFailed;

        /// <summary>
        /// Logs a debug message (to the trace only).
        /// </summary>
        public static void LogDebug(string message)
        {
            WriteTrace("Debug", message);
        }

        /// <summary>
        /// Logs an information message.
        /// </summary>
        public static void LogInfo(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        public static void LogWarning(string message)
        {
            Write(message, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        public static void LogError(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        /// <summary>
        /// Logs an audit message (a failure of the server or its database).
        /// </summary>
        public static void LogAudit(string message)
        {
            Write(message, EventLogEntryType.FailureAudit);
        }

        /// <summary>
        /// Logs an exception as an error.
        /// </summary>
        public static void LogException(Exception exception)
        {
            LogException(null, exception);
        }

        /// <summary>
        /// Logs a message and the exception that caused it as an error.
        /// </summary>
        public static void LogException(string message, Exception exception)
        {
            string text = exception == null ? string.Empty : exception.ToString();
            if (!string.IsNullOrEmpty(message))
                text = message + Environment.NewLine + text;
            Write(text, EventLogEntryType.Error);
        }

        /// <summary>
        /// Flushes and closes the logs; a later entry opens them again.
        /// </summary>
        public static void CloseAllLoggers()
        {
            lock (_lock)
            {
                try
                {
                    if (_eventLog != null)
                        _eventLog.Close();
                    Trace.Flush();
                }
                catch
                {
                }
                _eventLog = null;
            }
        }

        private static void Write(string message, EventLogEntryType type)
        {
            message = message ?? string.Empty;
            lock (_lock)
            {
                if (!_eventLogFailed)
                {
                    try
                    {
                        if (_eventLog == null)
                        {
                            if (!EventLog.SourceExists(VersionConstants.EventSourceName))
                                EventLog.CreateEventSource(VersionConstants.EventSourceName, VersionConstants.EventLogName);
                            _eventLog = new EventLog(VersionConstants.EventLogName, ".", VersionConstants.EventSourceName);
                        }
                        _eventLog.WriteEntry(message.Length > MaxMessageLength ? message.Substring(0, MaxMessageLength) : message, type);
                        return;
                    }
                    catch
                    {
                        // No event log here (or no right to it): from now on the trace takes it.
                        _eventLogFailed = true;
                        _eventLog = null;
                    }
                }
            }
            WriteTrace(type.ToString(), message);
        }

        private static void WriteTrace(string level, string message)
        {
            try
            {
                Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + ": " + message, VersionConstants.ProductNameFull);
            }
            catch
            {
            }
        }
    }
}
