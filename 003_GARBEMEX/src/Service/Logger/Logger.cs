/*
 * Keeps three logs (events, history, tasks) as JSON lists, RSA-encrypted in files under a Logs
 * folder, and runs two timers that record UPS readings and extended-battery readings into database
 * tables. Each log write reads and decrypts the whole file, puts the new entry first, trims the
 * list to the configured maximum and re-encrypts the file, all under that log's own lock. A file
 * that cannot be read back is moved to a backup name, and a tamper warning is recorded. The timer
 * handlers read the settings row, prune old rows once a day, then log each active UPS.
 * InitialLogger must run before the start and logging methods, since they read the LogSetting it
 * stores.
 */
using System.Diagnostics;
using System.Text.Json;
using GARBEMEX.Common;
using GARBEMEX.UpsDataFactory;
using GARBEMEX.Models;
using System.Security.Cryptography;
using PowerAttendant.Models;
using PowerAttendant.Service.Logger;
using Microsoft.EntityFrameworkCore;
using System.Timers;

namespace GARBEMEX.Service.Logger
{

    public static class Logger
    {
        /// <summary>
        /// All log files sit in a Logs folder under the application base directory; task script
        /// logs go in its ScriptLogs subfolder.
        /// </summary>
        private static readonly string _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
        private static readonly string _scriptPath = Path.Combine(_path, "ScriptLogs");
        /// <summary>
        /// File names carry no extension; each log has a paired _bak name that takes over a file
        /// which could not be read back.
        /// </summary>
        internal static readonly string EventFileName = "EventLog";
        private static readonly string EventBackupFileName = "EventLog_bak";
        internal static readonly string HistoryFileName = "HistoryLog";
        private static readonly string HistoryBackupFileName = "HistoryLog_bak";
        internal static readonly string TaskFileName = "TaskLog";
        private static readonly string TaskBackupFileName = "TaskLog_bak";

        private static object _logSettingLock = new object();
        /// <summary>
        /// RSA keys as XML strings, one pair per log: the Pub key encrypts on every write and the
        /// Pri key decrypts on every read.
        /// </summary>
        internal static string ELPri;
        internal static string ELPub;

        internal static string HLPri;
        internal static string HLPub;

        internal static string TLPri;
        internal static string TLPub;
        /// <summary>
        /// readFile derives its ciphertext block size from this value: 2048 / 8 = 256 bytes.
        /// </summary>
        internal static readonly int keySize = 2048; //RSA encryption 加解密KEY长度
        private static LogSetting _logSetting;
        /// <summary>
        /// One lock per log file; every read and rewrite of that file happens inside it, so a
        /// reader never sees another thread's half-written file.
        /// </summary>
        private static object _eventLock = new object();
        private static object _historyLock = new object();
        private static object _taskLock = new object();

        /// <summary>
        /// _dataLock guards _MonitorStart and the UPS data timer's interval and state; _ebmLock
        /// does the same for the extended-battery timer and its flag.
        /// </summary>
        private static object _dataLock = new object();
        private static object _ebmLock = new object();
        private static bool _MonitorStart = false;
        private static bool _EBMMonitorStart = false;
        /// <summary>
        /// AutoReset keeps each timer firing at its interval until Stop; the Elapsed handlers below
        /// are attached in InitialLogger.
        /// </summary>
        private static System.Timers.Timer _monitorTimer = new System.Timers.Timer() { AutoReset = true };
        private static System.Timers.Timer _EBMMonitorTimer = new System.Timers.Timer() { AutoReset = true };
        private static System.Timers.ElapsedEventHandler _monitorFunc = new System.Timers.ElapsedEventHandler(UPSMonitor);
        private static System.Timers.ElapsedEventHandler _EBMMonitorFunc = new System.Timers.ElapsedEventHandler(EBMMonitor);
        /// <summary>
        /// Recreates the Logs and ScriptLogs folders if they are missing. It is called at the start
        /// of each timer tick and each genericLogging call, so logging still works after the
        /// folders are deleted at runtime.
        /// </summary>
        private static void checkFolderExist()
        {
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
            if (!Directory.Exists(_scriptPath))
            {
                Directory.CreateDirectory(_scriptPath);
            }
        }
        /// <summary>
        /// Must run before the start and logging methods, which read _logSetting without checking
        /// it for null.
        /// </summary>
        public static void InitialLogger(LogSetting logSetting)
        {
            checkFolderExist();
            _logSetting = logSetting;

            _monitorTimer.Elapsed += _monitorFunc;
            _EBMMonitorTimer.Elapsed += _EBMMonitorFunc;
        }
        /// <summary>
        /// Writes one data row for a UPS and, when oldDay is set, first marks stale rows for
        /// removal; the single SaveChanges below saves the removal and the add together. Nothing is
        /// pruned or written if the battery level read returns non-zero.
        /// </summary>
        private static void makeDataLog(UPSInstance upsInstance, DateTime now, DateTime? oldDay, int maxWeek)
        {
            int value = 0;
            string sn;
            OmronUPSApi.GetSerialNumber(upsInstance._UPSHandle, out sn);
            if (OmronUPSApi.GetCurrentBatteryLevel(upsInstance._UPSHandle, out value) == 0)
            {
                // Values come from the cached UPSInstance properties, except the battery level,
                // which was read live above; an empty serial number is stored as null.
                var log = new DataLogger { DateTime = now, ModelName = upsInstance.UpsModel, InputVoltage = upsInstance.InputVoltage, InputFrequency = upsInstance.InputFrequency, OutputVoltage = upsInstance.OutputVoltage, OutputFrequency = upsInstance.OutputFrequency, OutputLoad = upsInstance.OutputLoad, BatteryLevel = value.ToString(), Temperature = upsInstance.InternalTemperature, BatteryVoltage = upsInstance.BatteryVoltage, SerialNumber = string.IsNullOrEmpty(sn) ? null : sn };
                // Replaces the load text with its unsigned integer form when it converts; on
                // failure the value set in the initializer stays.
                try
                {
                    log.OutputLoad = Convert.ToUInt32(upsInstance.OutputLoad).ToString();
                }
                catch { }

                // The shared context lock keeps writers that use it, such as several UPS instances
                // in one tick, from touching the data database at once.
                lock (EUPSDataLogContext.DbLock)
                {
                    using (var context = new EUPSDataLogContext())
                    {
                        if (oldDay != null)
                        {
                            TimeSpan min = new TimeSpan(0);
                            // Keeps rows dated from today back to maxWeek weeks. For example,
                            // maxWeek 15 gives 105 days, so a row 106 days old is removed, as is a
                            // row dated after today.
                            TimeSpan max = new TimeSpan(maxWeek * 7, 0, 0, 0);
                            try
                            {
                                // ToList loads the whole table, so the date test runs in memory
                                // rather than in the database.
                                var query = context.UPSDataLogs.ToList().Where(d => (now.Date - d.DateTime.Date) < min || (now.Date - d.DateTime.Date) > max);
                                if (query != null && query.Count() > 0)
                                {
                                    context.UPSDataLogs.RemoveRange(query);
                                }
                            }
                            catch (DbUpdateException)
                            { }
                        }



                        try
                        {
                            context.Add(log);
                            context.SaveChanges();
                        }
                        catch (DbUpdateException)
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Timer tick for UPS data. It reads the LogSettings row with Id 1. When today differs from
        /// LastDay, it passes the old LastDay to makeDataLog as the prune trigger and stores today,
        /// so later ticks that day skip pruning. Any failure here, such as a missing row, leaves
        /// exportDay null, and the tick still logs, just without pruning.
        /// </summary>
        private static void UPSMonitor(object sender, EventArgs args)
        {
            checkFolderExist();
            LogSetting? setting;
            DateTime now = DateTime.Now;
            DateTime? exportDay = null;
            var exportDataWeeks = 0;

            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        setting = context.LogSettings.Single(s => s.Id == 1);
                        if (now.Date != setting.LastDay.Date)
                        {
                            exportDay = setting.LastDay;
                            exportDataWeeks = setting.MaxDataWeeks;
                            setting.LastDay = now.Date;
                            context.SaveChanges();
                        }
                    }
                    catch (Exception)
                    { }
                }
            }



            // In single mode only the current instance is logged. In redundant mode each instance
            // is logged, but only after redundancy has started; before that the tick writes
            // nothing.
            if (!UPSRedundant.IsRedundancy)
            {
                UPSInstance? ups = UPSInstance.GetUPSInstance();
                if (ups != null)
                    makeDataLog(ups, now, exportDay, exportDataWeeks);
            }
            else
            {
                if (UPSRedundant.IsRedundancyStarted)
                {
                    foreach (var ups in UPSRedundant.Instances)
                    {
                        if (ups != null)
                        {
                            makeDataLog(ups, now, exportDay, exportDataWeeks);
                        }
                    }

                }
            }

        }
        /// <summary>
        /// Reads extended batteries 3, 2 and 1 in turn; each is logged only if both its serial and
        /// temperature reads return 0. The day's prune of old rows is saved even if none succeed.
        /// </summary>
        private static void makeEBMLog(UPSInstance upsInstance, DateTime now, DateTime? oldDay, int maxWeek)
        {
            if (upsInstance != null)
            {
                OmronUPSApi.TraceAbility traceAbility = default(OmronUPSApi.TraceAbility);
                // If the traceability status read returns non-zero, nothing is pruned or logged
                // for this UPS.
                var flag = OmronUPSApi.GetOutputStatusOfTraceAbility(upsInstance._UPSHandle, ref traceAbility);
                if (flag == 0)
                {
                    lock (EEBMLogContext.DbLock)
                    {
                        using (var context = new EEBMLogContext())
                        {
                            if (oldDay != null)
                            {
                                TimeSpan min = new TimeSpan(0);
                                TimeSpan max = new TimeSpan(maxWeek * 7, 0, 0, 0);
                                try
                                {
                                    // Same window as the UPS data prune: rows older than maxWeek *
                                    // 7 days, or dated after today, are removed.
                                    var query = context.EBMLogs.ToList().Where(d => (now.Date - d.DateTime.Date) < min || (now.Date - d.DateTime.Date) > max);
                                    if (query != null && query.Count() > 0)
                                    {
                                        context.EBMLogs.RemoveRange(query);
                                    }
                                }
                                catch (DbUpdateException)
                                { }
                            }
                            bool hasData = false;
                            string bv;
                            // The UPS's own serial number, stored as BVSerial on each battery row
                            // written below.
                            OmronUPSApi.GetSerialNumber(upsInstance._UPSHandle, out bv);
                            string EBM3SN;
                            if (OmronUPSApi.GetEBM3SerialNumber(upsInstance._UPSHandle, out EBM3SN) == 0)
                            {
                                OmronUPSApi.EBMTemperature temeprature = default(OmronUPSApi.EBMTemperature);
                                if (OmronUPSApi.GetEBM3Temperature(upsInstance._UPSHandle, ref temeprature) == 0)
                                {
                                    // Temperatures arrive as fixed byte arrays; they are decoded
                                    // as ASCII and their trailing NUL padding is trimmed.
                                    var log = new EBMLogger { DateTime = now, Name = GARBEMEX.Common.Localization.LocalizationDefine[Word.ExtendedBattery3], SerialNumber = EBM3SN, BatteryTemperature = System.Text.Encoding.ASCII.GetString(temeprature.MaxTemperature).TrimEnd('\0'), HeatsinkTemperature = System.Text.Encoding.ASCII.GetString(temeprature.HeatSinkTemperature).TrimEnd('\0'), BVSerial = bv };
                                    context.Add(log);
                                    hasData = true;
                                }
                            }
                            string EBM2SN;
                            if (OmronUPSApi.GetEBM2SerialNumber(upsInstance._UPSHandle, out EBM2SN) == 0)
                            {
                                OmronUPSApi.EBMTemperature temeprature = default(OmronUPSApi.EBMTemperature);
                                if (OmronUPSApi.GetEBM2Temperature(upsInstance._UPSHandle, ref temeprature) == 0)
                                {
                                    var log = new EBMLogger { DateTime = now, Name = GARBEMEX.Common.Localization.LocalizationDefine[Word.ExtendedBattery2], SerialNumber = EBM2SN, BatteryTemperature = System.Text.Encoding.ASCII.GetString(temeprature.MaxTemperature).TrimEnd('\0'), HeatsinkTemperature = System.Text.Encoding.ASCII.GetString(temeprature.HeatSinkTemperature).TrimEnd('\0'), BVSerial = bv };
                                    context.Add(log);
                                    hasData = true;
                                }
                            }
                            string EBM1SN;
                            if (OmronUPSApi.GetEBM1SerialNumber(upsInstance._UPSHandle, out EBM1SN) == 0)
                            {
                                OmronUPSApi.EBMTemperature temeprature = default(OmronUPSApi.EBMTemperature);
                                if (OmronUPSApi.GetEBM1Temperature(upsInstance._UPSHandle, ref temeprature) == 0)
                                {
                                    var log = new EBMLogger { DateTime = now, Name = GARBEMEX.Common.Localization.LocalizationDefine[Word.ExtendedBattery1], SerialNumber = EBM1SN, BatteryTemperature = System.Text.Encoding.ASCII.GetString(temeprature.MaxTemperature).TrimEnd('\0'), HeatsinkTemperature = System.Text.Encoding.ASCII.GetString(temeprature.HeatSinkTemperature).TrimEnd('\0'), BVSerial = bv };
                                    context.Add(log);
                                    hasData = true;
                                }
                            }

                            if (hasData || context.ChangeTracker.HasChanges())
                            {
                                try
                                {
                                    context.SaveChanges();
                                }
                                catch (DbUpdateException)
                                { }
                            }
                            


                        }
                    }
                }
            }
        }
        /// <summary>
        /// Timer tick for extended-battery data. It uses the same once-a-day prune trigger as
        /// UPSMonitor, but keyed on EBMLastDay. While EBMLastDay is null the comparison is true but
        /// exportDay stays null, so the first tick only records today and prunes nothing.
        /// EBMMaxDataWeeks defaults to 15 weeks.
        /// </summary>
        private static void EBMMonitor(object sender, EventArgs args)
        {
            checkFolderExist();

            DateTime now = DateTime.Now;
            DateTime? exportDay = null;
            var exportDataWeeks = 0;
            LogSetting? setting;

            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        setting = context.LogSettings.Single(s => s.Id == 1);
                        if (now.Date != setting.EBMLastDay?.Date)
                        {
                            exportDay = setting.EBMLastDay;
                            exportDataWeeks = setting.EBMMaxDataWeeks ?? 15;
                            setting.EBMLastDay = now.Date;
                            context.SaveChanges();
                        }
                    }
                    catch (Exception)
                    { }
                }
            }


            // Same single or redundant dispatch as UPSMonitor.
            if (!UPSRedundant.IsRedundancy)
            {
                UPSInstance? ups = UPSInstance.GetUPSInstance();
                if (ups != null)
                    makeEBMLog(ups, now, exportDay, exportDataWeeks);
            }
            else
            {
                if (UPSRedundant.IsRedundancyStarted)
                {
                    foreach (var ups in UPSRedundant.Instances)
                    {
                        if (ups != null)
                        {
                            makeEBMLog(ups, now, exportDay, exportDataWeeks);
                        }
                    }

                }
            }


        }
        /// <summary>
        /// Starts the UPS data timer once; repeat calls while it runs do nothing. In single mode
        /// the first interval depends on the current power status; in redundant mode it is always
        /// the normal interval. Intervals are settings in seconds, so NormalInterval 60 gives 60000
        /// ms.
        /// </summary>
        public static void StartMonitorUPSData()
        {
            // Read before _dataLock: UPSInstance takes _dataLock while it holds its list lock.
            UPSInstance? ups = UPSInstance.GetUPSInstance();
            lock (_dataLock)
            {
                if (_MonitorStart == false)
                {
                    if (!UPSRedundant.IsRedundancy)
                    {
                        if (ups == null)
                        {
                            // Returns with _MonitorStart still false, so a later call can start
                            // the timer once an instance exists.
                            return;
                        }
                        _MonitorStart = true;
                        if (ups.UPSPowerStatus == Word.BatteryOutput)
                        {
                            _monitorTimer.Interval = _logSetting.OnBatteryInterval * 1000;
                        }
                        else
                        {
                            _monitorTimer.Interval = _logSetting.NormalInterval * 1000;
                        }
                        _monitorTimer.Start();
                    }
                    else
                    {
                        if (UPSRedundant.IsRedundancyStarted)
                        {
                            _MonitorStart = true;
                            _monitorTimer.Interval = _logSetting.NormalInterval * 1000;
                            _monitorTimer.Start();
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Clears the flag under _dataLock so a later StartMonitorUPSData can start the timer
        /// again.
        /// </summary>
        public static void StopMonitorUPSData()
        {

            lock (_dataLock)
            {
                if (_MonitorStart == true)
                {
                    _MonitorStart = false;
                    _monitorTimer.Stop();
                }
            }
        }
        /// <summary>
        /// Starts the extended-battery timer only for a model whose name contains the fixed model
        /// text. The name is read from the UPS in single mode and from GlobalModelName in redundant
        /// mode. EBMInterval defaults to 30 seconds, or 30000 ms. If the model read fails or the
        /// name does not match, the flag stays false and a later call tries again.
        /// </summary>
        public static void StartMonitorEBMData()
        {
            // Read before _ebmLock: UPSInstance takes _ebmLock while it holds its list lock.
            UPSInstance? ups = UPSInstance.GetUPSInstance();
            lock (_ebmLock)
            {
                if (_EBMMonitorStart == false)
                {
                    if (!UPSRedundant.IsRedundancy)
                    {
                        if (ups == null)
                        {
                            return;
                        }
                        string name;
                        if(OmronUPSApi.GetModelName(ups._UPSHandle, out name) == 0)
                        {
                            if(name?.Contains("BV100RE") == true)
                            {
                                _EBMMonitorStart = true;
                                _EBMMonitorTimer.Interval = (_logSetting.EBMInterval ?? 30) * 1000;
                                _EBMMonitorTimer.Start();
                            }
                        }
                    }
                    else
                    {
                        if (UPSRedundant.IsRedundancyStarted)
                        {
                            if (UPSRedundant.GlobalModelName?.Contains("BV100RE") == true)
                            {
                                _EBMMonitorStart = true;
                                _EBMMonitorTimer.Interval = (_logSetting.EBMInterval ?? 30) * 1000;
                                _EBMMonitorTimer.Start();
                            }
                            
                        }
                    }
                }
            }


        }
        public static void StopMonitorEBMData()
        {

            lock (_ebmLock)
            {
                if (_EBMMonitorStart == true)
                {
                    _EBMMonitorStart = false;
                    _EBMMonitorTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Switches the data timer between the on-battery and normal intervals, and does nothing
        /// unless the timer is running. Stop then Start restarts the countdown, so the next tick
        /// comes a full new interval later.
        /// </summary>
        public static void ChangeUPSDataStatus(bool isOnBattery)
        {
            lock (_dataLock)
            {
                if (_MonitorStart == true)
                {
                    if (isOnBattery)
                    {
                        _monitorTimer.Stop();
                        _monitorTimer.Interval = _logSetting.OnBatteryInterval * 1000;
                        _monitorTimer.Start();
                    }
                    else
                    {
                        _monitorTimer.Stop();
                        _monitorTimer.Interval = _logSetting.NormalInterval * 1000;
                        _monitorTimer.Start();
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the shared setting reference; running timers keep their current intervals until
        /// the next start or status change.
        /// </summary>
        public static void UpdateSetting(LogSetting logSetting)
        {
            lock (_logSettingLock)
            {
                _logSetting = logSetting;
            }
        }
        /// <summary>
        /// Returns a deep copy so callers can edit it without changing the shared setting.
        /// </summary>
        public static LogSetting GetSetting()
        {
            lock (_logSettingLock)
            {
                return _logSetting.DeepCopy();
            }
        }

        /// <summary>
        /// Reads an encrypted log file into a list. Every exception, such as a missing file, a
        /// wrong key or bad JSON, becomes null, so callers cannot tell these cases apart. An empty
        /// file also ends as null, because empty text is not valid JSON.
        /// </summary>
        private static List<T>? readFile<T>(string fileName, string keyToDecrypt)
        {
            try
            {
                using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider())
                {
                    rsaCryptoServiceProvider.FromXmlString(keyToDecrypt); //解密Key

                    byte[] encryptFile;

                    encryptFile = File.ReadAllBytes(fileName);

                    if (encryptFile is null)
                    {
                        return null;
                    }


                    // decrypt the file
                    var tmpStr = string.Empty;
                    var decryptedAll = new List<byte>();
                    // With the 2048-bit key each ciphertext block is 256 bytes, matching what
                    // Encrypt writes per chunk; a 768-byte file is read as blocks starting at 0,
                    // 256 and 512.
                    int keySizeInBytes = keySize / 8;
                    for (int i = 0; i < encryptFile?.Length; i += keySizeInBytes)
                    {
                        var curLen = encryptFile.Length - i;
                        var curKeyLen = curLen > keySizeInBytes ? keySizeInBytes : curLen;
                        var curByteBuffer = encryptFile.Skip(i).Take(keySizeInBytes).ToArray();

                        // Each block decrypts on its own and its bytes are collected; the UTF-8
                        // text is decoded once after all blocks are joined as bytes, so a
                        // multi-byte character split across two 211-byte chunks stays whole.
                        var decryptedBytes = rsaCryptoServiceProvider.Decrypt(curByteBuffer, RSAEncryptionPadding.OaepSHA1);
                        decryptedAll.AddRange(decryptedBytes);
                    }
                    tmpStr = System.Text.Encoding.UTF8.GetString(decryptedAll.ToArray());


                    var jsonObjList = JsonSerializer.Deserialize<List<T>>(tmpStr);
                    return jsonObjList;
                }
            }

            catch (PathTooLongException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Writes dataStr, UTF-8 encoded and RSA-encrypted with OAEP SHA-1, to fileName, replacing
        /// any existing file. Returns false after any failure; on Windows the message also goes to
        /// the system event log.
        /// </summary>
        internal static bool Encrypt(string dataStr, string fileName, string keyToEncrypt)
        {
            try
            {
                using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider())
                {
                    rsaCryptoServiceProvider.FromXmlString(keyToEncrypt); //加密Key

                    var byteBuffer = System.Text.Encoding.UTF8.GetBytes(dataStr);
                    // 211 bytes per chunk stays within the 214-byte OAEP SHA-1 limit of a 2048-bit
                    // key. For example, 500 bytes become chunks of 211, 211 and 78, giving three
                    // 256-byte blocks.
                    int keySize = 230 - 19; //密码长度减去Padding长度
                    using (var stream = new FileStream(fileName, System.IO.FileMode.Create))
                    {
                        // encrypt data
                        for (int i = 0; i < byteBuffer.Length; i += keySize)
                        {
                            var curLen = byteBuffer.Length - i;
                            var curKeyLen = curLen > keySize ? keySize : curLen;
                            var curByteBuffer = new byte[curKeyLen];
                            Buffer.BlockCopy(byteBuffer, i, curByteBuffer, 0, curKeyLen);


                            var encryptedBytes = rsaCryptoServiceProvider.Encrypt(curByteBuffer, RSAEncryptionPadding.OaepSHA1);
                            stream.Write(encryptedBytes);
                        }

                    }
                }

            }
            catch (Exception e)
            {
                if (OperatingSystem.IsWindows())
                    ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Serialises the whole list as indented JSON and encrypts it to fileName, so every write
        /// replaces the file's full contents.
        /// </summary>
        private static bool writeFile<T>(List<T> logs, string fileName, string keyToEncrypt)
        {
            var jsonStr = JsonSerializer.Serialize(logs, new JsonSerializerOptions { WriteIndented = true });
            return Encrypt(jsonStr, fileName, keyToEncrypt)
            ;
        }
        /// <summary>
        /// Adds one entry to a log file, newest first, keeping at most max entries; the caller must
        /// hold that log's lock. If an existing file reads back as null, it is moved to the backup
        /// name, a new file is started and a falsification warning is recorded. Returns SystemError
        /// only when a final write fails.
        /// </summary>
        private static AppError genericLogging<T>(T log, string file, string backup, int max, string keyToEnCrypt, string keyToDecrypt)
        {
            checkFolderExist();
            var result = AppError.Success;

            var fileName = Path.Combine(_path, file);
            var backupName = Path.Combine(_path, backup);
            if (File.Exists(fileName))
            {
                var logs = readFile<T>(fileName, keyToDecrypt);
                if (logs != null)
                {
                    logs.Insert(0, log);
                    // Trims from the end, which holds the oldest entries. For example, max 3 with
                    // 3 stored gives 4 after the insert, so index 3 is removed and 3 remain.
                    if (logs.Count() > max) //in case, we get the log more then max.
                    {
                        for (var i = logs.Count() - 1; i > max - 1; i--)
                        {
                            // A task entry dropped this way also loses its script log file in
                            // ScriptLogs; if that delete fails, it is reported but the entry is
                            // still removed.
                            if (log is TaskLogger)
                            {
                                TaskLogger? tl = logs.ElementAt(i) as TaskLogger;
                                if (tl != null && tl.ScriptLogEnabled && !string.IsNullOrEmpty(tl.ScriptKey))
                                {
                                    var scriptLogName = Path.Combine(_scriptPath, tl.ScriptKey);
                                    try
                                    {
                                        if (File.Exists(scriptLogName))
                                        {
                                            File.Delete(scriptLogName);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (OperatingSystem.IsWindows())
                                            ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);

                                    }
                                }
                            }
                            logs.RemoveAt(i); //only keep max record
                            
                        }
                    }

                    if (!writeFile<T>(logs, fileName, keyToEnCrypt))
                        result = AppError.SystemError;
                    logs.Clear();
                }
                else //can't decrypt. file attacked
                {
                    // Only one backup is kept: an older one is deleted before the unreadable file
                    // takes its name.
                    if (File.Exists(backupName))
                    {
                        try
                        {
                            File.Delete(backupName);
                        }
                        catch (Exception e)
                        {
                            if (OperatingSystem.IsWindows())
                                ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                        }
                    }


                    try
                    {
                        File.Move(fileName, backupName);
                    }
                    catch (Exception e)
                    {
                        if (OperatingSystem.IsWindows())
                            ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                    }

                    // For the event log, the warning goes into the new file itself, ahead of the
                    // entry being logged, because the caller already holds _eventLock and this
                    // file is the event log.
                    if (log is EventLogger)
                    {
                        var eel = new EventLogger() { DateTime = DateTime.Now, Category = string.Empty, EventMessage = GARBEMEX.Common.Localization.LocalizationDefine[Word.EventLogHasBeenFalsified], EventNum = Word.EventLogHasBeenFalsified, Level = Word.Warning };
                        var eventLogs = new List<EventLogger>();
                        eventLogs.Add(eel);
                        eventLogs.Add(Convert.ChangeType(log, typeof(EventLogger)) as EventLogger);


                        if (!writeFile<EventLogger>(eventLogs!, fileName, keyToEnCrypt))
                            result = AppError.SystemError;
                    }
                    else
                    {
                        // Builds the warning entry that matches the log type; the nested call
                        // below files it in the event log, and the damaged log then restarts with
                        // just the new entry.
                        var eel = new EventLogger();
                        if (log is HistoryLogger)
                        {
                            eel.DateTime = DateTime.Now;
                            eel.Category = string.Empty;
                            eel.EventMessage = GARBEMEX.Common.Localization.LocalizationDefine[Word.HistoryLogHasBeenFalsified];
                            eel.EventNum = Word.HistoryLogHasBeenFalsified;
                            eel.Level = Word.Warning;
                        }
                        if (log is TaskLogger)
                        {
                            eel.DateTime = DateTime.Now;
                            eel.Category = string.Empty;
                            eel.EventMessage = GARBEMEX.Common.Localization.LocalizationDefine[Word.TaskLogHasBeenFalsified];
                            eel.EventNum = Word.TaskLogHasBeenFalsified;
                            eel.Level = Word.Warning;
                        }

                        //Log to event log
                        lock (_eventLock)
                        {
                            // The caller holds _historyLock or _taskLock, so this takes _eventLock
                            // inside it; the lock order is history or task first, then event.
                            genericLogging(eel, EventFileName, EventBackupFileName, _logSetting.MaxEventNum, ELPub, ELPri);
                        }

                        if (!writeFile<T>(new List<T> { log }, fileName, keyToEnCrypt))
                            result = AppError.SystemError;
                    }
                }
            }
            else
            {
                // No file yet, so the log starts as a one-entry list.
                if (!writeFile<T>(new List<T> { log }, fileName, keyToEnCrypt))
                    result = AppError.SystemError;
            }

            return result;
        }

        /// <summary>
        /// Writes the event under _eventLock, then tries to send mail for it outside the lock; a
        /// mail failure is only reported and does not undo the write.
        /// </summary>
        public static void LoggingEvent(EventLogger el)
        {

            lock (_eventLock)
            {
                genericLogging<EventLogger>(el, EventFileName, EventBackupFileName, _logSetting.MaxEventNum, ELPub, ELPri);
            }
            try
            {
                SMTPManager.SendMailByEvent(el);
            }
            catch(Exception e)
            {
                if (OperatingSystem.IsWindows())
                    ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
            }
        }
        /// <summary>
        /// Returns events in stored order, newest first, or null when the file is missing or cannot
        /// be read back.
        /// </summary>
        public static List<EventLogger>? GetEventLogs()
        {
            List<EventLogger>? logs;
            lock (_eventLock)
            {
                logs = readFile<EventLogger>(Path.Combine(_path, EventFileName), ELPri);
            }
            return logs;
        }

        /// <summary>
        /// Same write path as LoggingEvent, but under _historyLock and without mail.
        /// </summary>
        public static void LoggingHistory(HistoryLogger hl)
        {

            lock (_historyLock)
            {
                genericLogging<HistoryLogger>(hl, HistoryFileName, HistoryBackupFileName, _logSetting.MaxHistoryNum, HLPub, HLPri);
            }

        }
        public static List<HistoryLogger>? GetHistoryLogs()
        {
            List<HistoryLogger>? logs;
            lock (_historyLock)
            {
                logs = readFile<HistoryLogger>(Path.Combine(_path, HistoryFileName), HLPri);
            }
            return logs;
        }

        public static List<TaskLogger>? GetTaskLogs()
        {
            List<TaskLogger>? logs;
            lock (_taskLock)
            {
                logs = readFile<TaskLogger>(Path.Combine(_path, TaskFileName), TLPri);
            }
            return logs;
        }
        /// <summary>
        /// Starts a task entry and returns its key through key; the caller passes that key to
        /// LoggingTaskFlow and LoggingScript to add to the same entry. Key generation and the write
        /// happen in one _taskLock hold, so no other thread can take the same key in between.
        /// </summary>
        public static void LoggingTask(string title, TaskFlow tf, ref string key)
        {
            lock (_taskLock)
            {
                var tmp = string.Empty;
                var FileName = Path.Combine(_path, TaskFileName);
                var logs = readFile<TaskLogger>(FileName, TLPri);
                if (logs != null)
                {
                    TaskLogger tl;
                    // Draws random file names until one matches no existing ScriptKey, since the
                    // key also names the entry's script log file. If the file cannot be read, a
                    // name is taken without this check.
                    do
                    {
                        tmp = Path.GetRandomFileName();
                        tl = logs.Find(t => t.ScriptKey == tmp)!;
                    } while (tl != null);
                }
                else
                {
                    tmp = Path.GetRandomFileName();
                }
                key = tmp;
                // ScriptLogEnabled is copied from the setting now, so later setting changes do not
                // affect this entry; Result stays null until LoggingTaskFlow sets it.
                genericLogging(new TaskLogger { Title = title, Flows = new List<TaskFlow> { tf }, ScriptLogEnabled = _logSetting.ScriptLogEnabled, ScriptKey = tmp }, TaskFileName, TaskBackupFileName, _logSetting.MaxTaskLogNum, TLPub, TLPri);
            }

        }
        /// <summary>
        /// Appends a step to the task entry with the given key and rewrites the whole file. A null
        /// result keeps the stored Result, and an empty detail keeps Detail. If the file cannot be
        /// read, or the entry has been trimmed out, nothing is written.
        /// </summary>
        public static void LoggingTaskFlow(TaskFlow tf, string key, AppError? result = null, string detail = null)
        {

            lock (_taskLock)
            {
                var FileName = Path.Combine(_path, TaskFileName);
                var logs = readFile<TaskLogger>(FileName, TLPri);
                TaskLogger? tl = null;
                if (logs != null)
                {
                    tl = logs.Find(tl => tl.ScriptKey == key);
                    if (tl != null)
                    {
                        tl.Flows.Add(tf);
                        if (result != null)
                            tl.Result = result;
                        if (!string.IsNullOrEmpty(detail))
                        {
                            tl.Detail = detail;
                        }
                        writeFile(logs, FileName, TLPub);
                    }
                }
            }


        }


        /// <summary>
        /// Stores the script text as its own encrypted file named by the key, replacing any earlier
        /// one. This happens only when the entry exists and was created with script logging on.
        /// </summary>
        public static void LoggingScript(string script, string key)
        {
            lock (_taskLock)
            {
                var FileName = Path.Combine(_path, TaskFileName);
                var logs = readFile<TaskLogger>(FileName, TLPri);
                if (logs != null)
                {
                    TaskLogger? tl = logs.Find(tl => tl.ScriptKey == key);
                    if (tl != null && tl.ScriptLogEnabled && !string.IsNullOrEmpty(tl.ScriptKey))
                    {

                        var scriptName = Path.Combine(_scriptPath, tl.ScriptKey);
                        Encrypt(script, scriptName, TLPub);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the script log's path, or an empty string when no file exists for the key; the
        /// check runs under _taskLock, alongside the writes and trims of script files.
        /// </summary>
        public static string GetScriptLogPath(string key)
        {
            string path;

            lock (_taskLock)
            {
                path = Path.Combine(_scriptPath, key);
                if (!File.Exists(path))
                {
                    path = string.Empty;
                }
            }
            return path;
        }
    }
}
