/*
 * Serves the pages and JSON endpoints for setting up and running a group of redundant UPS units.
 * Detection actions query OmronUPSApi on a COM or serial port, or list USB units, and report
 * serial and model in a CommonWebResult. Each state-changing action reads the one UPSRedundant row
 * under MvcGARBEMEXContext.DbLock, edits and saves it, and only after a successful save updates
 * UPSRedundant's static values and writes logs. Starting, stopping or switching the monitoring
 * library runs afterwards, outside the lock, only while Result.result is still 0. Result.result
 * uses 0 for success, -1 for errors and -2 for a needed confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using GARBEMEX;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using static GARBEMEX.Common.Localization;

namespace PowerAttendant.Controllers
{
    /// <summary>
    /// Every action here carries [Authorize], and all but Index accept only POST, so the views and
    /// JSON are reachable only by a logged-in user.
    /// </summary>
    public class UPSRedundancyController : Controller
    {
        /// <summary>
        /// Database context whose single UPSRedundant row is read and saved by the actions below;
        /// every such access sits inside the static DbLock so concurrent requests cannot interleave
        /// their read-modify-save steps.
        /// </summary>
        private readonly MvcGARBEMEXContext _context;
        /// <summary>
        /// Typed on UpsControlController rather than this class, so strings resolve from that
        /// controller's resources; the MakeSentenceFor helpers are called with the same type
        /// argument to stay consistent.
        /// </summary>
        private readonly IStringLocalizer<UpsControlController> _localizer;
        /// <summary>
        /// Used only to read the login name, both for the page's ViewData and as the UserName on
        /// each history entry.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;


        /// <summary>
        /// All three dependencies come from dependency injection and are stored unchanged; no work
        /// is done at construction.
        /// </summary>
        public UPSRedundancyController(MvcGARBEMEXContext context, 
                                       IStringLocalizer<UpsControlController> localizer,
                                       IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        [Authorize]
        public IActionResult Index()
        {
            // The view reads the current login name from ViewData under the key "login".
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            
            return View();
        }
        [HttpPost]
        [Authorize]
        public IActionResult RedundancyView()
        {
            // Returns the partial view markup with no model; POST-only like the other partial
            // actions.
            return PartialView();
        }
        [HttpPost]
        [Authorize]
        public IActionResult Configuration()
        {
            // Same pattern as RedundancyView: a model-less partial view served over POST.
            return PartialView();
        }
        [HttpPost]
        [Authorize]
        public IActionResult _RedundantCOM(string[] COMs)
        {
            // The posted array of port names becomes the partial view's model, so the view renders
            // whatever list the client sends.
            return PartialView(COMs);
        }

        [HttpPost]
        [Authorize]
        public IActionResult FindUPSFromCOM(string com)
        {
            // Result.result starts at 0 and is set to -1 on either failure branch; no branch sets
            // any other value.
            CommonWebResult Result = new CommonWebResult();

            Result.result = 0;

            // The return code selects the branch: 0 is success, 3 means the detected unit cannot
            // join a redundant group, and any other value is a failed detection.
            int FindResult = OmronUPSApi.DetectUPSByCOM(com, out string serial, out string modelName);
            if (FindResult == 0)
            {
                // On success the fields are used unusually: message carries the model name and
                // type carries the serial number, so the client must read them this way round.
                Result.message = modelName;
                Result.type = serial;
            }
            else if (FindResult == 3)
            {
                Result.result = -1;
                // Code 3 is reported with a Warning caption rather than Error, although result is
                // still -1.
                Result.type = _localizer[LocalizationDefine[Word.Warning]];
                Result.message = _localizer[LocalizationDefine[Word.NotSupportUPSRedundant]];
            }
            else
            {
                Result.result = -1;
                Result.type = _localizer[LocalizationDefine[Word.Error]];
                // The wording depends only on the host OS: Windows gets the COM-port sentence,
                // other systems the serial-port sentence.
                Result.message = OperatingSystem.IsWindows() 
                                 ? _localizer[LocalizationDefine[Word.CanNotDetectUPSFromSelectedCOMPort]]
                                 : _localizer[LocalizationDefine[Word.CanNotDetectUPSFromSelectedSerialPort]];
            }

            return Json(Result);
        }
        
        /// <summary>
        /// 根據serial，找到此ups的詳細資訊。之後才能做連線或者狀態資訊收集
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult FindUSBFromSerial(string serial)
        {
            CommonWebResult Result = new CommonWebResult();

            Result.result = 0;

            // Enumerates every USB-connected unit; serialNumbers and modelNames are read as
            // parallel lists, where index i in one matches index i in the other.
            OmronUPSApi.EnumerateUPSByUSB(out List<string> serialNumbers, out List<string> modelNames, out int ConnectCount);

            // With ConnectCount at 0 neither list is searched and result stays 0, the same answer
            // as an unknown serial.
            if (ConnectCount > 0)
            {
                // List<string>.IndexOf uses ordinal, case-sensitive equality, so the posted serial
                // must match the enumerated text exactly.
                int index = serialNumbers.IndexOf(serial);

                if (index != -1)
                {
                    // Here 1, not 0, means found; message echoes the serial and type holds the
                    // model name taken from the same index.
                    Result.result = 1;
                    Result.message = serial;
                    Result.type = modelNames[index];
                }
                else
                {
                    Result.result = 0;
                }
            }
            else
            {
                // nothing
                Result.result = 0;
            }

            return Json(Result);
        }

        [HttpPost]
        [Authorize]
        public IActionResult EnableRedundancy(bool enable, bool forceDisconnect)
        {
            // The success caption and "setting updated" message are prepared up front; each
            // failure branch below overwrites type and message.
            CommonWebResult Result = new CommonWebResult();

            Result.result = 0;
            Result.type = Result.type = _localizer[LocalizationDefine[Word.Information]];
            Result.message = CommonDefine.MakeSentenceFor_IsUpdated<UpsControlController>(Word.Setting, string.Empty, _localizer);

            // 開啟功能時
            if (enable)
            {
                // A non-null instance is treated as a single-unit UPS still in use, which has to
                // be released before redundancy takes over.
                UPSInstance ups = UPSInstance.GetUPSInstance();
                
                // 如果有連線中的單機UPS
                if (ups != null && !forceDisconnect)
                {
                    // -2 asks the client for confirmation; the same request repeated with
                    // forceDisconnect true passes this check and proceeds.
                    Result.result = -2;
                    Result.message = _localizer[LocalizationDefine[Word.StopSingleToRedundancy]];
                    return Json(Result);
                }

            }
            // 關閉功能時
            else
            {
                // Leaving redundancy without forceDisconnect is refused in every case, whether or
                // not a group is running, so disabling always takes two calls.
                if (!forceDisconnect)
                {
                    Result.result = -2;
                    Result.message = _localizer[LocalizationDefine[Word.StopRedundancyToSingle]];
                    return Json(Result);
                }
            }

            // Held only around reading and saving the row; the library calls further down run
            // after the lock is released.
            lock (MvcGARBEMEXContext.DbLock)
            {
                // The table is treated as holding one row; if it is missing the action reports a
                // database error and no library switch happens.
                UPSRedundant record = _context.UPSRedundant.FirstOrDefault();
                if (record != null)
                {
                    record.enabled = enable;
                    // Leaving redundancy stops the group as well.
                    if (!enable)
                    {
                        record.started = false;
                    }
                    try
                    {
                        // The static IsRedundancy flag is changed only after SaveChanges returns,
                        // so a failed save leaves the in-memory flag at its previous value.
                        _context.SaveChanges();
                        
                        // 更新靜態資訊內容
                        UPSRedundant.IsRedundancy = enable;

                        // The history entry records the new composition as either the redundancy
                        // or the single-unit word, with IsDataWord marking After as a localization
                        // key.
                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.UPSRedundant,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = new List<HistoryData>
                            {
                                new HistoryData
                                {
                                    DataName = LocalizationDefine[Word.Composition],
                                    After = LocalizationDefine[enable ? Word.STR_Redundancy : Word.STR_Single],
                                    IsDataWord = true
                                }
                            },
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });

                    }
                    catch (DbUpdateException)
                    {
                        // Only DbUpdateException is caught; setting result to -1 here also skips
                        // the library switch after the lock.
                        Result.result = -1;
                        Result.type = _localizer[LocalizationDefine[Word.Error]];
                        Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // A missing row gives the same database-error reply as a failed save.
                    Result.result = -1;
                    Result.type = _localizer[LocalizationDefine[Word.Error]];
                    Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }
                
            }
            
            
            // The monitoring library is switched only after a successful save: entering redundancy
            // finishes the single-unit library, and leaving it stops a running group before it
            // starts that library again. Running this outside the lock keeps the database lock
            // from being held during the library calls.
            if (Result.result == 0)
            {
                if (enable)
                {
                    RoleManager.UPSLibFinish(true);
                }
                else
                {
                    // The static started flag, not the row's started column, decides whether a
                    // running group is finished before the single-unit library restarts.
                    if (UPSRedundant.IsRedundancyStarted)
                    {
                        UPSRedundant.FinishRedundancy();
                        UPSRedundant.IsRedundancyStarted = false;
                    }
                    // Runs whether or not a group was running, so leaving redundancy always ends
                    // with the single-unit library started again.
                    RoleManager.UPSLibInitial(true);
                }
            }
            
            return Json(Result);
        }
        /// <summary>
        /// Saves the redundant group's configuration. Each field that differs is copied onto the
        /// stored row and, once the save succeeds, where it has a static mirror, onto
        /// UPSRedundant's globals. History entries are collected and written only once the save
        /// succeeds.
        /// </summary>
        [HttpPost]
        [Authorize]
        // 冗餘設定
        public IActionResult ModifyRedundancy(UPSRedundant configuration)
        {
            // 回傳
            CommonWebResult Result = new CommonWebResult();
            // Collects one history entry per changed field that is logged; a change to TotalCount
            // alone sets modify but adds no entry.
            List<HistoryData> historyDatas = new List<HistoryData>();
            
            Result.result = 0;
            lock (MvcGARBEMEXContext.DbLock)
            {
                // Decides whether SaveChanges runs; adjusting ActiveUPSSerial below does not set
                // it.
                bool modify = false;

                UPSRedundant record = _context.UPSRedundant.FirstOrDefault();
                if (record != null)
                {
                    // 數量
                    if (record.TotalCount != configuration.TotalCount)
                    {
                        modify = true;
                        record.TotalCount = configuration.TotalCount;
                    }
                    // 門檻
                    if (record.Threshold != configuration.Threshold)
                    {
                        modify = true;
                        record.Threshold = configuration.Threshold;

                        string tmp = string.Empty;
                        // For a threshold of 2 the text becomes "2", the localized split token,
                        // then the RedundancyShutdownWord4 text; IsUnitGroup marks the entry as a
                        // grouped unit value.
                        tmp = configuration.Threshold.ToString() + LocalizationDefine[Word.Split];
                        tmp += LocalizationDefine[Word.RedundancyShutdownWord4];
                        
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Threshold],
                            After = tmp,
                            IsUnitGroup = true,
                            IsDataWord = true
                        });
                    }
                    // port們, serial們
                    bool COMsSerials = false;

                    // The count check is a quick path; when counts match, SequenceEqual compares
                    // in order, so ["COM3","COM4"] against ["COM4","COM3"] still counts as a
                    // change.
                    if (record.COMs.Count != configuration.COMs.Count)
                    {
                        COMsSerials = true;
                        record.COMs = configuration.COMs;
                    }
                    else if (!record.COMs.SequenceEqual(configuration.COMs))
                    {
                        COMsSerials = true;
                        record.COMs = configuration.COMs;
                    }

                    // Serials follow the same count-then-order comparison as COMs; either list
                    // changing sets COMsSerials.
                    if (record.Serials.Count != configuration.Serials.Count)
                    {
                        COMsSerials = true;
                        record.Serials = configuration.Serials;
                    }
                    else if (!record.Serials.SequenceEqual(configuration.Serials))
                    {
                        COMsSerials = true;
                        record.Serials = configuration.Serials;
                    }

                    // Ports and serials share one history entry, and it lists only the serials,
                    // even when only the ports changed.
                    if (COMsSerials)
                    {
                        modify = true;
                        string tmp = string.Empty;

                        // Builds serial, token, serial, token; for serials A and B the text is
                        // A+S+B+S before the trailing token is cut.
                        foreach (var serial in configuration.Serials)
                        {
                            tmp += serial + LocalizationDefine[Word.Split];
                        }

                        int lastIndex = tmp.LastIndexOf(LocalizationDefine[Word.Split]);

                        if (lastIndex >= 0)
                        {
                            // Remove cuts from the last token to the end, which removes only the
                            // trailing token because it was appended last; an empty Serials list
                            // leaves an empty entry.
                            tmp = tmp.Remove(lastIndex);
                        }
                        
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.UPS],
                            After = tmp,
                            IsArray = true,
                            IsDataWord = false
                        });
                    }
                    
                    // 型號
                    if (record.ModelName != configuration.ModelName)
                    {
                        modify = true;
                        // Before is read from the row before the assignment further down
                        // overwrites it; an empty old name is logged as null.
                        historyDatas.Add(new HistoryData
                        {
                            DataName = LocalizationDefine[Word.Model],
                            Before = string.IsNullOrEmpty(record.ModelName) ? null : record.ModelName,
                            After = configuration.ModelName,
                            IsDataWord = false
                        });
                        record.ModelName = configuration.ModelName;
                    }
                    // 主UPS 
                    // 如果原本沒有設定序號，聯機中又不改的話就會崩，所以...
                    if (string.IsNullOrEmpty(record.ActiveUPSSerial))
                    {
                        // The checks here use record.Serials after any replacement above, so the
                        // lead serial is validated against the new list; with Serials ["A","B"]
                        // and an empty lead, "A" is chosen, and an empty list gives an empty
                        // string.
                        record.ActiveUPSSerial = record.Serials.FirstOrDefault() ?? string.Empty;
                    }
                    else
                    {
                        // 理論上這兩個serials肯定會有值
                        if (!record.Serials.Contains(record.ActiveUPSSerial))
                        {
                            // 要確保不能是串內沒有設定的0之類的值
                            record.ActiveUPSSerial = record.Serials.FirstOrDefault() ?? string.Empty;
                        }
                    }
                    
                    // Static values are refreshed only inside this branch, so they stay as they
                    // were when nothing changed or the save failed.
                    if (modify)
                    {
                        try
                        {
                            _context.SaveChanges();

                            // The static lead serial and group values are updated only after the
                            // save succeeds, so they match the stored row.
                            UPSRedundant.MainUPSSerial = record.ActiveUPSSerial;
                            // Threshold, ports, serials and model name are copied from the saved
                            // row, not from the posted configuration, so the statics reflect what
                            // was actually stored.
                            UPSRedundant.GlobalThreshold = record.Threshold;
                            UPSRedundant.GlobalCOMs = record.COMs;
                            UPSRedundant.GlobalSerials = record.Serials;
                            UPSRedundant.GlobalModelName = record.ModelName;
                            Result.type = _localizer[LocalizationDefine[Word.Information]];
                            // The success message is built only once the save succeeds; on a
                            // DbUpdateException the catch replaces caption and message.
                            Result.message = CommonDefine.MakeSentenceFor_IsUpdated<UpsControlController>(Word.RedundantConfigurationSetting, string.Empty, _localizer);
                            
                            // 如果有變更，記在歷史紀錄
                            Logger.LoggingHistory(new HistoryLogger
                            {
                                DateTime = DateTime.Now,
                                Category = Word.UPSRedundant,
                                Content = string.Empty,
                                Type = Word.Change,
                                Datas = historyDatas,
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });
                        }
                        catch (DbUpdateException)
                        {
                            Result.result = -1;
                            Result.type = _localizer[LocalizationDefine[Word.Error]];
                            Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        }
                    }
                    else // nothing changed
                    {
                        // No change is still a success (0), but with the "nothing has changed"
                        // message and no history entry.
                        Result.result = 0;
                        Result.type = _localizer[LocalizationDefine[Word.Information]];
                        Result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    }

                }
                else
                {
                    // 沒資料...
                    Result.result = -1;
                    Result.type = _localizer[LocalizationDefine[Word.Error]];
                    Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }


            }

            return Json(Result);
        }

        // 冗餘開始唷
        [HttpPost]
        [Authorize]
        public IActionResult StartRedundancy()
        {
            // 回傳
            CommonWebResult Result = new CommonWebResult();

            // Stays 0 unless a branch below fails; only then is the group left unstarted.
            Result.result = 0;
            lock (MvcGARBEMEXContext.DbLock)
            {
                UPSRedundant record = _context.UPSRedundant.FirstOrDefault();
                if (record != null)
                {
                    // 門檻
                    if (record.Threshold == 0)
                    {
                        // A threshold of 0 is refused before anything is saved; returning inside
                        // the lock statement releases the lock.
                        Result.result = -1;
                        Result.type = _localizer[LocalizationDefine[Word.Error]];
                        Result.message = _localizer[LocalizationDefine[Word.NeedMoreThanTwoUPSForRedundancy]];
                        return Json(Result);
                    }
                    // The started column is saved first; if SaveChanges fails, result becomes -1
                    // and InitialRedundancy below is skipped.
                    record.started = true;
                    try
                    {
                        _context.SaveChanges();
                        Result.type = _localizer[LocalizationDefine[Word.Information]];

                        // 如果有變更，記在歷史紀錄
                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.UPSRedundant,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = new List<HistoryData>
                            {
                                new HistoryData
                                {
                                    DataName = LocalizationDefine[Word.Redundancy],
                                    After = LocalizationDefine[Word.Start],
                                    IsDataWord = true
                                }
                            },
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });

                        // Besides the user-attributed history entry, an Information-level event
                        // with the UPSRedundancyStarted number is logged.
                        Logger.LoggingEvent(new EventLogger
                        {
                            DateTime = DateTime.Now,
                            Category = LocalizationDefine[Word.UPSRedundant],
                            EventMessage = LocalizationDefine[Word.UPSRedundancyStarted],
                            Data = string.Empty,
                            EventNum = Word.UPSRedundancyStarted,
                            Level = Word.Information
                        });
                        
                    }
                    catch (DbUpdateException)
                    {
                        Result.result = -1;
                        Result.type = _localizer[LocalizationDefine[Word.Error]];
                        Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // 沒資料...
                    Result.result = -1;
                    Result.type = _localizer[LocalizationDefine[Word.Error]];
                    Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }


            }
            
            // The static started flag is set before InitialRedundancy runs, and only when the row
            // was saved.
            if (Result.result == 0)
            {
                UPSRedundant.IsRedundancyStarted = true;
                UPSRedundant.InitialRedundancy();
            }
            
            return Json(Result);
        }

        // 冗餘停止啦
        [HttpPost]
        [Authorize]
        public IActionResult StopRedundancy()
        {
            // 回傳
            CommonWebResult Result = new CommonWebResult();

            Result.result = 0;
            lock (MvcGARBEMEXContext.DbLock)
            {
                UPSRedundant record = _context.UPSRedundant.FirstOrDefault();
                if (record != null)
                {
                    // Saved unconditionally, even if the row already had started set false.
                    record.started = false;
                    try
                    {
                        _context.SaveChanges();
                        Result.type = _localizer[LocalizationDefine[Word.Information]];

                        // 如果有變更，記在歷史紀錄
                        Logger.LoggingHistory(new HistoryLogger
                        {
                            DateTime = DateTime.Now,
                            Category = Word.UPSRedundant,
                            Content = string.Empty,
                            IsContentWord = false,
                            Type = Word.Change,
                            Datas = new List<HistoryData>
                            {
                                new HistoryData
                                {
                                    DataName = LocalizationDefine[Word.Redundancy],
                                    After = LocalizationDefine[Word.Stop],
                                    IsDataWord = true
                                }
                            },
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });

                        // Mirrors the start action: a history entry with the user plus an
                        // Information-level event with the UPSRedundancyStopped number.
                        Logger.LoggingEvent(new EventLogger
                        {
                            DateTime = DateTime.Now,
                            Category = LocalizationDefine[Word.UPSRedundant],
                            EventMessage = LocalizationDefine[Word.UPSRedundancyStopped],
                            Data = string.Empty,
                            EventNum = Word.UPSRedundancyStopped,
                            Level = Word.Information,
                        });
                        
                    }
                    catch (DbUpdateException)
                    {
                        Result.result = -1;
                        Result.type = _localizer[LocalizationDefine[Word.Error]];
                        Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
                else
                {
                    // 沒資料...
                    Result.result = -1;
                    Result.type = _localizer[LocalizationDefine[Word.Error]];
                    Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }


            }
            
            // FinishRedundancy runs first and the static flag is cleared afterwards, the same
            // order EnableRedundancy uses when leaving redundancy.
            if (Result.result == 0)
            {
                UPSRedundant.FinishRedundancy();
                UPSRedundant.IsRedundancyStarted = false;
            }
            
            return Json(Result);
        }
        
        // 改主控UPS
        [HttpPost]
        [Authorize]
        public IActionResult SelectMainUPS(string Serial)
        {
            // 回傳
            CommonWebResult Result = new CommonWebResult();

            // Stays 0 only when the serial is in the stored list and the save succeeds; the lead
            // serial in memory changes only then.
            Result.result = 0;
            lock (MvcGARBEMEXContext.DbLock)
            {
                UPSRedundant record = _context.UPSRedundant.FirstOrDefault();
                if (record != null)
                {
                    // The posted serial must already be in the stored Serials; otherwise the
                    // client's page is taken to be out of date and no change is made.
                    if (record.Serials.Contains(Serial))
                    {
                        record.ActiveUPSSerial = Serial;
                        try
                        {
                            _context.SaveChanges();
                            // The static lead serial changes only after the save succeeds.
                            UPSRedundant.MainUPSSerial = Serial;

                            // 如果有變更，記在歷史紀錄
                            Logger.LoggingHistory(new HistoryLogger
                            {
                                DateTime = DateTime.Now,
                                Category = Word.UPSRedundant,
                                Content = string.Empty,
                                IsContentWord = false,
                                Type = Word.Change,
                                Datas = new List<HistoryData>
                                {
                                    new HistoryData
                                    {
                                        // IsDataWord is false because After holds a literal serial
                                        // number, not a localization key.
                                        DataName = LocalizationDefine[Word.Monitoring],
                                        After = Serial,
                                        IsDataWord = false
                                    }
                                },
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });

                            // On success only the caption is set; message is left as the
                            // CommonWebResult default.
                            Result.type = _localizer[LocalizationDefine[Word.Information]];
                        }
                        catch (DbUpdateException)
                        {
                            Result.result = -1;
                            Result.type = _localizer[LocalizationDefine[Word.Error]];
                            Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        }
                    }
                    else
                    {
                        Result.result = -1;
                        Result.type = _localizer[LocalizationDefine[Word.Error]];
                        // The two localized sentences are joined with an HTML "<br>", so the
                        // client has to render the message as HTML to show the line break.
                        Result.message = CommonDefine.MakeSentenceFor_NotNewest<UpsControlController>(_localizer);
                        Result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<UpsControlController>(_localizer);
                    }

                }
                else
                {
                    // 沒資料...
                    Result.result = -1;
                    // A missing row is reported like the other actions' database errors, with
                    // result -1 and no static change.
                    Result.type = _localizer[LocalizationDefine[Word.Error]];
                    Result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }


            }

            return Json(Result);
        }

    }
}
