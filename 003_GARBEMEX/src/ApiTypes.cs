using System;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using static System.Net.WebRequestMethods;

public delegate int PAserviceCallback();

public delegate void PAserviceRunCallback();

public delegate void ReceiveOSEvent(int e);

public delegate void ReceiveProcess(IntPtr data);

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct ssh_channel_callbacks_struct
{
    /// <summary>
    /// The native side expects this to hold the struct's own byte size, so it should be set from
    /// the managed size of this struct before the table is handed over.
    /// </summary>
    public nuint size;
    public unsafe IntPtr userdata;
    /// <summary>
    /// Unmanaged function pointer taking (session, channel, data bytes, length, is_stderr,
    /// userdata) and returning an int; the target must be a static method, since a managed delegate
    /// cannot go in this slot.
    /// </summary>
    public unsafe delegate* unmanaged<IntPtr, IntPtr, byte*, int, int, IntPtr, int> channel_data_function;
    public unsafe delegate* unmanaged<IntPtr, IntPtr, IntPtr, void> channel_eof_function;
    /// <summary>
    /// Slots without a handler stay IntPtr; leaving one as IntPtr.Zero leaves that callback unset.
    /// </summary>
    public IntPtr channel_close_function;
    public IntPtr channel_signal_function;
    public IntPtr channel_exit_status_function;
    public IntPtr channel_exit_signal_function;
    public IntPtr channel_pty_request_function;
    public IntPtr channel_shell_request_function;
    public IntPtr channel_auth_agent_req_function;
    public IntPtr channel_x11_req_function;
    public IntPtr channel_pty_window_change_function;
    public IntPtr channel_exec_request_function;
    public IntPtr channel_env_request_function;
    public IntPtr channel_subsystem_request_function;
    public IntPtr channel_write_wontblock_function;
}

namespace GARBEMEX
{
    #region enum

    /// <summary>
    /// Values are wire or library event codes and must not be renumbered; recovery events usually
    /// follow their fault at fault + 1.
    /// </summary>
    public enum UPSEvent
    {
        Reserved = 0,
        Connected = 1,
        Disconnected = 2,
        ACFail = 3,
        ACRecovery = 4,
        BatteryLow = 5,
        BypassMode = 6,
        NotBypassMode = 7,
        TestAbnormal = 8,
        TestNormal = 9,
        Testing = 10,
        TestFinished = 11,
        BatteryFault = 12,
        BatteryNormal = 13,
        BatteryDisconnect = 14,
        BatteryConnect = 15,
        UPSFaultDetect = 16,
        UPSNormal = 17,
        OutletAOn = 18,
        OutletAOff = 19,
        OutletBOn = 20,
        OutletBOff = 21,
        OutletCOn = 22,
        OutletCOff = 23,
        Overload = 24,
        OverloadRecovery = 25,
        OutputVoltageOver = 26,
        OutputVoltageOverRecovery = 27,
        OutputVoltageLow = 28,
        OutputVoltageLowRecovery = 29,
        DCBusVoltageAbnormal = 30,
        DCBusVoltageRecovery = 31,
        OverloadTimeout = 32,
        OutputShortAbnormal = 33,
        OutputShortRecovery = 34,
        BatteryOverCharge = 35,
        BatteryOverChargeRecovery = 36,
        BatteryUnderCharge = 37,
        BatteryUnderChargeRecovery = 38,
        OverTemperature = 39,
        TemperatureNormal = 40,
        TestCancel = 41,
        BMSOverCurrent = 42,
        BMSCurrentNormal = 43,
        BMSInternalError = 44,
        BMSInternalNormal = 45,
        ChargerFail = 46,
        ChargerNormal = 47,
        BMSCellOverVoltage = 48,
        BMSCellOverVoltageRecovery = 49,
        BMSCellUnderVoltage = 50,
        BMSCellUnderVoltageRecovery = 51,
        BatteryPacketMisconnection = 52,
        BatteryPacketNormalConnection = 53,
        TransformerAbnormal = 54,
        TransformerNormal = 55,
        BatteryReplaceWarning = 56,
        BatteryReplaced = 57,
        FanAbnormal = 58,
        FanNormal = 59,

        /// <summary>
        /// Codes from 60 up are not device alarms; UpsData and the two error codes sit between the
        /// device events and the power-module blocks.
        /// </summary>
        UpsData = 60,
        DetectConfigFileError = 61, //偵測 config 檔案錯誤
        ConnectionError = 62, // 連線錯誤
        //20211111 增加 Power Module 事件敘述，自 EV1 ~ EV3 從 63~ 122
        //Power module event：EV1 
        EV1BMSCommunicationError = 63, //EV1 BMS 溝通失敗
        EV1BMSCommunicationErrorRecovery = 64, //EV1 BMS 溝通失敗排除       
        EV116Event1 = 65, //EV1 BMS 告警事件 
        EV116Event0 = 66, //EV1 BMS 告警事件排除
        EV1EBMInternalError = 67, //EV1 EBM 內部錯誤
        EV1EBMInternalErrorRecovery = 68, //EV1 EBM 內部錯誤排除
        EV1EBMCellOverTemperature = 69, //EV1 EBM 過高溫
        EV1EBMCellOverTemperatureRecovery = 70, //EV1 EBM 過高溫排除
        EV1EBMCellUnderTemperature = 71, //EV1 EBM 過低溫
        EV1EBMCellUnderTemperatureRecovery = 72, //EV1 EBM 過低溫排除
        EV1EBMCellOverVoltage = 73, //EV1 EBM 過高壓
        EV1EBMCellOverVoltageRecovery = 74, //EV1 EBM 過高壓排除
        EV1EBMCellUnderVoltage = 75, //EV1 EBM 過低壓
        EV1EBMCellUnderVoltageRecovery = 76, //EV1 EBM 過低壓排除
        EV1EBMOverCurrent = 77, //EV1 EBM 過電流
        EV1EBMOverCurrentRecovery = 78, //EV1 EBM 過電流排除
        EV1EBMHeatsinkOverTemperature = 79, //EV1 EBM 熱設備過溫
        EV1EBMHeatsinkOverTemperatureRecovery = 80, //EV1 EBM 熱設備過溫恢復
        EV1EBMBatteryReplaceWarning = 81, //EV1 EBM 電池更換通知
        EV1EBMBatteryReplaced = 82, //EV1 EBM 電池更換確認
        
        //Power module event：EV2
        EV2BMSCommunicationError = 83, //EV2 BMS 溝通失敗
        EV2BMSCommunicationErrorRecovery = 84, //EV2 BMS 溝通失敗排除       
        EV216Event1 = 85, //EV2 BMS 告警事件 
        EV216Event0 = 86, //EV2 BMS 告警事件排除
        EV2EBMInternalError = 87, //EV2 EBM 內部錯誤
        EV2EBMInternalErrorRecovery = 88, //EV2 EBM 內部錯誤排除
        EV2EBMCellOverTemperature = 89, //EV2 EBM 過高溫
        EV2EBMCellOverTemperatureRecovery = 90, //EV2 EBM 過高溫排除
        EV2EBMCellUnderTemperature = 91, //EV2 EBM 過低溫
        EV2EBMCellUnderTemperatureRecovery = 92, //EV2 EBM 過低溫排除
        EV2EBMCellOverVoltage = 93, //EV2 EBM 過高壓
        EV2EBMCellOverVoltageRecovery = 94, //EV2 EBM 過高壓排除
        EV2EBMCellUnderVoltage = 95, //EV2 EBM 過低壓
        EV2EBMCellUnderVoltageRecovery = 96, //EV2 EBM 過低壓排除
        EV2EBMOverCurrent = 97, //EV2 EBM 過電流
        EV2EBMOverCurrentRecovery = 98, //EV2 EBM 過電流排除
        EV2EBMHeatsinkOverTemperature = 99, //EV2 EBM 熱設備過溫
        EV2EBMHeatsinkOverTemperatureRecovery = 100, //EV2 EBM 熱設備過溫恢復
        EV2EBMBatteryReplaceWarning = 101, //EV2 EBM 電池更換通知
        EV2EBMBatteryReplaced = 102, //EV2 EBM 電池更換確認

        //Power module event：EV3
        EV3BMSCommunicationError = 103, //EV3 BMS 溝通失敗
        EV3BMSCommunicationErrorRecovery = 104, //EV3 BMS 溝通失敗排除       
        EV316Event1 = 105, //EV3 BMS 告警事件 
        EV316Event0 = 106, //EV3 BMS 告警事件排除
        EV3EBMInternalError = 107, //EV3 EBM 內部錯誤
        EV3EBMInternalErrorRecovery = 108, //EV3 EBM 內部錯誤排除
        EV3EBMCellOverTemperature = 109, //EV3 EBM 過高溫
        EV3EBMCellOverTemperatureRecovery = 110, //EV3 EBM 過高溫排除
        EV3EBMCellUnderTemperature = 111, //EV3 EBM 過低溫
        EV3EBMCellUnderTemperatureRecovery = 112, //EV3 EBM 過低溫排除
        EV3EBMCellOverVoltage = 113, //EV3 EBM 過高壓
        EV3EBMCellOverVoltageRecovery = 114, //EV3 EBM 過高壓排除
        EV3EBMCellUnderVoltage = 115, //EV3 EBM 過低壓
        EV3EBMCellUnderVoltageRecovery = 116, //EV3 EBM 過低壓排除
        EV3EBMOverCurrent = 117, //EV3 EBM 過電流
        EV3EBMOverCurrentRecovery = 118, //EV3 EBM 過電流排除
        EV3EBMHeatsinkOverTemperature = 119, //EV3 EBM 熱設備過溫
        EV3EBMHeatsinkOverTemperatureRecovery = 120, //EV3 EBM 熱設備過溫恢復
        EV3EBMBatteryReplaceWarning = 121, //EV3 EBM 電池更換通知
        EV3EBMBatteryReplaced = 122, //EV3 EBM 電池更換確認

        // 降跳事件
        OutputStepUp = 123,
        OutputStepDown = 124,
        OutputStepFinish = 125,
        /// <summary>
        /// Pairs with OverloadTimeout (32) but is not at 33, so pairing by +1 does not hold here.
        /// </summary>
        OverloadTimeoutRecovery = 126,
    }

    /// <summary>
    /// Result codes from the native UPS library; Success is 0, so a zero return means success.
    /// </summary>
    public enum UPSLibResult
    {
        Success = 0,
        NotInited = 1,
        InvalidArgument = 2,
        Unsupported = 3,
        InvalidHandle = 4,
        ConfigFileError = 5,//設定檔錯誤(設定未儲存)
        NotDetectUPS = 6,//偵測不到 UPS(Inited or detected 後 UPS 突然 power off 或 通訊掉線)
        UnexpectedError = 7,//其他未預期的錯誤
        OutOfRange = 8,//參數或設定值超出範圍
        FormatError = 9,//格式問題

        //為了高階API所增
        NeedACNormal = 10,//需要 AC Normal
        NeedStandBy = 11, //需要切換到 StandBy
        NeedOnLine = 12,//需要切換到 OnLine
        HadShutdowned = 13,//已經下 Shutdown
        MustNotACFail = 14,//不可為 ACFail


        /// <summary>
        /// High bit pattern 0x10000000 stays out of the small codes; unchecked is needed only
        /// because the hex literal is cast to int. On this value the Windows error code has to be
        /// fetched separately.
        /// </summary>
        SystemError = unchecked((int)0x10000000),//錯誤碼，若是操作 SystemError，則需要再透過 [API] GetSystemError() 取得 Windows Error Code

        /// <summary>
        /// NAK = PINNAK
        /// </summary>
        NAK = 99
    }

    public enum SensitivityMode
    {
        SensitivityNormal = 1,
        SensitivityLow = 2,
        SensitivityHigh = 3,

    }

    public enum TransferSensitivityMode
    {
        NormalMode = 1,
        SensitiveMode = 2,

    }

    /// <summary>
    /// Zero-based like the LCD and buzzer enums, unlike SensitivityMode, which starts at 1; passing
    /// 0 for that one gives no named member.
    /// </summary>
    public enum AutoRebootModeForBS
    {
        AutoRebootModeA = 0,
        AutoRebootModeB = 1,
    }

    public enum LCDLanguage
    {
        Japanese = 0,
        English = 1,
    }

    public enum LCDAutoOffMode
    {
        AlwaysOn = 0,
        After30Second = 1,
        After3Minute = 2,
    }

    public enum BuzzerMode
    {
        AllDisable = 0,
        DisableBackupAlarmOnly = 1,
        AllEnable = 2,
    }

    public enum BSSignalAcceptableMode
    {
        AcceptableMode0 = 0,
        AcceptableMode = 1,
    }
    public enum FrequencySynchronousMode     //頻率同步範圍
    {
        NormalRange = 0,
        WideRange = 1,
    }

    public enum DataFlag
    {
        /// <summary>
        /// End and False share value 0, so a DataFlag read back from 0 cannot tell them apart, and
        /// ToString on 0 may give either name.
        /// </summary>
        End = 0,
        True = 1,
        False = 0
    }

    #endregion

    /// <summary>
    /// StdCall is fixed here so native code can call this delegate through a function pointer; the
    /// delegate instance must stay referenced for as long as native code may call it, or it can be
    /// collected.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void UPSLibCallback(IntPtr param, int upsEvent, IntPtr data);

    public delegate void ShutdownFlowStart(IntPtr handle, GARBEMEX.Models.ShutdownData.ShutdownParameter s);
}

namespace GARBEMEX.Common
{
    #region Enum

    /// <summary>
    /// Application status codes
    /// </summary>
    public enum AppError
    {
        Success = 0,
        SystemError = 1,
        NotFound = 2,
        Disconnected = 3,

        SSHError = 101,
        AuthenticationError = 102,
        Timeout = 103,
        ConnectionError = 104,
        ConnectionTimeoutError = 105,

        DuplicationError = 201,
        MultiDuplicationError = 202,
        IsUsing = 203,
        TaskNotFound = 204,
        ScriptNotFound = 205,
        TargetNotFound = 206,
        TriggerNotFound = 207,

        /// <summary>
        /// Sits inside the 200 block rather than in the general group; values are matched by
        /// number, so moving it would change its meaning.
        /// </summary>
        UnknownError = 208,
    }

    #endregion
}
