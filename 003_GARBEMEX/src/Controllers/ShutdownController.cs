/*
 * Serves the shutdown settings pages and handles their form posts, which save the shutdown
 * parameters for the single-output and the A/B/C layouts, the UPS backup time, and the flags for
 * emergency-shutdown triggers, and which start an immediate shutdown. Each save follows the same
 * path. It first refuses bad or badly timed requests. It then pushes any backup-time change to the
 * single UPS, or to every redundant UPS. Under the shared MvcGARBEMEXContext.DbLock it loads one
 * settings row, copies each field that differs, collects a HistoryData before/after pair for it,
 * saves, and writes one history record attributed to the logged-in user. The actions read shared
 * state from UPSRedundant.IsRedundancyStarted and CommonDefine.RoleManagerInstance, and every
 * result goes back as a JSON CommonWebResult whose result 0 means success and a nonzero value
 * means failure or refusal.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MimeKit.Encodings;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Models.ShutdownData;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Every action carries [Authorize]. Settings actions build a CommonWebResult whose type and
    /// message are localized through _localizer, while the HistoryData entries they record hold the
    /// LocalizationDefine strings themselves, not translated ones.
    /// </summary>
    public class ShutdownController : Controller
    {
        /// <summary>
        /// Database context for the ShutdownParameters and ShutdownOptions tables. Each
        /// read-modify-save in this controller runs inside lock (MvcGARBEMEXContext.DbLock), so
        /// this context is only touched while that lock is held.
        /// </summary>
        private readonly MvcGARBEMEXContext _context;
        /// <summary>
        /// Turns LocalizationDefine keys into the user-facing text placed in result.type and
        /// result.message. History entries skip it and keep the raw LocalizationDefine strings,
        /// with IsDataWord marking which Before/After values are such words rather than literal
        /// numbers or comments.
        /// </summary>
        private readonly IStringLocalizer<ShutdownController> _localizer;
        /// <summary>
        /// Used only to resolve the current login through PrivilegeController.GetLogin, both for
        /// the Index view and for the UserName of each history record.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;

        /// <summary>
        /// Stores the three injected dependencies and does nothing else, so it is cheap to
        /// construct on every request.
        /// </summary>
        public ShutdownController(MvcGARBEMEXContext context, IStringLocalizer<ShutdownController> localizer, IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        // GET: Shutdown
        [Authorize]
        public IActionResult Index()
        {
            ShutdownData? shutdownData = new ShutdownData();

            // The view gets the login name through ViewData["login"] and receives no model object.
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            // Returns the default Index view. Settings are read and changed through the partial
            // views and the POST actions below.
            return View();
        }

        // GET: ShutdownDetails
        [Authorize]
        public IActionResult ShutdownDetails()
        {
            // Returns the ShutdownDetails partial view with no model and no ViewData entries.
            return PartialView();
        }

        // GET: ShutdownOption
        [Authorize]
        public IActionResult ShutdownOptions()
        {
            // Returns the ShutdownOptions partial view, again with no model or ViewData.
            return PartialView();
        }

        /// <summary>
        /// Saves the single-output parameter set (modes, wait time, SingleOutputTime,
        /// SingleComments, OS shutdown expectation time). Before touching the database it sets the
        /// UPS backup time to 0 on the single UPS, or on every redundant UPS. It then diffs the
        /// posted ShutdownParameter against the stored row with the same Id and saves only when
        /// something differs.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveOneConcentMode1Data(ShutdownParameter shutdown)
        {
            // May return null. That case is rejected only when redundancy is not running, because
            // in redundant mode the per-instance loop below uses UPSRedundant.Instances instead of
            // this value.
            UPSInstance upsInstance = UPSInstance.GetUPSInstance();

            // With redundancy started, both null checks are skipped and the request goes on to the
            // shutdown-in-progress check.
            if(UPSRedundant.IsRedundancyStarted is false)
            {
                if (shutdown == null || upsInstance == null)
                {
                    return BadRequest();
                }
            }

            // model is set inside the lock. historyDatas collects every before/after pair for one
            // history record, and isChange decides whether SaveChanges and logging run at all.
            ShutdownParameter model;
            List<HistoryData> historyDatas = new List<HistoryData>();
            bool isChange = false;
            CommonWebResult result = new CommonWebResult();

            // While a shutdown is running, the request is refused with result -1 before any UPS
            // call or database access, so nothing is changed.
            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                result.result = -1;
                result.type = _localizer[LocalizationDefine[Word.Error]];
                result.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];

                return Json(result);
            }

            int reply;

            // The UPS-side step runs before the database is read. A later lookup or save failure
            // does not undo the backup time written here.
            if (UPSRedundant.IsRedundancyStarted is false)
            {
                // Writes backup time 0 to the single UPS. Reply 0 and reply 3 both let the save
                // continue; any other reply is turned into an error result and returned at once.
                // For example, reply 3 falls through both ifs to the lock, while reply 5 reaches
                // ConvertUPSErrorCode and the database is never opened.
                reply = OmronUPSApi.SetBackupTime(upsInstance._UPSHandle, 0);
                if (reply != 3)
                {
                    if (reply != 0)
                    {
                        // ConvertUPSErrorCode fills result with the localized error for this reply
                        // code, so the JSON returned next carries the UPS error and not a database
                        // message.
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }
                }
            }
            else
            {
                // Each non-null redundant instance gets backup time 0 in list order. The first
                // reply other than 0 or 3 ends the request, and instances already written earlier
                // in the loop keep the new value.
                foreach (UPSInstance instance in UPSRedundant.Instances)
                {
                    if (instance is null) continue;

                    reply = OmronUPSApi.SetBackupTime(instance._UPSHandle, 0);
                    // This is the same acceptance rule as the single-UPS branch, written as one
                    // condition: only replies other than 0 and 3 abort.
                    if ((reply != 3) && (reply != 0))
                    {
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }
                }
            }

            // DbLock is a static object shared by every request. Holding it over the read, the
            // field copies and SaveChanges keeps two concurrent saves from interleaving on the
            // same row. The early return inside still releases the lock, because lock exits on
            // return.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
					{
                    // Single throws InvalidOperationException when no row, or more than one row,
                    // has the posted Id. That case is caught below and reported as a database
                    // error with result -1.
                    model = _context.ShutdownParameters.Single(sd => sd.Id == shutdown.Id);
                }
                catch (InvalidOperationException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];

                    return Json(result);
                }

                // The history entry for this field is always the fixed pair CustomizeShutdownMode
                // to NormalShutdownMode, whatever the two numbers are. Only the stored value comes
                // from the request.
                if (model.UpsShutdownMode != shutdown.UpsShutdownMode)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OperationMode],
                        Before = LocalizationDefine[Word.CustomizeShutdownMode],
                        After = LocalizationDefine[Word.NormalShutdownMode],
                        IsDataWord = true
                    });

                    model.UpsShutdownMode = shutdown.UpsShutdownMode;
                }

                if (model.OsShutdownMode != shutdown.OsShutdownMode)
                {
                    isChange = true;

                    // An old value of 1 is recorded as Hibernate becoming Shutdown, and any other
                    // old value as Shutdown becoming Hibernate. For example, old 1 and new 0 give
                    // Hibernate to Shutdown; old 0 and new 1 give Shutdown to Hibernate.
                    if (model.OsShutdownMode == 1)
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.OSShutdownMode],
                            Before = LocalizationDefine[Word.Hibernate],
                            After = LocalizationDefine[Word.Shutdown],
                            IsDataWord = true
                        });
                    }
                    else
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.OSShutdownMode],
                            Before = LocalizationDefine[Word.Shutdown],
                            After = LocalizationDefine[Word.Hibernate],
                            IsDataWord = true
                        });
                    }

                    model.OsShutdownMode = shutdown.OsShutdownMode;
                }

                // Numeric fields are recorded as their ToString text with IsDataWord false, so
                // history shows the literal numbers, for example Before "30", After "60".
                if (model.WaitTime != shutdown.WaitTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.DelayTime],
                        Before = model.WaitTime.ToString(),
                        After = shutdown.WaitTime.ToString(),
                        IsDataWord = false
                    });

                    model.WaitTime = shutdown.WaitTime;
                }

                // SingleOutputTime uses the same numeric before/after pattern as WaitTime.
                if (model.SingleOutputTime != shutdown.SingleOutputTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OutputStopTime],
                        Before = model.SingleOutputTime.ToString(),
                        After = shutdown.SingleOutputTime.ToString(),
                        IsDataWord = false
                    });

                    model.SingleOutputTime = shutdown.SingleOutputTime;
                }

                // A null posted comment is treated as an empty string before comparing, so null
                // against a stored empty string is no change. When there is a change, After
                // records the raw posted value, which can be null, while the stored value is
                // normalised.
                if (model.SingleComments != (shutdown.SingleComments ?? string.Empty))
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.Comments],
                        Before = model.SingleComments,
                        After = shutdown.SingleComments,
                        IsDataWord = false
                    });

                    // After this assignment the stored SingleComments is never null, which keeps
                    // the comparison above well defined on later saves.
                    model.SingleComments = shutdown.SingleComments ?? string.Empty;
                }

                // OsShutdownExpectationTime is numeric and recorded the same way as WaitTime.
                if (model.OsShutdownExpectationTime != shutdown.OsShutdownExpectationTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OsShutdownExpectationTime],
                        Before = model.OsShutdownExpectationTime.ToString(),
                        After = shutdown.OsShutdownExpectationTime.ToString(),
                        IsDataWord = false
                    });

                    model.OsShutdownExpectationTime = shutdown.OsShutdownExpectationTime;
                }



                // SaveChanges runs only when at least one field differed. On success the result
                // carries the localized "updated" sentence for ShutdownSet, and one history record
                // holds every collected entry.
                if (isChange)
                {
                    try
                    {
                        // Persists the changes made to the tracked model. If it throws
                        // DbUpdateException, the catch below reports a database error and no
                        // history record is written, because logging comes after this call.
                        _context.SaveChanges();

                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsUpdated<ShutdownController>(Word.ShutdownSet, string.Empty, _localizer);

                        // One record per save: Category ShutdownSet, Type Change, empty Content,
                        // with the per-field details in Datas and the current login as UserName.
                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.ShutdownSet,
                            Content = string.Empty,
                            Type = Word.Change,
                            Datas = historyDatas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    catch (DbUpdateException)
                    {
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // When nothing differed, the result is still success (0) with
                    // NothingHasChange, and there is no save or history. The UPS backup-time reset
                    // above has still happened.
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                }
            }

            return Json(result);
        }

        /// <summary>
        /// Saves the three-part parameter set: modes, wait time, ConcentATime/BTime/CTime, the
        /// CloseConcent*Timing choices, the A/B/C comments and the OS shutdown expectation time. It
        /// follows the same UPS-first, then lock-and-diff path as SaveOneConcentMode1Data.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveThreeConcentMode1Data(ShutdownParameter shutdown)
        {
            // As in the single-output save, a null instance matters only when redundancy is not
            // started.
            UPSInstance upsInstance = UPSInstance.GetUPSInstance();

            if (UPSRedundant.IsRedundancyStarted is false)
            {
                if (shutdown == null || upsInstance == null)
                {
                    return BadRequest();
                }
            }

            ShutdownParameter model;
            List<HistoryData> historyDatas = new List<HistoryData>();
            bool isChange = false;
            CommonWebResult result = new CommonWebResult();

            // Refuses while a shutdown is running. Here the refusal carries result 1, where the
            // single-output save uses -1, so callers checking for nonzero treat both as failure.
            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                result.result = 1;
                result.type = _localizer[LocalizationDefine[Word.Error]];
                result.message = _localizer[LocalizationDefine[Word.FailedWhileShutdownProcessing]];

                return Json(result);
            }

            int reply;

            // Resets the backup time to 0 before reading the row and accepts reply 0 or 3, the
            // same as the single-output save. The UPS change stays in place even if the row lookup
            // then fails.
            if (UPSRedundant.IsRedundancyStarted is false)
            {
                reply = OmronUPSApi.SetBackupTime(upsInstance._UPSHandle, 0);
                if (reply != 3)
                {
                    if (reply != 0)
                    {
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }
                }
            }
            else
            {
                // Redundant branch: each non-null instance is written in turn, and the first
                // unacceptable reply returns its converted error.
                foreach (UPSInstance instance in UPSRedundant.Instances)
                {
                    if (instance is null) continue;

                    reply = OmronUPSApi.SetBackupTime(instance._UPSHandle, 0);
                    if ((reply != 3) && (reply != 0))
                    {
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }
                }
            }

            // The whole diff-and-save runs under the shared DbLock.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // A missing or duplicated Id makes Single throw, which becomes a
                    // database-error result.
                    model = _context.ShutdownParameters.Single(sd => sd.Id == shutdown.Id);
                }
                catch (InvalidOperationException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];

                    return Json(result);
                }

                // Same fixed CustomizeShutdownMode to NormalShutdownMode history pair as in the
                // single-output save.
                if (model.UpsShutdownMode != shutdown.UpsShutdownMode)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OperationMode],
                        Before = LocalizationDefine[Word.CustomizeShutdownMode],
                        After = LocalizationDefine[Word.NormalShutdownMode],
                        IsDataWord = true
                    });

                    model.UpsShutdownMode = shutdown.UpsShutdownMode;
                }

                if (model.OsShutdownMode != shutdown.OsShutdownMode)
                {
                    isChange = true;

                    // Old value 1 is recorded as Hibernate, any other old value as Shutdown, and
                    // the new state gets the opposite label.
                    if (model.OsShutdownMode == 1)
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.OSShutdownMode],
                            Before = LocalizationDefine[Word.Hibernate],
                            After = LocalizationDefine[Word.Shutdown],
                            IsDataWord = true
                        });
                    }
                    else
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.OSShutdownMode],
                            Before = LocalizationDefine[Word.Shutdown],
                            After = LocalizationDefine[Word.Hibernate],
                            IsDataWord = true
                        });
                    }

                    model.OsShutdownMode = shutdown.OsShutdownMode;
                }

                // WaitTime is shared with the single-output layout and is recorded as numeric
                // text.
                if (model.WaitTime != shutdown.WaitTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.DelayTime],
                        Before = model.WaitTime.ToString(),
                        After = shutdown.WaitTime.ToString(),
                        IsDataWord = false
                    });

                    model.WaitTime = shutdown.WaitTime;
                }

                // Per-outlet stop times are compared and recorded one by one, each with its own
                // DataName (A, B, C), so one save can add up to three such entries.
                if (model.ConcentATime != shutdown.ConcentATime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OutputStopTimeOfOutletA],
                        Before = model.ConcentATime.ToString(),
                        After = shutdown.ConcentATime.ToString(),
                        IsDataWord = false
                    });

                    model.ConcentATime = shutdown.ConcentATime;
                }

                // B follows the same numeric pattern as A.
                if (model.ConcentBTime != shutdown.ConcentBTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OutputStopTimeOfOutletB],
                        Before = model.ConcentBTime.ToString(),
                        After = shutdown.ConcentBTime.ToString(),
                        IsDataWord = false
                    });

                    model.ConcentBTime = shutdown.ConcentBTime;
                }

                // C follows the same numeric pattern as A.
                if (model.ConcentCTime != shutdown.ConcentCTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OutputStopTimeOfOutletC],
                        Before = model.ConcentCTime.ToString(),
                        After = shutdown.ConcentCTime.ToString(),
                        IsDataWord = false
                    });

                    model.ConcentCTime = shutdown.ConcentCTime;
                }

                // Countdown timing for A: an old value of 0 is labelled AfterDelay and any other
                // old value AfterSmartTaskComplete. For example, old 0 and new 1 record AfterDelay
                // to AfterSmartTaskComplete; old 1 and new 0 record the reverse.
                if (model.CloseConcentATiming != shutdown.CloseConcentATiming)
                {
                    isChange = true;

                    if (model.CloseConcentATiming == 0)
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletA],
                            Before = LocalizationDefine[Word.AfterDelay],
                            After = LocalizationDefine[Word.AfterSmartTaskComplete],
                            IsDataWord = true
                        });
                    }
                    else
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletA],
                            Before = LocalizationDefine[Word.AfterSmartTaskComplete],
                            After = LocalizationDefine[Word.AfterDelay],
                            IsDataWord = true
                        });
                    }

                    model.CloseConcentATiming = shutdown.CloseConcentATiming;
                }

                // B uses the same 0/other labelling as A.
                if (model.CloseConcentBTiming != shutdown.CloseConcentBTiming)
                {
                    isChange = true;

                    if (model.CloseConcentBTiming == 0)
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletB],
                            Before = LocalizationDefine[Word.AfterDelay],
                            After = LocalizationDefine[Word.AfterSmartTaskComplete],
                            IsDataWord = true
                        });
                    }
                    else
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletB],
                            Before = LocalizationDefine[Word.AfterSmartTaskComplete],
                            After = LocalizationDefine[Word.AfterDelay],
                            IsDataWord = true
                        });
                    }

                    model.CloseConcentBTiming = shutdown.CloseConcentBTiming;
                }

                // C uses the same 0/other labelling as A.
                if (model.CloseConcentCTiming != shutdown.CloseConcentCTiming)
                {
                    isChange = true;

                    if (model.CloseConcentCTiming == 0)
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletC],
                            Before = LocalizationDefine[Word.AfterDelay],
                            After = LocalizationDefine[Word.AfterSmartTaskComplete],
                            IsDataWord = true
                        });
                    }
                    else
                    {
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.CountdownStartTimingOfOutletC],
                            Before = LocalizationDefine[Word.AfterSmartTaskComplete],
                            After = LocalizationDefine[Word.AfterDelay],
                            IsDataWord = true
                        });
                    }

                    model.CloseConcentCTiming = shutdown.CloseConcentCTiming;
                }

                // A null posted comment is compared as empty and stored as empty, while History
                // After keeps the raw posted value. The same rule applies to the B and C comments
                // below.
                if (model.AComments != (shutdown.AComments ?? string.Empty))
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CommentsOfOutletA],
                        Before = model.AComments,
                        After = shutdown.AComments,
                        IsDataWord = false
                    });

                    model.AComments = shutdown.AComments ?? string.Empty;
                }

                // Same null-to-empty rule for the B comment.
                if (model.BComments != (shutdown.BComments ?? string.Empty))
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CommentsOfOutletB],
                        Before = model.BComments,
                        After = shutdown.BComments,
                        IsDataWord = false
                    });

                    model.BComments = shutdown.BComments ?? string.Empty;
                }

                // Same null-to-empty rule for the C comment.
                if (model.CComments != (shutdown.CComments ?? string.Empty))
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.CommentsOfOutletC],
                        Before = model.CComments,
                        After = shutdown.CComments,
                        IsDataWord = false
                    });

                    model.CComments = shutdown.CComments ?? string.Empty;
                }

                // Numeric field, recorded as ToString text.
                if (model.OsShutdownExpectationTime != shutdown.OsShutdownExpectationTime)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OsShutdownExpectationTime],
                        Before = model.OsShutdownExpectationTime.ToString(),
                        After = shutdown.OsShutdownExpectationTime.ToString(),
                        IsDataWord = false
                    });

                    model.OsShutdownExpectationTime = shutdown.OsShutdownExpectationTime;
                }

                // Saves and writes one history record only when a field changed. DbUpdateException
                // gives a database-error result and no record.
                if (isChange)
                {
                    try
                    {
                        _context.SaveChanges();

                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsUpdated<ShutdownController>(Word.ShutdownSet, string.Empty, _localizer);

                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.ShutdownSet,
                            Content = string.Empty,
                            Type = Word.Change,
                            Datas = historyDatas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    catch (DbUpdateException)
                    {
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // Nothing differed, so the result is success with NothingHasChange, and there
                    // is no save or history.
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                }
            }

            return Json(result);
        }

        /// <summary>
        /// Applies a new UPS backup time and the UpsShutdownMode flag. These arrive as three
        /// separate form values, not a model. The backup time goes to the UPS hardware, the mode
        /// goes to the ShutdownParameters row with the given Id, and one history record can cover
        /// both.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveBackupData(int Id, int BackupTime, int UpsShutdownMode)
        {
            UPSInstance upsInstance = UPSInstance.GetUPSInstance();

            // BadRequest is returned only when redundancy is off and no UPS instance exists. In
            // redundant mode the method goes on with upsInstance possibly null.
            if ((UPSRedundant.IsRedundancyStarted is false) && (upsInstance == null))
            {
                return BadRequest();
            }

            CommonWebResult result = new CommonWebResult();

            // Because of && short-circuiting, upsInstance is dereferenced only when redundancy is
            // off, and the check above has already ensured it is non-null. While that UPS reports
            // Word.BatteryOutput as its power status, the save is refused with result 1 and
            // ACFailSaveDataInvalid. Redundant mode does not make this check.
            if ((UPSRedundant.IsRedundancyStarted is false) && 
                (upsInstance.UPSPowerStatus == Word.BatteryOutput))
            {
                result.result = 1;
                result.type = _localizer[LocalizationDefine[Word.Error]];
                result.message = _localizer[LocalizationDefine[Word.ACFailSaveDataInvalid]];

                return Json(result);
            }

            ShutdownParameter model;
            List<HistoryData> historyDatas = new List<HistoryData>();

            // isShutdownModeChange records that the UPS-side backup time changed, so a history
            // record is written even when the database row needs no update. isChange tracks only
            // the database field.
            bool isShutdownModeChange = false;
            bool isChange = false;

            int backupTimeFromUPS;
            int reply = 0;

            if (UPSRedundant.IsRedundancyStarted is false)
            {
                // Reads the current backup time from the single UPS. If the reply is 3, the whole
                // comparison block is skipped: nothing is written to the UPS, no history entry is
                // added and isShutdownModeChange stays false. Any other nonzero reply returns an
                // error.
                reply = OmronUPSApi.GetBackupTimeSetting(upsInstance._UPSHandle, out backupTimeFromUPS);
                if (reply != 3)
                {
                    if (reply != 0)
                    {
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }

                    // The UPS is written only when the requested value differs from what it
                    // reported. This inner write accepts reply 0 only, unlike the reset calls in
                    // the Mode1 saves, which also accept 3.
                    if (backupTimeFromUPS != BackupTime)
                    {
                        reply = OmronUPSApi.SetBackupTime(upsInstance._UPSHandle, BackupTime);
                        if (reply != 0)
                        {
                            CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                            return Json(result);
                        }

                        // There are three history shapes. When the UPS read 0 and 600 is
                        // requested, the entries are a stop-mode entry RunUntilBatteryRunsOut to
                        // MaximumBackupTime plus a MaximumBackupTime entry with After "600" and no
                        // Before.
                        if (backupTimeFromUPS == 0)
                        {
                            historyDatas.Add(new HistoryData
                            {
                                DataName = LocalizationDefine[Word.UPSStopMode],
                                Before = LocalizationDefine[Word.RunUntilBatteryRunsOut],
                                After = LocalizationDefine[Word.MaximumBackupTime],
                                IsDataWord = true
                            });

                            historyDatas.Add(new HistoryData
                            {
                                DataName = LocalizationDefine[Word.MaximumBackupTime],
                                After = BackupTime.ToString(),
                                IsDataWord = false
                            });
                        }
                        else
                        {
                            // When the UPS read 600 and 0 is requested, only the stop-mode entry
                            // MaximumBackupTime to RunUntilBatteryRunsOut is added. When it read
                            // 600 and 900 is requested, one numeric entry records "600" to "900".
                            if (BackupTime == 0)
                            {
                                historyDatas.Add(new HistoryData
                                {
                                    DataName = LocalizationDefine[Word.UPSStopMode],
                                    Before = LocalizationDefine[Word.MaximumBackupTime],
                                    After = LocalizationDefine[Word.RunUntilBatteryRunsOut],
                                    IsDataWord = true
                                });
                            }
                            else
                            {
                                historyDatas.Add(new HistoryData
                                {
                                    DataName = LocalizationDefine[Word.MaximumBackupTime],
                                    Before = backupTimeFromUPS.ToString(),
                                    After = BackupTime.ToString(),
                                    IsDataWord = false
                                });
                            }
                        }

                        // Set only after a successful write, so an unchanged backup time leaves
                        // this false.
                        isShutdownModeChange = true;
                    }
                }
            }
            else
            {
                // In redundant mode the requested value goes to every non-null instance without
                // reading the current setting first. Reply 0 or 3 is accepted, and the first other
                // reply returns its error, leaving earlier instances already changed.
                foreach (UPSInstance instance in UPSRedundant.Instances)
                {
                    if (instance is null) continue;

                    reply = OmronUPSApi.SetBackupTime(instance._UPSHandle, BackupTime);
                    if ((reply != 3) && (reply != 0))
                    {
                        CommonDefine.ConvertUPSErrorCode<ShutdownController>(reply, result, _localizer);

                        return Json(result);
                    }
                }

                // Because nothing was read, the redundant path always counts as a change and a
                // history record will be written even if every UPS already held this value.
                isShutdownModeChange = true;

                // With no read value there is no Before. A request of 0 records only the new stop
                // mode, and any other value records only the new maximum backup time.
                if (BackupTime == 0)
                {
                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.UPSStopMode],
                        After = LocalizationDefine[Word.RunUntilBatteryRunsOut],
                        IsDataWord = true
                    });
                }
                else
                {
                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.MaximumBackupTime],
                        After = BackupTime.ToString(),
                        IsDataWord = false
                    });
                }
            }

            // The database part runs under the shared DbLock after all UPS calls have finished.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // Looks up by the posted Id. Zero or several matches give a database-error
                    // result, even though the UPS may already have been updated above.
                    model = _context.ShutdownParameters.Single(sd => sd.Id == Id);
                }
                catch (InvalidOperationException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];

                    return Json(result);
                }

                // When the mode differs, the recorded pair is always NormalShutdownMode to
                // CustomizeShutdownMode and the posted number is stored.
                if (model.UpsShutdownMode != UpsShutdownMode)
                {
                    isChange = true;

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.OperationMode],
                        Before = LocalizationDefine[Word.NormalShutdownMode],
                        After = LocalizationDefine[Word.CustomizeShutdownMode],
                        IsDataWord = true
                    });

                    model.UpsShutdownMode = UpsShutdownMode;
                }

                // If the row changed, it is saved and one history record is written. That record
                // also contains any backup-time entries collected before the lock.
                if (isChange)
                {
                    try
                    {
                        _context.SaveChanges();

                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsUpdated<ShutdownController>(Word.ShutdownSet, string.Empty, _localizer);

                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.ShutdownSet,
                            Content = string.Empty,
                            Type = Word.Change,
                            Datas = historyDatas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    catch (DbUpdateException)
                    {
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // If the row is unchanged but the UPS backup time changed, the method skips
                    // SaveChanges, still returns the "updated" message and logs the backup-time
                    // entries.
                    if (isShutdownModeChange)
                    {
                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsUpdated<ShutdownController>(Word.ShutdownSet, string.Empty, _localizer);

                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.ShutdownSet,
                            Content = string.Empty,
                            Type = Word.Change,
                            Datas = historyDatas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    else
                    {
                        // Neither the UPS value nor the row changed, so the result is success with
                        // NothingHasChange and no history.
                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    }  
                }
            }

            return Json(result);
        }

        /// <summary>
        /// Called for a flag that changed, with its new value. The name plus Word.Split is appended
        /// to log when the new value is true, otherwise (false or null) to oldLog. Together with
        /// HistoryNoChangeLogMaker this makes oldLog the list of items enabled before and log the
        /// list enabled after. For example, a flag going from false to true appears only in log,
        /// and one going from true to false only in oldLog.
        /// </summary>
        private void HistoryLogMaker(ref string log, ref string oldLog, in Word option, in bool? enable)
        {
            if (enable == true)
            {
                log = log + LocalizationDefine[option] + LocalizationDefine[Word.Split];
            }
            else
            {
                oldLog = oldLog + LocalizationDefine[option] + LocalizationDefine[Word.Split];
            }
        }

        /// <summary>
        /// Called for an unchanged flag with its stored value. An enabled flag is appended to both
        /// lists because it was on before and after; false or null adds nothing. For example,
        /// Overload unchanged true with FanAbnormal changed to true gives log "Overload S
        /// FanAbnormal S" and oldLog "Overload S", where S is the separator.
        /// </summary>
        private void HistoryNoChangeLogMaker(ref string log, ref string oldLog, in Word option, in bool? enable)
        {
            if (enable == true)
            {
                log = log + LocalizationDefine[option] + LocalizationDefine[Word.Split];
                oldLog = oldLog + LocalizationDefine[option] + LocalizationDefine[Word.Split];
            }
        }

        /// <summary>
        /// Saves the flags that select which UPS and battery conditions trigger a shutdown, all in
        /// one ShutdownOptions row. Flags are handled in groups. For each group that had at least
        /// one change, a single HistoryData with IsArray true lists the enabled items before and
        /// after.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult SaveShutdownOption(ShutdownOption option)
        {
            // A null option gives BadRequest. Unlike the parameter saves, this action makes no UPS
            // call and does not check for a shutdown in progress.
            if(option is null) return BadRequest();

            ShutdownOption model;
            List<HistoryData> historyDatas = new List<HistoryData>();
            bool isChange = false;
            CommonWebResult result = new CommonWebResult();

            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // The options table is read through the fixed row Id 1, not an Id from the
                    // request. Any exception from the lookup, not just InvalidOperationException,
                    // returns a database error with result 1.
                    model = _context.ShutdownOptions.Single(sd => sd.Id == 1);
                }
                catch (Exception)
                {
                    result.result = 1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];

                    return Json(result);
                }

                // log and oldLog are reused for each group and reset between groups; pos holds the
                // index of the trailing separator while trimming.
                string log = string.Empty;
                string oldLog = string.Empty;
                int pos;

                // The first group contains only BatteryLow and is recorded under the
                // EmergencyShutdown name.
                bool isUPSBodyErrorChange = false;

                // The flags are compared as bool?, so null and false are unequal. A stored null
                // with a posted false counts as a change, and HistoryLogMaker puts the name in the
                // Before list.
                if (model.BatteryLow != option.BatteryLow)
                {
                    isChange = true;
                    isUPSBodyErrorChange = true;

                    // Passes the posted value so the name lands in After when now enabled, or in
                    // Before when now disabled.
                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryLow, option.BatteryLow);

                    model.BatteryLow = option.BatteryLow;
                }
                else
                {
                    // Passes the stored value, which equals the posted one here, so an enabled
                    // flag is listed on both sides.
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryLow, model.BatteryLow);
                }

                // The group entry is added only if a flag in it changed. The last Split appended
                // is the trailing one, and Remove(pos) cuts it off. For example "A S B S" becomes
                // "A S B". An empty list, as when the only flag was switched off, has pos -1 and
                // stays empty.
                if (isUPSBodyErrorChange)
                {
                    pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) log = log.Remove(pos);

                    pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) oldLog = oldLog.Remove(pos);

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.EmergencyShutdown],
                        Before = oldLog,
                        After = log,
                        IsDataWord = true,
                        IsArray = true
                    });
                }

                // Clears both lists so the next group's entry does not include BatteryLow.
                log = string.Empty;
                oldLog = string.Empty;

                // This group has ten flags, from UPSFaultDetect to FanAbnormal, and is recorded
                // under UpsBodyError. Each changed flag sets both isChange and the group flag;
                // unchanged ones only add to the lists.
                bool isUpsBodyError = false;

                if (model.UPSFaultDetect != option.UPSFaultDetect)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    // Changed-flag case: name goes to After or Before according to the posted
                    // value.
                    HistoryLogMaker(ref log, ref oldLog, Word.UPSFaultDetect, option.UPSFaultDetect);

                    model.UPSFaultDetect = option.UPSFaultDetect;
                }
                else
                {
                    // Unchanged-flag case: name goes to both lists only if the stored value is
                    // true.
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.UPSFaultDetect, model.UPSFaultDetect);
                }

                if (model.BatteryDisconnect != option.BatteryDisconnect)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryDisconnect, option.BatteryDisconnect);

                    model.BatteryDisconnect = option.BatteryDisconnect;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryDisconnect, model.BatteryDisconnect);
                }

                if (model.Overload != option.Overload)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.Overload, option.Overload);

                    model.Overload = option.Overload;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.Overload, model.Overload);
                }

                if (model.OutputVoltageOver != option.OutputVoltageOver)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.OutputVoltageOver, option.OutputVoltageOver);

                    model.OutputVoltageOver = option.OutputVoltageOver;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.OutputVoltageOver, model.OutputVoltageOver);
                }

                if (model.OutputVoltageLow != option.OutputVoltageLow)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.OutputVoltageLow, option.OutputVoltageLow);

                    model.OutputVoltageLow = option.OutputVoltageLow;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.OutputVoltageLow, model.OutputVoltageLow);
                }

                if (model.OutputShortAbnormal != option.OutputShortAbnormal)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.OutputShortAbnormal, option.OutputShortAbnormal);

                    model.OutputShortAbnormal = option.OutputShortAbnormal;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.OutputShortAbnormal, model.OutputShortAbnormal);
                }

                if (model.DCBusVoltageAbnormal != option.DCBusVoltageAbnormal)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.DCBusVoltageAbnormal, option.DCBusVoltageAbnormal);

                    model.DCBusVoltageAbnormal = option.DCBusVoltageAbnormal;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.DCBusVoltageAbnormal, model.DCBusVoltageAbnormal);
                }

                if (model.TransformerAbnormal != option.TransformerAbnormal)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.TransformerAbnormal, option.TransformerAbnormal);

                    model.TransformerAbnormal = option.TransformerAbnormal;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.TransformerAbnormal, model.TransformerAbnormal);
                }

                if (model.OverTemperature != option.OverTemperature)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.OverTemperature, option.OverTemperature);

                    model.OverTemperature = option.OverTemperature;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.OverTemperature, model.OverTemperature);
                }

                if (model.FanAbnormal != option.FanAbnormal)
                {
                    isChange = true;
                    isUpsBodyError = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.FanAbnormal, option.FanAbnormal);

                    model.FanAbnormal = option.FanAbnormal;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.FanAbnormal, model.FanAbnormal);
                }

                // Trims the trailing separators and adds one UpsBodyError entry whose Before and
                // After are the enabled-item lists of this group.
                if (isUpsBodyError)
                {
                    pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) log = log.Remove(pos);

                    pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) oldLog = oldLog.Remove(pos);

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.UpsBodyError],
                        Before = oldLog,
                        After = log,
                        IsDataWord = true,
                        IsArray = true
                    });
                }

                // Resets the lists before the battery group.
                log = string.Empty;
                oldLog = string.Empty;

                // This group has ten flags, from BatteryFault to BMSCellUnderVoltage, and is
                // recorded under UpsBodyBatteryError with the same change/no-change handling as
                // the groups above.
                bool isBatteryErrorChange = false;

                if (model.BatteryFault != option.BatteryFault)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryFault, option.BatteryFault);

                    model.BatteryFault = option.BatteryFault;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryFault, model.BatteryFault);
                }

                if (model.BatteryReplaceWarning != option.BatteryReplaceWarning)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryReplaceWarning, option.BatteryReplaceWarning);

                    model.BatteryReplaceWarning = option.BatteryReplaceWarning;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryReplaceWarning, model.BatteryReplaceWarning);
                }

                if (model.BatteryPacketMisconnection != option.BatteryPacketMisconnection)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryPacketMisconnection, option.BatteryPacketMisconnection);

                    model.BatteryPacketMisconnection = option.BatteryPacketMisconnection;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryPacketMisconnection, model.BatteryPacketMisconnection);
                }

                if (model.BatteryOverCharge != option.BatteryOverCharge)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryOverCharge, option.BatteryOverCharge);

                    model.BatteryOverCharge = option.BatteryOverCharge;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryOverCharge, model.BatteryOverCharge);
                }

                if (model.BatteryUnderCharge != option.BatteryUnderCharge)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BatteryUnderCharge, option.BatteryUnderCharge);

                    model.BatteryUnderCharge = option.BatteryUnderCharge;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryUnderCharge, model.BatteryUnderCharge);
                }

                if (model.BMSOverCurrent != option.BMSOverCurrent)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BMSOverCurrent, option.BMSOverCurrent);

                    model.BMSOverCurrent = option.BMSOverCurrent;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSOverCurrent, model.BMSOverCurrent);
                }

                if (model.BMSInternalError != option.BMSInternalError)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BMSInternalError, option.BMSInternalError);

                    model.BMSInternalError = option.BMSInternalError;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSInternalError, model.BMSInternalError);
                }

                if (model.ChargerFail != option.ChargerFail)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.ChargerFail, option.ChargerFail);

                    model.ChargerFail = option.ChargerFail;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.ChargerFail, model.ChargerFail);
                }

                if (model.BMSCellOverVoltage != option.BMSCellOverVoltage)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BMSCellOverVoltage, option.BMSCellOverVoltage);

                    model.BMSCellOverVoltage = option.BMSCellOverVoltage;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSCellOverVoltage, model.BMSCellOverVoltage);
                }

                if (model.BMSCellUnderVoltage != option.BMSCellUnderVoltage)
                {
                    isChange = true;
                    isBatteryErrorChange = true;

                    HistoryLogMaker(ref log, ref oldLog, Word.BMSCellUnderVoltage, option.BMSCellUnderVoltage);

                    model.BMSCellUnderVoltage = option.BMSCellUnderVoltage;
                }
                else
                {
                    HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSCellUnderVoltage, model.BMSCellUnderVoltage);
                }

                // Adds the UpsBodyBatteryError entry only when one of these ten flags changed.
                if (isBatteryErrorChange)
                {
                    pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) log = log.Remove(pos);

                    pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                    if (pos != -1) oldLog = oldLog.Remove(pos);

                    historyDatas.Add(new HistoryData
                    {
                        DataName = LocalizationDefine[Word.UpsBodyBatteryError],
                        Before = oldLog,
                        After = log,
                        IsDataWord = true,
                        IsArray = true
                    });
                }

                // The three extended-battery groups are processed only when a UPS instance exists
                // and its model string contains the literal checked below. Otherwise the posted
                // EV1 to EV3 values are neither compared nor copied, so the stored values stay as
                // they were.
                UPSInstance upsInstance = UPSInstance.GetUPSInstance();
                if (upsInstance != null)
                {
                    // The null-conditional call with ?? false treats a null UpsModel as no match,
                    // so a missing model string never throws here.
                    if (upsInstance.UpsModel?.Contains("BV100RE") ?? false)
                    {
                        log = string.Empty;
                        oldLog = string.Empty;

                        // The EV1 group has nine flags. Their history words
                        // (BMSCommunicationError, EBMInternalError and so on, with the replace
                        // warning shown as BatteryLifeOver) are the same for EV1, EV2 and EV3, so
                        // only the DataName of the group entry tells the groups apart.
                        bool isBatteryExtendError = false;

                        if (model.EV1ConnectionError != option.EV1ConnectionError)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            // EV1ConnectionError is recorded under the BMSCommunicationError word,
                            // not a connection-specific one.
                            HistoryLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, option.EV1ConnectionError);

                            model.EV1ConnectionError = option.EV1ConnectionError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, model.EV1ConnectionError);
                        }

                        if (model.EV1EBMInternalError != option.EV1EBMInternalError)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMInternalError, option.EV1EBMInternalError);

                            model.EV1EBMInternalError = option.EV1EBMInternalError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMInternalError, model.EV1EBMInternalError);
                        }

                        if (model.EV1EBMCellOverTemperature != option.EV1EBMCellOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, option.EV1EBMCellOverTemperature);

                            model.EV1EBMCellOverTemperature = option.EV1EBMCellOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, model.EV1EBMCellOverTemperature);
                        }

                        if (model.EV1EBMCellUnderTemperature != option.EV1EBMCellUnderTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, option.EV1EBMCellUnderTemperature);

                            model.EV1EBMCellUnderTemperature = option.EV1EBMCellUnderTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, model.EV1EBMCellUnderTemperature);
                        }

                        if (model.EV1BatteryCellOverVoltage != option.EV1BatteryCellOverVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            // The cell voltage fields are recorded with the EBMCell voltage words.
                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, option.EV1BatteryCellOverVoltage);

                            model.EV1BatteryCellOverVoltage = option.EV1BatteryCellOverVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, model.EV1BatteryCellOverVoltage);
                        }

                        if (model.EV1BatteryCellUnderVoltage != option.EV1BatteryCellUnderVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, option.EV1BatteryCellUnderVoltage);

                            model.EV1BatteryCellUnderVoltage = option.EV1BatteryCellUnderVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, model.EV1BatteryCellUnderVoltage);
                        }

                        if (model.EV1EBMOverCurrent != option.EV1EBMOverCurrent)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, option.EV1EBMOverCurrent);

                            model.EV1EBMOverCurrent = option.EV1EBMOverCurrent;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, model.EV1EBMOverCurrent);
                        }

                        if (model.EV1HeatSinkOverTemperature != option.EV1HeatSinkOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, option.EV1HeatSinkOverTemperature);

                            model.EV1HeatSinkOverTemperature = option.EV1HeatSinkOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, model.EV1HeatSinkOverTemperature);
                        }

                        if (model.EV1BatteryReplaceWarning != option.EV1BatteryReplaceWarning)
                        {
                            isChange = true;
                            isBatteryExtendError = true;

                            // EV1BatteryReplaceWarning is recorded under BatteryLifeOver.
                            HistoryLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, option.EV1BatteryReplaceWarning);

                            model.EV1BatteryReplaceWarning = option.EV1BatteryReplaceWarning;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, model.EV1BatteryReplaceWarning);
                        }

                        // Adds one ExtendedBattery1Error entry when any of the nine EV1 flags
                        // changed.
                        if (isBatteryExtendError)
                        {
                            pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) log = log.Remove(pos);

                            pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) oldLog = oldLog.Remove(pos);

                            historyDatas.Add(new HistoryData
                            {
                                DataName = LocalizationDefine[Word.ExtendedBattery1Error],
                                Before = oldLog,
                                After = log,
                                IsDataWord = true,
                                IsArray = true
                            });
                        }

                        // Resets the lists so EV2 starts empty.
                        log = string.Empty;
                        oldLog = string.Empty;

                        // The EV2 group repeats the EV1 handling field for field and is recorded
                        // under ExtendedBattery2Error.
                        bool isBatteryExtendError2 = false;

                        if (model.EV2ConnectionError != option.EV2ConnectionError)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, option.EV2ConnectionError);

                            model.EV2ConnectionError = option.EV2ConnectionError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, model.EV2ConnectionError);
                        }

                        if (model.EV2EBMInternalError != option.EV2EBMInternalError)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMInternalError, option.EV2EBMInternalError);

                            model.EV2EBMInternalError = option.EV2EBMInternalError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMInternalError, model.EV2EBMInternalError);
                        }

                        if (model.EV2EBMCellOverTemperature != option.EV2EBMCellOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, option.EV2EBMCellOverTemperature);

                            model.EV2EBMCellOverTemperature = option.EV2EBMCellOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, model.EV2EBMCellOverTemperature);
                        }

                        if (model.EV2EBMCellUnderTemperature != option.EV2EBMCellUnderTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, option.EV2EBMCellUnderTemperature);

                            model.EV2EBMCellUnderTemperature = option.EV2EBMCellUnderTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, model.EV2EBMCellUnderTemperature);
                        }

                        if (model.EV2BatteryCellOverVoltage != option.EV2BatteryCellOverVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, option.EV2BatteryCellOverVoltage);

                            model.EV2BatteryCellOverVoltage = option.EV2BatteryCellOverVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, model.EV2BatteryCellOverVoltage);
                        }

                        if (model.EV2BatteryCellUnderVoltage != option.EV2BatteryCellUnderVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, option.EV2BatteryCellUnderVoltage);

                            model.EV2BatteryCellUnderVoltage = option.EV2BatteryCellUnderVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, model.EV2BatteryCellUnderVoltage);
                        }

                        if (model.EV2EBMOverCurrent != option.EV2EBMOverCurrent)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, option.EV2EBMOverCurrent);

                            model.EV2EBMOverCurrent = option.EV2EBMOverCurrent;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, model.EV2EBMOverCurrent);
                        }

                        if (model.EV2HeatSinkOverTemperature != option.EV2HeatSinkOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, option.EV2HeatSinkOverTemperature);

                            model.EV2HeatSinkOverTemperature = option.EV2HeatSinkOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, model.EV2HeatSinkOverTemperature);
                        }

                        if (model.EV2BatteryReplaceWarning != option.EV2BatteryReplaceWarning)
                        {
                            isChange = true;
                            isBatteryExtendError2 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, option.EV2BatteryReplaceWarning);

                            model.EV2BatteryReplaceWarning = option.EV2BatteryReplaceWarning;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, model.EV2BatteryReplaceWarning);
                        }

                        // Adds the ExtendedBattery2Error entry only when an EV2 flag changed.
                        if (isBatteryExtendError2)
                        {
                            pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) log = log.Remove(pos);

                            pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) oldLog = oldLog.Remove(pos);

                            historyDatas.Add(new HistoryData
                            {
                                DataName = LocalizationDefine[Word.ExtendedBattery2Error],
                                Before = oldLog,
                                After = log,
                                IsDataWord = true,
                                IsArray = true
                            });
                        }


                        // Resets the lists so EV3 starts empty.
                        log = string.Empty;
                        oldLog = string.Empty;

                        // The EV3 group repeats the same nine-flag handling and is recorded under
                        // ExtendedBattery3Error.
                        bool isBatteryExtendError3 = false;

                        if (model.EV3ConnectionError != option.EV3ConnectionError)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, option.EV3ConnectionError);

                            model.EV3ConnectionError = option.EV3ConnectionError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BMSCommunicationError, model.EV3ConnectionError);
                        }

                        if (model.EV3EBMInternalError != option.EV3EBMInternalError)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMInternalError, option.EV3EBMInternalError);

                            model.EV3EBMInternalError = option.EV3EBMInternalError;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMInternalError, model.EV3EBMInternalError);
                        }

                        if (model.EV3EBMCellOverTemperature != option.EV3EBMCellOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, option.EV3EBMCellOverTemperature);

                            model.EV3EBMCellOverTemperature = option.EV3EBMCellOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverTemperature, model.EV3EBMCellOverTemperature);
                        }

                        if (model.EV3EBMCellUnderTemperature != option.EV3EBMCellUnderTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, option.EV3EBMCellUnderTemperature);

                            model.EV3EBMCellUnderTemperature = option.EV3EBMCellUnderTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderTemperature, model.EV3EBMCellUnderTemperature);
                        }

                        if (model.EV3BatteryCellOverVoltage != option.EV3BatteryCellOverVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, option.EV3BatteryCellOverVoltage);

                            model.EV3BatteryCellOverVoltage = option.EV3BatteryCellOverVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellOverVoltage, model.EV3BatteryCellOverVoltage);
                        }

                        if (model.EV3BatteryCellUnderVoltage != option.EV3BatteryCellUnderVoltage)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, option.EV3BatteryCellUnderVoltage);

                            model.EV3BatteryCellUnderVoltage = option.EV3BatteryCellUnderVoltage;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMCellUnderVoltage, model.EV3BatteryCellUnderVoltage);
                        }

                        if (model.EV3EBMOverCurrent != option.EV3EBMOverCurrent)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, option.EV3EBMOverCurrent);

                            model.EV3EBMOverCurrent = option.EV3EBMOverCurrent;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMOverCurrent, model.EV3EBMOverCurrent);
                        }

                        if (model.EV3HeatSinkOverTemperature != option.EV3HeatSinkOverTemperature)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, option.EV3HeatSinkOverTemperature);

                            model.EV3HeatSinkOverTemperature = option.EV3HeatSinkOverTemperature;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.EBMHeatSinkOverTemperature, model.EV3HeatSinkOverTemperature);
                        }

                        if (model.EV3BatteryReplaceWarning != option.EV3BatteryReplaceWarning)
                        {
                            isChange = true;
                            isBatteryExtendError3 = true;

                            HistoryLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, option.EV3BatteryReplaceWarning);

                            model.EV3BatteryReplaceWarning = option.EV3BatteryReplaceWarning;
                        }
                        else
                        {
                            HistoryNoChangeLogMaker(ref log, ref oldLog, Word.BatteryLifeOver, model.EV3BatteryReplaceWarning);
                        }

                        // Adds the ExtendedBattery3Error entry only when an EV3 flag changed.
                        if (isBatteryExtendError3)
                        {
                            pos = log.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) log = log.Remove(pos);

                            pos = oldLog.LastIndexOf(LocalizationDefine[Word.Split]);
                            if (pos != -1) oldLog = oldLog.Remove(pos);

                            historyDatas.Add(new HistoryData
                            {
                                DataName = LocalizationDefine[Word.ExtendedBattery3Error],
                                Before = oldLog,
                                After = log,
                                IsDataWord = true,
                                IsArray = true
                            });
                        }
                    }
                }

                // All groups share one SaveChanges and one history record, which holds at most six
                // entries: EmergencyShutdown, UpsBodyError, UpsBodyBatteryError and the three
                // extended-battery groups.
                if (isChange)
                {
                    try
                    {
                        _context.SaveChanges();

                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsUpdated<ShutdownController>(Word.ShutdownSet, string.Empty, _localizer);

                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.ShutdownSet,
                            Content = string.Empty,
                            Type = Word.Change,
                            Datas = historyDatas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    catch (DbUpdateException)
                    {
                        // If SaveChanges throws DbUpdateException, the result is a database error
                        // and no history is written.
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // When no flag in any processed group differed, the result is success with
                    // NothingHasChange.
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                }
            }

            return Json(result);
        }

        /// <summary>
        /// Starts an immediate shutdown with the posted waitTime, unless this node is not the
        /// primary role or a shutdown is already under way. The result tells the caller which of
        /// these happened.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult ShutdownImmediately(int waitTime)
        {
            // The role manager instance is shared across requests. A non-Primary role gets
            // BadRequest before any result or history is produced.
            RoleManager roleManager = CommonDefine.RoleManagerInstance;

            if (roleManager.RoleType != RoleType.Primary)
            {
                return BadRequest();
            }

            CommonWebResult result = new CommonWebResult();

            // IsShutdowning is only read here, not set. If it is already true, the reply is a
            // warning with result -1 and the shutdown is not started again.
            bool isShutdownStart = roleManager.IsShutdowning;

            if (isShutdownStart)
            {
                result.result = -1;
                result.type = _localizer[LocalizationDefine[Word.Warning]];
                result.message = CommonDefine.MakeSentenceFor_IsAlready<ShutdownController>(Word.Shutdown, Word.Running, _localizer);
            }
            else
            {
                result.result = 0;
                result.type = _localizer[LocalizationDefine[Word.Information]];
                result.message = _localizer[LocalizationDefine[Word.ImmediateShutdownStart]];

                // The Execute history record, whose Content is a localization word (IsContentWord
                // true) and which has no Datas, is written before Shutdown is called.
                Logger.LoggingHistory(new HistoryLogger
                {
                    DateTime = DateTime.Now,
                    Category = Word.ShutdownSet,
                    Content = LocalizationDefine[Word.InitiateAnImmediateShutdown],
                    IsContentWord = true,
                    Type = Word.Execute,
                    UserName = PrivilegeController.GetLogin(_accessor)
                });

                // Passes false and the posted waitTime unchanged to UpsShutdown.Shutdown. In
                // redundant mode it also passes the list from UPSInstance.GetShutdownUPSs(null);
                // otherwise it passes null.
                UpsShutdown.Shutdown(false, waitTime, UPSRedundant.IsRedundancyStarted ? UPSInstance.GetShutdownUPSs(null) : null);
            }

            // The same JSON shape is returned for both the started and the already-running cases.
            return Json(result);
        }
    }
}
