using Microsoft.AspNetCore.SignalR.Client;
using System.Net.Sockets;
using System.Text.Json;
using OrchardCore.Localization;

namespace PAS_console;

/// <summary>
/// Values are not numbered explicitly, so inserting or reordering a member shifts every later
/// value; persisted or exchanged integers would then map to different menus.
/// </summary>
public enum Menu
{
	None, // Menu 초기화 상태

	PrimaryTopMenu,   // Primary All Menu
	SecondaryTopMenu, // Secondary All Menu

	Monitor,          // INFO > Monitor Menu
	Shutdown,         // INFO > Shutdown Menu
	Log,              // INFO > View Log Menu
	Cooperation,      // INFO > PAS Cooperation
	Schedule,         // INFO > Shutdown Schedule

	ComPort,          // SETTING > Communication Port Setting Menu
	SettingFile,      // SETTING > File load/save
	UPSSetting,       // SETTING > UPS Setting
	Help,             // SETTING > Help Setting

	UPSContorl,       // Control UPS Power
	UserManagement,   // User Management Menu
	SendUPSCommand,   // Send UPS command via soclet
	HttpPortSetting,  // SETTING > Http WebServer Port Setting

	Login,            // login menu

	/// <summary>
	/// Quit through ReadFailed are navigation results, not screens to display.
	/// </summary>
	Quit,
	Yes,
	No,

	m1,
	m2,	

	Save,
	GoBack,
	GoTop,
	SaveAndGoBack,
	ForceGoBack,
	ForceGoTop,
	ReadFailed,
	
	ShutdownDetails,
	SingleOutputMenu,
	ThreeConcentMenu,
	BackupMenu,
	OSShutdown,
	OSShutdownMode,
	WaitTime,
	OsShutdownExpectationTime,
	SingleOutputTime,
	ConcentATime,
	ConcentBTime,
	ConcentCTime,
	UPSBackupMode,
	BackupTime,
	ShutdownOptions,
	EmergencyShutdown,
	UPSAbnormalShutdown,
	BatteryAbnormalShutdown,
	EBM1AbnormalShutdown,
	EBM2AbnormalShutdown,
	EBM3AbnormalShutdown,
	SaveThreeConcent,
	SaveThreeConcentAndGoBack,
	SaveSingleOutput,
	SaveSingleOutputAndGoBack,
	SaveBackup,
	SaveBackupAndGoBack,
	SaveShutdownOptions,
	UpsBasicSetting,
	BatteryAutoTest,
	SelfDiagnostic,
	BuzzerSetting,
	OutputVoltage,
	InputSensitivity,
	DateOfUpsInstrallation,
	DateOfBatteryReplacement,
	SaveUpsBasicSetting,
	EBM1ReplaceDate,
	EBM2ReplaceDate,
	EBM3ReplaceDate,
	UpsRestartSetting,
	UpsOutputStartDelay,
	OutletAOutputStartDelay,
	OutletBOutputStartDelay,
	OutletCOutputStartDelay,
	UpsAutoStart,
	OutputStartBatteryLevelThreshold,
	UpsColdStart,
	HelpMain,
	VersionInfo,
	ManualPage,
	ProductPage,
	PASInfo,
	UPSInfo,
	PCInfo,
	EventLog,
	HistoryLog,
	UPSDataLog,
	EBMLog,
	LogSetting,
	SaveLogFile,
	MaxEventLogNum,
	MaxHistoryNum,
	LogWeeks,
	LogWriteIntervalNormal,
	LogWriteIntervalOnBattery,
	EBMLogWeeks,
	EBMLogInterval,
	LogSettingConfirmSave,
	LogSettingSave,
	PrimarySetting,
	SecondarySetting,
	SNMPSetting,
	SettingFileMain,
	ExportSettingFile,
	ImportSettingFile,
	BuzzerTest,
	FuntcionTestExecute,
	OutletAStatus,
	OutletBStatus,
	OutletCStatus,
	Others,

	Selecting,
	PageUp,
	PageDown,
	RootMenu,
	Retry,
	// Every caller compares a login or commit result with 1, so KeepItSelf shares its value.
	KeepItSelf = 1,
}

public enum WebInputType
{
	Text,
	CheckBox,
	Select,
	Button,
	// Read the same way as the member each one names.
	ToggleButton = CheckBox,
	InputSelect = Select,
	Boolean = Button,
	InputDate = Text,
	InputNumber = Text,
}

/// <summary>
/// Declaration order gives AllDisable 0, DisableBackupAlarmOnly 1 and AllEnable 2; reordering
/// changes any stored or transmitted integer.
/// </summary>
public enum BuzzerMode
{
	AllDisable,
	DisableBackupAlarmOnly,
	AllEnable,
}

internal enum SubMenu
{
	/// <summary>
	/// Negative values keep these distinct from any non-negative index, such as a position in a
	/// menu list.
	/// </summary>
	MenuList = -1,
	SendCommand = -2,
	PortSetting = -3,
	VariousSetting = -4, 
}

public enum RoleType
{
	/// <summary>
	/// Values start at 1, so a zero or default RoleType matches none of the named roles.
	/// </summary>
	Primary = 1,
	Secondary = 2,
	SNMPClient = 3,
}

/// <summary>
/// Each member names a notification condition carried over the SignalR connection, including role
/// changes, UPS link state and function-test progress.
/// </summary>
internal enum SignalRCondition
{
	RoleChangedPrimary, // 우선제어 컴퓨터로 전환
	RoleChangedSecondary, // 보조제어 컴퓨터로 전환
	RoleChangedSNMP, // SNMP 서버로 전환
	UPSConnected, // UPS 연결됨
	UPSDisconnected, // UPS 연결 해제
	UPSData, // UPS 데이터
	FunctionTesting, // 기능 테스트 진행 중
	FunctionTestFinished, // 기능 테스트 완료
	FunctionTestCancel, // 기능 테스트 취소
	FunctionTestStart, // 기능 테스트 시작
	ShutdownSwitched, // 시스템 종료 스위치 ON/OFF
	Exit, // 종료
}
