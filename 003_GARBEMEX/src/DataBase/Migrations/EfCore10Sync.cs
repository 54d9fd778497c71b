/*
 * Defines an EF Core migration for the SQLite database of MvcGARBEMEXContext whose Up and Down
 * bodies are empty, so applying or reverting it alters no table and only changes its own entry in
 * the migrations history. BuildTargetModel rebuilds the whole model as it stands after this
 * migration. It first declares each entity type by its full CLR name as a string, with columns,
 * keys, indexes, table names and seed rows. It then adds the foreign-key relationships and finally
 * names the collection navigations on the principal sides. Because types are named by string, the
 * model recorded here does not change when the model classes change.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using GARBEMEX.Models;

#nullable disable

namespace DataBase.Migrations
{
    /// <summary>
    /// Ties the migration to MvcGARBEMEXContext, so the EF Core tools and the migrator only
    /// consider it for that context. The Migration attribute's id orders it against any other
    /// migration of the same context, and that id is what the history table stores once the
    /// migration is applied.
    /// </summary>
    [DbContext(typeof(MvcGARBEMEXContext))]
    [Migration("20260710071702_EfCore10Sync")]
    public class EfCore10Sync : Migration
    {
        /// <summary>
        /// Left empty, so applying the migration issues no schema or data command and only adds
        /// this migration's row to the history table. What the migration records lies entirely in
        /// BuildTargetModel.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// Also empty, so reverting past this migration leaves tables and seed rows as they are and
        /// only removes the history row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// EF Core builds this migration's TargetModel from this method: the model the database
        /// matches once the migration is applied. Editing it by hand changes no table, because only
        /// Up and Down run against the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core product version the model was built with; this is metadata only
            // and creates nothing in the database.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.0");

            // Maps AesData to table AesDatas with an autoincrementing integer key and two required
            // BLOB columns. The seed row below supplies a 16-byte Iv and a 32-byte Key, so a
            // freshly migrated database already holds row 1.
            modelBuilder.Entity("GARBEMEX.Models.AesData", b =>
            {
#pragma warning disable
                // ValueGeneratedOnAdd on an int key lets SQLite assign the id for rows the
                // application inserts. HasData rows must still give the key explicitly, because EF
                // Core tracks seed rows across migrations by that fixed key.
                b.Property<int>("AesDataId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // IsRequired makes the BLOB column NOT NULL; byte[] is a reference type, so
                // without this call the column would accept null.
                b.Property<byte[]>("Iv")
                    .IsRequired()
                    .HasColumnType("BLOB");

                b.Property<byte[]>("Key")
                    .IsRequired()
                    .HasColumnType("BLOB");
#pragma warning restore

                b.HasKey("AesDataId");
                b.ToTable("AesDatas");

                // HasData takes anonymous objects because the entity is configured by name here,
                // and each property must match one declared above. Changing a value later makes EF
                // Core emit an update of row 1 in a following migration rather than a new insert.
                b.HasData(
                    new
                    {
                        AesDataId = 1,
                        Iv = new byte[16],
                        Key = new byte[32],
                    });
            });

            // Maps COMConnection to COMConnections. COMString is NOT NULL while Comment may be
            // null, and with no seed data the table starts empty.
            modelBuilder.Entity("GARBEMEX.Models.COMConnection", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("COMString")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Comment")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("Id");
                b.ToTable("COMConnections");
            });

            // Maps CooperationSetting to CooperationSettings. The int and bool columns are NOT
            // NULL because those CLR types cannot be null, while the string and BLOB columns are
            // made NOT NULL explicitly.
            modelBuilder.Entity("GARBEMEX.Models.CooperationSetting", b =>
            {
#pragma warning disable
                b.Property<int>("CooperationSettingId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("ClientShutdownMode")
                    .HasColumnType("INTEGER");

                // SQLite has no boolean type, so bool values are stored in an INTEGER column:
                // false as 0 and true as 1.
                b.Property<bool>("Enabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("HostAddress")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("HostListenPort")
                    .HasColumnType("INTEGER");

                b.Property<int>("HostPort")
                    .HasColumnType("INTEGER");

                b.Property<int>("RoleType")
                    .HasColumnType("INTEGER");

                b.Property<string>("SNMPCommunity")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("SNMPIPAddress")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("SNMPPort")
                    .HasColumnType("INTEGER");

                b.Property<int>("SNMPShutdownMode")
                    .HasColumnType("INTEGER");

                // SnmpDelayTime is a required byte array rather than an integer column, so SQL
                // queries see only its raw bytes.
                b.Property<byte[]>("SnmpDelayTime")
                    .IsRequired()
                    .HasColumnType("BLOB");
#pragma warning restore

                b.HasKey("CooperationSettingId");
                b.ToTable("CooperationSettings");

                // The single seed row fills each required text column with an empty string, since
                // NOT NULL columns reject null. HostListenPort and HostPort start with the same
                // value, and Enabled starts false.
                b.HasData(
                    new
                    {
                        CooperationSettingId = 1,
                        ClientShutdownMode = 0,
                        Enabled = false,
                        HostAddress = "",
                        HostListenPort = 401,
                        HostPort = 401,
                        RoleType = 1,
                        SNMPCommunity = "",
                        SNMPIPAddress = "",
                        SNMPPort = 0,
                        SNMPShutdownMode = 0,
                        SnmpDelayTime = new byte[]{60, 0, 0, 0},
                    });
            });

            // Maps ExceptionDay to a table with the same singular name, unlike most tables here.
            // Each row holds one date tied to a Schedule through ScheduleId.
            modelBuilder.Entity("GARBEMEX.Models.ExceptionDay", b =>
            {
#pragma warning disable
                b.Property<int>("ExceptionDayId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // DateTime has no native SQLite type, so the provider keeps it in a TEXT column.
                b.Property<DateTime>("Day")
                    .HasColumnType("TEXT");

                b.Property<int>("ScheduleId")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("ExceptionDayId");
                // The index on the foreign key speeds up fetching a schedule's exception days and
                // the cascade delete declared further down.
                b.HasIndex("ScheduleId");
                b.ToTable("ExceptionDay");
            });

            // Maps LogSetting to LogSettings. The EBM columns are nullable while their
            // counterparts without the prefix are not, so rows inserted without EBM values hold
            // NULL in those columns.
            modelBuilder.Entity("GARBEMEX.Models.LogSetting", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int?>("EBMInterval")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("EBMLastDay")
                    .HasColumnType("TEXT");

                b.Property<int?>("EBMMaxDataWeeks")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("LastDay")
                    .HasColumnType("TEXT");

                b.Property<int>("MaxDataWeeks")
                    .HasColumnType("INTEGER");

                b.Property<int>("MaxEventNum")
                    .HasColumnType("INTEGER");

                b.Property<int>("MaxHistoryNum")
                    .HasColumnType("INTEGER");

                b.Property<int>("MaxTaskLogNum")
                    .HasColumnType("INTEGER");

                b.Property<int>("NormalInterval")
                    .HasColumnType("INTEGER");

                b.Property<int>("OnBatteryInterval")
                    .HasColumnType("INTEGER");

                b.Property<bool>("ScriptLogEnabled")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("Id");
                b.ToTable("LogSettings");

                // The seed row sets LastDay and EBMLastDay to year 1, January 1, midnight, which
                // equals DateTime.MinValue. MaxEventNum, MaxHistoryNum and MaxTaskLogNum start at
                // 1000 and both week limits at 15. NormalInterval starts at 60, against 10 for
                // OnBatteryInterval.
                b.HasData(
                    new
                    {
                        Id = 1,
                        EBMInterval = 60,
                        EBMLastDay = new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified),
                        EBMMaxDataWeeks = 15,
                        LastDay = new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified),
                        MaxDataWeeks = 15,
                        MaxEventNum = 1000,
                        MaxHistoryNum = 1000,
                        MaxTaskLogNum = 1000,
                        NormalInterval = 60,
                        OnBatteryInterval = 10,
                        ScriptLogEnabled = true,
                    });
            });

            // Maps UserInfo to UserInfos. UserName is held as a required BLOB and Password as a
            // nullable BLOB, so both are stored and compared as bytes, not text.
            modelBuilder.Entity("GARBEMEX.Models.Privilege.UserInfo", b =>
            {
#pragma warning disable
                b.Property<int>("UserId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("LastChange")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("LastLogin")
                    .HasColumnType("TEXT");

                b.Property<byte[]>("Password")
                    .HasColumnType("BLOB");

                b.Property<bool>("ReadOnly")
                    .HasColumnType("INTEGER");

                b.Property<byte[]>("UserName")
                    .IsRequired()
                    .HasColumnType("BLOB");
#pragma warning restore

                b.HasKey("UserId");
                // Unique index on UserName: inserting a second user whose name bytes equal those
                // of an existing row fails with a constraint error, and this includes the seeded
                // user.
                b.HasIndex("UserName")
                    .IsUnique();
                b.ToTable("UserInfos");

                // The seed creates user 1 with ReadOnly false and without a Password property, so
                // its Password column starts as NULL.
                b.HasData(
                    new
                    {
                        UserId = 1,
                        LastChange = new DateTime(2025, 12, 12, 0, 0, 0, 0, DateTimeKind.Local),
                        LastLogin = new DateTime(2025, 12, 12, 0, 0, 0, 0, DateTimeKind.Local),
                        ReadOnly = false,
                        UserName = new byte[]{65, 100, 109, 105, 110},
                    });
            });

            // Maps Schedule to Schedules. Title is the only NOT NULL string, and its exception
            // days live in the ExceptionDay table, linked in the relationship section below.
            modelBuilder.Entity("GARBEMEX.Models.Schedule", b =>
            {
#pragma warning disable
                b.Property<int>("ScheduleId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Action")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DoLastDay")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DoStart")
                    .HasColumnType("INTEGER");

                b.Property<string>("InternalData")
                    .HasColumnType("TEXT");

                b.Property<int>("Interval")
                    .HasColumnType("INTEGER");

                b.Property<int>("MonthDay")
                    .HasColumnType("INTEGER");

                b.Property<int>("Pattern")
                    .HasColumnType("INTEGER");

                b.Property<int>("RestartTime")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("StartDate")
                    .HasColumnType("TEXT");

                // TimeSpan has no native SQLite type, so the provider keeps StartTime in a TEXT
                // column.
                b.Property<TimeSpan>("StartTime")
                    .HasColumnType("TEXT");

                b.Property<string>("Title")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("UPSStop")
                    .HasColumnType("INTEGER");

                b.Property<int>("UPSStopPattern")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("ScheduleId");
                b.ToTable("Schedules");
            });

            // Maps ShutdownOption to ShutdownOptions, a single row of on/off flags stored as
            // INTEGER 0 or 1. The flags without an EV prefix are bool and NOT NULL. The EV1, EV2
            // and EV3 groups repeat the same nine names and are bool?, so they may hold NULL.
            modelBuilder.Entity("GARBEMEX.Models.ShutdownData.ShutdownOption", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("BMSCellOverVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BMSCellUnderVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BMSInternalError")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BMSOverCurrent")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryDisconnect")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryFault")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryLow")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryOverCharge")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryPacketMisconnection")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryReplaceWarning")
                    .HasColumnType("INTEGER");

                b.Property<bool>("BatteryUnderCharge")
                    .HasColumnType("INTEGER");

                b.Property<bool>("ChargerFail")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DCBusVoltageAbnormal")
                    .HasColumnType("INTEGER");

                // The nullable flags begin here. A row inserted without them stores NULL, which
                // reads back as a bool? with no value, distinct from false.
                b.Property<bool?>("EV1BatteryCellOverVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1BatteryCellUnderVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1BatteryReplaceWarning")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1ConnectionError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1EBMCellOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1EBMCellUnderTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1EBMInternalError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1EBMOverCurrent")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV1HeatSinkOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2BatteryCellOverVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2BatteryCellUnderVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2BatteryReplaceWarning")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2ConnectionError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2EBMCellOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2EBMCellUnderTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2EBMInternalError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2EBMOverCurrent")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV2HeatSinkOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3BatteryCellOverVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3BatteryCellUnderVoltage")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3BatteryReplaceWarning")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3ConnectionError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3EBMCellOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3EBMCellUnderTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3EBMInternalError")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3EBMOverCurrent")
                    .HasColumnType("INTEGER");

                b.Property<bool?>("EV3HeatSinkOverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool>("FanAbnormal")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OutputShortAbnormal")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OutputVoltageLow")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OutputVoltageOver")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OverTemperature")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Overload")
                    .HasColumnType("INTEGER");

                b.Property<bool>("TransformerAbnormal")
                    .HasColumnType("INTEGER");

                b.Property<bool>("UPSFaultDetect")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("Id");
                b.ToTable("ShutdownOptions");

                // The seed row sets all flags to false, the nullable EV ones included, so row 1
                // starts with no NULL flag.
                b.HasData(
                    new
                    {
                        Id = 1,
                        BMSCellOverVoltage = false,
                        BMSCellUnderVoltage = false,
                        BMSInternalError = false,
                        BMSOverCurrent = false,
                        BatteryDisconnect = false,
                        BatteryFault = false,
                        BatteryLow = false,
                        BatteryOverCharge = false,
                        BatteryPacketMisconnection = false,
                        BatteryReplaceWarning = false,
                        BatteryUnderCharge = false,
                        ChargerFail = false,
                        DCBusVoltageAbnormal = false,
                        EV1BatteryCellOverVoltage = false,
                        EV1BatteryCellUnderVoltage = false,
                        EV1BatteryReplaceWarning = false,
                        EV1ConnectionError = false,
                        EV1EBMCellOverTemperature = false,
                        EV1EBMCellUnderTemperature = false,
                        EV1EBMInternalError = false,
                        EV1EBMOverCurrent = false,
                        EV1HeatSinkOverTemperature = false,
                        EV2BatteryCellOverVoltage = false,
                        EV2BatteryCellUnderVoltage = false,
                        EV2BatteryReplaceWarning = false,
                        EV2ConnectionError = false,
                        EV2EBMCellOverTemperature = false,
                        EV2EBMCellUnderTemperature = false,
                        EV2EBMInternalError = false,
                        EV2EBMOverCurrent = false,
                        EV2HeatSinkOverTemperature = false,
                        EV3BatteryCellOverVoltage = false,
                        EV3BatteryCellUnderVoltage = false,
                        EV3BatteryReplaceWarning = false,
                        EV3ConnectionError = false,
                        EV3EBMCellOverTemperature = false,
                        EV3EBMCellUnderTemperature = false,
                        EV3EBMInternalError = false,
                        EV3EBMOverCurrent = false,
                        EV3HeatSinkOverTemperature = false,
                        FanAbnormal = false,
                        OutputShortAbnormal = false,
                        OutputVoltageLow = false,
                        OutputVoltageOver = false,
                        OverTemperature = false,
                        Overload = false,
                        TransformerAbnormal = false,
                        UPSFaultDetect = false,
                    });
            });

            // Maps ShutdownParameter to ShutdownParameters. The four comment strings are nullable,
            // and each other column is an int or bool and therefore NOT NULL.
            modelBuilder.Entity("GARBEMEX.Models.ShutdownData.ShutdownParameter", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("AComments")
                    .HasColumnType("TEXT");

                b.Property<string>("BComments")
                    .HasColumnType("TEXT");

                b.Property<string>("CComments")
                    .HasColumnType("TEXT");

                b.Property<int>("CloseConcentATiming")
                    .HasColumnType("INTEGER");

                b.Property<int>("CloseConcentBTiming")
                    .HasColumnType("INTEGER");

                b.Property<int>("CloseConcentCTiming")
                    .HasColumnType("INTEGER");

                b.Property<int>("ConcentATime")
                    .HasColumnType("INTEGER");

                b.Property<int>("ConcentBTime")
                    .HasColumnType("INTEGER");

                b.Property<int>("ConcentCTime")
                    .HasColumnType("INTEGER");

                b.Property<int>("OsShutdownExpectationTime")
                    .HasColumnType("INTEGER");

                b.Property<int>("OsShutdownMode")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OutputSettingB")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OutputSettingC")
                    .HasColumnType("INTEGER");

                b.Property<int>("OutputStartDelayTimeB")
                    .HasColumnType("INTEGER");

                b.Property<int>("OutputStartDelayTimeC")
                    .HasColumnType("INTEGER");

                b.Property<string>("SingleComments")
                    .HasColumnType("TEXT");

                b.Property<int>("SingleOutputTime")
                    .HasColumnType("INTEGER");

                b.Property<int>("UpsShutdownMode")
                    .HasColumnType("INTEGER");

                b.Property<int>("WaitTime")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("Id");
                b.ToTable("ShutdownParameters");

                // In seed row 1, the three ConcentXTime values, SingleOutputTime and
                // OsShutdownExpectationTime start at 3 and WaitTime at 60. Both OutputSetting
                // flags start true, and the timing, delay and mode values start at 0. The comment
                // columns get empty strings rather than NULL.
                b.HasData(
                    new
                    {
                        Id = 1,
                        AComments = "",
                        BComments = "",
                        CComments = "",
                        CloseConcentATiming = 0,
                        CloseConcentBTiming = 0,
                        CloseConcentCTiming = 0,
                        ConcentATime = 3,
                        ConcentBTime = 3,
                        ConcentCTime = 3,
                        OsShutdownExpectationTime = 3,
                        OsShutdownMode = 0,
                        OutputSettingB = true,
                        OutputSettingC = true,
                        OutputStartDelayTimeB = 0,
                        OutputStartDelayTimeC = 0,
                        SingleComments = "",
                        SingleOutputTime = 3,
                        UpsShutdownMode = 0,
                        WaitTime = 60,
                    });
            });

            // Maps Script to Scripts with required EndPrompt and ScriptName. A Script is the
            // parent of ScriptInfo rows and is referenced by SmartTaskData; both links are set up
            // in the relationship section.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Script", b =>
            {
#pragma warning disable
                b.Property<int>("ScriptId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("EndPrompt")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("Interactive")
                    .HasColumnType("INTEGER");

                b.Property<string>("ScriptName")
                    .IsRequired()
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("ScriptId");
                b.ToTable("Scripts");
            });

            // Maps ScriptInfo to ScriptInfos, where each row belongs to one Script via ScriptId.
            // Order is a plain integer column with no index or uniqueness, so two rows of one
            // script may share an Order value.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.ScriptInfo", b =>
            {
#pragma warning disable
                b.Property<int>("ScriptInfoId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Content")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("Order")
                    .HasColumnType("INTEGER");

                b.Property<string>("Prompt")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("ScriptId")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("ScriptInfoId");
                // The index on the ScriptId foreign key serves the per-script lookup and the
                // cascade delete.
                b.HasIndex("ScriptId");
                b.ToTable("ScriptInfos");
            });

            // Maps ScriptParameter to ScriptParameters with nine nullable TEXT columns, Data1 to
            // Data9; seed row 1 fills each with an empty string.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.ScriptParameter", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Data1")
                    .HasColumnType("TEXT");

                b.Property<string>("Data2")
                    .HasColumnType("TEXT");

                b.Property<string>("Data3")
                    .HasColumnType("TEXT");

                b.Property<string>("Data4")
                    .HasColumnType("TEXT");

                b.Property<string>("Data5")
                    .HasColumnType("TEXT");

                b.Property<string>("Data6")
                    .HasColumnType("TEXT");

                b.Property<string>("Data7")
                    .HasColumnType("TEXT");

                b.Property<string>("Data8")
                    .HasColumnType("TEXT");

                b.Property<string>("Data9")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("Id");
                b.ToTable("ScriptParameters");

                b.HasData(
                    new
                    {
                        Id = 1,
                        Data1 = "",
                        Data2 = "",
                        Data3 = "",
                        Data4 = "",
                        Data5 = "",
                        Data6 = "",
                        Data7 = "",
                        Data8 = "",
                        Data9 = "",
                    });
            });

            // Maps SmartTaskData to SmartTaskDatas. Each row links one Script, Target, Trigger and
            // UserInfo through the four int foreign keys below; these are all NOT NULL, and their
            // relationships are declared further down.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.SmartTaskData", b =>
            {
#pragma warning disable
                b.Property<int>("TaskId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("ScriptId")
                    .HasColumnType("INTEGER");

                b.Property<int>("StartDelay")
                    .HasColumnType("INTEGER");

                b.Property<int>("TargetId")
                    .HasColumnType("INTEGER");

                b.Property<int>("Timeout")
                    .HasColumnType("INTEGER");

                b.Property<int>("TriggerId")
                    .HasColumnType("INTEGER");

                b.Property<int>("UserId")
                    .HasColumnType("INTEGER");

                b.Property<int>("WaitTime")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("TaskId");
                // TargetId, TriggerId and UserId get separate indexes but ScriptId does not,
                // because the composite unique index below starts with ScriptId and already serves
                // lookups on it.
                b.HasIndex("TargetId");
                b.HasIndex("TriggerId");
                b.HasIndex("UserId");
                // Composite unique index allowing at most one task per (ScriptId, TargetId,
                // TriggerId) combination. For example, if a task with ScriptId 2, TargetId 1 and
                // TriggerId 3 exists, inserting another with those three values fails, even with a
                // different UserId or Name.
                b.HasIndex("ScriptId", "TargetId", "TriggerId")
                    .IsUnique();
                b.ToTable("SmartTaskDatas");
            });

            // Maps Target to Targets with connection details in text and integer columns;
            // TargetAddress, TargetData and TargetHeader may be NULL.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Target", b =>
            {
#pragma warning disable
                b.Property<int>("TargetId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("CharacterType")
                    .HasColumnType("INTEGER");

                b.Property<int>("ConnectionType")
                    .HasColumnType("INTEGER");

                b.Property<int>("NewLine")
                    .HasColumnType("INTEGER");

                b.Property<int>("OSType")
                    .HasColumnType("INTEGER");

                b.Property<string>("TargetAddress")
                    .HasColumnType("TEXT");

                b.Property<string>("TargetData")
                    .HasColumnType("TEXT");

                b.Property<string>("TargetHeader")
                    .HasColumnType("TEXT");

                b.Property<int>("TargetPort")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("TargetId");
                // Unique index over header, address, port and connection type. SQLite treats NULLs
                // as distinct in unique indexes, so rows with a NULL TargetHeader or TargetAddress
                // do not collide with each other even when the other columns match.
                b.HasIndex("TargetHeader", "TargetAddress", "TargetPort", "ConnectionType")
                    .IsUnique();
                b.ToTable("Targets");

                // Seed target 1 points at localhost with port 0 and empty header and data strings.
                // Because these are empty strings rather than NULL, another row with the same four
                // indexed values violates the unique index.
                b.HasData(
                    new
                    {
                        TargetId = 1,
                        CharacterType = 65001,
                        ConnectionType = 0,
                        NewLine = 0,
                        OSType = 0,
                        TargetAddress = "localhost",
                        TargetData = "",
                        TargetHeader = "",
                        TargetPort = 0,
                    });
            });

            // Maps Trigger to Triggers, a name table whose TriggerName is required.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Trigger", b =>
            {
#pragma warning disable
                b.Property<int>("TriggerId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("TriggerName")
                    .IsRequired()
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("TriggerId");
                // Unique index on TriggerName, so inserting a row with the same name as one of the
                // four seeded triggers fails.
                b.HasIndex("TriggerName")
                    .IsUnique();
                b.ToTable("Triggers");

                // Seeds four triggers with ids 1 to 4. Deleting a trigger referenced by a
                // SmartTaskData row is restricted, so a seeded trigger in use cannot be removed
                // while its tasks remain.
                b.HasData(
                    new
                    {
                        TriggerId = 1,
                        TriggerName = "Disabled",
                    },
                    new
                    {
                        TriggerId = 2,
                        TriggerName = "Trigger: AC Fail",
                    },
                    new
                    {
                        TriggerId = 3,
                        TriggerName = "Trigger: AC Recovery",
                    },
                    new
                    {
                        TriggerId = 4,
                        TriggerName = "Trigger: Before Shutdown",
                    });
            });

            // Maps SMTPData to SMTPDatas. Each string column is nullable, while Port, Timeout and
            // EncrytMethod are NOT NULL integers.
            modelBuilder.Entity("GARBEMEX.Models.SMTPData", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("EncrytMethod")
                    .HasColumnType("INTEGER");

                b.Property<string>("Password")
                    .HasColumnType("TEXT");

                b.Property<int>("Port")
                    .HasColumnType("INTEGER");

                b.Property<string>("ServerAddress")
                    .HasColumnType("TEXT");

                b.Property<int>("Timeout")
                    .HasColumnType("INTEGER");

                b.Property<string>("Title")
                    .HasColumnType("TEXT");

                b.Property<string>("User")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("Id");
                // Unique index on User. The seed row stores an empty string there, so another row
                // with an empty User fails. SQLite does allow several rows whose User is NULL.
                b.HasIndex("User")
                    .IsUnique();
                b.ToTable("SMTPDatas");

                // Seed row 1 starts with empty strings, Port 0, EncrytMethod 0 and Timeout 30.
                b.HasData(
                    new
                    {
                        Id = 1,
                        EncrytMethod = 0,
                        Password = "",
                        Port = 0,
                        ServerAddress = "",
                        Timeout = 30,
                        Title = "",
                        User = "",
                    });
            });

            // Maps SMTPDataInfo to SMTPDataInfos, the receivers of one SMTPData row via
            // SMTPDataId. ReceiverComment and ReceiverMailAddress are NOT NULL, while each
            // InternalData string may be NULL.
            modelBuilder.Entity("GARBEMEX.Models.SMTPDataInfo", b =>
            {
#pragma warning disable
                b.Property<int>("ReceiverId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("BatteryEventssInternalData")
                    .HasColumnType("TEXT");

                b.Property<string>("CooperationShutdownEventsInternalData")
                    .HasColumnType("TEXT");

                b.Property<string>("EBM1EventsInternalData")
                    .HasColumnType("TEXT");

                b.Property<string>("EBM2EventsInternalData")
                    .HasColumnType("TEXT");

                b.Property<string>("EBM3EventsInternalData")
                    .HasColumnType("TEXT");

                b.Property<int>("EventSelection")
                    .HasColumnType("INTEGER");

                b.Property<int>("Level")
                    .HasColumnType("INTEGER");

                b.Property<string>("LocalEventsInternalData")
                    .HasColumnType("TEXT");

                b.Property<string>("ReceiverComment")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("ReceiverMailAddress")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("SMTPDataId")
                    .HasColumnType("INTEGER");

                b.Property<string>("ScheduleEventsInternalData")
                    .HasColumnType("TEXT");

                // TimeOnly has no native SQLite type, so SendMailTime is kept in a TEXT column.
                b.Property<TimeOnly>("SendMailTime")
                    .HasColumnType("TEXT");

                b.Property<int>("Type")
                    .HasColumnType("INTEGER");

                b.Property<string>("UPSEventsInternalData")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("ReceiverId");
                // The index on SMTPDataId serves fetching one server's receivers and the cascade
                // delete declared below.
                b.HasIndex("SMTPDataId");
                b.ToTable("SMTPDataInfos");
            });

            // Maps UPSAndBatteryDate to UPSAndBatteryDates with two nullable DateOnly columns held
            // as TEXT. It has no seed row, so the table starts empty.
            modelBuilder.Entity("GARBEMEX.Models.UPSAndBatteryDate", b =>
            {
#pragma warning disable
                b.Property<int>("UPSAndBatteryDateId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateOnly?>("DateTimeOfBattery")
                    .HasColumnType("TEXT");

                b.Property<DateOnly?>("DateTimeOfConnectUPS")
                    .HasColumnType("TEXT");

                b.Property<bool>("First")
                    .HasColumnType("INTEGER");

                b.Property<string>("ModelName")
                    .HasColumnType("TEXT");

                b.Property<string>("SerialNumber")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("UPSAndBatteryDateId");
                b.ToTable("UPSAndBatteryDates");
            });

            // Maps Version to Versions with three required strings and a release date; seed row 1
            // holds the initial entry.
            modelBuilder.Entity("GARBEMEX.Models.Version", b =>
            {
#pragma warning disable
                b.Property<int>("VersionId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Number")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ReleaseDate")
                    .HasColumnType("TEXT");
#pragma warning restore

                b.HasKey("VersionId");
                b.ToTable("Versions");

                // VersionId is fixed at 1, so later edits to this seed are emitted as updates of
                // that row rather than new inserts.
                b.HasData(
                    new
                    {
                        VersionId = 1,
                        Description = "First Release",
                        Name = "PowerAttendant Standard Edition",
                        Number = "1.0.0",
                        ReleaseDate = new DateTime(2025, 12, 12, 0, 0, 0, 0, DateTimeKind.Local),
                    });
            });

            // This and the next three entity types sit in a different namespace from the rest but
            // map into the same database. ExternalSetting goes to a table with the same singular
            // name and has a nullable ProgramPath.
            modelBuilder.Entity("PowerAttendant.Models.ExternalSetting", b =>
            {
#pragma warning disable
                b.Property<int>("ExternalSettingId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Event")
                    .HasColumnType("INTEGER");

                b.Property<string>("ProgramPath")
                    .HasColumnType("TEXT");

                b.Property<int>("Timeout")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("ExternalSettingId");
                b.ToTable("ExternalSetting");
            });

            // The entity named Others maps to a table called OthersSetting, so raw SQL has to use
            // that table name; the seed row starts with ShowPopup true.
            modelBuilder.Entity("PowerAttendant.Models.Others", b =>
            {
#pragma warning disable
                b.Property<int>("OthersId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("ShowPopup")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("OthersId");
                b.ToTable("OthersSetting");

                b.HasData(
                    new
                    {
                        OthersId = 1,
                        ShowPopup = true,
                    });
            });

            // Maps RSAKeys to a table of the same name with nullable Name, Pri and Pub text
            // columns and an integer Size. It has no seed row.
            modelBuilder.Entity("PowerAttendant.Models.RSAKeys", b =>
            {
#pragma warning disable
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<string>("Pri")
                    .HasColumnType("TEXT");

                b.Property<string>("Pub")
                    .HasColumnType("TEXT");

                b.Property<int>("Size")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("Id");
                // Unique index on Name. Because Name is nullable, SQLite allows many rows with a
                // NULL Name but only one row per non-null value.
                b.HasIndex("Name")
                    .IsUnique();
                b.ToTable("RSAKeys");
            });

            // Maps UPSRedundant to the singular table UPSRedundant. The lower-case enabled and
            // started properties keep those exact column names.
            modelBuilder.Entity("PowerAttendant.Models.UPSRedundant", b =>
            {
#pragma warning disable
                b.Property<int>("UPSRedundantId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("ActiveUPSSerial")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("COMsStr")
                    .HasColumnType("TEXT");

                b.Property<string>("ModelName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("SerialsStr")
                    .HasColumnType("TEXT");

                b.Property<int>("Threshold")
                    .HasColumnType("INTEGER");

                b.Property<int>("TotalCount")
                    .HasColumnType("INTEGER");

                b.Property<bool>("enabled")
                    .HasColumnType("INTEGER");

                b.Property<bool>("started")
                    .HasColumnType("INTEGER");
#pragma warning restore

                b.HasKey("UPSRedundantId");
                b.ToTable("UPSRedundant");

                // The seed row omits COMsStr and SerialsStr, so both start as NULL. The required
                // ActiveUPSSerial and ModelName get empty strings, and both flags start false.
                b.HasData(
                    new
                    {
                        UPSRedundantId = 1,
                        ActiveUPSSerial = "",
                        ModelName = "",
                        Threshold = 0,
                        TotalCount = 0,
                        enabled = false,
                        started = false,
                    });
            });

            // The relationship section reopens entity types by name. Entity with a name already in
            // the model returns that type's builder, so these calls only add foreign keys to the
            // types declared above.
            modelBuilder.Entity("GARBEMEX.Models.ExceptionDay", b =>
            {
                // The null means ExceptionDay has no navigation back; only Schedule has the
                // ExceptionDays collection. Cascade deletes a schedule's ExceptionDay rows
                // together with the schedule, and IsRequired keeps ScheduleId NOT NULL, so an
                // exception day cannot exist without a schedule.
                b.HasOne("GARBEMEX.Models.Schedule", null)
                    .WithMany("ExceptionDays")
                    .HasForeignKey("ScheduleId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.ScriptInfo", b =>
            {
                // ScriptInfo rows belong to a Script through its collection named Scripts;
                // deleting a Script deletes its ScriptInfo rows by cascade.
                b.HasOne("GARBEMEX.Models.SmartTaskData.Script", null)
                    .WithMany("Scripts")
                    .HasForeignKey("ScriptId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.SmartTaskData", b =>
            {
                // Restrict, unlike the cascades elsewhere: deleting a Script that any
                // SmartTaskData row still references fails, so those tasks must be removed or
                // pointed elsewhere first. The same rule holds for the Target, Trigger and
                // UserInfo keys below.
                b.HasOne("GARBEMEX.Models.SmartTaskData.Script", "Script")
                    .WithMany("SmartTaskDatas")
                    .HasForeignKey("ScriptId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("GARBEMEX.Models.SmartTaskData.Target", "Target")
                    .WithMany("SmartTaskDatas")
                    .HasForeignKey("TargetId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("GARBEMEX.Models.SmartTaskData.Trigger", "Trigger")
                    .WithMany("SmartTaskDatas")
                    .HasForeignKey("TriggerId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // A user referenced by any task cannot be deleted while that task exists.
                b.HasOne("GARBEMEX.Models.Privilege.UserInfo", "UserInfo")
                    .WithMany("SmartTaskDatas")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // Declares the four reference navigations on SmartTaskData, the only dependent in
                // this model with navigations back to its principals.
                b.Navigation("Script");
                b.Navigation("Target");
                b.Navigation("Trigger");
                b.Navigation("UserInfo");
            });

            modelBuilder.Entity("GARBEMEX.Models.SMTPDataInfo", b =>
            {
                // Deleting an SMTPData row deletes all its SMTPDataInfo receivers by cascade, and
                // SMTPDataId is required.
                b.HasOne("GARBEMEX.Models.SMTPData", null)
                    .WithMany("SMTPDataInfos")
                    .HasForeignKey("SMTPDataId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // This final pass names the collection navigations on the principal sides, matching
            // the WithMany names used above.
            modelBuilder.Entity("GARBEMEX.Models.Privilege.UserInfo", b =>
            {
                b.Navigation("SmartTaskDatas");
            });

            modelBuilder.Entity("GARBEMEX.Models.Schedule", b =>
            {
                b.Navigation("ExceptionDays");
            });

            // Script has two collections: Scripts holds its ScriptInfo rows, and SmartTaskDatas
            // holds the tasks that use it.
            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Script", b =>
            {
                b.Navigation("Scripts");
                b.Navigation("SmartTaskDatas");
            });

            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Target", b =>
            {
                b.Navigation("SmartTaskDatas");
            });

            modelBuilder.Entity("GARBEMEX.Models.SmartTaskData.Trigger", b =>
            {
                b.Navigation("SmartTaskDatas");
            });

            // SMTPDataInfos is the receiver collection of an SMTPData row and closes the model.
            modelBuilder.Entity("GARBEMEX.Models.SMTPData", b =>
            {
                b.Navigation("SMTPDataInfos");
            });
        }
    }
}
