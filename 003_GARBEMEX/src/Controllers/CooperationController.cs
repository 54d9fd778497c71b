/*
 * Serves the cooperation page and the JSON actions that pick, enable, disable, edit and test one
 * of three roles: primary host, secondary client or SNMP client. One CooperationSettings row holds
 * the chosen role, whether it is enabled, and each role's values. State-changing actions refuse
 * work during shutdown, then read and change that row under the static MvcGARBEMEXContext.DbLock.
 * The private Save...Setting helpers record before/after history, switch the role with Enabled
 * cleared, save, and then call SwitchSavedRole so the running role manager follows the saved role.
 * Results go back as a CommonWebResult: 0 for success, -1 for an error, -2 for an SNMP timeout, -3
 * for unsaved edits and -4 for a mode-change question.
 */
using GARBEMEX.Common;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.CooperationShutdown;
using GARBEMEX.Service.Logger;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using static GARBEMEX.Common.Localization;
using ShutdownData = GARBEMEX.Models.ShutdownData;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// 協同頁面相關功能之Controller
    /// </summary>
    public class CooperationController: Controller
    {
        /// <summary>
        /// DB data
        /// </summary>
        private readonly MvcGARBEMEXContext _context;
        /// <summary>
        /// Localizer
        /// </summary>
        private readonly IStringLocalizer<CooperationController> _localizer;
        /// <summary>
        /// HttpContext variable
        /// </summary>
        private readonly IHttpContextAccessor _accessor;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="context">MvcGARBEMEXContext</param>
        /// <param name="localizer">Localizer</param>
        /// <param name="accessor">HttpContextAccessor</param>
        public CooperationController(MvcGARBEMEXContext context, IStringLocalizer<CooperationController> localizer, IHttpContextAccessor accessor)
        {
            // The context serves every read and save of the cooperation row. The localizer turns
            // each Word key from LocalizationDefine into page text. The accessor supplies the
            // login name that every history entry records.
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        /// <summary>
        /// Index of Cooperation page
        /// </summary>
        /// <returns>page</returns>
        [Authorize]
        public IActionResult Index()
        {
            // The row is read under the same static DbLock as the POST actions, so the page never
            // sees a row halfway through an update. When the table is empty, set stays null and
            // the view gets a null model.
            CooperationSetting set;
            lock (MvcGARBEMEXContext.DbLock)
            {
                set = _context.CooperationSettings.FirstOrDefault();
            }

            try
            {
                // GetHostName can throw SocketException. The catch then sets a
                // network-disconnected notice instead of the host name, and the page still
                // renders.
                ViewData["HostName"] = Dns.GetHostName();
            }
            catch (SocketException)
            {
                ViewData["NotFound"] = _localizer[LocalizationDefine[Word.MaybeNetworkDisconnected]];
            }

            // The login name goes to the view as well as into history entries. It comes from
            // PrivilegeController through the injected accessor.
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View(set);
        }

        /// <summary>
        /// save primary setting
        /// </summary>
        /// <param name="port">Host port</param>
        /// <param name="res">CommonWebResult</param>
        private void SaveCooperationPrimarySetting(int port, CommonWebResult res)
        {
            // Callers must already hold DbLock: ModifyPrimary and EnablePrimary call this inside
            // their lock. The outcome is written into res instead of being returned, and callers
            // branch on res.result. In EnablePrimary the context already tracks this row, so EF
            // Core hands back the same instance that the caller later marks Enabled.
            CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
            if (set != null)
            {
                List<HistoryData> datas = new();
                // The changed flag gathers every difference found below. If it stays false, the
                // method reports NothingHasChange and skips the save, the history entry and the
                // role switch.
                bool changed = false;

                if (set.HostListenPort != port)
                {
                    // A stored port of 0 counts as never set, so the history entry gets no Before
                    // value. For example, stored 0 and posted 5000 log only After "5000", while
                    // stored 5000 and posted 6000 log Before "5000" and After "6000".
                    if (set.HostListenPort == 0)
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            Before = set.HostListenPort.ToString(),
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }

                    set.HostListenPort = port;
                    changed = true;
                }

                // Switching into primary mode disables the role that was enabled; after the save
                // it brings up UPS handling: it re-initialises redundancy if that is running, or
                // else starts the UPS library when redundancy is off. The secondary and SNMP
                // helpers undo this with FinishRedundancy or UPSLibFinish when they leave primary
                // mode.
                RoleType oldRole = set.RoleType;
                // The old role and its Enabled flag are captured before the role is overwritten
                // below. SwitchSavedRole needs both to know which running role, if any, to stop
                // after the save.
                bool oldEnabled = set.Enabled;
                if (set.RoleType != RoleType.Primary)
                {
                    // The PrimaryMode start value is only a fallback. This branch runs only when
                    // the role is not Primary, so the next two checks replace it with the label of
                    // the role being left.
                    Word beforeWord = Word.PrimaryMode;
                    if (set.RoleType == RoleType.Secondary)
                    {
                        beforeWord = Word.SecondaryMode;
                    }
                    if (set.RoleType == RoleType.SNMPClient)
                    {
                        beforeWord = Word.SNMPMode;
                    }

                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CooperationMode],
                        Before = LocalizationDefine[beforeWord],
                        After = LocalizationDefine[Word.PrimaryMode],
                        IsDataWord = true
                    });

                    set.RoleType = RoleType.Primary;
                    // Changing role always leaves the new role disabled. Only EnablePrimary sets
                    // Enabled back to true, after this helper returns with result 0.
                    set.Enabled = false;

                    changed = true;
                }

                if (!changed)
                {
                    // Result 0 with the NothingHasChange text lets EnablePrimary treat an
                    // unchanged row as success and still go on to enable the host.
                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    return;
                }

                try
                {
                    // The port and role changes reach the database together in one SaveChanges
                    // call. Only when it succeeds are the success message, the history entry and
                    // the role switch produced.
                    _context.SaveChanges();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    // The update sentence is built around the PrimarySetting word with an empty
                    // detail argument. EnablePrimary later puts its own enabled sentence before
                    // this text.
                    res.message = CommonDefine.MakeSentenceFor_IsUpdated<CooperationController>(Word.PrimarySetting, string.Empty, _localizer);

                    // The history entry carries every before/after pair collected above, so one
                    // save produces one entry listing all the fields that changed.
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.PrimarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });

                    // The running role manager and connected pages learn of the new role only after
                    // a successful save.
                    SwitchSavedRole(oldRole, oldEnabled, set.RoleType);
                }
                catch (DbUpdateException e)
                {
                    // A failed save reports the generic SystemError text to the page. The
                    // exception message goes to the Windows event log only when running on
                    // Windows, because EventLogEntryType belongs to the Windows event log.
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.SystemError]];

                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                    }
                }
            }
            else
            {
                // A missing settings row is reported as a database error. Nothing is changed or
                // logged in that case.
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
            }
        }

        /// <summary>
        /// Hands a saved role to the running server. When the role changed, the role that was
        /// enabled stops as its Disable action stops it, the UPS handling is brought up on entering
        /// primary mode (redundancy re-initialised if it is running, else the UPS library started
        /// when redundancy is off) or finished on leaving it, and the connected pages are told.
        /// </summary>
        private static void SwitchSavedRole(RoleType oldRole, bool oldEnabled, RoleType newRole)
        {
            // The role manager always takes the saved role, even when it is unchanged, so its
            // RoleType matches the database after every successful save through the helpers.
            CommonDefine.RoleManagerInstance.RoleType = newRole;
            // An unchanged role needs no stopping, no UPS change and no notice. Editing only the
            // port while in primary mode returns here.
            if (oldRole == newRole)
            {
                return;
            }
            // Only a role that was enabled has something to stop. The default case covers
            // SNMPClient, the one RoleType left after Primary and Secondary. When an Enable action
            // calls the helper, Enabled is already false, so nothing is stopped on that path.
            if (oldEnabled)
            {
                switch (oldRole)
                {
                    case RoleType.Primary:
                        CommonDefine.RoleManagerInstance.StopHost();
                        break;
                    case RoleType.Secondary:
                        CommonDefine.RoleManagerInstance.StopClient();
                        break;
                    default:
                        CommonDefine.RoleManagerInstance.StopSnmpClient();
                        break;
                }
            }
            if (newRole == RoleType.Primary)
            {
                // There are three outcomes on entering primary mode. If redundancy has started, it
                // is re-initialised. If redundancy is off, the UPS library starts. If redundancy
                // is on but not yet started, neither call is made.
                if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                {
                    PowerAttendant.Models.UPSRedundant.InitialRedundancy();
                }
                else if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                {
                    RoleManager.UPSLibInitial(true);
                }
            }
            else if (oldRole == RoleType.Primary)
            {
                if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                {
                    PowerAttendant.Models.UPSRedundant.FinishRedundancy();
                }
                else if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                {
                    RoleManager.UPSLibFinish(true);
                }
            }

            // Connected pages are told only when the role actually changed. For example, going
            // from an enabled Secondary to Primary with redundancy off calls StopClient, then
            // UPSLibInitial(true), then RoleChanged(Primary).
            MessageHub.RoleChanged(newRole);
        }

        /// <summary>
        /// enable primary mode
        /// </summary>
        /// <param name="port">Host port</param>
        /// <param name="confirm">confirm</param>
        /// <param name="save">save setting</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult EnablePrimary(int port, bool confirm, bool save)
        {
            // The port must be a valid TCP port, 1 to 65535. Anything else gets a 400 response
            // before the shutdown check or any database access.
            if (port < 1 || port > 65535)
            {
                return BadRequest();
            }

            CommonWebResult res = new();

            // While a shutdown is running, no role may start. This check comes before the lock, so
            // the request does not wait for DbLock.
            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            // One lock covers the whole read, check, start and save sequence. Two concurrent
            // enable requests therefore cannot both see Enabled as false and both start a role.
            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // An already enabled row means the page shows stale state. The user is told
                    // the data is not the newest and asked to reload the page, and nothing starts.
                    if (set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    // With confirm set, the request only asks questions and changes nothing when
                    // they apply: -4 when the saved role is not Primary, and -3 when the posted
                    // port differs from the saved one. Without confirm, both checks are skipped.
                    if (confirm)
                    {
                        if (set.RoleType != RoleType.Primary)
                        {
                            res.result = -4;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.WouldYouLikeToChangeToPrimaryModeAndEnable]];
                            return Json(res);
                        }
                        // For example, with saved port 5000, posting port 5001 with confirm
                        // returns -3 (SettingHasNotBeenSaved). Posting 5000 passes on to the start
                        // step.
                        if (port != set.HostListenPort)
                        {
                            res.result = -3;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.SettingHasNotBeenSaved]];
                            return Json(res);
                        }
                    }
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    // The DatabaseError text is put in message and then wrapped with the
                    // CannotBeEnabled sentence, so the page shows the cannot-be-enabled sentence
                    // above the database error.
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + res.message;
                    return Json(res);
                }

                // With save set, the host starts on the posted port before the settings are
                // written. A temporary CooperationSetting carries only that port, so the stored
                // row is not touched until SaveCooperationPrimarySetting runs.
                if (save)
                {
                    CommonDefine.RoleManagerInstance.StartHost(new CooperationSetting
                    {
                        HostListenPort = port
                    });

                    // Enabled was checked false above, so the helper's SwitchSavedRole stops
                    // nothing. It only updates the role manager and UPS handling, and notifies
                    // pages if the saved role was not Primary.
                    SaveCooperationPrimarySetting(port, res);
                    // A non-zero result here can only come from a failed save or a missing row.
                    // The host just started is stopped again so the running state matches the
                    // unsaved row.
                    if (res.result != 0)
                    {
                        CommonDefine.RoleManagerInstance.StopHost();

                        res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + res.message;
                        return Json(res);
                    }

                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    // The enabled sentence goes before the helper's own message. The reply reads,
                    // for example, "enabled" then "<br>" then "updated", or "nothing has changed"
                    // when the row already matched.
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + res.message;
                }
                else
                {
                    // Without save, the host starts from the stored row as it is, and the posted
                    // port is ignored. On this path RoleType is set directly below, without
                    // SwitchSavedRole.
                    CommonDefine.RoleManagerInstance.StartHost(set);

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.PrimaryMode, _localizer);
                }

                // Enabled and the Primary role are set on the same tracked row that the helper may
                // have just saved. The next SaveChanges writes only what still differs.
                set.Enabled = true;
                set.RoleType = RoleType.Primary;
                try
                {
                    // If this second save fails on the save path, the port and role written by the
                    // helper stay stored while Enabled does not. The catch then stops the host so
                    // nothing runs for a disabled row.
                    _context.SaveChanges();

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.PrimarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.PrimaryMode],
                                After = LocalizationDefine[Word.On],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });

                    // Besides the history entry, a cooperation event marks the start of primary
                    // mode at Information level.
                    CooperationCommon.LoggingCooperationEvent(Word.PrimaryModeStart, string.Empty, Word.Information);
                }
                catch (DbUpdateException)
                {
                    // The host is stopped before the error is built, so a failed save never leaves
                    // a running host behind a row marked disabled.
                    CommonDefine.RoleManagerInstance.StopHost();

                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// disable primary mode
        /// </summary>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult DisablePrimary()
        {
            CommonWebResult res = new();

            // Disabling is refused during a shutdown in the same way as enabling, so the host is
            // not stopped in the middle of that process.
            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // The row must show primary mode as both enabled and the current role. Either
                    // mismatch means the page is stale, and the reply asks for a reload instead of
                    // stopping anything.
                    if (!set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    if (set.RoleType != RoleType.Primary)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    // The disabled state is saved before the host stops. If the save fails, the
                    // method returns -1 with the host still running, so the running state matches
                    // the stored Enabled value.
                    set.Enabled = false;
                    try
                    {
                        _context.SaveChanges();
                    }
                    catch (DbUpdateException)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                        return Json(res);
                    }
                    // StopHost runs only after a successful save. The success message and the Off
                    // history entry follow it.
                    CommonDefine.RoleManagerInstance.StopHost();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsDisabled<CooperationController>(Word.PrimaryMode, _localizer);

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.PrimarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.PrimaryMode],
                                After = LocalizationDefine[Word.Off],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.PrimaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// modify primary setting
        /// </summary>
        /// <param name="port">Host port</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult ModifyPrimary(int port)
        {
            // Same port rule as EnablePrimary: 1 to 65535, or a 400 response.
            if (port < 1 || port > 65535)
            {
                return BadRequest();
            }

            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            // The helper reads and saves the row under DbLock. Because it can also change the
            // role, it may stop a running secondary or SNMP client and bring up UPS handling
            // through SwitchSavedRole.
            lock (MvcGARBEMEXContext.DbLock)
            {
                SaveCooperationPrimarySetting(port, res);
            }
            return Json(res);
        }

        /// <summary>
        /// save secondary setting
        /// </summary>
        /// <param name="address">Host address</param>
        /// <param name="port">Host port</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <param name="res">CommonWebResult</param>
        private void SaveCooperationSecondarySetting(string address, int port, int shutdownMode, CommonWebResult res)
        {
            // Same contract as the primary helper: the caller holds DbLock, the outcome goes into
            // res, and the changes are saved only when something differs from the stored row.
            CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
            if (set != null)
            {
                List<HistoryData> datas = new();
                bool changed = false;

                if (set.HostAddress != address)
                {
                    if (string.IsNullOrEmpty(set.HostAddress))
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.PrimaryAddress],
                            After = address,
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.PrimaryAddress],
                            Before = set.HostAddress,
                            After = address,
                            IsDataWord = false
                        });
                    }

                    set.HostAddress = address;
                    changed = true;
                }

                if (set.HostPort != port)
                {
                    // A stored host port of 0 counts as unset, as with the primary listen port.
                    // Only a real previous port is logged as Before.
                    if (set.HostPort == 0)
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            Before = set.HostPort.ToString(),
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }

                    set.HostPort = port;
                    changed = true;
                }

                // The mode is compared as an int because it arrives as an int. Callers have
                // already checked it with Enum.IsDefined.
                if ((int)set.ClientShutdownMode != shutdownMode)
                {
                    string beforeStr;
                    string afterStr;
                    // The labels come only from the stored mode and assume a switch between two
                    // modes. A stored Shutdown logs Shutdown to Hibernate; any other stored value
                    // logs Hibernate to Shutdown.
                    switch (set.ClientShutdownMode)
                    {
                        case ShutdownData.OSShutdownMode.Shutdown:
                            beforeStr = LocalizationDefine[Word.Shutdown];
                            afterStr = LocalizationDefine[Word.Hibernate];
                            break;
                        default:
                            beforeStr = LocalizationDefine[Word.Hibernate];
                            afterStr = LocalizationDefine[Word.Shutdown];
                            break;
                    }

                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OSShutdownMode],
                        Before = beforeStr,
                        After = afterStr,
                        IsDataWord = true
                    });

                    // The cast is safe to store because EnableSecondary and ModifySecondary reject
                    // any value that is not defined in OSShutdownMode before calling this helper.
                    set.ClientShutdownMode = (ShutdownData.OSShutdownMode)shutdownMode;
                    changed = true;
                }

                // Leaving a role disables it; after the save, leaving primary mode shuts down the
                // UPS handling that primary mode started, either by finishing redundancy or by
                // finishing the UPS library.
                RoleType oldRole = set.RoleType;
                // The Enabled flag is captured before it may be cleared below. SwitchSavedRole
                // uses it to stop the role that was running, if the role changes.
                bool oldEnabled = set.Enabled;
                if (set.RoleType != RoleType.Secondary)
                {
                    // SecondaryMode is only the starting label. The branch runs only when the role
                    // is not Secondary, so a Primary or SNMPClient role replaces it.
                    Word beforeWord = Word.SecondaryMode;
                    if (set.RoleType == RoleType.Primary)
                    {
                        beforeWord = Word.PrimaryMode;
                    }

                    if (set.RoleType == RoleType.SNMPClient)
                    {
                        beforeWord = Word.SNMPMode;
                    }

                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CooperationMode],
                        Before = LocalizationDefine[beforeWord],
                        After = LocalizationDefine[Word.SecondaryMode],
                        IsDataWord = true
                    });

                    set.RoleType = RoleType.Secondary;
                    set.Enabled = false;

                    changed = true;
                }

                // With no difference, the row is not written, and the NothingHasChange result of 0
                // lets EnableSecondary go on to enable the client.
                if (!changed)
                {
                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    return;
                }

                try
                {
                    _context.SaveChanges();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsUpdated<CooperationController>(Word.SecondarySetting, string.Empty, _localizer);

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SecondarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });

                    // The role changes only after a successful save.
                    SwitchSavedRole(oldRole, oldEnabled, set.RoleType);
                }
                catch (DbUpdateException e)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    // As in the primary helper, a failed save shows SystemError. The exception
                    // text goes only to the Windows event log.
                    res.message = _localizer[LocalizationDefine[Word.SystemError]];


                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                    }
                }
            }
            else
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
            }
        }

        /// <summary>
        /// enable secondary mode
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <param name="confirm">confirm</param>
        /// <param name="save">save setting</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult EnableSecondary(string ip, int port, int shutdownMode, bool confirm, bool save)
        {
            // All inputs are checked before any work. The address must be non-empty, the port must
            // be 1 to 65535, and the shutdown mode must be a defined OSShutdownMode value.
            // Otherwise the request gets a 400 response.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535 || !Enum.IsDefined((ShutdownData.OSShutdownMode)shutdownMode))
            {
                return BadRequest();
            }
            // Hibernate is accepted only when OSManager.HibernateSupport returns exactly 1. Any
            // other return value rejects a hibernate request with a 400 response.
            if (shutdownMode == (int)ShutdownData.OSShutdownMode.Hibernate)
            {
                if (OSManager.HibernateSupport() != 1)
                {
                    return BadRequest();
                }
            }

            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // An already enabled row means another request or page changed the state. The
                    // caller is told to reload, and no client starts.
                    if (set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    if (confirm)
                    {
                        // A role other than Secondary returns -4 so the user can confirm the mode
                        // change. A request with confirm false skips this check.
                        if (set.RoleType != RoleType.Secondary)
                        {
                            res.result = -4;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.WouldYouLikeToChangeToSecondaryModeAndEnable]];
                            return Json(res);
                        }
                        // An empty saved address means the secondary values were never stored.
                        // Save is forced on, so the posted address, port and mode are written
                        // instead of starting a client from an empty row.
                        if (string.IsNullOrEmpty(set.HostAddress))
                        {
                            save = true;
                        }
                        else if (ip != set.HostAddress || port != set.HostPort || (int)set.ClientShutdownMode != shutdownMode)
                        {
                            res.result = -3;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.SettingHasNotBeenSaved]];
                            return Json(res);
                        }
                    }
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.DatabaseError]];
                    res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + res.message;
                    return Json(res);
                }

                if (save)
                {
                    // The second StartClient argument is false on every path shown; the new client
                    // gets the posted address, port and shutdown mode.
                    CommonDefine.RoleManagerInstance.StartClient(new CooperationSetting
                    {
                        HostAddress = ip,
                        HostPort = port,
                        ClientShutdownMode = (ShutdownData.OSShutdownMode)shutdownMode
                    },
                    false);

                    // Enabled was checked false, so SwitchSavedRole inside the helper stops
                    // nothing. When the saved role was Primary, it finishes the UPS handling that
                    // primary mode had started.
                    SaveCooperationSecondarySetting(ip, port, shutdownMode, res);
                    // A failed save stops the client just started, and the cannot-be-enabled
                    // sentence goes before the helper's error text.
                    if (res.result != 0)
                    {
                        CommonDefine.RoleManagerInstance.StopClient();

                        res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + res.message;
                        return Json(res);
                    }

                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + res.message;
                }
                else
                {
                    // Without save, the client starts from the stored row. The posted address,
                    // port and mode are ignored, and the second argument is false as on the save
                    // path.
                    CommonDefine.RoleManagerInstance.StartClient(set, false);

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.SecondaryMode, _localizer);
                }

                // The role is set here directly. On the path without save this bypasses
                // SwitchSavedRole, so the role manager's RoleType is not updated by this method.
                set.Enabled = true;
                set.RoleType = RoleType.Secondary;
                try
                {
                    // This save records Enabled. If it fails, the client is stopped and the reply
                    // reports a database error.
                    _context.SaveChanges();

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SecondarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.SecondaryMode],
                                After = LocalizationDefine[Word.On],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });

                    // A cooperation event marks the start of secondary mode, next to the On
                    // history entry.
                    CooperationCommon.LoggingCooperationEvent(Word.SecondaryModeStart, string.Empty, Word.Information);
                }
                catch (DbUpdateException)
                {
                    CommonDefine.RoleManagerInstance.StopClient();

                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// disable secondary mode
        /// </summary>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult DisableSecondary()
        {
            CommonWebResult res = new();

            // Disabling waits for no shutdown check inside the lock: a running shutdown is refused
            // before DbLock is taken.
            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // The row must show secondary mode both enabled and current. Otherwise the
                    // reply reports stale data and stops nothing.
                    if (!set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    if (set.RoleType != RoleType.Secondary)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    // Enabled is cleared and saved before the client stops. A failed save returns
                    // -1 while the client keeps running, so the running state still matches the
                    // stored row.
                    set.Enabled = false;
                    try
                    {
                        _context.SaveChanges();
                    }
                    catch (DbUpdateException)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                        return Json(res);
                    }
                    CommonDefine.RoleManagerInstance.StopClient();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsDisabled<CooperationController>(Word.SecondaryMode, _localizer);

                    // A SecondaryModeStop cooperation event is logged before the Off history
                    // entry.
                    CooperationCommon.LoggingCooperationEvent(Word.SecondaryModeStop, string.Empty, Word.Information);
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SecondarySetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.SecondaryMode],
                                After = LocalizationDefine[Word.Off],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.SecondaryMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// modify secondary setting
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult ModifySecondary(string ip, int port, int shutdownMode)
        {
            // Same input rules as EnableSecondary. The hibernate check follows, so an unsupported
            // hibernate request is rejected before any database access.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535 || !Enum.IsDefined((ShutdownData.OSShutdownMode)shutdownMode))
            {
                return BadRequest();
            }
            if (shutdownMode == (int)ShutdownData.OSShutdownMode.Hibernate)
            {
                if (OSManager.HibernateSupport() != 1)
                {
                    return BadRequest();
                }
            }

            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            // The helper may switch the saved role to Secondary. Through SwitchSavedRole it then
            // stops an enabled primary host or SNMP client and finishes the primary UPS handling.
            lock (MvcGARBEMEXContext.DbLock)
            {
                SaveCooperationSecondarySetting(ip, port, shutdownMode, res);
            }
            return Json(res);
        }

        /// <summary>
        /// try cooperation with secondary mode
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult TrySecondaryConnect(string ip, int port)
        {            
            // This test touches no database row and no lock. It only checks that something at the
            // posted address and port answers like a cooperation server.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535)
            {
                return BadRequest();
            }   

            CommonWebResult res = new();

            TcpClient client;
            try
            {
                // The TcpClient constructor resolves the host and connects synchronously. A
                // refused connection or a failed lookup throws SocketException and returns -1 with
                // the server-missing text.
                client = new TcpClient(ip, port);
            }
            catch (SocketException)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.CooperationServerMiss]];
                res.message += "<br>" + _localizer[LocalizationDefine[Word.ConfirmCooperationServer]];
                return Json(res);
            }

            if (client.Connected)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    // A 2000 ms read timeout keeps the request from hanging on a silent peer. A
                    // timeout shows up as an IOException and is reported as abnormal data.
                    stream.ReadTimeout = 2000;

                    // The probe sends the ASCII bytes of CooperationServer.TryConnectString and
                    // expects the same string back.
                    byte[] sendBytes = Encoding.ASCII.GetBytes(CooperationServer.TryConnectString);
                    stream.Write(sendBytes);

                    // The buffer holds exactly InitialLength bytes, and getData is decoded from
                    // the whole buffer. A match therefore needs the reply to fill it with
                    // TryConnectString.
                    byte[] responseBytes = new byte[CooperationServer.InitialLength];

                    // Read returns 0 when the peer closes without sending anything. That case is
                    // reported as a missing server, like a failed connect.
                    if (stream.Read(responseBytes, 0, CooperationServer.InitialLength) > 0)
                    {
                        string getData = Encoding.ASCII.GetString(responseBytes);
                        // A reply that differs from TryConnectString is abnormal data.
                        if (getData == CooperationServer.TryConnectString)
                        {
                            res.result = 0;
                            res.type = _localizer[LocalizationDefine[Word.Information]];
                            res.message = _localizer[LocalizationDefine[Word.CooperationConnected]] + "<br>" + ip + ":" + port;
                        }
                        else
                        {
                            res.result = -1;
                            res.type = _localizer[LocalizationDefine[Word.Error]];
                            res.message = _localizer[LocalizationDefine[Word.CooperationDataAbnormal]];
                        }
                    }
                    else
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = _localizer[LocalizationDefine[Word.CooperationServerMiss]];
                        res.message += "<br>" + _localizer[LocalizationDefine[Word.ConfirmCooperationServer]];
                    }
                }
                catch (IOException)
                {
                    // Write and Read failures, including the read timeout, land here as abnormal
                    // data, not as a missing server.
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.CooperationDataAbnormal]];

                    client.Close();
                    client.Dispose();
                }
            }
            else
            {
                // Connected is false only if the constructor returned without a live connection.
                // This is treated the same as a connect failure.
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.CooperationServerMiss]];
                res.message += "<br>" + _localizer[LocalizationDefine[Word.ConfirmCooperationServer]];
            }

            // The client is disposed after every path that got past the constructor, before the
            // JSON reply is sent.
            client.Dispose();
            return Json(res);
        }

        #region SNMP

        /// <summary>
        /// save SNMP setting
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="com">community</param>
        /// <param name="delayTime">delay time</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <param name="res">CommonWebResult</param>
        private void SaveCooperationSnmpSetting(string ip, int port, string com, uint delayTime, int shutdownMode, CommonWebResult res)
        {
            // Same contract as the other helpers: the caller holds DbLock, the result goes into
            // res, and the row is saved only when a value or the role changes.
            CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
            if (set != null)
            {
                List<HistoryData> datas = new();
                bool changed = false;

                // The SNMP address is logged under the same PrimaryAddress label as the secondary
                // host address. An empty stored address logs only After.
                if (set.SNMPIPAddress != ip)
                {
                    if (string.IsNullOrEmpty(set.SNMPIPAddress))
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.PrimaryAddress],
                            After = ip,
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.PrimaryAddress],
                            Before = set.SNMPIPAddress,
                            After = ip,
                            IsDataWord = false
                        });
                    }

                    set.SNMPIPAddress = ip;
                    changed = true;
                }

                if (set.SNMPPort != port)
                {
                    // A stored SNMP port of 0 counts as unset, so the history entry gets no Before
                    // value.
                    if (set.SNMPPort == 0)
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Port],
                            Before = set.SNMPPort.ToString(),
                            After = port.ToString(),
                            IsDataWord = false
                        });
                    }

                    set.SNMPPort = port;
                    changed = true;
                }

                // The community is compared and stored as plain text. A null or empty stored
                // community logs only After.
                if (set.SNMPCommunity != com)
                {
                    if (string.IsNullOrEmpty(set.SNMPCommunity))
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Community],
                            After = com,
                            IsDataWord = false
                        });
                    }
                    else
                    {
                        datas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Community],
                            Before = set.SNMPCommunity,
                            After = com,
                            IsDataWord = false
                        });
                    }

                    set.SNMPCommunity = com;
                    changed = true;
                }

                // The delay is stored as a byte array. BitConverter.ToUInt32 reads its first four
                // bytes in machine byte order and needs at least four. For example, 30 stored on a
                // little-endian machine is {30,0,0,0}, and reading it back gives 30.
                uint oriValue = BitConverter.ToUInt32(set.SnmpDelayTime);
                if (oriValue != delayTime)
                {
                    // Unlike the port, the delay has no zero special case: a stored 0 is logged as
                    // Before "0".
                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.DelayTime],
                        Before = oriValue.ToString(),
                        After = delayTime.ToString(),
                        IsDataWord = false
                    });

                    // GetBytes writes the same four-byte, machine-order form that ToUInt32 reads,
                    // so the next comparison sees the value saved here.
                    set.SnmpDelayTime = BitConverter.GetBytes(delayTime);
                    changed = true;
                }

                if ((int)set.SNMPShutdownMode != shutdownMode)
                {
                    string beforeStr;
                    string afterStr;
                    // The labels come only from the stored mode, the same two-way choice as in the
                    // secondary helper.
                    switch (set.SNMPShutdownMode)
                    {
                        case ShutdownData.OSShutdownMode.Shutdown:
                            beforeStr = LocalizationDefine[Word.Shutdown];
                            afterStr = LocalizationDefine[Word.Hibernate];
                            break;
                        default:
                            beforeStr = LocalizationDefine[Word.Hibernate];
                            afterStr = LocalizationDefine[Word.Shutdown];
                            break;
                    }

                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OSShutdownMode],
                        Before = beforeStr,
                        After = afterStr,
                        IsDataWord = true
                    });

                    set.SNMPShutdownMode = (ShutdownData.OSShutdownMode)shutdownMode;
                    changed = true;
                }

                // As with secondary mode, leaving a role disables it, and after the save leaving
                // primary mode finishes the UPS redundancy or UPS library that primary mode started.
                RoleType oldRole = set.RoleType;
                // The Enabled flag is captured before the role change clears it. SwitchSavedRole
                // needs it to stop a running primary host or secondary client.
                bool oldEnabled = set.Enabled;
                if (set.RoleType != RoleType.SNMPClient)
                {
                    // SNMPMode is only the starting label. This branch runs only for Primary or
                    // Secondary, and the checks below replace it.
                    Word beforeWord = Word.SNMPMode;
                    if (set.RoleType == RoleType.Primary)
                    {
                        beforeWord = Word.PrimaryMode;
                    }

                    if (set.RoleType == RoleType.Secondary)
                    {
                        beforeWord = Word.SecondaryMode;
                    }

                    datas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CooperationMode],
                        Before = LocalizationDefine[beforeWord],
                        After = LocalizationDefine[Word.SNMPMode],
                        IsDataWord = true
                    });

                    set.RoleType = RoleType.SNMPClient;
                    set.Enabled = false;

                    changed = true;
                }

                // An unchanged row returns result 0 with NothingHasChange. EnableSNMPClient then
                // continues to enable.
                if (!changed)
                {
                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    return;
                }

                try
                {
                    _context.SaveChanges();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsUpdated<CooperationController>(Word.SNMPSetting, string.Empty, _localizer);

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SNMPSetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                    // The switch runs only after a successful save and the history entry. When a
                    // primary role is left, this finishes the UPS handling that primary mode
                    // started.
                    SwitchSavedRole(oldRole, oldEnabled, set.RoleType);
                }
                catch (DbUpdateException e)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    // A failed save returns SystemError. The exception text is kept only in the
                    // Windows event log.
                    res.message = _localizer[LocalizationDefine[Word.SystemError]];


                    if (OperatingSystem.IsWindows())
                    {
                        ApplicationLogger.OutputEventLog(e.Message, EventLogEntryType.Error, -1);
                    }
                }
            }
            else
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
            }
        }

        /// <summary>
        /// enable cooperation with SNMP mode
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="com">community</param>
        /// <param name="delayTime">delay time</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <param name="confirm">confirm</param>
        /// <param name="save">save setting</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult EnableSNMPClient(string ip, int port, string com, uint delayTime, int shutdownMode, bool confirm, bool save)
        {
            // The delay may be at most 36000. For example, 36001 returns 400. Being unsigned, the
            // delay can never be negative. The community must be non-empty, and the other rules
            // match EnableSecondary.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535 || string.IsNullOrEmpty(com) ||
                delayTime > 36000 || !Enum.IsDefined((ShutdownData.OSShutdownMode)shutdownMode))
            {
                return BadRequest();
            }

            // Hibernate again needs HibernateSupport() to return exactly 1, the same rule as for
            // secondary mode.
            if (shutdownMode == (int)ShutdownData.OSShutdownMode.Hibernate)
            {
                if (OSManager.HibernateSupport() != 1)
                {
                    return BadRequest();
                }
            }            

            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // An SNMP client must not start over an already enabled row. The reply asks
                    // for a reload.
                    if (set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    if (confirm)
                    {
                        if (set.RoleType != RoleType.SNMPClient)
                        {
                            res.result = -4;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.WouldYouLikeToChangeToSNMPModeAndEnable]];
                            return Json(res);
                        }
                        // An empty saved SNMP address means the SNMP values were never stored, so
                        // save is forced and the posted values are written.
                        if (string.IsNullOrEmpty(set.SNMPIPAddress))
                        {
                            save = true;
                        }
                        else if (ip != set.SNMPIPAddress || port != set.SNMPPort || com != set.SNMPCommunity ||
                            shutdownMode != (int)set.SNMPShutdownMode || delayTime != BitConverter.ToUInt32(set.SnmpDelayTime))
                        {
                            res.result = -3;
                            res.type = _localizer[LocalizationDefine[Word.Warning]];
                            res.message = _localizer[LocalizationDefine[Word.SettingHasNotBeenSaved]];
                            return Json(res);
                        }
                    }
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.DatabaseError]];
                    res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + res.message;
                    return Json(res);
                }

                if (save)
                {
                    // The client starts with the new address, port, community, shutdown mode and
                    // delay, packed into bytes the same way the database stores them.
                    CommonDefine.RoleManagerInstance.StartSnmpClient(new CooperationSetting
                    {
                        SNMPIPAddress = ip,
                        SNMPPort = port,
                        SNMPCommunity = com,
                        SnmpDelayTime = BitConverter.GetBytes(delayTime),
                        SNMPShutdownMode = (ShutdownData.OSShutdownMode)shutdownMode
                    },
                    false);

                    // Enabled was checked false, so the helper's role switch stops nothing and
                    // only reacts to leaving primary mode. A failed save stops the client started
                    // just above.
                    SaveCooperationSnmpSetting(ip, port, com, delayTime, shutdownMode, res);
                    if (res.result != 0)
                    {
                        CommonDefine.RoleManagerInstance.StopSnmpClient();

                        res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + res.message;
                        return Json(res);
                    }

                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + res.message;
                }
                else
                {
                    // Without save, the client starts from the stored row, and the posted values
                    // are not used.
                    CommonDefine.RoleManagerInstance.StartSnmpClient(set, false);

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsEnabled<CooperationController>(Word.SNMPMode, _localizer);
                }

                // As in the other Enable actions, the role is set directly here and then saved
                // together with Enabled.
                set.Enabled = true;
                set.RoleType = RoleType.SNMPClient;
                try
                {
                    _context.SaveChanges();

                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SNMPSetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.SNMPMode],
                                After = LocalizationDefine[Word.On],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });

                    CooperationCommon.LoggingCooperationEvent(Word.SNMPModeStart, string.Empty, Word.Information);
                }
                catch (DbUpdateException)
                {
                    // A failed final save stops the SNMP client, so no client runs while the row
                    // says disabled.
                    CommonDefine.RoleManagerInstance.StopSnmpClient();

                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeEnabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// disable cooperation with SNMP mode
        /// </summary>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult DisableSNMPClient()
        {
            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                CooperationSetting set = _context.CooperationSettings.FirstOrDefault();
                if (set != null)
                {
                    // The row must show the SNMP client both enabled and current before anything
                    // is stopped. Otherwise the page is told to reload.
                    if (!set.Enabled)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    if (set.RoleType != RoleType.SNMPClient)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(res);
                    }

                    // The disabled state is saved first, and StopSnmpClient runs only after that
                    // save succeeds.
                    set.Enabled = false;
                    try
                    {
                        _context.SaveChanges();
                    }
                    catch (DbUpdateException)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                        return Json(res);
                    }
                    CommonDefine.RoleManagerInstance.StopSnmpClient();

                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = CommonDefine.MakeSentenceFor_IsDisabled<CooperationController>(Word.SNMPMode, _localizer);

                    // An SNMPModeStop cooperation event is logged before the Off history entry, as
                    // in DisableSecondary.
                    CooperationCommon.LoggingCooperationEvent(Word.SNMPModeStop, string.Empty, Word.Information);
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.CooperationShutdown,
                        Content = LocalizationDefine[Word.SNMPSetting],
                        IsContentWord = true,
                        Type = Word.Change,
                        Datas = new List<HistoryData>()
                        {
                            new HistoryData
                            {
                                DataName = LocalizationDefine[Word.SNMPMode],
                                After = LocalizationDefine[Word.Off],
                                IsDataWord = true
                            }
                        },
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
                else
                {
                    //should not happen
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = CommonDefine.MakeSentenceFor_CannotBeDisabled<CooperationController>(Word.SNMPMode, _localizer) + "<br>" + _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(res);
        }

        /// <summary>
        /// modify SNMP setting
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="com">community</param>
        /// <param name="delayTime">delay time</param>
        /// <param name="shutdownMode">shutdown mode</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult ModifySNMPClient(string ip, int port, string com, uint delayTime, int shutdownMode)
        {
            // Same input rules as EnableSNMPClient, including the 36000 delay limit.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535 || string.IsNullOrEmpty(com) ||
                delayTime > 36000 || !Enum.IsDefined((ShutdownData.OSShutdownMode)shutdownMode))
            {
                return BadRequest();
            }

            if (shutdownMode == (int)ShutdownData.OSShutdownMode.Hibernate)
            {
                if (OSManager.HibernateSupport() != 1)
                {
                    return BadRequest();
                }
            }

            CommonWebResult res = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];
                return Json(res);
            }

            // The helper may switch the saved role to SNMPClient and, through SwitchSavedRole,
            // stop whichever role was enabled.
            lock (MvcGARBEMEXContext.DbLock)
            {
                SaveCooperationSnmpSetting(ip, port, com, delayTime, shutdownMode, res);
            }
            return Json(res);
        }

        /// <summary>
        /// try cooperation with SNMP mode
        /// </summary>
        /// <param name="ip">primary Host ip</param>
        /// <param name="port">Host port</param>
        /// <param name="com">community</param>
        /// <returns>json CommonWebResult</returns>
        [HttpPost]
        [Authorize]
        public IActionResult TrySNMPConnect(string ip, int port, string com)
        {
            // Only the address, the port and a non-empty community are checked. The probe uses no
            // database row, no lock and no shutdown check.
            if (string.IsNullOrEmpty(ip) || port < 1 || port > 65535 || string.IsNullOrEmpty(com))
            {
                return BadRequest();
            }

            CommonWebResult res = new();
            try
            {
                IPAddress[] ipAddress;
                try
                {
                    // GetHostAddresses accepts a literal IP or a host name. Any lookup failure is
                    // reported with the SNMP timeout text and result -2.
                    ipAddress = Dns.GetHostAddresses(ip);
                }
                catch
                {
                    res.result = -2;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.SNMPTimeout]];
                    return Json(res);
                }
                // A single SNMPv1 GET asks the first resolved address for upsSecondsOnBatteryOID,
                // using the posted community string.
                IList<Variable> resultVb = Messenger.Get(VersionCode.V1,
                                                new IPEndPoint(ipAddress[0], port),
                                                new OctetString(com),
                                                new List<Variable>() { new Variable(new ObjectIdentifier(CommonDefine.upsSecondsOnBatteryOID)) },
                                                1000);  // Timeout set to 1 seconds.

                // One requested OID should yield exactly one variable. Any other count is treated
                // as abnormal data, not as a timeout.
                if (resultVb.Count == 1)
                {
                    res.result = 0;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = _localizer[LocalizationDefine[Word.SNMPConnected]] + "<br>" + ip + ":" + port;
                }
                else
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.CooperationDataAbnormal]];
                }
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                // No reply within the one-second timeout gives -2, the same code the page gets for
                // a failed address lookup.
                res.result = -2;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.SNMPTimeout]];
            }

            return Json(res);
        }
        #endregion
    }
}
