using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using GARBEMEX;
using GARBEMEX.Service;
using GARBEMEX.UpsDataFactory;

namespace PowerAttendant.Models
{
    /// <summary>
    /// UPS redundancy setting (single row with key 1), and the process-wide state of the running
    /// redundancy: the statics, in the same index order as GlobalSerials.
    /// </summary>
    public class UPSRedundant
    {
        public int UPSRedundantId { get; set; }
        public bool enabled { get; set; }
        public bool started { get; set; }
        public int TotalCount { get; set; }
        public int Threshold { get; set; }
        public string ModelName { get; set; } = string.Empty;
        public string ActiveUPSSerial { get; set; } = string.Empty;

        /// <summary>
        /// Not mapped: stored comma-separated in SerialsStr.
        /// </summary>
        [NotMapped]
        public List<string> Serials
        {
            get => string.IsNullOrEmpty(SerialsStr) ? new List<string>() : SerialsStr.Split(",").ToList();
            set => SerialsStr = value == null ? string.Empty : string.Join(",", value);
        }

        /// <summary>
        /// Not mapped: stored comma-separated in COMsStr; an entry is "USB" or a port name.
        /// </summary>
        [NotMapped]
        public List<string> COMs
        {
            get => string.IsNullOrEmpty(COMsStr) ? new List<string>() : COMsStr.Split(",").ToList();
            set => COMsStr = value == null ? string.Empty : string.Join(",", value);
        }

        [JsonIgnore]
        public string? SerialsStr { get; set; }
        [JsonIgnore]
        public string? COMsStr { get; set; }

        public static bool IsRedundancy { get; set; }
        public static bool IsRedundancyStarted { get; set; }
        public static List<string> GlobalSerials { get; set; } = new();
        public static List<string> GlobalCOMs { get; set; } = new();
        public static List<UPSInstance?> Instances { get; set; } = new();
        public static List<string> ShutdownedSerials { get; set; } = new();
        public static List<string> TimeoutSerials { get; set; } = new();
        public static string MainUPSSerial { get; set; } = string.Empty;
        public static string GlobalModelName { get; set; } = string.Empty;
        public static int GlobalThreshold { get; set; }

        /// <summary>
        /// Starts the units of the redundancy: USB units arrive through the library's Connected
        /// event, each COM unit is opened here and its events started.
        /// </summary>
        public static void InitialRedundancy()
        {
            Instances = GlobalSerials.Select(s => (UPSInstance?)null).ToList();
            ShutdownedSerials.Clear();
            TimeoutSerials.Clear();
            RoleManager.UPSLibInitial(false);
            foreach (string com in GlobalCOMs.Where(c => c != "USB").Distinct())
            {
                if (OmronUPSApi.OpenCOM(com, out IntPtr handle) != 0)
                {
                    continue;
                }
                if (OmronUPSApi.GetSerialNumber(handle, out string serial) == 0 && GlobalSerials.Contains(serial)
                    && UPSInstance.NewUPSInstanceForRedundant(handle, "COM", serial, com))
                {
                    // A unit whose events can't start is deleted, as the COM connection page does.
                    if (OmronUPSApi.StartEventThreadForCOM(handle) != 0)
                    {
                        UPSInstance.DeleteUPSInstanceForRedundant(handle);
                    }
                }
                else
                {
                    OmronUPSApi.CloseCOM(handle);
                }
            }
        }

        /// <summary>
        /// Undoes InitialRedundancy: every unit is deleted, the COM ports closed and the library
        /// finished.
        /// </summary>
        public static void FinishRedundancy()
        {
            foreach (UPSInstance? instance in Instances.ToList())
            {
                if (instance != null)
                {
                    UPSInstance.DeleteUPSInstanceForRedundant(instance._UPSHandle);
                }
            }
            RoleManager.UPSLibFinish(false);
            Instances = GlobalSerials.Select(s => (UPSInstance?)null).ToList();
            ShutdownedSerials.Clear();
            TimeoutSerials.Clear();
            UPSInstance.FullConnection = false;
        }
    }
}
