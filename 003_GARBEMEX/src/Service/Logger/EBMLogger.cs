using CsvHelper.Configuration;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using PowerAttendant.Service.Logger;
using static GARBEMEX.Common.Localization;

namespace PowerAttendant.Service.Logger
{
    /// <summary>
    /// One extended battery (EBM) log row: the module's temperatures, under the serial of its UPS
    /// (BVSerial).
    /// </summary>
    public class EBMLogger
    {
        public int EBMLoggerId { get; set; }
        public DateTime DateTime { get; set; }
        public string? Name { get; set; }
        public string? SerialNumber { get; set; }
        public string? BatteryTemperature { get; set; }
        public string? HeatsinkTemperature { get; set; }
        public string? BVSerial { get; set; }
    }
}

namespace GARBEMEX.Service.Logger
{
    /// <summary>
    /// CSV map of the EBM log, with localized headers like DataLoggerMap.
    /// </summary>
    public class EBMLoggerMap : ClassMap<EBMLogger>
    {
        public EBMLoggerMap(IStringLocalizer<LoggerController> _localizer)
        {
            Map(d => d.EBMLoggerId).Ignore();
            Map(d => d.BVSerial).Ignore();
            Map(m => m.DateTime).Name(_localizer[LocalizationDefine[Word.DateTime]]).Index(0);
            Map(m => m.Name).Name(_localizer[LocalizationDefine[Word.ExtendedBatteryId]]).Index(1);
            Map(m => m.SerialNumber).Name(_localizer[LocalizationDefine[Word.SerialNumber]]).Index(2);
            Map(m => m.BatteryTemperature).Name(_localizer[LocalizationDefine[Word.MaxBatteryTemperature]]).Index(3);
            Map(m => m.HeatsinkTemperature).Name(_localizer[LocalizationDefine[Word.HeatSinkTemperature]]).Index(4);
        }
    }
}
