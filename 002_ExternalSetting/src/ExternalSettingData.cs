using System.Text.Json.Serialization;

namespace ExternalSetting
{
    /// <summary>
    /// Mirrors only the Kestrel:Endpoints:Http:Url path of appsettings.json; other sections are
    /// ignored during deserialization.
    /// </summary>
    public class AppSettingsString
    {
        public PAKestrelString Kestrel { get; set; }
    }

    public class PAKestrelString
    {
        public PAEndpointsString Endpoints { get; set; }
    }

    public class PAEndpointsString
    {
        public PAHttpString Http { get; set; }
    }

    public class PAHttpString
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// Property names are lowercase to match the service JSON, because System.Text.Json matches
    /// names case-sensitively by default.
    /// </summary>
    public class CommonWebResult
    {
        public int result { get; set; }
        public string message { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// One event's external program as the service sends and receives it; Event travels as the
    /// number of the service's Word, and Timeout is -1 for every event but Shutdown.
    /// </summary>
    public class ExternalSettingData
    {
        public enum Word
        {
            Shutdown = 339,
            BatteryLow = 457,
            OverTemperature = 469,
            BatteryReplaceWarning = 477,
            PowerRecovery = 10002,
            PowerFailure = 20003,
            ConnectionError = 40169,
            OverloadTimeout = 40194,
            OutputStepCondition = 40195
        }

        public Word Event { get; set; }
        public string? ProgramPath { get; set; }
        public int Timeout { get; set; }
    }
}
