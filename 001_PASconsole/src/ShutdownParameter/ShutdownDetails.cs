/*
 * Loads the UPS shutdown settings page from the server, reads its HTML form into working fields,
 * and runs a console menu loop in which the user edits those fields and posts them back. Show
 * picks one of three layouts (three-outlet, single-output or battery backup) from which elements
 * and radio buttons the page holds, and keeps local copies of the loaded values as a baseline. It
 * then dispatches Menu values to the show and setting methods, and each of them returns the next
 * Menu. The setting methods change only the m_ fields, and the three save methods post those
 * fields as form data through CommonDefine.CommitToServer. When the user leaves, the baseline is
 * compared with the fields to decide whether to ask about saving first.
 */
using PAS_console.Language;

namespace PAS_console.ShutdownParameter
{
    /// <summary>
    /// Holds the state of one editing session: the m_ fields are the working values that the menus
    /// change and the save methods send, and Show fills them from the server page before any menu
    /// reads them.
    /// </summary>
    internal class ShutdownDetails
    {
        /// <summary>
        /// 操作系统是否关闭设置，默认为是
        /// </summary>
        private bool m_isOSShutdown = true;
        /// <summary>
        /// Null when the page's mode select has no selected option; OSShutdownModeSetting sets it
        /// to "0" or "1". The menus hide the mode line while it is null, and the saves send "0" in
        /// that case.
        /// </summary>
        private string m_OsShutdownMode;
        /// <summary>
        /// Numbers are kept as the text the page or the number prompt produced; they are compared
        /// as strings for change detection and posted unchanged.
        /// </summary>
        private string m_waitTime = string.Empty;
        private string m_osExpectedTime = string.Empty;
        private string m_singleOutputTime = string.Empty;
        private string m_singleComments = string.Empty;

        /// <summary>
        /// The A/B/C fields are filled only in the three-outlet layout. No menu edits the close
        /// timings or comments, so they are posted back exactly as read.
        /// </summary>
        private string m_concentATime = string.Empty;
        private string m_closeConcentATiming = string.Empty;
        private string m_AComments = string.Empty;
        private string m_concentBTime = string.Empty;
        private string m_closeConcentBTiming = string.Empty;
        private string m_BComments = string.Empty;
        private string m_concentCTime = string.Empty;
        private string m_closeConcentCTiming = string.Empty;
        private string m_CComments = string.Empty;

        /// <summary>
        /// "0" means no countdown time is set. It is forced to "0" whenever m_untilBatteryEmpty is
        /// true, and the save cases refuse a countdown with "0".
        /// </summary>
        private string m_backupTime = string.Empty;
        /// <summary>
        /// True selects the run-until-the-battery-is-empty mode; false selects the countdown mode
        /// that uses m_backupTime.
        /// </summary>
        private bool m_untilBatteryEmpty;

        /// <summary>
        /// Returns where the caller should go after the user leaves, which is either goBack or
        /// Menu.GoTop. It returns goBack at once if the request yields null or the page has no
        /// BackupRadio element.
        /// </summary>
        public async Task<Menu> Show(Menu goBack)
        {
            string responseBody;
            var response =
                CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Shutdown/ShutdownDetails");
            if (response == null)
            {
                return goBack;
            }

            // The page is parsed as HTML rather than a data format, so every value below depends
            // on element ids and attributes in the server's markup.
            responseBody = await response.Content.ReadAsStringAsync();

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(responseBody);


            // These locals are the baseline: they hold the values last loaded or saved, while the
            // m_ fields hold the edits. The leave logic compares the two sets.
            bool isOSShutdown = true;
            // The XPath matches the option whose selected attribute is present with an empty
            // value, as a bare HTML selected attribute is parsed. If no option matches, the ?.
            // chain leaves the result null.
            string? OsShutdownMode = doc.DocumentNode.SelectSingleNode("//select[@id='ShutdownModeSelect']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
            m_OsShutdownMode = OsShutdownMode;
            // These inputs are dereferenced without null checks, so the page must contain them
            // with a value attribute.
            string waitTime = doc.GetElementbyId("WaitTime").Attributes["value"].Value;
            m_waitTime = waitTime;
            string osExpectedTime = doc.GetElementbyId("ExpectedTime").Attributes["value"].Value;
            m_osExpectedTime = osExpectedTime;

            string singleOutputTime = string.Empty;
            string singleComments = string.Empty;

            string concentATime = string.Empty;
            string concentBTime = string.Empty;
            string concentCTime = string.Empty;

            string closeConcentATiming = string.Empty;
            string closeConcentBTiming = string.Empty;
            string closeConcentCTiming = string.Empty;

            string AComments = string.Empty;
            string BComments = string.Empty;
            string CComments = string.Empty;


            string backupTime = string.Empty;

            bool isThreeConcent = false;
            // The single-output input's presence decides the layout; without it the page is
            // treated as having three outlets.
            if (doc.GetElementbyId("SingleOutputTime") != null)
            {
                isThreeConcent = false;
                singleOutputTime = doc.GetElementbyId("SingleOutputTime").Attributes["value"].Value;
                m_singleOutputTime = singleOutputTime;
                // DeEntitizeValue decodes HTML entities, so a comment that reads &amp; in the
                // markup becomes & before it is shown or posted back.
                singleComments = doc.GetElementbyId("SingleComments").Attributes["value"].DeEntitizeValue;
                m_singleComments = singleComments;
            }
            else
            {
                isThreeConcent = true;
                concentATime = doc.GetElementbyId("ConcentATime").Attributes["value"].Value;
                concentBTime = doc.GetElementbyId("ConcentBTime").Attributes["value"].Value;
                concentCTime = doc.GetElementbyId("ConcentCTime").Attributes["value"].Value;
                m_concentATime = concentATime;
                m_concentBTime = concentBTime;
                m_concentCTime = concentCTime;

                // Each timing is the selected option's value, or null if none is selected; it is
                // stored only to be posted back unchanged.
                closeConcentATiming = doc.DocumentNode.SelectSingleNode("//select[@id='CloseConcentATiming']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
                closeConcentBTiming = doc.DocumentNode.SelectSingleNode("//select[@id='CloseConcentBTiming']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
                closeConcentCTiming = doc.DocumentNode.SelectSingleNode("//select[@id='CloseConcentCTiming']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
                m_closeConcentATiming = closeConcentATiming;
                m_closeConcentBTiming = closeConcentBTiming;
                m_closeConcentCTiming = closeConcentCTiming;

                AComments = doc.GetElementbyId("AComments").Attributes["value"].DeEntitizeValue;
                BComments = doc.GetElementbyId("BComments").Attributes["value"].DeEntitizeValue;
                CComments = doc.GetElementbyId("CComments").Attributes["value"].DeEntitizeValue;
                m_AComments = AComments;
                m_BComments = BComments;
                m_CComments = CComments;
            }

            Menu menu;
            // An unchecked NormalRadio means the OS shutdown is off, so the session starts in the
            // backup menu; otherwise it starts in the menu for the detected layout.
            if (doc.GetElementbyId("NormalRadio").Attributes["checked"] == null)
            {
                isOSShutdown = false;
                m_isOSShutdown = isOSShutdown;

                menu = Menu.BackupMenu;
            }
            else
            {
                isOSShutdown = true;
                m_isOSShutdown = isOSShutdown;
                if (isThreeConcent)
                {
                    // Show Three Concnet menu
                    menu = Menu.ThreeConcentMenu;
                }
                else
                {
                    // Show Single Output menu
                    menu = Menu.SingleOutputMenu;
                }
            }

            // 电池电量维持
            if (doc.GetElementbyId("BackupRadio") != null)
            {
                // An unchecked mode2Radio2 is read as run-until-empty, with the time recorded as
                // "0"; otherwise the countdown time comes from the BackupTime input.
                if (doc.GetElementbyId("mode2Radio2").Attributes["checked"] == null)
                {
                    backupTime = "0";
                    m_backupTime = backupTime;
                    m_untilBatteryEmpty = true;
                }
                else
                {
                    backupTime = doc.GetElementbyId("BackupTime").Attributes["value"].Value;
                    m_backupTime = backupTime;
                    m_untilBatteryEmpty = false;
                }
            }
            else
            {
                // The OS fields are already parsed by now, but without a backup section the whole
                // screen is skipped.
                return goBack;
            }

            // The last top-level menu shown; the setting methods and the default case return to
            // it, so a sub-setting comes back to the menu that opened it.
            Menu before = Menu.GoBack;
            // Set by the GoBack or GoTop case and returned by the save-and-leave and forced-leave
            // cases.
            Menu toGo = goBack;

            // Each case sets the next menu; the loop ends only through a return.
            while (true)
            {
                switch (menu)
                {
                    case Menu.OSShutdown:
                        // Choosing Yes here returns a save case for the current layout, so it
                        // commits at once instead of going back to a menu.
                        menu = OSShutdownSetting(before, isThreeConcent);
                        break;
                    case Menu.OSShutdownMode:
                        menu = OSShutdownModeSetting(before);
                        break;
                    case Menu.WaitTime:
                        menu = WaitTimeSetting(before);
                        break;
                    case Menu.OsShutdownExpectationTime:
                        menu = OsShutdownExpectationTimeSetting(before);
                        break;
                    case Menu.ThreeConcentMenu:
                        menu = ShowThreeConcentMenu();
                        before = Menu.ThreeConcentMenu;
                        break;
                    case Menu.ConcentATime:
                        menu = ConcentATimeSetting(before);
                        break;
                    case Menu.ConcentBTime:
                        menu = ConcentBTimeSetting(before);
                        break;
                    case Menu.ConcentCTime:
                        menu = ConcentCTimeSetting(before);
                        break;
                    case Menu.SaveThreeConcent:
                        // A result of 1 is treated as success. The baseline is then synced with
                        // the fields so a later leave does not ask again. Success or not, the
                        // three-outlet menu is shown again.
                        if ((await CommonDefine.CommitToServer(SaveThreeConcent)) == 1)
                        {
                            isOSShutdown = m_isOSShutdown = true; // this save turns OS shutdown on, also when chosen from the backup menu
                            OsShutdownMode = m_OsShutdownMode;
                            waitTime = m_waitTime;
                            concentATime = m_concentATime;
                            concentBTime = m_concentBTime;
                            concentCTime = m_concentCTime;
                            AComments = m_AComments;
                            BComments = m_BComments;
                            CComments = m_CComments;
                            closeConcentATiming = m_closeConcentATiming;
                            closeConcentBTiming = m_closeConcentBTiming;
                            closeConcentCTiming = m_closeConcentCTiming;
                            osExpectedTime = m_osExpectedTime;
                        }
                        menu = Menu.ThreeConcentMenu;
                        break;
                    case Menu.SaveThreeConcentAndGoBack:
                        // Reached from the leave confirmation; success leaves to toGo, and failure
                        // returns to the menu so the edits are not lost.
                        if ((await CommonDefine.CommitToServer(SaveThreeConcent)) == 1)
                        {
                            return toGo;
                        }
                        menu = Menu.ThreeConcentMenu;
                        break;
                    case Menu.SingleOutputMenu:
                        menu = ShowSingleOutputMenu();
                        before = Menu.SingleOutputMenu;
                        break;
                    case Menu.SingleOutputTime:
                        menu = SingleOutputTimeSetting(before);
                        break;
                    case Menu.SaveSingleOutput:
                        // Same flow as the three-outlet save, but only the single-output fields
                        // are synced to the baseline.
                        if ((await CommonDefine.CommitToServer(SaveSingleOutput)) == 1)
                        {
                            isOSShutdown = m_isOSShutdown = true;
                            OsShutdownMode = m_OsShutdownMode;
                            waitTime = m_waitTime;
                            singleOutputTime = m_singleOutputTime;
                            singleComments = m_singleComments;
                            osExpectedTime = m_osExpectedTime;
                        }
                        menu = Menu.SingleOutputMenu;
                        break;
                    case Menu.SaveSingleOutputAndGoBack:
                        if ((await CommonDefine.CommitToServer(SaveSingleOutput)) == 1)
                        {
                            return toGo;
                        }
                        menu = Menu.SingleOutputMenu;
                        break;
                    case Menu.BackupMenu:
                        menu = ShowBackupMenu();
                        before = Menu.BackupMenu;
                        break;
                    case Menu.UPSBackupMode:
                        // The baseline time is passed so that switching back to countdown restores
                        // the loaded time rather than the "0" that run-until-empty stores.
                        menu = UPSBackupModeSetting(before, backupTime);
                        break;
                    case Menu.BackupTime:
                        menu = BackupTimeSetting(before);
                        break;
                    case Menu.SaveBackup:
                        // A countdown with time "0" has no time entered yet, so a message is shown
                        // and nothing is posted.
                        if (!m_untilBatteryEmpty && m_backupTime == "0")
                        {
                            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PleaseInputBackupTimeBeforeSave]]);
                            CommonDefine.EnterAnyKeyToContinue();
                        }
                        else if ((await CommonDefine.CommitToServer(SaveBackup)) == 1)
                        {
                            // m_isOSShutdown is false at this point because ShowBackupMenu cleared
                            // it, so the baseline records that OS shutdown is off.
                            isOSShutdown = m_isOSShutdown;
                            backupTime = m_backupTime;
                        }
                        menu = Menu.BackupMenu;
                        break;
                    case Menu.SaveBackupAndGoBack:
                        if (!m_untilBatteryEmpty && m_backupTime == "0")
                        {
                            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PleaseInputBackupTimeBeforeSave]]);
                            CommonDefine.EnterAnyKeyToContinue();
                        }
                        else if ((await CommonDefine.CommitToServer(SaveBackup)) == 1)
                        {
                            return toGo;
                        }
                        menu = Menu.BackupMenu;
                        break;

                    // Leaving runs the change check: if anything differs from the baseline,
                    // ConfirmSaveWithBack is asked, and its result becomes the next menu.
                    case Menu.GoBack:
                    case Menu.GoTop:
                        // The forced variant handed to ConfirmSaveWithBack lets a confirmed leave
                        // exit through the Force cases without checking again.
                        Menu id = Menu.GoBack;
                        if (menu == Menu.GoBack)
                        {
                            toGo = goBack;
                            id = Menu.ForceGoBack;
                        }

                        if (menu == Menu.GoTop)
                        {
                            toGo = Menu.GoTop;
                            id = Menu.ForceGoTop;
                        }

                        // The show methods set m_isOSShutdown, so merely moving between the backup
                        // menu and an OS menu counts as a change. The save offered matches the
                        // mode being edited, not the loaded one.
                        if (isOSShutdown != m_isOSShutdown)
                        {
                            menu = MenuManager.ConfirmSaveWithBack(m_isOSShutdown ? (isThreeConcent ? Menu.SaveThreeConcentAndGoBack : Menu.SaveSingleOutputAndGoBack) : Menu.SaveBackupAndGoBack, id, before);
                        }
                        // Check manual input modified
                        else
                        {
                            // In the backup menu only the countdown time is compared; the OS
                            // fields are not checked there.
                            if (before == Menu.BackupMenu)
                            {
                                if (backupTime != m_backupTime)
                                {
                                    menu = MenuManager.ConfirmSaveWithBack(Menu.SaveBackupAndGoBack, id, before);
                                }
                                else
                                {
                                    return toGo;
                                }
                            }
                            else
                            {
                                // Shared OS fields are checked first; the layout-specific fields
                                // are checked only when these match.
                                if (m_waitTime != waitTime || m_OsShutdownMode != OsShutdownMode || m_osExpectedTime != osExpectedTime)
                                {
                                    menu = MenuManager.ConfirmSaveWithBack(isThreeConcent ? Menu.SaveThreeConcentAndGoBack : Menu.SaveSingleOutputAndGoBack, id, before);
                                }
                                else
                                {
                                    if (isThreeConcent)
                                    {
                                        // Every three-outlet field is compared, including the
                                        // timings and comments that no menu edits.
                                        if (m_concentATime != concentATime || m_concentBTime != concentBTime || m_concentCTime != concentCTime
                                            || m_closeConcentATiming != closeConcentATiming || m_closeConcentBTiming != closeConcentBTiming || m_closeConcentCTiming != closeConcentCTiming
                                            || m_AComments != AComments || m_BComments != BComments || m_CComments != CComments)
                                        {
                                            menu = MenuManager.ConfirmSaveWithBack(Menu.SaveThreeConcentAndGoBack, id, before);
                                        }
                                        else
                                        {
                                            return toGo;
                                        }
                                    }
                                    else
                                    {
                                        if (m_singleComments != singleComments || m_singleOutputTime != singleOutputTime)
                                        {
                                            menu = MenuManager.ConfirmSaveWithBack(Menu.SaveSingleOutputAndGoBack, id, before);
                                        }
                                        else
                                        {
                                            return toGo;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Menu.ForceGoBack:
                    case Menu.ForceGoTop:
                        // ForceGoBack and ForceGoTop leave to toGo without comparing anything.
                        return toGo;
                    default:
                        // Any other Menu value, such as a cancel, returns to the last top-level
                        // menu.
                        menu = before;
                        break;
                }
            }
        }

        /// <summary>
        /// 显示三段输出控制菜单
        /// </summary>
        private Menu ShowThreeConcentMenu()
        {
            // Showing this menu is what turns OS shutdown on for the session, which is why the
            // first line always reads Yes.
            m_isOSShutdown = true;
            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ShutdownSet]]);

            // Labels map to the Menu each line opens. Each label embeds the current value, and
            // Dictionary.Add throws if two labels are equal.
            var d = new Dictionary<string, Menu>();
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdown]], CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Yes]]), Menu.OSShutdown);
            // The mode line appears only if the page had a selected mode; "0" displays as shutdown
            // and any other value as hibernate.
            if (m_OsShutdownMode != null)
            {
                d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdownMode]],
                                                 (m_OsShutdownMode == "0" ? CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Shutdown]] : CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Hibernate]])),
                                                     Menu.OSShutdownMode);
            }
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DelayTime]], m_waitTime, Word.s), Menu.WaitTime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OsShutdownExpectationTime]], m_osExpectedTime, Word.m), Menu.OsShutdownExpectationTime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OutputStopTimeOfOutletA]], m_concentATime, Word.m), Menu.ConcentATime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OutputStopTimeOfOutletB]], m_concentBTime, Word.m), Menu.ConcentBTime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OutputStopTimeOfOutletC]], m_concentCTime, Word.m), Menu.ConcentCTime);

            var m = MenuManager.ListMenu(d);
            // Fixed keys: 'b' leaves back, 's' saves and stays, and 'm' goes to the main menu; all
            // three are handled in Show's loop.
            var o = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu> { menu = Menu.GoBack, optionKey = 'b', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<Menu> { menu = Menu.SaveThreeConcent, optionKey = 's', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterSToSave]] },
                new OptionMenu<Menu> { menu = Menu.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]] },
            };
            var m_OS_3C = MenuManager.SelectMenu(in m, in o, true);
            return m_OS_3C;
        }

        /// <summary>
        /// 显示单段停电管理输出控制菜单
        /// </summary>
        private Menu ShowSingleOutputMenu()
        {
            // Same role as in the three-outlet menu: showing it marks OS shutdown as on.
            m_isOSShutdown = true;
            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ShutdownSet]]);

            var d = new Dictionary<string, Menu>();
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdown]], CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Yes]]), Menu.OSShutdown);
            if (m_OsShutdownMode != null)
            {
                d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdownMode]],
                                                 (m_OsShutdownMode == "0" ? CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Shutdown]] : CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Hibernate]])),
                                                     Menu.OSShutdownMode);
            }
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DelayTime]], m_waitTime, Word.s), Menu.WaitTime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OsShutdownExpectationTime]], m_osExpectedTime, Word.m), Menu.OsShutdownExpectationTime);
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OutputStopTime]], m_singleOutputTime, Word.m), Menu.SingleOutputTime);

            var m = MenuManager.ListMenu(d);
            var o = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu> { menu = Menu.GoBack, optionKey = 'b', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<Menu> { menu = Menu.SaveSingleOutput, optionKey = 's', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterSToSave]] },
                new OptionMenu<Menu> { menu = Menu.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]] },
            };
            var m_OS_3C = MenuManager.SelectMenu(in m, in o, true);
            return m_OS_3C;
        }

        /// <summary>
        /// 显示电池电量维持菜单
        /// </summary>
        private Menu ShowBackupMenu()
        {
            // Showing this menu turns OS shutdown off for the session, so the leave check sees a
            // mode change until a save syncs the baseline.
            m_isOSShutdown = false;
            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ShutdownSet]]);

            var d = new Dictionary<string, Menu>();
            d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdown]], CommonDefine.g_localizer[Localization.LocalizationDefine[Word.No]]), Menu.OSShutdown);
            // In run-until-empty mode the time line is hidden, because the time is "0" and not
            // used.
            if (m_untilBatteryEmpty)
            {
                d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSBackupMode]], CommonDefine.g_localizer[Localization.LocalizationDefine[Word.RunUntilBatteryRunsOut]]), Menu.UPSBackupMode);
            }
            else
            {
                d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSBackupMode]], CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Countdown]]), Menu.UPSBackupMode);
                // "0" is shown as blank, so an unset countdown reads as empty rather than zero.
                d.Add(MenuManager.AddColonSpace(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MaximumBackupTime]], m_backupTime == "0" ? string.Empty : m_backupTime, Word.m), Menu.BackupTime);
            }

            var m = MenuManager.ListMenu(d);
            var o = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu> { menu = Menu.GoBack, optionKey = 'b', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<Menu> { menu = Menu.SaveBackup, optionKey = 's', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterSToSave]] },
                new OptionMenu<Menu> { menu = Menu.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]] },
            };
            var m_backup = MenuManager.SelectMenu(in m, in o, true);
            return m_backup;
        }

        /// <summary>
        /// 操作系统是否关闭设置
        /// </summary>
        private Menu OSShutdownSetting(Menu goMenu, bool isThreeConcent)
        {
            Console.WriteLine($"{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdown]]}{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]}");
            var d = new Dictionary<string, Menu>();
            // The asterisk marks the current choice. Yes maps to the save of the detected layout,
            // so it commits immediately.
            d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Yes]] + (m_isOSShutdown ? " *" : string.Empty), isThreeConcent ? Menu.SaveThreeConcent : Menu.SaveSingleOutput);
            // No only opens the backup menu; nothing is saved until the user saves there or
            // confirms on leaving.
            d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.No]] + (!m_isOSShutdown ? " *" : string.Empty), Menu.BackupMenu);
            var m = MenuManager.ListMenu(d);
            var o = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu> { menu = goMenu, optionKey = (char)27, displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]] },
            };
            var m_os3c_yn = MenuManager.SelectMenu(in m, in o, false);

            return m_os3c_yn;
        }

        /// <summary>
        /// 操作系统关闭模式设置
        /// </summary>
        private Menu OSShutdownModeSetting(Menu goMenu)
        {
            Console.WriteLine($"{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSShutdownMode]]}{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]}");
            var d = new Dictionary<string, Menu>();

            d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Shutdown]] + (m_OsShutdownMode == "0" ? " *" : string.Empty), Menu.m1);
            d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Hibernate]] + (m_OsShutdownMode == "1" ? " *" : string.Empty), Menu.m2);
            var m = MenuManager.ListMenu(d);
            var o = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu> { menu = goMenu, optionKey = (char)27, displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]] },
            };

            var re = MenuManager.SelectMenu(in m, in o, false);
            // m1 stores "0" (shutdown) and m2 stores "1" (hibernate); Esc matches neither and
            // leaves the mode as it was.
            if (re == Menu.m1)
            {
                m_OsShutdownMode = "0";
            }
            if (re == Menu.m2)
            {
                m_OsShutdownMode = "1";
            }

            return goMenu;
        }

        /// <summary>
        /// 延迟时间
        /// </summary>
        private Menu WaitTimeSetting(Menu goMenu)
        {
            // Accepts 0 to 36000 and shows the current value as the default. An empty result keeps
            // the old value.
            var s = CommonDefine.EnterNumberWithText(0, 36000, Word.DelayTime, m_waitTime, Word.s);
            if (!string.IsNullOrEmpty(s))
            {
                m_waitTime = s;
            }
            return goMenu;
        }

        private Menu OsShutdownExpectationTimeSetting(Menu goMenu)
        {
            // Range 0 to 30; an empty result keeps the old value, as in the other number settings.
            var s = CommonDefine.EnterNumberWithText(0, 30, Word.OsShutdownExpectationTime, m_osExpectedTime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_osExpectedTime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 停止输出时间
        /// </summary>
        private Menu SingleOutputTimeSetting(Menu goMenu)
        {
            // Same range as the outlet times, 0 to 30.
            var s = CommonDefine.EnterNumberWithText(0, 30, Word.OutputStopTime, m_singleOutputTime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_singleOutputTime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 插孔A停止输出时间
        /// </summary>
        private Menu ConcentATimeSetting(Menu goMenu)
        {
            // Each outlet's setting updates only its own field; the B and C versions differ only
            // in field and label.
            var s = CommonDefine.EnterNumberWithText(0, 30, Word.OutputStopTimeOfOutletA, m_concentATime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_concentATime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 插孔B停止输出时间
        /// </summary>
        private Menu ConcentBTimeSetting(Menu goMenu)
        {
            var s = CommonDefine.EnterNumberWithText(0, 30, Word.OutputStopTimeOfOutletB, m_concentBTime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_concentBTime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 插孔C停止输出时间
        /// </summary>
        private Menu ConcentCTimeSetting(Menu goMenu)
        {
            var s = CommonDefine.EnterNumberWithText(0, 30, Word.OutputStopTimeOfOutletC, m_concentCTime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_concentCTime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 电池电量维持模式设置
        /// </summary>
        private Menu UPSBackupModeSetting(Menu goMenu, string backuptTime)
        {
            Console.WriteLine($"{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSBackupMode]]}{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]}");
            // Int codes instead of Menu values: 1 is run-until-empty, 2 is countdown, and 0 is
            // Esc.
            var d = new Dictionary<string, int>();
            d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.RunUntilBatteryRunsOut]] + (m_untilBatteryEmpty ? " *" : string.Empty), 1);
            // If this Add throws, the exception is swallowed and the menu offers only the
            // run-until-empty option.
            try
            {
                d.Add(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Countdown]] + (!m_untilBatteryEmpty ? " *" : string.Empty), 2);
            }
            catch
            {
            }

            var m = MenuManager.ListMenu(d);
            var o = new List<OptionMenu<int>>
            {
                new OptionMenu<int> { menu = 0, optionKey = (char)27, displayString = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]] },
            };

            var menu = MenuManager.SelectMenu(in m, in o, false);
            // Run-until-empty clears the time to "0" so it matches how Show records that mode.
            if (menu == 1)
            {
                m_backupTime = "0";
                m_untilBatteryEmpty = true;
            }
            // Countdown restores the baseline time. If the page was loaded in run-until-empty mode
            // that is "0", and the save cases then ask for a time first.
            if (menu == 2)
            {
                m_backupTime = backuptTime;
                m_untilBatteryEmpty = false;
            }

            return goMenu;
        }

        /// <summary>
        /// 电池电量维持最长时间
        /// </summary>
        private Menu BackupTimeSetting(Menu goMenu)
        {
            // Range 1 to 9999, so a countdown can never be set back to "0". "0" is shown as an
            // empty default.
            var s = CommonDefine.EnterNumberWithText(1, 9999, Word.MaximumBackupTime, m_backupTime == "0" ? string.Empty : m_backupTime, Word.m);
            if (!string.IsNullOrEmpty(s))
            {
                m_backupTime = s;
            }
            return goMenu;
        }

        /// <summary>
        /// 保存三段输出数据至服务器。
        /// </summary>
        private async Task<bool> SaveThreeConcent()
        {
            // The form keys must match the server's field names; Id is always "1".
            var url = CommonDefine.UrlOfPA + "/ShutDown/SaveThreeConcentMode1Data";
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("Id", "1"),
                new KeyValuePair<string, string>("OsShutdownMode", m_OsShutdownMode ?? "0"),
                new KeyValuePair<string, string>("WaitTime", m_waitTime),
                new KeyValuePair<string, string>("ConcentATime", m_concentATime),
                new KeyValuePair<string, string>("ConcentBTime", m_concentBTime),
                new KeyValuePair<string, string>("ConcentCTime", m_concentCTime),
                new KeyValuePair<string, string>("UpsShutdownMode", "0"),
                new KeyValuePair<string, string>("CloseConcentATiming", m_closeConcentATiming),
                new KeyValuePair<string, string>("CloseConcentBTiming", m_closeConcentBTiming),
                new KeyValuePair<string, string>("CloseConcentCTiming", m_closeConcentCTiming),
                new KeyValuePair<string, string>("AComments", m_AComments),
                new KeyValuePair<string, string>("BComments", m_BComments),
                new KeyValuePair<string, string>("CComments", m_CComments),
                new KeyValuePair<string, string>("OsShutdownExpectationTime", m_osExpectedTime),
            });

            // The shared Program.client is used, and the response is disposed when the method
            // ends.
            using var response = await Program.client.PostAsync(url, content);
            // A non-success HTTP status throws HttpRequestException instead of returning false, so
            // the failure reaches CommitToServer as an exception.
            response.EnsureSuccessStatusCode();

            // Success is decided by the body's content, not only by the HTTP status.
            return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync(), false);
        }

        /// <summary>
        /// 保存单段停电管理输出数据至服务器
        /// </summary>
        private async Task<bool> SaveSingleOutput()
        {
            // Same form as the three-outlet save without the outlet fields; posted to a different
            // endpoint.
            var url = CommonDefine.UrlOfPA + "/ShutDown/SaveOneConcentMode1Data";
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("Id", "1"),
                new KeyValuePair<string, string>("OsShutdownMode", m_OsShutdownMode ?? "0"),
                new KeyValuePair<string, string>("WaitTime", m_waitTime),
                new KeyValuePair<string, string>("SingleOutputTime", m_singleOutputTime),
                new KeyValuePair<string, string>("UpsShutdownMode", "0"),
                new KeyValuePair<string, string>("SingleComments", m_singleComments),
                new KeyValuePair<string, string>("OsShutdownExpectationTime", m_osExpectedTime),
            });

            using var response = await Program.client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();

            return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync(), false);
        }

        /// <summary>
        /// 保存电池电量维持数据至服务器
        /// </summary>
        private async Task<bool> SaveBackup()
        {
            // Only the time and mode are posted; for run-until-empty the time is "0".
            var url = CommonDefine.UrlOfPA + "/ShutDown/SaveBackupData";
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("Id", "1"),
                new KeyValuePair<string, string>("BackupTime", m_backupTime),
                new KeyValuePair<string, string>("UpsShutdownMode", "1"),
            });

            using var response = await Program.client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();

            return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync(), false);
        }
    }
}
