/*
 * Wraps the native Common library for operating-system work: the shutdown privilege, child
 * processes with write and read helpers, the service start and stop loop, and shutdown or
 * hibernation. OsTerminal shows a message on the icon, logs the event and then calls the native
 * shutdown or hibernate routine. OS events arrive as integers through the rcv delegate and are
 * dispatched by ListenOSEvent. IsUbuntuOrDebian reads the distribution name from the os-release
 * file.
 */
using GARBEMEX.Common;
using GARBEMEX.Models;
using System.Diagnostics;
using System.Runtime.InteropServices;
using GARBEMEX.Service.Logger;

namespace GARBEMEX.Service
{
    public static class OSManager
    {
        [DllImport("Common", EntryPoint = "SetPrivilege")]
        public static extern int SetShutdownPrivilege(int privilege);

        [DllImport("Common", EntryPoint = "CreateChildProcess", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int CreateChildProcess(string user, string pass, ref IntPtr process, ref IntPtr write);

        [DllImport("Common", EntryPoint = "WriteProcess", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int WriteProcess(IntPtr writeHandle, byte[] buf, int size);

        [DllImport("Common", EntryPoint = "ReadThread", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ReadThread(IntPtr process, ReceiveProcess rp);

        [DllImport("Common", EntryPoint = "DestoryProcess")]
        public static extern void DestoryProcess(IntPtr hProcess, IntPtr write);

        /// <summary>
        /// Values 0 to 2 match the integers ListenOSEvent receives, so their order must stay fixed.
        /// </summary>
        private enum OSEvent
        {
            TimeChanged = 0,
            HibernateResume,
            ResumeSuspend
        }

        [DllImport("Common", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PAServiceStart(PAserviceCallback init, PAserviceRunCallback run,
            PAserviceRunCallback stop, ReceiveOSEvent rcv);

        [DllImport("Common", EntryPoint = "OSShutdown")]
        private static extern int OSShutdown();

        [DllImport("Common", EntryPoint = "HibernateSupport")]
        public static extern int HibernateSupport();

        [DllImport("Common", EntryPoint = "OSHibernate")]
        private static extern int OSHibernate();

        [DllImport("Common", CallingConvention = CallingConvention.Cdecl)]
        public static extern void PAServiceStop();

        /// <summary>
        /// Returns the native routine's result unchanged: true shuts down and false hibernates, and
        /// only the shutdown path also writes to the Windows event log when running on Windows.
        /// </summary>
        public static int OsTerminal(bool shutdown)
        {
            IconManager iconManager = IconManager.GetInstance();
            var message = (string)CommonDefine.Localizer[Localization.LocalizationDefine[Word.OSShutdowning]];
            // The icon first shows the localized shutting-down text with the time hidden, before
            // logging and the native call.
            iconManager.SendIconEvent(IconManager.IconEvent.DisplayText, message);
            iconManager.SendIconEvent(IconManager.IconEvent.HideTime);
            if (shutdown)
            {
                Logger.Logger.LoggingEvent(new EventLogger()
                {
                    DateTime = DateTime.Now,
                    Category = Localization.LocalizationDefine[Word.Shutdown],
                    EventMessage = Localization.LocalizationDefine[Word.OSShutdownIsStarted],
                    EventNum = Word.OSShutdownIsStarted,
                    Level = Word.Warning,
                });
                if (OperatingSystem.IsWindows())
                {
                    ApplicationLogger.OutputEventLog((string)CommonDefine.Localizer[Localization.LocalizationDefine[Word.OSShutdownIsStarted]],
                        EventLogEntryType.Warning, (int)Word.OSShutdownIsStarted);
                }
                return OSShutdown();
            }
            Logger.Logger.LoggingEvent(new EventLogger()
            {
                DateTime = DateTime.Now,
                Category = Localization.LocalizationDefine[Word.Shutdown],
                EventMessage = Localization.LocalizationDefine[Word.OSHibernationIsStarted],
                EventNum = Word.OSHibernationIsStarted,
                Level = Word.Warning,
            });
            return OSHibernate();
        }


        /// <summary>
        /// Kept in a static readonly field so the delegate stays reachable, and is never collected,
        /// for as long as native code may hold it.
        /// </summary>
        public static readonly ReceiveOSEvent rcv = new ReceiveOSEvent(ListenOSEvent);
        public static void ListenOSEvent(int num)
        {
            // Only HibernateResume acts, passing the resume on to the role manager; TimeChanged,
            // ResumeSuspend and unknown numbers do nothing.
            switch ((OSEvent)num)
            {
                case OSEvent.TimeChanged:
                    break;
                case OSEvent.HibernateResume:
                    CommonDefine.RoleManagerInstance.ResumeFromHibernate();
                    break;
                case OSEvent.ResumeSuspend:
                    break;
            }
        }

        /// <summary>
        /// An int count followed by a 1024-byte array marshaled inline rather than by pointer.
        /// </summary>
        public struct ProcessData
        {
            public int count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] buf;
        };
        
        /// <summary>
        /// Throws if /etc/os-release cannot be opened; a file with no NAME line leaves the name
        /// empty and gives false.
        /// </summary>
        public static bool IsUbuntuOrDebian()
        {
            string osName = string.Empty;
            string osReleasePath = "/etc/os-release";
            using (FileStream fileStream = new(osReleasePath, FileMode.Open))
            {
                using StreamReader reader = new(fileStream);
                string? line;

                while ((line = reader.ReadLine()) != null)
                {
                    // Each NAME line overwrites the previous one, so the last one wins;
                    // PRETTY_NAME lines don't start with NAME and are skipped.
                    if (line.StartsWith("NAME"))
                    {
                        var parts = line.Split('"');
                        // NAME="Ubuntu" splits on quotes into NAME=, Ubuntu and an empty part,
                        // giving Ubuntu; an unquoted NAME=Debian has one part, so the text after =
                        // is used.
                        osName = parts.Length > 1 ? parts[1] : line.Substring(line.IndexOf('=') + 1);
                    }
                }
            }

            // Case-insensitive substring match, so longer names such as Debian GNU/Linux also
            // count.
            return osName.IndexOf("ubuntu", StringComparison.OrdinalIgnoreCase) >= 0
                || osName.IndexOf("debian", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
