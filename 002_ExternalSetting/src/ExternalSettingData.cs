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
}
