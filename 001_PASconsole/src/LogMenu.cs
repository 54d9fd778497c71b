/*
 * Runs the console log menu. From it the user can download the event, history, UPS data and EBM
 * logs as zip files to a local path, or view and edit the server's log settings. Show loops on a
 * Menu value. Each sub-menu returns the Menu to go to next, and Menu.Log sends the user back to
 * the list. LogSettingMenu reads the current settings from an HTML form on the server and keeps
 * the original values so it can detect edits. It then runs its own loop keyed on goMenu until a
 * save succeeds or the user leaves.
 */
using HtmlAgilityPack;
using static PAS_console.CommonDefine;
using static PAS_console.Localization;

namespace PAS_console
{
    /// <summary>
    /// ログメニュークラス
    /// </summary>
    public class LogMenu
    {
        /// <summary>
        /// 記録メニュの選択
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<Menu> Show(Menu goMenu)
        {
            // Starting at Menu.Log makes the first pass draw the log list before any sub-menu
            // runs.
            Menu Option = Menu.Log;

            // The checks are separate ifs, not else-ifs, so a value returned by one sub-menu is
            // seen by the later checks in the same pass. For example, GoTop from LogSettingMenu
            // reaches the break without another loop.
            while (true)
            {
                // The list is drawn only when the previous step returned Menu.Log. Any other value
                // is dispatched below on this pass.
                if (Option == Menu.Log) Option = showLogMenus();

                // 若しログからダウンロードメニューに遷移する場合は
                if (Option == Menu.EventLog)
                {
                    // Each download menu returns Menu.Log, either after a successful export or
                    // when the path is left empty, so the next pass redraws the list.
                    Option = await new LogMenu().EventLogSaveMenu();
                }
                if (Option == Menu.HistoryLog)
                {
                    Option = await new LogMenu().HistoryLogSaveMenu();
                }
                if (Option == Menu.UPSDataLog)
                {
                    Option = await new LogMenu().DataLogSaveMenu();
                }
                if (Option == Menu.EBMLog)
                {
                    Option = await new LogMenu().EBMLogSaveMenu();
                }
                if (Option == Menu.LogSetting)
                {
                    // Menu.LogSetting is passed as the starting state so the settings screen is
                    // drawn first. The method returns either Menu.Log or the destination recorded
                    // for b or m.
                    Option = await new LogMenu().LogSettingMenu(Menu.LogSetting);
                }
                // ログ戻る場合、前のメニューを戻る
                if (Option == Menu.GoBack || Option == Menu.GoTop)
                {
                    // Both b and m end the loop here, and the method returns the caller's goMenu
                    // unchanged in either case.
                    break;
                }
            }
            return goMenu;
        }
        /// <summary>
        /// ログ選択項目を表示
        /// </summary>
        /// <returns></returns>
        private Menu showLogMenus()
        {
            // メニュー内容を設定する
            Dictionary<string, Menu> logListMenu = new Dictionary<string, Menu>()
            {
                {CommonDefine.g_localizer[LocalizationDefine[Word.EventLogDownload]], Menu.EventLog},
                {CommonDefine.g_localizer[LocalizationDefine[Word.HistoryLogDownload]], Menu.HistoryLog},
                {CommonDefine.g_localizer[LocalizationDefine[Word.UPSDataLogDownLoad]], Menu.UPSDataLog},
                {CommonDefine.g_localizer[LocalizationDefine[Word.EBMLogDownload]], Menu.EBMLog},
                {CommonDefine.g_localizer[LocalizationDefine[Word.LogSetting]], Menu.LogSetting}

            };

            // The title is printed before the numbered entries that ListMenu writes.
            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.Log]]);

            // ログサンプル選択項目を表示
            Dictionary<int, Menu> logDictionary = MenuManager.ListMenu(logListMenu);

            // メニュー内容を設定する
            List<OptionMenu<Menu>> optionMenu = new List<OptionMenu<Menu>>{
                new OptionMenu<Menu>{
                    // These two option keys sit beside the numbered entries. The values they
                    // return are the ones that end the loop in Show.
                    menu = Menu.GoBack,
                    optionKey = 'b',
                    displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]},
                new OptionMenu<Menu>{
                    menu = Menu.GoTop,
                    optionKey = 'm',
                    displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]]}
            };

            // The result is either one of the five log entries' Menu values or GoBack or GoTop
            // from the option list.
            return MenuManager.SelectMenu(in logDictionary, in optionMenu);
        }

        /// <summary>
        /// ログ設定メニュー
        /// </summary>
        /// <param name="goMenu"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<Menu> LogSettingMenu(Menu goMenu)
        {
            #region 最初このメニューを選択したとき、サーバから設定の初期値を取得する

            // Records where to go after the confirm-save step. It is Menu.Log when the user
            // pressed b and Menu.GoTop when the user pressed m. It is returned both when the user
            // leaves without changes and when the user leaves after a save or discard.
            Menu OptionMenu = Menu.Log;
            // The form field "index" with value "0" is posted to _LogSetting. The HTML response
            // carries the current settings as input elements.
            string prePageFlag = "0";
            FormUrlEncodedContent prePageFormContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("index", prePageFlag),
                });
            // Assigned only inside the try block. Every failure path there returns, so the value
            // is set whenever parsing begins.
            string responseBody;

            // Only HttpRequestException is caught here. Other exceptions leave the method.
            try
            {
                 using HttpResponseMessage? prePageResponse = PostAsyncForAuth(UrlOfPA + "/Logger/_LogSetting", prePageFormContent);
                // A null response returns to the log menu without printing any message.
                if (prePageResponse == null) return Menu.Log;

                // .Result blocks this thread until the body has been read.
                responseBody = prePageResponse.Content.ReadAsStringAsync().Result;
            }
            catch (HttpRequestException e)
            {
                // The error text is shown and the user presses a key before returning to the log
                // list.
                System.Console.WriteLine(e.Message);
                CommonDefine.EnterAnyKeyToContinue();

                return Menu.Log;
            }

            // HtmlAgilityPack parses the page so each setting can be looked up by the id of its
            // input element.
            var doc = new HtmlDocument();
            doc.LoadHtml(responseBody);

            // The page must contain each of these ids with a value attribute. The lookups are
            // unchecked.
            string eventLogNum_d = doc.GetElementbyId("EventNum").Attributes["value"].Value;
            string historyLogNum_d = doc.GetElementbyId("HistoryNum").Attributes["value"].Value;
            string logWeeks_d = doc.GetElementbyId("Weeks").Attributes["value"].Value;
            string normalInterval_d = doc.GetElementbyId("NormalInterval").Attributes["value"].Value;
            string onBatteryInterval_d = doc.GetElementbyId("OnBatteryInterval").Attributes["value"].Value;
            string ebmLogWeeks_d = doc.GetElementbyId("EBMWeeks").Attributes["value"].Value;
            string ebmLogInterval_d = doc.GetElementbyId("EBMInterval").Attributes["value"].Value;
            // The task count and the script-log flag cannot be edited on this screen. They are
            // read so that every save posts them back as the server sent them.
            string taskLogNum_d = doc.GetElementbyId("TaskNum").Attributes["value"].Value;
            string enableScriptLog_d;
            // A checkbox counts as enabled when its checked attribute is present, whatever that
            // attribute's value is.
            if (doc.GetElementbyId("ScriptEnabled").Attributes["checked"] == null)
            {
                enableScriptLog_d = "false";
            }
            else
            {
                enableScriptLog_d = "true";
            }

            // These working copies are what the user edits. The _d originals stay fixed and are
            // compared against them at LogSettingConfirmSave.
            string eventLogNum = eventLogNum_d;
            string historyLogNum = historyLogNum_d;
            string logWeeks = logWeeks_d;
            string normalInterval = normalInterval_d;
            string onBatteryInterval = onBatteryInterval_d;
            string ebmLogWeeks = ebmLogWeeks_d;
            string ebmLogInterval = ebmLogInterval_d;
            #endregion

            #region ログ設定メニュー
            // A small state machine keyed on goMenu. Each case sets the next state, a break only
            // leaves the switch, and the loop ends only through a return.
            while (true)
            {
                // goMenu starts as the caller's value, which is Menu.LogSetting when called from
                // Show.
                switch (goMenu)
                {
                    case Menu.LogSetting:
                        // The lists are rebuilt on every pass so the labels show the latest edited
                        // values. The description map uses the same label strings as keys and
                        // covers only four of the seven entries. The three interval settings have
                        // no description.
                        MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.LogSetting]]);

                        // 記録設定メニューの内容を作る
                        Dictionary<string, Menu> logSettingListMenu = new Dictionary<string, Menu>()
                        {
                            {CommonDefine.g_localizer[LocalizationDefine[Word.MaxEventLogNum]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + eventLogNum, Menu.MaxEventLogNum},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.MaxHistoryNum]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + historyLogNum, Menu.MaxHistoryNum},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.LogWeeks]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + logWeeks + CommonDefine.g_localizer[LocalizationDefine[Word.week]], Menu.LogWeeks},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.LogWriteIntervalNormal]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + normalInterval + CommonDefine.g_localizer[LocalizationDefine[Word.s]], Menu.LogWriteIntervalNormal},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.LogWriteIntervalOnBattery]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + onBatteryInterval + CommonDefine.g_localizer[LocalizationDefine[Word.s]], Menu.LogWriteIntervalOnBattery},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.EBMLogWeeks]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + ebmLogWeeks + CommonDefine.g_localizer[LocalizationDefine[Word.week]], Menu.EBMLogWeeks},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.EBMLogInterval]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + ebmLogInterval + CommonDefine.g_localizer[LocalizationDefine[Word.s]], Menu.EBMLogInterval},
                        };

                        // 記録設定詳しい内容メニュー
                        Dictionary<string, string> logSettingListDescriptions = new Dictionary<string, string>()
                        {
                            {CommonDefine.g_localizer[LocalizationDefine[Word.MaxEventLogNum]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + eventLogNum, CommonDefine.g_localizer[LocalizationDefine[Word.EventLog]]},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.MaxHistoryNum]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + historyLogNum, CommonDefine.g_localizer[LocalizationDefine[Word.HistoryLog]]},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.LogWeeks]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + logWeeks + CommonDefine.g_localizer[LocalizationDefine[Word.week]], CommonDefine.g_localizer[LocalizationDefine[Word.UPSDataLog]]},
                            {CommonDefine.g_localizer[LocalizationDefine[Word.EBMLogWeeks]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + ebmLogWeeks + CommonDefine.g_localizer[LocalizationDefine[Word.week]], CommonDefine.g_localizer[LocalizationDefine[Word.EBMLog]]},
                        };

                        // 記録設定詳しい内容メニューを出力する
                        Dictionary<int, Menu> logSettingDictionary = MenuManager.ListMenu(logSettingListMenu, logSettingListDescriptions);

                        // オプションメニューを作成する
                        List<OptionMenu<Menu>> optionMenu = new List<OptionMenu<Menu>>{
                            new OptionMenu<Menu>{
                                // Menu.Log stands for the b key here. Just below it is rerouted
                                // through the confirm step rather than returned directly.
                                menu = Menu.Log,
                                optionKey = 'b',
                                displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]
                            },
                            new OptionMenu<Menu>{
                                menu = Menu.LogSettingSave,
                                optionKey = 's',
                                displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterSToSave]]
                            },
                            new OptionMenu<Menu>{
                                menu = Menu.GoTop,
                                optionKey = 'm',
                                displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]]
                            },
                        };

                        // The result is either one of the seven setting entries, which becomes the
                        // next case, or one of the three option values.
                        goMenu = MenuManager.SelectMenu(logSettingDictionary, optionMenu);
                        // For b, the confirm step runs first and OptionMenu remembers that the
                        // final destination is the log menu.
                        if (goMenu == Menu.Log)
                        {
                            goMenu = Menu.LogSettingConfirmSave;
                            OptionMenu = Menu.Log;
                        }

                        // s goes straight to the save case without asking for confirmation.
                        if (goMenu == Menu.LogSettingSave)
                        {
                            goMenu = Menu.LogSettingSave;
                        }

                        // For m, the confirm step runs first and OptionMenu remembers that the
                        // final destination is the top menu.
                        if (goMenu == Menu.GoTop)
                        {
                            goMenu = Menu.LogSettingConfirmSave;
                            OptionMenu = Menu.GoTop;
                        }
                        // A numbered entry's Menu value is left in goMenu, so the next pass enters
                        // that field's edit case.
                        break;
                    case Menu.MaxEventLogNum:
                        // Each edit case resets goMenu first, so after input the settings list is
                        // drawn again with the new value.
                        goMenu = Menu.LogSetting;
                        // Accepts a number from 100 to 10000, with the current value passed in. An
                        // empty or null result keeps the previous value.
                        string inputEventLogNum = CommonDefine.EnterNumberWithText(100, 10000, Word.MaxEventLogNum, eventLogNum);
                        if (string.IsNullOrEmpty(inputEventLogNum)) break;
                        eventLogNum = inputEventLogNum;
                        break;
                    case Menu.MaxHistoryNum:
                        // Same range and empty-input rule as the event log count, applied to the
                        // history count.
                        goMenu = Menu.LogSetting;
                        string inputHistoryLogNum = CommonDefine.EnterNumberWithText(100, 10000, Word.MaxHistoryNum, historyLogNum);
                        if (string.IsNullOrEmpty(inputHistoryLogNum)) break;
                        historyLogNum = inputHistoryLogNum;
                        break;
                    case Menu.LogWeeks:
                        // The UPS data log period is limited to 1 to 15 weeks, with the week unit
                        // passed for display.
                        goMenu = Menu.LogSetting;
                        // UPSDataログ

                        string inputUPSDataLog = CommonDefine.EnterNumberWithText(1, 15, Word.LogWeeks, logWeeks, Word.week);

                        // Empty input leaves logWeeks as it was and returns to the list.
                        if (string.IsNullOrEmpty(inputUPSDataLog)) break;
                        logWeeks = inputUPSDataLog;
                        break;
                    case Menu.LogWriteIntervalNormal:
                        goMenu = Menu.LogSetting;
                        // The normal write interval is limited to 5 to 60 seconds.
                        string inputNI = CommonDefine.EnterNumberWithText(5, 60, Word.LogWriteIntervalNormal, normalInterval, Word.s);

                        if (string.IsNullOrEmpty(inputNI)) break;
                        normalInterval = inputNI;
                        break;
                    case Menu.LogWriteIntervalOnBattery:
                        goMenu = Menu.LogSetting;
                        // The on-battery write interval has the same 5 to 60 second range as the
                        // normal interval.
                        string inputOBI = CommonDefine.EnterNumberWithText(5, 60, Word.LogWriteIntervalOnBattery, onBatteryInterval, Word.s);

                        if (string.IsNullOrEmpty(inputOBI)) break;
                        onBatteryInterval = inputOBI;
                        break;
                    case Menu.EBMLogWeeks:
                        // The EBM log period uses the same 1 to 15 week range as the UPS data log.
                        goMenu = Menu.LogSetting;
                        // ebmDataログ

                        string inputEBMDataLog = CommonDefine.EnterNumberWithText(1, 15, Word.EBMLogWeeks, ebmLogWeeks, Word.week);

                        if (string.IsNullOrEmpty(inputEBMDataLog)) break;
                        ebmLogWeeks = inputEBMDataLog;
                        break;
                    case Menu.EBMLogInterval:
                        goMenu = Menu.LogSetting;
                        // The EBM interval has a narrower range of 30 to 60 seconds.
                        string inputEBMI = CommonDefine.EnterNumberWithText(30, 60, Word.EBMLogInterval, ebmLogInterval, Word.s);

                        if (string.IsNullOrEmpty(inputEBMI)) break;

                        ebmLogInterval = inputEBMI;
                        break;
                    // The values are compared as strings against the server originals. Re-entering
                    // the same text, for example "1000" where the server sent "1000", counts as
                    // unchanged, so no prompt appears. The task count and script flag are not
                    // compared because they cannot change here.
                    case Menu.LogSettingConfirmSave: //設定しなく閉めるの場合
                        if (eventLogNum != eventLogNum_d || historyLogNum != historyLogNum_d 
                            || logWeeks != logWeeks_d || normalInterval != normalInterval_d || onBatteryInterval != onBatteryInterval_d 
                            || ebmLogWeeks != ebmLogWeeks_d || ebmLogInterval != ebmLogInterval_d)
                        {
                            // The prompt offers save-and-leave or leave-without-saving. Either way
                            // the method returns OptionMenu, unless the save fails.
                            Menu menuResult = MenuManager.ConfirmSaveWithBack(Menu.SaveAndGoBack, Menu.ForceGoBack);

                            // Any result other than SaveAndGoBack falls to the else branch and
                            // leaves without saving.
                            if (menuResult == Menu.SaveAndGoBack) 
                            {
                                // 保存する、設定保存してログメニュに戻る

                                FormUrlEncodedContent saveLogSettingFormContent = new FormUrlEncodedContent(new[]
                                {
                                    new KeyValuePair<string, string>("eventNum", eventLogNum),
                                    new KeyValuePair<string, string>("historyNum", historyLogNum),
                                    new KeyValuePair<string, string>("taskNum", taskLogNum_d),
                                    new KeyValuePair<string, string>("enableScriptLog", enableScriptLog_d),
                                    new KeyValuePair<string, string>("upsDataWeek", logWeeks),
                                    new KeyValuePair<string, string>("normalInterval", normalInterval),
                                    new KeyValuePair<string, string>("onBatteryInterval", onBatteryInterval),
                                    new KeyValuePair<string, string>("ebmWeek", ebmLogWeeks),
                                    new KeyValuePair<string, string>("ebmInterval", ebmLogInterval),
                                });

                                try
                                {
                                     // Only a successful save leaves the screen; on a failure the
                                     // edits stay on it.
                                     if (await CommonDefine.CommitToServer(async () => { return await PostLogSettingData(saveLogSettingFormContent, "/Logger/ModifyLogSetting"); } ) == 1)
                                         return OptionMenu;
                                }
                                catch (Exception e)
                                {
                                    // Exceptions from CommitToServer or the post are caught. Only
                                    // their message is printed, with no key prompt, and the
                                    // redrawn list follows at once.
                                    System.Console.WriteLine(e.Message);
                                }
                                
                                // Reached after an exception or a commit result other than 1. The
                                // confirm step will run again the next time b or m is chosen.
                                goMenu = Menu.LogSetting;
                                break;
                            }
                            else
                            {
                                //保存しなくで戻るの場合
                                return OptionMenu;
                            }
                        }

                        // Nothing was edited, so the user leaves for the recorded destination
                        // without a prompt or a server call.
                        return OptionMenu;
                    // Reached only through the s key. It posts the same nine fields as the confirm
                    // path, with the task count and script flag taken from the server values.
                    case Menu.LogSettingSave:
                        
                        FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("eventNum", eventLogNum),
                            new KeyValuePair<string, string>("historyNum", historyLogNum),
                            new KeyValuePair<string, string>("taskNum", taskLogNum_d),
                            new KeyValuePair<string, string>("enableScriptLog", enableScriptLog_d),
                            new KeyValuePair<string, string>("upsDataWeek", logWeeks),
                            new KeyValuePair<string, string>("normalInterval", normalInterval),
                            new KeyValuePair<string, string>("onBatteryInterval", onBatteryInterval),
                            new KeyValuePair<string, string>("ebmWeek", ebmLogWeeks),
                            new KeyValuePair<string, string>("ebmInterval", ebmLogInterval),
                        });

                        // An exception thrown here is caught just below and does not end the
                        // settings loop.
                        try
                        {
                             // Only a successful save returns to the log menu; on a failure the
                             // edits stay on the screen.
                             if (await CommonDefine.CommitToServer(async () => { return await PostLogSettingData(formContent, "/Logger/ModifyLogSetting"); } ) == 1)
                                 return Menu.Log;
                        }
                        catch (Exception e)
                        {
                            // Only the message is printed, and the edits remain in the working
                            // copies.
                            System.Console.WriteLine(e.Message);
                        }

                        // The settings list is drawn again, keeping the unsaved values so the user
                        // can retry or change them.
                        goMenu = Menu.LogSetting;
                        break;
                }
            }
        }
        #endregion


        /// <summary>
        /// 「ファイル出力終了」メッセージを出力する
        /// </summary>
        private void WriteExportFinished()
        {
            // The check compares the localized Language word with "English". In English a Space
            // word is inserted between Export and Completed, while other languages join the two
            // words directly.
            if (CommonDefine.g_localizer[LocalizationDefine[Word.Language]] == "English")
            {
                System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Export]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Space]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Completed]]);
            }
            else
            {
                System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Export]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Completed]]);
            }
            // Waits for a key so the message stays visible before the log list is redrawn.
            CommonDefine.EnterAnyKeyToContinue();
        }

        /// <summary>
        /// イベントログの保存メニュー
        /// </summary>
        private async System.Threading.Tasks.Task<Menu> EventLogSaveMenu()
        {
            // DL先パス
            string? path = null;

            // 保存先パスのループ
            while (true)
            {
                // The loop repeats until the user leaves the path empty or a download succeeds.
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.EventLogDownload]]);

                System.Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SavePath]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);

                // The last path entered is passed back in, so a failed attempt prompts again with
                // the previous path available.
                string? pathString = CommonDefine.CommonInputWithPath(path);

                // 空の場合はログメニューに戻る
                if (string.IsNullOrEmpty(pathString)) return Menu.Log;

                // The path is stored so a retry after a failed commit starts from the same
                // location.
                path = pathString;

                //ファイルをダウンロード、保存する
                //保存したの場合、「出力終了」メッセージを出力する
                if (await CommonDefine.CommitToServer(async () => await CopyLogDownloadResult(UrlOfPA + "/Logger/ExportEventLogCSVFile", path, "EventLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip")) == 1)
                {
                    // Reached only when CommitToServer returns 1. Any other result loops back to
                    // the path prompt.
                    WriteExportFinished();
                    return Menu.Log;
                }
            }
        }

        /// <summary>
        /// ヒストリログの保存メニュー
        /// </summary>
        public async System.Threading.Tasks.Task<Menu> HistoryLogSaveMenu()
        {
            // DL先パス
            string? path = null;

            // 保存先パスのループ
            while (true)
            {
                // Same flow as the event log download, but for the history log export.
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.HistoryLogDownload]]);

                System.Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SavePath]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);

                // The previous path is passed back on each retry, as in the other download menus.
                string? pathString = CommonDefine.CommonInputWithPath(path);

                // 空の場合はログメニューに戻る
                if (string.IsNullOrEmpty(pathString)) return Menu.Log;

                path = pathString;

                //ファイルをダウンロード、保存する
                //保存したの場合、「出力終了」メッセージを出力する
                if (await CommonDefine.CommitToServer(async () => await CopyLogDownloadResult(UrlOfPA + "/Logger/ExportHistoryLogCSVFile", path, "HistoryLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip")) == 1)
                {
                    // The file name is HistoryLog followed by today's date as eight digits in
                    // yyyyMMdd order, then .zip.
                    WriteExportFinished();
                    return Menu.Log;
                }
            }
        }


        /// <summary>
        /// 記録ログの保存メニュー
        /// </summary>
        public async System.Threading.Tasks.Task<Menu> DataLogSaveMenu()
        {
            // DL先パス
            string? path = null;

            // 保存先パスのループ
            while (true)
            {
                // Same flow for the UPS data export, saved under a UPSDataLog-prefixed zip name.
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.UPSDataLogDownLoad]]);

                System.Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SavePath]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);

                // An empty entry returns to the log list without contacting the server.
                string? pathString = CommonDefine.CommonInputWithPath(path);

                // 空の場合はログメニューに戻る
                if (string.IsNullOrEmpty(pathString)) return Menu.Log;

                path = pathString;

                //ファイルをダウンロード、保存する
                //保存したの場合、「出力終了」メッセージを出力する
                if (await CommonDefine.CommitToServer(async () => await CopyLogDownloadResult(UrlOfPA + "/Logger/ExportUPSDataCSVFile", path, "UPSDataLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip")) == 1)
                {
                    // Only a commit result of 1 shows the completion message and leaves.
                    WriteExportFinished();
                    return Menu.Log;
                }
            }
        }

        /// <summary>
        /// EBMログの保存メニュー
        /// </summary>
        public async System.Threading.Tasks.Task<Menu> EBMLogSaveMenu()
        {
            // DL先パス
            string? path = null;

            // 保存先パスのループ
            while (true)
            {
                // Same flow for the EBM export, saved under an EBMLog-prefixed zip name.
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.EBMLogDownload]]);

                System.Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SavePath]]
                    + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);

                // The previous path is passed back so the user can retry after a failure.
                string? pathString = CommonDefine.CommonInputWithPath(path);

                // 空の場合はログメニューに戻る
                if (string.IsNullOrEmpty(pathString)) return Menu.Log;

                path = pathString;

                //ファイルをダウンロード、保存する
                //保存したの場合、「出力終了」メッセージを出力する
                if (await CommonDefine.CommitToServer(async () => await CopyLogDownloadResult(UrlOfPA + "/Logger/ExportEBMCSVFile", path, "EBMLog" + DateTime.Today.ToString("yyyyMMdd") + ".zip")) == 1)
                {
                    // Only a commit result of 1 leaves. Any other value asks for the path again.
                    WriteExportFinished();
                    return Menu.Log;
                }
            }
        }

        /// <summary>
        /// ログ設定情報を送信する、サーバ側記録設定を編集する
        /// </summary>
        /// <param name="formContent">変更内容</param>
        /// <param name="path">Urlパス</param>
        /// <returns></returns>
        private async Task<bool> PostLogSettingData(FormUrlEncodedContent formContent, string path)
        {
            // The path is appended to the server base URL, for example "/Logger/ModifyLogSetting".
            string fullPath = CommonDefine.UrlOfPA + path;

            // The post uses the client held in Program.client, not the PostAsyncForAuth helper
            // used to load the settings page.
            HttpResponseMessage response = await Program.client.PostAsync(fullPath, formContent);

            // The using block disposes the response on every exit, including an exception from the
            // status check.
            using (response)
            {
                // A non-success status code throws HttpRequestException, which leaves this method
                // and reaches the caller of CommitToServer.
                response.EnsureSuccessStatusCode();

                string responseResult = await response.Content.ReadAsStringAsync();

                // The body text decides the result through CheckCommonWebResult, called with false
                // as its second argument. This bool is what the lambda hands to CommitToServer.
                return CommonDefine.CheckCommonWebResult(responseResult, false);
            }
        }
    }
}
