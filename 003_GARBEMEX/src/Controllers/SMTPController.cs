/*
 * Manages the stored SMTP mail settings and their receivers through MvcGARBEMEXContext, and sends
 * test mails with MailKit. The creating, deleting and saving actions each take the static
 * MvcGARBEMEXContext.DbLock, write to the database, then reload SMTPManager.SMTPDatas with
 * receivers included and call SMTPManager.SendMailByStatusInitial, so the cached settings follow
 * every committed change. SaveSMTPData compares the posted settings field by field with the stored
 * row and copies only what differs. It also collects a history entry for each difference and
 * writes those entries through Logger.LoggingHistory, but only after SaveChanges succeeds.
 * makeEventSelectionsLog and convertEventToWord turn a receiver's chosen events into localized
 * text for those history entries. Every action answers with a CommonWebResult as JSON, where
 * result 0 means success and -1 means error, or with a view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using GARBEMEX.Service;
using GARBEMEX.Models;
using Microsoft.Extensions.Localization;
using CsvHelper;
using Microsoft.AspNetCore.Authorization;
using GARBEMEX.Service.Logger;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System.Runtime.CompilerServices;
using MimeKit;
using MailKit.Net.Smtp;
using System.Threading;
using MailKit.Security;
using Microsoft.AspNetCore.Http;
using System.ComponentModel;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Only the three injected dependencies are held per instance, and a new controller is created
    /// for each request. Shared state across requests lives in the static DbLock and the static
    /// SMTPManager cache that the write actions replace.
    /// </summary>
    public class SMTPController : Controller
    {
        /// <summary>
        /// Database context used for every read and write of SMTPDatas and their SMTPDataInfos;
        /// writes here happen only while MvcGARBEMEXContext.DbLock is held.
        /// </summary>
        private readonly MvcGARBEMEXContext _context;
        /// <summary>
        /// Localizer typed on UpsControlController; the MakeSentenceFor helpers below are given
        /// that same type argument, so all messages resolve against one resource set.
        /// </summary>
        private readonly IStringLocalizer<UpsControlController> _localizer;
        /// <summary>
        /// Gives access to the current HTTP context; PrivilegeController.GetLogin reads the
        /// logged-in user name from it for ViewData and for the UserName of history entries.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;

        /// <summary>
        /// The dependencies arrive by constructor injection and are stored unchanged.
        /// </summary>
        public SMTPController(MvcGARBEMEXContext context,
            IStringLocalizer<UpsControlController> localizer,
            IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        /// <summary>
        /// Renders the settings page; the login name is put into ViewData under the key "login" for
        /// the view.
        /// </summary>
        [Authorize]
        public IActionResult Index()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View();
        }


        /// <summary>
        /// Returns the partial view for one blank receiver row. ReceiverId 0 is what SaveSMTPData
        /// later treats as a new receiver to insert, so a row built here is never matched against
        /// stored receivers. The new TimeOnly() is 00:00:00, the receiver starts as an Event type
        /// with Information level, and EventSelection is Level.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult _NewReceiver()
        {
            return PartialView(new SMTPDataInfo()
            {
                ReceiverId = 0,
                ReceiverMailAddress = string.Empty,
                ReceiverComment = string.Empty,
                Type = ReceiverType.Event,
                SendMailTime = new TimeOnly(),
                Level = Word.Information,
                EventSelection = EventSelection.Level
            });
        }

        /// <summary>
        /// Sends one test mail per posted receiver using the posted, possibly unsaved, server
        /// settings, so settings can be tried before SaveSMTPData stores them.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult _SendTestMail(SMTPData data)
        {
            // The result starts as success and is changed only by the catch block, so when every
            // send succeeds the reply keeps the SendOK message.
            CommonWebResult result = new CommonWebResult();
            result.result = 0;
            result.type = _localizer[LocalizationDefine[Word.Information]];
            result.message = _localizer[LocalizationDefine[Word.SendOK]];

            // With no receiver posted, nothing is sent, and that is answered as a failed send.
            if (data.SMTPDataInfos == null)
            {
                result.result = -1;
                result.type = _localizer[LocalizationDefine[Word.Error]];
                result.message = _localizer[LocalizationDefine[Word.SendNG]];
                return Json(result);
            }
            // Each receiver gets its own message and its own SMTP connection, so one failing
            // receiver does not stop the others, except for the credential failure handled below.
            foreach (SMTPDataInfo item in data.SMTPDataInfos)
            {
                try
                {
                    MimeMessage mail = new MimeMessage();
                    // MailboxAddress.Parse throws on a malformed address. These lines are inside
                    // the try block, so a bad sender or receiver address is reported per receiver
                    // like a failed send.
                    mail.From.Add(MailboxAddress.Parse(data.User));
                    mail.To.Add(MailboxAddress.Parse(item.ReceiverMailAddress));
                    mail.Subject = data.Title;
                    // The body is the current local time in general "G" format, then a newline,
                    // then the localized test sentence; Title is the subject and User is the
                    // sender address.
                    string strMailBody = DateTime.Now.ToString("G") + Environment.NewLine + _localizer[LocalizationDefine[Word.SendTestMail]];
                    mail.Body = new TextPart(MimeKit.Text.TextFormat.Plain)
                    {
                        Text = strMailBody
                    };

                    // The using block disposes the client even when Connect, Authenticate or Send
                    // throws; the exception then reaches the catch block below.
                    using (SmtpClient smtp = new SmtpClient())
                    {
                        // MailKit's Timeout is in milliseconds, so each network operation may wait
                        // up to 30 seconds; with many receivers the whole request can take a
                        // multiple of that.
                        smtp.Timeout = 30000;
                        // Connect, Authenticate, Send and Disconnect must run in this order;
                        // EncrytMethod chooses plain, STARTTLS or TLS on connect, and
                        // Disconnect(true) sends QUIT before closing.
                        smtp.Connect(data.ServerAddress, data.Port, data.EncrytMethod);
                        smtp.Authenticate(data.User, data.Password);
                        smtp.Send(mail);
                        smtp.Disconnect(true);
                    }
                }
                catch (Exception e)
                {
                    // Only the inner exception is inspected here, so an SmtpCommandException
                    // thrown directly, without being wrapped, falls through to the generic failure
                    // path.
                    if (e.InnerException is SmtpCommandException)
                    {
                        SmtpCommandException mySmtpCommandException = (SmtpCommandException)e.InnerException;
                        // Invalid credentials affect every receiver equally, so the message is
                        // replaced with MailServerAuthFail and break ends the loop. The break also
                        // skips the address suffix below, so this message carries no receiver
                        // address.
                        if (mySmtpCommandException.StatusCode == SmtpStatusCode.AuthenticationInvalidCredentials)
                        {
                            result.result = -1;
                            result.type = _localizer[LocalizationDefine[Word.Error]];
                            result.message = _localizer[LocalizationDefine[Word.MailServerAuthFail]];
                            break;
                        }
                    }
                    // Only the first failure sets the error type and the SendNG header; later
                    // failures only append. With failing receivers a and b, the message becomes
                    // SendNG, then "<br>" and a in brackets, then "<br>" and b in brackets.
                    if (result.result == 0)
                    {
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.SendNG]];
                    }
                    // Each failed receiver's address is appended inside localized square brackets
                    // after an HTML line break, so the client is expected to render the message as
                    // HTML.
                    result.message += "<br>";
                    result.message += _localizer[LocalizationDefine[Word.SquareBracketsLeft]] + item.ReceiverMailAddress + _localizer[LocalizationDefine[Word.SquareBracketsRight]];
                }
            }

            return Json(result);
        }


        /// <summary>
        /// The id parameter is not used; the partial view is rendered with no model.
        /// </summary>
        [Authorize]
        public IActionResult _CreateView(int id)
        {
            return PartialView();
        }

        [HttpPost]
        [Authorize]
        public IActionResult DeleteSMTPList(int id)
        {
            // The static lock serializes this delete with the create and save actions, so the
            // database write and the cache reload happen as one step that other requests cannot
            // interleave.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // Single throws InvalidOperationException when no row has this id, for example
                    // when the row was already deleted. The general catch below then reports it as
                    // a database error. Including the receivers makes them tracked together with
                    // the row being removed.
                    SMTPData umc = _context.SMTPDatas.Include(s => s.SMTPDataInfos).Single(s => s.Id == id);
                    _context.SMTPDatas.Remove(umc);
                    _context.SaveChanges();
                    // As after CreateSMTPData, mails go out with the remaining settings.
                    SMTPManager.SMTPDatas = _context.SMTPDatas.Include(s => s.SMTPDataInfos).ToList();
                    SMTPManager.SendMailByStatusInitial();
                }
                catch (Exception e)
                {
                    // Any failure, whether a missing row, SaveChanges or the cache reload, is
                    // printed to the console and answered with DatabaseError; the success reply
                    // below is reached only when the whole try block ran.
                    Console.WriteLine(e.Message);
                    return Json(new CommonWebResult
                    {
                        result = -1,
                        type = _localizer[LocalizationDefine[Word.Error]],
                        message = _localizer[LocalizationDefine[Word.DatabaseError]]
                    });
                }
            }
            // The success reply is built after the lock is released, since it only formats
            // localized text for the Delete action.
            CommonWebResult result = new CommonWebResult()
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsControlController>(Word.Delete, string.Empty, _localizer)
            };
            return Json(result);
        }

        /// <summary>
        /// 新規の場合、新規のSMTPDataを作成する
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult CreateSMTPData([FromBody] SMTPData data)
        {
            // The body is read as JSON because of [FromBody], unlike SaveSMTPData, which binds
            // from the form. Add and SaveChanges run under the same lock as the other writes.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // The posted object graph, including any receivers, is inserted as-is.
                    // Failures are written to the console and returned as an error.
                    _context.Add(data);
                    _context.SaveChanges();
                    // As after SaveSMTPData, mails go out with the new settings.
                    SMTPManager.SMTPDatas = _context.SMTPDatas.Include(s => s.SMTPDataInfos).ToList();
                    SMTPManager.SendMailByStatusInitial();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return Json(new CommonWebResult
                    {
                        result = -1,
                        type = _localizer[LocalizationDefine[Word.Error]],
                        message = _localizer[LocalizationDefine[Word.DatabaseError]]
                    });
                }
            }
            var result = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsControlController>(Word.SMTPSetting, string.Empty, _localizer)
            };
            return Json(result);
        }

        /// <summary>
        /// Builds one history entry that summarizes a receiver's individually selected events. Each
        /// UPS, battery and EBM1 to EBM3 event is converted to its display Word and localized, and
        /// a single label is added each for cooperation shutdown and for schedule when those lists
        /// are non-empty. The pieces are joined with the localized Split text. The entry is
        /// appended to the caller's list; the ref keyword is not needed for that, since the list
        /// object itself is modified.
        /// </summary>
        private void makeEventSelectionsLog(SMTPDataInfo item, ref List<HistoryData> sendToDatas)
        {
            string str = string.Empty;
            // Each list is read with Count, so every event list on item is expected to be non-null
            // here.
            if (item.UPSEvents.Count > 0)
            {
                foreach (Word eve in item.UPSEvents)
                {
                    try
                    {
                        Word both = this.convertEventToWord(eve);
                        // convertEventToWord throws ArgumentException for events that must not be
                        // shown, and the empty catch drops just that event while the loop
                        // continues with the next one.
                        str += LocalizationDefine[both] + LocalizationDefine[Word.Split];
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            if (item.BatteryEvents.Count > 0)
            {
                foreach (Word eve in item.BatteryEvents)
                {
                    try
                    {
                        Word both = this.convertEventToWord(eve);
                        str += LocalizationDefine[both] + LocalizationDefine[Word.Split];
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            if (item.EBM1Events.Count > 0)
            {
                foreach (Word eve in item.EBM1Events)
                {
                    try
                    {
                        // The EBM lists pass true so that a battery replacement warning in an EBM
                        // list is shown with its EBM wording.
                        Word both = this.convertEventToWord(eve, true);
                        str += LocalizationDefine[both] + LocalizationDefine[Word.Split];
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            if (item.EBM2Events.Count > 0)
            {
                foreach (Word eve in item.EBM2Events)
                {
                    try
                    {
                        Word both = this.convertEventToWord(eve, true);
                        str += LocalizationDefine[both] + LocalizationDefine[Word.Split];
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            if (item.EBM3Events.Count > 0)
            {
                foreach (Word eve in item.EBM3Events)
                {
                    try
                    {
                        Word both = this.convertEventToWord(eve, true);
                        str += LocalizationDefine[both] + LocalizationDefine[Word.Split];
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            // For cooperation shutdown and schedule, the single events are not listed; one
            // category label is added however many entries the list has.
            if (item.CooperationShutdownEvents.Count > 0)
            {
                str += LocalizationDefine[Word.CooperationShutdown] + LocalizationDefine[Word.Split];
            }
            if (item.ScheduleEvents.Count > 0)
            {
                str += LocalizationDefine[Word.Schedule] + LocalizationDefine[Word.Split];
            }
            if (!string.IsNullOrEmpty(str))
            {
                // Every piece ends with the separator, so cutting at its last occurrence removes
                // only the trailing one. With events X and Y, str holds X, separator, Y,
                // separator, and becomes X, separator, Y.
                int index = str.LastIndexOf(LocalizationDefine[Word.Split]);
                str = str.Remove(index);
                // IsArray is set only on this branch, where After holds a separator-joined list;
                // the empty case below stores the single localized None word.
                sendToDatas.Add(new HistoryData()
                {
                    DataName = LocalizationDefine[Word.SMTPIndividual],
                    After = str,
                    IsDataWord = true,
                    IsArray = true
                });
            }
            else
            {
                sendToDatas.Add(new HistoryData()
                {
                    DataName = LocalizationDefine[Word.SMTPIndividual],
                    After = LocalizationDefine[Word.None],
                    IsDataWord = true
                });
            }
        }

        /// <summary>
        /// Applies posted settings to the stored row with the same Id and writes history for what
        /// changed. It reports a NotNewest error when the row, or a posted existing receiver, is no
        /// longer in the database. Only fields that differ are copied onto the tracked entity, so
        /// SaveChanges updates just those columns. If nothing differs, no SaveChanges runs and the
        /// reply says nothing has changed.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveSMTPData(SMTPData data)
        {
            var result = new CommonWebResult();
            SMTPData smtpData;
            // sendGeneralDatas holds one entry per changed server-level field, and they are
            // written together as one EmailSetting history record.
            List<HistoryData> sendGeneralDatas = new List<HistoryData>();

            // sendEachDatas gets exactly one slot per posted receiver, in posted order, with null
            // when nothing changed. The slot index later chooses the history label, so slots must
            // never be skipped.
            List<List<HistoryData>> sendEachDatas = new List<List<HistoryData>>();

            // The two flags decide separately whether anything is saved at all and which history
            // records are written.
            bool isGeneralChanged = false;
            bool isEachChanged = false;

            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // Single throws InvalidOperationException when the row is gone, for example
                    // after a delete from another page. That is answered as NotNewest, telling the
                    // user the shown data is outdated.
                    smtpData = _context.SMTPDatas.Include(s => s.SMTPDataInfos).Single(s => s.Id == data.Id);
                }
                catch (InvalidOperationException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = CommonDefine.MakeSentenceFor_NotNewest<UpsControlController>(_localizer);
                    return Json(result);
                }
                // Each general field follows the same pattern: on a difference it records a
                // history entry with Before and After values, copies the posted value onto the
                // tracked row, and sets isGeneralChanged.
                if (smtpData.User != data.User)
                {
                    isGeneralChanged = true;
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.User],
                        Before = smtpData.User,
                        After = data.User,
                        IsDataWord = false
                    });
                    smtpData.User = data.User;
                }
                // The change is still detected and saved, but both Before and After are written as
                // six asterisks, so neither password text reaches the history.
                if (smtpData.Password != data.Password)
                {
                    isGeneralChanged = true;
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.Password],
                        Before = "******",
                        After = "******",
                        IsDataWord = false
                    });
                    smtpData.Password = data.Password;
                }
                if (smtpData.ServerAddress != data.ServerAddress)
                {
                    isGeneralChanged = true;
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.ServerAddress],
                        Before = smtpData.ServerAddress,
                        After = data.ServerAddress,
                        IsDataWord = false
                    });
                    smtpData.ServerAddress = data.ServerAddress;
                }
                if (smtpData.Port != data.Port)
                {
                    isGeneralChanged = true;
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.Port],
                        Before = smtpData.Port.ToString(),
                        After = data.Port.ToString(),
                        IsDataWord = false
                    });
                    smtpData.Port = data.Port;
                }
                // Encryption values are turned into localized names for the history entry.
                // STARTTLS, TLS for SslOnConnect, and None are named; any other
                // SecureSocketOptions value, such as Auto, leaves the text empty.
                if (smtpData.EncrytMethod != data.EncrytMethod)
                {
                    isGeneralChanged = true;
                    string bef = string.Empty;
                    if (smtpData.EncrytMethod == SecureSocketOptions.StartTls)
                    {
                        bef = LocalizationDefine[Word.STARTTLS];
                    }
                    if (smtpData.EncrytMethod == SecureSocketOptions.SslOnConnect)
                    {
                        bef = LocalizationDefine[Word.TLS];
                    }
                    if (smtpData.EncrytMethod == SecureSocketOptions.None)
                    {
                        bef = LocalizationDefine[Word.None];
                    }

                    // The same mapping is applied to the posted value; the two mappings are
                    // separate, so each side can be empty on its own.
                    string aft = string.Empty;
                    if (data.EncrytMethod == SecureSocketOptions.StartTls)
                    {
                        aft = LocalizationDefine[Word.STARTTLS];
                    }
                    if (data.EncrytMethod == SecureSocketOptions.SslOnConnect)
                    {
                        aft = LocalizationDefine[Word.TLS];
                    }
                    if (data.EncrytMethod == SecureSocketOptions.None)
                    {
                        aft = LocalizationDefine[Word.None];
                    }
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.EncryptionMethod],
                        Before = bef,
                        After = aft,
                        IsDataWord = true
                    });
                    smtpData.EncrytMethod = data.EncrytMethod;
                }
                if (smtpData.Title != data.Title)
                {
                    isGeneralChanged = true;
                    sendGeneralDatas.Add(new HistoryData()
                    {
                        DataName = LocalizationDefine[Word.Title],
                        Before = smtpData.Title,
                        After = data.Title,
                        IsDataWord = false
                    });
                    smtpData.Title = data.Title;
                }

                // deleteList starts as a copy of every stored receiver, and each posted receiver
                // that matches a stored one is removed from it. Whatever remains after the loop
                // was not posted and is deleted below, so a null SMTPDataInfos deletes all stored
                // receivers.
                List<SMTPDataInfo> deleteList = new List<SMTPDataInfo>(smtpData.SMTPDataInfos);
                if (data.SMTPDataInfos != null)
                {
                    foreach (SMTPDataInfo item in data.SMTPDataInfos)
                    {
                        // A null comment is set to the empty string before comparing, so a stored
                        // empty comment and a posted null one do not count as a change.
                        if (string.IsNullOrEmpty(item.ReceiverComment))
                        {
                            item.ReceiverComment = string.Empty;
                        }

                        // ReceiverId 0 marks a row created by _NewReceiver, which is inserted
                        // instead of being matched against stored receivers.
                        if (item.ReceiverId == 0)
                        {
                            // Add only starts tracking the receiver as new; it is written by the
                            // SaveChanges further down, together with the other changes of this
                            // request.
                            this._context.Add<SMTPDataInfo>(item);
                            List<HistoryData> sendIndividualDatas = new List<HistoryData>();
                            sendIndividualDatas.Add(new HistoryData()
                            {
                                DataName = LocalizationDefine[Word.MailAccount],
                                After = item.ReceiverMailAddress,
                                IsDataWord = false
                            });
                            sendIndividualDatas.Add(new HistoryData()
                            {
                                DataName = LocalizationDefine[Word.Comments],
                                After = item.ReceiverComment,
                                IsDataWord = false
                            });

                            // A new receiver's history holds its address and comment, then either
                            // the list of individually chosen events or, for level selection, the
                            // chosen level.
                            if (item.EventSelection == EventSelection.Individual)
                            {
                                this.makeEventSelectionsLog(item, ref sendIndividualDatas);
                            }
                            else
                            {
                                sendIndividualDatas.Add(new HistoryData()
                                {
                                    DataName = LocalizationDefine[Word.SMTPCategory],
                                    After = LocalizationDefine[item.Level],
                                    IsDataWord = true
                                });
                            }
                            // A new receiver always fills its slot and always counts as a change.
                            sendEachDatas.Add(sendIndividualDatas);

                            isEachChanged = true;
                        }
                        else
                        {
                            SMTPDataInfo item2;
                            // The posted receiver is looked up by ReceiverId among the stored
                            // receivers of this settings row only, so an id belonging to another
                            // row is not found here.
                            if ((item2 = smtpData.SMTPDataInfos.Where((SMTPDataInfo e) => e.ReceiverId == item.ReceiverId).FirstOrDefault<SMTPDataInfo>()) != null)
                            {
                                // Taking the matched receiver out of deleteList is what keeps it
                                // from being deleted after the loop.
                                deleteList.Remove(item2);
                                List<HistoryData> sendIndividualDatas = new List<HistoryData>();
                                // Address, comment, type, send time and level are each compared
                                // and copied separately, each with its own history entry.
                                if (item2.ReceiverMailAddress != item.ReceiverMailAddress)
                                {
                                    isEachChanged = true;
                                    sendIndividualDatas.Add(new HistoryData()
                                    {
                                        DataName = LocalizationDefine[Word.MailAccount],
                                        Before = item2.ReceiverMailAddress,
                                        After = item.ReceiverMailAddress,
                                        IsDataWord = false
                                    });
                                    item2.ReceiverMailAddress = item.ReceiverMailAddress;
                                }
                                if (item2.ReceiverComment != item.ReceiverComment)
                                {
                                    isEachChanged = true;
                                    sendIndividualDatas.Add(new HistoryData()
                                    {
                                        DataName = LocalizationDefine[Word.Comments],
                                        Before = item2.ReceiverComment,
                                        After = item.ReceiverComment,
                                        IsDataWord = false
                                    });
                                    item2.ReceiverComment = item.ReceiverComment;
                                }
                                // Changes to Type, send time and Level are saved and logged
                                // like the address and comment.
                                if (item2.Type != item.Type)
                                {
                                    isEachChanged = true;
                                    sendIndividualDatas.Add(new HistoryData()
                                    {
                                        DataName = LocalizationDefine[Word.MailType],
                                        Before = LocalizationDefine[item2.Type == ReceiverType.Status ? Word.Status : Word.Event],
                                        After = LocalizationDefine[item.Type == ReceiverType.Status ? Word.Status : Word.Event],
                                        IsDataWord = true
                                    });
                                    item2.Type = item.Type;
                                }
                                if (item2.SendMailTime != item.SendMailTime)
                                {
                                    isEachChanged = true;
                                    sendIndividualDatas.Add(new HistoryData()
                                    {
                                        DataName = LocalizationDefine[Word.SendMailTime],
                                        Before = item2.SendMailTime.ToString("HH:mm:ss"),
                                        After = item.SendMailTime.ToString("HH:mm:ss"),
                                        IsDataWord = false
                                    });
                                    item2.SendMailTime = item.SendMailTime;
                                }
                                if (item2.Level != item.Level)
                                {
                                    isEachChanged = true;
                                    sendIndividualDatas.Add(new HistoryData()
                                    {
                                        DataName = LocalizationDefine[Word.SMTPCategory],
                                        Before = LocalizationDefine[item2.Level],
                                        After = LocalizationDefine[item.Level],
                                        IsDataWord = true
                                    });
                                    item2.Level = item.Level;
                                }

                                // Changes to the event choice are not logged field by field.
                                // Instead, any change to the selection mode or to any event list
                                // adds one summary of the new choice below.
                                bool isEventChanged = false;
                                if (item2.EventSelection != item.EventSelection)
                                {
                                    isEventChanged = true;
                                    item2.EventSelection = item.EventSelection;
                                }
                                // Each event list is compared as a set. When counts differ, it has
                                // changed; otherwise every stored entry must appear in the posted
                                // list. Stored [A, B] against posted [B, A] is the same count with
                                // both contained, so no change is recorded.
                                if (item2.UPSEvents.Count != item.UPSEvents.Count)
                                {
                                    isEventChanged = true;
                                    // The stored receiver takes the posted list object itself
                                    // rather than a copy of its elements.
                                    item2.UPSEvents = item.UPSEvents;
                                }
                                else
                                {
                                    // When a stored entry is missing from the posted list, the
                                    // posted list is copied over and break ends the scan, since
                                    // one difference is enough.
                                    foreach (Word eve in item2.UPSEvents)
                                    {
                                        if (!item.UPSEvents.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.UPSEvents = item.UPSEvents;
                                            break;
                                        }
                                    }
                                }
                                if (item2.BatteryEvents.Count != item.BatteryEvents.Count)
                                {
                                    isEventChanged = true;
                                    item2.BatteryEvents = item.BatteryEvents;
                                }
                                else
                                {
                                    foreach (Word eve in item2.BatteryEvents)
                                    {
                                        if (!item.BatteryEvents.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.BatteryEvents = item.BatteryEvents;
                                            break;
                                        }
                                    }
                                }
                                if (item2.LocalEvents.Count != item.LocalEvents.Count)
                                {
                                    isEventChanged = true;
                                    item2.LocalEvents = item.LocalEvents;
                                }
                                else
                                {
                                    foreach (Word eve in item2.LocalEvents)
                                    {
                                        if (!item.LocalEvents.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.LocalEvents = item.LocalEvents;
                                            break;
                                        }
                                    }
                                }
                                if (item2.EBM1Events.Count != item.EBM1Events.Count)
                                {
                                    isEventChanged = true;
                                    item2.EBM1Events = item.EBM1Events;
                                }
                                else
                                {
                                    foreach (Word eve in item2.EBM1Events)
                                    {
                                        if (!item.EBM1Events.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.EBM1Events = item.EBM1Events;
                                            break;
                                        }
                                    }
                                }
                                if (item2.EBM2Events.Count != item.EBM2Events.Count)
                                {
                                    isEventChanged = true;
                                    item2.EBM2Events = item.EBM2Events;
                                }
                                else
                                {
                                    foreach (Word eve in item2.EBM2Events)
                                    {
                                        if (!item.EBM2Events.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.EBM2Events = item.EBM2Events;
                                            break;
                                        }
                                    }
                                }
                                if (item2.EBM3Events.Count != item.EBM3Events.Count)
                                {
                                    isEventChanged = true;
                                    item2.EBM3Events = item.EBM3Events;
                                }
                                else
                                {
                                    foreach (Word eve in item2.EBM3Events)
                                    {
                                        if (!item.EBM3Events.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.EBM3Events = item.EBM3Events;
                                            break;
                                        }
                                    }
                                }
                                if (item2.CooperationShutdownEvents.Count != item.CooperationShutdownEvents.Count)
                                {
                                    isEventChanged = true;
                                    item2.CooperationShutdownEvents = item.CooperationShutdownEvents;
                                }
                                else
                                {
                                    foreach (Word eve in item2.CooperationShutdownEvents)
                                    {
                                        if (!item.CooperationShutdownEvents.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.CooperationShutdownEvents = item.CooperationShutdownEvents;
                                            break;
                                        }
                                    }
                                }
                                if (item2.ScheduleEvents.Count != item.ScheduleEvents.Count)
                                {
                                    isEventChanged = true;
                                    item2.ScheduleEvents = item.ScheduleEvents;
                                }
                                else
                                {
                                    foreach (Word eve in item2.ScheduleEvents)
                                    {
                                        if (!item.ScheduleEvents.Contains(eve))
                                        {
                                            isEventChanged = true;
                                            item2.ScheduleEvents = item.ScheduleEvents;
                                            break;
                                        }
                                    }
                                }

                                // The summary describes the posted choice after the change: the
                                // level for level selection, or the individual list built by
                                // makeEventSelectionsLog.
                                if (isEventChanged)
                                {
                                    isEachChanged = true;

                                    // The level entry is added whenever the event choice changed,
                                    // even if the level itself is unchanged and was not logged
                                    // above.
                                    if (item.EventSelection == EventSelection.Level)
                                    {
                                        sendIndividualDatas.Add(new HistoryData()
                                        {
                                            DataName = LocalizationDefine[Word.SMTPCategory],
                                            After = LocalizationDefine[item.Level],
                                            IsDataWord = true
                                        });
                                    }
                                    else if (item.EventSelection == EventSelection.Individual)
                                    {
                                        this.makeEventSelectionsLog(item, ref sendIndividualDatas);
                                    }

                                    // The receiver's slot is filled at most once on each path
                                    // below, which keeps each index equal to the receiver's
                                    // position in the posted list.
                                    sendEachDatas.Add(sendIndividualDatas);
                                }
                                else if (sendIndividualDatas.Count > 0)
                                {
                                    // Field changes without any event change still fill the slot
                                    // with the field entries gathered above.
                                    sendEachDatas.Add(sendIndividualDatas);
                                }
                                else
                                {
                                    // A null slot keeps the indexes of later receivers aligned;
                                    // the logging loop skips it.
                                    sendEachDatas.Add(null);
                                }
                            }
                            else
                            {
                                // A posted id with no stored match means the receiver was removed
                                // elsewhere. Nothing is saved on this path, because SaveChanges is
                                // never reached, and NotNewest is returned.
                                result.result = -1;
                                result.type = _localizer[LocalizationDefine[Word.Error]];
                                result.message = CommonDefine.MakeSentenceFor_NotNewest<UpsControlController>(_localizer);
                                return Json(result);
                            }
                        }
                    }
                }

                // Removing a receiver from the navigation collection is what deletes it on
                // SaveChanges. Each deleted receiver's address goes into one Delete entry of the
                // receiver list.
                List<HistoryData> sendDeleteDatas = new List<HistoryData>();
                if (deleteList.Count > 0)
                {
                    foreach (SMTPDataInfo item3 in deleteList)
                    {
                        smtpData.SMTPDataInfos.Remove(item3);
                        sendDeleteDatas.Add(new HistoryData()
                        {
                            DataName = LocalizationDefine[Word.MailAccount],
                            Before = item3.ReceiverMailAddress,
                            IsDataWord = false
                        });
                    }
                    isEachChanged = true;
                }

                // Both flags are already computed, so the non-short-circuit | gives the same
                // result as ||.
                if (isGeneralChanged | isEachChanged)
                {
                    // The success reply is set before saving; the DbUpdateException handler below
                    // overwrites it with an error.
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = CommonDefine.MakeSentenceFor_IsUpdated<UpsControlController>(Word.SMTPSetting, string.Empty, _localizer);
                    try
                    {
                        // After a successful save, the SMTPManager cache is reloaded from the
                        // database so that sending uses the new settings. History is written only
                        // after SaveChanges succeeds. A DbUpdateException skips both and
                        // replaces the success message set above with an error.
                        _context.SaveChanges();
                        SMTPManager.SMTPDatas = _context.SMTPDatas.Include(s => s.SMTPDataInfos).ToList();
                        SMTPManager.SendMailByStatusInitial();

                        // All general field changes go into one history record, with Content set
                        // to the localized EmailSetting text.
                        if (isGeneralChanged)
                        {
                            Logger.LoggingHistory(new HistoryLogger
                            {
                                DateTime = DateTime.Now,
                                Category = Word.SMTPSetting,
                                Content = LocalizationDefine[Word.EmailSetting],
                                IsContentWord = true,
                                Type = Word.Change,
                                Datas = sendGeneralDatas,
                                UserName = PrivilegeController.GetLogin(this._accessor)
                            });
                        }
                        if (isEachChanged)
                        {
                            // The label is the Word whose numeric value is that of NumberOfEmail
                            // plus the receiver's position, so the third posted receiver, at index
                            // 2, is logged under NumberOfEmail + 2.
                            for (int index = 0; index < sendEachDatas.Count; index++)
                            {
                                if (sendEachDatas[index] != null)
                                {
                                    // Null slots, for receivers without changes, write no history
                                    // record.
                                    Logger.LoggingHistory(new HistoryLogger
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Word.SMTPSetting,
                                        Content = LocalizationDefine[Word.NumberOfEmail + index],
                                        IsContentWord = true,
                                        Type = Word.Change,
                                        Datas = sendEachDatas[index],
                                        UserName = PrivilegeController.GetLogin(this._accessor)
                                    });
                                }
                            }
                            // Deletions go into one Delete record for the receiver list, listing
                            // each removed address as a Before value.
                            if (sendDeleteDatas.Count > 0)
                            {
                                Logger.LoggingHistory(new HistoryLogger
                                {
                                    DateTime = DateTime.Now,
                                    Category = Word.SMTPSetting,
                                    Content = LocalizationDefine[Word.ReceiverList],
                                    IsContentWord = true,
                                    Type = Word.Delete,
                                    Datas = sendDeleteDatas,
                                    UserName = PrivilegeController.GetLogin(this._accessor)
                                });
                            }
                        }
                    }
                    catch (DbUpdateException e)
                    {
                        // Only DbUpdateException is handled here; any other exception from saving,
                        // the cache reload or the logging leaves the action unhandled.
                        Console.WriteLine(e.Message);
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // Without any difference, no SaveChanges or cache reload runs, and the user is
                    // told that nothing has changed.
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                }
            }
            return Json(result);
        }

        [HttpPost]
        [Authorize]
        public IActionResult SaveTest()
        {
            // Takes no input and always answers with a JSON null.
            return Json(null);
        }

        /// <summary>
        /// イベント由来の Word を評を生成するときに適した Word に変換する
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        private Word convertEventToWord(Word eve, bool ebm = false)
        {
            // Maps an event Word to the Word used for display, defaulting to the input itself. The
            // listed event values each map to their display counterpart. PowerRecovery, and any
            // unlisted value numerically from 10022 to 10049 inclusive, throws ArgumentException
            // so callers leave it out. Other unlisted values are returned unchanged: 10030 throws,
            // while 10050 comes back as it is.
            Word result = eve;
            switch (eve)
            {
                case Word.BatteryLowEvent:
                    result = Word.BatteryLow;
                    break;
                case Word.UPSFaultDetectEvent:
                    result = Word.UPSFaultDetect;
                    break;
                case Word.BatteryDisconnectEvent:
                    result = Word.BatteryDisconnect;
                    break;
                case Word.OverloadEvent:
                    result = Word.Overload;
                    break;
                case Word.OutputVoltageOverEvent:
                    result = Word.OutputVoltageOver;
                    break;
                case Word.OutputVoltageLowEvent:
                    result = Word.OutputVoltageLow;
                    break;
                case Word.OutputShortAbnormalEvent:
                    result = Word.OutputShortAbnormal;
                    break;
                case Word.DCBusVoltageAbnormalEvent:
                    result = Word.DCBusVoltageAbnormal;
                    break;
                case Word.TransformerAbnormalEvent:
                    result = Word.TransformerAbnormal;
                    break;
                case Word.OverTemperatureEvent:
                    result = Word.OverTemperature;
                    break;
                case Word.FanAbnormalEvent:
                    result = Word.FanAbnormal;
                    break;
                case Word.BatteryFaultEvent:
                    result = Word.BatteryFault;
                    break;
                // This is the only case where the ebm flag matters. The EBM event lists pass true,
                // and the others pass false through the default.
                case Word.BatteryReplaceWarningEvent:
                    result = ebm ? Word.BatteryReplaceWarningEBM : Word.BatteryReplaceWarning;
                    break;
                case Word.BatteryPacketMisconnectionEvent:
                    result = Word.BatteryPacketMisconnection;
                    break;
                case Word.BatteryOverChargeEvent:
                    result = Word.BatteryOverCharge;
                    break;
                case Word.BatteryUnderChargeEvent:
                    result = Word.BatteryUnderCharge;
                    break;
                case Word.BMSOverCurrentEvent:
                    result = Word.BMSOverCurrent;
                    break;
                case Word.BMSInternalErrorEvent:
                    result = Word.BMSInternalError;
                    break;
                case Word.ChargerFailEvent:
                    result = Word.ChargerFail;
                    break;
                case Word.BMSCellOverVoltageEvent:
                    result = Word.BMSCellOverVoltage;
                    break;
                case Word.BMSCellUnderVoltageEvent:
                    result = Word.BMSCellUnderVoltage;
                    break;
                case Word.BMSCommunicationErrorEvent:
                    result = Word.BMSCommunicationError;
                    break;
                case Word.EBMInternalErrorEvent:
                    result = Word.EBMInternalError;
                    break;
                case Word.EBMCellOverTemperatureEvent:
                    result = Word.EBMCellOverTemperature;
                    break;
                case Word.EBMCellUnderTemperatureEvent:
                    result = Word.EBMCellUnderTemperature;
                    break;
                case Word.EBMCellOverVoltageEvent:
                    result = Word.EBMCellOverVoltage;
                    break;
                case Word.EBMCellUnderVoltageEvent:
                    result = Word.EBMCellUnderVoltage;
                    break;
                case Word.EBMOverCurrentEvent:
                    result = Word.EBMOverCurrent;
                    break;
                case Word.EBMHeatSinkOverTemperatureEvent:
                    result = Word.EBMHeatSinkOverTemperature;
                    break;
                // PowerRecovery is never shown; makeEventSelectionsLog catches this exception and
                // moves on to the next event.
                case Word.PowerRecovery:
                    throw new ArgumentException("Do not show.");
                default:
                    // The range check runs only for values without their own case, so a listed
                    // value inside this range would still be mapped.
                    if ((int)eve >= 10022 && (int)eve <= 10049)
                    {
                        throw new ArgumentException("Do not show.");
                    }
                    break;
            }
            return result;
        }
    }
}
