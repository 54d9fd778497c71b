using CsvHelper.Configuration;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Service.Logger
{
    /// <summary>
    /// イベントログ用クラス
    /// </summary>
    public class EventLogger
    {
        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// イベント番号
        /// </summary>
        public Word EventNum { get; set; }
        /// <summary>
        /// イベントレベル
        /// </summary>
        public Word Level { get; set; }
        /// <summary>
        /// カテゴリー
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// イベントログ
        /// </summary>
        public string EventMessage { get; set; }
        /// <summary>
        /// データ
        /// </summary>
        public string? Data { get; set; }
        /// <summary>
        /// 例外メッセージの場合true
        /// </summary>
        public bool IsExeptionMessage { get; set; }
    }

    /// <summary>
    /// イベントログ用クラス
    /// </summary>
    public class EventLoggerConvert
    {
        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// イベントレベル
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// カテゴリー
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// イベントログ
        /// </summary>
        public string EventMessage { get; set; }
    }

    /// <summary>
    /// イベントロガー用マップ
    /// </summary>
    public class EventLoggerMap : ClassMap<EventLoggerConvert>
    {
        /// <summary>
        /// Maps the display form of an event, whose level is already text, rather than EventLogger
        /// with its Word values.
        /// </summary>
        public EventLoggerMap(IStringLocalizer<LoggerController> _localizer)
        {
            // The "G" format writes the date and time in the current culture's general pattern, so
            // the CSV text follows the active culture.
            Map(d => d.DateTime).TypeConverterOption.Format("G").Name(_localizer[LocalizationDefine[Word.DateTime]]).Index(0);
            Map(m => m.Level).Name(_localizer[LocalizationDefine[Word.Level]]).Index(1);
            Map(m => m.Category).Name(_localizer[LocalizationDefine[Word.Category]]).Index(2);
            Map(m => m.EventMessage).Name(_localizer[LocalizationDefine[Word.EventLog]]).Index(3);
        }
    }
}
