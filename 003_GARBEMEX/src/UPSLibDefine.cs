/*
 * Declares the managed entry points into the native OmronUPSLib library. The functions find UPS
 * units over serial ports or USB, open a connection handle, read status and settings, and send
 * control commands. Most of them take the IntPtr handle that OpenCOM writes out and report through
 * an int return value. Data comes back through out, ref or raw pointer parameters. Signatures that
 * carry raw pointers are declared unsafe, so callers need an unsafe context and must read the
 * native memory those pointers reference. The class holds no state of its own.
 */
using System.Runtime.InteropServices;
using System;

namespace GARBEMEX
{
    /// <summary>
    /// Holds only static extern declarations. Every import names "OmronUPSLib" without an
    /// extension, so the runtime resolves the platform-specific file at the first call. A missing
    /// library therefore surfaces as DllNotFoundException at that call. None sets SetLastError, so
    /// Marshal.GetLastWin32Error does not reflect these calls. None sets CallingConvention, so the
    /// platform default applies. CharSet.Ansi affects only string and char marshaling, and no
    /// parameter here is a string. A delegate handed to native code, as InitOmronUPSLib's cb is,
    /// stays alive only while managed code references it, so keep that reference while the library
    /// may call back.
    /// </summary>
    public class UPSLibDefine
    {
        // その他の定義
        [DllImport("OmronUPSLib")]
        public static extern int InitOmronUPSLib(UPSLibCallback cb);

        /// <summary>
        /// Native code stores a void** in the caller's variable and the element count through
        /// pCount. Pass the address of a local, as in void** list; GetUPSList(&amp;list, out n).
        /// With n = 2, list[0] and list[1] are the valid entries; what each void* points to is not
        /// described here.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetUPSList(void*** ppUpsList, out int pCount);

        // 通信化ポート一覧取得
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetCOMList(Byte*** ppComList, int* pCount);

        /// <summary>
        /// Takes the same Byte** type that GetCOMList writes out, so the list pointer itself is
        /// passed rather than its address. GetCOMList takes its count as a raw int* rather than out
        /// int, so the caller passes &amp;count from an unsafe block.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int FreeCOMList(Byte** pComList);

        /// <summary>
        /// The byte array is marshaled as a pointer to its first byte with no length. The native
        /// side therefore finds the end of the port name by its own rule, and a caller building it
        /// from a string supplies the encoding and any terminating byte. The handle comes back
        /// through ppUpsHandle.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int OpenCOM(byte[] path, out IntPtr ppUpsHandle);

        /// <summary>
        /// Takes the handle by value, as CloseCOM below does. Nothing in these declarations clears
        /// the caller's copy of the IntPtr after CloseCOM, so the caller has to stop passing it on
        /// by its own bookkeeping.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int StartEventThreadForCOM(IntPtr pUpsHandle);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int CloseCOM(IntPtr pUpsHandle);

        /// <summary>
        /// The OmronUPSApi.UPSOperatingData type is filled by the native side, so its managed
        /// layout has to match the native layout field for field. Otherwise values land in the
        /// wrong fields without any error.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOperatingData(IntPtr pUpsHandle, out OmronUPSApi.UPSOperatingData data);


        /// <summary>
        /// Caller passes the address of a byte* local, and native code stores a pointer to the
        /// result bytes there; GetSerialNumber below works the same way. No matching free function
        /// is declared in this class, so the caller only reads that memory.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetModelName(IntPtr pUpsHandle, Byte** pModelName);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetSerialNumber(IntPtr pUpsHandle, byte** modelName);

        /// <summary>
        /// A single value comes back through an out int, independent of the int status the call
        /// returns.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetCurrentBatteryLevel(IntPtr pUpsHandle, out int batteryLevel);


        /// <summary>
        /// Settings come as Set, Get...Setting and Get...SettingRange groups, here for backup time,
        /// minimum battery level for power-on and low-detection level. The range call writes pMin
        /// and pMax, which a caller can compare against before calling the setter. For example,
        /// with a range of 0 to 600, a request of 900 falls outside it.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBackupTime(IntPtr pUpsHandle, int backupTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBackupTimeSetting(IntPtr pUpsHandle, out int pBackupTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBackupTimeSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetMinimumBatteryLevelForPowerOn(IntPtr pUpsHandle, int percent);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetMinimumBatteryLevelForPowerOnSetting(IntPtr pUpsHandle, out int pPercent);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetMinimumBatteryLevelForPowerOnSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// The enable flag is an int, not a bool, so a caller holding a C# bool converts it, for
        /// example enable ? 1 : 0.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetEnableAutoPowerOn(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetEnableAutoPowerOnSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBatteryLowDetectionLevel(IntPtr pUpsHandle, int percent);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBatteryLowDetectionLevelSetting(IntPtr pUpsHandle, out int pPercent);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBatteryLowDetectionLevelSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// Each of outlets A, B and C has its own stop call taking delayTime, paired with a
        /// Get...Range call that bounds that delay.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int StopOutputOfOutletA(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetStopOutputOfOutletARange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int StopOutputOfOutletB(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetStopOutputOfOutletBRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int StopOutputOfOutletC(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetStopOutputOfOutletCRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// Shutdown, ShutdownManualReboot and ShutdownAndReboot take delay values in plain ints
        /// with no unit conversion here. ShutdownDelayTimeRange and ShutdownRebootTimeRange write
        /// min and max for the shutdown delay and the reboot value.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int Shutdown(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ShutdownManualReboot(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ShutdownAndReboot(IntPtr pUpsHandle, int shutdownDelayTime, int rebootAfter);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ShutdownDelayTimeRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ShutdownRebootTimeRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// Takes only the handle, so no parameter selects which pending shutdown it applies to.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ShutdownCancel(IntPtr pUpsHandle);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBuzzer(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBuzzerSetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// Returns a list instead of min and max: native code writes an int* to an array and the
        /// count. The caller passes &amp;list and &amp;count. With count 3, list[0], list[1] and
        /// list[2] are the entries to choose a SetBuzzer mode from.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetBuzzerSettingRange(IntPtr pUpsHandle, int** ppList, int* pCount);

        /// <summary>
        /// Same Set, Setting and SettingRange pattern as above, for the parent output delay and
        /// then for each outlet's output delay.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetParentOutputDelayTime(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetParentOutputDelayTimeSetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetParentOutputDelayTimeSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputDelayTimeOfOutletA(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletASetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletASettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputDelayTimeOfOutletB(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletBSetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletBSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputDelayTimeOfOutletC(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletCSetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputDelayTimeOfOutletCSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// Per outlet, the stored enable setting and the live status pOn come from separate calls,
        /// so reading one says nothing about the other.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputOfOutletA(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputOfOutletASetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputStatusOfOutletA(IntPtr pUpsHandle, out int pOn);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputOfOutletB(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputOfOutletBSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputStatusOfOutletB(IntPtr pUpsHandle, out int pOn);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputOfOutletC(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputOfOutletCSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputStatusOfOutletC(IntPtr pUpsHandle, out int pOn);

        /// <summary>
        /// Four-week test, cold start and function test settings all use the int enable plus
        /// Get...Setting pair, with no range call.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetFourWeekTest(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetFourWeekTestSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetColdStart(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetColdStartSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetFunctionTest(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetFunctionTestSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetAutoRebootModeForBS(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetAutoRebootModeForBSSetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// Dates travel as three separate ints rather than a DateTime. A caller splits a DateTime
        /// into its Year, Month and Day and rebuilds one from the three out values of the getter.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetDateOfUPSInstallation(IntPtr pUpsHandle, int year, int month, int day);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetDateOfUPSInstallationSetting(IntPtr pUpsHandle, out int pYear, out int pYonth, out int pDay);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetDateOfBatteryReplacement(IntPtr pUpsHandle, int year, int month, int day);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetDateOfBatteryReplacementSetting(IntPtr pUpsHandle, out int pYear, out int pYonth, out int pDay);

        /// <summary>
        /// Takes only the handle. IsBeepBuzzerSupported further down reports through an out int
        /// whether the unit supports it.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int BeepBuzzer(IntPtr pUpsHandle);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBSSignalGoIntoEffectTime(IntPtr pUpsHandle, int time);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBSSignalGoIntoEffectTimeSetting(IntPtr pUpsHandle, out int pTime);

        /// <summary>
        /// Same list-style range as GetBuzzerSettingRange, giving the values for
        /// SetBSSignalGoIntoEffectTime instead of a min and max.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetBSSignalGoIntoEffectTimeRange(IntPtr pUpsHandle, int** ppList, int* pCount);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetShutdownDelayTimeByBSSignal(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetShutdownDelayTimeByBSSignalSetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetShutdownDelayTimeByBSSignalSettingRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// The range call for this setter is GetBUSignalDelayTimeRange, whose name lacks the
        /// "Setting" used by the other range calls.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBUSignalDelayTimeAfterACFail(IntPtr pUpsHandle, int delayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBUSignalDelayTimeAfterACFailSetting(IntPtr pUpsHandle, out int pDelayTime);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBUSignalDelayTimeRange(IntPtr pUpsHandle, out int pMin, out int pMax);

        /// <summary>
        /// Version comes back as bytes through a byte* written into the caller's variable, not as a
        /// number.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetUPSFirmwareVersion(IntPtr pUpsHandle, byte** pVer);

        /// <summary>
        /// The estimate is returned through an out int named pMinute.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetEstimatedRunTime(IntPtr pUpsHandle, out int pMinute);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBSSignalAcceptableMode(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBSSignalAcceptableModeSetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// FunctionTest takes only the handle, separate from SetFunctionTest, which stores an
        /// enable setting.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int FunctionTest(IntPtr pUpsHandle);

        /// <summary>
        /// The count from this call is the number of units that the unit argument of the next two
        /// calls chooses among. Temperature and voltage come back as bytes for the caller to parse.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBatteryUnitCount(IntPtr pUpsHandle, out int pCount);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetBatteryUnitTemperature(IntPtr pUpsHandle, int unit, byte** pTemperature);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetBatteryUnitVoltage(IntPtr pUpsHandle, int unit, byte** pVoltage);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBatteryLifeCounterEnable(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBatteryLifeCounterEnableSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetUPSLifeCounterEnable(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetUPSLifeCounterEnableSetting(IntPtr pUpsHandle, out int pEnable);

        /// <summary>
        /// Output voltage uses the list-style range below, as sensitivity does after it.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetOutputVoltage(IntPtr pUpsHandle, int outputVoltage);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputVoltageSetting(IntPtr pUpsHandle, out int pOutputVoltage);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetOutputVoltageSettingRange(IntPtr pUpsHandle, int** ppList, int* pCount);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetSensitivity(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetSensitivitySetting(IntPtr pUpsHandle, out int pMode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetSensitivitySettingRange(IntPtr pUpsHandle, int** ppList, int* pCount);

        /// <summary>
        /// The fault code is a raw int and is not mapped to meanings in this class.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetFaultCode(IntPtr pUpsHandle, out int pFaultCode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetFrequencySynchronousMode(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetFrequencySynchronousModeSetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// Takes an enable int and has no Get counterpart declared here.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int ForcingBatteryMode(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetTransferSensitivity(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetTransferSensitivitySetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// BMS function, DC-DC start, LCD language and LCD auto-off each use a Set call with an int
        /// and a Get...Setting call with an out int.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetBMSFunction(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetBMSFunctionSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetDCDCStart(IntPtr pUpsHandle, int enable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetDCDCStartSetting(IntPtr pUpsHandle, out int pEnable);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetLCDLanguage(IntPtr pUpsHandle, int language);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetLCDLanguageSetting(IntPtr pUpsHandle, out int pLanguage);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int SetLCDAutoOff(IntPtr pUpsHandle, int mode);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetLCDAutoOffSetting(IntPtr pUpsHandle, out int pMode);

        /// <summary>
        /// One call fills status, setting or delay for all three outlets through A, B and C,
        /// instead of three separate per-outlet calls.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetAllOutletsStatus(IntPtr pUpsHandle, out int A, out int B, out int C);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetAllOutletsSetting(IntPtr pUpsHandle, out int A, out int B, out int C);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetAllOutletsOutputDelayTime(IntPtr pUpsHandle, out int A, out int B, out int C);

        /// <summary>
        /// Passed by ref, so the caller's contents reach the native side and changes come back. C#
        /// requires the variable to be definitely assigned before a ref argument.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetOutputStatusOfTraceAbility(IntPtr pUpsHandle, ref OmronUPSApi.TraceAbility traceAbility);

        /// <summary>
        /// One function per extension battery module 1 to 3, each writing a byte* into the caller's
        /// variable. The firmware-version functions below follow the same pattern.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM1SerialNumber(IntPtr pUpsHandle, byte** serialNum);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM2SerialNumber(IntPtr pUpsHandle, byte** serialNum);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM3SerialNumber(IntPtr pUpsHandle, byte** serialNum);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM1FirmwareVersion(IntPtr pUpsHandle, byte** firmwareVersion);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM2FirmwareVersion(IntPtr pUpsHandle, byte** firmwareVersion);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int GetEBM3FirmwareVersion(IntPtr pUpsHandle, byte** firmwareVersion);

        /// <summary>
        /// All three modules share the OmronUPSApi.EBMTemperature type, passed by ref like
        /// TraceAbility above.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetEBM1Temperature(IntPtr pUpsHandle, ref OmronUPSApi.EBMTemperature temperature);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetEBM2Temperature(IntPtr pUpsHandle, ref OmronUPSApi.EBMTemperature temperature);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetEBM3Temperature(IntPtr pUpsHandle, ref OmronUPSApi.EBMTemperature temperature);

        /// <summary>
        /// Capability queries return their answer through out int result, separate from the status
        /// the function returns.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsMultiOutlet(IntPtr pUpsHandle, out int result);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsControllableA(IntPtr pUpsHandle, out int result);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsFrequencySupported(IntPtr pUpsHandle, out int result);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsNotSupportODOS(IntPtr pUpsHandle, out int result);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsBeepBuzzerSupported(IntPtr pUpsHandle, out int result);

        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int IsDoFunctionTestSupported(IntPtr pUpsHandle, out int result);

        /// <summary>
        /// Rated voltage comes back as a plain int through the out parameter.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern int GetRatedVoltage(IntPtr pUpsHandle, out int ratedVoltage);

        /// <summary>
        /// cmd goes in as a pointer to the array's first byte with no length, as OpenCOM's path
        /// does. The response is a byte* stored in the caller's variable.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int SendCommand(IntPtr pUpsHandle, byte[] cmd, byte** response);

        /// <summary>
        /// Returns void, so unlike most calls here there is no status to check.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern void FinishOmronUPSLib();


        /// <summary>
        /// Returns void, so count is the only output besides the two pointers. Native code writes
        /// two Byte** arrays, serial numbers and model names, sharing that one count. Pass
        /// &amp;serials, &amp;models and out count.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe void EnumerateUPSByUSB(Byte*** serialNums, Byte*** modelNames, out int count);

        /// <summary>
        /// Works from a port name in a byte array, as OpenCOM does, but needs no handle. The serial
        /// number and model name are each written as a byte* into the caller's variables.
        /// </summary>
        [DllImport("OmronUPSLib", CharSet = CharSet.Ansi)]
        public static extern unsafe int DetectUPSByCOM(byte[] com, Byte** serialNum, Byte** modelName);

    }
}
