using GARBEMEX.Common;

namespace PowerAttendant.Models
{
    /// <summary>
    /// The external program run on one UPS event; one row per event.
    /// </summary>
    public class ExternalSetting
    {
        public int ExternalSettingId { get; set; }
        public Word Event { get; set; }
        public string? ProgramPath { get; set; }
        public int Timeout { get; set; }
    }
}
