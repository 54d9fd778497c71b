/*
 * Writes application messages to the Windows event log through one static EventLog shared by the
 * whole process. SetEventSource must run first, because OutputEventLog does nothing while that log
 * is still null. Off Windows, both calls do nothing.
 */
using System.Diagnostics;

namespace GARBEMEX.Service.Logger
{
    public class ApplicationLogger
    {
        /// <summary>
        /// Stays null until SetEventSource runs on Windows.
        /// </summary>
        private static EventLog? appLog = null;

        /// <summary>
        /// Windows のイベントログへの書き込みを初期化する
        /// </summary>
        /// <param name="source">イベントソース名</param>
        public static void SetEventSource(string source)
        {
            if (OperatingSystem.IsWindows())
            {
                // Only the first call creates the log, so a later call with a different source
                // keeps the first source.
                if (appLog == null)
                {
                    appLog = new EventLog
                    {
                        Source = source
                    };
                }
            }
            return;
        }

        /// <summary>
        /// Windows のイベントログへの書き込み(LocalService)
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="type">イベントログ種類</param>
        public static void OutputEventLog(string message, EventLogEntryType type, int id = -1)
        {
            if (OperatingSystem.IsWindows())
            {
                if (appLog != null)
                {
                    // The default -1 means no event ID was given, so the overload without an ID is
                    // used.
                    if (id == -1)
                    {
                        appLog.WriteEntry(message, type);
                    }
                    else
                    {
                        appLog.WriteEntry(message, type, id);
                    }
                }
            }
            return;
        }
    }

}
