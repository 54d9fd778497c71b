/*
 * Serves the log pages of a web UI and turns the stored logs into downloads. Partial-view actions
 * read UPS data, EBM, event, history and task logs, sort or filter some of them, and cut one page
 * out with makePage. makePage also puts the page count and the clamped page index into ViewData.
 * Export actions build a ZIP in memory that holds CSV files written with CsvHelper class maps and
 * the request's UI culture, localizing resource keys through _localizer along the way.
 * ModifyLogSetting checks new limits, saves them to the LogSettings row, pushes them into Logger,
 * restarts the affected sampling and records a history entry; database access is wrapped in each
 * context's static DbLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Models;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using PowerAttendant.Service.Logger;

namespace GARBEMEX.Controllers
{
    public class LoggerController : Controller
    {
        /// <summary>
        /// Injected application context. Only ModifyLogSetting reads and saves LogSettings through
        /// it; the export actions open their own MvcGARBEMEXContext instances.
        /// </summary>
        private readonly MvcGARBEMEXContext _context;
        /// <summary>
        /// Used only to pass the current HTTP context to PrivilegeController.GetLogin, which
        /// supplies the login name for ViewData and for the history entry.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;
        /// <summary>
        /// Resolves resource keys into the request's language for views, CSV cells and JSON
        /// messages. The keys are either Word values mapped through LocalizationDefine or raw
        /// stored strings.
        /// </summary>
        private readonly IStringLocalizer<LoggerController> _localizer;

        public LoggerController(MvcGARBEMEXContext context, IHttpContextAccessor accessor, IStringLocalizer<LoggerController> localizer)
        {
            _context = context;
            _accessor = accessor;
            _localizer = localizer;
        }

        [Authorize]
        public IActionResult Index()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View();
        }

        /// <summary>
        /// Replaces list with the slice for page index and writes PageTotal and PageIndex into
        /// ViewData. ref is required because GetRange returns a new list, and that new list must
        /// reach the caller. The index is clamped into 0..pageTotal-1, so an out-of-range request
        /// shows the first or last page instead of failing. A null or empty list is left as it is
        /// and reports 0 pages and index 0.
        /// </summary>
        private void makePage<T>(ref List<T> list, int index) // T只能為傳入參數及回傳值
        {
            if (list != null && list.Count() > 0)
            {
                if (index < 0)
                {
                    index = 0;
                }
                // index即是第幾頁
                int pageTotal = list.Count() / CommonDefine.PageMaxLine +
                    (list.Count() % CommonDefine.PageMaxLine == 0 ? 0 : 1);
                // The list is non-empty here, so pageTotal is at least 1 and the clamped index can
                // never become negative.
                if (index >= pageTotal)
                {
                    index = pageTotal - 1;
                }
                // 計算開始的行數
                int start = index * CommonDefine.PageMaxLine;
                ViewData["PageTotal"] = pageTotal;
                // count is the number of items left from start. With 45 items, a page size of 20
                // and index 2, count is 5, so the else branch takes items 40 to 44 instead of
                // asking GetRange for 20 items, which would throw.
                int count = list.Count() - start;
                if (count > CommonDefine.PageMaxLine)
                {
                    list = list.GetRange(start, CommonDefine.PageMaxLine);
                }
                else
                {
                    list = list.GetRange(start, count);
                }
                // The stored index is the clamped one, so the view sees the page actually shown
                // and not the requested value.
                ViewData["PageIndex"] = index;
            }
            else
            {
                ViewData["PageTotal"] = 0;
                ViewData["PageIndex"] = 0;
            }
        }

        [HttpPost]
        [Authorize]
        public IActionResult _UPSDataView(int index)
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            // Holding the shared static lock for the whole read keeps this query from running
            // alongside other code that locks EUPSDataLogContext.DbLock.
            lock (EUPSDataLogContext.DbLock)
            {
                using (EUPSDataLogContext dataLogContext = new EUPSDataLogContext())
                {
                    // ToList loads every row before sorting, so the newest-first ordering happens
                    // in memory on the full table.
                    List<DataLogger>? records = dataLogContext.UPSDataLogs.ToList().OrderByDescending(d => d.DateTime).ToList();
                    // An empty result is turned into null so that makePage takes its zero-page
                    // branch and the view receives a null model.
                    records = records.Count() > 0 ? records : null;
                    makePage(ref records, index);
                    return PartialView(records);
                }
            }
        }

        /// <summary>
        /// Works like _UPSDataView but keeps only rows whose SerialNumber equals serialNum. A
        /// missing serialNum is rejected before any lock is taken.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult _SubUPSDataView(int index, string? serialNum)
        {
            // 給工程師debug用
            if (serialNum == null)
            {
                return BadRequest();
            }
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            lock (EUPSDataLogContext.DbLock)
            {
                using (EUPSDataLogContext dataLogContext = new EUPSDataLogContext())
                {
                    List<DataLogger>? records = dataLogContext.UPSDataLogs.ToList().OrderByDescending(d => d.DateTime).Where(d => d.SerialNumber == serialNum).ToList();
                    records = records.Count() > 0 ? records : null;
                    makePage(ref records, index);
                    return PartialView(records);
                }
            }
        }

        [HttpPost]
        [Authorize]
        public IActionResult _EBMLogView(int index)
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            lock (EEBMLogContext.DbLock)
            {
                using (EEBMLogContext EBMLogContext = new EEBMLogContext())
                {
                    // EBM rows are sorted newest first by DateTime and paged the same way as the
                    // UPS data view.
                    List<PowerAttendant.Service.Logger.EBMLogger>? records = EBMLogContext.EBMLogs.ToList().OrderByDescending(d => d.DateTime).ToList();
                    records = records.Count() > 0 ? records : null;
                    makePage(ref records, index);
                    return PartialView(records);
                }
            }
        }

        /// <summary>
        /// Filters EBM rows on BVSerial; otherwise it follows the same steps as _SubUPSDataView.
        /// </summary>
        [Authorize]
        public IActionResult _SubEBMLogView(int index, string? serialNum)
        {
            // 給工程師debug用
            if (serialNum == null)
            {
                return BadRequest();
            }
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            lock (EEBMLogContext.DbLock)
            {
                using (EEBMLogContext EBMLogContext = new EEBMLogContext())
                {
                    List<PowerAttendant.Service.Logger.EBMLogger>? records = EBMLogContext.EBMLogs.ToList().OrderByDescending(d => d.DateTime).Where(d => d.BVSerial == serialNum).ToList();
                    records = records.Count() > 0 ? records : null;
                    makePage(ref records, index);
                    return PartialView(records);
                }
            }
        }

        [HttpPost]
        [Authorize]
        public IActionResult _EventView(int index)
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            // The list from Logger is paged in the order it is returned. Nothing is sorted or
            // swapped for null here, because makePage handles a null or empty list itself.
            List<EventLogger>? records = Logger.GetEventLogs();
            makePage(ref records, index);
            return PartialView(records);
        }

        [HttpPost]
        [Authorize]
        public IActionResult _HistoryView(int index)
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            List<HistoryLogger>? records = Logger.GetHistoryLogs();
            makePage(ref records, index);
            return PartialView(records);
        }

        /// <summary>
        /// Writes the whole history log as one CSV entry inside a ZIP held in a MemoryStream. The
        /// bytes are returned as a download named HistoryLog plus today's date in yyyyMMdd form. A
        /// null or empty log gives 400.
        /// </summary>
        [Authorize]
        public IActionResult ExportHistoryLogCSVFile()
        {
            var records = Logger.GetHistoryLogs();
            if (records is null)
            {
                return BadRequest();
            }

            else if (records.Count == 0)
            {
                return BadRequest();
            }
            string fileName = "HistoryLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip";

            // The UI culture chosen by request localization is passed to CsvConfiguration, so the
            // delimiter and the number and date formatting follow the user's language.
            var culture = Request.HttpContext.Features.Get<IRequestCultureFeature>().RequestCulture.UICulture;

            // 使用 MemoryStream 來暫存 ZIP 文件
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen is false, so disposing the archive also closes memoryStream. This
                // works because MemoryStream.ToArray still works on a closed stream, and the
                // archive must be disposed first so that its central directory is written.
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, false))
                {
                    string csvFileName = "HistoryLog.csv";
                    ZipArchiveEntry entry = zipArchive.CreateEntry(csvFileName);
                    using (var writer = new StreamWriter(entry.Open(), Encoding.UTF8))
                    {
                        try
                        {
                            // InjectionOptions.Escape makes CsvHelper escape fields that begin
                            // with formula characters such as = or +. leaveOpen false means
                            // disposing csv also closes the writer and the entry stream.
                            using (var csv = new CsvWriter(writer, new CsvConfiguration(culture) { InjectionOptions = InjectionOptions.Escape }, false))
                            {
                                // Two maps are registered because each output row is built from
                                // two objects. The header row is HistoryLoggerConvert's columns
                                // followed by HistoryData's columns, and a single NextRecord ends
                                // it.
                                csv.Context.RegisterClassMap(new HistoryLoggerConvertMap(_localizer));
                                csv.Context.RegisterClassMap(new HistoryDataMap(_localizer));
                                csv.WriteHeader<HistoryLoggerConvert>(); csv.WriteHeader<HistoryData>(); csv.NextRecord();
                                foreach (HistoryLogger record in records)
                                {
                                    // Category and Type are Word values that LocalizationDefine
                                    // turns into keys, which are then localized. The same
                                    // converted object is written at the start of every row that
                                    // belongs to this record.
                                    HistoryLoggerConvert historyLoggerConvert = new HistoryLoggerConvert()
                                    {
                                        DateTime = record.DateTime,
                                        Category = _localizer[LocalizationDefine[record.Category]],
                                        Type = _localizer[LocalizationDefine[record.Type]],
                                    };
                                    // A record without Datas still yields exactly one row. Its
                                    // Content goes into the DataName column, localized only when
                                    // IsContentWord is set, and Before and After are left blank.
                                    if (record.Datas == null)
                                    {
                                        csv.WriteRecord(historyLoggerConvert);
                                        HistoryData historyData = new HistoryData()
                                        {
                                            DataName = record.IsContentWord ? _localizer[record.Content!] : record.Content ?? string.Empty,
                                            Before = string.Empty,
                                            After = string.Empty
                                        };
                                        csv.WriteRecord(historyData);
                                        csv.NextRecord();
                                    }
                                    else
                                    {
                                        // Each data item becomes its own row, with the record's
                                        // date, category and type repeated in front of it. The
                                        // loop changes the HistoryData objects in place before
                                        // writing them.
                                        foreach (HistoryData data in record.Datas!)
                                        {
                                            data.DataName = DataNameConvert(data.DataName);
                                            // Only items flagged IsDataWord have Before and After
                                            // localized; plain numbers, such as those logged by
                                            // ModifyLogSetting, are written as stored. When both
                                            // IsArray and IsUnitGroup are set, IsArray wins.
                                            if (data.IsDataWord)
                                            {
                                                if (data.IsArray)
                                                {
                                                    data.Before = FontDealArray(data.Before ?? string.Empty);
                                                    data.After = FontDealArray(data.After ?? string.Empty);
                                                }
                                                else if (data.IsUnitGroup)
                                                {
                                                    data.Before = FontDealUnitGroup(data.Before ?? string.Empty);
                                                    data.After = FontDealUnitGroup(data.After ?? string.Empty);
                                                }
                                                else
                                                {
                                                    // Null or empty values are passed through untouched,
                                                    // since they have no resource key to look up.
                                                    data.Before = string.IsNullOrEmpty(data.Before) ? data.Before : _localizer[data.Before];
                                                    data.After = string.IsNullOrEmpty(data.After) ? data.After : _localizer[data.After];
                                                }
                                            }
                                            csv.WriteRecord(historyLoggerConvert);
                                            csv.WriteRecord(data);
                                            csv.NextRecord();
                                        }
                                    }
                                }
                                // Flush pushes the buffered text into the ZIP entry before the
                                // writers are disposed.
                                writer.Flush();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while writing the CSV ends the request with 400 after
                            // the message is printed to the console. The partly built archive is
                            // dropped together with the MemoryStream.
                            Console.WriteLine(ex.Message);
                            return BadRequest();
                        }
                    }
                }
                // 讀取 ZIP 文件
                return File(memoryStream.ToArray(), "application/octet-stream", fileName);
            }
        }

        /// <summary>
        /// Unlike the history export, the event records are first converted into a flat
        /// EventLoggerConvert list. That list is then written with a single WriteRecords call and
        /// one class map.
        /// </summary>
        [Authorize]
        public IActionResult ExportEventLogCSVFile()
        {
            var records = Logger.GetEventLogs();
            List<EventLoggerConvert> c = new List<EventLoggerConvert>();

            if (records is null)
            {
                return BadRequest();
            }
            else if (records.Count == 0)
            {
                return BadRequest();
            }

            foreach (var record in records)
            {
                // How EventMessage is built: an empty message yields null. Otherwise an exception
                // message is kept raw and any other message is localized. If Data is present, a
                // localized colon, a localized space and the raw Data are appended. For a message
                // key M and Data "42", the cell reads localized M, then the colon, a space, and
                // 42.
                c.Add(new EventLoggerConvert()
                {
                    DateTime = record.DateTime,
                    Level = _localizer[LocalizationDefine[record.Level]],
                    Category = (string.IsNullOrEmpty(record.Category) ? null : _localizer[record.Category]),
                    EventMessage = (string.IsNullOrEmpty(record.EventMessage) ? null : (record.IsExeptionMessage ? record.EventMessage : _localizer[record.EventMessage]) + (string.IsNullOrEmpty(record.Data) ? string.Empty : _localizer[LocalizationDefine[Word.Colon]] + _localizer[LocalizationDefine[Word.Space]] + record.Data)),
                });
            }

            string fileName = "EventLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip";

            var culture = Request.HttpContext.Features.Get<IRequestCultureFeature>().RequestCulture.UICulture;
            // 使用 MemoryStream 來暫存 ZIP 文件
            using (var memoryStream = new MemoryStream())
            {
                // 創建 ZIP 文件
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, false))
                {
                    string csvFileName = "EventLog.csv";
                    ZipArchiveEntry entry = zipArchive.CreateEntry(csvFileName);
                    using (var writer = new StreamWriter(entry.Open(), Encoding.UTF8))
                    {
                        try
                        {
                            using (var csv = new CsvWriter(writer, new CsvConfiguration(culture) { InjectionOptions = InjectionOptions.Escape }, false))
                            {
                                // WriteRecords writes a header row and then one row per converted
                                // event, using the columns that EventLoggerMap defines.
                                csv.Context.RegisterClassMap(new EventLoggerMap(_localizer));
                                csv.WriteRecords(c);
                                writer.Flush();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            return BadRequest();
                        }
                    }
                }
                // 讀取 ZIP 文件
                return File(memoryStream.ToArray(), "application/octet-stream", fileName);
            }
        }

        [HttpPost]
        [Authorize]
        public IActionResult _TaskView(int index)
        {
            // Task logs are paged in the order Logger returns them; the login is stored in
            // ViewData after paging.
            List<TaskLogger>? records = Logger.GetTaskLogs();
            makePage(ref records, index);
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return PartialView(records);
        }

        [HttpPost]
        [Authorize]
        public IActionResult _LogSetting(int index)
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            // The view model is the setting object held by Logger, not a fresh read of the
            // database row.
            return PartialView(Logger.GetSetting());
        }

        /// <summary>
        /// The key selects the file through Logger.GetScriptLogPath; filename only names the
        /// download. The file on disk is RSA ciphertext, which is decrypted block by block with the
        /// private key in Logger.TLPri and returned as text/plain.
        /// </summary>
        [Authorize]
        public IActionResult DownloadScriptLog(string key, string filename)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(filename))
            {
                return BadRequest();
            }


            string path = Logger.GetScriptLogPath(key);

            if (string.IsNullOrEmpty(path))
            {
                return BadRequest();
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(Logger.TLPri);
                byte[] cipher = System.IO.File.ReadAllBytes(path);
                var content = new List<byte>();
                // keySize is in bits, so dividing by 8 gives the modulus length in bytes, which is
                // the size of each RSA ciphertext block. A 2048-bit key would give 256-byte
                // blocks, read at offsets 0, 256, 512 and so on.
                int keySize = Logger.keySize / 8;
                for (int i = 0; i < cipher.Length; i += keySize)
                {
                    // Each block is decrypted with OAEP SHA-1 padding, which has to match how the
                    // blocks were encrypted. A short or altered block makes Decrypt throw a
                    // CryptographicException.
                    var deciphered = rsa.Decrypt(cipher.Skip(i).Take(keySize).ToArray(), RSAEncryptionPadding.OaepSHA1);
                    // The blocks are joined as bytes, since the writer splits the UTF-8 text
                    // into 211-byte chunks that a character may cross.
                    content.AddRange(deciphered);

                }
                return File(content.ToArray(), "text/plain", filename);
            }
        }

        /// <summary>
        /// Reports whether a script log can be offered for a key. It returns false for an empty key
        /// or when GetScriptLogPath yields no path. It does not open or read the file itself.
        /// </summary>
        public static bool CheckLogExist(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            string path = Logger.GetScriptLogPath(key);

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the log limits and intervals and answers with a CommonWebResult as JSON. result
        /// 0 means the settings were saved or nothing changed, and -1 means a database error. The
        /// work runs inside MvcGARBEMEXContext.DbLock, and each error path jumps to jumpout, so the
        /// lock is released and JSON is still returned.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult ModifyLogSetting
        (
            int eventNum,
            int historyNum,
            int taskNum,
            bool enableScriptLog,
            int upsDataWeek,
            int normalInterval,
            int onBatteryInterval,
            int ebmWeek,
            int ebmInterval
        )
        {
            // Every value must lie in its inclusive range: 100..10000 entries for each count
            // limit, 0..15 weeks of retention, 5..60 for the two UPS intervals and 30..60 for the
            // EBM interval. A single value outside its range rejects the whole request with 400,
            // and nothing is saved.
            if (
                eventNum < 100 || eventNum > 10000 ||
                historyNum < 100 || historyNum > 10000 ||
                taskNum < 100 || taskNum > 10000 ||
                upsDataWeek < 0 || upsDataWeek > 15 ||
                normalInterval < 5 || normalInterval > 60 ||
                onBatteryInterval < 5 || onBatteryInterval > 60 ||
                ebmWeek < 0 || ebmWeek > 15 ||
                ebmInterval < 30 || ebmInterval > 60
            )
            {
                return BadRequest();
            }
            CommonWebResult result = new CommonWebResult();
            lock (MvcGARBEMEXContext.DbLock)
            {
                LogSetting setting;
                try
                {
                    // The settings live in the row with Id 1. Single throws
                    // InvalidOperationException when that row is missing, and this is reported as
                    // a database error in the JSON result.
                    setting = _context.LogSettings.Single(ls => ls.Id == 1);
                }
                catch (InvalidOperationException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    goto jumpout;
                }
                // These flags decide the follow-up work: changed gates the save, and the three
                // interval flags gate restarting the matching sampling after the save succeeds.
                bool changed = false;
                bool isChangeNormalInterval = false;
                bool isChangeonBatteryInterval = false;
                bool isChangeEBM = false;
                // Collects one before/after entry per changed field for the history log. DataName
                // holds a LocalizationDefine key, which the history export later localizes through
                // DataNameConvert.
                List<HistoryData> list = new List<HistoryData>();

                if (setting.MaxEventNum != eventNum)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.MaxEventLogNum], Before = setting.MaxEventNum.ToString(), After = eventNum.ToString(), IsDataWord = false });
                    setting.MaxEventNum = eventNum;
                }
                if (setting.MaxHistoryNum != historyNum)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.MaxHistoryNum], Before = setting.MaxHistoryNum.ToString(), After = historyNum.ToString(), IsDataWord = false });
                    setting.MaxHistoryNum = historyNum;
                }
                if (setting.MaxTaskLogNum != taskNum)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.MaxTaskLogNum], Before = setting.MaxTaskLogNum.ToString(), After = taskNum.ToString(), IsDataWord = false });
                    setting.MaxTaskLogNum = taskNum;
                }
                if (setting.ScriptLogEnabled != enableScriptLog)
                {
                    changed = true;
                    // This is the only entry flagged IsDataWord, because its Before and After are
                    // Enable/Disable keys rather than numbers, so the export localizes them.
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.ScriptLogEnabled], Before = LocalizationDefine[setting.ScriptLogEnabled ? Word.Enable : Word.Disable], After = LocalizationDefine[enableScriptLog ? Word.Enable : Word.Disable], IsDataWord = true });
                    setting.ScriptLogEnabled = enableScriptLog;
                }
                if (setting.MaxDataWeeks != upsDataWeek)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.MaxUPSDataLogWeeks], Before = setting.MaxDataWeeks.ToString(), After = upsDataWeek.ToString(), IsDataWord = false });
                    setting.MaxDataWeeks = upsDataWeek;
                }
                if (setting.NormalInterval != normalInterval)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.NormalInterval], Before = setting.NormalInterval.ToString(), After = normalInterval.ToString(), IsDataWord = false });
                    setting.NormalInterval = normalInterval;
                    isChangeNormalInterval = true;
                }
                if (setting.OnBatteryInterval != onBatteryInterval)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.OnBatteryInterval], Before = setting.OnBatteryInterval.ToString(), After = onBatteryInterval.ToString(), IsDataWord = false });
                    setting.OnBatteryInterval = onBatteryInterval;
                    isChangeonBatteryInterval = true;
                }
                if (setting.EBMMaxDataWeeks != ebmWeek)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.MaxEBMLogWeeks], Before = setting.EBMMaxDataWeeks.ToString(), After = ebmWeek.ToString(), IsDataWord = false });
                    setting.EBMMaxDataWeeks = ebmWeek;
                }
                if (setting.EBMInterval != ebmInterval)
                {
                    changed = true;
                    list.Add(new HistoryData() { DataName = LocalizationDefine[Word.EBMLogInterval], Before = setting.EBMInterval.ToString(), After = ebmInterval.ToString(), IsDataWord = false });
                    setting.EBMInterval = ebmInterval;
                    isChangeEBM = true;
                }
                // With no differences the request succeeds with an informational message and skips
                // SaveChanges, the Logger update and the history entry.
                if (!changed)
                {
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    goto jumpout;
                }
                try
                {
                    // Logger.UpdateSetting and all later steps are reached only after SaveChanges
                    // succeeds.
                    _context.SaveChanges();
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = CommonDefine.MakeSentenceFor_IsUpdated<LoggerController>(Word.LogSetting, string.Empty, _localizer);
                    Logger.UpdateSetting(setting);
                    // A new normal interval is applied at once only when the UPS is not on
                    // battery, and a new on-battery interval only when it is. The argument to
                    // ChangeUPSDataStatus selects the on-battery mode (true) or the normal mode
                    // (false).
                    if (isChangeNormalInterval)
                    {
                        UPSInstance? upsInstance = UPSInstance.GetUPSInstance();
                        // 電池工作狀態會自己更新interval
                        if (upsInstance is not null && upsInstance.UPSPowerStatus != Word.BatteryOutput)
                        {
                            Logger.ChangeUPSDataStatus(false);
                        }
                    }
                    if (isChangeonBatteryInterval)
                    {
                        UPSInstance? upsInstance = UPSInstance.GetUPSInstance();
                        if (upsInstance is not null && upsInstance.UPSPowerStatus == Word.BatteryOutput)
                        {
                            Logger.ChangeUPSDataStatus(true);
                        }
                    }
                    // EBM sampling is stopped and started again so the new interval takes effect.
                    // Changing only the EBM retention weeks does not restart it.
                    if (isChangeEBM)
                    {
                        Logger.StopMonitorEBMData();
                        Logger.StartMonitorEBMData();
                    }
                    string? login = PrivilegeController.GetLogin(_accessor);
                    // The history entry stores Word keys and an empty Content; a missing login is
                    // recorded as an empty user name.
                    Logger.LoggingHistory
                    (
                        new HistoryLogger()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.LogSetting,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = list,
                            UserName = login is null ? string.Empty : login
                        }
                    );
                }
                catch (DbUpdateException ex)
                {
                    // A failed save yields result -1 with a database error message, and on Windows
                    // the exception text also goes to the Windows event log. Nothing after
                    // SaveChanges in the try block runs, so Logger keeps its old settings.
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(ex.Message, EventLogEntryType.Error);
                    }
                    goto jumpout;
                }
                jumpout:;
            }
            return Json(result);
        }

        /// <summary>
        /// Writes one CSV per calendar day into the ZIP, walking back one day at a time from today.
        /// Days with no rows produce no entry.
        /// </summary>
        [Authorize]
        public IActionResult ExportUPSDataCSVFile()
        {
            // 15 weeks (105 days) is the window used when the retention setting cannot be read.
            int days = 15 * 7;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        // Single without a filter requires exactly one LogSettings row; none or
                        // several throws, and the bare catch keeps the 105-day default. A
                        // MaxDataWeeks of 2 gives days = 14.
                        LogSetting setting = context.LogSettings.Single();
                        days = setting.MaxDataWeeks * 7;
                    }
                    catch
                    {
                        days = 15 * 7;
                    }
                }
            }
            List<DataLogger> records;
            lock (EUPSDataLogContext.DbLock)
            {
                using (EUPSDataLogContext dataLogContext = new EUPSDataLogContext())
                {
                    // The whole UPS data table is loaded, and the lock is released before any CSV
                    // work starts.
                    records = dataLogContext.UPSDataLogs.ToList();
                }
            }
            if (records.Count == 0)
            {
                return BadRequest();
            }

            var culture = Request.HttpContext.Features.Get<IRequestCultureFeature>().RequestCulture.UICulture;

            DateTime now = DateTime.Today;
            // now stays fixed while current moves back. Both are midnight dates, so now - current
            // is always a whole number of days.
            DateTime current = DateTime.Today;
            string fileName = "UPSDataLog" + current.ToString("yyyyMMdd") + ".zip";
            // 使用 MemoryStream 來暫存 ZIP 文件
            using (var memoryStream = new MemoryStream())
            {
                // 創建 ZIP 文件
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, false))
                {
                    // The stop test runs only on a day without rows, so the walk ends at the first
                    // empty day more than days days before today. With days = 14, an empty day 15
                    // days back ends the walk, while an empty day 10 days back is just skipped.
                    while (true)
                    {
                        // Matching on year, month and day ignores the time of day, so every row
                        // from that calendar date goes into the same file.
                        var subRecords = from dl in records where dl.DateTime.Year == current.Year && dl.DateTime.Month == current.Month && dl.DateTime.Day == current.Day select dl;
                        if (subRecords.Count() == 0)
                        {
                            if ((now - current).TotalDays > days)
                            {
                                break;
                            }
                            current = current.AddDays(-1);
                            continue;
                        }
                        List<DataLogger> cList = subRecords.ToList().OrderByDescending(d => d.DateTime).ToList();
                        // Each entry name carries its day in yyyy-MM-dd form, and its rows are
                        // written newest first.
                        string csvFileName = "UPSDataLog" + current.ToString("yyyy-MM-dd") + ".csv";
                        ZipArchiveEntry entry = zipArchive.CreateEntry(csvFileName);
                        using (var writer = new StreamWriter(entry.Open(), Encoding.UTF8))
                        {
                            using (var csv = new CsvWriter(writer, new CsvConfiguration(culture) { InjectionOptions = InjectionOptions.Escape }, false))
                            {
                                csv.Context.RegisterClassMap(new DataLoggerMap(_localizer));
                                csv.WriteRecords(cList);
                                writer.Flush();
                            }
                        }
                        current = current.AddDays(-1);
                    }
                }
                // 讀取 ZIP 文件
                return File(memoryStream.ToArray(), "application/octet-stream", fileName);
            }
        }

        /// <summary>
        /// Uses the same day-by-day ZIP layout as the UPS data export, applied to EBM rows and the
        /// EBMMaxDataWeeks retention.
        /// </summary>
        [Authorize]
        public IActionResult ExportEBMCSVFile()
        {
            int days = 15 * 7;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        LogSetting setting = context.LogSettings.Single();
                        // EBMMaxDataWeeks is nullable; a null value falls back to 15 weeks, the
                        // same as a failed read.
                        days = (setting.EBMMaxDataWeeks ?? 15) * 7;
                    }
                    catch
                    {
                        days = 15 * 7;
                    }
                }
            }
            List<PowerAttendant.Service.Logger.EBMLogger> records;
            lock (EEBMLogContext.DbLock)
            {
                using (EEBMLogContext EBMLogContext = new EEBMLogContext())
                {
                    records = EBMLogContext.EBMLogs.ToList();
                }
            }
            if (records.Count == 0)
            {
                return BadRequest();
            }

            var culture = Request.HttpContext.Features.Get<IRequestCultureFeature>().RequestCulture.UICulture;

            DateTime now = DateTime.Today;
            DateTime current = DateTime.Today;
            string fileName = "EBMLog" + current.ToString("yyyyMMdd") + ".zip";
            // 使用 MemoryStream 來暫存 ZIP 文件
            using (var memoryStream = new MemoryStream())
            {
                // 創建 ZIP 文件
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, false))
                {
                    while (true)
                    {
                        var subRecords = from dl in records where dl.DateTime.Year == current.Year && dl.DateTime.Month == current.Month && dl.DateTime.Day == current.Day select dl;
                        if (subRecords.Count() == 0)
                        {
                            if ((now - current).TotalDays > days)
                            {
                                break;
                            }
                            current = current.AddDays(-1);
                            continue;
                        }
                        List<PowerAttendant.Service.Logger.EBMLogger> cList = subRecords.ToList().OrderByDescending(d => d.DateTime).ToList();
                        // Names are replaced by their localized text on the loaded objects before
                        // writing, so the CSV gets the translated names.
                        foreach (PowerAttendant.Service.Logger.EBMLogger item in cList)
                        {
                            item.Name = _localizer[item.Name];
                        }
                        string csvFileName = "EBMLog" + current.ToString("yyyy-MM-dd") + ".csv";
                        ZipArchiveEntry entry = zipArchive.CreateEntry(csvFileName);
                        using (var writer = new StreamWriter(entry.Open(), Encoding.UTF8))
                        {
                            using (var csv = new CsvWriter(writer, new CsvConfiguration(culture) { InjectionOptions = InjectionOptions.Escape }, false))
                            {
                                csv.Context.RegisterClassMap(new EBMLoggerMap(_localizer));
                                csv.WriteRecords(cList);
                                writer.Flush();
                            }
                        }
                        current = current.AddDays(-1);
                    }
                }
                // 讀取 ZIP 文件
                return File(memoryStream.ToArray(), "application/octet-stream", fileName);
            }
        }

        /// <summary>
        /// Localizes a history data name. A null or empty name becomes an empty string without a
        /// lookup.
        /// </summary>
        private string DataNameConvert(string inputMsg)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(inputMsg))
            {
                result = _localizer[inputMsg];
            }
            return result;
        }

        /// <summary>
        /// Turns a '|'-separated list of resource keys into localized items joined by commas, so
        /// "a|b" becomes localized a, a comma, then localized b. Empty input gives an empty string.
        /// </summary>
        private string FontDealArray(string inputMsg)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(inputMsg))
            {
                string[] split = inputMsg.Split('|');
                string last = split.Last();
                foreach (string sp in split)
                {
                    LocalizedString localized = _localizer[sp];
                    if (sp != last)
                    {
                        result += localized + ",";
                    }
                    else
                    {
                        result += localized;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Localizes each '|'-separated piece and joins them with no separator, so "x|y" becomes
        /// localized x directly followed by localized y.
        /// </summary>
        private string FontDealUnitGroup(string inputMsg)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(inputMsg))
            {
                string[] split = inputMsg.Split('|');
                foreach (string sp in split)
                {
                    LocalizedString localized = _localizer[sp];
                    result += localized;
                }
            }
            return result;
        }
    }
}
