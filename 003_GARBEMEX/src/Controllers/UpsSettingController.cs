/*
 * Serves authorized pages and JSON endpoints that change settings on the connected UPS and record
 * each accepted change in the history log. Most save actions fetch the current UPS instance, call
 * one setter on its handle, and on a zero return code log a Change entry under the UPSSetting
 * category. A nonzero code is turned into the response by ConvertUPSErrorCode, and a null instance
 * by NotNewestPage. Outlet B and C delays, and the installation and battery dates in some cases,
 * are also kept in the database through a fresh context opened under MvcGARBEMEXContext.DbLock.
 * The EBM battery dates go only to the database, keyed by a serial number read from the UPS.
 */
using Microsoft.AspNetCore.Mvc;
using GARBEMEX.Models;
using System.Linq;
using GARBEMEX.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using GARBEMEX.Service.Logger;
using System.Collections.Generic;
using System.Security.Cryptography;
using GARBEMEX.UpsDataFactory;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Controllers
{
    public class UpsSettingController : Controller
    {
        /// <summary>
        /// Used only for text sent back to the browser, the type and message of each
        /// CommonWebResult. History entries store the LocalizationDefine key strings instead of
        /// localized text, so the log does not depend on the culture of the request that made the
        /// change.
        /// </summary>
        private readonly IStringLocalizer<UpsSettingController> _localizer;
        /// <summary>
        /// Gives access to the current request so that PrivilegeController.GetLogin can read the
        /// login name. That name goes into ViewData for the views and into the UserName of every
        /// history entry this controller writes.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;
        /// <summary>
        /// The context parameter is not kept. Actions that touch the database open their own
        /// short-lived MvcGARBEMEXContext while holding MvcGARBEMEXContext.DbLock.
        /// </summary>
        public UpsSettingController(MvcGARBEMEXContext context, IStringLocalizer<UpsSettingController> localizer, IHttpContextAccessor accessor)
        {
            _localizer = localizer;
            _accessor = accessor;
        }

        /// <summary>
        /// Requires an authenticated user. The page number is passed straight to the view as its
        /// model, so the view decides what each value means; a request without a page value binds
        /// the int default of 0.
        /// </summary>
        [Authorize]
        public IActionResult Index(int page)
        {
            // The login name is put into ViewData for the view to read. The two partial actions
            // below do the same and return no model.
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View(page);
        }

        /// <summary>
        /// Returns the partial view that matches the action name, with no model; the page only
        /// needs the login name in ViewData.
        /// </summary>
        [Authorize]
        public IActionResult StartSettingPartial()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return PartialView();
        }

        /// <summary>
        /// Same shape as StartSettingPartial: an authenticated request gets the partial view with
        /// the login name in ViewData and nothing else.
        /// </summary>
        [Authorize]
        public IActionResult BasicSettingPartial()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return PartialView();
        }

        /// <summary>
        /// Turns the AfAn option on or off on the UPS through SetEnableAutoPowerOn. The response
        /// message is picked from the requested flag before the device is called, so on success it
        /// already says enabled or disabled. A nonzero return code replaces it through
        /// ConvertUPSErrorCode and no history is written.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveAfAnData(bool enable)
        {
            // Holds the device return code. Every setter in this controller treats 0 as success
            // and any other value as an error to report.
            int result;
            // Starts as a success result with an information type. The later steps only overwrite
            // these fields on failure, so a path that sets nothing reports success.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
            };
            // The message for enable and for disable comes from two different sentence builders,
            // both given the AfAn word; the flag itself is not checked beyond true or false.
            if (enable)
                webResult.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsSettingController>(Word.AfAn, _localizer);
            else
                webResult.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsSettingController>(Word.AfAn, _localizer);
            // A null instance skips the device call and the history entirely and fills the
            // response through NotNewestPage with -1.
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // Passes the instance's _UPSHandle and the flag; the returned code alone decides
                // between the error path and the logging path.
                result = OmronUPSApi.SetEnableAutoPowerOn(upsInstance._UPSHandle, enable);
                if (result != 0)
                {
                    // ConvertUPSErrorCode fills webResult from the code, overwriting the success
                    // type and message set above.
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    // One HistoryData item records the new value. After holds the
                    // LocalizationDefine key for Enable or Disable, and IsDataWord is true, as in
                    // every entry here whose After comes from LocalizationDefine; numeric and date
                    // values set it false.
                    var datas = new List<HistoryData>();
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.AfAn], After = LocalizationDefine[enable ? Word.Enable : Word.Disable], IsDataWord = true });
                    // The entry is stamped with local time from DateTime.Now, filed under
                    // UPSSetting as a Change with empty Content, and attributed to the login name
                    // read from the current request.
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // NotNewestPage receives -1 and the shared webResult and sets the response fields
                // for the case where no UPS instance exists.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            // The same JSON shape is returned on success, device error and missing instance, so
            // the browser reads result, type and message to tell them apart.
            return Json(webResult);
        }

        /// <summary>
        /// Sets RBD by passing the posted integer to SetParentOutputDelayTime. No range check is
        /// made here; a value the device refuses comes back as a nonzero code and ends up in the
        /// response through ConvertUPSErrorCode.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveRbdData(int rdbData)
        {
            int result;
            // The success message is the generic updated sentence for RBD with an empty value
            // part, fixed before the call; only a failure changes it.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.RBD, string.Empty, _localizer)
            };
            // As in every save action, the instance is fetched per request rather than stored in a
            // field, so a UPS that has gone away is seen at once.
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The integer is sent as is; its unit is whatever the device expects for this
                // delay.
                result = OmronUPSApi.SetParentOutputDelayTime(upsInstance._UPSHandle, rdbData);
                if (result != 0)
                {
                    // The error path writes no history, so the log only lists values the device
                    // has accepted.
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // After is the plain number with no unit: rdbData 30 is logged as "30". The
                    // RBV entry below differs by adding a percent sign.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.RBD], After = rdbData.ToString(), IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Same fallback as the other save actions when no instance exists; nothing is sent
                // and nothing is logged.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }


        /// <summary>
        /// Stores rbvData on the UPS through SetMinimumBatteryLevelForPowerOn and logs it under
        /// RBV. The value is not range checked here, so a value outside what the device accepts is
        /// reported only through its return code.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveRbvData(int rbvData)
        {
            int result;
            // The message is prepared for RBV before the call; it says nothing about the value
            // itself.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.RBV, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // Only the device holds this setting; there is no database copy to keep in step.
                result = OmronUPSApi.SetMinimumBatteryLevelForPowerOn(upsInstance._UPSHandle, rbvData);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // After gets a percent sign appended: rbvData 40 is logged as "40%".
                    // IsDataWord stays false because the text is not a localization key.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.RBV], After = rbvData.ToString() + "%", IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // A missing instance leaves the device untouched and returns the NotNewestPage
                // result.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Writes the outlet A delay with SetOutputDelayTimeOfOutletA and logs it under OAD. Unlike
        /// outlets B and C, outlet A is never mirrored to the database, even when the instance sets
        /// NotSupportODOS.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveConcentAData(int concentA)
        {
            int result;
            // The success message names OAD; it is replaced only when the device returns a nonzero
            // code or no instance exists.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.OAD, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The delay goes only to the device; no database row is read or written on this
                // path.
                result = OmronUPSApi.SetOutputDelayTimeOfOutletA(upsInstance._UPSHandle, concentA);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // The new delay is logged as its plain decimal text, for example 120 as "120".
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OAD], After = concentA.ToString(), IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Same missing-instance result as every other save action.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Sets the outlet B delay on the UPS. When the instance sets NotSupportODOS, the value is
        /// also stored in OutputStartDelayTimeB of the ShutdownParameters row with Id 1, and the
        /// code keeps device and row in step: the row is saved only after the device accepts the
        /// value, and a later failure writes the old value back to the device.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveConcentBData(int concentB)
        {
            int result;
            // The OBD success message is set before any work; database and device errors overwrite
            // it below.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.OBD, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // NotSupportODOS chooses between the database-backed path and the device-only path
                // further down.
                if (upsInstance.NotSupportODOS)
                {
                    // DbLock serialises database work across requests. It is held across the
                    // device call as well, so two saves cannot interleave their read, write and
                    // revert steps.
                    lock (MvcGARBEMEXContext.DbLock)
                    {
                        // A new context per request, built from GetDbContextOptions and disposed
                        // at the end of the using block. Changes that are never saved are dropped
                        // with it.
                        using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                        {
                            // modify stays true until the old value has been read; the generic
                            // catch uses it to decide whether a revert is possible. temp then
                            // holds the old outlet B delay for that revert.
                            var modify = true;
                            var temp = 0;
                            try
                            {
                                // Single throws InvalidOperationException when no row, or more
                                // than one row, has Id 1. That happens before anything is sent to
                                // the device, so the first catch needs no revert.
                                var data = _context.ShutdownParameters.Single(sp => sp.Id == 1);
                                temp = data.OutputStartDelayTimeB;
                                // From here on temp is valid, so a failure in any later step can
                                // restore it on the device.
                                modify = false;
                                // Only the tracked entity changes here; the database is not
                                // written until SaveChanges below.
                                data.OutputStartDelayTimeB = concentB;

                                // The device is written while the new value is still unsaved, so a
                                // refusal leaves both sides on the old value.
                                result = OmronUPSApi.SetOutputDelayTimeOfOutletB(upsInstance._UPSHandle, concentB);
                                if (result != 0)
                                {
                                    // On a device error the changed entity is never saved and is
                                    // discarded with the context.
                                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                                }
                                else
                                {
                                    // Saved only after the device accepted the value. Worked case:
                                    // old delay 0, new 60; the device takes 60, SaveChanges throws
                                    // something other than InvalidOperationException, and the
                                    // generic catch sets the device back to 0.
                                    _context.SaveChanges();
                                    var datas = new List<HistoryData>();
                                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OBD], After = concentB.ToString(), IsDataWord = false });
                                    Logger.LoggingHistory(new HistoryLogger()
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Word.UPSSetting,
                                        Content = string.Empty,
                                        IsContentWord = false,
                                        Type = Word.Change,
                                        Datas = datas,
                                        UserName = PrivilegeController.GetLogin(_accessor)
                                    });
                                }
                            }
                            catch (InvalidOperationException)
                            {
                                // Reached when an InvalidOperationException is thrown anywhere in
                                // the try, most directly by Single above. This catch makes no
                                // device call and reports a database error.
                                webResult.result = -1;
                                webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                            }
                            catch
                            {
                                // Any other exception lands here. If the old value was captured,
                                // it is sent back to the device; that call's return code is not
                                // checked, and the response reports a database error in either
                                // case.
                                if (!modify)
                                {
                                    OmronUPSApi.SetOutputDelayTimeOfOutletB(upsInstance._UPSHandle, temp);
                                }
                                webResult.result = -1;
                                webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                            }
                        }
                    }
                }
                else
                {
                    // Without NotSupportODOS the database is not touched and the device alone
                    // holds outlet B's delay.
                    result = OmronUPSApi.SetOutputDelayTimeOfOutletB(upsInstance._UPSHandle, concentB);
                    if (result != 0)
                    {
                        CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                    }
                    else
                    {
                        var datas = new List<HistoryData>();
                        // After is the plain number, the same as on the database-backed path, so
                        // the log entry looks the same on both paths.
                        datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OBD], After = concentB.ToString(), IsDataWord = false });
                        Logger.LoggingHistory(new HistoryLogger()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.UPSSetting,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = datas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                }
            }
            else
            {
                // With no instance neither the device nor the database is touched.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Same flow as SaveConcentBData for outlet C: with NotSupportODOS the value is also kept
        /// in OutputStartDelayTimeC of the ShutdownParameters row with Id 1, saved only after the
        /// device accepts it; without it only the device is written.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveConcentCData(int concentC)
        {
            int result;
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.OCD, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The flag is read from the instance fetched above on each request, so the branch
                // follows the current UPS.
                if (upsInstance.NotSupportODOS)
                {
                    // Held from the row read to the end of logging, which keeps the captured old
                    // value consistent with the row while this request runs.
                    lock (MvcGARBEMEXContext.DbLock)
                    {
                        using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                        {
                            // modify true means no old value yet; once it is false, the generic
                            // catch will send temp back to the device.
                            var modify = true;
                            var temp = 0;
                            try
                            {
                                // A missing or duplicate Id 1 row throws InvalidOperationException
                                // here, before the device is written.
                                var data = _context.ShutdownParameters.Single(sp => sp.Id == 1);
                                // The old outlet C delay is captured before the entity is changed,
                                // so the revert below has the value the row held.
                                temp = data.OutputStartDelayTimeC;
                                modify = false;
                                data.OutputStartDelayTimeC = concentC;
                                // The device is written after the in-memory change but before the
                                // save; a nonzero code leaves the row unsaved.
                                result = OmronUPSApi.SetOutputDelayTimeOfOutletC(upsInstance._UPSHandle, concentC);
                                if (result != 0)
                                {
                                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                                }
                                else
                                {
                                    // Persists the change only on a zero device code; a failure
                                    // here, other than InvalidOperationException, leads to the
                                    // revert.
                                    _context.SaveChanges();
                                    var datas = new List<HistoryData>();
                                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OCD], After = concentC.ToString(), IsDataWord = false });
                                    Logger.LoggingHistory(new HistoryLogger()
                                    {
                                        DateTime = DateTime.Now,
                                        Category = Word.UPSSetting,
                                        Content = string.Empty,
                                        IsContentWord = false,
                                        Type = Word.Change,
                                        Datas = datas,
                                        UserName = PrivilegeController.GetLogin(_accessor)
                                    });
                                }
                            }
                            catch (InvalidOperationException)
                            {
                                // Handles InvalidOperationException from the try with a database
                                // error and no device call.
                                webResult.result = -1;
                                webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                            }
                            catch
                            {
                                // Writes the captured value back to the device when there is one,
                                // ignoring the result, and reports a database error.
                                if (!modify)
                                {
                                    OmronUPSApi.SetOutputDelayTimeOfOutletC(upsInstance._UPSHandle, temp);
                                }
                                webResult.result = -1;
                                webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                            }
                        }
                    }
                }
                else
                {
                    // Device-only path; nothing is stored in ShutdownParameters.
                    result = OmronUPSApi.SetOutputDelayTimeOfOutletC(upsInstance._UPSHandle, concentC);
                    if (result != 0)
                    {
                        CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                    }
                    else
                    {
                        var datas = new List<HistoryData>();
                        datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OCD], After = concentC.ToString(), IsDataWord = false });
                        Logger.LoggingHistory(new HistoryLogger()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.UPSSetting,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = datas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                }
            }
            else
            {
                // Missing instance: no device call, no database access, NotNewestPage result.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Enables or disables CSfCSn through SetColdStart. The flow matches SaveAfAnData: the
        /// message comes from the flag before the device call, and only a zero code writes history.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveColdStartData(bool enable)
        {
            int result;
            // The message field is left unset here and filled from the flag just below.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
            };
            if (enable)
                webResult.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsSettingController>(Word.CSfCSn, _localizer);
            else
                webResult.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsSettingController>(Word.CSfCSn, _localizer);
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // Sends the flag unchanged; the device return code decides the outcome.
                result = OmronUPSApi.SetColdStart(upsInstance._UPSHandle, enable);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // The new state is stored as the Enable or Disable key, so the log shows a
                    // word rather than true or false.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.CSfCSn], After = LocalizationDefine[enable ? Word.Enable : Word.Disable], IsDataWord = true });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // No instance means no device call and no history.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Switches ACAR by calling SetFourWeekTest; messages and history use the ACAR word while
        /// the device call is the four-week test setter.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SetACARData(bool enable)
        {
            int result;
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
            };
            // The enabled and disabled sentences are both built for ACAR; the flag picks which
            // one.
            if (enable)
                webResult.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsSettingController>(Word.ACAR, _localizer);
            else
                webResult.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsSettingController>(Word.ACAR, _localizer);
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // Only the device holds this setting; nothing is written to the database.
                result = OmronUPSApi.SetFourWeekTest(upsInstance._UPSHandle, enable);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // Logs the Enable or Disable key as After, with IsDataWord true.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.ACAR], After = LocalizationDefine[enable ? Word.Enable : Word.Disable], IsDataWord = true });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Missing instance falls back to NotNewestPage as elsewhere.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Switches FfFn by calling SetFunctionTest with the flag, then logs the new state as an
        /// Enable or Disable key.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveFfFnData(bool enable)
        {
            int result;
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
            };
            // The message is chosen from the flag before the device is called and stays unless the
            // call fails.
            if (enable)
                webResult.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsSettingController>(Word.FfFn, _localizer);
            else
                webResult.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsSettingController>(Word.FfFn, _localizer);
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The returned code is the only signal of success; 0 leads to logging.
                result = OmronUPSApi.SetFunctionTest(upsInstance._UPSHandle, enable);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // The history entry records the word key, not the boolean.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.FfFn], After = LocalizationDefine[enable ? Word.Enable : Word.Disable], IsDataWord = true });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Same missing-instance handling as the other toggles.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Sends the posted voltage integer unchanged to SetOutputVoltage. The history records that
        /// number under OUT without a unit, for example 230 as "230".
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveVoltageData(int voltage)
        {
            int result;
            // The success message for OUT is fixed before the call.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.OUT, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // No range check is made here; an unsupported voltage shows up only as a nonzero
                // return code.
                result = OmronUPSApi.SetOutputVoltage(upsInstance._UPSHandle, voltage);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // IsDataWord is false because After is the number's text rather than a
                    // localization key.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.OUT], After = voltage.ToString(), IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // With no instance the voltage is neither sent nor logged.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Sends the posted SensitivityMode to SetSensitivity. On success the mode is turned into
        /// its Word by SensitivityLocalizationConvert for the history; a mode that the converter
        /// does not list is logged with the Error word as its new value.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveSensitivityData(SensitivityMode mode)
        {
            int result;
            // The success message names SS only, not the chosen mode.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.SS, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The enum value is passed as is; the device return code decides the outcome.
                result = OmronUPSApi.SetSensitivity(upsInstance._UPSHandle, mode);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // Conversion happens only after the device accepted the mode, so a refused
                    // mode never reaches the converter.
                    SensitivityLocalizationConvert(mode, out Word wordMode);
                    // After holds the converted mode's LocalizationDefine key, marked with
                    // IsDataWord true.
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.SS], After = LocalizationDefine[wordMode], IsDataWord = true });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Missing instance: no device call and no log entry.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Sends the posted BuzzerMode to SetBuzzer. On success BuzzerLocalizationConvert picks the
        /// Word used in the history; a mode outside its three cases is logged as the Error word.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveBuzzerData(BuzzerMode data)
        {
            int result;
            // The success message names BsBaBfBn, the setting, not the chosen buzzer mode.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.BsBaBfBn, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The buzzer mode goes to the device unchanged; nothing is stored in the database.
                result = OmronUPSApi.SetBuzzer(upsInstance._UPSHandle, data);
                if (result != 0)
                {
                    CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                }
                else
                {
                    var datas = new List<HistoryData>();
                    // Conversion runs only on success, after the device accepted the mode.
                    BuzzerLocalizationConvert(data, out Word word);
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.BsBaBfBn], After = LocalizationDefine[word], IsDataWord = true });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // With no instance the buzzer mode is neither sent nor logged.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Sets the UPS installation date. A direct device success writes only history. If the
        /// device returns 3, the date is kept in UPSAndBatteryDates instead, in a row keyed by the
        /// serial number or, when the serial cannot be read with code 3, by the instance's
        /// UpsModel.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveDateOfUPSInstallation(string? data)
        {
            // A missing or empty value gives 400 before any device or database work.
            if (string.IsNullOrEmpty(data))
            {
                return BadRequest();
            }
            DateOnly date;
            try
            {
                // Only text in exactly the yyyy-MM-dd form is accepted; ParseExact also rejects
                // days that do not exist, such as month 02 with day 30, and both cases return 400.
                date = DateOnly.ParseExact(data, "yyyy-MM-dd");
            }
            catch
            {
                return BadRequest();
            }
            int result;
            // Built only after the input is valid, so bad input gets a plain 400 and never this
            // JSON result.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.DateOfUPSInstallation, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // Year, month and day are sent as separate integers taken from the parsed
                // DateOnly.
                result = OmronUPSApi.SetDateOfUPSInstallation(upsInstance._UPSHandle, date.Year, date.Month, date.Day);
                if (result != 0)
                {
                    // Code 3 is the only setter code that falls back to the database. Any other
                    // nonzero code from this setter gives an InvalidValue error without going
                    // through ConvertUPSErrorCode.
                    if (result == 3)
                    {
                        // result is reused for the serial read. A 0 keys the row by serial, a 3
                        // keys it by UpsModel, and any other code goes to ConvertUPSErrorCode,
                        // which then reports the serial read's code, not the setter's.
                        result = OmronUPSApi.GetSerialNumber(upsInstance._UPSHandle, out string? serial);
                        if (result == 0)
                        {
                            // All database work for the fallback runs under DbLock in a context
                            // that lives only for this block.
                            lock (MvcGARBEMEXContext.DbLock)
                            {
                                using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                                {
                                    try
                                    {
                                        // Single finds the row for this serial. With no match, or
                                        // more than one, it throws and the outer catch adds a new
                                        // row, so the first save for a serial creates the row.
                                        var upsBattery = _context.UPSAndBatteryDates.Single(d => d.SerialNumber == serial);
                                        try
                                        {
                                            // Only DateTimeOfConnectUPS changes; any battery date
                                            // already on the row is kept.
                                            upsBattery.DateTimeOfConnectUPS = date;
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfUPSInstallation], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // A failed save or log step is reported here as a
                                            // database error. Catching it at this level keeps it
                                            // out of the outer catch, which would otherwise try to
                                            // insert a second row.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            // The new row carries only the installation date and
                                            // the serial; its other fields take their defaults.
                                            _context.Add(new UPSAndBatteryDate()
                                            {
                                                DateTimeOfConnectUPS = date,
                                                SerialNumber = serial
                                            });
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfUPSInstallation], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // A failed insert is reported as a database error; the
                                            // device keeps whatever state the refused setter left
                                            // it in.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                }
                            }
                        }
                        else if (result == 3)
                        {
                            // Reached when the serial read itself returned 3; the row is then
                            // matched by the model name from the instance.
                            lock (MvcGARBEMEXContext.DbLock)
                            {
                                using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                                {
                                    try
                                    {
                                        // As above, zero or several rows with this ModelName make
                                        // Single throw, which leads to an insert.
                                        var upsBattery = _context.UPSAndBatteryDates.Single(d => d.ModelName == upsInstance.UpsModel);
                                        try
                                        {
                                            // Updates only the installation date on the row found
                                            // for the model.
                                            upsBattery.DateTimeOfConnectUPS = date;
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfUPSInstallation], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // Update failures stay inside this inner catch and are
                                            // reported as a database error.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            // The new row is keyed by ModelName and has no serial
                                            // number set.
                                            _context.Add(new UPSAndBatteryDate()
                                            {
                                                DateTimeOfConnectUPS = date,
                                                ModelName = upsInstance.UpsModel,
                                            });
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfUPSInstallation], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // A failed insert for the model-keyed row is reported
                                            // as a database error.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any serial read code other than 0 or 3 is translated for the
                            // response here, and no database work is done.
                            CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                        }
                    }
                    else
                    {
                        // Any setter code other than 0 or 3 ends here with an InvalidValue message
                        // and result -1.
                        webResult.result = -1;
                        webResult.type = _localizer[LocalizationDefine[Word.Error]];
                        webResult.message = _localizer[LocalizationDefine[Word.InvalidValue]];
                    }
                }
                else
                {
                    // On direct success the date is held only by the device and no row is written.
                    // In the yyyy/MM/dd format the slash stands for the current culture's date
                    // separator, so the logged text follows the server culture.
                    var datas = new List<HistoryData>();
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfUPSInstallation], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // With no instance the date is validated but neither sent nor stored.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// Same flow as SaveDateOfUPSInstallation, but calls SetDateOfBatteryReplacement and stores
        /// the fallback in the DateTimeOfBattery column of UPSAndBatteryDates.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveDateOfBatteryReplacement(string? data)
        {
            // Empty or missing input returns 400 with no JSON body.
            if (string.IsNullOrEmpty(data))
            {
                return BadRequest();
            }
            DateOnly date;
            try
            {
                // Accepts only yyyy-MM-dd; anything else, including an impossible day, returns
                // 400.
                date = DateOnly.ParseExact(data, "yyyy-MM-dd");
            }
            catch
            {
                return BadRequest();
            }
            int result;
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(Word.DateOfBatteryReplacement, string.Empty, _localizer)
            };
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The parsed year, month and day go to the device as three integers.
                result = OmronUPSApi.SetDateOfBatteryReplacement(upsInstance._UPSHandle, date.Year, date.Month, date.Day);
                if (result != 0)
                {
                    // Only code 3 triggers the database fallback; other nonzero codes return
                    // InvalidValue below.
                    if (result == 3)
                    {
                        // The serial read's code replaces result: 0 keys by serial, 3 keys by
                        // model, others go to ConvertUPSErrorCode.
                        result = OmronUPSApi.GetSerialNumber(upsInstance._UPSHandle, out string? serial);
                        if (result == 0)
                        {
                            lock (MvcGARBEMEXContext.DbLock)
                            {
                                using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                                {
                                    try
                                    {
                                        // No match or several matches make Single throw, and the
                                        // outer catch inserts a row for this serial.
                                        var upsBattery = _context.UPSAndBatteryDates.Single(d => d.SerialNumber == serial);
                                        try
                                        {
                                            // Only DateTimeOfBattery changes, so an installation
                                            // date stored on the same row is kept.
                                            upsBattery.DateTimeOfBattery = date;
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfBatteryReplacement], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // Save or log failures are caught here, keeping them
                                            // away from the insert in the outer catch.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            // The new row holds only the battery date and the
                                            // serial.
                                            _context.Add(new UPSAndBatteryDate()
                                            {
                                                DateTimeOfBattery = date,
                                                SerialNumber = serial,
                                            });
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfBatteryReplacement], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // A failed insert gives result -1 with the database
                                            // error message.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                }
                            }
                        }
                        else if (result == 3)
                        {
                            // Serial read returned 3; the row is keyed by the model name instead.
                            lock (MvcGARBEMEXContext.DbLock)
                            {

                                using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                                {
                                    try
                                    {
                                        // Looks the row up by ModelName; zero or several matches
                                        // lead to an insert.
                                        var upsBattery = _context.UPSAndBatteryDates.Single(d => d.ModelName == upsInstance.UpsModel);
                                        try
                                        {
                                            // Updates only the battery date on the model-keyed
                                            // row.
                                            upsBattery.DateTimeOfBattery = date;
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfBatteryReplacement], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // Update failures are reported as a database error
                                            // without trying an insert.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            // Inserts a model-keyed row with only the battery date
                                            // set.
                                            _context.Add(new UPSAndBatteryDate()
                                            {
                                                DateTimeOfBattery = date,
                                                ModelName = upsInstance.UpsModel,
                                            });
                                            _context.SaveChanges();
                                            var datas = new List<HistoryData>();
                                            datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfBatteryReplacement], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                                            Logger.LoggingHistory(new HistoryLogger()
                                            {
                                                DateTime = DateTime.Now,
                                                Category = Word.UPSSetting,
                                                Content = string.Empty,
                                                IsContentWord = false,
                                                Type = Word.Change,
                                                Datas = datas,
                                                UserName = PrivilegeController.GetLogin(_accessor)
                                            });
                                        }
                                        catch
                                        {
                                            // A failed insert reports a database error.
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other serial read codes are turned into the response by
                            // ConvertUPSErrorCode.
                            CommonDefine.ConvertUPSErrorCode<UpsSettingController>(result, webResult, _localizer);
                        }
                    }
                    else
                    {
                        // A setter code other than 0 or 3 gives the InvalidValue error.
                        webResult.result = -1;
                        webResult.type = _localizer[LocalizationDefine[Word.Error]];
                        webResult.message = _localizer[LocalizationDefine[Word.InvalidValue]];
                    }
                }
                else
                {
                    // Direct device success writes only history; no database row is touched.
                    var datas = new List<HistoryData>();
                    datas.Add(new HistoryData() { DataName = LocalizationDefine[Word.DateOfBatteryReplacement], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.UPSSetting,
                        Content = string.Empty,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
            }
            else
            {
                // Missing instance: NotNewestPage result, nothing stored.
                CommonDefine.NotNewestPage<UpsSettingController>(-1, webResult, _localizer);
            }
            return Json(webResult);
        }

        /// <summary>
        /// NonAction keeps this public method from being routed; it is reached through the three
        /// SaveDateOfEBMBattery actions, which supply the serial and the Word naming the battery.
        /// No device write is made: the date is kept only in UPSAndBatteryDates, keyed by
        /// serialNumber.
        /// </summary>
        [NonAction]
        public IActionResult SaveDateOfEBMBattery(string data, string serialNumber, Word ebmId)
        {
            // The wrappers pass data with the null-forgiving operator, so a null value still
            // reaches this check and yields 400.
            if (string.IsNullOrEmpty(data))
            {
                return BadRequest();
            }
            DateOnly date;
            try
            {
                // Same yyyy-MM-dd rule as the other date actions; bad text returns 400.
                date = DateOnly.ParseExact(data, "yyyy-MM-dd");
            }
            catch
            {
                return BadRequest();
            }
            // The message names the battery through ebmId, for example
            // DateOfExtendedBattery2Replacement.
            CommonWebResult webResult = new CommonWebResult
            {
                result = 0,
                type = _localizer[LocalizationDefine[Word.Information]],
                message = CommonDefine.MakeSentenceFor_IsUpdated<UpsSettingController>(ebmId, string.Empty, _localizer)
            };
            // All reads and writes for this date run under DbLock in a context used only here.
            lock (MvcGARBEMEXContext.DbLock)
            {

                using (var _context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        // An empty serialNumber, passed when the UPS gave a null serial, is looked
                        // up like any other key; with no match a row is added under it.
                        var upsBattery = _context.UPSAndBatteryDates.Single(d => d.SerialNumber == serialNumber);
                        try
                        {
                            // Writes the same DateTimeOfBattery column as
                            // SaveDateOfBatteryReplacement, on the row for this module's serial.
                            upsBattery.DateTimeOfBattery = date;
                            _context.SaveChanges();
                            var datas = new List<HistoryData>();
                            // DataName comes from ebmId, so the history shows which extended
                            // battery changed.
                            datas.Add(new HistoryData() { DataName = LocalizationDefine[ebmId], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                            Logger.LoggingHistory(new HistoryLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Word.UPSSetting,
                                Content = string.Empty,
                                IsContentWord = false,
                                Type = Word.Change,
                                Datas = datas,
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });
                        }
                        catch
                        {
                            // Save or log failures are reported as a database error and do not
                            // fall through to the insert.
                            webResult.result = -1;
                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        }
                    }
                    catch
                    {
                        try
                        {
                            // Creates the row with only the battery date and the serial.
                            _context.Add(new UPSAndBatteryDate()
                            {
                                DateTimeOfBattery = date,
                                SerialNumber = serialNumber,
                            });
                            _context.SaveChanges();
                            var datas = new List<HistoryData>();
                            datas.Add(new HistoryData() { DataName = LocalizationDefine[ebmId], After = date.ToString("yyyy/MM/dd"), IsDataWord = false });
                            Logger.LoggingHistory(new HistoryLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Word.UPSSetting,
                                Content = string.Empty,
                                IsContentWord = false,
                                Type = Word.Change,
                                Datas = datas,
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });
                        }
                        catch
                        {
                            // A failed insert gives result -1 with the database error message.
                            webResult.result = -1;
                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        }
                    }
                }
            }
            // Success and database errors both return the JSON result; only bad input returns 400.
            return Json(webResult);
        }

        /// <summary>
        /// Reads the EBM1 serial number from the UPS and hands the date to SaveDateOfEBMBattery. No
        /// instance, or a nonzero code from the serial read, gives 400 with no JSON body, unlike
        /// the save actions above.
        /// </summary>
        [Authorize]
        public IActionResult SaveDateOfEBMBattery1(string? data)
        {
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // The serial read's return code decides whether the date is processed at all.
                int result = OmronUPSApi.GetEBM1SerialNumber(upsInstance._UPSHandle, out string? serial);
                if (result == 0)
                {
                    // serial ?? string.Empty turns a null serial into an empty key for the
                    // database lookup.
                    return SaveDateOfEBMBattery(data!, serial ?? string.Empty, Word.DateOfExtendedBattery1Replacement);
                }
                return BadRequest();
            }
            return BadRequest();
        }

        /// <summary>
        /// Same as SaveDateOfEBMBattery1, using the EBM2 serial and the
        /// DateOfExtendedBattery2Replacement word.
        /// </summary>
        [Authorize]
        public IActionResult SaveDateOfEBMBattery2(string? data)
        {
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // A nonzero code from GetEBM2SerialNumber gives 400 and stores nothing.
                int result = OmronUPSApi.GetEBM2SerialNumber(upsInstance._UPSHandle, out string? serial);
                if (result == 0)
                {
                    return SaveDateOfEBMBattery(data!, serial ?? string.Empty, Word.DateOfExtendedBattery2Replacement);
                }
                return BadRequest();
            }
            return BadRequest();
        }

        /// <summary>
        /// Same as SaveDateOfEBMBattery1, using the EBM3 serial and the
        /// DateOfExtendedBattery3Replacement word.
        /// </summary>
        [Authorize]
        public IActionResult SaveDateOfEBMBattery3(string? data)
        {
            var upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance != null)
            {
                // A nonzero code from GetEBM3SerialNumber gives 400 and stores nothing.
                int result = OmronUPSApi.GetEBM3SerialNumber(upsInstance._UPSHandle, out string? serial);
                if (result == 0)
                {
                    return SaveDateOfEBMBattery(data!, serial ?? string.Empty, Word.DateOfExtendedBattery3Replacement);
                }
                return BadRequest();
            }
            return BadRequest();
        }


        /// <summary>
        /// Maps a sensitivity mode to the Word used as its history key. The three named modes map
        /// one to one, and any other value maps to Word.Error, so the out parameter is assigned on
        /// every path.
        /// </summary>
        public static void SensitivityLocalizationConvert(SensitivityMode inputMode, out Word outputMode)
        {
            switch (inputMode)
            {
                case SensitivityMode.SensitivityNormal: outputMode = Word.SensitivityNormal; break;
                case SensitivityMode.SensitivityLow: outputMode = Word.SensitivityLow; break;
                case SensitivityMode.SensitivityHigh: outputMode = Word.SensitivityHigh; break;
                default: outputMode = Word.Error; break;
            }
        }

        /// <summary>
        /// Maps a buzzer mode to the Word logged in history. AllDisable, DisableBackupAlarmOnly and
        /// AllEnable each have their own word; any other value gives Word.Error.
        /// </summary>
        public static void BuzzerLocalizationConvert(BuzzerMode buzzerMode, out Word word)
        {
            switch (buzzerMode)
            {
                case BuzzerMode.AllDisable: word = Word.BuzzerAllDisable; break;
                case BuzzerMode.DisableBackupAlarmOnly: word = Word.BuzzerDisableBackupAlarmOnly; break;
                case BuzzerMode.AllEnable: word = Word.BuzzerAllEnable; break;
                default: word = Word.Error; break;
            }

        }
    }
}
