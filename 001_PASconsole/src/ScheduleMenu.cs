/*
 * Drives the console screens for the server's schedules over HTTP. Show fetches the list on every
 * pass of its loop, so a create, edit or delete shows up as soon as control comes back to it.
 * ScheduleOperation and EditSchedule return an Item that tells Show whether to redraw the list
 * (GoBack) or leave to the given menu (GoTop). EditSchedule works on a WebSchedule, built from its
 * defaults or by ToWeb from a listed Schedule. Only Commit and the delete branch write to the
 * server, and the weekday helpers ask the server's CheckDateOfWeek action about the start day.
 */
using System.Net.Http.Json;
using System.Text.Json;
using static PAS_console.CommonDefine;
using static PAS_console.Localization;

namespace PAS_console
{
    /// <summary>
    /// Schedule menu: lists the server's schedules and creates, edits or deletes one through the
    /// Scheduler actions.
    /// </summary>
    internal class ScheduleMenu
    {
        // Numbers of the server's SchedulePattern, ScheduleAction and ScheduleUPSStopPattern.
        private const int Once = 0, Week = 1, Month = 2;
        /// <summary>
        /// Compared against the action number: only OSShutdown shows the UPS output rows in
        /// EditSchedule.
        /// </summary>
        private const int OSShutdown = 0, FunctionTest = 1, TaskExecution = 2;
        /// <summary>
        /// Compared against upsStopPattern: only StopAfter shows the Duration row.
        /// </summary>
        private const int StopAlways = 0, StopAfter = 1;
        // A month day of 32 means the last day of every month.
        private const int LastDayOfMonth = 32;

        /// <summary>
        /// Negative members are key options and fixed actions, and members from 0 up are the
        /// editable rows of EditSchedule. Show puts the negative ones and schedule indexes (0 and
        /// up) in one int menu, so the two ranges must stay apart.
        /// </summary>
        private enum Item
        {
            Create = -1,
            GoBack = -2,
            GoTop = -3,
            Save = -4,
            Edit = -5,
            Delete = -6,
            // Shown only: the server does not take a change of it.
            Shown = -7,
            Title = 0,
            StartDay,
            StartTime,
            Pattern,
            ExecDay,
            LastDay,
            Action,
            UPSStop,
            UPSStopMode,
            Duration,
        }

        /// <summary>
        /// A schedule as the list action returns it.
        /// </summary>
        private class Schedule
        {
            /// <summary>
            /// Sent back as the id in the modify body and in the delete form.
            /// </summary>
            public int ScheduleId { get; set; }
            public string? Title { get; set; }
            public int Pattern { get; set; }
            public DateTime StartDate { get; set; }
            public TimeSpan StartTime { get; set; }
            public int Action { get; set; }
            /// <summary>
            /// May be null in the reply; ToWeb turns null into an empty list.
            /// </summary>
            public List<DayOfWeek>? WeekDays { get; set; }
            public bool DoLastDay { get; set; }
            public bool UPSStop { get; set; }
            public int UPSStopPattern { get; set; }
            /// <summary>
            /// Handed to EditSchedule as canChangeDay, which decides whether the start day row can
            /// be picked.
            /// </summary>
            public bool DoStart { get; set; }
            /// <summary>
            /// Carried into WebSchedule.duration by ToWeb.
            /// </summary>
            public int RestartTime { get; set; }
            /// <summary>
            /// 1 to 31, or LastDayOfMonth.
            /// </summary>
            public int MonthDay { get; set; }
        }

        /// <summary>
        /// The body the create and modify actions take.
        /// </summary>
        private class WebSchedule
        {
            /// <summary>
            /// Stays 0 for a new schedule; ToWeb sets it to the ScheduleId for an edit.
            /// </summary>
            public int id { get; set; }
            public string title { get; set; } = string.Empty;
            /// <summary>
            /// Defaults to today in yyyy-MM-dd, the same form ToWeb writes.
            /// </summary>
            public string startDay { get; set; } = DateTime.Today.ToString("yyyy-MM-dd");
            /// <summary>
            /// Left empty on create, and Commit refuses to send until a time is entered.
            /// </summary>
            public string startTime { get; set; } = string.Empty;
            public int pattern { get; set; } = Once;
            public List<DayOfWeek> weekdays { get; set; } = new List<DayOfWeek>();
            /// <summary>
            /// Today's day of the month, so a schedule created on the 15th starts with monthday 15.
            /// </summary>
            public int monthday { get; set; } = DateTime.Today.Day;
            public bool doLastDay { get; set; }
            public int action { get; set; } = OSShutdown;
            /// <summary>
            /// New schedules default to upsStop on, StopAfter mode and a duration of 720, so all
            /// three UPS rows show for the default OSShutdown action.
            /// </summary>
            public bool upsStop { get; set; } = true;
            public int upsStopPattern { get; set; } = StopAfter;
            public int duration { get; set; } = 720;
        }

        /// <summary>
        /// Each pass fetches the list again, draws it and handles the pick. The loop ends only by
        /// returning goMenu: when the user presses 'b' or 'm', when a sub-screen answers GoTop, or
        /// when the list request gives no response.
        /// </summary>
        public async Task<Menu> Show(Menu goMenu)
        {
            while (true)
            {
                // An empty form is posted; with no response there is nothing to show, so the menu
                // is left.
                var response = PostAsyncForAuth(UrlOfPA + "/Scheduler/GetScheduleList", new FormUrlEncodedContent(new Dictionary<string, string>()));
                if (response == null)
                {
                    return goMenu;
                }
                // Case-insensitive matching lets the reply's property names match the PascalCase
                // properties; a JSON null gives an empty list.
                var schedules = JsonSerializer.Deserialize<List<Schedule>>(await response.Content.ReadAsStringAsync(),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new List<Schedule>();

                MenuManager.OutputTitle(g_localizer[LocalizationDefine[Word.ScheduleList]]);
                if (schedules.Count == 0)
                {
                    Console.WriteLine(g_localizer[LocalizationDefine[Word.ThereAreNotAnySchedules]] + Environment.NewLine);
                }
                // Titles are unique on the server, so they can key the list.
                var menus = new Dictionary<string, int>();
                // Each schedule's one-line description is shown under its title as a footer, keyed
                // by the same title.
                var footers = new Dictionary<string, string>();
                // The index i is the menu value, so a pick of 0 or more is read back as
                // schedules[selected].
                for (int i = 0; i < schedules.Count; i++)
                {
                    menus.Add(schedules[i].Title ?? string.Empty, i);
                    footers.Add(schedules[i].Title ?? string.Empty, "   " + Describe(ToWeb(schedules[i])));
                }
                var options = new List<OptionMenu<int>>
                {
                    new OptionMenu<int>() { menu = (int)Item.Create, optionKey = 'c', displayString = g_localizer[LocalizationDefine[Word.EnterCToCreate]] },
                    new OptionMenu<int>() { menu = (int)Item.GoBack, optionKey = 'b', displayString = g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                    new OptionMenu<int>() { menu = (int)Item.GoTop, optionKey = 'm', displayString = g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
                };
                // Returns either a schedule index or one of the negative Item values of the
                // options.
                int selected = MenuManager.SelectMenu(MenuManager.ListMenu(menus, null, footers), options);

                Item next;
                if (selected == (int)Item.GoBack || selected == (int)Item.GoTop)
                {
                    return goMenu;
                }
                else if (selected == (int)Item.Create)
                {
                    // A new WebSchedule brings the default values. Create and canChangeDay are
                    // both true, so the pattern and start day rows are editable.
                    next = await EditSchedule(new WebSchedule(), true, true);
                }
                else
                {
                    // The pick is a schedule index here, since every option value is negative.
                    next = await ScheduleOperation(schedules[selected]);
                }
                // GoBack and any other answer fall through to the next pass, which reloads the
                // list with the change.
                if (next == Item.GoTop)
                {
                    return goMenu;
                }
            }
        }

        /// <summary>
        /// Edit or delete one schedule.
        /// </summary>
        private async Task<Item> ScheduleOperation(Schedule schedule)
        {
            MenuManager.OutputTitle(schedule.Title ?? string.Empty);
            var menus = new Dictionary<string, Item>
            {
                { g_localizer[LocalizationDefine[Word.EditSchedule]], Item.Edit },
                { g_localizer[LocalizationDefine[Word.DeleteSchedule]], Item.Delete },
            };
            var options = new List<OptionMenu<Item>>
            {
                new OptionMenu<Item>() { menu = Item.GoBack, optionKey = 'b', displayString = g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<Item>() { menu = Item.GoTop, optionKey = 'm', displayString = g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            // Only Edit and Delete are rows; 'b' gives GoBack, 'm' gives GoTop, and any other
            // value is treated as GoBack.
            switch (MenuManager.SelectMenu(MenuManager.ListMenu(menus), options))
            {
                // The edit works on a WebSchedule built by ToWeb from the listed values; the
                // pattern row is fixed because create is false.
                case Item.Edit:
                    // The start day can only change while the schedule has not started.
                    return await EditSchedule(ToWeb(schedule), false, schedule.DoStart);
                case Item.Delete:
                    // No is the current choice, so Esc answers No and nothing is deleted.
                    if (Choose(Word.ConfirmDeleteSchedule, false, (Word.Yes, true), (Word.No, false)))
                    {
                        // The server is told which schedule to delete by its ScheduleId alone.
                        var form = new Dictionary<string, string> { { "id", schedule.ScheduleId.ToString() } };
                        await CommitToServer(async () => await PostToServer("/Scheduler/DeleteSchedule", new FormUrlEncodedContent(form)));
                    }
                    // GoBack after either answer makes Show reload the list, so a deleted schedule
                    // drops out.
                    return Item.GoBack;
                case Item.GoTop:
                    return Item.GoTop;
                default:
                    return Item.GoBack;
            }
        }

        /// <summary>
        /// The list of a schedule's values; 's' creates or saves it. Leaving with changes asks
        /// first.
        /// </summary>
        private async Task<Item> EditSchedule(WebSchedule s, bool create, bool canChangeDay)
        {
            // A JSON snapshot of the start values; leaving compares against it to know whether
            // anything changed.
            string original = JsonSerializer.Serialize(s);
            while (true)
            {
                MenuManager.OutputTitle(g_localizer[LocalizationDefine[create ? Word.CreateSchedule : Word.EditSchedule]]);
                var menus = new Dictionary<string, Item>();
                // Each row's key is the localized label joined to its current value by
                // AddColonSpace; a row that may not be edited is stored as Item.Shown.
                void Add(Item item, Word word, string value, bool editable = true)
                {
                    menus.Add(MenuManager.AddColonSpace(g_localizer[LocalizationDefine[word]], value), editable ? item : Item.Shown);
                }
                Add(Item.Title, Word.Title, s.title);
                Add(Item.StartDay, Word.StartDay, s.startDay, canChangeDay);
                Add(Item.StartTime, Word.StartTime, s.startTime);
                // The pattern can be chosen only when creating; on edit its row is stored as
                // Shown.
                Add(Item.Pattern, Word.Pattern, PatternText(s.pattern), create);
                // Once has no execution day, so the row is left out.
                if (s.pattern != Once)
                {
                    Add(Item.ExecDay, Word.ExecDay, ExecDayText(s));
                }
                // Only days 29 to 31 can be missing from a month (31 in a 30-day month, for
                // example), so only then is the fallback to the last day offered. A monthday of 32
                // already means the last day.
                if (s.pattern == Month && s.monthday >= 29 && s.monthday <= 31)
                {
                    Add(Item.LastDay, Word.IfTheDayNotExist293031, OnOffText(s.doLastDay));
                }
                Add(Item.Action, Word.Action, ActionText(s.action));
                // The UPS output rows apply only to OSShutdown. With another action they are
                // hidden, but their values stay in s and are still sent.
                if (s.action == OSShutdown)
                {
                    Add(Item.UPSStop, Word.UPSStopOutput, OnOffText(s.upsStop));
                    // The mode row appears only under upsStop, and the Duration row only under
                    // StopAfter.
                    if (s.upsStop)
                    {
                        Add(Item.UPSStopMode, Word.UPSStopOutputMode, g_localizer[LocalizationDefine[s.upsStopPattern == StopAfter ? Word.UPSStopTemporarily : Word.UPSAlwaysStop]]);
                        if (s.upsStopPattern == StopAfter)
                        {
                            Add(Item.Duration, Word.UPSStopDuration, s.duration + g_localizer[LocalizationDefine[Word.m]]);
                        }
                    }
                }
                var options = new List<OptionMenu<Item>>
                {
                    new OptionMenu<Item>() { menu = Item.Save, optionKey = 's', displayString = g_localizer[LocalizationDefine[Word.EnterSToSave]] },
                    new OptionMenu<Item>() { menu = Item.GoBack, optionKey = 'b', displayString = g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                    new OptionMenu<Item>() { menu = Item.GoTop, optionKey = 'm', displayString = g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
                };
                // A Shown row comes back as Item.Shown, which no case handles, so the loop just
                // redraws.
                Item selected = MenuManager.SelectMenu(MenuManager.ListMenu(menus), options);
                switch (selected)
                {
                    case Item.Title:
                        Console.Write(g_localizer[LocalizationDefine[Word.Title]] + g_localizer[LocalizationDefine[Word.Colon]]);
                        // The current title is passed to CommonInput; an empty result keeps the
                        // old title.
                        string title = CommonInput(false, maxLength64, s.title);
                        Console.WriteLine();
                        if (!string.IsNullOrEmpty(title)) s.title = title;
                        break;
                    case Item.StartDay:
                        string day = InputScheduleDate();
                        Console.WriteLine();
                        // An empty entry keeps the old day and skips the weekday check.
                        if (!string.IsNullOrEmpty(day))
                        {
                            s.startDay = day;
                            // The new start day's weekday is ticked, as the server answers it, the
                            // same as on the page.
                            var form = new Dictionary<string, string> { { "date", day }, { "dateChange", "true" } };
                            using var response = PostAsyncForAuth(UrlOfPA + "/Scheduler/CheckDateOfWeek", new FormUrlEncodedContent(form));
                            // The reply's result carries the weekday number of the new day; a
                            // missing response or a null reply gives -1, and nothing is added.
                            int weekDay = response == null ? -1 : JsonSerializer.Deserialize<CommonWebResult>(await response.Content.ReadAsStringAsync())?.result ?? -1;
                            // For example, a result of 3 adds DayOfWeek.Wednesday unless it is
                            // already there. The sort keeps the days in Sunday-to-Saturday order,
                            // both for display and for the snapshot compare.
                            if (weekDay >= 0 && !s.weekdays.Contains((DayOfWeek)weekDay))
                            {
                                s.weekdays.Add((DayOfWeek)weekDay);
                                s.weekdays.Sort();
                            }
                        }
                        break;
                    case Item.StartTime:
                        string time = InputTime();
                        Console.WriteLine();
                        // An empty entry keeps the old time.
                        if (!string.IsNullOrEmpty(time)) s.startTime = time;
                        break;
                    case Item.Pattern:
                        // Esc in Choose returns the current pattern, so nothing changes.
                        s.pattern = Choose(Word.Pattern, s.pattern, (Word.OnlyOnce, Once), (Word.EveryWeek, Week), (Word.EveryMonth, Month));
                        break;
                    case Item.ExecDay:
                        // ExecDay is shown only for Week and Month, so the other branches here
                        // handle Month.
                        if (s.pattern == Week)
                        {
                            await EditWeekDays(s.weekdays, s.startDay);
                        }
                        else if (Choose(Word.ExecDay, s.monthday == LastDayOfMonth, (Word.ExecDay, false), (Word.AlwaysLastDayOfMonth, true)))
                        {
                            s.monthday = LastDayOfMonth;
                        }
                        else
                        {
                            // Asks for a number from 1 to 31 with no preset text. An empty entry
                            // leaves monthday as it was, which may still be 32.
                            string monthDay = EnterNumberWithText(1, 31, Word.ExecDay, string.Empty);
                            Console.WriteLine();
                            if (!string.IsNullOrEmpty(monthDay)) s.monthday = Convert.ToInt32(monthDay);
                        }
                        break;
                    case Item.LastDay:
                        // Switches whether a schedule on a missing 29th to 31st runs on the
                        // month's last day.
                        s.doLastDay = Choose(Word.IfTheDayNotExist293031, s.doLastDay, (Word.On, true), (Word.Off, false));
                        break;
                    case Item.Action:
                        // Switching away from OSShutdown hides the UPS rows on the next redraw.
                        s.action = Choose(Word.Action, s.action, (Word.OSShutdown, OSShutdown), (Word.UPSFunctionTest, FunctionTest), (Word.TaskExecution, TaskExecution));
                        break;
                    case Item.UPSStop:
                        s.upsStop = Choose(Word.UPSStopOutput, s.upsStop, (Word.On, true), (Word.Off, false));
                        break;
                    case Item.UPSStopMode:
                        // StopAfter is listed first, though StopAlways has the number 0.
                        s.upsStopPattern = Choose(Word.UPSStopOutputMode, s.upsStopPattern, (Word.UPSStopTemporarily, StopAfter), (Word.UPSAlwaysStop, StopAlways));
                        break;
                    case Item.Duration:
                        // Accepts 1 to 86400, with the current duration as the preset text and
                        // Word.m after the number.
                        string duration = EnterNumberWithText(1, 86400, Word.UPSStopDuration, s.duration.ToString(), Word.m);
                        Console.WriteLine();
                        if (!string.IsNullOrEmpty(duration)) s.duration = Convert.ToInt32(duration);
                        break;
                    case Item.Save:
                        // Success returns GoBack so Show reloads the list; a refusal keeps the
                        // editor open with the values entered.
                        if (await Commit(s, create))
                        {
                            return Item.GoBack;
                        }
                        break;
                    case Item.GoBack:
                    case Item.GoTop:
                        // With unchanged values the editor is left at once, returning the key that
                        // was pressed.
                        if (JsonSerializer.Serialize(s) == original)
                        {
                            return selected;
                        }
                        // On create the current answer is Item.Edit, so Esc stays in the editor.
                        // On edit, ConfirmSaveWithBack is given the same three outcomes: save,
                        // leave with the pressed key, or stay.
                        Item answer = create
                            ? Choose(Word.ScheduleHasNotBeenCreated, Item.Edit, (Word.CreateAndGoBack, Item.Save), (Word.GoBackWithoutCreating, selected))
                            : MenuManager.ConfirmSaveWithBack(Item.Save, selected, Item.Edit);
                        // Leaving without saving, or saving with success, returns the pressed key;
                        // a failed save or any other answer stays in the loop.
                        if (answer == selected || (answer == Item.Save && await Commit(s, create)))
                        {
                            return selected;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the schedule; true when the server took it.
        /// </summary>
        private static async Task<bool> Commit(WebSchedule s, bool create)
        {
            // The server needs a title and a start time and refuses a week with no day.
            if (string.IsNullOrEmpty(s.title) || string.IsNullOrEmpty(s.startTime) || (s.pattern == Week && s.weekdays.Count == 0))
            {
                Console.WriteLine(g_localizer[LocalizationDefine[Word.InvalidValue]]);
                EnterAnyKeyToContinue();
                return false;
            }
            // Only the path differs between create and modify; both get the whole WebSchedule as
            // JSON.
            string path = create ? "/Scheduler/CreateSchedule" : "/Scheduler/ModifySchedule";
            // True only when CommitToServer's result is exactly 1.
            return await CommitToServer(async () => await PostToServer(path, JsonContent.Create(s))) == 1;
        }

        private static async Task<bool> PostToServer(string path, HttpContent content)
        {
            // A non-success status makes EnsureSuccessStatusCode throw HttpRequestException before
            // the body is read; otherwise CheckCommonWebResult judges the body.
            using (var response = await Program.client.PostAsync(UrlOfPA + path, content))
            {
                response.EnsureSuccessStatusCode();
                return CheckCommonWebResult(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Turns weekdays on and off until 'b'; the server refuses removing the start day's weekday
        /// (-1).
        /// </summary>
        private static async Task EditWeekDays(List<DayOfWeek> weekdays, string startDay)
        {
            // Loops until 'b'. Each pass redraws all seven days with their state and switches the
            // one picked.
            while (true)
            {
                MenuManager.OutputTitle(g_localizer[LocalizationDefine[Word.ExecDay]]);
                var days = new Dictionary<string, int>();
                // d runs over the DayOfWeek numbers 0 (Sunday) to 6 (Saturday). The day's word is
                // Word.Sunday plus d, so the seven day words must follow Word.Sunday in that
                // order.
                for (int d = 0; d < 7; d++)
                {
                    Word state = weekdays.Contains((DayOfWeek)d) ? Word.WeekExcute : Word.WeekNotExcute;
                    days.Add(MenuManager.AddColonSpace(g_localizer[LocalizationDefine[Word.Sunday + d]], g_localizer[LocalizationDefine[state]]), d);
                }
                var options = new List<OptionMenu<int>>
                {
                    new OptionMenu<int>() { menu = (int)Item.GoBack, optionKey = 'b', displayString = g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                };
                int selected = MenuManager.SelectMenu(MenuManager.ListMenu(days), options, false);
                // Only the 'b' option is negative. Sorting on leaving puts any day added here into
                // week order.
                if (selected < 0)
                {
                    weekdays.Sort();
                    return;
                }
                // Turning a day on needs no check and leaves the list unsorted until 'b'.
                if (!weekdays.Contains((DayOfWeek)selected))
                {
                    weekdays.Add((DayOfWeek)selected);
                    continue;
                }
                // Turning a day off first asks the server, sending the start day and the weekday
                // number with dateChange false.
                var form = new Dictionary<string, string> { { "date", startDay }, { "weekDay", selected.ToString() }, { "dateChange", "false" } };
                using var response = PostAsyncForAuth(UrlOfPA + "/Scheduler/CheckDateOfWeek", new FormUrlEncodedContent(form));
                // With no response the day stays on and the list is redrawn.
                if (response == null)
                {
                    continue;
                }
                // A result of -1 keeps the day and shows why; any other result, or a JSON null
                // reply, removes it.
                if (JsonSerializer.Deserialize<CommonWebResult>(await response.Content.ReadAsStringAsync())?.result == -1)
                {
                    Console.WriteLine(g_localizer[LocalizationDefine[Word.CanNotRemoveStartDay]]);
                    EnterAnyKeyToContinue();
                }
                else
                {
                    weekdays.Remove((DayOfWeek)selected);
                }
            }
        }

        /// <summary>
        /// Lists the choices with the current one marked; Esc keeps the current value.
        /// </summary>
        private static T Choose<T>(Word title, T current, params (Word word, T value)[] choices)
        {
            Console.WriteLine(g_localizer[LocalizationDefine[title]] + g_localizer[LocalizationDefine[Word.Colon]]);
            var menus = new Dictionary<string, T>();
            foreach (var (word, value) in choices)
            {
                // Every choice equal to current by the default comparer gets " *" after its word.
                menus.Add(g_localizer[LocalizationDefine[word]] + (EqualityComparer<T>.Default.Equals(value, current) ? " *" : string.Empty), value);
            }
            var options = new List<OptionMenu<T>>
            {
                new OptionMenu<T>() { menu = current, optionKey = (char)ConsoleKey.Escape, displayString = g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
            };
            return MenuManager.SelectMenu(MenuManager.ListMenu(menus), options, false);
        }

        private static WebSchedule ToWeb(Schedule s)
        {
            // Copies every field. StartTime becomes hh:mm, so 7 hours 5 minutes reads 07:05, and
            // RestartTime becomes duration. weekdays reuses the Schedule's own list, so week edits
            // also change the listed Schedule until Show reloads.
            return new WebSchedule
            {
                id = s.ScheduleId,
                title = s.Title ?? string.Empty,
                startDay = s.StartDate.ToString("yyyy-MM-dd"),
                startTime = s.StartTime.ToString(@"hh\:mm"),
                pattern = s.Pattern,
                weekdays = s.WeekDays ?? new List<DayOfWeek>(),
                monthday = s.MonthDay,
                doLastDay = s.DoLastDay,
                action = s.Action,
                upsStop = s.UPSStop,
                upsStopPattern = s.UPSStopPattern,
                duration = s.RestartTime,
            };
        }

        /// <summary>
        /// One line for the list: start, pattern with its days, and action.
        /// </summary>
        private static string Describe(WebSchedule s)
        {
            // Joins start day, time and pattern with the localized space. A repeating pattern adds
            // its days in the localized brackets, and the action comes last.
            string text = s.startDay + g_localizer[LocalizationDefine[Word.Space]] + s.startTime + g_localizer[LocalizationDefine[Word.Space]] + PatternText(s.pattern);
            if (s.pattern != Once)
            {
                text += g_localizer[LocalizationDefine[Word.Space]] + g_localizer[LocalizationDefine[Word.SquareBracketsLeft]] + ExecDayText(s) + g_localizer[LocalizationDefine[Word.SquareBracketsRight]];
            }
            return text + g_localizer[LocalizationDefine[Word.Space]] + ActionText(s.action);
        }

        private static string PatternText(int pattern)
        {
            // Any number other than Week or Month reads as once.
            return g_localizer[LocalizationDefine[pattern == Week ? Word.EveryWeek : pattern == Month ? Word.EveryMonth : Word.OnlyOnce]];
        }

        private static string ActionText(int action)
        {
            // Any number other than FunctionTest or TaskExecution reads as OS shutdown.
            return g_localizer[LocalizationDefine[action == FunctionTest ? Word.UPSFunctionTest : action == TaskExecution ? Word.TaskExecution : Word.OSShutdown]];
        }

        private static string OnOffText(bool value)
        {
            return g_localizer[LocalizationDefine[value ? Word.On : Word.Off]];
        }

        private static string ExecDayText(WebSchedule s)
        {
            if (s.pattern == Week)
            {
                // Week days are the localized day words joined with commas in list order, so two
                // days give two words and one comma.
                return string.Join(",", s.weekdays.Select(d => (string)g_localizer[LocalizationDefine[Word.Sunday + (int)d]]));
            }
            // Monthday 32 shows the last-day text; any other number is shown as it is, for example
            // 15.
            return s.monthday == LastDayOfMonth ? g_localizer[LocalizationDefine[Word.AlwaysLastDayOfMonth]] : s.monthday.ToString();
        }
    }
}
