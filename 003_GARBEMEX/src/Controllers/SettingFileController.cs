/*
 * Backs up and restores the application's configuration as one AES-encrypted JSON file. Export
 * reads the settings tables under the shared database lock, gathers them into a FullSetting,
 * serializes it and encrypts the text with the key and IV of the first AesDatas row. Import
 * reverses this. Inside one transaction under the same lock, it deletes and re-adds most tables
 * from the file, merges the log, shutdown-option and Others rows into the stored ones, and keeps a
 * stored unnamed task and script when the file has none. After a successful commit it pushes the
 * new settings into the running role manager, hub, logger monitors, scheduler and mail manager.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using GARBEMEX.Models;
using Microsoft.AspNetCore.Authorization;
using GARBEMEX.Service;
using GARBEMEX.Models.SmartTaskData;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Security.Cryptography;
using GARBEMEX.Common;
using GARBEMEX.Service.Logger;
using Microsoft.AspNetCore.Http.Features;
using GARBEMEX.Models.ShutdownData;
using GARBEMEX.Hub.MessageHub;
using PowerAttendant.Models;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Every action here needs an authenticated user. Index only passes the login name to its view,
    /// while the export and import actions do the file work.
    /// </summary>
    public class SettingFileController : Controller
    {
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<SettingFileController> _localizer;
        private readonly IHttpContextAccessor _accessor;

        public SettingFileController(MvcGARBEMEXContext context, IStringLocalizer<SettingFileController> localizer, IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        [Authorize]
        public IActionResult Index()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View();
        }

        /// <summary>
        /// The download name offered for every export; import accepts any uploaded name.
        /// </summary>
        private static readonly string _fileName = "Config.conf";

        /// <summary>
        /// The file format in one object: export serializes it and import deserializes it, so
        /// renaming a property breaks files written before the rename. The two SMTP lists are
        /// nullable, and import treats a null list as absent, leaving those tables as they are.
        /// </summary>
        public class FullSetting
        {
            public List<SmartTaskData> SmartTaskDatas { get; set; }
            public List<Script> Scripts { get; set; }
            public List<ScriptInfo> ScriptInfos { get; set; }
            public List<Target> Targets { get; set; }
            public List<Trigger> Triggers { get; set; }
            public List<ScriptParameter> ScriptParameters { get; set; }
            public List<LogSetting> LogSettings { get; set; }
            public List<CooperationSetting> CooperationSettings { get; set; }
            public List<ShutdownParameter> ShutdownParameters { get; set; }
            public List<ShutdownOption> ShutdownOptions { get; set; }
            public List<Others> OtherSettings { get; set; }
            public List<Schedule> Schedules { get; set; }
            public List<SMTPData>? SMTPSettings { get; set; }
            public List<SMTPDataInfo>? SMTPReceivers { get; set; }
        }

        /// <summary>
        /// Builds the encrypted backup and returns it as a download, or BadRequest when no AES
        /// record exists or encryption throws.
        /// </summary>
        [Authorize]
        public IActionResult ExportSettingFile()
        {
            FullSetting Setting;
            string data;
            byte[]? cipherData = null;
            // The whole read and encryption runs under the lock that import also takes, so an
            // export never sees an import halfway through its removals and additions.
            lock (MvcGARBEMEXContext.DbLock)
            {
                Setting = new()
                {
                    SmartTaskDatas = _context.SmartTaskDatas.AsNoTracking().ToList(),
                    Scripts = _context.Scripts.AsNoTracking().ToList(),
                    ScriptInfos = _context.ScriptInfos.AsNoTracking().ToList(),
                    Targets = _context.Targets.AsNoTracking().ToList(),
                    Triggers = _context.Triggers.AsNoTracking().ToList(),
                    ScriptParameters = _context.ScriptParameters.ToList(),
                    LogSettings = _context.LogSettings.ToList(),
                    CooperationSettings = _context.CooperationSettings.ToList(),
                    ShutdownParameters = _context.ShutdownParameters.ToList(),
                    ShutdownOptions = _context.ShutdownOptions.ToList(),
                    Schedules = _context.Schedules.ToList(),
                    SMTPSettings = _context.SMTPDatas.AsNoTracking().ToList(),
                    SMTPReceivers = _context.SMTPDataInfos.AsNoTracking().ToList(),
                    OtherSettings = _context.OthersSetting.AsNoTracking().ToList()
                };
                // IgnoreCycles writes a back-reference between loaded entities as null instead of
                // failing the serialization.
                JsonSerializerOptions options = new()
                {
                    WriteIndented = true,
                    ReferenceHandler = ReferenceHandler.IgnoreCycles
                };
                data = JsonSerializer.Serialize(Setting, options);
                try
                {
                    // Only the first AES row is used, and import reads the same row, so a file can
                    // only be read back while that key and IV are unchanged.
                    var record = _context.AesDatas.FirstOrDefault();
                    if (record != null)
                    {
                        using (Aes currentAlg = Aes.Create())
                        {
                            ICryptoTransform? currentTran = currentAlg.CreateEncryptor(record.Key, record.Iv);
                            if (currentTran != null)
                            {
                                using (MemoryStream ms = new())
                                {
                                    using (CryptoStream cryStream = new(ms, currentTran, CryptoStreamMode.Write))
                                    {
                                        // Disposing the writer also closes the crypto stream,
                                        // which writes the final padded block into the memory
                                        // stream. MemoryStream.ToArray still returns the bytes
                                        // after the stream is closed, so it is taken only at this
                                        // point.
                                        using (StreamWriter sw = new(cryStream))
                                            sw.Write(data);
                                        cipherData = ms.ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Returning from inside the lock releases it; no partial data leaves the
                    // method.
                    return BadRequest();
                }
            }
            // Null here means no AES record was found, because every other failure has already
            // returned.
            if (cipherData == null)
                return BadRequest();
            return File(cipherData, "text/plain", _fileName);
        }

        [HttpPost]
        [Authorize]
        public IActionResult ImportSettingFile(IFormFile file)
        {
            // A missing or empty upload gets a plain BadRequest rather than the JSON result the
            // other failures return.
            if (file == null || file.Length <= 0)
                return BadRequest();

            // Every other outcome is reported through this object: result 0 for success and -1 for
            // failure, with a localized type and message.
            CommonWebResult result = new();
            using (MemoryStream mSteam = new())
            {
                RoleType roleType;
                LogSetting logSetting;
                try
                {
                    // The whole upload is buffered in memory before decryption.
                    file.CopyTo(mSteam);

                    // Stays empty when no AES record exists, and deserializing an empty string
                    // throws, so that case ends in the catch with the format error.
                    string plainData = string.Empty;
                    var record = _context.AesDatas.FirstOrDefault();
                    if (record != null)
                    {
                        using (Aes currentAlg = Aes.Create())
                        {
                            // Any exception thrown by decryption or by the parse below, such as
                            // one caused by a wrong key or a damaged file, is caught at the end
                            // and reported as a file format error.
                            ICryptoTransform? currentTran = currentAlg.CreateDecryptor(record.Key, record.Iv);
                            using (MemoryStream ms = new(mSteam.ToArray()))
                            {
                                using (CryptoStream cryStream = new(ms, currentTran, CryptoStreamMode.Read))
                                {
                                    using (StreamReader sr = new(cryStream))
                                        plainData = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                    FullSetting? Setting = JsonSerializer.Deserialize<FullSetting>(plainData);
                    // The JSON literal null deserializes to null, and it is reported as a missing
                    // file.
                    if (Setting == null)
                    {
                        result.result = -1;
                        result.type = _localizer[Localization.LocalizationDefine[Word.Error]];
                        result.message = CommonDefine.MakeSentenceFor_NotExist<SettingFileController>(Word.File, _localizer);
                        return Json(result);
                    }
                    // The file must carry log, cooperation and script parameter rows. A null list,
                    // rather than an empty one, throws here and ends in the catch.
                    if (Setting.LogSettings.Count() == 0 || Setting.CooperationSettings.Count() == 0 || Setting.ScriptParameters.Count == 0)
                    {
                        result.result = -1;
                        result.type = _localizer[Localization.LocalizationDefine[Word.Error]];
                        result.message = CommonDefine.MakeSentenceFor_NotExist<SettingFileController>(Word.File, _localizer);
                        return Json(result);
                    }
                    lock (MvcGARBEMEXContext.DbLock)
                    {
                        // The removals are saved before the additions, inside one transaction
                        // that is committed after the final save, or rolled back when disposed
                        // uncommitted.
                        using var transaction = _context.Database.BeginTransaction();
                        // The stored row's LastDay is kept, so importing a file does not move the
                        // local date of the last log rollover to the one in the file.
                        LogSetting? logSettingOrigin = _context.LogSettings.Where(l => l.Id == 1).FirstOrDefault();
                        DateTime lastDay = default;
                        bool needRevertDate = false;
                        if (logSettingOrigin != null)
                        {
                            lastDay = logSettingOrigin.LastDay;
                            needRevertDate = true;
                        }
                        // The stored task and script with an empty name are looked up before the
                        // removals. Their in-memory values stay readable after they are marked
                        // deleted, and they are re-added later when the file brings no
                        // counterpart.
                        SmartTaskData? smartTaskData = _context.SmartTaskDatas.Where(t =>
                        string.IsNullOrEmpty(t.Name)).FirstOrDefault();
                        Script? script = _context.Scripts.Where(s =>
                        string.IsNullOrEmpty(s.ScriptName)).FirstOrDefault();
                        // The lines of that script are also read now, while they can still be
                        // queried.
                        List<ScriptInfo> scriptInfos = script == null ? new() : _context.ScriptInfos.Where(i => i.ScriptId == script.ScriptId).ToList();
                        // Counterparts in the file decide whether the stored ones are carried
                        // over.
                        SmartTaskData? smartTaskData_d = Setting.SmartTaskDatas.Where(t =>
                        string.IsNullOrEmpty(t.Name)).FirstOrDefault();
                        Script? script_d = Setting.Scripts.Where(s =>
                        string.IsNullOrEmpty(s.ScriptName)).FirstOrDefault();
                        // LogSettings, ShutdownOptions and OthersSetting are not removed. Their
                        // stored rows are merged with the file further down.
                        _context.SmartTaskDatas.RemoveRange(_context.SmartTaskDatas);
                        _context.Scripts.RemoveRange(_context.Scripts);
                        _context.ScriptInfos.RemoveRange(_context.ScriptInfos);
                        _context.Targets.RemoveRange(_context.Targets);
                        _context.Triggers.RemoveRange(_context.Triggers);
                        _context.ScriptParameters.RemoveRange(_context.ScriptParameters);
                        _context.CooperationSettings.RemoveRange(_context.CooperationSettings);
                        // A file without shutdown parameters or SMTP lists leaves those tables as
                        // stored, because the removal below and the addition after the first save
                        // are both skipped.
                        if (Setting.ShutdownParameters != null)
                            _context.ShutdownParameters.RemoveRange(_context.ShutdownParameters);
                        _context.Schedules.RemoveRange(_context.Schedules);
                        if (Setting.SMTPSettings != null)
                        {
                            _context.SMTPDatas.RemoveRange(_context.SMTPDatas);
                        }
                        if (Setting.SMTPReceivers != null)
                        {
                            _context.SMTPDataInfos.RemoveRange(_context.SMTPDataInfos);
                        }
                        // Saved with the additions, a removal and an addition with one key would
                        // become an update, run after the removal of a row it still refers to.
                        _context.SaveChanges();
                        if (Setting.SMTPSettings != null)
                        {
                            _context.SMTPDatas.AddRange(Setting.SMTPSettings);
                        }
                        if (Setting.SMTPReceivers != null)
                        {
                            _context.SMTPDataInfos.AddRange(Setting.SMTPReceivers);
                        }
                        // Targets and triggers are taken from the file as they are, with their own
                        // ids.
                        _context.Targets.AddRange(Setting.Targets);
                        // The result is discarded. The call only throws, and so aborts the import,
                        // unless exactly one imported target has id 1.
                        Setting.Targets.Single(t => t.TargetId == 1);
                        _context.Triggers.AddRange(Setting.Triggers);

                        // The carried default task below runs the file's default script, if it
                        // brings one, and otherwise the carried one.
                        int addScreenSaverScriptId = script_d?.ScriptId ?? 0;
                        // Only a stored default script with no counterpart in the file is carried.
                        // When the file has its own, the id above already points to it, and when
                        // neither has one, the id stays 0.
                        if (script != null && script_d == null)
                        {
                            // The carried script takes the next free id after the file's. For
                            // example, file script ids 1, 2 and 5 give 6, and an empty list gives
                            // 1.
                            if (Setting.Scripts.Count > 0)
                                addScreenSaverScriptId = Setting.Scripts.Max(s => s.ScriptId) + 1;
                            else
                                addScreenSaverScriptId = 1;
                            // A new entity is built instead of re-adding the tracked one, which is
                            // marked deleted.
                            Setting.Scripts.Add(new Script
                            {
                                ScriptId = addScreenSaverScriptId,
                                Interactive = script.Interactive,
                                ScriptName = new(script.ScriptName),
                                EndPrompt = script.EndPrompt,
                            });
                            // Its lines come along, numbered on from the file's highest line id.
                            int addScriptInfoId = Setting.ScriptInfos.Count > 0 ? Setting.ScriptInfos.Max(i => i.ScriptInfoId) : 0;
                            // With a highest file line id of 10 and three stored lines, the copies
                            // get ids 11, 12 and 13.
                            foreach (ScriptInfo info in scriptInfos)
                            {
                                Setting.ScriptInfos.Add(new ScriptInfo
                                {
                                    ScriptInfoId = ++addScriptInfoId,
                                    Order = info.Order,
                                    Content = info.Content,
                                    Prompt = info.Prompt,
                                    ScriptId = addScreenSaverScriptId,
                                });
                            }
                        }
                        // The carried script and its lines are already in these lists, so they are
                        // added together with the file's own.
                        _context.Scripts.AddRange(Setting.Scripts);
                        _context.ScriptInfos.AddRange(Setting.ScriptInfos);
                        int addScreenSaverTaskId = 0;
                        // The stored default task is carried in the same way, with the next id
                        // after the file's highest task id, or 1.
                        if (smartTaskData != null && smartTaskData_d == null)
                        {
                            if (Setting.SmartTaskDatas.Count > 0)
                                addScreenSaverTaskId = Setting.SmartTaskDatas.Max(t => t.TaskId) + 1;
                            else
                                addScreenSaverTaskId = 1;
                            Setting.SmartTaskDatas.Add(new SmartTaskData
                            {
                                TaskId = addScreenSaverTaskId,
                                Name = smartTaskData.Name,
                                ScriptId = addScreenSaverScriptId,
                                TargetId = smartTaskData.TargetId,
                                TriggerId = smartTaskData.TriggerId,
                                UserId = smartTaskData.UserId,
                                StartDelay = smartTaskData.StartDelay,
                                Timeout = smartTaskData.Timeout,
                                WaitTime = smartTaskData.WaitTime,
                            });
                        }
                        _context.SmartTaskDatas.AddRange(Setting.SmartTaskDatas);
                        _context.ScriptParameters.AddRange(Setting.ScriptParameters);
                        // Throws, and aborts the import, unless the file has exactly one log
                        // setting with id 1. This object is never added to the context; the stored
                        // row is updated from it instead.
                        logSetting = Setting.LogSettings.Single(l => l.Id == 1);
                        if (needRevertDate)
                            logSetting.LastDay = lastDay;
                        // Passed by ref so the EBM values missing from the file are filled from
                        // the stored row. The completed object is what is handed to the logger
                        // after the commit.
                        logSettingMigration(in _context, ref logSetting);


                        // The role in the file's cooperation setting 1 is kept for re-initializing
                        // the role manager. Single throws if the file has none or several.
                        CooperationSetting cooperationSetting = Setting.CooperationSettings.Single(cs => cs.CooperationSettingId == 1);
                        roleType = cooperationSetting.RoleType;
                        _context.CooperationSettings.AddRange(Setting.CooperationSettings);
                        if (Setting.ShutdownParameters != null)
                            _context.ShutdownParameters.AddRange(Setting.ShutdownParameters);
                        // Merged into the stored row rather than replaced. A null list throws in
                        // the loop and ends in the catch.
                        shutdownOptionMigration(in _context, Setting.ShutdownOptions);
                        _context.Schedules.AddRange(Setting.Schedules);
                        // The stored Others row is tracked, so the change below is written by the
                        // next SaveChanges.
                        Others? othersSetting = _context.OthersSetting.FirstOrDefault();
                        Others? EBMIgnoreErrorSetting = Setting.OtherSettings.FirstOrDefault();
                        if (othersSetting != null && EBMIgnoreErrorSetting != null)
                        {
                            // ShowPopup is the only field taken from the imported Others settings.
                            // It is written to the stored row here, and to the running icon
                            // manager after the save.
                            othersSetting.ShowPopup = EBMIgnoreErrorSetting.ShowPopup;
                        }
                        // The additions above are only staged until this call, and the commit
                        // applies them together with the removals. An exception before the commit
                        // leaves the database untouched.
                        _context.SaveChanges();
                        transaction.Commit();
                        // The running icon manager is changed only after the commit, so a failed
                        // import leaves it as it was.
                        if (othersSetting != null && EBMIgnoreErrorSetting != null)
                        {
                            IconManager.GetInstance()._showPopup = othersSetting.ShowPopup;
                        }
                        // The success entry is written while still holding the lock, after the
                        // commit.
                        Logger.LoggingHistory(new()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.SettingFile,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            UserName = PrivilegeController.GetLogin(_accessor),
                        });
                    }

                    // Reaching this point means the transaction committed.
                    result.result = 0;
                    result.type = _localizer[Localization.LocalizationDefine[Word.Information]];
                    result.message = _localizer[Localization.LocalizationDefine[Word.SettingFileImportSuccess]];
                }
                catch (Exception)
                {
                    // Every failure in reading, parsing or saving ends here with one format error
                    // message. Leaving the using block without a commit rolls back any save
                    // already made.
                    result.result = -1;
                    result.type = _localizer[Localization.LocalizationDefine[Word.Error]];
                    result.message = _localizer[Localization.LocalizationDefine[Word.FileFormatError]];
                    Logger.LoggingHistory(new()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.SettingFile,
                        Content = Localization.LocalizationDefine[Word.FileFormatError],
                        IsContentWord = true,
                        Type = Word.Change,
                        UserName = PrivilegeController.GetLogin(_accessor),
                    });
                    // Returns before the refresh below, so the running components keep their old
                    // settings.
                    return Json(result);
                }

                // These refresh calls run outside the try, so an exception in them is not turned
                // into the JSON error result, although the data is already committed.
                CommonDefine.RoleManagerInstance.ReInitial(roleType);
                MessageHub.RoleChanged(roleType);
                Logger.UpdateSetting(logSetting);
                // UPS and EBM monitoring are stopped and started again so they pick up the updated
                // log setting.
                Logger.StopMonitorUPSData();
                Logger.StartMonitorUPSData();
                Logger.StopMonitorEBMData();
                Logger.StartMonitorEBMData();
                ScheduleManager.GetInstance().InitialSchedule();
                // The mail manager reloads its data with receivers included, because the file may
                // have replaced both SMTP tables.
                lock (MvcGARBEMEXContext.DbLock)
                {
                    SMTPManager.SMTPDatas = _context.SMTPDatas.Include(s => s.SMTPDataInfos).ToList();
                    SMTPManager.SendMailByStatusInitial();
                }
            }

            return Json(result);
        }
        /// <summary>
        /// Writes the imported log setting into the stored row with id 1 and completes the imported
        /// object from that row. Single throws when the stored row is missing, which aborts the
        /// import.
        /// </summary>
        private void logSettingMigration(in MvcGARBEMEXContext _context, ref LogSetting setting)
        {
            LogSetting? logSetting = _context.LogSettings.Single(l => l.Id == 1);
            // Each EBM field takes the file's value when present. Otherwise the stored value is
            // copied back into the imported object, so files without EBM fields keep the local EBM
            // settings.
            if (setting.EBMLastDay != null)
                logSetting.EBMLastDay = setting.EBMLastDay;
            else
                setting.EBMLastDay = logSetting.EBMLastDay;
            if (setting.EBMInterval != null)
                logSetting.EBMInterval = setting.EBMInterval;
            else
                setting.EBMInterval = logSetting.EBMInterval;
            if (setting.EBMMaxDataWeeks != null)
                logSetting.EBMMaxDataWeeks = setting.EBMMaxDataWeeks;
            else
                setting.EBMMaxDataWeeks = logSetting.EBMMaxDataWeeks;
            // The remaining fields are overwritten from the file unconditionally. LastDay already
            // holds the stored date when a stored row existed.
            logSetting.MaxEventNum = setting.MaxEventNum;
            logSetting.MaxTaskLogNum = setting.MaxTaskLogNum;
            logSetting.MaxHistoryNum = setting.MaxHistoryNum;
            logSetting.ScriptLogEnabled = setting.ScriptLogEnabled;
            logSetting.LastDay = setting.LastDay;
            logSetting.MaxDataWeeks = setting.MaxDataWeeks;
            logSetting.NormalInterval = setting.NormalInterval;
            logSetting.OnBatteryInterval = setting.OnBatteryInterval;
        }
        /// <summary>
        /// Applies each imported shutdown option to the stored row with id 1, whatever id the
        /// imported option has. With several options in the file, later ones overwrite the earlier
        /// ones' unconditional fields.
        /// </summary>
        private void shutdownOptionMigration(in MvcGARBEMEXContext _context, in List<ShutdownOption> settings)
        {
            foreach (ShutdownOption setting in settings) 
            {
                try
                {
                    // Throws when no stored row has id 1, and the catch then adds the imported
                    // option as a new row.
                    ShutdownOption? shutdownOption = _context.ShutdownOptions.Single(o => o.Id == 1);
                    // The EV fields are nullable: a null in the file keeps the stored value.
                    if (setting.EV1ConnectionError != null)
                        shutdownOption.EV1ConnectionError = setting.EV1ConnectionError;
                    if (setting.EV2ConnectionError != null)
                        shutdownOption.EV2ConnectionError = setting.EV2ConnectionError;
                    if (setting.EV3ConnectionError != null)
                        shutdownOption.EV3ConnectionError = setting.EV3ConnectionError;
                    if (setting.EV1EBMInternalError != null)
                        shutdownOption.EV1EBMInternalError = setting.EV1EBMInternalError;
                    if (setting.EV2EBMInternalError != null)
                        shutdownOption.EV2EBMInternalError = setting.EV2EBMInternalError;
                    if (setting.EV3EBMInternalError != null)
                        shutdownOption.EV3EBMInternalError = setting.EV3EBMInternalError;
                    if (setting.EV1EBMCellOverTemperature != null)
                        shutdownOption.EV1EBMCellOverTemperature = setting.EV1EBMCellOverTemperature;
                    if (setting.EV2EBMCellOverTemperature != null)
                        shutdownOption.EV2EBMCellOverTemperature = setting.EV2EBMCellOverTemperature;
                    if (setting.EV3EBMCellOverTemperature != null)
                        shutdownOption.EV3EBMCellOverTemperature = setting.EV3EBMCellOverTemperature;
                    if (setting.EV1EBMCellUnderTemperature != null)
                        shutdownOption.EV1EBMCellUnderTemperature = setting.EV1EBMCellUnderTemperature;
                    if (setting.EV2EBMCellUnderTemperature != null)
                        shutdownOption.EV2EBMCellUnderTemperature = setting.EV2EBMCellUnderTemperature;
                    if (setting.EV3EBMCellUnderTemperature != null)
                        shutdownOption.EV3EBMCellUnderTemperature = setting.EV3EBMCellUnderTemperature;
                    if (setting.EV1BatteryCellOverVoltage != null)
                        shutdownOption.EV1BatteryCellOverVoltage = setting.EV1BatteryCellOverVoltage;
                    if (setting.EV2BatteryCellOverVoltage != null)
                        shutdownOption.EV2BatteryCellOverVoltage = setting.EV2BatteryCellOverVoltage;
                    if (setting.EV3BatteryCellOverVoltage != null)
                        shutdownOption.EV3BatteryCellOverVoltage = setting.EV3BatteryCellOverVoltage;
                    if (setting.EV1BatteryCellUnderVoltage != null)
                        shutdownOption.EV1BatteryCellUnderVoltage = setting.EV1BatteryCellUnderVoltage;
                    if (setting.EV2BatteryCellUnderVoltage != null)
                        shutdownOption.EV2BatteryCellUnderVoltage = setting.EV2BatteryCellUnderVoltage;
                    if (setting.EV3BatteryCellUnderVoltage != null)
                        shutdownOption.EV3BatteryCellUnderVoltage = setting.EV3BatteryCellUnderVoltage;
                    if (setting.EV1EBMOverCurrent != null)
                        shutdownOption.EV1EBMOverCurrent = setting.EV1EBMOverCurrent;
                    if (setting.EV2EBMOverCurrent != null)
                        shutdownOption.EV2EBMOverCurrent = setting.EV2EBMOverCurrent;
                    if (setting.EV3EBMOverCurrent != null)
                        shutdownOption.EV3EBMOverCurrent = setting.EV3EBMOverCurrent;
                    if (setting.EV1HeatSinkOverTemperature != null)
                        shutdownOption.EV1HeatSinkOverTemperature = setting.EV1HeatSinkOverTemperature;
                    if (setting.EV2HeatSinkOverTemperature != null)
                        shutdownOption.EV2HeatSinkOverTemperature = setting.EV2HeatSinkOverTemperature;
                    if (setting.EV3HeatSinkOverTemperature != null)
                        shutdownOption.EV3HeatSinkOverTemperature = setting.EV3HeatSinkOverTemperature;
                    if (setting.EV1BatteryReplaceWarning != null)
                        shutdownOption.EV1BatteryReplaceWarning = setting.EV1BatteryReplaceWarning;
                    if (setting.EV2BatteryReplaceWarning != null)
                        shutdownOption.EV2BatteryReplaceWarning = setting.EV2BatteryReplaceWarning;
                    if (setting.EV3BatteryReplaceWarning != null)
                        shutdownOption.EV3BatteryReplaceWarning = setting.EV3BatteryReplaceWarning;
                    // The remaining fields are copied unconditionally, including their default
                    // values when the file omits them.
                    shutdownOption.BatteryLow = setting.BatteryLow;
                    shutdownOption.BatteryFault = setting.BatteryFault;
                    shutdownOption.BatteryDisconnect = setting.BatteryDisconnect;
                    shutdownOption.BatteryOverCharge = setting.BatteryOverCharge;
                    shutdownOption.BatteryUnderCharge = setting.BatteryUnderCharge;
                    shutdownOption.BatteryPacketMisconnection = setting.BatteryPacketMisconnection;
                    shutdownOption.UPSFaultDetect = setting.UPSFaultDetect;
                    shutdownOption.Overload = setting.Overload;
                    shutdownOption.OutputVoltageOver = setting.OutputVoltageOver;
                    shutdownOption.OutputVoltageLow = setting.OutputVoltageLow;
                    shutdownOption.DCBusVoltageAbnormal = setting.DCBusVoltageAbnormal;
                    shutdownOption.OutputShortAbnormal = setting.OutputShortAbnormal;
                    shutdownOption.OverTemperature = setting.OverTemperature;
                    shutdownOption.BMSOverCurrent = setting.BMSOverCurrent;
                    shutdownOption.BMSInternalError = setting.BMSInternalError;
                    shutdownOption.ChargerFail = setting.ChargerFail;
                    shutdownOption.BMSCellOverVoltage = setting.BMSCellOverVoltage;
                    shutdownOption.BMSCellUnderVoltage = setting.BMSCellUnderVoltage;
                    shutdownOption.TransformerAbnormal = setting.TransformerAbnormal;
                    shutdownOption.FanAbnormal = setting.FanAbnormal;
                    shutdownOption.BatteryReplaceWarning = setting.BatteryReplaceWarning;
                }
                catch
                {
                    // Adding it stages an insert that is written by the final SaveChanges of the
                    // import.
                    _context.Add(setting);
                }
            }
        }
    }
}
