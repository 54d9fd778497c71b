/*
 * Keeps this process's cooperation role and the component that serves it, and drives stored
 * schedules with timers. RoleManager reads the first cooperation setting from the database. When
 * the role is primary it starts the UPS library, and when the setting is enabled it runs one of
 * three components: a listening server, a client of a primary, or an SNMP client. Each component
 * has its own lock and working flag. Shutdown either hands over to the UPS shutdown routines or
 * runs shutdown tasks and then ends the OS, and ResumeFromHibernate clears that state after a
 * resume. ScheduleManager turns stored schedules into one-shot timers and splits waits that are
 * too long for one timer. When a timer fires, it rearms recurring schedules and then runs the
 * scheduled OS shutdown or function test through RoleManager; all database access is under the
 * shared MvcGARBEMEXContext.DbLock.
 */
using MimeKit;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Service.CooperationShutdown;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using System.Linq;
using System.Transactions;
using System.Xml.Linq;
using static GARBEMEX.Common.Word;
using ShutdownData = GARBEMEX.Models.ShutdownData;
using DateTime = System.DateTime;
using UPSRedundant = PowerAttendant.Models.UPSRedundant;

namespace GARBEMEX.Service
{
    /// <summary>
    /// ソフトウェアの協調シャットダウン関係を管理するクラス
    /// 各モジュールのクラスが持っているプロパティを保持
    /// </summary>
    public class RoleManager
    {
        /// <summary>
        /// Each component is created in its Start method and set back to null in its Stop method,
        /// always under the matching lock declared below.
        /// </summary>
        private CooperationServer? _cooperationServer;
        private CooperationClient? _cooperationClient;
        private SNMPClient? _snmpClient;
        /// <summary>
        /// The working flags tell the Start and Stop methods whether their component is running. A
        /// second Start does nothing, and a Stop on a stopped component skips the teardown; each
        /// flag is read and written only inside its own lock.
        /// </summary>
        private bool _hostWorking = false;
        private bool _clientWorking = false;
        private bool _snmpClientWorking = false;

        /// <summary>
        /// Single shared instance, built on the first call to GetRoleManager.
        /// </summary>
        private static RoleManager? _roleManager = null;

        /// <summary>
        /// Set by Shutdown and cleared only by ResumeFromHibernate. ScheduleManager checks it to
        /// skip a scheduled OS shutdown while one is under way, and ResumeFromHibernate uses it to
        /// tell whether a started shutdown was interrupted by hibernation.
        /// </summary>
        public bool IsShutdowning = false;


        /// <summary>
        /// Copied from the stored cooperation setting by Initial; it keeps the enum default when no
        /// setting row exists.
        /// </summary>
        public RoleType RoleType { get; set; } = default;
        /// <summary>
        /// Becomes true when any Start method starts its component and false when any Stop method
        /// stops one; ResumeFromHibernate requires it before resuming a client.
        /// </summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// Returns the shared instance and builds it on the first call. Building it runs
        /// Initial(true), which reads the database and may start the UPS library and a cooperation
        /// component.
        /// </summary>
        public static RoleManager GetRoleManager()
        {
            if (_roleManager == null)
            {
                _roleManager = new RoleManager();
            }

            return _roleManager;
        }

        /// <summary>
        /// There is one lock per component, so server, client and SNMP work never wait on each
        /// other. SendToAllClient takes the server lock, so a broadcast cannot interleave with
        /// starting or stopping the server.
        /// </summary>
        private object _serverLock = new();
        private object _clientLock = new();
        private object _snmpLock = new();

        /// <summary>
        /// CSS gradient strings, one per role, returned by GetRoleColor.
        /// </summary>
        private readonly string _hostColor = "radial-gradient(rgb(0, 94, 184) 0% 20%, #fff 60% 100%)";
        private readonly string _clientColor = "radial-gradient(#9B2D8D 0% 20%, #fff 60% 100%)";
        private readonly string _snmpColor = "radial-gradient(#8D7F2D 0% 20%, #fff 60% 100%)";

        /// <summary>
        /// Private, so instances come only from GetRoleManager; passing true lets Initial start the
        /// UPS library for a primary role.
        /// </summary>
        private RoleManager()
        {
            Initial(true);
        }

        /// <summary>
        /// The same delegate instance is passed to InitOmronUPSLib on every UPSLibInitial call, and
        /// this static field keeps it referenced for as long as the type is loaded.
        /// </summary>
        static UPSLibCallback callbackDelegate = new UPSLibCallback(OmronUPSApi.EventCallback);

        /// <summary>
        /// Reads the first cooperation setting under the shared database lock and applies it. The
        /// role is always copied, and when the setting is enabled the matching component is started
        /// and a start event is logged. A false argument skips library start-up, because ReInitial
        /// has already started or finished the library for the new role itself. With no setting row
        /// nothing changes.
        /// </summary>
        private void Initial(bool constructor) // 起動時に、コンストラクタからtrue、設定情報から起動したときfalse
        {
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    // Only the first row is used; any further rows are ignored.
                    CooperationSetting? cooSetting = _context.CooperationSettings.FirstOrDefault();
                    if (cooSetting != null)
                    {
                        this.RoleType = cooSetting.RoleType;
                        // Library start-up depends on the redundancy state. A started redundant
                        // setup reinitialises redundancy, a non-redundant setup initialises the
                        // single library, and a redundant setup that has not started is left
                        // alone.
                        if (constructor && cooSetting.RoleType == RoleType.Primary)
                        {
                            if (UPSRedundant.IsRedundancyStarted) // UPS冗長データを扱う場合
                            {
                                UPSRedundant.InitialRedundancy();
                            }
                            else if (!UPSRedundant.IsRedundancy) // 通常のデータを扱う場合で、起動中でない場合
                            {
                                UPSLibInitial();
                            }
                        }
                        if (cooSetting.Enabled)
                        {
                            if (cooSetting.RoleType == RoleType.Primary)
                            {
                                // StartHost has no initial flag and never refreshes the header.
                                this.StartHost(cooSetting);
                                CooperationCommon.LoggingCooperationEvent(PrimaryModeStart, string.Empty, Information);
                            }
                            else if (cooSetting.RoleType == RoleType.Secondary)
                            {
                                // Passing true keeps the client start from refreshing the header
                                // while the process is still starting up; the SNMP start below
                                // does the same.
                                this.StartClient(cooSetting, true);
                                CooperationCommon.LoggingCooperationEvent(SecondaryModeStart, string.Empty, Information);
                            }
                            else if (cooSetting.RoleType == RoleType.SNMPClient)
                            {
                                this.StartSnmpClient(cooSetting, true);
                                CooperationCommon.LoggingCooperationEvent(SNMPModeStart, string.Empty, Information);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  「協調シャットダウン」画面の「OK(適用)」ボタン押下時の処理
        /// </summary>
        /// <param name="roleType"></param>
        public void ReInitial(RoleType roleType)
        {
            // All three components are stopped first, whatever the old role was, so that Initial
            // can start the one for the new setting from a clean state. Each Stop returns quietly
            // when its component is not running, although the client and SNMP stops still refresh
            // the header.
            this.StopHost();
            this.StopClient();
            this.StopSnmpClient();

            // ロールが異なる場合
            if (roleType != this.RoleType)
            {
                // The library is started or finished only when the role really changes. The
                // comparison uses the role held before Initial reloads it, so reapplying the same
                // role leaves the library as it was. Leaving the primary role releases the library
                // or redundancy, and entering it starts them.
                if (roleType != RoleType.Primary)
                {
                    // ロールが「プライマリ以外」の場合
                    if (UPSRedundant.IsRedundancyStarted)
                    {
                        UPSRedundant.FinishRedundancy();
                        // ロール変更を動的反映するためのプロセス再起動はロール変更発生時(SettingController.Index())に実施する
                    }
                    else if (!UPSRedundant.IsRedundancy)
                    {
                        UPSLibFinish();

                        // ロール変更を動的反映するためのプロセス再起動はロール変更発生時(SettingController.Index())に実施する
                    }
                }
                else
                {
                    // ロールが「プライマリ」に変更された場合
                    if (UPSRedundant.IsRedundancyStarted)
                    {
                        UPSRedundant.InitialRedundancy();
                    }
                    else if (!UPSRedundant.IsRedundancy)
                    {
                        UPSLibInitial();
                    }
                }
            }

            // Passing false keeps Initial from repeating the library step. RoleType is overwritten
            // here from the database, not from the argument.
            this.Initial(false);
        }

        /// <summary>
        /// UPS用の共有ライブラリを初期化する。
        /// </summary>
        /// <param name="initialCOM"></param>
        public static void UPSLibInitial(bool initialCOM = true)
        {
            // ライブラリ初期化
            OmronUPSApi.InitOmronUPSLib(callbackDelegate);
            // Passing false initialises only the library and leaves the built-in serial port
            // untouched.
            if (initialCOM)
            {
                // 内蔵RS232C初期化
                COMConnectionController.InitialCOM();
            }
        }

        /// <summary>
        /// UPS用の共有ライブラリの処理を終了する。
        /// </summary>
        /// <param name="finishCOM"></param>
        public static void UPSLibFinish(bool finishCOM = true)
        {
            // The serial port is released before the library is finished, the reverse of
            // UPSLibInitial's order.
            if (finishCOM)
            {
                // 内蔵RS232C解放
                COMConnectionController.FinishCOM();
            }
            // ライブラリ終了
            OmronUPSApi.FinishOmronUPSLib();
        }

        /// <summary>
        /// ホストサーバを開始する。
        /// </summary>
        /// <param name="cooSetting"></param>
        public void StartHost(CooperationSetting cooSetting)
        {
            // Repeated calls while the server is running are ignored, so a listen port from a
            // later setting takes effect only after StopHost.
            lock (_serverLock)
            {
                if (!_hostWorking)
                {
                    _cooperationServer = new CooperationServer(cooSetting.HostListenPort);
                    _cooperationServer.StartListenGARBEMEX();
                    _hostWorking = true;
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// ホストサーバを停止する。
        /// </summary>
        public void StopHost()
        {
            lock (_serverLock)
            {
                if (_hostWorking)
                {
                    // The flags are cleared before the server is stopped and dropped. The whole
                    // sequence holds the server lock, so SendToAllClient never reaches a server
                    // that is halfway through stopping.
                    _hostWorking = false;
                    this.Enabled = false;
                    if (_cooperationServer != null) 
                    {
                        _cooperationServer.StopListenGARBEMEX();
                        _cooperationServer = null;
                    }
                }
            }
        }

        /// <summary>
        /// 「プライマリ延長ボタン」を押したときに、プライマリのシャットダウン予告イベントを送信する
        /// ソケットをリッスンしているスレッドを同期する(lock)必要がある
        /// （ロックしないと、プライマリ延長しない前に、プライマリシャットダウンの要求をプライマリ内で実行てしまう可能性があるため）
        /// </summary>
        /// <param name="garbemexEvent"></param>
        public void SendToAllClient(CooperationData garbemexEvent)
        {
            lock (_serverLock)
            {
                // When no server is running, the event is dropped without error.
                if (_hostWorking)
                {
                    _cooperationServer?.SendToAllClient(garbemexEvent);
                }
            }
        }

        /// <summary>
        /// プライマリのシャットダウンを契機としてシャットダウンする(セカンダリ及びSNMPクライアントからプライマリ名で要求を受信)
        /// </summary>
        /// <param name="cooSetting"></param>
        public void StartClient(CooperationSetting cooSetting, bool initial = false)
        {
            lock (_clientLock)
            {
                // While a client is already running, a new call keeps the old client with its old
                // address, port and mode.
                if (!_clientWorking)
                {
                    _cooperationClient = new CooperationClient(cooSetting.HostAddress, cooSetting.HostPort, cooSetting.ClientShutdownMode);
                    _cooperationClient.CooperationStart();
                    _clientWorking = true;
                    this.Enabled = true;
                }
            }
            // The header refresh runs outside the lock, after the client has started.
            if (!initial)
                MessageHub.RefreshHeader();
        }

        /// <summary>
        /// セカンダリのクライアントを停止する
        /// </summary>
        public void StopClient()
        {
            lock (_clientLock)
            {
                if (_clientWorking)
                {
                    _clientWorking = false;
                    this.Enabled = false;
                    if (_cooperationClient != null)
                    {
                        _cooperationClient.CooperationStop();
                        _cooperationClient = null;
                    }
                }
            }
            // The header is refreshed even when nothing was running.
            MessageHub.RefreshHeader();
        }

        /// <summary>
        /// プライマリ停止を監視するSNMPクライアント
        /// </summary>
        /// <param name="cooSetting"></param>
        public void StartSnmpClient(CooperationSetting cooSetting, bool initial = false)
        {
            lock (_snmpLock)
            {
                if (!_snmpClientWorking)
                {
                    // SnmpDelayTime is stored as bytes; BitConverter.ToUInt32 reads its first four
                    // bytes in the machine's byte order.
                    _snmpClient = new SNMPClient(cooSetting.SNMPIPAddress, cooSetting.SNMPPort, cooSetting.SNMPCommunity, BitConverter.ToUInt32(cooSetting.SnmpDelayTime), cooSetting.SNMPShutdownMode);
                    _snmpClient.CooperationStart();
                    _snmpClientWorking = true;
                    this.Enabled = true;
                }
            }
            if (!initial)
                MessageHub.RefreshHeader();
        }

        /// <summary>
        /// プライマリ停止を監視するSNMPクライアントの停止
        /// </summary>
        public void StopSnmpClient()
        {
            lock (_snmpLock)
            {
                if (_snmpClientWorking)
                {
                    _snmpClientWorking = false;
                    this.Enabled = false;
                    if (_snmpClient != null)
                    {
                        _snmpClient.CooperationStop();
                        _snmpClient = null;
                    }
                }
            }
            MessageHub.RefreshHeader();
        }

        /// <summary>
        /// The colour is chosen from RoleType alone, whether or not the role's component is
        /// running; any other role value gives an empty string.
        /// </summary>
        public string GetRoleColor()
        {
            string roleColor = string.Empty;
            if (RoleType == RoleType.Primary)
            {
                roleColor = this._hostColor;
            }
            else if (this.RoleType == RoleType.Secondary)
            {
                roleColor = this._clientColor;
            }
            else if (this.RoleType == RoleType.SNMPClient)
            {
                roleColor = this._snmpColor;
            }
            return roleColor;
        }

        /// <summary>
        /// The client is asked first and then the SNMP client. If both exist, the SNMP answer
        /// replaces the client's; with neither, the result is false.
        /// </summary>
        public bool IsConnected()
        {
            bool result = false;
            lock (_clientLock)
            {
                if (_cooperationClient != null)
                {
                    result = _cooperationClient.IsConneted();
                }
            }
            lock (_snmpLock)
            {
                if (_snmpClient != null)
                {
                    result = _snmpClient.IsConneted();
                }
            }
            return result;
        }

        /// <summary>
        /// プライマリ名を更新する
        /// </summary>
        /// <returns></returns>
        public bool CheckHost(out string host)
        {
            // Delegates to whichever of the client and SNMP client exists, client first, and
            // returns its changed flag and host. With neither, host is empty and the result is
            // false.
            bool changed = false;
            lock (_clientLock)
            {
                if (_cooperationClient != null)
                {
                    changed = _cooperationClient.CheckHost(out host);
                    return changed;
                }
            }
            lock (_snmpLock)
            {
                if (_snmpClient != null)
                {
                    changed = _snmpClient.CheckHost(out host);
                    return changed;
                }
            }
            host = string.Empty;
            return changed;
        }

        public void Shutdown(bool upsStop, ScheduleUPSStopPattern pattern, ShutdownData.ShutdownParameter shutdownData, int scheduleTime, ShutdownData.OSShutdownMode osShutdownMode)
        {
            // Set first, so that a schedule firing during the shutdown is skipped and a later
            // resume knows a shutdown had begun.
            this.IsShutdowning = true;
            if (this.RoleType == RoleType.Primary) // プライマリのとき
            {
                // Only a primary that is asked to stop the UPS hands over to the UPS routines and
                // returns early. An immediate stop takes the abnormal-shutdown path without
                // redundancy, or the force-all path while redundancy is started. Any other pattern
                // schedules the UPS stop after scheduleTime. An immediate stop on a redundant
                // setup that has not started falls through to the task and OS shutdown below.
                if (upsStop)
                {
                    if (pattern == ScheduleUPSStopPattern.Always) // 即時にUPSを停止する場合
                    {
                        if (!UPSRedundant.IsRedundancy) // 冗長構成ではない場合
                        {
                            // UPSをシャットダウンする
                            UpsShutdown.AbnormalShutdown(false, null, null);
                            return;
                        }
                        else if (UPSRedundant.IsRedundancyStarted)
                        {
                            // UPS冗長データ使用時、起動中に限る
                            // 規定台数以下のときはシャットダウン優先設定にかかわらず全台強制シャットダウンする
                            UpsShutdown.ForceShutdownAllUPSs(shutdownData);
                            return;
                        }
                    }
                    else // 所定時間後にUPSを停止する場合
                    {
                        // 指定時間後にUPSをシャットダウンするのをスケジュールする
                        UpsShutdown.ScheduleShutdownStart(shutdownData, scheduleTime);
                        return;
                    }
                }
            }

            // 自プロセス上で稼働しているタスクを起動する
            TaskManager.ExecuteTaskForShutdownTrigger();

            // OSをシャットダウンする
            if (OSManager.HibernateSupport() == 1)
            {
                // The requested mode is honoured only when HibernateSupport returns 1; the
                // argument is true for the Shutdown mode and false for any other. The else branch
                // always passes true.
                OSManager.OsTerminal(osShutdownMode == ShutdownData.OSShutdownMode.Shutdown);
            }
            else
            {
                OSManager.OsTerminal(true);
            }
        }

        /// <summary>
        /// OSのレジューム直後にアラームの復帰処理を行う。
        /// </summary>
        public void ResumeFromHibernate()
        {
            // スケジュールを再初期化
            ScheduleManager sche = ScheduleManager.GetInstance();
            // Timers are rebuilt on every resume, even when no shutdown was pending, so every wait
            // is recomputed against the clock after the sleep.
            sche.InitialSchedule();

            // A true IsShutdowning means the shutdown path began but the process came back from
            // hibernation. Clearing it lets later scheduled shutdowns run again.
            if (this.IsShutdowning) // まだ、OSはシャットダウンされていない
            {
                Logger.Logger.LoggingEvent(new Logger.EventLogger()
                {
                    DateTime = DateTime.Now,
                    Category = Localization.LocalizationDefine[Word.System],
                    Data = string.Empty,
                    EventMessage = Localization.LocalizationDefine[Word.ResumeFromHibernate],
                    EventNum = Word.ResumeFromHibernate,
                    Level = Information,
                });
                this.IsShutdowning = false;
                // UPS data and icons are reset before the role-specific resume, so later steps see
                // refreshed state.
                UpsDataFactory.UPSInstance.ResumeFromHibernate(); // メモリ上のUPSの情報を更新状態に
                IconManager iconManager = IconManager.GetInstance();
                iconManager.ResumeFromHibernate();

                // Secondary and SNMP roles resume their component only when Enabled is true and
                // the component exists. Every other role, primary included, takes the UPS resume
                // path.
                if (this.RoleType == RoleType.Secondary)
                {
                    if (this.Enabled && _cooperationClient != null)
                    {
                        _cooperationClient.ResumeFromHibernate();
                    }
                }
                else if (this.RoleType == RoleType.SNMPClient)
                {
                    if (this.Enabled && _snmpClient != null)
                    {
                        _snmpClient.ResumeFromHibernate();
                    }
                }
                else
                {
                    // 復帰時にサーバー通報寄送信
                    UpsShutdown.ResumeFromHibernate();
                }
            }
        }
    }

    /// <summary>
    /// Owns one timer per schedule id and runs a schedule when its timer fires. Every access to the
    /// timer map is under _scheduleLock, and database reads take the shared database lock.
    /// </summary>
    public class ScheduleManager
    {

        /// <summary>
        /// Built on the first call to GetInstance.
        /// </summary>
        private static ScheduleManager instance = null;

        public static ScheduleManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ScheduleManager();
            }

            return instance;
        }

        /// <summary>
        /// Keyed by ScheduleId. Each entry is a one-shot timer, replaced whenever its schedule is
        /// rearmed or the map is rebuilt.
        /// </summary>
        private Dictionary<int, System.Timers.Timer> Schedules = new Dictionary<int, System.Timers.Timer>();
        private readonly object _scheduleLock = new();

        private ScheduleManager() { }

        /// <summary>
        /// Rebuilds all timers from the database. Existing timers are stopped and disposed, then a
        /// new map is built from every stored schedule and swapped in at the end. A schedule still
        /// marked started whose instant has passed gets DoStart cleared, and that change is saved.
        /// </summary>
        public void InitialSchedule()
        {
            lock (_scheduleLock)
            {
                foreach (KeyValuePair<int, System.Timers.Timer> kv in this.Schedules)
                {
                    kv.Value.Stop();
                    kv.Value.Dispose();
                    this.Schedules.Remove(kv.Key);
                }
            }

            // Timers are collected in this local map and published only at the end; each one is
            // started as soon as it is built.
            Dictionary<int, System.Timers.Timer> schedules = new Dictionary<int, System.Timers.Timer>();
            // One now is used for every schedule, so all waits are measured against the same
            // instant.
            DateTime now = DateTime.Now;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    bool hasAvailable = false;
                    List<Schedule> dbSchedules = _context.Schedules.ToList();
                    foreach (Schedule schedule in dbSchedules)
                    {
                        TimeSpan difference;
                        switch (schedule.Pattern) // スケジュールの実行区分
                        {
                            // 「毎週」のスケジュール
                            case SchedulePattern.Week:
                                // スケジュールが既に実行開始しているとき
                                if (schedule.DoStart)
                                {
                                    // StartDate plus StartTime is the stored run instant of a
                                    // started schedule; while that instant is still ahead,
                                    // difference keeps this wait.
                                    DateTime tmpStartDateTime = schedule.StartDate.Add(schedule.StartTime);
                                    difference = tmpStartDateTime - now;

                                    // スケジュールの実行日時になったとき
                                    if (difference <= TimeSpan.Zero)
                                    {
                                        schedule.DoStart = false;
                                        hasAvailable = true;
                                        // When the missed instant was today, today's run counts as
                                        // done and the next listed weekday is used.
                                        // GetNextWeekDateTime never returns today, so the wait is
                                        // at least into tomorrow.
                                        if (tmpStartDateTime.Year == now.Year && tmpStartDateTime.Month == now.Month && tmpStartDateTime.Day == now.Day)
                                        {
                                            difference = GetNextWeekDateTime(schedule, ref now) - now;
                                        }
                                        else
                                        {
                                            DateOnly today = new DateOnly(now.Year, now.Month, now.Day);
                                            // A missed instant on an earlier date can still leave
                                            // a run today. If today is a listed weekday and
                                            // StartTime is still ahead, the wait ends today at
                                            // StartTime; otherwise the next listed weekday is
                                            // used.
                                            if (schedule.WeekDays.Contains(today.DayOfWeek)) // 今日は実行予定日のとき
                                            {
                                                difference = today.ToDateTime(TimeOnly.FromTimeSpan(schedule.StartTime)) - now;
                                                if (difference <= TimeSpan.Zero)
                                                {
                                                    difference = GetNextWeekDateTime(schedule, ref now) - now;
                                                }
                                            }
                                            else // 次の実行日を設定
                                            {
                                                difference = GetNextWeekDateTime(schedule, ref now) - now;
                                            }
                                        }
                                    }
                                }
                                // スケジュールが実行される前のとき
                                else
                                {
                                    DateOnly today = new DateOnly(now.Year, now.Month, now.Day);
                                    // A schedule that has not started uses the same rule: today at
                                    // StartTime when today is listed and the time is ahead, else
                                    // the next listed weekday.
                                    if (schedule.WeekDays.Contains(today.DayOfWeek)) //今日は実行予定日のとき
                                    {
                                        difference = today.ToDateTime(TimeOnly.FromTimeSpan(schedule.StartTime)) - now;
                                        if (difference <= TimeSpan.Zero)
                                        {
                                            difference = GetNextWeekDateTime(schedule, ref now) - now;
                                        }
                                    }
                                    else
                                    {
                                        difference = GetNextWeekDateTime(schedule, ref now) - now;
                                    }
                                }
                                break;
                            // 「毎月」のスケジュール
                            case SchedulePattern.Month:
                                // スケジュールが既に実行開始しているとき
                                if (schedule.DoStart)
                                {
                                    DateTime tmpStartDateTime = schedule.StartDate.Add(schedule.StartTime);
                                    difference = tmpStartDateTime - now;
                                    // スケジュールの実行日時になったとき
                                    if (difference <= TimeSpan.Zero)
                                    {
                                        schedule.DoStart = false;
                                        hasAvailable = true;
                                        // 次の実行日時を設定
                                        // 実行予定日が今日より前のとき、次月の実行予定日時を取得
                                        if (schedule.MonthDay < now.Day)
                                        {
                                            difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                        }
                                        // 実行予定日が今日のとき
                                        else if (schedule.MonthDay == now.Day)
                                        {
                                            // 実行予定日が今日のとき、実行日時が過去なのでその月は実行せず、次月の実行予定
                                            if (tmpStartDateTime.Year == now.Year && tmpStartDateTime.Month == now.Month && tmpStartDateTime.Day == now.Day)
                                            {
                                                difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                            }
                                            // 次のスケジュール起動時間を待ち時間として設定
                                            else // システム日時が変更された可能性があるので、スケジュール設定時間との比較を行う
                                            {
                                                difference = new DateOnly(now.Year, now.Month, now.Day).ToDateTime(TimeOnly.FromTimeSpan(schedule.StartTime)) - now;
                                                if (difference <= TimeSpan.Zero)
                                                {
                                                    difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                                }
                                            }
                                        }
                                        // 今日が実行予定日より前のとき
                                        else
                                        {
                                            // In January now.Month - 1 is 0. GetNextMonthDateTime
                                            // turns 0 into 1 and keeps the year, so this still
                                            // yields the current month.
                                            difference = GetNextMonthDateTime(schedule, now.Year, now.Month - 1) - now;
                                            // A wait that is not positive, for example when the
                                            // day was shifted to an earlier month end, falls back
                                            // to next month.
                                            if (difference <= TimeSpan.Zero)
                                            {
                                                difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                            }
                                        }
                                    }
                                }
                                // スケジュールが実行される前のとき
                                // 実行予定日が今日より前のとき
                                else if (schedule.MonthDay < now.Day)
                                {
                                    // A schedule that has not started follows the same three cases
                                    // as the started one, without the check on today's missed
                                    // instant.
                                    difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                }
                                // 実行予定日が今日のとき
                                else if (schedule.MonthDay == now.Day)
                                {
                                    // 次のスケジュール起動時間を待ち時間として設定
                                    difference = new DateOnly(now.Year, now.Month, now.Day).ToDateTime(TimeOnly.FromTimeSpan(schedule.StartTime)) - now;
                                    if (difference <= TimeSpan.Zero)
                                    {
                                        difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                    }
                                }
                                // 今日が実行予定日より前のとき
                                else
                                {
                                    difference = GetNextMonthDateTime(schedule, now.Year, now.Month - 1) - now;
                                    if (difference <= TimeSpan.Zero)
                                    {
                                        difference = GetNextMonthDateTime(schedule, now.Year, now.Month) - now;
                                    }
                                }
                                break;
                            // 「1回限り」のスケジュールについて
                            case SchedulePattern.Once:
                            // Any other pattern value is treated like Once. A once schedule gets a
                            // timer only while DoStart is true and its instant is ahead. A passed
                            // one is marked done without running, and one that was never started
                            // gets no timer.
                            default:
                                // スケジュールが実行開始しているとき
                                if (schedule.DoStart == true)
                                {
                                    DateTime tmpStartDateTime = schedule.StartDate.Add(schedule.StartTime);
                                    difference = tmpStartDateTime - now;
                                    // 実行日時を過ぎているときは実行済みにする
                                    if (difference <= TimeSpan.Zero)
                                    {
                                        schedule.DoStart = false;
                                        hasAvailable = true;
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                                break;
                        }
                        // AutoReset is false, so each timer fires once. Recurring schedules get
                        // their next wait from ExecuteSchedule when they fire.
                        System.Timers.Timer timer = new System.Timers.Timer() { AutoReset = false };
                        // System.Timers.Timer does not accept intervals above int.MaxValue
                        // milliseconds (about 24.8 days), so longer waits are split. For example,
                        // 30 days is 2,592,000,000 ms, which gives Interval 2,147,483,647 and
                        // remain 444,516,353; ExecuteSchedule uses remain to arm a second timer.
                        double sec = difference.TotalMilliseconds;
                        double remain = 0;
                        if (sec > int.MaxValue)
                        {
                            remain = sec - int.MaxValue;
                            timer.Interval = int.MaxValue;
                        }
                        else
                        {
                            timer.Interval = sec;
                        }
                        // The handler passes only the id and remain, and ExecuteSchedule reloads
                        // the schedule from the database by id when the timer fires.
                        timer.Elapsed += (sender, obj) =>
                        {
                            this.ExecuteSchedule(schedule.ScheduleId, remain);
                        };
                        schedules.Add(schedule.ScheduleId, timer);
                        timer.Start();
                    }
                    // DoStart changes are saved once for the whole batch. A failed save is
                    // ignored, and the timers already built stay in place.
                    if (hasAvailable)
                    {
                        try
                        {
                            _context.SaveChanges();
                        }
                        catch
                        {
                        }
                    }
                }

            }
            lock (_scheduleLock)
            {
                // The rebuilt map is published under the schedule lock, so the other methods work
                // on the new set from here on.
                this.Schedules = schedules;
            }
        }

        /// <summary>
        /// Finds the nearest listed weekday strictly after today and returns it at StartTime.
        /// Example: today is Wednesday and WeekDays holds Monday and Friday. Monday gives 1 - 3 =
        /// -2, which becomes 5, and Friday gives 2, so Friday is chosen. Today's own weekday counts
        /// as 7 days ahead, and an empty list also yields 7. now is passed by ref but is not
        /// changed.
        /// </summary>
        public static DateTime GetNextWeekDateTime(Schedule _schedule, ref DateTime now)
        {
            DateOnly today = new DateOnly(now.Year, now.Month, now.Day);
            int addWeekDay = 7;
            foreach (DayOfWeek week in _schedule.WeekDays)
            {
                int i = (int)week - (int)today.DayOfWeek;
                if (i > 0)
                {
                    if (addWeekDay > i)
                    {
                        addWeekDay = i;
                    }
                }
                else
                {
                    i = i + 7;
                    if (addWeekDay > i)
                    {
                        addWeekDay = i;
                    }
                }
            }

            return today.AddDays(addWeekDay).ToDateTime(TimeOnly.FromTimeSpan(_schedule.StartTime));
        }

        /// <summary>
        /// Returns the run instant in the month after the given one, rolling December into January
        /// of the next year. MonthDay 32 means the last day, and a day that exists is used as it
        /// is. A day the month lacks becomes the last day when DoLastDay is set, and otherwise the
        /// same day in the following month. Example: month 3 with MonthDay 31 leads to April, which
        /// has 30 days, so the result is April 30 with DoLastDay, else May 31.
        /// </summary>
        public static DateTime GetNextMonthDateTime(Schedule _schedule, int year, int month)
        {
            if (month == 12)
            {
                month = 1;
                year++;
            }
            else
            {
                month++;
            }
            // noL is the number of days in the target month.
            int noL = DateTime.DaysInMonth(year, month);
            if (_schedule.MonthDay == 32) // スケジュールに月末('32')が設定されているとき
            {
                return new DateOnly(year, month, noL).ToDateTime(TimeOnly.FromTimeSpan(_schedule.StartTime));
            }
            else if (_schedule.MonthDay <= noL) // 設定された月日が存在するとき
            {
                return new DateOnly(year, month, _schedule.MonthDay).ToDateTime(TimeOnly.FromTimeSpan(_schedule.StartTime));
            }
            else
            {
                // 実行予定日が存在しないため、月末として実行する（月末と同様）
                if (_schedule.DoLastDay)
                {
                    return new DateOnly(year, month, noL).ToDateTime(TimeOnly.FromTimeSpan(_schedule.StartTime));
                }
                // 実行予定日が存在しないため、次月の実行予定日を月間スケジュール実行予定日とする
                else
                {
                    month++;
                    return new DateOnly(year, month, _schedule.MonthDay).ToDateTime(TimeOnly.FromTimeSpan(_schedule.StartTime));
                }
            }
        }


        /// <summary>
        /// スケジュールを実行する処理
        /// タイマーの最長時間を越える場合には、そのままタイマー再登録し、最長時間オーバー分remain(ミリ秒)を起動時間にセットする
        /// そのときにはスケジュールを実行できないので処理は抜ける。起動時間がセットされたタイマーが
        /// イベント発行し、remainが0以下のときはこのイベントメソッドからスケジュール処理を起動する。
        /// </summary>
        /// <param name="id">スケジュールId</param>
        public void ExecuteSchedule(int id, double remain)
        {
            // First decides, under the schedule lock, whether this firing is only one leg of a
            // split wait. A positive remain rearms and returns, and a negative remain returns. An
            // id no longer in the map, because it was removed or rebuilt away, returns without
            // running.
            System.Timers.Timer timer;
            lock (_scheduleLock)
            {
                if (this.Schedules.ContainsKey(id))
                {
                    timer = this.Schedules[id];
                    // スケジュール実行待ち時間がタイマーの最長時間を超過する場合
                    if (remain > 0)
                    {
                        timer.Dispose();
                        // The new timer replaces the disposed one in the map, so RemoveSchedule
                        // and AddSchedule act on the live leg. Example: remain 3,000,000,000 gives
                        // interval int.MaxValue and leaves 852,516,353 for the next leg. That leg
                        // has interval 852,516,353 and remain 0, so the firing after it runs the
                        // schedule.
                        timer = new System.Timers.Timer() { AutoReset = false };
                        if (remain > int.MaxValue)
                        {
                            timer.Interval = int.MaxValue;
                            remain -= int.MaxValue;
                        }
                        else
                        {
                            timer.Interval = remain;
                            remain = 0;
                        }
                        // The handler captures the remain variable itself, so it sees the value
                        // updated above.
                        timer.Elapsed += (sender, obj) =>
                        {
                            this.ExecuteSchedule(id, remain);
                        };
                        Schedules[id] = timer;
                        timer.Start();
                        return;
                    }
                    else if (remain < 0)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            Schedule? schedule;
            ShutdownData.ShutdownParameter? parameter;
            RoleManager roleManager;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        // Single throws when the schedule row or the parameter row is missing; the
                        // catch then ends the run without acting.
                        schedule = _context.Schedules.Single(s => s.ScheduleId == id);
                        // DoStart is cleared as the schedule runs, so a later rebuild does not
                        // treat it as pending.
                        if (schedule.DoStart)
                        {
                            schedule.DoStart = false;
                            _context.SaveChanges();
                        }
                        // Shutdown parameters always come from the row with Id 1.
                        parameter = _context.ShutdownParameters.Single(p => p.Id == 1);
                    }
                    catch
                    {
                        return;
                    }
                }
            }
            // A weekly or monthly schedule gets its next run armed before this one's action runs.
            DateTime now = DateTime.Now;
            // AddSchedule replaces this id's current timer with one for the next run. Once
            // schedules are not rearmed, so their timer stays in the map.
            if (schedule.Pattern == SchedulePattern.Week)
            {
                AddSchedule(id, GetNextWeekDateTime(schedule, ref now) - now);
            }
            else if (schedule.Pattern == SchedulePattern.Month)
            {
                AddSchedule(id, GetNextMonthDateTime(schedule, now.Year, now.Month) - now);
            }
            // The schedule actions use the instance held by CommonDefine rather than calling
            // GetRoleManager.
            roleManager = CommonDefine.RoleManagerInstance;
            switch (schedule.Action) // スケジュールの動作区分
            {
                // 「スケジュールシャットダウン」の場合
                case ScheduleAction.OSShutdown:
                    // Skipped when a shutdown is already in progress; the weekly or monthly rearm
                    // above has still been done.
                    if (roleManager.IsShutdowning)
                    {
                        return;
                    }
                    ShutdownData.OSShutdownMode osShutdownMode = ShutdownData.OSShutdownMode.Shutdown;
                    Logger.Logger.LoggingEvent(new Logger.EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Localization.LocalizationDefine[Word.Schedule],
                        Data = schedule.Title,
                        EventMessage = Localization.LocalizationDefine[ShutdownBySchedule],
                        EventNum = ShutdownBySchedule,
                        Level = Warning,
                    });
                    // RestartTime is passed as scheduleTime, which Shutdown uses only when a
                    // primary schedules a delayed UPS stop.
                    roleManager.Shutdown(schedule.UPSStop, schedule.UPSStopPattern, parameter, schedule.RestartTime, osShutdownMode);
                    break;
                case ScheduleAction.FunctionTest:
                    // Function tests run only on the primary; for any other role this action does
                    // nothing.
                    if (roleManager.RoleType == RoleType.Primary)
                    {
                        if (UPSRedundant.IsRedundancyStarted) // UPSの冗長データを使用中の場合
                        {
                            // Each non-null redundant UPS is tested in turn, and its serial number
                            // is appended to the title so the log shows which unit a result
                            // belongs to. A return of 0 logs success, 3 logs the unsupported
                            // message, and any other value logs failure.
                            foreach (UPSInstance? instance in UPSRedundant.Instances)
                            {
                                if (instance != null)
                                {
                                    string msg = schedule.Title;
                                    OmronUPSApi.GetSerialNumber(instance._UPSHandle, out string serialNumber);
                                    msg = msg + "(" + serialNumber + ")";

                                    int ret = OmronUPSApi.FunctionTest(instance._UPSHandle);
                                    if (ret == 0)
                                    {
                                        Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                        {
                                            DateTime = DateTime.Now,
                                            Category = Localization.LocalizationDefine[Word.Schedule],
                                            Data = msg,
                                            EventMessage = Localization.LocalizationDefine[FunctionTestBySchedule],
                                            EventNum = FunctionTestBySchedule,
                                            Level = Information,
                                        });
                                    }
                                    else if (ret == 3)
                                    {
                                        Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                        {
                                            DateTime = DateTime.Now,
                                            Category = Localization.LocalizationDefine[Word.Schedule],
                                            Data = msg,
                                            EventMessage = Localization.LocalizationDefine[FunctionTestByScheduleUnsupported],
                                            EventNum = FunctionTestByScheduleUnsupported,
                                            Level = Warning,
                                        });
                                    }
                                    else
                                    {
                                        Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                        {
                                            DateTime = DateTime.Now,
                                            Category = Localization.LocalizationDefine[Word.Schedule],
                                            Data = msg,
                                            EventMessage = Localization.LocalizationDefine[FunctionTestByScheduleFailed],
                                            EventNum = FunctionTestByScheduleFailed,
                                            Level = Warning,
                                        });
                                    }
                                }
                            }
                        }
                        else // 通常のデータの場合
                        {
                            // Without redundancy the single UPS instance is tested with the same
                            // result mapping. If there is no instance, nothing is tested or
                            // logged.
                            UPSInstance? instance = UPSInstance.GetUPSInstance();
                            if (instance != null)
                            {
                                int ret = OmronUPSApi.FunctionTest(instance._UPSHandle);
                                if (ret == 0)
                                {
                                    Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Localization.LocalizationDefine[Word.Schedule],
                                        Data = schedule.Title,
                                        EventMessage = Localization.LocalizationDefine[FunctionTestBySchedule],
                                        EventNum = FunctionTestBySchedule,
                                        Level = Information,
                                    });
                                }
                                else if (ret == 3)
                                {
                                    Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Localization.LocalizationDefine[Word.Schedule],
                                        Data = schedule.Title,
                                        EventMessage = Localization.LocalizationDefine[FunctionTestByScheduleUnsupported],
                                        EventNum = FunctionTestByScheduleUnsupported,
                                        Level = Warning,
                                    });
                                }
                                else
                                {
                                    Logger.Logger.LoggingEvent(new Logger.EventLogger()
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Localization.LocalizationDefine[Word.Schedule],
                                        Data = schedule.Title,
                                        EventMessage = Localization.LocalizationDefine[FunctionTestByScheduleFailed],
                                        EventNum = FunctionTestByScheduleFailed,
                                        Level = Warning,
                                    });
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Arms a fresh one-shot timer for id, first stopping and disposing any existing one. Waits
        /// beyond int.MaxValue ms are split the same way as in InitialSchedule, and the whole swap
        /// happens inside the schedule lock.
        /// </summary>
        public void AddSchedule(int id, TimeSpan execTime)
        {
            lock (_scheduleLock)
            {
                if (this.Schedules.ContainsKey(id))
                {
                    System.Timers.Timer timer = this.Schedules[id];
                    if (timer.Enabled)
                    {
                        timer.Stop();
                    }
                    timer.Dispose();
                    this.Schedules.Remove(id);
                }

                System.Timers.Timer newTimer = new System.Timers.Timer() { AutoReset = false };
                double sec = execTime.TotalMilliseconds;
                double remain = 0.0;
                if (sec > int.MaxValue)
                {
                    remain = sec - int.MaxValue;
                    newTimer.Interval = int.MaxValue;
                }
                else
                {
                    newTimer.Interval = sec;
                }
                newTimer.Elapsed += (sender, obj) =>
                {
                    this.ExecuteSchedule(id, remain);
                };
                this.Schedules.Add(id, newTimer);
                newTimer.Start();
            }
        }

        /// <summary>
        /// Cancels the timer for id, and an unknown id is ignored. During a split wait the map
        /// holds the live leg, so that leg is the one cancelled.
        /// </summary>
        public void RemoveSchedule(int id)
        {
            lock (_scheduleLock)
            {
                if (this.Schedules.ContainsKey(id))
                {
                    System.Timers.Timer timer = this.Schedules[id];
                    timer.Stop();
                    this.Schedules.Remove(id);
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// True while the map holds any entry. Entries are removed only by RemoveSchedule, by
        /// AddSchedule before it re-adds, or by a rebuild, so a once timer that has already fired
        /// still counts.
        /// </summary>
        public bool IsScheduled()
        {
            bool result;
            lock (_scheduleLock)
            {
                result = this.Schedules.Count > 0;
            }
            return result;
        }
    }

}
