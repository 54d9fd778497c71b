/*
 * Keeps one object per connected UPS and turns the events passed to TransferEvent into status
 * bits, log entries, icon changes and shutdown decisions. Factory methods register units in a
 * static handle map and, in redundancy mode, in configured slots; each registration queues
 * Initial, which arms a ten-second timer that data packets restart and whose expiry runs
 * CheckTimeout. DispatchUPSEvent handles each event under one static lock. In single mode, power
 * and fault events go straight to UpsShutdown; in redundancy mode, helpers count failing or
 * stopped units against a threshold to choose between stopping one unit and shutting down the
 * system.
 */
using GARBEMEX.Common;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.CooperationShutdown;
using GARBEMEX.Service.LocalProcess;
using GARBEMEX.Service.Logger;
using PowerAttendant.Models;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using static GARBEMEX.Common.CommonDefine;
using Timer = System.Timers.Timer;

namespace GARBEMEX.UpsDataFactory
{
    /// <summary>
    /// Define UPSInstance class.
    /// </summary>
    public class UPSInstance
    {
        /// <summary>
        /// Define UPS connection timeout.
        /// </summary>
        private Timer _connectionTimer = new Timer { AutoReset = false, Interval = 10 * 1000, Enabled = false };
        /// <summary>
        /// Define UPS model.
        /// </summary>
        public string UpsModel;
        /// <summary>
        /// Define whether connection has been timeout or not.
        /// </summary>
        public bool IsConnectionTimeout = false;
        /// <summary>
        /// Define time event for checking connection status.
        /// </summary>
        private ElapsedEventHandler? _connectionMonitor = null;
        /// <summary>
        /// Define whether is three outlet UPS.
        /// </summary>
        public bool IsThreeConcent = false;
        /// <summary>
        /// Define battery abnormal status flags.
        /// </summary>
        public int BatteryStatus;
        /// <summary>
        /// Define EBM abnormal status flags.
        /// </summary>
        public int EBMStatus;
        /// <summary>
        /// Define UPS abnormal status flags.
        /// </summary>
        public int UPSStatus;
        /// <summary>
        /// Define concent A status.
        /// </summary>
        public string OutletAStatus = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Define concent B status.
        /// </summary>
        public string OutletBStatus = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Define concent C status.
        /// </summary>
        public string OutletCStatus = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Define battery level.
        /// </summary>
        public string BatteryLevel = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Define UPS current power status.
        /// </summary>
        public Word UPSPowerStatus = Word.Updating;
        /// <summary>
        /// Battery fault.
        /// </summary>
        private readonly int BatteryFault = 1 << 0;
        /// <summary>
        /// BMS over current.
        /// </summary>
        private readonly int BMSOverCurrent = 1 << 1;
        /// <summary>
        /// Battery over charge.
        /// </summary>
        private readonly int BatteryOverCharge = 1 << 2;
        /// <summary>
        /// Battery under charge.
        /// </summary>
        private readonly int BatteryUnderCharge = 1 << 3;
        /// <summary>
        /// Battery packet misconnection.
        /// </summary>
        private readonly int BatteryPacketMisconnection = 1 << 4;
        /// <summary>
        /// BMS internal error.
        /// </summary>
        private readonly int BMSInternalError = 1 << 5;
        /// <summary>
        /// Charger fail.
        /// </summary>
        private readonly int ChargerFail = 1 << 6;
        /// <summary>
        /// BMS cell over voltage.
        /// </summary>
        private readonly int BMSCellOverVoltage = 1 << 7;
        /// <summary>
        /// BMS cell under voltage.
        /// </summary>
        private readonly int BMSCellUnderVoltage = 1 << 8;
        /// <summary>
        /// EBM1 connection error.
        /// </summary>
        private readonly int EBM1BMSCommunicationError = 1 << 0;
        /// <summary>
        /// EBM1 internal error.
        /// </summary>
        private readonly int EBM1InternalError = 1 << 1;
        /// <summary>
        /// EBM1 over temperature.
        /// </summary>
        private readonly int EBM1OverTemperature = 1 << 2;
        /// <summary>
        /// EBM1 under temperature.
        /// </summary>
        private readonly int EBM1UnderTemperature = 1 << 3;
        /// <summary>
        /// EBM1 over voltage.
        /// </summary>
        private readonly int EBM1OverVoltage = 1 << 4;
        /// <summary>
        /// EBM1 under voltage.
        /// </summary>
        private readonly int EBM1UnderVoltage = 1 << 5;
        /// <summary>
        /// EBM1 over current.
        /// </summary>
        private readonly int EBM1OverCurrent = 1 << 6;
        /// <summary>
        /// EBM1 heatsink over temperature
        /// </summary>
        private readonly int EBM1HeatsinkOverTemperature = 1 << 7;
        /// <summary>
        /// EBM2 connection error.
        /// </summary>
        private readonly int EBM2BMSCommunicationError = 1 << 8;
        /// <summary>
        /// EBM2 internal error.
        /// </summary>
        private readonly int EBM2InternalError = 1 << 9;
        /// <summary>
        /// EBM2 over temperature.
        /// </summary>
        private readonly int EBM2OverTemperature = 1 << 10;
        /// <summary>
        /// EBM2 under temperature.
        /// </summary>
        private readonly int EBM2UnderTemperature = 1 << 11;
        /// <summary>
        /// EBM2 over voltage.
        /// </summary>
        private readonly int EBM2OverVoltage = 1 << 12;
        /// <summary>
        /// EBM2 under voltage.
        /// </summary>
        private readonly int EBM2UnderVoltage = 1 << 13;
        /// <summary>
        /// EBM2 over current.
        /// </summary>
        private readonly int EBM2OverCurrent = 1 << 14;
        /// <summary>
        /// EBM2 heatsink over temperature
        /// </summary>
        private readonly int EBM2HeatsinkOverTemperature = 1 << 15;
        /// <summary>
        /// EBM3 connection error.
        /// </summary>
        private readonly int EBM3BMSCommunicationError = 1 << 16;
        /// <summary>
        /// EBM3 internal error.
        /// </summary>
        private readonly int EBM3InternalError = 1 << 17;
        /// <summary>
        /// EBM3 over temperature.
        /// </summary>
        private readonly int EBM3OverTemperature = 1 << 18;
        /// <summary>
        /// EBM3 under temperature.
        /// </summary>
        private readonly int EBM3UnderTemperature = 1 << 19;
        /// <summary>
        /// EBM3 over voltage.
        /// </summary>
        private readonly int EBM3OverVoltage = 1 << 20;
        /// <summary>
        /// EBM3 under voltage.
        /// </summary>
        private readonly int EBM3UnderVoltage = 1 << 21;
        /// <summary>
        /// EBM3 over current.
        /// </summary>
        private readonly int EBM3OverCurrent = 1 << 22;
        /// <summary>
        /// EBM3 heatsink over temperature
        /// </summary>
        private readonly int EBM3HeatsinkOverTemperature = 1 << 23;
        /// <summary>
        /// Define battery life status.
        /// </summary>
        public Word BatteryLife = Word.BatteryNormal;
        /// <summary>
        /// Define EBM1 battery life status.
        /// </summary>
        public Word EBM1BatteryLife = Word.BatteryNormal;
        /// <summary>
        /// Define EBM2 battery life status.
        /// </summary>
        public Word EBM2BatteryLife = Word.BatteryNormal;
        /// <summary>
        /// Define EBM3 battery life status.
        /// </summary>
        public Word EBM3BatteryLife = Word.BatteryNormal;
        /// <summary>
        /// UPS fault status.
        /// </summary>
        private readonly int UPSFault = 1 << 0;
        /// <summary>
        /// Overload.
        /// </summary>
        private readonly int Overload = 1 << 1;
        /// <summary>
        /// Output voltage over.
        /// </summary>
        private readonly int OutputVoltageOver = 1 << 2;
        /// <summary>
        /// Output voltage low.
        /// </summary>
        private readonly int OutputVoltageLow = 1 << 3;
        /// <summary>
        /// DC bus voltage abnormal.
        /// </summary>
        private readonly int DCBusVoltageAbnormal = 1 << 4;
        /// <summary>
        /// Output short abnormal.
        /// </summary>
        private readonly int OutputShortAbnormal = 1 << 5;
        /// <summary>
        /// Battery disconnect.
        /// </summary>
        private readonly int BatteryDisconnect = 1 << 6;
        /// <summary>
        /// Over temperature.
        /// </summary>
        private readonly int OverTemperature = 1 << 8;
        /// <summary>
        /// Transformer abnormal
        /// </summary>
        private readonly int TransformerAbnormal = 1 << 15;
        /// <summary>
        /// Fan abnormal
        /// </summary>
        private readonly int FanAbnormal = 1 << 16;
        /// <summary>
        /// Input voltage.
        /// </summary>
        public string InputVoltage = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Output voltage.
        /// </summary>
        public string OutputVoltage = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Input frequency.
        /// </summary>
        public string InputFrequency = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Output frequency.
        /// </summary>
        public string OutputFrequency = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Output load.
        /// </summary>
        public string OutputLoad = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Internal temperature.
        /// </summary>
        public string InternalTemperature = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Battery volatage.
        /// </summary>
        public string BatteryVoltage = Localization.LocalizationDefine[Word.Updating];
        /// <summary>
        /// Define whether outlet A could be controlled.
        /// </summary>
        public bool ConcentACouldControll = true;
        /// <summary>
        /// Define whether frequency is supported.
        /// </summary>
        public bool FrequencySupported = true;
        /// <summary>
        /// Beep buzzer.
        /// </summary>
        public bool BeepBuzzerSupported = true;
        /// <summary>
        /// Function test.
        /// </summary>
        public bool DoFunctionTestSupported = true;
        /// <summary>
        /// UPS Handle.
        /// </summary>
        public readonly nint _UPSHandle;
        /// <summary>
        /// Connection type
        /// </summary>
        public readonly string ConnectionType;
        /// <summary>
        /// Serial port name given at creation. It is left empty when the caller passes none, as the
        /// default parameter does for USB connections, so it cannot be used to tell two USB units
        /// apart.
        /// </summary>
        public readonly string COMName;
        /// <summary>
        /// Guards _UPSList, the handle-to-instance map used in both single and redundancy modes. It
        /// is static, so every instance and every factory call serializes on it. DispatchUPSEvent
        /// reaches it inside _internalLock through GetUPSInstance, and
        /// DeleteUPSInstanceForRedundant and NewUPSInstanceForRedundant take it inside
        /// _reDundancyListLock, so that nesting order has to be kept.
        /// </summary>
        private static readonly object _listLock = new object();
        /// <summary>
        /// Guards the redundancy slot data: the Instances slots, ShutdownedSerials and the
        /// FullConnection update. It is taken inside _internalLock by the event helpers and inside
        /// _redundancyShutdownLock by StopShutdownUPS, and _listLock is only ever taken inside it,
        /// never the other way round.
        /// </summary>
        private static readonly object _reDundancyListLock = new object();
        /// <summary>
        /// UPS instance list.
        /// </summary>
        private static Dictionary<nint, UPSInstance> _UPSList = new Dictionary<nint, UPSInstance>();
        /// <summary>
        /// Define UPS rated voltage.
        /// </summary>
        public int RatedVoltage = 100;
        /// <summary>
        /// Define whether AC fail has happened.
        /// </summary>
        internal bool _acFailHappened = false;
        /// <summary>
        /// Define redundancy shutdown delay timer.
        /// </summary>
        private Timer? _redundancyDelayTimer = null;
        /// <summary>
        /// Define whether UPS has been shut down by an abnormal status in redundancy.
        /// </summary>
        private bool _redundancyAbnormalShutdown = false;
        /// <summary>
        /// Define whether waiting for output recovery after abnormal shutdown.
        /// </summary>
        private bool _waitAbnormalRecovery = false;
        /// <summary>
        /// Define internal lock
        /// </summary>
        private static readonly object _internalLock = new object();
        /// <summary>
        /// Serializes the checks and changes of redundancyDelayStarted, redundancyShutdownStarted
        /// and the delay timer in ShutdownUPSDelay, ShutdownUPS, ShutdownUPSWithoutDelay and
        /// StopShutdownUPS. Being static, a check for one unit waits for the same check on any
        /// other unit.
        /// </summary>
        private static readonly object _redundancyShutdownLock = new object();
        /// <summary>
        /// Set when a delayed stop of this unit has been scheduled. ShutdownUPS refuses to run
        /// unless it is set, and abnormalStatusToShutdown counts other units with it set as already
        /// failing. StopShutdownUPS and ResumeFromHibernate clear it.
        /// </summary>
        private bool redundancyDelayStarted = false;
        /// <summary>
        /// Set once this unit's output stop has begun, by ShutdownUPS or ShutdownUPSWithoutDelay.
        /// While set it blocks a second stop and any new delay; StopShutdownUPS, output recovery
        /// seen in DispatchUPSEvent and ResumeFromHibernate clear it.
        /// </summary>
        private bool redundancyShutdownStarted = false;
        /// <summary>
        /// Static: set when abnormalStatusToShutdown hands the whole system to
        /// UpsShutdown.AbnormalShutdown. While it is set, StopShutdownUPS does nothing, so a
        /// recovery event cannot cancel unit stops during that shutdown. Within this class only
        /// ResumeFromHibernate clears it.
        /// </summary>
        private static bool _isRedundancyOSShutdowning = false;
        /// <summary>
        /// Static: set when the AC-fail count reaches the threshold and cleared when recovery
        /// brings the count back to it. ShutdownUPS reads it to choose between ending the system
        /// wait for all remaining units and stopping this unit alone.
        /// </summary>
        private static bool _redundancyOSShutdownTrigger = false;
        /// <summary>
        /// Set by the BatteryLow event and cleared on AC recovery together with _acFailHappened;
        /// ResumeFromHibernate leaves it as it is.
        /// </summary>
        private bool _batteryLow = false;
        /// <summary>
        /// Set by addInstance when the reported model name contains the extended-battery model
        /// string. Only then does each data packet query the trace-ability output status, which can
        /// override the power status with OutputIsLocked.
        /// </summary>
        private bool _isEBM = false;
        /// <summary>
        /// Compared with the output voltage text after its decimal point is removed, not with volts
        /// as a decimal: "100.0" parses as 1000 and counts as output, while "2.5" parses as 25 and
        /// counts as standby.
        /// </summary>
        public static readonly int MinimumOutputVoltage = 30;
        /// <summary>
        /// Filled by Initial; it is set true only when the library query succeeds and reports 1,
        /// and stays false otherwise.
        /// </summary>
        public bool NotSupportODOS = false;
        /// <summary>
        /// Static: becomes true once every configured redundancy slot holds an instance. While it
        /// is false, empty slots count as failing units in the threshold checks. Within this class
        /// it is only ever set to true.
        /// </summary>
        public static bool FullConnection = false;

        /// <summary>
        /// Create an UPS instance.
        /// </summary>
        /// <param name="handle">UPS handle.</param>
        /// <param name="connectiontype">Connection type.</param>
        /// <param name="com">COM port name.</param>
        private UPSInstance(nint handle, string connectiontype, string com = "")
        {
            // Handle, port and connection type are fixed for the object's life. The timeout
            // handler is only created here; Initial attaches it to the timer, so no timeout can
            // fire for a unit whose Initial has not started.
            _UPSHandle = handle;
            COMName = com;
            ConnectionType = connectiontype;
            // The delegate is kept in a field so Initial attaches this same handler object to the
            // connection timer.
            _connectionMonitor = new ElapsedEventHandler(CheckTimeout);
        }

        /// <summary>
        /// Disconnect function.
        /// </summary>
        private static void disconnectProcess()
        {
            ExternalSetting? es;
            // The database context is created and disposed inside DbLock so only one thread uses
            // the database at a time; the external program runs after the lock is released, so its
            // run time does not hold up other database readers.
            lock (MvcGARBEMEXContext.DbLock)
            {
                // Get an instance of ExternalSetting as es.
                using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                // SingleOrDefault gives null when no setting exists for the connection-error event
                // and throws if more than one row has that event.
                es = _context.ExternalSetting.SingleOrDefault(x => x.Event == Word.ConnectionError);
            }

            if (es != null)
            {
                // A missing program path is passed as an empty string; what RunProcess does with
                // it is decided there.
                LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout);
            }
        }

        /// <summary>
        /// Add instance of ups in list.
        /// </summary>
        /// <param name="instance">Instance of UPS.</param>
        private static void addInstance(ref UPSInstance instance)
        {
            // Indexing by handle adds or replaces, so a repeated handle overwrites the earlier
            // entry instead of throwing as Add would. NewUPSInstance already holds _listLock when
            // it calls here; Monitor locks are re-entrant on one thread, so taking it again does
            // not block.
            lock (_listLock)
            {
                _UPSList[instance._UPSHandle] = instance;
            }
            // The log data is the connection type, with the serial in brackets only when the
            // library returns 0, e.g. "USB" becomes "USB(<serial>)"; on failure just the type is
            // logged.
            string conType = instance.ConnectionType;
            if (OmronUPSApi.GetSerialNumber(instance._UPSHandle, out string serial) == 0)
            {
                conType += $"({serial})";
            }
            // The connection is logged before Initial is queued, so this entry comes before any
            // timeout or reading that Initial's timer and queries lead to.
            Logger.LoggingEvent(new EventLogger()
            {
                DateTime = DateTime.Now,
                Category = Localization.LocalizationDefine[Word.UPS],
                EventMessage = Localization.LocalizationDefine[Word.UPSConnected],
                EventNum = Word.UPSConnected,
                Data = conType,
                Level = Word.Information
            });
            // Windows only
            // Collect con established event.
            if (OperatingSystem.IsWindows())
            {
                ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionEstablished]], EventLogEntryType.Information, 1002);  
            }

            // Initial UPS when UPS is connected.
            Task.Run(instance.Initial);

            // The instance is already in _UPSList here and Initial is already queued, so events
            // dispatched before this check completes see _isEBM as false.
            if (OmronUPSApi.GetModelName(instance._UPSHandle, out string upsModel) == 0)
            {
                // Using ?. with == true treats a null model name as not matching instead of
                // throwing.
                if (upsModel?.Contains("BV100RE") == true)
                {
                    instance._isEBM = true;
                }
            }
        }

        /// <summary>
        /// Create an instance of ups for ui
        /// </summary>
        /// <param name="handle">handle</param>
        /// <returns></returns>
        public static UPSInstance NewUPSInstance(nint handle, string connectiontype, string com = "")
        {
            // Single-UPS factory: at most one instance is kept, so any existing entry is torn down
            // before the new one is added. Removal and insertion happen under one hold of
            // _listLock, so TransferEvent and GetUPSInstance never see the map between the two.
            UPSInstance instance;
            lock (_listLock)
            {
                // Only the first entry is finished, closed and logged; the Clear below drops any
                // other entries without those steps.
                if (_UPSList.Count != 0)
                {
                    // Stop monitor UPS data when UPS is disconnected.
                    Logger.StopMonitorUPSData();
                    // Finish stops the old unit's timers so it can no longer report a timeout or
                    // run a delayed stop after it has been replaced.
                    var outdatedInstance = _UPSList.First().Value;
                    outdatedInstance.Finish();
                    // Only COM connections are closed here; a USB handle is not closed by this
                    // method.
                    if(outdatedInstance.ConnectionType == "COM")
                    {
                        OmronUPSApi.CloseCOM(outdatedInstance._UPSHandle);
                    }
                    // The replaced unit is logged as disconnected with its connection type only,
                    // without its serial.
                    Logger.LoggingEvent(new EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Localization.LocalizationDefine[Word.UPS],
                        EventMessage = Localization.LocalizationDefine[Word.UPSDisconnected],
                        EventNum = Word.UPSDisconnected,
                        Data = outdatedInstance.ConnectionType,
                        Level = Word.Warning
                    });
                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.UPSDisconnected]], EventLogEntryType.Warning, 2010);
                    }

                    
                    // Clearing removes the old handle, so later TransferEvent calls carrying it
                    // are ignored.
                    _UPSList.Clear();
                }
                // Created and registered while _listLock is still held, so the map goes straight
                // from the old unit to the new one.
                instance = new UPSInstance(handle, connectiontype, com);
                addInstance(ref instance);
            }
            // Icon refresh and monitor start run after the lock is released, so they do not hold
            // up event dispatch for the new unit.
            IconManager iconManager = IconManager.GetInstance();
            iconManager.UpdateIcon();

            // Start to monitor UPS data when UPS is connected.
            Logger.StartMonitorUPSData();
            Logger.StartMonitorEBMData();

            // The instance is returned while Initial may still be running on a pool thread, so its
            // capability flags and outlet states can still hold their defaults.
            return instance;
        }

        /// <summary>
        /// Create an instance of ups for Redundant.
        /// </summary>
        /// <param name="handle">handle</param>
        /// <returns></returns>
        public static bool NewUPSInstanceForRedundant(nint handle,string connectiontype,string serialNum, string com = "")
        {
            // Accepts a connection only when it matches the slot configured for serialNum: a USB
            // slot accepts any USB connection, other slots only the same port name. serialNum must
            // be in GlobalSerials, since IndexOf would return -1 and the list index would then
            // throw.
            UPSInstance? instance = null;
            bool success = false;
            // Stays -1 when the connection does not match; it is only used inside the success
            // branch.
            int index = -1;
            // Example: with GlobalSerials [S1, S2] and GlobalCOMs [USB, COM3], serial S2 arriving
            // on port COM3 succeeds with index 1, while S2 arriving over USB with an empty port
            // fails because "COM3" differs from "".
            string upsCon = PowerAttendant.Models.UPSRedundant.GlobalCOMs[PowerAttendant.Models.UPSRedundant.GlobalSerials.IndexOf(serialNum)];
            if (upsCon == "USB")
            {
                // A USB slot matches on connection type alone, so the caller's serial decides
                // which slot a USB unit fills.
                if (connectiontype == upsCon)
                {
                    success = true;
                    index = PowerAttendant.Models.UPSRedundant.GlobalSerials.IndexOf(serialNum);
                }
            }
            else
            {
                // A non-USB slot stores a port name and needs exactly the same com value.
                if(upsCon == com)
                {
                    success = true;
                    index = PowerAttendant.Models.UPSRedundant.GlobalSerials.IndexOf(serialNum);
                }
            }

            if (success)
            {
                // A reconnected unit is no longer timed out either; taken before, not inside,
                // _reDundancyListLock, which DispatchUPSEvent takes inside _internalLock.
                lock (_internalLock)
                {
                    PowerAttendant.Models.UPSRedundant.TimeoutSerials.Remove(serialNum);
                }
                // The slot, the shut-down list and FullConnection are changed in one hold of the
                // lock, so threshold checks never see a unit registered in one place but not the
                // other.
                lock (_reDundancyListLock)
                {
                    // The new object fills this serial's slot and is also registered in _UPSList
                    // by handle, so events for it reach DispatchUPSEvent.
                    instance = new UPSInstance(handle, connectiontype, com);
                    addInstance(ref instance); 
                    PowerAttendant.Models.UPSRedundant.Instances[index] = instance;
                    // A reconnected unit no longer counts as shut down in the threshold checks.
                    if(PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serialNum))
                    {
                        PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Remove(serialNum);
                    }

                    // Only the first GlobalSerials.Count slots are scanned; a single empty slot
                    // leaves FullConnection as it was.
                    bool fullOrNot = true;
                    for (int i = 0; i < PowerAttendant.Models.UPSRedundant.GlobalSerials.Count; i++)
                    {
                        if (PowerAttendant.Models.UPSRedundant.Instances[i] == null)
                        {
                            fullOrNot = false;
                            break;
                        }
                    }

                    if (fullOrNot)
                    {
                        FullConnection = true;
                    }
                }
                // Icon refresh and monitoring start run on every accepted reconnection, outside
                // the redundancy lock.
                IconManager iconManager = IconManager.GetInstance();
                iconManager.UpdateIcon();
                // Start to monitor UPS data when UPS is connected.

                Logger.StartMonitorUPSData();  
                Logger.StartMonitorEBMData();
            }

            // The configuration is read after the locks above are released, so no database access
            // happens while _reDundancyListLock is held; it is read even for a rejected connection
            // but only used for an accepted one.
            PowerAttendant.Models.UPSRedundant configuration;
            ExternalSetting? ess;
            lock (MvcGARBEMEXContext.DbLock)
            {
                // Get an instance of UPSRedundant as configuration.
                using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                // FirstOrDefault returns the first redundancy row; statusToRecovery reads its
                // Threshold.
                configuration = _context.UPSRedundant.FirstOrDefault();
                ess = _context.ExternalSetting.SingleOrDefault(x => x.Event == Word.PowerRecovery);
            }

            // reconnect true runs the threshold check for this unit but, when the count equals the
            // threshold, skips the recovery icon, client message and recovery tasks, unless the
            // check finds this unit still listed as shut down.
            if (instance != null)
            {
                // Change function of UPS class instance by status 
                instance.statusToRecovery(configuration, ess, true);                  
            }

            // false means the slot data was not touched.
            return success;
        }

        /// <summary>
        /// delete UPS instance
        /// </summary>
        /// <param name="handle"></param>
        public static void DeleteUPSInstance(nint handle)
        {
            // Single-mode removal; unknown handles are ignored. The entry stays in _UPSList until
            // the final Remove, so the log line can still read its connection type.
            lock (_listLock)
            {
                // Find an UPS instance in list via handle.
                var instance = _UPSList.ContainsKey(handle);
                if (instance)
                {
                    // Stop monitor UPS data when UPS is disconnected.
                    Logger.StopMonitorUPSData();
                    // Both data monitors are stopped on removal, before the unit's timers are
                    // stopped.
                    Logger.StopMonitorEBMData();
                    var item = _UPSList[handle];
                    // The serial is read before the port is closed. When the call fails and serial
                    // is null or empty, the log shows only the connection type.
                    OmronUPSApi.GetSerialNumber(item._UPSHandle, out string serial);
                    // Finish stops the connection timer, so no timeout is reported for a unit that
                    // is being removed.
                    item.Finish();
                    if (item.ConnectionType == "COM")
                    {
                        OmronUPSApi.CloseCOM(item._UPSHandle);
                    }
                    // The icon goes to disconnected at once, and unlike a timeout no
                    // connection-error program is run.
                    IconManagerInstance.SendIconEvent(IconManager.IconEvent.Disconnected, "");
                    Logger.LoggingEvent(new EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Localization.LocalizationDefine[Word.UPS],
                        EventMessage = Localization.LocalizationDefine[Word.UPSDisconnected],
                        EventNum = Word.UPSDisconnected,
                        Data = _UPSList[handle].ConnectionType + (string.IsNullOrEmpty(serial) ? string.Empty : $"({serial})"),
                        Level = Word.Warning
                    });
                    // Windows only
                    // Disconnect event.
                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionError]], EventLogEntryType.Warning, 2010);
                    }
                    _UPSList.Remove(handle);
                }
            }
        }

        /// <summary>
        /// delete UPS instance
        /// </summary>
        /// <param name="handle"></param>
        public static void DeleteUPSInstanceForRedundant(nint handle)
        {
            // Removes one unit from its redundancy slot. The whole body runs under
            // _reDundancyListLock so slot counting, index lookup and clearing the slot see one
            // state; _listLock is nested inside for the dictionary removal.
            lock (_reDundancyListLock)
            {
                // Find an UPS instance in list via handle.
                var instance = _UPSList.ContainsKey(handle);
                if (instance)
                {
                    // Counts occupied slots. When the unit being removed is the only one left
                    // (count 1), monitoring stops and the icon shows disconnected; with two or
                    // more occupied, the remaining units keep the display.
                    int count = 0;
                    foreach(var slot in PowerAttendant.Models.UPSRedundant.Instances)
                    {
                        if (slot != null)
                        {
                            count++;
                        }
                    }
                    if (count == 1)
                    {
                        // Stop monitor UPS data when UPS is disconnected.
                        Logger.StopMonitorUPSData();
                        Logger.StopMonitorEBMData();
                        IconManagerInstance.SendIconEvent(IconManager.IconEvent.Disconnected, "");
                    }
                    var item = _UPSList[handle];
                    item.Finish();
                    string consoleCon = _UPSList[handle].ConnectionType;
                    // IndexOf finds the slot by reference; the unit being removed must still be in
                    // Instances, since an index of -1 would make the next line throw.
                    int index = PowerAttendant.Models.UPSRedundant.Instances.IndexOf(item);
                    string consoleSer = PowerAttendant.Models.UPSRedundant.GlobalSerials[index];
                    consoleCon += $"({consoleSer})";
                    // Only COM units are closed and reported through MessageHub, with false and
                    // the slot's configured serial; a USB unit is logged but not closed here.
                    if (item.ConnectionType == "COM")
                    {
                        OmronUPSApi.CloseCOM(item._UPSHandle);
                        MessageHub.DisconnectedEvent(false, consoleSer);
                    }
                    Logger.LoggingEvent(new EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Localization.LocalizationDefine[Word.UPS],
                        EventMessage = Localization.LocalizationDefine[Word.UPSDisconnected],
                        EventNum = Word.UPSDisconnected,
                        Data = consoleCon,
                        Level = Word.Warning
                    });
                    // Windows only
                    // Disconnect event.
                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionError]], EventLogEntryType.Warning, 2010);
                    }
                    lock (_listLock)
                    {
                        _UPSList.Remove(handle);
                    }
                    // Emptying the slot makes this serial count as an absent unit in the threshold
                    // checks while FullConnection is false.
                    PowerAttendant.Models.UPSRedundant.Instances[index] = null;
                }
            }
        }

        /// <summary>
        /// Get an UPSInstance from current list
        /// </summary>
        /// <returns></returns>
        public static UPSInstance? GetUPSInstance()
        {
            // Returns the unit the UI shows: in running redundancy mode the slot whose serial is
            // MainUPSSerial, otherwise the first map entry. Null is returned when the main serial
            // is not configured, its slot is empty, or no UPS is connected.
            UPSInstance? instance;
            if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted) 
            {
                // IndexOf gives -1 when MainUPSSerial is not one of the configured serials.
                int index = PowerAttendant.Models.UPSRedundant.GlobalSerials.IndexOf(PowerAttendant.Models.UPSRedundant.MainUPSSerial);
                if (index == -1)
                {
                    instance = null;
                }
                else
                {
                    // The slot can be null while the main unit is disconnected.
                    instance = PowerAttendant.Models.UPSRedundant.Instances[index];
                }
            }
            else
            {
                lock (_listLock)
                {
                    if (_UPSList.Count() != 0)
                    {
                        // In single mode NewUPSInstance keeps at most one entry, so First is that
                        // unit.
                        instance = _UPSList.First().Value;
                    }
                    else
                    {
                        instance = null;
                    }
                }
            }
            
            return instance;
        }

        /// <summary>
        /// Get connecting UPS list
        /// </summary>
        /// <returns> List item of UPS </returns>
        public static Dictionary<nint, UPSInstance> GetConnectingUPSList()
        {
             // Returns the same dictionary object that the factory methods change, not a copy, so
             // callers see later additions and removals.
             return _UPSList;
        }

        /// <summary>
        /// Define initialize function for updating UPS status from lib.
        /// </summary>
        public void Initial()
        {
            // Runs on a pool thread queued by addInstance. It first arms the ten-second one-shot
            // connection timer, then asks the library for each capability; each flag keeps its
            // default unless the call returns 0. i counts failed outlet reads.
            int i = 0;
            // Create connection timer
            _connectionTimer.Elapsed += _connectionMonitor;
            _connectionTimer.Start();
            // Check multi-outlet
            if (OmronUPSApi.IsMultiOutlet(_UPSHandle, out int isThreeConcent) == 0)
            {
                // The library reports 1 for yes; any other value is taken as no.
                IsThreeConcent = (isThreeConcent == 1);
            }
            // Check outlet A is available to control.
            if (OmronUPSApi.IsControllableA(_UPSHandle, out int isControllable) == 0)
            {
                // Decides whether OutletAStatus is read from the outlet query here or derived from
                // output voltage and AC state in DispatchUPSEvent.
                ConcentACouldControll = (isControllable == 1);
            }
            // Check frequency is supported.
            if (OmronUPSApi.IsFrequencySupported(_UPSHandle, out int isFrequencySupported) == 0)
            {
                FrequencySupported = (isFrequencySupported == 1);
            }
            if (OmronUPSApi.IsNotSupportODOS(_UPSHandle, out int isSupportODOS) == 0)
            {
                NotSupportODOS = (isSupportODOS == 1);
            }
            // Check concent is supports beep buzzer
            if (OmronUPSApi.IsBeepBuzzerSupported(_UPSHandle, out int isBeepBuzzerSupported) == 0)
            {
                BeepBuzzerSupported = (isBeepBuzzerSupported == 1);
            }
            // Check concent is supports function test
            if (OmronUPSApi.IsDoFunctionTestSupported(_UPSHandle, out int isDoFunctionTestSupported) == 0)
            {
                DoFunctionTestSupported = (isDoFunctionTestSupported == 1);
            }
            // Unlike the flags above, RatedVoltage and UpsModel are written through out whatever
            // the return code, so a failed call can replace the default of 100 and leave the model
            // null.
            OmronUPSApi.GetRatedVoltage(_UPSHandle, out RatedVoltage);

            OmronUPSApi.GetModelName(_UPSHandle, out UpsModel);
            int getInfo = 0;
            // Reads outlet states up to 5 times, sleeping 100 ms after each failure, so at most
            // about half a second is spent; if all 5 reads fail, the outlet fields keep the
            // Updating text.
            while(i < 5)
            {
                // All three outlet states come from one call; a non-zero return counts as a failed
                // read.
                getInfo = OmronUPSApi.GetAllOutletsStatus(_UPSHandle, out int statusA, out int statusB, out int statusC);
                if (getInfo != 0)
                {
                    i++;
                    Thread.Sleep(100);
                    continue;
                }
                else if (ConcentACouldControll)
                {
                    // When outlet A can be controlled, its reported state is used; otherwise
                    // OutletAStatus is left for DispatchUPSEvent to set from output voltage and AC
                    // state.
                    OutletAStatus = (statusA == 1) ? "ON" : "OFF";
                    OutletBStatus = (statusB == 1) ? "ON" : "OFF";
                    OutletCStatus = (statusC == 1) ? "ON" : "OFF";
                }
                else
                {
                    OutletBStatus = (statusB == 1) ? "ON" : "OFF";
                    OutletCStatus = (statusC == 1) ? "ON" : "OFF";
                }
                // One successful read ends the loop.
                break;
            }
        }

        /// <summary>
        /// Check the UPS is timeout or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CheckTimeout(object? sender, EventArgs e)
        {
            // Runs on the timer's thread once ten seconds pass without a data packet restarting
            // the timer. In single mode the disconnect is reported only while the unit is not
            // already flagged; in running redundancy mode the slot's serial is recorded so
            // DispatchUPSEvent can report the reconnection.
            if (!IsConnectionTimeout && !PowerAttendant.Models.UPSRedundant.IsRedundancy)
            {
                // Set connection status to timeout.
                string conType = ConnectionType;
                // The log data gets the device serial in brackets only when the library returns 0.
                if (OmronUPSApi.GetSerialNumber(_UPSHandle, out string serial) == 0)
                {
                    conType += $"({serial})";
                }
                // The connection-error program runs on a pool thread, so its database read and
                // process run do not delay the rest of the report.
                Task.Run(() => disconnectProcess());
                if (OperatingSystem.IsWindows())
                {
                    // Collect con lost event.
                    ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionError]], EventLogEntryType.Warning, 2010);
                }
                // Record event.
                Logger.LoggingEvent(new EventLogger()
                {
                    DateTime = DateTime.Now,
                    Category = Localization.LocalizationDefine[Word.UPS],
                    EventMessage = Localization.LocalizationDefine[Word.ConnectionTimeoutEvent],
                    EventNum = Word.ConnectionTimeoutEvent,
                    Data = conType,
                    Level = Word.Warning
                });
                // The parameterless call is used for the single unit; the redundancy branch below
                // passes true and a serial.
                MessageHub.DisconnectedEvent();
                // Send icon event
                IconManager iconManager = IconManager.GetInstance();
                iconManager.SendIconEvent(IconManager.IconEvent.Disconnected, "");
            }
            // Set in every mode, including redundancy that has not started, so the next data
            // packet clears it through DispatchUPSEvent.
            IsConnectionTimeout = true;

            // When using the Redundant UPS, check whether any UPSes are experiencing a connection timeout
            // and add them to the TimeoutSerials list.
            if (PowerAttendant.Models.UPSRedundant.IsRedundancy && PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
            {
                // Only a unit that still occupies a slot is reported; once
                // DeleteUPSInstanceForRedundant has emptied the slot, IndexOf returns -1 and only
                // the flag above is set.
                int index = PowerAttendant.Models.UPSRedundant.Instances.IndexOf(this);
                if (index != -1)
                {
                    // The log shows the serial read from the device, while TimeoutSerials below
                    // stores the serial configured for the slot.
                    string conType = ConnectionType;
                    if (OmronUPSApi.GetSerialNumber(_UPSHandle, out string serial) == 0)
                    {
                        conType += $"({serial})";
                    }
                    // Record event.
                    Logger.LoggingEvent(new EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Localization.LocalizationDefine[Word.UPS],
                        EventMessage = Localization.LocalizationDefine[Word.ConnectionTimeoutEvent],
                        EventNum = Word.ConnectionTimeoutEvent,
                        Data = conType,
                        Level = Word.Warning
                    });
                    Task.Run(() => disconnectProcess());
                    if (OperatingSystem.IsWindows())
                    {
                        // Collect con lost event.
                        ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionError]], EventLogEntryType.Warning, 2010);
                    }

                    // Passes true with the slot's configured serial, where
                    // DeleteUPSInstanceForRedundant passes false for a closed COM port.
                    MessageHub.DisconnectedEvent(true, PowerAttendant.Models.UPSRedundant.GlobalSerials[index]);

                    // Send icon event
                    IconManager iconManager = IconManager.GetInstance();
                    // The icon turns disconnected even when other redundant units still send data;
                    // DispatchUPSEvent refreshes it only once TimeoutSerials is empty again.
                    iconManager.SendIconEvent(IconManager.IconEvent.Disconnected, "");

                    // DispatchUPSEvent reads and removes the list under _internalLock.
                    lock (_internalLock)
                    {
                        // Add does not check for duplicates; the timer fires again only after a
                        // data packet restarts it, and that packet removes the serial first.
                        PowerAttendant.Models.UPSRedundant.TimeoutSerials.Add(PowerAttendant.Models.UPSRedundant.GlobalSerials[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Finish instance.
        /// </summary>
        public void Finish()
        {
            // Stops the timers so a removed or replaced unit raises no timeout or delayed stop.
            // The delay timer is stopped, disposed and dropped only while it is still enabled.
            _connectionTimer.Stop();

            if (_redundancyDelayTimer != null && _redundancyDelayTimer.Enabled)
            {
                _redundancyDelayTimer.Stop();
                _redundancyDelayTimer.Dispose();
                _redundancyDelayTimer = null;
            }
        }

        /// <summary>
        /// Transmit event to UPS instance.
        /// </summary>
        /// <param name="handle">UPS handle.</param>
        /// <param name="UPSEvent">UPS event.</param>
        /// <param name="data">UPS status.</param>
        public static void TransferEvent(nint handle, int UPSEvent, nint data)
        {
            // Entry point for events keyed by handle. Events for handles not in _UPSList are
            // ignored. Each event is queued to the thread pool, so the caller returns at once;
            // DispatchUPSEvent then runs them one at a time under _internalLock, though the pool
            // does not promise that queued events take that lock in arrival order.
            UPSInstance ups;
            lock (_listLock)
            {
                if (_UPSList.ContainsKey(handle))
                {
                    ups = _UPSList[handle];
                    // ups is read under _listLock and captured by the lambda, so a later removal
                    // from the map does not change which object handles this event.
                    Task.Run(() => ups.DispatchUPSEvent(UPSEvent, data));
                }     
            }         
        }

        /// <summary>
        /// Log EBM event.
        /// </summary>
        /// <param name="EBMNumber">EBM1, EBM2, EBM3.</param>
        /// <param name="upsEvent">UPS event.</param>
        private void LogEBMEvent(Word EBMNumber, UPSEvent upsEvent)
        {
            // Writes one log entry for an extended battery module: the module's own serial goes in
            // Data and the module word becomes the category. The serial stays null when EBMNumber
            // is not one of the three module words.
            string? serialNumber = null;
            switch (EBMNumber)
            {
                case Word.ExtendedBattery1:
                    OmronUPSApi.GetEBM1SerialNumber(_UPSHandle, out serialNumber);
                    break;
                case Word.ExtendedBattery2:
                    OmronUPSApi.GetEBM2SerialNumber(_UPSHandle, out serialNumber);
                    break;
                case Word.ExtendedBattery3:
                    OmronUPSApi.GetEBM3SerialNumber(_UPSHandle, out serialNumber);
                    break;
            }

            Word eventNumber;
            Word level;
            // The three per-module variants of each condition share one message and level, so only
            // the category tells the modules apart. Faults log as Error, recoveries and
            // replacement as Information, the replace warning as Warning.
            switch (upsEvent)
            {
                case UPSEvent.EV1BMSCommunicationError:
                case UPSEvent.EV2BMSCommunicationError:
                case UPSEvent.EV3BMSCommunicationError:
                    level = Word.Error;
                    eventNumber = Word.BMSCommunicationErrorEvent;
                    break;
                case UPSEvent.EV1BMSCommunicationErrorRecovery:
                case UPSEvent.EV2BMSCommunicationErrorRecovery:
                case UPSEvent.EV3BMSCommunicationErrorRecovery:
                    level = Word.Information;
                    eventNumber = Word.BMSCommunicationErrorEventRecovery;
                    break;
                case UPSEvent.EV1EBMInternalError:
                case UPSEvent.EV2EBMInternalError:
                case UPSEvent.EV3EBMInternalError:
                    level = Word.Error;
                    eventNumber = Word.EBMInternalErrorEvent;
                    break;
                case UPSEvent.EV1EBMInternalErrorRecovery:
                case UPSEvent.EV2EBMInternalErrorRecovery:
                case UPSEvent.EV3EBMInternalErrorRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMInternalErrorEventRecovery;
                    break;
                case UPSEvent.EV1EBMCellOverTemperature:
                case UPSEvent.EV2EBMCellOverTemperature:
                case UPSEvent.EV3EBMCellOverTemperature:
                    level = Word.Error;
                    eventNumber = Word.EBMCellOverTemperatureEvent;
                    break;
                case UPSEvent.EV1EBMCellOverTemperatureRecovery:
                case UPSEvent.EV2EBMCellOverTemperatureRecovery:
                case UPSEvent.EV3EBMCellOverTemperatureRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMCellOverTemperatureEventRecovery;
                    break;
                case UPSEvent.EV1EBMCellUnderTemperature:
                case UPSEvent.EV2EBMCellUnderTemperature:
                case UPSEvent.EV3EBMCellUnderTemperature:
                    level = Word.Error;
                    eventNumber = Word.EBMCellUnderTemperatureEvent;
                    break;
                case UPSEvent.EV1EBMCellUnderTemperatureRecovery:
                case UPSEvent.EV2EBMCellUnderTemperatureRecovery:
                case UPSEvent.EV3EBMCellUnderTemperatureRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMCellUnderTemperatureEventRecovery;
                    break;
                case UPSEvent.EV1EBMCellOverVoltage:
                case UPSEvent.EV2EBMCellOverVoltage:
                case UPSEvent.EV3EBMCellOverVoltage:
                    level = Word.Error;
                    eventNumber = Word.EBMCellOverVoltageEvent;
                    break;
                case UPSEvent.EV1EBMCellOverVoltageRecovery:
                case UPSEvent.EV2EBMCellOverVoltageRecovery:
                case UPSEvent.EV3EBMCellOverVoltageRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMCellOverVoltageEventRecovery;
                    break;
                case UPSEvent.EV1EBMCellUnderVoltage:
                case UPSEvent.EV2EBMCellUnderVoltage:
                case UPSEvent.EV3EBMCellUnderVoltage:
                    level = Word.Error;
                    eventNumber = Word.EBMCellUnderVoltageEvent;
                    break;
                case UPSEvent.EV1EBMCellUnderVoltageRecovery:
                case UPSEvent.EV2EBMCellUnderVoltageRecovery:
                case UPSEvent.EV3EBMCellUnderVoltageRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMCellUnderVoltageEventRecovery;
                    break;
                case UPSEvent.EV1EBMOverCurrent:
                case UPSEvent.EV2EBMOverCurrent:
                case UPSEvent.EV3EBMOverCurrent:
                    level = Word.Error;
                    eventNumber = Word.EBMOverCurrentEvent;
                    break;
                case UPSEvent.EV1EBMOverCurrentRecovery:
                case UPSEvent.EV2EBMOverCurrentRecovery:
                case UPSEvent.EV3EBMOverCurrentRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMOverCurrentEventRecovery;
                    break;
                case UPSEvent.EV1EBMHeatsinkOverTemperature:
                case UPSEvent.EV2EBMHeatsinkOverTemperature:
                case UPSEvent.EV3EBMHeatsinkOverTemperature:
                    level = Word.Error;
                    eventNumber = Word.EBMHeatSinkOverTemperatureEvent;
                    break;
                case UPSEvent.EV1EBMHeatsinkOverTemperatureRecovery:
                case UPSEvent.EV2EBMHeatsinkOverTemperatureRecovery:
                case UPSEvent.EV3EBMHeatsinkOverTemperatureRecovery:
                    level = Word.Information;
                    eventNumber = Word.EBMHeatSinkOverTemperatureEventRecovery;
                    break;
                case UPSEvent.EV1EBMBatteryReplaceWarning:
                case UPSEvent.EV2EBMBatteryReplaceWarning:
                case UPSEvent.EV3EBMBatteryReplaceWarning:
                    level= Word.Warning;
                    eventNumber = Word.BatteryReplaceWarningEvent;
                    break;
                case UPSEvent.EV1EBMBatteryReplaced:
                case UPSEvent.EV2EBMBatteryReplaced:
                case UPSEvent.EV3EBMBatteryReplaced:
                    level = Word.Information;
                    eventNumber = Word.BatteryReplaced;
                    break;
                // Events with no mapping are still logged, as UnexpectedError at Error level,
                // rather than dropped.
                default:
                    level = Word.Error;
                    eventNumber = Word.UnexpectedError;
                    break;
            }
            Logger.LoggingEvent(new EventLogger()
            {
                DateTime = DateTime.Now,
                Category = Localization.LocalizationDefine[EBMNumber],
                EventMessage = Localization.LocalizationDefine[eventNumber],
                EventNum = eventNumber,
                Level = level,
                Data = serialNumber
            });
        }

        /// <summary>
        /// Dispatch UPS event
        /// </summary>
        /// <param name="UPSEvent">UPS event.</param>
        /// <param name="data">UPS status.</param>
        unsafe private void DispatchUPSEvent(int UPSEvent, nint data)
        {
            // Handles one event for this unit under the static _internalLock, so only one event
            // from any unit is processed at a time. A data packet updates readings and power state
            // and returns early; every other event reads settings from the database, updates
            // status bits and may start a shutdown. isNeedReportShutdown carries the
            // output-recovered decision down to the step that clears ShutdownedSerials after the
            // buffer is freed.
            bool isNeedReportShutdown = false;
            lock (_internalLock)
            {
                // UpsData carries a pointer to an unmanaged data block; a zero pointer is ignored
                // and neither restarts the timer nor frees anything.
                if (UPSEvent == (int)GARBEMEX.UPSEvent.UpsData)
                {
                    // Update UPS data.
                    if (data != IntPtr.Zero)
                    {
                        // Stop then Start restarts the one-shot ten-second countdown, so
                        // CheckTimeout fires only after ten seconds with no packet.
                        _connectionTimer.Stop();
                        _connectionTimer.Start();
                        // First packet after a timeout: the flag is cleared and the reconnection
                        // reported in the way the current mode needs.
                        if (IsConnectionTimeout)
                        {
                            IsConnectionTimeout = false;
                            IconManager iconManager;
                            if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                            {
                                // In running redundancy mode the reconnection is logged only if
                                // CheckTimeout recorded this slot's serial; removing it lets the
                                // check below see the list empty once every unit is back.
                                int index = PowerAttendant.Models.UPSRedundant.Instances.IndexOf(this);
                                if (index != -1)
                                {
                                    if(PowerAttendant.Models.UPSRedundant.TimeoutSerials.Contains(PowerAttendant.Models.UPSRedundant.GlobalSerials[index]))
                                    {
                                        // The connected message carries the slot's configured
                                        // serial, matching what CheckTimeout sent on disconnect.
                                        MessageHub.ConnectedEvent(PowerAttendant.Models.UPSRedundant.GlobalSerials[index]);
                                        PowerAttendant.Models.UPSRedundant.TimeoutSerials.Remove(PowerAttendant.Models.UPSRedundant.GlobalSerials[index]);
                                        string conType = ConnectionType;
                                        if (OmronUPSApi.GetSerialNumber(_UPSHandle, out string serial) == 0)
                                        {
                                            conType += $"({serial})";
                                        }
                                        // Record event.
                                        Logger.LoggingEvent(new EventLogger()
                                        {
                                            DateTime = DateTime.Now,
                                            Category = Localization.LocalizationDefine[Word.UPS],
                                            EventMessage = Localization.LocalizationDefine[Word.ConnectionTimeoutEventRecovery],
                                            EventNum = Word.ConnectionTimeoutEventRecovery,
                                            Data = conType,
                                            Level = Word.Information
                                        });
                                        if (OperatingSystem.IsWindows())
                                        {
                                            // Collect con established event.
                                            ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionEstablished]], EventLogEntryType.Information, 1002);
                                        }                                        
                                    }
                                }

                                // The tray icon leaves the disconnected state only when no redundant
                                // unit is still listed as timed out.
                                if (PowerAttendant.Models.UPSRedundant.TimeoutSerials.Count == 0)
                                {
                                    iconManager = IconManager.GetInstance();
                                    iconManager.UpdateIcon();
                                }
                            }
                            else if(!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                            {
                                // Single mode reports the reconnection whenever the flag was set;
                                // in redundancy mode that has not started, only the flag is
                                // cleared.
                                MessageHub.ConnectedEvent();
                                string conType = ConnectionType;
                                if (OmronUPSApi.GetSerialNumber(_UPSHandle, out string serial) == 0)
                                {
                                    conType += $"({serial})";
                                }
                                //Record event.
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.ConnectionTimeoutEventRecovery],
                                    EventNum = Word.ConnectionTimeoutEventRecovery,
                                    Data = conType,
                                    Level = Word.Information
                                });
                                if (OperatingSystem.IsWindows())
                                {
                                    // Collect con established event.
                                    ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.ConnectionEstablished]], EventLogEntryType.Information, 1002);
                                }
                                iconManager = IconManager.GetInstance();
                                iconManager.UpdateIcon();
                            }
                        }
                        // 将非托管内存中的数据转换为托管对象
                        OmronUPSApi.UPSOperatingDataFromLib tmp_upsData = (OmronUPSApi.UPSOperatingDataFromLib)Marshal.PtrToStructure(data, typeof(OmronUPSApi.UPSOperatingDataFromLib));

                        // Each reading is taken as fixed-length ASCII from the start of its byte
                        // array and kept as text with the device's decimal point: 4 characters for
                        // frequencies, battery voltage and temperature, 5 for input and output
                        // voltage, 3 for load.
                        InputFrequency = Encoding.ASCII.GetString(tmp_upsData.InputFrequency, 0, 4);
                        InputVoltage = Encoding.ASCII.GetString(tmp_upsData.InputVoltage, 0, 5);
                        OutputFrequency = Encoding.ASCII.GetString(tmp_upsData.OutputFrequency, 0, 4);
                        OutputVoltage = Encoding.ASCII.GetString(tmp_upsData.OutputVoltage, 0, 5);

                        // Battery volatage
                        BatteryVoltage = Encoding.ASCII.GetString(tmp_upsData.BatteryVoltage, 0, 4);
                        OutputLoad = Encoding.ASCII.GetString(tmp_upsData.OutputLoad, 0, 3);
                        // Strips up to two leading zeros from the three-character load: "005"
                        // becomes "5", "050" becomes "50", "000" becomes "0" and "100" is
                        // unchanged. At most two are removed, so the string never becomes empty.
                        if (OutputLoad[0] == '0') 
                        {
                            OutputLoad = OutputLoad.Remove(0, 1);
                            if (OutputLoad[0] == '0')
                            {
                                OutputLoad = OutputLoad.Remove(0, 1);
                            }
                        }

                        InternalTemperature = Encoding.ASCII.GetString(tmp_upsData.InternalTemperature, 0, 4);

                        // The previous power status is kept to detect a change for the redundancy
                        // message below.
                        Word oldUPSPowerStatus = UPSPowerStatus;
                        // With AcFail 0 the status is chosen from output voltage; any other value
                        // means battery output.
                        if (tmp_upsData.AcFail == 0)
                        {
                            // The decimal point is removed before parsing, so "100.0" parses as
                            // 1000; text that does not parse leaves the power status and outlet A
                            // as they were.
                            if (Int32.TryParse(OutputVoltage.Replace(".", ""), out int nowOutputVoltage))
                            {
                                if (nowOutputVoltage < MinimumOutputVoltage)
                                {
                                    // Output has just dropped after an abnormal redundancy stop,
                                    // so _waitAbnormalRecovery is armed and the next return of
                                    // output can be reported.
                                    if (UPSPowerStatus != Word.Standby && _redundancyAbnormalShutdown)
                                    {
                                        _waitAbnormalRecovery = true;
                                        _redundancyAbnormalShutdown = false;
                                    }
                                    // Below the threshold the unit counts as Standby; when outlet
                                    // A is not controllable its shown state follows the output.
                                    UPSPowerStatus = Word.Standby;
                                    if (!ConcentACouldControll)
                                    {
                                        // These outlet A values only change the displayed text; no
                                        // command is sent to the UPS.
                                        OutletAStatus = "OFF";
                                    }                                                                                          
                                }
                                else
                                {
                                    // Output came back after an abnormal stop had taken it down:
                                    // the wait is cleared, clearing redundancyShutdownStarted
                                    // allows a new stop, and the serial is flagged for removal
                                    // from ShutdownedSerials after the buffer is freed.
                                    if (UPSPowerStatus == Word.Standby && _waitAbnormalRecovery)
                                    {
                                        _waitAbnormalRecovery = false;
                                        isNeedReportShutdown = true;
                                        redundancyShutdownStarted = false;
                                    }
                                    UPSPowerStatus = Word.NormalOutput;
                                    if (!ConcentACouldControll)
                                    {
                                        OutletAStatus = "ON";
                                    }
                                }
                            }                             
                        }
                        else 
                        {
                            // Any non-zero AcFail means battery output whatever the voltage reads,
                            // and outlet A shows ON when it is not controllable.
                            UPSPowerStatus = Word.BatteryOutput;
                            if (!ConcentACouldControll)
                            {
                                OutletAStatus = "ON";
                            } 
                        }

                        // Power state changes are announced only in running redundancy mode, and
                        // only when the library returns a serial.
                        if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted && oldUPSPowerStatus != UPSPowerStatus)
                        {
                            string? serialNum = null;
                            OmronUPSApi.GetSerialNumber(_UPSHandle, out serialNum);
                            if (serialNum != null)
                            {
                                MessageHub.UPSPowerChangedEvent(serialNum);
                            }
                        }

                        //Check EBM trace ability.
                        if (_isEBM)
                        {
                            // For extended-battery models, a trace-ability reading with UPS equal
                            // to 0 overrides the power status with OutputIsLocked. This runs after
                            // the change check above, so the switch to OutputIsLocked sends no
                            // power-change message on this packet.
                            OmronUPSApi.TraceAbility abil = new OmronUPSApi.TraceAbility();
                            if (OmronUPSApi.GetOutputStatusOfTraceAbility(_UPSHandle, ref abil) == 0)
                            {
                                if (abil.UPS == 0)
                                {
                                    UPSPowerStatus = Word.OutputIsLocked;
                                }
                            }
                        }                        
                        
                        // Only the unit GetUPSInstance returns (the single UPS or the main
                        // redundant unit) pushes its readings to clients. In single mode this
                        // takes _listLock inside _internalLock.
                        if (GetUPSInstance() == this)
                        {
                            MessageHub.SendToClient(this);
                        }

                        // The block is released here after all fields have been copied out of it;
                        // this method owns the buffer, so data must not be read after this line.
                        NativeMemory.Free(data.ToPointer());

                        // ShutdownedSerials is changed under _reDundancyListLock, taken inside
                        // _internalLock as in the other helpers, and uses the serial the device
                        // reports.
                        if (isNeedReportShutdown && OmronUPSApi.GetSerialNumber(_UPSHandle, out string tSerial) == 0)
                        {
                            lock (_reDundancyListLock)
                            {
                                PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Remove(tSerial);
                            }
                        }
                    }
                    // Data packets never reach the event logging or icon code below.
                    return;
                }
                //以下是UPS Log記錄

                Models.ShutdownData.ShutdownOption shutdownOption;
                PowerAttendant.Models.UPSRedundant configuration;
                List<ExternalSetting> externalSettings;
                // Settings are read fresh for every non-data event, all from one context under
                // DbLock, so a change saved elsewhere applies from the next event.
                lock (MvcGARBEMEXContext.DbLock)
                {
                    // Get ShutdownParameter.
                    using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                    // Single throws when the options row with Id 1 is missing; a shallow copy is
                    // kept for use after the context is disposed.
                    shutdownOption = _context.ShutdownOptions.Single(sd => sd.Id == 1).ShallowCopy();
                    // Get an instance of UPSRedundant as configuration.
                    configuration = _context.UPSRedundant.FirstOrDefault();
                    externalSettings = _context.ExternalSetting.ToList();
                }

                // st holds the UPS serial, or an empty string when the call fails, and is used as
                // Data in the log entries below.
                string st = OmronUPSApi.GetSerialNumber(_UPSHandle, out string upsSerial) == 0 ? upsSerial : string.Empty;

                // The events listed here are power, test, overload-timeout, output-step and outlet
                // events handled by the first switch; every other event goes to the fault switch
                // below, which ends by refreshing the icon.
                if (UPSEvent == (int)GARBEMEX.UPSEvent.ACFail ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.ACRecovery ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.BatteryLow ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.Testing ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.TestFinished ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.TestCancel ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OverloadTimeout ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OverloadTimeoutRecovery ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutputStepUp ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutputStepDown ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutputStepFinish ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletAOn ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletAOff ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletBOn ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletBOff ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletCOn ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.OutletCOff ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.TestAbnormal ||
                    UPSEvent == (int)GARBEMEX.UPSEvent.TestNormal)
                {
                    switch ((UPSEvent)UPSEvent)
                    {
                        case GARBEMEX.UPSEvent.ACFail:
                            {
                                // _acFailHappened lets a later ACRecovery act, and in redundancy
                                // mode tells other units' threshold counts that this unit is on
                                // battery.
                                _acFailHappened = true;
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.PowerFailure],
                                    EventNum = Word.PowerFailure,
                                    Level = Word.Warning,
                                    Data = st
                                });
                                
                                if (OperatingSystem.IsWindows())
                                {
                                    // Collect acfail event.
                                    ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.PowerFailure]], EventLogEntryType.Warning, 2001);
                                }

                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.PowerFailure);
                                // Single mode starts the system shutdown sequence directly. In
                                // redundancy mode that is configured but not started, AC fail is
                                // only logged.
                                if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                                {
                                    UpsShutdown.Shutdown(true, 0, null);

                                    // The battery icon is shown only when no fault bit or weak
                                    // battery life is set (see setIconPower).
                                    setIconPower(IconManager.IconEvent.UPSBattery);
                                    Logger.ChangeUPSDataStatus(true);
                                    // Trigger tasks and the external program run on pool threads,
                                    // so they do not hold _internalLock while they work.
                                    Task.Run(() =>
                                    {
                                        Service.TaskManager.ExecuteTaskForTrigger(Models.SmartTaskData.TriggerType.AcFail);
                                    });
                                    if (es != null)
                                    {
                                        Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                    }
                                }
                                else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                                {
                                    // The threshold decision for redundancy lives in
                                    // acfailStatusToShutdown, which gets the same external setting
                                    // for the program.
                                    acfailStatusToShutdown(configuration, es);
                                }
                            }
                            break;
                        case GARBEMEX.UPSEvent.ACRecovery:
                            {
                                // A recovery without an AC fail first recorded on this instance is
                                // ignored, so it produces no log entry or action.
                                if (!_acFailHappened)
                                {
                                    break;
                                }

                                _acFailHappened = false;
                                // Battery low is cleared with the AC fail, so only a later
                                // BatteryLow event sets it again.
                                _batteryLow = false;

                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.PowerRecovery],
                                    EventNum = Word.PowerRecovery,
                                    Level = Word.Information,
                                    Data = st
                                });
                                if (OperatingSystem.IsWindows())
                                {
                                    // Collect acrecovery event.
                                    ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.InputRecovery]], EventLogEntryType.Information, 1001);
                                }
                                // The power-recovery program setting is looked up before the mode
                                // split, so both branches use it.
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.PowerRecovery);
                                if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                                {
                                    // Single mode interrupts the shutdown wait, restores the
                                    // normal icon when no fault is set, tells cooperating clients
                                    // when the role manager is enabled, and hands the
                                    // power-recovery setting to ExecuteTaskRecovery.
                                    UpsShutdown.ShutdownWaitTimeInterrupt(true, null);

                                    // Set icon.
                                    setIconPower(IconManager.IconEvent.UPSNormal);
                                   
                                    RoleManager? server = CommonDefine.RoleManagerInstance;
                                    if (server.Enabled)
                                    {
                                        server.SendToAllClient(new CooperationData() { Event = Word.PowerRecoveryMessage });
                                    }
                                    Logger.ChangeUPSDataStatus(false);
                                    UpsShutdown.ExecuteTaskRecovery(es);
                                }
                                else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                                {
                                    // In redundancy mode the threshold check in statusToRecovery
                                    // decides whether this unit's recovery ends the shutdown.
                                    statusToRecovery(configuration, es);
                                }
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryLow:
                            {
                                _batteryLow = true;
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.BatteryLowEvent],
                                    EventNum = Word.BatteryLowEvent,
                                    Level = Word.Warning,
                                    Data = st
                                });
                                if (OperatingSystem.IsWindows())
                                {
                                    // Collect battery low event.
                                    ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.BatteryLow]], EventLogEntryType.Warning, 2012);
                                }
                                // With the option set, blFlag true makes a below-threshold
                                // redundant stop use Normal mode instead of Always.
                                if (shutdownOption.BatteryLow)
                                {
                                    abnormalStatusToShutdown(configuration, true);
                                }
                                // The battery-low program runs whether or not the shutdown option
                                // is enabled.
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.BatteryLow);
                                if (es != null)
                                {
                                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                }
                            }
                            break;
                        case GARBEMEX.UPSEvent.Testing:
                            // The string tells clients which test stage was reached; finished and
                            // cancelled tests use the same pattern.
                            MessageHub.FunctionTestMessage("FunctionTesting");
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSTesting],
                                EventNum = Word.UPSTesting,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.TestFinished:
                            MessageHub.FunctionTestMessage("FunctionTestFinished"); 
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSTestFinished],
                                EventNum = Word.UPSTestFinished,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.TestCancel:
                            MessageHub.FunctionTestMessage("FunctionTestCancel");
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSTestIsCanceled],
                                EventNum = Word.UPSTestIsCanceled,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        // Test results are only logged; clients get no message for them.
                        case GARBEMEX.UPSEvent.TestAbnormal:
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSTestResultNG],
                                EventNum = Word.UPSTestResultNG,
                                Level = Word.Warning,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.TestNormal:
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSTestResultOK],
                                EventNum = Word.UPSTestResultOK,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.OverloadTimeout:
                            {
                                // The overload-timeout program runs before the event is logged; no
                                // shutdown is started here.
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.OverloadTimeout);
                                if (es != null)
                                {
                                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                }
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.OverloadTimeoutEvent],
                                    EventNum = Word.OverloadTimeoutEvent,
                                    Level = Word.Error,
                                    Data = st
                                });
                            }
                            break;
                        case GARBEMEX.UPSEvent.OverloadTimeoutRecovery:
                            {
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.OverloadTimeoutEventRecovery],
                                    EventNum = Word.OverloadTimeoutEventRecovery,
                                    Level = Word.Information,
                                    Data = st
                                });
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutputStepUp:
                        case GARBEMEX.UPSEvent.OutputStepDown:
                            {
                                // Step up and step down share one external program setting and one
                                // log message.
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.OutputStepCondition);
                                if (es != null)
                                    {
                                        Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                    }
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.OutputStepConditionEvent],
                                    EventNum = Word.OutputStepConditionEvent,
                                    Level = Word.Information,
                                    Data = st
                                });
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutputStepFinish:
                            {
                                Logger.LoggingEvent(new EventLogger()
                                {
                                    DateTime = DateTime.Now,
                                    Category = Localization.LocalizationDefine[Word.UPS],
                                    EventMessage = Localization.LocalizationDefine[Word.OutputStepConditionFinishEvent],
                                    EventNum = Word.OutputStepConditionFinishEvent,
                                    Level = Word.Information,
                                    Data = st
                                });
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletAOn:
                            {
                                // Outlet events only update the shown text; Initial sets the
                                // starting values.
                                OutletAStatus = "ON";
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletAOff:
                            {
                                OutletAStatus = "OFF";
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletBOn:
                            {
                                OutletBStatus = "ON";
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletBOff:
                            {
                                OutletBStatus = "OFF";
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletCOn:
                            {
                                OutletCStatus = "ON";
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutletCOff:
                            {
                                OutletCStatus = "OFF";
                            }
                            break;

                    }
                }
                else
                {
                    switch ((UPSEvent)UPSEvent)
                    {
                        
                        // Each fault sets its bit, logs an Error and calls
                        // abnormalStatusToShutdown only when the matching option is enabled; each
                        // recovery clears its bit and logs Information without undoing any
                        // shutdown. BatteryStatus bits: fault 0, BMS over current 1, over charge
                        // 2, under charge 3, packet misconnection 4, BMS internal 5, charger 6,
                        // cell over voltage 7, cell under voltage 8.
                        case GARBEMEX.UPSEvent.BatteryFault:
                            BatteryStatus |= BatteryFault;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryFaultEvent],
                                EventNum = Word.BatteryFaultEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BatteryFault)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryNormal:
                            // Subtracting the masked bit clears it without touching others: with
                            // BatteryStatus 5 (bits 0 and 2) and BatteryFault 1, 5 - (5 & 1) = 4;
                            // when the bit is already clear, 0 is subtracted and nothing changes.
                            BatteryStatus -= (BatteryStatus & BatteryFault);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryFaultEventRecovery],
                                EventNum = Word.BatteryFaultEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BatteryDisconnect:
                            // Battery disconnect is kept in UPSStatus, not BatteryStatus, as bit
                            // 6.
                            UPSStatus |= BatteryDisconnect;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryDisconnectEvent],
                                EventNum = Word.BatteryDisconnectEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BatteryDisconnect)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryConnect:
                            // Clears only bit 6 of UPSStatus, leaving other UPS flags set.
                            UPSStatus -= (UPSStatus & BatteryDisconnect);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryDisconnectEventRecovery],
                                EventNum = Word.BatteryDisconnectEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BatteryOverCharge:
                            BatteryStatus |= BatteryOverCharge;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryOverChargeEvent],
                                EventNum = Word.BatteryOverChargeEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BatteryOverCharge)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryOverChargeRecovery:
                            BatteryStatus -= (BatteryStatus & BatteryOverCharge);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryOverChargeEventRecovery],
                                EventNum = Word.BatteryOverChargeEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BatteryUnderCharge:
                            BatteryStatus |= BatteryUnderCharge;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryUnderChargeEvent],
                                EventNum = Word.BatteryUnderChargeEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BatteryUnderCharge)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryUnderChargeRecovery:
                            BatteryStatus -= (BatteryStatus & BatteryUnderCharge);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryUnderChargeEventRecovery],
                                EventNum = Word.BatteryUnderChargeEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BatteryPacketMisconnection:
                            BatteryStatus |= BatteryPacketMisconnection;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryPacketMisconnectionEvent],
                                EventNum = Word.BatteryPacketMisconnectionEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BatteryPacketMisconnection)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BatteryPacketNormalConnection:
                            BatteryStatus -= (BatteryStatus & BatteryPacketMisconnection);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryPacketMisconnectionEventRecovery],
                                EventNum = Word.BatteryPacketMisconnectionEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        // UPSStatus bits: fault 0, overload 1, output voltage over 2 and low 3, DC
                        // bus 4, output short 5, battery disconnect 6, over temperature 8,
                        // transformer 15, fan 16.
                        case GARBEMEX.UPSEvent.UPSFaultDetect:
                            UPSStatus |= UPSFault;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSFaultDetectEvent],
                                EventNum = Word.UPSFaultDetectEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.UPSFaultDetect)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.UPSNormal:
                            UPSStatus -= (UPSStatus & UPSFault);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.UPSFaultDetectEventRecovery],
                                EventNum = Word.UPSFaultDetectEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.Overload:
                            // This is the UPS overload flag, bit 1; the separate OverloadTimeout
                            // event in the first switch only runs a program and logs.
                            UPSStatus |= Overload;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OverloadEvent],
                                EventNum = Word.OverloadEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.Overload)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.OverloadRecovery:
                            UPSStatus -= (UPSStatus & Overload);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OverloadEventRecovery],
                                EventNum = Word.OverloadEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.OutputVoltageOver:
                            UPSStatus |= OutputVoltageOver;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputVoltageOverEvent],
                                EventNum = Word.OutputVoltageOverEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.OutputVoltageOver)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutputVoltageOverRecovery:
                            UPSStatus -= (UPSStatus & OutputVoltageOver);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputVoltageOverEventRecovery],
                                EventNum = Word.OutputVoltageOverEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.OutputVoltageLow:
                            UPSStatus |= OutputVoltageLow;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputVoltageLowEvent],
                                EventNum = Word.OutputVoltageLowEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.OutputVoltageLow)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutputVoltageLowRecovery:
                            UPSStatus -= (UPSStatus & OutputVoltageLow);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputVoltageLowEventRecovery],
                                EventNum = Word.OutputVoltageLowEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.DCBusVoltageAbnormal:
                            UPSStatus |= DCBusVoltageAbnormal;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.DCBusVoltageAbnormalEvent],
                                EventNum = Word.DCBusVoltageAbnormalEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.DCBusVoltageAbnormal)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.DCBusVoltageRecovery:
                            UPSStatus -= (UPSStatus & DCBusVoltageAbnormal);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.DCBusVoltageAbnormalEventRecovery],
                                EventNum = Word.DCBusVoltageAbnormalEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.OutputShortAbnormal:
                            UPSStatus |= OutputShortAbnormal;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputShortAbnormalEvent],
                                EventNum = Word.OutputShortAbnormalEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.OutputShortAbnormal)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.OutputShortRecovery:
                            UPSStatus -= (UPSStatus & OutputShortAbnormal);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OutputShortAbnormalEventRecovery],
                                EventNum = Word.OutputShortAbnormalEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        // Over temperature also runs its external program, whether or not the
                        // shutdown option is enabled.
                        case GARBEMEX.UPSEvent.OverTemperature:                            
                            UPSStatus |= OverTemperature;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OverTemperatureEvent],
                                EventNum = Word.OverTemperatureEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.OverTemperature)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            {
                                // The extra block scopes es, a name also declared in other
                                // sections of this switch, which share one scope.
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.OverTemperature);
                                if (es != null)
                                {
                                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                }
                            }
                            break;
                        case GARBEMEX.UPSEvent.TemperatureNormal:
                            UPSStatus -= (UPSStatus & OverTemperature);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.OverTemperatureEventRecovery],
                                EventNum = Word.OverTemperatureEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BMSOverCurrent:
                            BatteryStatus |= BMSOverCurrent;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSOverCurrentEvent],
                                EventNum = Word.BMSOverCurrentEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BMSOverCurrent)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BMSCurrentNormal:
                            BatteryStatus -= (BatteryStatus & BMSOverCurrent);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSOverCurrentEventRecovery],
                                EventNum = Word.BMSOverCurrentEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BMSInternalError:
                            BatteryStatus |= BMSInternalError;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSInternalErrorEvent],
                                EventNum = Word.BMSInternalErrorEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BMSInternalError)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BMSInternalNormal:
                            BatteryStatus -= (BatteryStatus & BMSInternalError);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSInternalErrorEventRecovery],
                                EventNum = Word.BMSInternalErrorEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.ChargerFail:
                            BatteryStatus |= ChargerFail;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.ChargerFailEvent],
                                EventNum = Word.ChargerFailEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.ChargerFail)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.ChargerNormal:
                            BatteryStatus -= (BatteryStatus & ChargerFail);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.ChargerFailEventRecovery],
                                EventNum = Word.ChargerFailEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BMSCellOverVoltage:
                            BatteryStatus |= BMSCellOverVoltage;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSCellOverVoltageEvent],
                                EventNum = Word.BMSCellOverVoltageEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BMSCellOverVoltage)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BMSCellOverVoltageRecovery:
                            BatteryStatus -= (BatteryStatus & BMSCellOverVoltage);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSCellOverVoltageEventRecovery],
                                EventNum = Word.BMSCellOverVoltageEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.BMSCellUnderVoltage:
                            BatteryStatus |= BMSCellUnderVoltage;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSCellUnderVoltageEvent],
                                EventNum = Word.BMSCellUnderVoltageEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.BMSCellUnderVoltage)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.BMSCellUnderVoltageRecovery:
                            BatteryStatus -= (BatteryStatus & BMSCellUnderVoltage);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BMSCellUnderVoltageEventRecovery],
                                EventNum = Word.BMSCellUnderVoltageEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        // Transformer and fan use the high UPSStatus bits 15 and 16.
                        case GARBEMEX.UPSEvent.TransformerAbnormal:
                            UPSStatus |= TransformerAbnormal;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.TransformerAbnormalEvent],
                                EventNum = Word.TransformerAbnormalEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.TransformerAbnormal)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.TransformerNormal:
                            UPSStatus -= (UPSStatus & TransformerAbnormal);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.TransformerAbnormalEventRecovery],
                                EventNum = Word.TransformerAbnormalEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        case GARBEMEX.UPSEvent.FanAbnormal:
                            UPSStatus |= FanAbnormal;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.FanAbnormalEvent],
                                EventNum = Word.FanAbnormalEvent,
                                Level = Word.Error,
                                Data = st
                            });
                            if (shutdownOption.FanAbnormal)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.FanNormal:
                            UPSStatus -= (UPSStatus & FanAbnormal);
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.FanAbnormalEventRecovery],
                                EventNum = Word.FanAbnormalEventRecovery,
                                Level = Word.Information,
                                Data = st
                            });
                            break;
                        // Battery life is a separate state, not a bit, but any value other than
                        // BatteryNormal still makes the icon refresh below show abnormal.
                        case GARBEMEX.UPSEvent.BatteryReplaceWarning:
                            BatteryLife = Word.BatteryWeak;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryReplaceWarningEvent],
                                EventNum = Word.BatteryReplaceWarningEvent,
                                Level = Word.Warning,
                                Data = st
                            });
                            if (OperatingSystem.IsWindows())
                            {
                                // Collect battery replace warning event.
                                ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.BatteryReplaceWarningEvent]], EventLogEntryType.Warning, 2013);
                            }
                            // Shutdown on a replace warning follows its own option; the external
                            // program runs regardless.
                            if (shutdownOption.BatteryReplaceWarning)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            {
                                ExternalSetting? es = externalSettings.SingleOrDefault(x => x.Event == Word.BatteryReplaceWarning);
                                if (es != null)
                                {
                                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                                }
                            }
                            break;
                        // Resets only the main battery's life state; module states change through
                        // their own events.
                        case GARBEMEX.UPSEvent.BatteryReplaced:
                            BatteryLife = Word.BatteryNormal;
                            Logger.LoggingEvent(new EventLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Localization.LocalizationDefine[Word.UPS],
                                EventMessage = Localization.LocalizationDefine[Word.BatteryReplaced],
                                EventNum = Word.BatteryReplaced,
                                Level = Word.Information,
                                Data = st
                            });
                            break;

                        // EBMStatus packs eight bits per module: module 1 uses bits 0 to 7, module
                        // 2 bits 8 to 15 and module 3 bits 16 to 23, in the same order of
                        // conditions, so module 2 over voltage is 1 << 12.
                        case GARBEMEX.UPSEvent.EV1BMSCommunicationError:
                            EBMStatus |= EBM1BMSCommunicationError;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            // Only a true option value starts the abnormal shutdown.
                            if (shutdownOption.EV1ConnectionError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMInternalError:
                            EBMStatus |= EBM1InternalError;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1EBMInternalError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellOverTemperature:
                            EBMStatus |= EBM1OverTemperature;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1EBMCellOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellUnderTemperature:
                            EBMStatus |= EBM1UnderTemperature;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1EBMCellUnderTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellOverVoltage:
                            EBMStatus |= EBM1OverVoltage;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1BatteryCellOverVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellUnderVoltage:
                            EBMStatus |= EBM1UnderVoltage;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1BatteryCellUnderVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMOverCurrent:
                            EBMStatus |= EBM1OverCurrent;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1EBMOverCurrent == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMHeatsinkOverTemperature:
                            EBMStatus |= EBM1HeatsinkOverTemperature;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV1HeatSinkOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        // A module replace warning sets that module's life state and writes the
                        // same Windows event as the main battery warning.
                        case GARBEMEX.UPSEvent.EV1EBMBatteryReplaceWarning:
                            EBM1BatteryLife = Word.BatteryWeak;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            if (OperatingSystem.IsWindows())
                            {
                                // Collect battery replace warning event.
                                ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.BatteryReplaceWarningEvent]], EventLogEntryType.Warning, 2013);
                            }
                            if (shutdownOption.EV1BatteryReplaceWarning == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        // Module recoveries clear their bit and log; they never start or cancel a
                        // shutdown.
                        case GARBEMEX.UPSEvent.EV1BMSCommunicationErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM1BMSCommunicationError);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMInternalErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM1InternalError);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM1OverTemperature);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellUnderTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM1UnderTemperature);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellOverVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM1OverVoltage);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMCellUnderVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM1UnderVoltage);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMOverCurrentRecovery:
                            EBMStatus -= (EBMStatus & EBM1OverCurrent);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMHeatsinkOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM1HeatsinkOverTemperature);
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV1EBMBatteryReplaced:
                            EBM1BatteryLife = Word.BatteryNormal;
                            LogEBMEvent(Word.ExtendedBattery1, (UPSEvent)UPSEvent);
                            break;
                            
                        // Module 2 cases mirror module 1 with every bit shifted up by 8.
                        case GARBEMEX.UPSEvent.EV2BMSCommunicationError:
                            EBMStatus |= EBM2BMSCommunicationError;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2ConnectionError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMInternalError:
                            EBMStatus |= EBM2InternalError;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2EBMInternalError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellOverTemperature:
                            EBMStatus |= EBM2OverTemperature;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2EBMCellOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellUnderTemperature:
                            EBMStatus |= EBM2UnderTemperature;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2EBMCellUnderTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellOverVoltage:
                            EBMStatus |= EBM2OverVoltage;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2BatteryCellOverVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellUnderVoltage:
                            EBMStatus |= EBM2UnderVoltage;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2BatteryCellUnderVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMOverCurrent:
                            EBMStatus |= EBM2OverCurrent;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2EBMOverCurrent == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMHeatsinkOverTemperature:
                            EBMStatus |= EBM2HeatsinkOverTemperature;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV2HeatSinkOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMBatteryReplaceWarning:
                            EBM2BatteryLife = Word.BatteryWeak;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            if (OperatingSystem.IsWindows())
                            {
                                // Collect battery replace warning event.
                                ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.BatteryReplaceWarningEvent]], EventLogEntryType.Warning, 2013);
                            }
                            if (shutdownOption.EV2BatteryReplaceWarning == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV2BMSCommunicationErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM2BMSCommunicationError);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMInternalErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM2InternalError);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM2OverTemperature);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellUnderTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM2UnderTemperature);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellOverVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM2OverVoltage);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMCellUnderVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM2UnderVoltage);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMOverCurrentRecovery:
                            EBMStatus -= (EBMStatus & EBM2OverCurrent);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMHeatsinkOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM2HeatsinkOverTemperature);
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV2EBMBatteryReplaced:
                            EBM2BatteryLife = Word.BatteryNormal;
                            LogEBMEvent(Word.ExtendedBattery2, (UPSEvent)UPSEvent);
                            break;
                            
                        // Module 3 cases mirror module 1 with every bit shifted up by 16.
                        case GARBEMEX.UPSEvent.EV3BMSCommunicationError:
                            EBMStatus |= EBM3BMSCommunicationError;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3ConnectionError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMInternalError:
                            EBMStatus |= EBM3InternalError;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3EBMInternalError == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellOverTemperature:
                            EBMStatus |= EBM3OverTemperature;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3EBMCellOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellUnderTemperature:
                            EBMStatus |= EBM3UnderTemperature;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3EBMCellUnderTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellOverVoltage:
                            EBMStatus |= EBM3OverVoltage;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3BatteryCellOverVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellUnderVoltage:
                            EBMStatus |= EBM3UnderVoltage;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3BatteryCellUnderVoltage == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMOverCurrent:
                            EBMStatus |= EBM3OverCurrent;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3EBMOverCurrent == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMHeatsinkOverTemperature:
                            EBMStatus |= EBM3HeatsinkOverTemperature;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (shutdownOption.EV3HeatSinkOverTemperature == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMBatteryReplaceWarning:
                            EBM3BatteryLife = Word.BatteryWeak;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            if (OperatingSystem.IsWindows())
                            {
                                // Collect battery replace warning event.
                                ApplicationLogger.OutputEventLog(CommonDefine.Localizer[Localization.LocalizationDefine[Word.BatteryReplaceWarningEvent]], EventLogEntryType.Warning, 2013);
                            }
                            if (shutdownOption.EV3BatteryReplaceWarning == true)
                            {
                                abnormalStatusToShutdown(configuration);
                            }
                            break;
                        case GARBEMEX.UPSEvent.EV3BMSCommunicationErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM3BMSCommunicationError);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMInternalErrorRecovery:
                            EBMStatus -= (EBMStatus & EBM3InternalError);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM3OverTemperature);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellUnderTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM3UnderTemperature);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellOverVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM3OverVoltage);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMCellUnderVoltageRecovery:
                            EBMStatus -= (EBMStatus & EBM3UnderVoltage);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMOverCurrentRecovery:
                            EBMStatus -= (EBMStatus & EBM3OverCurrent);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMHeatsinkOverTemperatureRecovery:
                            EBMStatus -= (EBMStatus & EBM3HeatsinkOverTemperature);
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;
                        case GARBEMEX.UPSEvent.EV3EBMBatteryReplaced:
                            EBM3BatteryLife = Word.BatteryNormal;
                            LogEBMEvent(Word.ExtendedBattery3, (UPSEvent)UPSEvent);
                            break;

                        // Bypass events change no state but still reach the icon refresh below.
                        case GARBEMEX.UPSEvent.BypassMode:
                            break;
                        case GARBEMEX.UPSEvent.NotBypassMode:
                            break;
                        case GARBEMEX.UPSEvent.TestAbnormal:
                            break;
                        case GARBEMEX.UPSEvent.TestNormal:
                            break;
                        case GARBEMEX.UPSEvent.Testing:
                            break;
                        case GARBEMEX.UPSEvent.TestFinished:
                            break;
                    }
                    // The icon is recomputed after every event in this switch: any set fault bit
                    // or weak battery life shows abnormal, otherwise battery output shows the
                    // battery icon and any other power status the normal one. For example, after
                    // OverloadRecovery clears the last bit while UPSPowerStatus is BatteryOutput,
                    // the battery icon returns.
                    if (UPSStatus == 0 && BatteryStatus == 0 && EBMStatus == 0 &&
                        BatteryLife == Word.BatteryNormal && EBM1BatteryLife == Word.BatteryNormal &&
                        EBM2BatteryLife == Word.BatteryNormal && EBM3BatteryLife == Word.BatteryNormal)
                    {
                        if (UPSPowerStatus == Word.BatteryOutput)
                        {
                            IconManagerInstance.SendIconEvent(IconManager.IconEvent.UPSBattery, "");
                        }
                        else
                        {
                            IconManagerInstance.SendIconEvent(IconManager.IconEvent.UPSNormal, "");
                        }
                    }
                    else
                    {
                        IconManagerInstance.SendIconEvent(IconManager.IconEvent.UPSAbnormal, "");
                    }
                }
            }
        }

        /// <summary>
        /// Sends the requested power icon only when no fault bit or weak battery life is set, so an
        /// abnormal icon already shown is not replaced by the normal or battery icon.
        /// </summary>
        private void setIconPower(IconManager.IconEvent e)
        {
            if (UPSStatus == 0 && BatteryStatus == 0 && EBMStatus == 0 &&
                        BatteryLife == Word.BatteryNormal && EBM1BatteryLife == Word.BatteryNormal &&
                        EBM2BatteryLife == Word.BatteryNormal && EBM3BatteryLife == Word.BatteryNormal)
            {
                IconManagerInstance.SendIconEvent(e, "");
            }
        }

        /// <summary>
        /// Decides what an AC fail on this unit leads to in running redundancy mode. count is the
        /// number of units that cannot supply power: other units already shut down or already on
        /// battery, empty slots while not every slot is connected, plus this unit. instances
        /// collects other live units still on AC, which the system shutdown receives along with
        /// this unit.
        /// </summary>
        private void acfailStatusToShutdown(PowerAttendant.Models.UPSRedundant configuration, ExternalSetting? es)
        {            
            int count = 0;
            List<UPSInstance> instances = new List<UPSInstance>();
            // All slots are read under one hold of _reDundancyListLock, and the decision after the
            // loop uses that snapshot.
            lock (_reDundancyListLock)
            {
                // Instances is indexed in step with GlobalSerials, so slot i belongs to serial i.
                for (int i = 0; i < PowerAttendant.Models.UPSRedundant.GlobalSerials.Count; i++)
                {
                    UPSInstance upsSlot = PowerAttendant.Models.UPSRedundant.Instances[i];
                    string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[i];
                    // A shut-down unit counts whether or not its slot is filled; this unit is
                    // skipped here because it is counted once after the loop.
                    if (PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serial))
                    {
                        if (upsSlot != this)
                        {
                            count++;
                        }
                    }
                    else
                    {
                        if (upsSlot != null)
                        {
                            if (upsSlot != this)
                            {
                                // Another connected unit that has seen AC fail counts as failing;
                                // one still on AC goes into the list for the system shutdown.
                                if (upsSlot._acFailHappened)
                                {
                                    count++;
                                }
                                else
                                {
                                    instances.Add(upsSlot);
                                }
                            }
                        }
                        else
                        {
                            // An empty slot counts as failing until FullConnection becomes true;
                            // after that it is ignored.
                            if (!FullConnection)
                            {
                                count++;
                            }
                        }
                    }
                }               
            }
            // Example: three connected slots, Threshold 2, one other unit already on battery: 1
            // plus this unit gives 2, equal to the threshold, so the system shutdown starts. With
            // no other unit on battery, count is 1 and only this unit's delayed stop is scheduled.
            count++;

            // Below the threshold the other units still supply power, so only this unit's outlets
            // are stopped after the configured wait.
            if (count < configuration.Threshold)
            {
                //
                //狀況1:還沒有達到門檻所以沒開機
                //
                ShutdownUPSDelay();                
            }
            else if (count == configuration.Threshold)
            {
                //
                //狀況2:剛達到要關機了，但是有UPS還有電 跟 和重開的門檻相反
                //總共關機
                //
                // From now on, a unit whose own delayed stop fires ends the wait for every unit
                // not yet shut down (ShutdownUPS, case 2) instead of stopping alone.
                _redundancyOSShutdownTrigger = true;
                instances.Add(this);
                // The list holds this unit and every other unit still on AC; single mode passes
                // null here instead.
                UpsShutdown.Shutdown(true, 0, instances);
                // Set icon.
                setIconPower(IconManager.IconEvent.UPSBattery);
                // The monitoring status switches to battery mode just as single mode does on AC
                // fail.
                Logger.ChangeUPSDataStatus(true);
                // Execute auto-run task.
                Task.Run(() => 
                {
                    Service.TaskManager.ExecuteTaskForTrigger(Models.SmartTaskData.TriggerType.AcFail);
                });
                if (es != null)
                {
                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                }
            }
            else if (!FullConnection)
            {
                // Above the threshold the system shutdown is started again only while some slot is
                // unconnected and the role manager reports no shutdown in progress. Unlike the
                // threshold-reached case, the shutdown trigger flag is not set here.
                if (!Service.RoleManager.GetRoleManager().IsShutdowning)
                {
                    //狀況3:還沒關機但是所有ups都有電
                    instances.Add(this);
                    UpsShutdown.Shutdown(true, 0, instances);
                    // Set icon.
                    setIconPower(IconManager.IconEvent.UPSBattery);
                    Logger.ChangeUPSDataStatus(true);
                    // Execute auto-run task.
                    Task.Run(() =>
                    {
                        Service.TaskManager.ExecuteTaskForTrigger(Models.SmartTaskData.TriggerType.AcFail);
                    });
                    if (es != null)
                    {
                        Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? string.Empty, es.Timeout));
                    }
                }
            }          
        }

        /// <summary>
        /// Returns the connected units whose serials are not in ShutdownedSerials, leaving out
        /// except when given; empty slots are skipped. The list is a snapshot built under
        /// _reDundancyListLock, so later slot changes do not affect it.
        /// </summary>
        public static List<UPSInstance> GetShutdownUPSs(UPSInstance? except = null)
        {
            List<UPSInstance> upss = new List<UPSInstance>();
            lock (_reDundancyListLock)
            {
                for (int i = 0; i < PowerAttendant.Models.UPSRedundant.GlobalSerials.Count; i++)
                {
                    string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[i];
                    if (!PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serial))
                    {
                        UPSInstance? ups = PowerAttendant.Models.UPSRedundant.Instances[i];
                        if (ups != null && ups != except)
                        {
                            upss.Add(ups);
                        }
                    }
                }
            }
            return upss;
        }

        /// <summary>
        /// Change UPS instance function per duplex status.
        /// </summary>
        /// <param name="configuration">Redundant Setting.</param>
        /// <param name="es">External setting for power recovery.</param>
        /// <param name="reconnect">Whether called on reconnection.</param>
        private void statusToRecovery(PowerAttendant.Models.UPSRedundant configuration, ExternalSetting? es = null, bool reconnect = false)
        {  
            // Counterpart of acfailStatusToShutdown for AC recovery or reconnection. count is
            // other units still shut down or on battery, empty slots while not fully connected,
            // plus this unit, i.e. the failing count just before this unit came back. Below the
            // threshold only this unit's own stop is cancelled; at exactly the threshold the
            // system wait is also interrupted; above it nothing changes.
            int count = 0;
            lock (_reDundancyListLock)
            {
                for(int i = 0; i < PowerAttendant.Models.UPSRedundant.GlobalSerials.Count; i++)
                {
                    string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[i];
                    UPSInstance? instance = PowerAttendant.Models.UPSRedundant.Instances[i];
                    if (PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serial))
                    {
                        if (instance != this)
                        {
                            count++;
                        }
                        else
                        {
                            // If this unit is still listed as shut down, the call is treated as a
                            // normal recovery, so the icon, client message and recovery tasks
                            // still run.
                            reconnect = false;
                        }
                    }
                    else
                    {
                        if (instance != null)
                        {
                            if (instance != this) 
                            {
                                // Only AC fail counts here; another unit with a delayed stop but
                                // AC present is not counted.
                                if (instance._acFailHappened)
                                {
                                    count++;
                                }
                            }
                        }
                        else
                        {
                            if (!FullConnection)
                            {
                                count++;
                            }
                        }
                    }
                }
            }
            count++;
                       
            // Example: Threshold 2, three connected units, one other still on battery: 1 plus 1
            // gives 2, so the system wait is interrupted. With two others on battery, count 3
            // leaves the shutdown running.
            if (count < configuration.Threshold)
            {
                //
                //狀況1:還沒有達到門檻所以沒開機
                //
                StopShutdownUPS();
            }
            else if (count == configuration.Threshold)
            {                
                //
                //狀況2:剛達到要開機了但在等待時間結束才開機 跟 和關機的門檻相反
                //所以他不會關掉顯示icon,在重開機後才在去設定
                //
                StopShutdownUPS();
                // Clearing the trigger makes later delayed stops act on their own unit again
                // instead of ending the system wait.
                _redundancyOSShutdownTrigger = false;
                // This unit is passed, where single mode passes null.
                UpsShutdown.ShutdownWaitTimeInterrupt(true, this);
                // On a reconnection the unit's return alone does not change the icon or run
                // recovery tasks.
                if (!reconnect)
                {
                    //開始開機以及對icon做設定  
                    setIconPower(IconManager.IconEvent.UPSNormal);

                    RoleManager? server = CommonDefine.RoleManagerInstance;
                    if (server.Enabled)
                    {
                        server.SendToAllClient(new CooperationData() { Event = Word.PowerRecoveryMessage });
                    }

                    // Logger.
                    Logger.ChangeUPSDataStatus(false);
                    //執行auto-runtask
                    UpsShutdown.ExecuteTaskRecovery(es);
                }
            }
            else
            {
                //狀況3:因為有UPS已經回來了，不需要再做其他動作了
            }
            
        }

        /// <summary>
        /// Change UPS instance function if need to process abnormal case per duplex status.
        /// </summary>
        /// <param name="configuration">Redundant Setting.</param>
        /// <param name="blFlag">Whether triggered by battery low.</param>
        private void abnormalStatusToShutdown(PowerAttendant.Models.UPSRedundant configuration, bool blFlag = false)
        {
            // Responds to an enabled fault or battery-low event. Single mode hands it straight to
            // UpsShutdown.AbnormalShutdown. In running redundancy mode count is other units shut
            // down or with a delayed stop started, empty slots while not fully connected, and this
            // unit unless it is already shut down; upss lists the other live units not shut down.
            // Below the threshold only this unit stops at once; otherwise the system shutdown
            // starts.
            Models.ShutdownData.ShutdownParameter ess;          
            lock (MvcGARBEMEXContext.DbLock)
            {
                using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                // Single throws when the parameter row with Id 1 is missing; the copy outlives the
                // context.
                ess = _context.ShutdownParameters.Single(sd => sd.Id == 1).ShallowCopy();                
            }

            if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
            {
                UpsShutdown.AbnormalShutdown(blFlag, null, null);
            }
            else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
            {
                List<UPSInstance> upss= new List<UPSInstance>();
                int count = 0;
                bool isAdd = true;
                lock (_reDundancyListLock)
                {
                    for (int i = 0; i < PowerAttendant.Models.UPSRedundant.GlobalSerials.Count; i++)
                    {
                        string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[i];
                        UPSInstance? ups= PowerAttendant.Models.UPSRedundant.Instances[i];
                        if (PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serial))
                        {
                            if(ups != this)
                            {
                                count++;
                            }
                            else
                            {
                                // A unit that has already stopped is not counted a second time.
                                isAdd = false;
                            }
                        }
                        else
                        {
                            if (ups != null)
                            {
                                if (ups != this)
                                {
                                    // Unlike the AC-fail check, other units count here when a
                                    // delayed stop has been scheduled for them, not when AC fail
                                    // was seen; every other live unit not shut down is added to
                                    // upss either way.
                                    if (ups.redundancyDelayStarted)
                                    {
                                        count++;
                                    }
                                    upss.Add(ups);
                                }
                            }
                            else
                            {
                                if (!FullConnection)
                                {
                                    count++;
                                }
                            }
                        }
                    }
                    if (isAdd)
                    {
                        count++;
                    }
                }
                
                // Example: Threshold 2, three connected units, none stopping: count is 1, so this
                // unit alone has its outlets stopped with no delay. If one other unit already has
                // a delayed stop, count is 2 and the system shutdown starts.
                if (count < configuration.Threshold)
                {

                    // Battery low selects Normal; every other abnormal event selects Always.
                    ShutdownUPSWithoutDelay(ess, blFlag? UpsShutdown.UPSStopMode.Normal :UpsShutdown.UPSStopMode.Always);
                    // Marks the stop as abnormal so DispatchUPSEvent can tell when output returns
                    // and remove the serial from ShutdownedSerials.
                    _redundancyAbnormalShutdown = true;
                    //狀況1:還沒有觸發到關機的門檻
                }
                else if (count == configuration.Threshold)
                {
                    //狀況2:剛到關機門檻,且有ups還有電
                    _isRedundancyOSShutdowning = true;
                    // The static flag is set first, so StopShutdownUPS cannot cancel unit stops
                    // during this shutdown.
                    UpsShutdown.AbnormalShutdown(blFlag, this, upss);
                }
                else
                {
                    if (!FullConnection)
                    {
                        //狀況3:已經開始關機,且有ups還有電
                        _isRedundancyOSShutdowning = true;
                        UpsShutdown.AbnormalShutdown(blFlag, this, upss);
                    }
                }
            }
        }

        /// <summary>
        /// Schedules this unit's own output stop after the configured wait. It acts only when
        /// UpsShutdownMode is 0 and no delay or stop has started for this unit. WaitTime is in
        /// seconds, so 30 gives a 30000 ms one-shot timer, and 0 runs ShutdownUPS at once on a pool
        /// thread.
        /// </summary>
        public void ShutdownUPSDelay()
        {
            Models.ShutdownData.ShutdownParameter ess;
            int tempAbMode;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                ess = _context.ShutdownParameters.Single(sd => sd.Id == 1).ShallowCopy();
                // Any UpsShutdownMode other than 0 skips the unit-level delayed stop entirely.
                tempAbMode = ess.UpsShutdownMode;
            }
            if (tempAbMode == 0)
            {
                lock (_redundancyShutdownLock)
                {
                    // Checked and set in one hold of _redundancyShutdownLock, so two concurrent
                    // calls cannot schedule two stops.
                    if (!redundancyDelayStarted && 
                        !redundancyShutdownStarted)
                    {
                        redundancyDelayStarted = true;
                        if (ess.WaitTime == 0)
                        {
                            Task.Run(() => ShutdownUPS(ess, UpsShutdown.UPSStopMode.Normal));
                        }
                        else
                        {
                            // The timer reference is replaced; ShutdownUPS, StopShutdownUPS,
                            // Finish and ResumeFromHibernate are the places that dispose it.
                            _redundancyDelayTimer = new Timer();
                            _redundancyDelayTimer.Interval = ess.WaitTime * 1000;
                            _redundancyDelayTimer.AutoReset = false;
                            // The timer fires once; ShutdownUPS rechecks the flags, so if
                            // StopShutdownUPS has cleared the delay flag in the meantime the
                            // firing does nothing.
                            _redundancyDelayTimer.Elapsed += (object? sender, ElapsedEventArgs e) =>
                            {
                                ShutdownUPS(ess, UpsShutdown.UPSStopMode.Normal);
                            };
                            _redundancyDelayTimer.Enabled = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same as the parameterless overload, but it acts only for a unit that has had an AC fail,
        /// and the timer interval is waitTime in milliseconds rather than WaitTime in seconds; when
        /// WaitTime is 0 it still stops at once and waitTime is not used.
        /// </summary>
        public void ShutdownUPSDelay(int waitTime)
        {
            if (_acFailHappened)
            {
                Models.ShutdownData.ShutdownParameter ess;
                int tempAbMode;
                lock (MvcGARBEMEXContext.DbLock)
                {
                    using MvcGARBEMEXContext _context = new(CommonDefine.GetDbContextOptions());
                    ess = _context.ShutdownParameters.Single(sd => sd.Id == 1).ShallowCopy();
                    tempAbMode = ess.UpsShutdownMode;
                }
                if (tempAbMode == 0)
                {
                    lock (_redundancyShutdownLock)
                    {
                        if (!redundancyDelayStarted && 
                            !redundancyShutdownStarted)
                        {
                            redundancyDelayStarted = true;
                            if (ess.WaitTime == 0)
                            {
                                Task.Run(() => ShutdownUPS(ess, UpsShutdown.UPSStopMode.Normal));
                            }
                            else
                            {
                                _redundancyDelayTimer = new Timer();
                                _redundancyDelayTimer.Interval = waitTime;
                                _redundancyDelayTimer.AutoReset = false;
                                _redundancyDelayTimer.Elapsed += (object? sender, ElapsedEventArgs e) =>
                                {
                                    ShutdownUPS(ess, UpsShutdown.UPSStopMode.Normal);
                                };
                                _redundancyDelayTimer.Enabled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries out a scheduled stop of this unit. It runs only after a delay was scheduled and
        /// only once: the first caller sets redundancyShutdownStarted and drops the timer, later
        /// callers return. The serial is then recorded as shut down; if the AC-fail count has
        /// reached the threshold the system wait is ended for every unit not yet shut down,
        /// otherwise this unit's outlets are stopped and UpsShutdownFunc is called.
        /// </summary>
        public void ShutdownUPS(Models.ShutdownData.ShutdownParameter ess, UpsShutdown.UPSStopMode mode)
        {
            
            lock (_redundancyShutdownLock)
            {
                if (redundancyShutdownStarted)
                {
                    return;
                }
                // A call with no delay scheduled, or one arriving after StopShutdownUPS cleared
                // the delay flag, does nothing.
                if (!redundancyDelayStarted)
                {
                    return;
                }

                redundancyShutdownStarted = true;

                // Disposing from inside the timer's own Elapsed handler is allowed; it only
                // prevents later firings.
                if (_redundancyDelayTimer != null)
                {
                    _redundancyDelayTimer.Dispose();
                    _redundancyDelayTimer = null;
                }
            }

            bool isOSTrigger = false;
            lock (_reDundancyListLock)
            {
                // This instance must occupy a slot; the recorded serial comes from the configured
                // list, not from the device.
                int index = PowerAttendant.Models.UPSRedundant.Instances.IndexOf(this);
                string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[index];
                PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Add(serial);
                isOSTrigger = _redundancyOSShutdownTrigger;
            }
            if (isOSTrigger)
            {
                //狀況2
                List<UPSInstance> upss = GetShutdownUPSs();
                // GetShutdownUPSs already leaves this unit out because its serial was just added,
                // so it is appended explicitly.
                upss.Add(this);
                // WaitTimeEnd receives the parameters and every unit that still needs stopping.
                UpsShutdown.WaitTimeEnd(ess, upss);
            }
            else
            {
                //狀況1
                if (ConcentACouldControll)
                {
                    // Outlet A is only stopped when it is controllable; B and C are always sent a
                    // stop, each with its own delay from the parameters.
                    OmronUPSApi.StopOutputOfOutletA(_UPSHandle, ess.ConcentATime);
                }
                OmronUPSApi.StopOutputOfOutletB(_UPSHandle, ess.ConcentBTime);
                OmronUPSApi.StopOutputOfOutletC(_UPSHandle, ess.ConcentCTime);
                // mode is Normal when reached through a delay; abnormal stops pass their own mode
                // through ShutdownUPSWithoutDelay.
                UpsShutdown.UpsShutdownFunc(this, ess, mode);
            }            
        }

        /// <summary>
        /// Stops this unit's outputs at once for an abnormal event below the threshold. It does not
        /// need redundancyDelayStarted and runs at most once until redundancyShutdownStarted is
        /// cleared; a delayed stop firing later returns at that same check.
        /// </summary>
        public void ShutdownUPSWithoutDelay(Models.ShutdownData.ShutdownParameter ess, UpsShutdown.UPSStopMode mode)
        {
            lock (_redundancyShutdownLock)
            {
                if (redundancyShutdownStarted)
                {
                    return;
                }

                redundancyShutdownStarted = true;
            }
            lock(_reDundancyListLock)
            {
                // As in ShutdownUPS, this instance must occupy a slot, and the configured serial
                // is recorded.
                int index = PowerAttendant.Models.UPSRedundant.Instances.IndexOf(this);
                string serial = PowerAttendant.Models.UPSRedundant.GlobalSerials[index];
                PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Add(serial);
            }
                        
            if (ConcentACouldControll)
            {
                OmronUPSApi.StopOutputOfOutletA(_UPSHandle, ess.ConcentATime);
            }
            OmronUPSApi.StopOutputOfOutletB(_UPSHandle, ess.ConcentBTime);
            OmronUPSApi.StopOutputOfOutletC(_UPSHandle, ess.ConcentCTime);
            UpsShutdown.UpsShutdownFunc(this, ess, mode);
        }

        /// <summary>
        /// Cancels this unit's own stop, doing nothing while a system shutdown from an abnormal
        /// event is in progress. Otherwise it clears the delay flag; if the stop had already begun,
        /// it clears that flag and removes the device serial from ShutdownedSerials so the unit
        /// counts as available again, else it disposes any pending timer.
        /// </summary>
        public void StopShutdownUPS()
        {
            if (!_isRedundancyOSShutdowning)
            {
                lock (_redundancyShutdownLock)
                {
                    redundancyDelayStarted = false;
                    if (redundancyShutdownStarted)
                    {
                        redundancyShutdownStarted = false;

                        // Here the serial comes from the device, not from the slot list
                        // ShutdownUPS used; when the call fails, the serial stays listed.
                        if(OmronUPSApi.GetSerialNumber(_UPSHandle, out string serial) == 0)
                        {
                            lock (_reDundancyListLock)
                            {
                                if (PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Contains(serial))
                                {
                                    PowerAttendant.Models.UPSRedundant.ShutdownedSerials.Remove(serial);
                                }
                            }
                        }                        
                    } 
                    else
                    {
                        if (_redundancyDelayTimer != null)
                        {
                            // Because the delay flag was cleared under the same lock, a timer
                            // firing at this moment finds it cleared in ShutdownUPS and returns.
                            _redundancyDelayTimer.Dispose();
                            _redundancyDelayTimer = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Define recovery from hibernate function.
        /// </summary>
        public static void ResumeFromHibernate()
        {
            // Resets shutdown state after the system resumes: both static flags are cleared and
            // each listed unit forgets its AC fail and stop flags and loses an enabled delay
            // timer. Status bits, power status, battery low and ShutdownedSerials are not changed
            // here.
            _isRedundancyOSShutdowning = false;
            _redundancyOSShutdownTrigger = false;
            // The units are walked under _listLock, so none can be added or removed during the
            // reset.
            lock (_listLock)
            {
                foreach (var item in _UPSList.Values)
                {
                    item._acFailHappened = false;
                    item.redundancyDelayStarted = false;
                    item.redundancyShutdownStarted = false;
                    if (item._redundancyDelayTimer != null && item._redundancyDelayTimer.Enabled)
                    {
                        item._redundancyDelayTimer.Stop();
                        item._redundancyDelayTimer.Dispose();
                        item._redundancyDelayTimer = null;
                    }
                }
            }
        }
    }
}
