/*
 * Models an operation-history entry: a timestamp, a category and a type held as Word IDs, the
 * acting user, and a list of changed items with before and after values. Flattened classes with
 * CsvHelper maps turn these into localized CSV. HistoryLoggerConvert carries the entry header with
 * category and type as strings, while HistoryData rows go through their own map.
 */
using CsvHelper.Configuration;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using System.Text.Encodings.Web;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Service.Logger
{
    /// <summary>
    /// 詳細履歴用データ
    /// </summary>
    public class HistoryData
    {
        /// <summary>
        /// データ名
        /// </summary>
        public string? DataName { get; set; }
        /// <summary>
        /// 配列データ
        /// </summary>
        public bool IsArray { get; set; }
        /// <summary>
        /// ユニットグループ設定
        /// </summary>
        public bool IsUnitGroup { get; set; }
        /// <summary>
        /// 変更前
        /// </summary>
        public string? Before { get; set; }
        /// <summary>
        /// 変更後
        /// </summary>
        public string? After { get; set; }
        /// <summary>
        /// 単語IDフラグ
        /// </summary>
        public bool IsDataWord { get; set; }
    }

    /// <summary>
    /// 履歴ログ用クラス
    /// </summary>
    public class HistoryLogger
    {
        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTime  DateTime { get; set; }
        /// <summary>
        /// カテゴリー
        /// </summary>
        public Word Category { get; set; }
        /// <summary>
        /// 操作
        /// </summary>
        public string? Content { get; set; }
        /// <summary>
        /// Contentが単語IDのとき真
        /// </summary>
        public bool IsContentWord { get; set; }
        /// <summary>
        /// タイプ
        /// </summary>
        public Word Type { get; set; }
        /// <summary>
        /// 操作ユーザー
        /// </summary>
        public string? UserName { get; set; }
        /// <summary>
        /// 変更データ
        /// </summary>
        public List<HistoryData>? Datas { get; set; }
    }

    /// <summary>
    /// 履歴ログ変換用クラス
    /// </summary>
    public class HistoryLoggerConvert
    {
        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// カテゴリー
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// タイプ
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// Writes the three header columns of a history entry: date and time, category and type.
    /// </summary>
    public class HistoryLoggerConvertMap : ClassMap<HistoryLoggerConvert>
    {
        public HistoryLoggerConvertMap(IStringLocalizer<LoggerController> _localizer)
        {
            Map(d => d.DateTime).Name(_localizer[LocalizationDefine[Word.DateTime]]).Index(0);
            Map(m => m.Category).Name(_localizer[LocalizationDefine[Word.Category]]).Index(1);
            // The Type property is headed with the Action word.
            Map(m => m.Type).Name(_localizer[LocalizationDefine[Word.Action]]).Index(2);
        }
    }

    /// <summary>
    /// Only DataName, Before and After become CSV columns. The three flags are mapped but ignored.
    /// </summary>
    public class HistoryDataMap : ClassMap<HistoryData>
    {
        public HistoryDataMap(IStringLocalizer<LoggerController> _localizer)
        {
            Map(d => d.DataName).Name(_localizer[LocalizationDefine[Word.Item]]).Index(0);
            // Ignored members are neither written nor read by CsvHelper, so their literal,
            // unlocalized names never appear. The visible columns keep indices 0, 3 and 4.
            Map(m => m.IsArray).Name("IsArray").Index(1).Ignore();
            Map(m => m.IsUnitGroup).Name("IsUnitGroup").Index(2).Ignore();
            Map(m => m.Before).Name(_localizer[LocalizationDefine[Word.BeforeChange]]).Index(3);
            Map(m => m.After).Name(_localizer[LocalizationDefine[Word.AfterChange]]).Index(4);
            Map(m => m.IsDataWord).Name("IsDataWord").Index(5).Ignore();

        }
    }
}
