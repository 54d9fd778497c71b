/*
 * Mails UPS event notices and a daily CSV of the UPS data log to the receivers configured in
 * SMTPDatas. SendMailByEvent picks receivers by their event selection and level threshold, builds
 * a localized plain-text body, and sends each mail over its own SMTP connection, logging the
 * outcome through the event logger. SendMailByStatusInitial arms one repeating timer per Status
 * receiver; each tick runs MakeCsvSend, which reads the last 24 hours of UPS data under the
 * database lock, writes it as CSV into memory and hands it back to SendMailByEvent along with that
 * single receiver. SMTPDatas must be assigned before either public method runs, and statusTimers
 * holds the live timers between calls.
 */
using System.Globalization;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using MailKit.Net.Smtp;
using MimeKit;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Service.Logger;
using static GARBEMEX.Common.Localization;
using Timer = System.Timers.Timer;

namespace GARBEMEX.Service;

/// <summary>
/// Static mail dispatcher with no instance state; all configuration is read from SMTPDatas when a
/// method runs.
/// </summary>
public class SMTPManager
{
    /// <summary>
    /// Outer list of SMTP server settings, each with its own receivers; both public methods
    /// enumerate it directly, so it has to be non-null first.
    /// </summary>
    public static List<SMTPData>? SMTPDatas { get; set; }

    /// <summary>
    /// Events that an All-selection receiver can be mailed about; an event missing here is never
    /// sent to such a receiver at any level, while Individual receivers ignore this list and use
    /// their own per-category lists.
    /// </summary>
    private static readonly List<Word> validEvents =
    [
        // Power Status
        Word.PowerFailure,
        Word.PowerRecovery,

        // Status
        Word.UPSFaultDetectEvent,
        Word.UPSFaultDetectEventRecovery,
        Word.BatteryDisconnectEvent,
        Word.BatteryDisconnectEventRecovery,
        Word.OverloadEvent,
        Word.OverloadEventRecovery,
        Word.OutputVoltageOverEvent,
        Word.OutputVoltageOverEventRecovery,
        Word.OutputVoltageLowEvent,
        Word.OutputVoltageLowEventRecovery,
        Word.OutputShortAbnormalEvent,
        Word.OutputShortAbnormalEventRecovery,
        Word.DCBusVoltageAbnormalEvent,
        Word.DCBusVoltageAbnormalEventRecovery,
        Word.TransformerAbnormalEvent,
        Word.TransformerAbnormalEventRecovery,
        Word.OverTemperatureEvent,
        Word.OverTemperatureEventRecovery,
        Word.FanAbnormalEvent,
        Word.FanAbnormalEventRecovery,

        // Battery
        Word.BatteryLowEvent,
        Word.BatteryFaultEvent,
        Word.BatteryFaultEventRecovery,
        Word.BatteryReplaceWarningEvent,
        Word.BatteryReplaced,
        Word.BatteryPacketMisconnectionEvent,
        Word.BatteryPacketMisconnectionEventRecovery,
        Word.BatteryOverChargeEvent,
        Word.BatteryOverChargeEventRecovery,
        Word.BatteryUnderChargeEvent,
        Word.BatteryUnderChargeEventRecovery,
        Word.BMSOverCurrentEvent,
        Word.BMSOverCurrentEventRecovery,
        Word.BMSInternalErrorEvent,
        Word.BMSInternalErrorEventRecovery,
        Word.ChargerFailEvent,
        Word.ChargerFailEventRecovery,
        Word.BMSCellOverVoltageEvent,
        Word.BMSCellOverVoltageEventRecovery,
        Word.BMSCellUnderVoltageEvent,
        Word.BMSCellUnderVoltageEventRecovery,
        Word.BMSCommunicationErrorEvent,
        Word.BMSCommunicationErrorEventRecovery,

        // Extended Battery
        Word.EBMInternalErrorEvent,
        Word.EBMInternalErrorEventRecovery,
        Word.EBMCellOverTemperatureEvent,
        Word.EBMCellOverTemperatureEventRecovery,
        Word.EBMCellUnderTemperatureEvent,
        Word.EBMCellUnderTemperatureEventRecovery,
        Word.EBMCellOverVoltageEvent,
        Word.EBMCellOverVoltageEventRecovery,
        Word.EBMCellUnderVoltageEvent,
        Word.EBMCellUnderVoltageEventRecovery,
        Word.EBMOverCurrentEvent,
        Word.EBMOverCurrentEventRecovery,
        Word.EBMHeatSinkOverTemperatureEvent,
        Word.EBMHeatSinkOverTemperatureEventRecovery,

        // Cooperation Status
        Word.PrimaryModeStart,
        Word.PrimaryModeStop,
        Word.CooperationPrimaryComplete,
        Word.CooperationClientDisconnected,
        Word.CooperationServerFailed,
        Word.PortListenFailed,

        Word.CooperationCommunicationError,

        Word.SecondaryModeStart,
        Word.SecondaryModeStop,
        Word.CooperationSecondaryComplete,

        Word.PowerFailureMessage,
        Word.PowerRecoveryMessage,
        Word.CooperationShutdownMessage,
        Word.CooperationReconnectToHost,

        // SNMP Status
        Word.SNMPModeStart,
        Word.SNMPModeStop,
        Word.SNMPTimeout,
        Word.SNMPRecovery,

        Word.PowerFailureDetected,
        Word.PowerRecoveryDetected,
        Word.CooperationHostDisconnected,

        Word.CooperationDataAbnormal,
        Word.CooperationServerMiss,
        Word.CooperationClientFailed,

        Word.SNMPDataAbnormal,
        Word.SNMPDataOutOfRange,

        // Schedule
        Word.FunctionTestBySchedule,
        Word.ShutdownBySchedule,
        Word.FunctionTestByScheduleUnsupported,
        Word.FunctionTestByScheduleFailed
    ];

    /// <summary>
    /// Builds and sends one plain-text mail for each receiver whose selection matches the event,
    /// opening a separate SMTP connection per mail. It runs synchronously, so the caller waits for
    /// every connect, login and send. SMTPDatas must be set before the first call. Given a
    /// receiver, only that receiver is mailed, with the csv part attached (the daily mail).
    /// </summary>
    public static void SendMailByEvent(EventLogger el, SMTPDataInfo receiver = null, MimePart csv = null)
    {
        foreach (SMTPData data in SMTPDatas)
        {
            foreach (SMTPDataInfo info in data.SMTPDataInfos)
            {
                // With an explicit receiver every info sharing its ReceiverId, under every SMTP
                // server, is mailed, and the filtering block below is skipped; without one, isSend
                // can only become true inside that block.
                bool isSend = info.ReceiverId == receiver?.ReceiverId;
                // Status receivers never get event mail. They get only the daily mail that the
                // timers set in SendMailByStatusInitial hand over with their receiver.
                if (receiver == null && info.Type == ReceiverType.Event)
                {
                    // Individual selection matches the event number against the receiver's own
                    // lists, choosing the list by the log's category.
                    if (info.EventSelection == EventSelection.Individual)
                    {
                        // Category holds the localization key, so it is compared with the key
                        // strings; an event from an extended battery module is checked only
                        // against that module's list, so a number listed only under UPSEvents does
                        // not send it.
                        if (el.Category == LocalizationDefine[Word.ExtendedBattery1])
                        {
                            if (info.EBM1Events.Contains(el.EventNum))
                                isSend = true;
                        }
                        else if (el.Category == LocalizationDefine[Word.ExtendedBattery2])
                        {
                            if (info.EBM2Events.Contains(el.EventNum))
                                isSend = true;
                        }
                        else if (el.Category == LocalizationDefine[Word.ExtendedBattery3])
                        {
                            if (info.EBM3Events.Contains(el.EventNum))
                                isSend = true;
                        }
                        else if (info.UPSEvents.Contains(el.EventNum) ||
                                 info.BatteryEvents.Contains(el.EventNum) ||
                                 info.LocalEvents.Contains(el.EventNum) ||
                                 info.ScheduleEvents.Contains(el.EventNum) ||
                                 info.CooperationShutdownEvents.Contains(el.EventNum))
                            isSend = true;
                    }
                    else
                    {
                        // All selection requires the event to be in validEvents, then applies the
                        // receiver's level as a minimum severity; a receiver with any other
                        // selection value gets nothing.
                        if (validEvents.Contains(el.EventNum) && info.EventSelection == EventSelection.All)
                        {
                            if (info.Level == Word.Information)
                            {
                                isSend = true;
                            }
                            else if (info.Level == Word.Warning)
                            {
                                // Warning threshold example: a Warning or Error event is sent, an
                                // Information event such as PowerRecovery is not.
                                if (el.Level == Word.Warning || el.Level == Word.Error)
                                {
                                    isSend = true;
                                }
                            }
                            else if (info.Level == Word.Error)
                            {
                                // Error threshold passes only Error events.
                                if (el.Level == Word.Error)
                                {
                                    isSend = true;
                                }
                            }
                        }
                    }
                }

                if (isSend)
                {
                    // A fresh message per receiver, sent from the server's login user with the
                    // server's configured title as subject.
                    MimeMessage message = new();
                    message.From.Add(MailboxAddress.Parse(data.User));
                    message.To.Add(MailboxAddress.Parse(info.ReceiverMailAddress));
                    message.Subject = data.Title;
                    // General date/time format of the current culture, as the first line of the
                    // body.
                    string bodyString = el.DateTime.ToString("G");
                    // Each body line is a localized label, a localized separator, then the
                    // localized value; the level word itself is looked up through its key.
                    bodyString += Environment.NewLine + (string)CommonDefine.Localizer[LocalizationDefine[Word.Level]] +
                                  (string)CommonDefine.Localizer[LocalizationDefine[Word.Space]] +
                                  (string)CommonDefine.Localizer[LocalizationDefine[el.Level]];
                    // The category line is left out when empty; the daily CSV mail sets it to the
                    // UPS data log key, so it appears there.
                    if (!string.IsNullOrEmpty(el.Category))
                    {
                        bodyString += Environment.NewLine +
                                      (string)CommonDefine.Localizer[LocalizationDefine[Word.Category]] +
                                      (string)CommonDefine.Localizer[LocalizationDefine[Word.Space]] +
                                      (string)CommonDefine.Localizer[el.Category];
                    }

                    // Data is appended after a colon only when a detail message exists, so Data
                    // alone never reaches the body; the daily mail has no message, so its body is
                    // just date, level and category.
                    if (!string.IsNullOrEmpty(el.EventMessage))
                    {
                        bodyString += Environment.NewLine +
                                      (string)CommonDefine.Localizer[LocalizationDefine[Word.Detail]] +
                                      (string)CommonDefine.Localizer[LocalizationDefine[Word.Space]] +
                                      (string)CommonDefine.Localizer[el.EventMessage];
                        if (!string.IsNullOrEmpty(el.Data))
                            bodyString += (string)CommonDefine.Localizer[LocalizationDefine[Word.Colon]] +
                                          (string)CommonDefine.Localizer[LocalizationDefine[Word.Space]] +
                                          el.Data;
                    }

                    message.Body = new TextPart(MimeKit.Text.TextFormat.Plain)
                    {
                        Text = bodyString
                    };
                    // With an attachment the text part becomes the first child of a
                    // multipart/mixed body and the CSV the second.
                    if (csv != null)
                        message.Body = new Multipart("mixed") { message.Body, csv };

                    try
                    {
                        using SmtpClient client = new();
                        // Timeout is configured in seconds; MailKit expects milliseconds, so 30
                        // becomes 30000.
                        client.Timeout = data.Timeout * 1000;
                        client.Connect(data.ServerAddress, data.Port, data.EncrytMethod);
                        client.Authenticate(data.User, data.Password);
                        client.Send(message);
                        EventLogger logger = new()
                        {
                            DateTime = DateTime.Now,
                            Category = LocalizationDefine[Word.SMTPSetting],
                            Data = data.User,
                            EventMessage = LocalizationDefine[Word.MailSent],
                            EventNum = Word.MailSent,
                            Level = Word.Information
                        };
                        // Success is logged right after Send, before Disconnect; an exception from
                        // Disconnect would still reach the catch and add a SendNG entry after the
                        // MailSent one.
                        Logger.Logger.LoggingEvent(logger);
                        client.Disconnect(true);
                    }
                    catch (Exception ex)
                    {
                        // Only the inner exception is checked for invalid credentials; any other
                        // failure, wrapped or not, is logged as SendNG.
                        if (ex.InnerException is SmtpCommandException exception &&
                            exception.StatusCode == SmtpStatusCode.AuthenticationInvalidCredentials)
                        {
                            // Invalid credentials are logged without the user name in Data, unlike
                            // the other two outcomes.
                            EventLogger emailLogger = new()
                            {
                                DateTime = DateTime.Now,
                                Category = LocalizationDefine[Word.SMTPSetting],
                                EventMessage = LocalizationDefine[Word.MailServerAuthFail],
                                EventNum = Word.MailServerAuthFail,
                                Level = Word.Error
                            };
                            Logger.Logger.LoggingEvent(emailLogger);
                            // The break leaves only the receiver loop of this SMTP server: its
                            // remaining receivers are skipped, since they would use the same
                            // rejected login, while later servers are still tried.
                            break;
                        }
                        else
                        {
                            // Any other failure is logged and the loop moves on to the next
                            // receiver, so one bad address does not stop the rest.
                            EventLogger logger = new()
                            {
                                DateTime = DateTime.Now,
                                Category = LocalizationDefine[Word.SMTPSetting],
                                Data = data.User,
                                EventMessage = LocalizationDefine[Word.SendNG],
                                EventNum = Word.SendNG,
                                Level = Word.Error
                            };
                            Logger.Logger.LoggingEvent(logger);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timers armed by the last SendMailByStatusInitial call, kept so the next call can stop them.
    /// </summary>
    private static readonly List<Timer> statusTimers = [];

    /// <summary>
    /// Arms one daily timer per Status receiver, after stopping those of the previous call, so it
    /// is called again whenever SMTPDatas is reloaded.
    /// </summary>
    public static void SendMailByStatusInitial()
    {
        // Disposing the old timers first keeps a reload from leaving duplicate daily mails
        // running.
        statusTimers.ForEach(t => t.Dispose());
        statusTimers.Clear();
        foreach (SMTPData data in SMTPDatas)
        {
            foreach (SMTPDataInfo info in data.SMTPDataInfos)
            {
                if (info.Type == ReceiverType.Status)
                {
                    // Both times are taken as milliseconds since midnight; a full day is
                    // 86,400,000, which fits in an int.
                    int spanFromTime = (int)info.SendMailTime.ToTimeSpan().TotalMilliseconds;
                    int nowSpan = (int)TimeOnly.FromDateTime(DateTime.Now).ToTimeSpan().TotalMilliseconds;
                    int timeSpan;
                    int dayToMSeconds = 24 * 60 * 60 * 1000;
                    // Delay until the next occurrence of the send time: for 08:00 (28,800,000) at
                    // 20:00 (72,000,000) it is 86,400,000 − 72,000,000 + 28,800,000 = 43,200,000,
                    // twelve hours; for 21:00 at 20:00 it is one hour.
                    if (spanFromTime >= nowSpan)
                        timeSpan = spanFromTime - nowSpan;
                    else
                        timeSpan = dayToMSeconds - nowSpan + spanFromTime;

                    // The interval is the delay to the first send. The first tick sets it to 24
                    // hours, so every later tick comes at the same time of day.
                    Timer statMailTimer = new(timeSpan);
                    // The handler captures this info and this timer, so each timer keeps mailing
                    // its own receiver; it runs on a thread-pool thread, not on the caller's.
                    statMailTimer.Elapsed += (source, e) => { statMailTimer.Interval = dayToMSeconds; MakeCsvSend(info); };
                    // AutoReset keeps the timer firing after each tick instead of only once.
                    statMailTimer.AutoReset = true;
                    statMailTimer.Enabled = true;
                    // Tracked here so the next reload can dispose it.
                    statusTimers.Add(statMailTimer);
                }
            }
        }
    }

    /// <summary>
    /// Mails the receiver the UPS data log of the last 24 hours, newest first, as the CSV that the
    /// UPS data export writes for a day.
    /// </summary>
    private static void MakeCsvSend(SMTPDataInfo info)
    {
        // Taken once, so the query cutoff, the event time and the file name all use the same
        // moment.
        DateTime now = DateTime.Now;
        List<DataLogger> records;
        // DbLock serializes this read with any other code that takes the same lock around the data
        // log context.
        lock (EUPSDataLogContext.DbLock)
        {
            using (EUPSDataLogContext dataLogContext = new EUPSDataLogContext())
            {
                // Strictly newer than 24 hours before now, sorted newest first and materialized
                // before the context is disposed.
                records = dataLogContext.UPSDataLogs.Where(d => d.DateTime > now.AddDays(-1)).OrderByDescending(d => d.DateTime).ToList();
            }
        }
        // The memory stream outlives both writers; it becomes the attachment content that is read
        // when the message is sent.
        MemoryStream stream = new();
        // leaveOpen lets disposing the StreamWriter flush the text into the stream without closing
        // it.
        using (var writer = new StreamWriter(stream, Encoding.UTF8, leaveOpen: true))
        {
            // CurrentUICulture sets the delimiter and number/date formatting; Escape makes
            // CsvHelper neutralize fields that start with formula characters, so a spreadsheet
            // does not evaluate them.
            using (var csv = new CsvWriter(writer, new CsvConfiguration(CultureInfo.CurrentUICulture) { InjectionOptions = InjectionOptions.Escape }, false))
            {
                // The class map, built with the localizer, decides which DataLogger columns are
                // written and how they are headed.
                csv.Context.RegisterClassMap(new DataLoggerMap(CommonDefine.Localizer));
                csv.WriteRecords(records);
            }
        }
        // Rewound so the attachment content is read from the first byte rather than from the end
        // of what was written.
        stream.Position = 0;
        // Only date, category and level are set, which gives the short three-line body described
        // in SendMailByEvent.
        EventLogger el = new()
        {
            DateTime = now,
            Category = LocalizationDefine[Word.UPSDataLog],
            Level = Word.Information
        };
        // Passing info makes SendMailByEvent skip event filtering and mail just this receiver,
        // with the CSV attached as a Base64 file named after the day of the send.
        SendMailByEvent(el, info, new MimePart("text", "csv")
        {
            Content = new MimeContent(stream),
            ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
            ContentTransferEncoding = ContentEncoding.Base64,
            FileName = "UPSDataLog" + now.ToString("yyyy-MM-dd") + ".csv"
        });
    }
}
