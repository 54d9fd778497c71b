/*
 * Serves the scheduler pages and the JSON endpoints that create, modify and delete Schedule rows.
 * Each write action validates a posted WebSchedule, works out the delay until the first run,
 * builds a list of HistoryData entries for Logger.LoggingHistory, and hands the schedule id and
 * delay to the ScheduleManager singleton, or removes the id from it on delete. Every use of the
 * database context here runs inside a lock on the static MvcGARBEMEXContext.DbLock. Outcomes reach
 * the browser as a CommonWebResult whose result is 0 on success, -1 on error or stale data, -2 for
 * a duplicate title, -3 for a start day before today and -4 for a start time already passed today.
 * Messages are looked up through LocalizationDefine keys and an IStringLocalizer typed to
 * CooperationController.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using System.Text.Json;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// 排程器頁面控制器 / Controller of schedule page
    /// </summary>
    public class SchedulerController : Controller
    {
        /****** Properties ******/
        /// <summary>
        /// 資料表控制器 / Data controller
        /// </summary>
        private readonly MvcGARBEMEXContext _context;

        /// <summary>
        /// 區域化字串 / Localizer
        /// </summary>
        private readonly IStringLocalizer<CooperationController> _localizer;

        /// <summary>
        /// HTTP文本存取器 / Http context accessor
        /// </summary>
        private readonly IHttpContextAccessor _accessor;

        /****** Methods ******/
        /// <summary>
        /// 建構元 / Constructor
        /// </summary>
        /// <param name="context">自動注入的資料區 / Auto create</param>
        /// <param name="localizer">自動注入的區域化字串 / Auto create</param>
        /// <param name="accessor">自動注入的HTTP文本存取器 / Auto create</param>
        public SchedulerController(MvcGARBEMEXContext context, IStringLocalizer<CooperationController> localizer, IHttpContextAccessor accessor)
        {
            // The localizer is typed to CooperationController, so every message key resolves
            // against that resource set, and the CommonDefine sentence helpers are called with the
            // same type argument to match it.
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        /// <summary>
        /// 排程器檢視 / Scheduler view
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public IActionResult Index()
        {
            List<Schedule> result;
            // Taking the static DbLock keeps this read from running alongside other code that
            // takes the same lock. ToList runs the query inside the lock, so no deferred query is
            // left to run after the lock is released.
            lock (MvcGARBEMEXContext.DbLock)
            {
                result = _context.Schedules.ToList();
            }
            // PrivilegeController.GetLogin reads the current login through the HTTP context
            // accessor, and the view reads it back from ViewData["login"].
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return View(result);
        }

        /// <summary>
        /// 取得排程器列表 / Get scheduler list
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Authorize]
        public IActionResult GetScheduleList()
        {
            List<Schedule> result;
            // This runs the same full-table read as Index, but returns it as serialized JSON
            // instead of rendering a view, so a script can refresh the list without reloading the
            // page.
            lock (MvcGARBEMEXContext.DbLock)
            {
                result = _context.Schedules.ToList();
            }
            return Json(result);
        }

        /// <summary>
        /// 排程器檢視-列表 / Scheduler partial view
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public IActionResult _ListView()
        {
            List<Schedule> result;
            // This renders the same full schedule list as Index through the partial view. It sets
            // the same login entry, so the fragment can be swapped into the page on its own.
            lock (MvcGARBEMEXContext.DbLock)
            {
                result = _context.Schedules.ToList();
            }
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            return PartialView(result);
        }

        /// <summary>
        /// 排程設定器檢視-建立 / Scheduler creator partial view
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public IActionResult _ScheduleCreator()
        {
            // The creator form needs no model, because nothing is loaded until CreateSchedule
            // receives the posted form.
            return PartialView();
        }
        /// <summary>
        /// 排程設定器檢視-編輯 / Scheduler editor partial view
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public IActionResult _ScheduleEditor(int id)
        {
            // The result object is filled only on the not-found path. On success the partial view
            // is rendered with the loaded row.
            CommonWebResult result = new();
            Schedule group;
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    // Single throws when no row has this id, and also when more than one does.
                    // Both cases land in the catch below.
                    group = _context.Schedules.Single(s => s.ScheduleId == id);
                }
                catch
                {
                    // Unlike ModifySchedule and DeleteSchedule, this not-found case answers with
                    // status 400 and the serialized CommonWebResult as a string body. The caller
                    // must therefore read the error from a failed response, not from a JSON
                    // success.
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = CommonDefine.MakeSentenceFor_SelectedNotExist<CooperationController>(Word.Schedule, _localizer);
                    result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                    return BadRequest(JsonSerializer.Serialize(result));
                }
            }
            return PartialView(group);
        }

        /// <summary>
        /// .NET星期枚舉轉當地星期枚舉&lt;br/&gt;
        /// .NET星期枚舉轉當地星期枚舉
        /// </summary>
        /// <param name="day">.NET星期 / .NET WeekDay</param>
        /// <returns>當地星期 / Local WeekDay</returns>
        private Word convertDayOfWeek(DayOfWeek day)
        {
            // Maps each .NET day to the matching Word key, so LocalizationDefine can give its
            // display name in history entries. The default branch is reached only by a DayOfWeek
            // value outside Sunday to Saturday, such as an out-of-range cast integer, and it
            // yields Word.Error.
            switch (day)
            {
                case DayOfWeek.Sunday:
                    return Word.Sunday;
                case DayOfWeek.Monday:
                    return Word.Monday;
                case DayOfWeek.Tuesday:
                    return Word.Tuesday;
                case DayOfWeek.Wednesday:
                    return Word.Wednesday;
                case DayOfWeek.Thursday:
                    return Word.Thursday;
                case DayOfWeek.Friday:
                    return Word.Friday;
                case DayOfWeek.Saturday:
                    return Word.Saturday;
                default:
                    return Word.Error;
            }
        }

        /// <summary>
        /// 新增排程器 / Create schedule group
        /// </summary>
        /// <param name="schedule">排程器定義 / Schedule define</param>
        /// <returns>回應結果 / Result</returns>
        [HttpPost]
        [Authorize]
        public IActionResult CreateSchedule([FromBody] WebSchedule schedule)
        {
            // A null body, enum values that are not defined members, missing strings and negative
            // numbers are all rejected as 400 before anything is parsed. Month days from 0 to 32
            // pass here. 32 is the value later shown as the last day of every month.
            if (schedule == null ||
                !Enum.IsDefined(schedule.upsStopPattern) ||
                !Enum.IsDefined(schedule.action) ||
                !Enum.IsDefined(schedule.pattern) ||
                schedule.startDay == null ||
                schedule.startTime == null ||
                schedule.title == null ||
                schedule.duration < 0 ||
                schedule.monthday < 0 ||
                schedule.monthday > 32)
            {
                // 參數不合法 / Not valid parameters
                return BadRequest();
            }
            // The new row is filled field by field as each part of the input is checked. Nothing
            // is added to the context until the title check inside the lock.
            Schedule newSchedule = new();
            try
            {
                // The start day must be exactly year-month-day with dashes, and the stored
                // StartDate is midnight of that day. Any other layout throws FormatException and
                // gives a 400 response.
                newSchedule.StartDate = DateOnly.ParseExact(schedule.startDay, "yyyy-MM-dd").ToDateTime(TimeOnly.MinValue);
            }
            catch (FormatException)
            {
                return BadRequest();
            }
            // startTimes is kept outside the try, because the start time history entry below
            // formats it again as HH:mm.
            TimeOnly startTimes;
            try
            {
                // 將小時:分鐘字串分割 / Split the HH:mm string
                startTimes = TimeOnly.ParseExact(schedule.startTime, "HH:mm");
                // HH is the 24-hour clock, so "07:05" becomes 7 hours 5 minutes and "7:05" fails
                // the exact parse. The value is stored as a TimeSpan since midnight.
                newSchedule.StartTime = startTimes.ToTimeSpan();
            }
            catch (FormatException)
            {
                return BadRequest();
            }
            // now is read once, so every comparison and delay in this request is measured from the
            // same instant.
            DateTime now = DateTime.Now;
            CommonWebResult result = new();
            // 紀錄新增的排程器 / Record the new schedule
            List<HistoryData> datas = new();
            // 標題 / Title
            newSchedule.Title = schedule.title;
            // Title, start day and start time are added first and in this order. The Month branch
            // later overwrites datas[1] with the actual first-run day, so this order must be kept.
            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Title], After = newSchedule.Title, IsDataWord = false });
            // 排程當日 / Start day
            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.StartDay], After = newSchedule.StartDate.ToString("yyyy/MM/dd"), IsDataWord = false });
            // 排程時間 / Start time
            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.StartTime], After = startTimes.ToString("HH:mm"), IsDataWord = false });
            // 排程週期 / Pattern
            newSchedule.Pattern = schedule.pattern;
            // startAfter is the delay handed to ScheduleManager.AddSchedule. For example, a start
            // of today at 09:30 with now at 10:00 gives minus 30 minutes, which the Once and Week
            // branches reject.
            DateTime startDateTime = (newSchedule.StartDate + newSchedule.StartTime);
            TimeSpan startAfter = startDateTime - now;
            // Only the Month branch sets DoLastDay from the input. Every other pattern stores
            // false.
            newSchedule.DoLastDay = false;
            switch (newSchedule.Pattern)
            {
                case SchedulePattern.Once:
                    {
                        // A one-time schedule is accepted only if its start lies in the future,
                        // and then DoStart is set. Otherwise the code tells apart a past day (-3)
                        // from a time already passed today (-4). The response is still JSON with
                        // status 200 and no type, and nothing is saved.
                        if (startAfter > TimeSpan.Zero)
                        {
                            newSchedule.DoStart = true;
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Pattern], After = LocalizationDefine[Word.OnlyOnce], IsDataWord = true });
                        }
                        else
                        {
                            if (startDateTime.Date < now.Date)
                            {
                                result.result = -3;
                            }
                            else
                            {
                                result.result = -4;
                            }
                            result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                            return Json(result);
                        }
                    }
                    break;
                case SchedulePattern.Week:
                    {
                        // A weekly schedule needs between one and seven listed days. Duplicate
                        // days are not removed; they only count toward the limit of seven.
                        if (schedule.weekdays == null || schedule.weekdays.Count() == 0 || schedule.weekdays.Count() > 7)
                        {
                            return BadRequest();
                        }
                        // The days are stored in the order they were posted, which matters later
                        // because ModifySchedule compares lists with SequenceEqual.
                        newSchedule.WeekDays = schedule.weekdays;
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Pattern], After = LocalizationDefine[Word.EveryWeek], IsDataWord = true });
                        string weekDay = string.Empty;
                        foreach (DayOfWeek day in newSchedule.WeekDays)
                        {
                            // Each day name is followed by the Split text. For Monday and Friday
                            // this builds Monday-name, split, Friday-name, split, and the trailing
                            // split is cut off next. The list is known to be non-empty, so
                            // LastIndexOf finds a split.
                            weekDay += LocalizationDefine[convertDayOfWeek(day)] + LocalizationDefine[Word.Split];
                        }
                        // 將字串最後一個分隔符號去除 / Remove the last split string
                        int lastLength = weekDay.LastIndexOf(LocalizationDefine[Word.Split]);
                        weekDay = weekDay.Remove(lastLength);
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], After = weekDay, IsDataWord = true, IsArray = true });
                        // The weekly case only checks that the entered start date and time are in
                        // the future. The listed days do not move the first run here, so
                        // startAfter is the delay to that entered moment.
                        if (startAfter > TimeSpan.Zero)
                        {
                            newSchedule.DoStart = true;
                        }
                        else
                        {
                            if (startDateTime.Date < now.Date)
                            {
                                result.result = -3;
                            }
                            else
                            {
                                result.result = -4;
                            }
                            result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                            return Json(result);
                        }
                    }
                    break;
                case SchedulePattern.Month:
                    {
                        // MonthDay 32 is recorded as always the last day. For 29, 30 and 31 an
                        // extra entry records the DoLastDay choice, which applies to months
                        // lacking that day.
                        newSchedule.MonthDay = schedule.monthday;
                        newSchedule.DoLastDay = schedule.doLastDay;
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Pattern], After = LocalizationDefine[Word.EveryMonth], IsDataWord = true });
                        if (newSchedule.MonthDay == 32)
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], After = LocalizationDefine[Word.AlwaysLastDayOfMonth], IsDataWord = true });
                        }
                        else
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], After = newSchedule.MonthDay.ToString(), IsDataWord = false });
                        }
                        if (newSchedule.MonthDay == 29 || newSchedule.MonthDay == 30 || newSchedule.MonthDay == 31)
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.IfTheDayNotExist293031], After = LocalizationDefine[newSchedule.DoLastDay ? Word.On : Word.Off], IsDataWord = true });
                        }
                        // Every monthly schedule is created started. Its first run is worked out
                        // next from the month day rather than from the entered start day, except
                        // when the month day is today.
                        newSchedule.DoStart = true;
                        // A month day earlier than today is moved on to next month.
                        if (newSchedule.MonthDay < now.Day)
                        {
                            // When the month day has already passed this month, the current year
                            // and month are handed to GetNextMonthDateTime to get a later run.
                            startAfter = ScheduleManager.GetNextMonthDateTime(newSchedule, now.Year, now.Month) - now;
                        }
                        else if (newSchedule.MonthDay == now.Day)
                        {
                            // When the month day is today, the entered start date and time decide
                            // the delay. A moment that is not in the future gives -4, never -3, in
                            // this branch.
                            if (startAfter <= TimeSpan.Zero)
                            {
                                result.result = -4;
                                result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                                return Json(result);
                            }
                        }
                        else
                        {
                            // When the month day is still ahead, the helper gets the previous
                            // month number, which is the same argument ModifySchedule uses for
                            // this case. If the result is not in the future, the request answers
                            // -4.
                            startAfter = ScheduleManager.GetNextMonthDateTime(newSchedule, now.Year, now.Month - 1) - now;
                            if (startAfter <= TimeSpan.Zero)
                            {
                                result.result = -4;
                                result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                                return Json(result);
                            }
                        }
                        // StartDate keeps the day of the first run, which ModifySchedule and
                        // InitialSchedule arm while DoStart is set; the start day entry records it.
                        newSchedule.StartDate = (now + startAfter).Date;
                        datas[1].After = newSchedule.StartDate.ToString("yyyy/MM/dd");
                    }
                    break;
                default:
                    {
                        return BadRequest();
                    }
            }
            // The action is copied for every pattern. Only OSShutdown carries the UPS settings
            // from the input. FunctionTest adds just an action entry, and any other action adds no
            // history entry and leaves the UPS fields unassigned here.
            newSchedule.Action = schedule.action;
            if (newSchedule.Action == ScheduleAction.OSShutdown)
            {
                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Action], After = LocalizationDefine[Word.OSShutdown], IsDataWord = true });
                newSchedule.UPSStop = schedule.upsStop;
                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutput], After = LocalizationDefine[newSchedule.UPSStop ? Word.On : Word.Off], IsDataWord = true });
                newSchedule.UPSStopPattern = schedule.upsStopPattern;
                if (newSchedule.UPSStop)
                {
                    if (newSchedule.UPSStopPattern == ScheduleUPSStopPattern.After)
                    {
                        newSchedule.RestartTime = schedule.duration;
                        // RestartTime is assigned before the bound check, but a 400 response here
                        // returns before anything is added to the context. Accepted values run
                        // from 1 to 86400.
                        if (newSchedule.RestartTime == 0 || newSchedule.RestartTime > 60 * 60 * 24)
                        {
                            return BadRequest();
                        }
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSStopTemporarily], IsDataWord = true });
                        string unitGroup = string.Empty;
                        // The duration is split into days, hours and minutes with 1440 and 60. For
                        // example, 1500 gives 1500/1440 = 1 day, 1500%1440/60 = 1 hour and 1500%60
                        // = 0 minutes, each number and unit joined by the Split text. IsUnitGroup
                        // marks the entry as this kind of value.
                        unitGroup = newSchedule.RestartTime / 1440 + LocalizationDefine[Word.Split];
                        unitGroup += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                        unitGroup += newSchedule.RestartTime % 1440 / 60 + LocalizationDefine[Word.Split];
                        unitGroup += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                        unitGroup += newSchedule.RestartTime % 60 + LocalizationDefine[Word.Split];
                        unitGroup += LocalizationDefine[Word.m];
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopDuration], After = unitGroup, IsUnitGroup = true, IsDataWord = true });
                    }
                    else
                    {
                        // In Always mode no duration is read from the input, and RestartTime is
                        // left as the new Schedule has it.
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSAlwaysStop], IsDataWord = true });
                    }
                }
            }
            else if (newSchedule.Action == ScheduleAction.FunctionTest)
            {
                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Action], After = LocalizationDefine[Word.UPSFunctionTest], IsDataWord = true });
            }
            // The title check and the insert share one lock, so no other code holding DbLock can
            // add the same title between the count and SaveChanges.
            lock (MvcGARBEMEXContext.DbLock)
            {
                // 排程器名稱不可重複 / Schedule group's name can not be repeat
                int countName = _context.Schedules.Count(sc => sc.Title == newSchedule.Title);
                // A duplicate title returns -2 with no type set, and nothing is saved.
                if (countName > 0)
                {
                    result.result = -2;
                    result.message = CommonDefine.MakeSentenceFor_IsUsed<CooperationController>(Word.Title, _localizer);
                }
                else
                {
                    try
                    {
                        // The AddSchedule call after the lock uses newSchedule.ScheduleId as it
                        // stands once SaveChanges has completed.
                        _context.Add(newSchedule);
                        _context.SaveChanges();
                        result.result = 0;
                        result.type = _localizer[LocalizationDefine[Word.Information]];
                        result.message = CommonDefine.MakeSentenceFor_IsCreated<CooperationController>(Word.Schedule, newSchedule.Title, _localizer);
                        // 紀錄新增歷程 / Record creation history
                        Logger.LoggingHistory(new()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.Schedule,
                            Content = newSchedule.Title,
                            IsContentWord = false,
                            Type = Word.Create,
                            Datas = datas,
                            UserName = PrivilegeController.GetLogin(_accessor)
                        });
                    }
                    catch
                    {
                        // Any exception from the save or the history logging gives -1 with the
                        // database error text. result.result then stays non-zero, so no timer is
                        // armed.
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    }
                }
            }
            // The timer is armed only after a successful save, and outside the lock. startAfter
            // comes from the pattern switch, or from the month-day calculation for monthly
            // schedules.
            if (result.result == 0)
            {
                ScheduleManager manager = ScheduleManager.GetInstance();
                // 加入 / Add
                manager.AddSchedule(newSchedule.ScheduleId, startAfter);
            }
            return Json(result);
        }

        /// <summary>
        /// 修改排程器 / Modify schedule
        /// </summary>
        /// <param name="schedule">排程器定義 / Schedule define</param>
        /// <returns>回應結果 / Result</returns>
        [HttpPost]
        [Authorize]
        public IActionResult ModifySchedule([FromBody] WebSchedule schedule)
        {
            // The same checks as CreateSchedule. Here id selects the row to change, and every
            // other field is compared against what is stored.
            if (schedule == null ||
                !Enum.IsDefined(schedule.upsStopPattern) ||
                !Enum.IsDefined(schedule.action) ||
                !Enum.IsDefined(schedule.pattern) ||
                schedule.startDay == null ||
                schedule.startTime == null ||
                schedule.title == null ||
                schedule.duration < 0 ||
                schedule.monthday < 0 ||
                schedule.monthday > 32)
            {
                // 參數不合法 / Not valid parameters
                return BadRequest();
            }
            CommonWebResult result = new();
            bool changed = false;
            Schedule group;
            // The whole modification runs under one lock: the load, the title check, the edits,
            // SaveChanges and the timer re-arm.
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    group = _context.Schedules.Single(s => s.ScheduleId == schedule.id);
                }
                catch
                {
                    // A missing id answers -1 as JSON with status 200, unlike the 400 response of
                    // _ScheduleEditor.
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = CommonDefine.MakeSentenceFor_SelectedNotExist<CooperationController>(Word.Schedule, _localizer);
                    result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                    return Json(result);
                }
                // 紀錄修改排程器的資料 / Record the data of Notify that was modified
                List<HistoryData> datas = new();
                // 標題 / title
                if (group.Title != schedule.title)
                {
                    // 排程群組名稱不可重複 / Schedule group's name can not be repeat
                    if (_context.Schedules.Count(s => s.Title == schedule.title) > 0)
                    {
                        result.result = -2;
                        result.message = CommonDefine.MakeSentenceFor_IsUsed<CooperationController>(Word.Title, _localizer);
                        return Json(result);
                    }
                    changed = true;
                    datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Title], Before = group.Title, After = schedule.title, IsDataWord = false });
                    group.Title = schedule.title;
                }
                // While DoStart is set the start day may be edited. When it is clear, the stored
                // day is fixed, and a submitted day that differs means the form is out of date.
                if (group.DoStart)
                {
                    //// start day & start time
                    // convert string to date
                    try
                    {
                        DateOnly startDay = DateOnly.ParseExact(schedule.startDay, "yyyy-MM-dd");
                        DateTime newStartDate = startDay.ToDateTime(TimeOnly.MinValue);
                        if (group.StartDate != newStartDate)
                        {
                            // 變更 / change
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.StartDay], Before = group.StartDate.ToString("yyyy/MM/dd"), After = newStartDate.ToString("yyyy/MM/dd"), IsDataWord = false });
                            group.StartDate = newStartDate;
                            changed = true;
                        }
                    }
                    catch (FormatException)
                    {
                        return BadRequest();
                    }
                }
                else
                {
                    // In this branch a malformed day is not caught, so the FormatException leaves
                    // the action instead of producing a 400 response.
                    DateOnly startDay = DateOnly.ParseExact(schedule.startDay, "yyyy-MM-dd");
                    DateTime newStartDate = startDay.ToDateTime(TimeOnly.MinValue);
                    if (newStartDate != group.StartDate)
                    {
                        result.result = -1;
                        result.type = _localizer[LocalizationDefine[Word.Error]];
                        result.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                        result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                        return Json(result);
                    }
                }
                try
                {
                    // The start time can be edited in either DoStart state. It counts as a change
                    // only when its hours and minutes differ from the stored value.
                    TimeOnly startTime = TimeOnly.ParseExact(schedule.startTime, "HH:mm");
                    TimeOnly oldTime = TimeOnly.FromTimeSpan(group.StartTime);
                    if (oldTime != startTime)
                    {
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.StartTime], Before = oldTime.ToString("HH:mm"), After = startTime.ToString("HH:mm"), IsDataWord = false });
                        group.StartTime = startTime.ToTimeSpan();
                        changed = true;
                    }
                }
                catch (FormatException)
                {
                    return BadRequest();
                }
                DateTime now = DateTime.Now;
                // These values use the start day and time after the edits above. The Month branch
                // later reads startDateTime for the -3/-4 choice, even after it moves StartDate.
                DateTime startDateTime = (group.StartDate + group.StartTime);
                TimeSpan startAfter = startDateTime - now;
                // The pattern can never change through this action. A different pattern is treated
                // as a stale form, so the assignment after the switch writes back the same value.
                if (schedule.pattern != group.Pattern)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                    result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                    return Json(result);
                }
                switch (schedule.pattern)
                {
                    case SchedulePattern.Once:
                        {
                            // A one-time schedule whose DoStart is clear cannot be edited, and the
                            // stale-form error is returned.
                            if (!group.DoStart)
                            {
                                result.result = -1;
                                result.type = _localizer[LocalizationDefine[Word.Error]];
                                result.message = CommonDefine.MakeSentenceFor_NotNewest<CooperationController>(_localizer);
                                result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                                return Json(result);
                            }
                            // An edited one-time start must still lie in the future, with the same
                            // -3 for a past day and -4 for a passed time today as in
                            // CreateSchedule.
                            if (startAfter <= TimeSpan.Zero)
                            {
                                if (startDateTime.Date < now.Date)
                                {
                                    result.result = -3;
                                }
                                else
                                {
                                    result.result = -4;
                                }
                                result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                                return Json(result);
                            }
                        }
                        break;
                    case SchedulePattern.Week:
                        {
                            // The same one-to-seven rule as CreateSchedule. Duplicates again only
                            // count toward the limit.
                            if (schedule.weekdays == null ||
                            schedule.weekdays.Count() == 0 ||
                            schedule.weekdays.Count() > 7)
                            {
                                return BadRequest();
                            }
                            // SequenceEqual compares order as well as content, so the same days
                            // posted in a different order count as a change and are logged.
                            if (!group.WeekDays.SequenceEqual(schedule.weekdays))
                            {
                                // change weekDay
                                changed = true;

                                string oldWeekDay = string.Empty;
                                // The old text is built only when days are stored. With none
                                // stored, Before stays the empty string.
                                if (group.WeekDays.Count() > 0)
                                {
                                    foreach (DayOfWeek oldDay in group.WeekDays)
                                    {
                                        oldWeekDay += LocalizationDefine[convertDayOfWeek(oldDay)] + LocalizationDefine[Word.Split];
                                    }
                                    // 將字串最後一個的分隔符號去除 / Remove the last split string
                                    int oldLength = oldWeekDay.LastIndexOf(LocalizationDefine[Word.Split]);
                                    oldWeekDay = oldWeekDay.Remove(oldLength);
                                }

                                string newWeekDay = string.Empty;
                                foreach (DayOfWeek newDay in schedule.weekdays)
                                {
                                    newWeekDay += LocalizationDefine[convertDayOfWeek(newDay)] + LocalizationDefine[Word.Split];
                                }
                                // 將字串最後一個的分隔符號去除 / Remove the last split string
                                int newLength = newWeekDay.LastIndexOf(LocalizationDefine[Word.Split]);
                                newWeekDay = newWeekDay.Remove(newLength);

                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], Before = oldWeekDay, After = newWeekDay, IsDataWord = true, IsArray = true });
                                group.WeekDays = schedule.weekdays;
                            }
                            // A started schedule keeps the delay to its entered start and must
                            // still be in the future. Otherwise it gets -3 or -4.
                            if (!group.DoStart || startAfter <= TimeSpan.Zero)
                            {
                                // 當日星期否與指定星期符合 / Today is weekday legal
                                if (group.DoStart)
                                {
                                    // 可重做工作 / Can redo only task
                                    if (startDateTime.Date < now.Date)
                                    {
                                        result.result = -3;
                                    }
                                    else
                                    {
                                        result.result = -4;
                                    }
                                    result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                                    return Json(result);
                                }
                                else
                                {
                                    // For a schedule whose DoStart is clear, the next run is today
                                    // at StartTime if today is a listed day and that time is still
                                    // ahead. Otherwise it comes from GetNextWeekDateTime. For
                                    // example, on a listed Wednesday at 10:00 with StartTime
                                    // 09:00, today's time has passed, so the next-week helper is
                                    // used.
                                    DateOnly dateNow = new(now.Year, now.Month, now.Day);
                                    if (group.WeekDays.Contains(dateNow.DayOfWeek))
                                    {
                                        startAfter = dateNow.ToDateTime(TimeOnly.FromTimeSpan(group.StartTime)) - now;
                                        if (startAfter <= TimeSpan.Zero)
                                        {
                                            // now is passed by ref and the left operand is
                                            // evaluated first. The now that is subtracted is
                                            // therefore whatever value the helper leaves in it.
                                            startAfter = ScheduleManager.GetNextWeekDateTime(group, ref now) - now;
                                        }
                                    }
                                    else
                                    {
                                        startAfter = ScheduleManager.GetNextWeekDateTime(group, ref now) - now;
                                    }
                                }
                            }
                        }
                        break;
                    case SchedulePattern.Month:
                        {
                            // A changed month day logs Before and After, with 32 shown as the
                            // last-day text. The DoLastDay option is logged when moving within 29
                            // to 31 and the option differs, or when moving into 29 to 31 from
                            // another day. Both values are assigned either way.
                            if (group.MonthDay != schedule.monthday)
                            {
                                // 變更 每月幾號執行 / change wen should do on month
                                changed = true;
                                if (group.MonthDay == 32)
                                {
                                    datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], Before = LocalizationDefine[Word.AlwaysLastDayOfMonth], After = schedule.monthday.ToString(), IsDataWord = true });
                                }
                                else if (schedule.monthday == 32)
                                {
                                    datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], Before = group.MonthDay.ToString(), After = LocalizationDefine[Word.AlwaysLastDayOfMonth], IsDataWord = true });
                                }
                                else
                                {
                                    datas.Add(new HistoryData { DataName = LocalizationDefine[Word.ExecDay], Before = group.MonthDay.ToString(), After = schedule.monthday.ToString(), IsDataWord = false });
                                }
                                if (group.MonthDay == 29 || group.MonthDay == 30 || group.MonthDay == 31)
                                {
                                    if (schedule.monthday == 29 || schedule.monthday == 30 || schedule.monthday == 31)
                                    {
                                        if (group.DoLastDay != schedule.doLastDay)
                                        {
                                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.IfTheDayNotExist293031], Before = LocalizationDefine[group.DoLastDay ? Word.On : Word.Off], After = LocalizationDefine[schedule.doLastDay ? Word.On : Word.Off], IsDataWord = true });
                                        }
                                    }
                                }
                                else
                                {
                                    if (schedule.monthday == 29 || schedule.monthday == 30 || schedule.monthday == 31)
                                    {
                                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.IfTheDayNotExist293031], After = LocalizationDefine[schedule.doLastDay ? Word.On : Word.Off], IsDataWord = true });
                                    }
                                }
                                group.MonthDay = schedule.monthday;
                                group.DoLastDay = schedule.doLastDay;
                            }
                            else if (schedule.monthday == 29 || schedule.monthday == 30 || schedule.monthday == 31)
                            {
                                if (group.DoLastDay != schedule.doLastDay)
                                {
                                    changed = true;
                                    datas.Add(new HistoryData { DataName = LocalizationDefine[Word.IfTheDayNotExist293031], Before = LocalizationDefine[group.DoLastDay ? Word.On : Word.Off], After = LocalizationDefine[schedule.doLastDay ? Word.On : Word.Off], IsDataWord = true });
                                    group.DoLastDay = schedule.doLastDay;
                                }
                            }
                            // A started schedule's first run is on its month day, as
                            // CreateSchedule arms it, and StartDate keeps that day.
                            if (group.DoStart && group.MonthDay != now.Day)
                            {
                                // Uses the same month choice as CreateSchedule: the current month
                                // when the day has passed, the previous month number when it is
                                // still ahead. StartDate is moved to the day of that run, but
                                // changed is not set, so this alone does not cause a save.
                                startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, group.MonthDay < now.Day ? now.Month : now.Month - 1) - now;
                                group.StartDate = (now + startAfter).Date;
                            }
                            // A started schedule whose month day is today keeps the delay to its
                            // entered start. If that is not in the future, -3 or -4 is chosen from
                            // the start date as it was before this branch moved it.
                            if (!group.DoStart || startAfter <= TimeSpan.Zero)
                            {
                                if (group.DoStart)
                                {
                                    if (startDateTime.Date < now.Date)
                                    {
                                        result.result = -3;
                                    }
                                    else
                                    {
                                        result.result = -4;
                                    }
                                    result.message = _localizer[LocalizationDefine[Word.StartTimeIsNotValid]];
                                    return Json(result);
                                }
                                // For a schedule whose DoStart is clear, the next run is chosen
                                // from the month day. If the day has passed this month, a later
                                // month is used. If it is today, today's StartTime is tried unless
                                // the stored start date is already today. If it is ahead, this
                                // month is tried first, with a later month as the fallback when
                                // that moment has passed.
                                if (group.MonthDay < now.Day)
                                {
                                    startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, now.Month) - now;
                                }
                                else if (group.MonthDay == now.Day)
                                {
                                    if (startDateTime.Year != now.Year || startDateTime.Month != now.Month || startDateTime.Day != now.Day)
                                    {
                                        DateOnly dateNow = new(now.Year, now.Month, now.Day);
                                        startAfter = dateNow.ToDateTime(TimeOnly.FromTimeSpan(group.StartTime)) - now;
                                        if (startAfter <= TimeSpan.Zero)
                                        {
                                            startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, now.Month) - now;
                                        }
                                    }
                                    else
                                    {
                                        startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, now.Month) - now;
                                    }
                                }
                                else
                                {
                                    startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, now.Month - 1) - now;
                                    if (startAfter <= TimeSpan.Zero)
                                    {
                                        startAfter = ScheduleManager.GetNextMonthDateTime(group, now.Year, now.Month) - now;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            return BadRequest();
                        }
                }
                group.Pattern = schedule.pattern;
                if (group.Action != schedule.action)
                {
                    changed = true;
                    // laction names the old action for the Before text. Anything other than
                    // OSShutdown or FunctionTest is shown as TaskExecution.
                    Word? laction;
                    if (group.Action == ScheduleAction.OSShutdown) laction = Word.OSShutdown;
                    else if (group.Action == ScheduleAction.FunctionTest) laction = Word.UPSFunctionTest;
                    else laction = Word.TaskExecution;
                    if (schedule.action == ScheduleAction.OSShutdown)
                    {
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Action], Before = LocalizationDefine[laction.Value], After = LocalizationDefine[Word.OSShutdown], IsDataWord = true });
                        // When switching to OSShutdown, the UPS settings are logged with After
                        // values only, because the old action had no shutdown settings to show.
                        group.UPSStop = schedule.upsStop;
                        datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutput], After = LocalizationDefine[group.UPSStop ? Word.On : Word.Off], IsDataWord = true });
                        group.UPSStopPattern = schedule.upsStopPattern;
                        if (group.UPSStop)
                        {
                            if (group.UPSStopPattern == ScheduleUPSStopPattern.After)
                            {
                                group.RestartTime = schedule.duration;
                                if (group.RestartTime == 0 || group.RestartTime > 60 * 60 * 24)
                                {
                                    // As in CreateSchedule, RestartTime must be from 1 to 86400.
                                    // The 400 response returns before SaveChanges.
                                    return BadRequest();
                                }
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSStopTemporarily], IsDataWord = true });
                                string unitGroup = string.Empty;
                                unitGroup = group.RestartTime / 1440 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                                unitGroup += group.RestartTime % 1440 / 60 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                                unitGroup += group.RestartTime % 60 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.m];
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopDuration], After = unitGroup, IsUnitGroup = true, IsDataWord = true });
                            }
                            else
                            {
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSAlwaysStop], IsDataWord = true });
                            }
                        }
                    }
                    else
                    {
                        // Switching to FunctionTest or TaskExecution resets the UPS fields to stop
                        // on, After mode and a RestartTime of 720. By the day, hour and minute
                        // split, 720 is 0 days, 12 hours and 0 minutes.
                        group.UPSStop = true;
                        group.UPSStopPattern = ScheduleUPSStopPattern.After;
                        group.RestartTime = 12 * 60;
                        if (schedule.action == ScheduleAction.FunctionTest)
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Action], Before = LocalizationDefine[laction.Value], After = LocalizationDefine[Word.UPSFunctionTest], IsDataWord = true });
                        }
                        if (schedule.action == ScheduleAction.TaskExecution)
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.Action], Before = LocalizationDefine[laction.Value], After = LocalizationDefine[Word.TaskExecution], IsDataWord = true });
                        }
                    }
                    group.Action = schedule.action;
                }
                else if (group.Action == ScheduleAction.OSShutdown)
                {
                    // The action is unchanged and still OSShutdown, so only the UPS settings are
                    // compared. For any other unchanged action the UPS fields are left as stored.
                    if (group.UPSStop != schedule.upsStop)
                    {
                        changed = true;
                        group.UPSStop = schedule.upsStop;

                        // Turning the stop on copies the posted pattern. After mode takes and
                        // checks the posted duration, and Always mode takes 720. Pattern and
                        // duration are both set here, so the check that follows finds nothing more
                        // to log.
                        if (schedule.upsStop)
                        {
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutput], Before = LocalizationDefine[Word.Off], After = LocalizationDefine[Word.On], IsDataWord = true });
                            group.UPSStopPattern = schedule.upsStopPattern;
                            if (group.UPSStopPattern == ScheduleUPSStopPattern.After)
                            {
                                group.RestartTime = schedule.duration;
                                if (group.RestartTime == 0 || group.RestartTime > 60 * 60 * 24)
                                {
                                    return BadRequest();
                                }
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSStopTemporarily], IsDataWord = true });
                                string unitGroup = string.Empty;
                                unitGroup = group.RestartTime / 1440 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                                unitGroup += group.RestartTime % 1440 / 60 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                                unitGroup += group.RestartTime % 60 + LocalizationDefine[Word.Split];
                                unitGroup += LocalizationDefine[Word.m];
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopDuration], After = unitGroup, IsUnitGroup = true, IsDataWord = true });
                            }
                            else
                            {
                                group.RestartTime = 12 * 60;
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], After = LocalizationDefine[Word.UPSAlwaysStop], IsDataWord = true });
                            }
                            group.UPSStopPattern = schedule.upsStopPattern;
                        }
                        else
                        {
                            // Turning the stop off puts the pattern and duration back to After and
                            // 720, the same baseline used when the action moves away from
                            // OSShutdown.
                            group.UPSStopPattern = ScheduleUPSStopPattern.After;
                            group.RestartTime = 12 * 60;
                            datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutput], Before = LocalizationDefine[Word.On], After = LocalizationDefine[Word.Off], IsDataWord = true });
                        }
                    }
                    // no else -> change upsstop to on then do insture ride though, so thoer no else
                    if (group.UPSStop)
                    {
                        // else change upsstopduration which upsstop is on
                        if (group.UPSStopPattern != schedule.upsStopPattern)
                        {
                            // This branch runs only when UPSStop was already on and the posted
                            // pattern differs. Moving to Always resets RestartTime to 720, and
                            // moving to After takes the posted duration after checking its bound.
                            changed = true;
                            group.UPSStopPattern = schedule.upsStopPattern;
                            if (group.UPSStopPattern == ScheduleUPSStopPattern.Always)
                            {
                                group.RestartTime = 12 * 60;
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], Before = LocalizationDefine[Word.UPSStopTemporarily], After = LocalizationDefine[Word.UPSAlwaysStop], IsDataWord = true });
                            }
                            else
                            {
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopOutputMode], Before = LocalizationDefine[Word.UPSAlwaysStop], After = LocalizationDefine[Word.UPSStopTemporarily], IsDataWord = true });
                                group.RestartTime = schedule.duration;
                                if (group.RestartTime == 0 || group.RestartTime > 60 * 60 * 24)
                                {
                                    return BadRequest();
                                }
                                string after = string.Empty;
                                after = group.RestartTime / 1440 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                                after += group.RestartTime % 1440 / 60 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                                after += group.RestartTime % 60 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.m];
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopDuration], After = after, IsUnitGroup = true, IsDataWord = true });
                            }
                        }
                        else if (group.UPSStopPattern == ScheduleUPSStopPattern.After)
                        {
                            // The duration bound is checked even when nothing changes. If UPSStop
                            // was just turned on, RestartTime already equals the posted duration,
                            // so no second entry is added.
                            if (schedule.duration == 0 || schedule.duration > 60 * 60 * 24)
                            {
                                return BadRequest();
                            }
                            if (group.RestartTime != schedule.duration)
                            {
                                changed = true;
                                string before = string.Empty;
                                // The stored and posted durations are each split into days, hours
                                // and minutes. For example, 90 gives 0 days, 1 hour and 30
                                // minutes.
                                before = group.RestartTime / 1440 + LocalizationDefine[Word.Split];
                                before += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                                before += group.RestartTime % 1440 / 60 + LocalizationDefine[Word.Split];
                                before += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                                before += group.RestartTime % 60 + LocalizationDefine[Word.Split];
                                before += LocalizationDefine[Word.m];
                                string after = string.Empty;
                                after = schedule.duration / 1440 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.day] + LocalizationDefine[Word.Split];
                                after += schedule.duration % 1440 / 60 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.h] + LocalizationDefine[Word.Split];
                                after += schedule.duration % 60 + LocalizationDefine[Word.Split];
                                after += LocalizationDefine[Word.m];
                                datas.Add(new HistoryData { DataName = LocalizationDefine[Word.UPSStopDuration], Before = before, After = after, IsUnitGroup = true, IsDataWord = true });
                                group.RestartTime = schedule.duration;
                            }
                        }
                    }
                }
                // With nothing changed, the action reports success with the nothing-changed text.
                // It skips SaveChanges and the timer re-arm, so assignments made without setting
                // changed, such as the StartDate moved in the Month branch, are not saved.
                if (!changed)
                {
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    return Json(result);
                }
                ScheduleManager manager = ScheduleManager.GetInstance();
                try
                {
                    // Only DbUpdateException is caught. The timer is re-armed with AddSchedule,
                    // the same call CreateSchedule uses, only after the save succeeds, and it gets
                    // the existing id and the delay worked out above.
                    _context.SaveChanges();
                    // 修改 / modify
                    manager.AddSchedule(group.ScheduleId, startAfter);
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = CommonDefine.MakeSentenceFor_IsUpdated<CooperationController>(Word.Schedule, group.Title, _localizer);
                    // 紀錄修改之歷程 / Record change history
                    Logger.LoggingHistory(new()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.Schedule,
                        Content = group.Title,
                        IsContentWord = false,
                        Type = Word.Change,
                        Datas = datas,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                }
                catch (DbUpdateException)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }
                return Json(result);
            }
        }

        /// <summary>
        /// 刪除排程器 / Delete schedule group
        /// </summary>
        /// <param name="id">欲刪除的排程器編號 / Id requested to be deleted</param>
        /// <returns></returns>
        [HttpPost]
        [Authorize]
        public IActionResult DeleteSchedule(int id)
        {
            // Deleting loads the row under the lock, removes it, then drops its id from
            // ScheduleManager. A missing id answers -1 as JSON with status 200.
            CommonWebResult result = new();
            lock (MvcGARBEMEXContext.DbLock)
            {
                Schedule group;
                try
                {
                    group = _context.Schedules.Single(s => s.ScheduleId == id);
                }
                catch
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = CommonDefine.MakeSentenceFor_SelectedNotExist<CooperationController>(Word.Schedule, _localizer);
                    result.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<CooperationController>(_localizer);
                    return Json(result);
                }
                try
                {
                    // RemoveSchedule runs only after SaveChanges succeeds. A failed save, a failed
                    // timer removal or a failed log write all report the database error text.
                    _context.Remove(group);
                    _context.SaveChanges();
                    // 移除 / Remove
                    ScheduleManager manager = ScheduleManager.GetInstance();
                    manager.RemoveSchedule(group.ScheduleId);
                    // 紀錄 刪除之歷程 / Record delete history
                    Logger.LoggingHistory(new()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.Schedule,
                        Content = group.Title,
                        IsContentWord = false,
                        Type = Word.Delete,
                        UserName = PrivilegeController.GetLogin(_accessor)
                    });
                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = CommonDefine.MakeSentenceFor_IsDeleted<CooperationController>(Word.Schedule, group.Title, _localizer);
                }
                catch
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(result);
        }

        /// <summary>
        /// 檢查日期的星期是否符合 / Check date to week day is equal desired week day
        /// </summary>
        /// <param name="date">檢查的日期 / Check day</param>
        /// <param name="weekDay">欲符合的星期 / Desired week day</param>
        /// <returns></returns>
        [HttpPost]
        [Authorize]
        public IActionResult CheckDateOfWeek(string date, DayOfWeek weekDay, bool dateChange)
        {
            // Serves two uses, chosen by dateChange. With dateChange set, the result is the
            // weekday number of the date, from Sunday 0 to Saturday 6. Without it, the result is 0
            // when the date falls on a different weekday from weekDay, and -1 with a warning when
            // it falls on the same one.
            CommonWebResult result = new();
            DateOnly userDay;
            try
            {
                // The date must be exactly year-month-day with dashes. Any parse failure,
                // including a null string, gives a 400 response.
                userDay = DateOnly.ParseExact(date, "yyyy-MM-dd");
            }
            catch
            {
                return BadRequest();
            }
            if (dateChange)
            {
                // For example, a date falling on a Monday gives 1. A Sunday gives 0, the same
                // number as the success code of the other mode, so the caller must read the result
                // according to the flag it sent.
                result.result = (int)userDay.DayOfWeek;
            }
            else
            {
                if (userDay.DayOfWeek != weekDay)
                {
                    result.result = 0;
                }
                else
                {
                    // Here the date falls on weekDay itself. The warning text is the
                    // CanNotRemoveStartDay message, returned with the result -1.
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Warning]];
                    result.message = _localizer[LocalizationDefine[Word.CanNotRemoveStartDay]];
                }
            }
            return Json(result);
        }

        /// <summary>
        /// 排程器Web專屬資料結構 / Schedule's data structure for web
        /// </summary>
        public class WebSchedule
        {
            /// <summary>
            /// ID / id
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// 標題 / Title
            /// </summary>
            public string? title { get; set; }
            /// <summary>
            /// 當日日期 / Start date
            /// </summary>
            public string? startDay { get; set; }
            /// <summary>
            /// 啟動時間 / Start time
            /// </summary>
            public string? startTime { get; set; }
            /// <summary>
            /// 週期 / Pattern
            /// </summary>
            public SchedulePattern pattern { get; set; }
            /// <summary>
            /// 欲執行意星期 / Desired week day
            /// </summary>
            public List<DayOfWeek>? weekdays { get; set; }
            /// <summary>
            /// 欲執行之每月幾日 / Desired month day
            /// </summary>
            public int monthday { get; set; }
            /// <summary>
            /// 若今月沒有該日期時改執行當月最後一天 / do last day of this month when the day not exist
            /// </summary>
            public bool doLastDay { get; set; }
            /// <summary>
            /// 執行動作 / Action
            /// </summary>
            public ScheduleAction action { get; set; }
            /// <summary>
            /// UPS是否同時停止輸出 / Should stop UPS output parallel?
            /// </summary>
            public bool upsStop { get; set; }
            /// <summary>
            /// UPS欲停止輸出方式 / UPS stop output method
            /// </summary>
            public ScheduleUPSStopPattern upsStopPattern { get; set; }
            /// <summary>
            /// 持續時間 / Duration
            /// </summary>
            public int duration { get; set; }
        }
    }
}
