/*
 * Holds the latest UPS readings as display strings behind one shared instance and a shared lock
 * object; each value starts as the localized Updating text until it is replaced.
 */
using System.Text.Json;

namespace PAS_console
{
    internal class UPSData
    {
        static private UPSData? _instance;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on later calls.
        /// </summary>
        static public UPSData GetInstance()
        {
            if (_instance == null)
                _instance = new UPSData();
            return _instance;
        }

        static public object _lock = new object();

        public string inputvoltage { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
        public string outputvoltage { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
        public string inputfrequency { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
        public string outputfrequency { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
        public string outputload { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
        // The server sends the battery reading as batteryLevel.
        [System.Text.Json.Serialization.JsonPropertyName("batteryLevel")]
        public string batteryvalue { get; set; } = CommonDefine.g_localizer[LocalizationDefine[Word.Updating]];
    }
}
