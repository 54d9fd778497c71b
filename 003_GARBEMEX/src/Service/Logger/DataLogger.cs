/*
 * Defines one logged device reading and a CsvHelper class map that lays it out as localized CSV
 * columns. The reading holds a model, serial number, voltages, frequencies, load, battery values
 * and temperature, mostly as strings. The map sets both the column order and the header text, so
 * rows are written or read in a fixed layout.
 */
using System;
using System.Linq;
using CsvHelper.Configuration;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Service.Logger
{
    /// <summary>
    /// データログ用クラス
    /// </summary>
    public class DataLogger
    {
        /// <summary>
        /// ログID
        /// </summary>
        public int DataLoggerId { get; set; }
        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// 機種名
        /// </summary>
        public string? ModelName { get; set; }
        /// <summary>
        /// 入力電圧
        /// </summary>
        public string? InputVoltage { get; set; }
        /// <summary>
        /// 入力周波数
        /// </summary>
        public string? InputFrequency { get; set; }
        /// <summary>
        /// 出力電圧
        /// </summary>
        public string? OutputVoltage { get; set; }
        /// <summary>
        /// 出力周波数
        /// </summary>
        public string? OutputFrequency { get; set; }
        /// <summary>
        /// 出力負荷
        /// </summary>
        public string? OutputLoad { get; set; }
        /// <summary>
        /// バッテリ電圧
        /// </summary>
        public string? BatteryVoltage { get; set; }
        /// <summary>
        /// バッテリレベル
        /// </summary>
        public string? BatteryLevel { get; set; }
        /// <summary>
        /// 温度
        /// </summary>
        public string? Temperature { get; set; }
        /// <summary>
        /// シリアル番号
        /// </summary>
        public string? SerialNumber { get; set; }
    }
    /// <summary>
    /// データロガー用マップ
    /// </summary>
    public class DataLoggerMap : ClassMap<DataLogger>
    {
        /// <summary>
        /// Each header is found by looking up the Word's key in LocalizationDefine and then passing
        /// that key to the injected localizer. Header text therefore follows the localizer's
        /// culture.
        /// </summary>
        public DataLoggerMap(IStringLocalizer _localizer)
        {
            // Ignoring the ID keeps it out of the CSV, so it is neither written nor expected on
            // read.
            Map(d => d.DataLoggerId).Ignore();
            // Index fixes the column position independently of the order in which the properties
            // are declared. SerialNumber is column 2, BatteryVoltage (7) comes before OutputLoad
            // (8), and BatteryLevel is last at 10.
            Map(m => m.DateTime).Name(_localizer[LocalizationDefine[Word.DateTime]]).Index(0);
            Map(m => m.ModelName).Name(_localizer[LocalizationDefine[Word.Model]]).Index(1);
            Map(m => m.SerialNumber).Name(_localizer[LocalizationDefine[Word.SerialNumber]]).Index(2);
            Map(m => m.InputVoltage).Name(_localizer[LocalizationDefine[Word.InputVoltage]]).Index(3);
            Map(m => m.InputFrequency).Name(_localizer[LocalizationDefine[Word.InputFrequency]]).Index(4);
            Map(m => m.OutputVoltage).Name(_localizer[LocalizationDefine[Word.OutputVoltage]]).Index(5);
            Map(m => m.OutputFrequency).Name(_localizer[LocalizationDefine[Word.OutputFrequency]]).Index(6);
            Map(m => m.BatteryVoltage).Name(_localizer[LocalizationDefine[Word.BatteryVoltage]]).Index(7);
            Map(m => m.OutputLoad).Name(_localizer[LocalizationDefine[Word.OutputLoad]]).Index(8);
            // The Temperature property is headed with the InternalTemperature word, not a plain
            // temperature word.
            Map(m => m.Temperature).Name(_localizer[LocalizationDefine[Word.InternalTemperature]]).Index(9);
            Map(m => m.BatteryLevel).Name(_localizer[LocalizationDefine[Word.BatteryLevel]]).Index(10);
        }
    }
}
