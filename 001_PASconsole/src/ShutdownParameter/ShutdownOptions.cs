/*
 * Lets a console user view and change which abnormal conditions trigger a shutdown. It reads the
 * current checkbox states from an HTML page served under UrlOfPA and posts the edited set back as
 * a form. Show fetches and parses the page into m_ptionsCheckStatus and keeps a copy as the saved
 * baseline. It then runs a loop in which each menu method returns the next ShutdownOption to
 * handle. The page methods pass their option lists to YesNoMenuMaker, SaveShutdownOptions sends
 * m_ptionsCheckStatus when CommitToServer saves, and CustomCompare against the baseline decides
 * whether leaving asks to save first.
 */
using HtmlAgilityPack;

namespace PAS_console.ShutdownParameter {
    /// <summary>
    /// The type argument makes ShutdownOption the key type for every setting, menu entry and
    /// navigation state in this class, so one enum drives both the stored checkbox values and the
    /// menu loop in Show.
    /// </summary>
    class ShutdownOptions : YesNoSetting<ShutdownOptions.ShutdownOption> {
        public enum ShutdownOption { //異常關機時的選項

            /// <summary>
            /// These seven values are pages of the menu loop in Show, not settings. MainMenu is the
            /// loop's starting state, and each of the other six is a case that shows one group of
            /// checkboxes.
            /// </summary>
            MainMenu,
            Emergency,
            UPS,
            Battery,
            EBM1,
            EBM2,
            EBM3,

            /// <summary>
            /// From here to EV3BatteryReplaceWarning, each value is a key in m_ptionsCheckStatus
            /// for one checkbox. Its name matches the HTML element id read in Show and the form
            /// field posted in SaveShutdownOptions, apart from the EV internal-error entries, whose
            /// ids are spelled out where they are read.
            /// </summary>
            BatteryLow,
            UPSFaultDetect,
            BatteryDisconnect,
            Overload,
            OutputVoltageOver,
            OutputVoltageLow,
            OutputShortAbnormal,
            DCBusVoltageAbnormal,
            TransformerAbnormal,
            OverTemperature,
            FanAbnormal,
            BatteryFault,
            BatteryReplaceWarning,
            BatteryPacketMisconnection,
            BatteryOverCharge,
            BatteryUnderCharge,
            BMSOverCurrent,
            BMSInternalError,
            ChargerFail,
            BMSCellOverVoltage,
            BMSCellUnderVoltage,
            /// <summary>
            /// The EV1, EV2 and EV3 groups each hold the same nine conditions, one group per
            /// extended battery page (EBM1 to EBM3). These keys are added to m_ptionsCheckStatus
            /// only when the fetched page has an EV1ConnectionError element.
            /// </summary>
            EV1ConnectionError,
            EV1EBMInternalError,
            EV1EBMCellOverTemperature,
            EV1EBMCellUnderTemperature,
            EV1BatteryCellOverVoltage,
            EV1BatteryCellUnderVoltage,
            EV1EBMOverCurrent,
            EV1HeatSinkOverTemperature,
            EV1BatteryReplaceWarning,
            EV2ConnectionError,
            EV2EBMInternalError,
            EV2EBMCellOverTemperature,
            EV2EBMCellUnderTemperature,
            EV2BatteryCellOverVoltage,
            EV2BatteryCellUnderVoltage,
            EV2EBMOverCurrent,
            EV2HeatSinkOverTemperature,
            EV2BatteryReplaceWarning,
            EV3ConnectionError,
            EV3EBMInternalError,
            EV3EBMCellOverTemperature,
            EV3EBMCellUnderTemperature,
            EV3BatteryCellOverVoltage,
            EV3BatteryCellUnderVoltage,
            EV3EBMOverCurrent,
            EV3HeatSinkOverTemperature,
            EV3BatteryReplaceWarning,
            /// <summary>
            /// These three are commands chosen from the main menu's letter keys rather than
            /// settings. Show saves, returns Menu.GoTop, or returns the caller's menu for them,
            /// asking to save first if anything changed.
            /// </summary>
            SaveShutdownOptions,
            GoTop,
            Quit,

        }
        /// <summary>
        /// Reports whether every key of d1 has the same value flag in d2. Only value is compared,
        /// not word, and keys present only in d2 are ignored. An empty d1 returns true. A key of d1
        /// missing from d2 makes the indexer throw KeyNotFoundException. Show only calls it with
        /// m_ptionsCheckStatus and a copy built from it, so the key sets match.
        /// </summary>
        public bool CustomCompare(Dictionary<ShutdownOption, YesNoCheck> d1, Dictionary<ShutdownOption, YesNoCheck> d2) {
            foreach (ShutdownOption menu in d1.Keys) {
                // Returns at the first difference. For example, if only Overload went from false
                // to true, the result is false, and Show treats the settings as unsaved.
                if (d1[menu].value != d2[menu].value) {
                    return false;
                }
            }
            return true;
        }

        //取得異常關機選項內容,Show為此類別之進入點
        public async Task<Menu> Show(Menu goBack) {
            //curl http://127.0.0.1:4104/Shutdown/ShutdownOptions
            string responseBody;
            // The request is not awaited here, and a null response means the page could not be
            // fetched. In that case the method returns to the caller's menu without showing
            // anything or touching m_ptionsCheckStatus.
            HttpResponseMessage response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Shutdown/ShutdownOptions");
            if (response == null) {
                return goBack;
            }
            responseBody = (await response.Content.ReadAsStringAsync());
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(responseBody);
            // BatteryLow serves as the marker that the page carries the shutdown form. If it is
            // missing, the whole menu is skipped and the method falls through to return goBack at
            // its end.
            var node = htmlDocument.GetElementbyId("BatteryLow");
            if (node != null) {
                // Maps the localized text shown for each main-menu line to the page it opens. The
                // keys are display strings, so two words that localize to the same text would make
                // Add throw. The EBM pages are appended further down only when the page has
                // extended battery fields.
                Dictionary<string, ShutdownOption> menus = new Dictionary<string, ShutdownOption>{
                    { CommonDefine.g_localizer[ LocalizationDefine[Word.EmergencyShutdown]], ShutdownOption.Emergency},
                    { CommonDefine.g_localizer[LocalizationDefine[Word.UpsBodyError]], ShutdownOption.UPS},
                    { CommonDefine.g_localizer[LocalizationDefine[Word.UpsBodyBatteryError]], ShutdownOption.Battery},
                };

                // A checkbox counts as on exactly when its element has a checked attribute,
                // whatever that attribute's value. Each entry also records the Word used as its
                // label. Dictionary.Add throws if a key is already present, so these additions
                // need m_ptionsCheckStatus not to hold these options yet.
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryLow, new YesNoCheck() { value = node.Attributes["checked"] != null, word = Word.BatteryLow});
                // Only BatteryLow was tested for null. Each of these GetElementbyId results is
                // dereferenced directly, so a page that has BatteryLow but lacks any of these ids
                // throws NullReferenceException here instead of returning.
                m_ptionsCheckStatus.Add(ShutdownOption.UPSFaultDetect, new YesNoCheck() { value = htmlDocument.GetElementbyId("UPSFaultDetect").Attributes["checked"] != null, word = Word.UPSFaultDetect });
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryDisconnect, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryDisconnect").Attributes["checked"] != null, word = Word.BatteryDisconnect});
                m_ptionsCheckStatus.Add(ShutdownOption.Overload, new YesNoCheck() { value = htmlDocument.GetElementbyId("Overload").Attributes["checked"] != null, word = Word.Overload});
                m_ptionsCheckStatus.Add(ShutdownOption.OutputVoltageOver, new YesNoCheck() { value = htmlDocument.GetElementbyId("OutputVoltageOver").Attributes["checked"] != null , word = Word.OutputVoltageOver});
                m_ptionsCheckStatus.Add(ShutdownOption.OutputVoltageLow, new YesNoCheck() { value = htmlDocument.GetElementbyId("OutputVoltageLow").Attributes["checked"] != null, word = Word.OutputVoltageLow});
                m_ptionsCheckStatus.Add(ShutdownOption.OutputShortAbnormal, new YesNoCheck() { value = htmlDocument.GetElementbyId("OutputShortAbnormal").Attributes["checked"] != null , word = Word.OutputShortAbnormal});
                m_ptionsCheckStatus.Add(ShutdownOption.DCBusVoltageAbnormal, new YesNoCheck() { value = htmlDocument.GetElementbyId("DCBusVoltageAbnormal").Attributes["checked"] != null , word = Word.DCBusVoltageAbnormal});
                m_ptionsCheckStatus.Add(ShutdownOption.TransformerAbnormal, new YesNoCheck() { value = htmlDocument.GetElementbyId("TransformerAbnormal").Attributes["checked"] != null , word = Word.TransformerAbnormal});
                m_ptionsCheckStatus.Add(ShutdownOption.OverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("OverTemperature").Attributes["checked"] != null , word = Word.OverTemperature});
                m_ptionsCheckStatus.Add(ShutdownOption.FanAbnormal, new YesNoCheck() { value = htmlDocument.GetElementbyId("FanAbnormal").Attributes["checked"] != null, word = Word.FanAbnormal });

                m_ptionsCheckStatus.Add(ShutdownOption.BatteryFault, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryFault").Attributes["checked"] != null , word = Word.BatteryFault});
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryReplaceWarning, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryReplaceWarning").Attributes["checked"] != null , word = Word.BatteryReplaceWarning});
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryPacketMisconnection, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryPacketMisconnection").Attributes["checked"] != null , word = Word.BatteryPacketMisconnection });
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryOverCharge, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryOverCharge").Attributes["checked"] != null , word = Word.BatteryOverCharge});
                m_ptionsCheckStatus.Add(ShutdownOption.BatteryUnderCharge, new YesNoCheck() { value = htmlDocument.GetElementbyId("BatteryUnderCharge").Attributes["checked"] != null , word = Word.BatteryUnderCharge});
                m_ptionsCheckStatus.Add(ShutdownOption.BMSOverCurrent, new YesNoCheck() { value = htmlDocument.GetElementbyId("BMSOverCurrent").Attributes["checked"] != null , word = Word.BMSOverCurrent});
                m_ptionsCheckStatus.Add(ShutdownOption.BMSInternalError, new YesNoCheck() { value = htmlDocument.GetElementbyId("BMSInternalError").Attributes["checked"] != null, word = Word.BMSInternalError });
                m_ptionsCheckStatus.Add(ShutdownOption.ChargerFail, new YesNoCheck() { value = htmlDocument.GetElementbyId("ChargerFail").Attributes["checked"] != null , word = Word.ChargerFail});
                m_ptionsCheckStatus.Add(ShutdownOption.BMSCellOverVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("BMSCellOverVoltage").Attributes["checked"] != null, word = Word.BMSCellOverVoltage });
                m_ptionsCheckStatus.Add(ShutdownOption.BMSCellUnderVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("BMSCellUnderVoltage").Attributes["checked"] != null, word = Word.BMSCellUnderVoltage });
                // The presence of EV1ConnectionError gates all three extended battery groups
                // together: their three main-menu entries and all 27 EV entries.
                // SaveShutdownOptions tests the same key, so the fields read here and the fields
                // posted stay in step.
                if (htmlDocument.GetElementbyId("EV1ConnectionError") != null) {
                    menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery1Error]], ShutdownOption.EBM1);
                    menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery2Error]], ShutdownOption.EBM2);
                    menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery3Error]], ShutdownOption.EBM3);

                    // The three groups reuse the same Word labels, such as BMSCommunicationError
                    // for a connection error. Rows for EV1, EV2 and EV3 look alike, and only the
                    // submenu title set in EBM1ShutdownMenu to EBM3ShutdownMenu tells them apart.
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1ConnectionError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1ConnectionError").Attributes["checked"] != null, word = Word.BMSCommunicationError });
                    // The element id read for the internal-error checkbox is EV1BMSInternalError,
                    // while the enum key and the posted form field are both spelled
                    // EV1EBMInternalError.
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1EBMInternalError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1BMSInternalError").Attributes["checked"] != null, word = Word.EBMInternalError });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1BatteryReplaceWarning, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1BatteryReplaceWarning").Attributes["checked"] != null, word = Word.BatteryLifeOver });

                    m_ptionsCheckStatus.Add(ShutdownOption.EV1EBMCellOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1EBMCellOverTemperature").Attributes["checked"] != null, word = Word.EBMCellOverTemperature });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1EBMCellUnderTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1EBMCellUnderTemperature").Attributes["checked"] != null, word = Word.EBMCellUnderTemperature });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1BatteryCellOverVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1BatteryCellOverVoltage").Attributes["checked"] != null, word = Word.EBMCellOverVoltage });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1BatteryCellUnderVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1BatteryCellUnderVoltage").Attributes["checked"] != null, word = Word.EBMCellUnderVoltage });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1EBMOverCurrent, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1EBMOverCurrent").Attributes["checked"] != null, word = Word.EBMOverCurrent });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV1HeatSinkOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV1HeatSinkOverTemperature").Attributes["checked"] != null, word = Word.EBMHeatSinkOverTemperature });

                    m_ptionsCheckStatus.Add(ShutdownOption.EV2ConnectionError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2ConnectionError").Attributes["checked"] != null, word = Word.BMSCommunicationError });
                    // Same id spelling as the EV1 group: the element read is EV2BMSInternalError
                    // and the key is EV2EBMInternalError.
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2EBMInternalError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2BMSInternalError").Attributes["checked"] != null, word = Word.EBMInternalError });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2BatteryReplaceWarning, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2BatteryReplaceWarning").Attributes["checked"] != null, word = Word.BatteryLifeOver });

                    m_ptionsCheckStatus.Add(ShutdownOption.EV2EBMCellOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2EBMCellOverTemperature").Attributes["checked"] != null, word = Word.EBMCellOverTemperature });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2EBMCellUnderTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2EBMCellUnderTemperature").Attributes["checked"] != null, word = Word.EBMCellUnderTemperature });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2BatteryCellOverVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2BatteryCellOverVoltage").Attributes["checked"] != null, word = Word.EBMCellOverVoltage });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2BatteryCellUnderVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2BatteryCellUnderVoltage").Attributes["checked"] != null, word = Word.EBMCellUnderVoltage });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2EBMOverCurrent, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2EBMOverCurrent").Attributes["checked"] != null, word = Word.EBMOverCurrent });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV2HeatSinkOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV2HeatSinkOverTemperature").Attributes["checked"] != null, word = Word.EBMHeatSinkOverTemperature });

                    m_ptionsCheckStatus.Add(ShutdownOption.EV3ConnectionError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3ConnectionError").Attributes["checked"] != null, word = Word.BMSCommunicationError });
                    // Same id spelling again: the element read is EV3BMSInternalError and the key
                    // is EV3EBMInternalError.
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3EBMInternalError, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3BMSInternalError").Attributes["checked"] != null, word = Word.EBMInternalError });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3BatteryReplaceWarning, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3BatteryReplaceWarning").Attributes["checked"] != null, word = Word.BatteryLifeOver });

                    m_ptionsCheckStatus.Add(ShutdownOption.EV3EBMCellOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3EBMCellOverTemperature").Attributes["checked"] != null, word = Word.EBMCellOverTemperature });
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3EBMCellUnderTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3EBMCellUnderTemperature").Attributes["checked"] != null , word = Word.EBMCellUnderTemperature});
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3BatteryCellOverVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3BatteryCellOverVoltage").Attributes["checked"] != null , word = Word.EBMCellOverVoltage});
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3BatteryCellUnderVoltage, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3BatteryCellUnderVoltage").Attributes["checked"] != null , word = Word.EBMCellUnderVoltage});
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3EBMOverCurrent, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3EBMOverCurrent").Attributes["checked"] != null , word = Word.EBMOverCurrent});
                    m_ptionsCheckStatus.Add(ShutdownOption.EV3HeatSinkOverTemperature, new YesNoCheck() { value = htmlDocument.GetElementbyId("EV3HeatSinkOverTemperature").Attributes["checked"] != null , word = Word.EBMHeatSinkOverTemperature});
                }

                // Snapshot of the settings as loaded, taken before any menu runs. It is the
                // baseline CustomCompare uses to decide whether there are unsaved changes. Each
                // entry is stored through ShallowCopy, so origin holds its own YesNoCheck objects
                // rather than the ones in m_ptionsCheckStatus.
                Dictionary<ShutdownOption, YesNoCheck> origin = new Dictionary<ShutdownOption, YesNoCheck>();
                foreach (var item in m_ptionsCheckStatus) {
                    origin.Add(item.Key, item.Value.ShallowCopy());
                }
                
                // Drives a state machine. choosed names the page or command to handle next, each
                // menu method returns the following state, and the loop ends only through one of
                // the return statements in the Save, Quit and GoTop cases.
                ShutdownOption choosed = ShutdownOption.MainMenu;
                while (true) {
                    switch (choosed) {
                        case ShutdownOption.MainMenu:
                            choosed = ShowMainMenu(menus);
                            break;
                        case ShutdownOption.Emergency:
                            choosed = EmergencyShutdownMenu();
                            break;
                        case ShutdownOption.UPS:
                            choosed = UPSShutdownMenu();
                            break;
                        case ShutdownOption.Battery:
                            choosed = BatteryShutdownMenu();
                            break;
                        case ShutdownOption.EBM1:
                            choosed = EBM1ShutdownMenu();
                            break;
                        case ShutdownOption.EBM2:
                            choosed = EBM2ShutdownMenu();
                            break;
                        case ShutdownOption.EBM3:
                            choosed = EBM3ShutdownMenu();
                            break;
                        case ShutdownOption.SaveShutdownOptions:
                            // Passes SaveShutdownOptions as the work for CommitToServer, and a
                            // result of 1 is taken as success. The baseline is rebuilt from the
                            // current settings only after a successful save that actually changed
                            // something. If nothing differed, origin already equals
                            // m_ptionsCheckStatus.
                            if (await CommonDefine.CommitToServer(SaveShutdownOptions) == 1) {
                                if (!CustomCompare(m_ptionsCheckStatus, origin)) {
                                    origin = new Dictionary<ShutdownOption, YesNoCheck>();
                                    foreach (var item in m_ptionsCheckStatus) {
                                        origin.Add(item.Key, item.Value.ShallowCopy());
                                    }
                                }
                            }
                            // After a save, whether it succeeded or not, control returns to the
                            // main menu. After a failed save, origin still holds the old values,
                            // so the changes stay marked as unsaved.
                            choosed = ShutdownOption.MainMenu;
                            break;
                        case ShutdownOption.Quit:
                            // Leaving with unsaved changes asks the user first. SaveAndGoBack
                            // returns only if the commit succeeds, and ForceGoBack returns without
                            // saving. Any other result, or a failed save, reaches the break with
                            // choosed still Quit, so the next pass asks again.
                            if (!CustomCompare(m_ptionsCheckStatus, origin)) {
                                Menu back = MenuManager.ConfirmSaveWithBack(Menu.SaveAndGoBack, Menu.ForceGoBack, Menu.None);
                                if (back == Menu.SaveAndGoBack) {
                                    if (await CommonDefine.CommitToServer(SaveShutdownOptions) == 1) {
                                        return goBack;
                                    }
                                }
                                if (back == Menu.ForceGoBack) {
                                    return goBack;
                                }
                            } else {
                                // Nothing differs from the baseline, for example right after a
                                // successful save, so the caller's menu is returned with no
                                // prompt.
                                return goBack;
                            }
                            break;
                        case ShutdownOption.GoTop:
                            // Works the same way as Quit but returns Menu.GoTop instead of goBack.
                            // Unsaved changes bring the same prompt, and a failed save or any
                            // other answer repeats this case.
                            if (CustomCompare(m_ptionsCheckStatus, origin)) {
                                return Menu.GoTop;
                            } else {
                                Menu back = MenuManager.ConfirmSaveWithBack(Menu.SaveAndGoBack, Menu.ForceGoBack, Menu.None);
                                if (back == Menu.SaveAndGoBack) {
                                    if (await CommonDefine.CommitToServer(SaveShutdownOptions) == 1) {
                                        return Menu.GoTop;
                                    }
                                }
                                if (back == Menu.ForceGoBack) {
                                    return Menu.GoTop;
                                }
                            }
                            break;
                    }
                }
            }
            // Reached only when the page was fetched but had no BatteryLow element, so the user
            // goes back without a menu.
            return goBack;
        }
        /// <summary>
        /// Shows the main page: the localized title, a numbered list built from menus by ListMenu,
        /// and three letter keys. b maps to Quit, s to SaveShutdownOptions, and m to GoTop. The
        /// option SelectMenu returns becomes the next state in Show's loop. The in modifier only
        /// makes the dictionary reference read-only. The dictionary itself can still be changed.
        /// </summary>
        private ShutdownOption ShowMainMenu(in Dictionary<string, ShutdownOption> menus) {
            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.AbnormalShutdownOption]]);
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.Quit, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.SaveShutdownOptions, optionKey = 's', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterSToSave]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            Dictionary<int, ShutdownOption> submenu = MenuManager.ListMenu(menus);
            return MenuManager.SelectMenu(submenu, additionalMenu);
        }
        /// <summary>
        /// The emergency page holds a single checkbox, BatteryLow. Its b key returns MainMenu
        /// rather than Quit, so backing out of a page never triggers the unsaved-changes prompt.
        /// Only the main menu's b or any page's m does that.
        /// </summary>
        private ShutdownOption EmergencyShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.BatteryLow
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            // The last argument is this page's own state. Whatever YesNoMenuMaker returns is
            // handled next by Show's switch, so returning Emergency would show this page again,
            // MainMenu goes back, and GoTop goes through the unsaved-changes check.
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.EmergencyShutdown]],canSetMenu, additionalMenu, ShutdownOption.Emergency);
        }
        /// <summary>
        /// Lists the ten conditions of the UPS body. Each key was added to m_ptionsCheckStatus
        /// unconditionally in Show, so this page can always be shown once the form is loaded.
        /// </summary>
        private ShutdownOption UPSShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.UPSFaultDetect,
                ShutdownOption.BatteryDisconnect,
                ShutdownOption.Overload,
                ShutdownOption.OutputVoltageOver,
                ShutdownOption.OutputVoltageLow,
                ShutdownOption.OutputShortAbnormal,
                ShutdownOption.DCBusVoltageAbnormal,
                ShutdownOption.TransformerAbnormal,
                ShutdownOption.OverTemperature,
                ShutdownOption.FanAbnormal,
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.UpsBodyError]], canSetMenu, additionalMenu, ShutdownOption.UPS);
        }
        /// <summary>
        /// Lists the ten battery conditions. Like the UPS page, all of these keys are loaded
        /// unconditionally whenever BatteryLow exists.
        /// </summary>
        private ShutdownOption BatteryShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.BatteryFault,
                ShutdownOption.BatteryReplaceWarning,
                ShutdownOption.BatteryPacketMisconnection,
                ShutdownOption.BatteryOverCharge,
                ShutdownOption.BatteryUnderCharge,
                ShutdownOption.BMSOverCurrent,
                ShutdownOption.BMSInternalError,
                ShutdownOption.ChargerFail,
                ShutdownOption.BMSCellOverVoltage,
                ShutdownOption.BMSCellUnderVoltage,
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.UpsBodyBatteryError]], canSetMenu, additionalMenu, ShutdownOption.Battery);
        }
        /// <summary>
        /// The EV1 keys exist in m_ptionsCheckStatus only when the page had EV1ConnectionError.
        /// This page is reachable only through the EBM1 main-menu entry, which Show adds under that
        /// same condition.
        /// </summary>
        private ShutdownOption EBM1ShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.EV1ConnectionError,
                ShutdownOption.EV1EBMInternalError,
                ShutdownOption.EV1EBMCellOverTemperature,
                ShutdownOption.EV1EBMCellUnderTemperature,
                ShutdownOption.EV1BatteryCellOverVoltage,
                ShutdownOption.EV1BatteryCellUnderVoltage,
                ShutdownOption.EV1EBMOverCurrent,
                ShutdownOption.EV1HeatSinkOverTemperature,
                ShutdownOption.EV1BatteryReplaceWarning,
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            // Passes EBM1 as this page's own state and the first extended battery title, which is
            // what distinguishes this page from the EV2 and EV3 pages with the same row labels.
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery1Error]], canSetMenu, additionalMenu, ShutdownOption.EBM1);
        }
        /// <summary>
        /// Same nine conditions for the second extended battery, reachable only through the EBM2
        /// entry that Show adds alongside the EV2 keys.
        /// </summary>
        private ShutdownOption EBM2ShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.EV2ConnectionError,
                ShutdownOption.EV2EBMInternalError,
                ShutdownOption.EV2EBMCellOverTemperature,
                ShutdownOption.EV2EBMCellUnderTemperature,
                ShutdownOption.EV2BatteryCellOverVoltage,
                ShutdownOption.EV2BatteryCellUnderVoltage,
                ShutdownOption.EV2EBMOverCurrent,
                ShutdownOption.EV2HeatSinkOverTemperature,
                ShutdownOption.EV2BatteryReplaceWarning,
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery2Error]], canSetMenu, additionalMenu, ShutdownOption.EBM2);
        }
        /// <summary>
        /// Same nine conditions for the third extended battery, reachable only through the EBM3
        /// entry that Show adds alongside the EV3 keys.
        /// </summary>
        private ShutdownOption EBM3ShutdownMenu() {
            List<ShutdownOption> canSetMenu = new List<ShutdownOption>{
                ShutdownOption.EV3ConnectionError,
                ShutdownOption.EV3EBMInternalError,
                ShutdownOption.EV3EBMCellOverTemperature,
                ShutdownOption.EV3EBMCellUnderTemperature,
                ShutdownOption.EV3BatteryCellOverVoltage,
                ShutdownOption.EV3BatteryCellUnderVoltage,
                ShutdownOption.EV3EBMOverCurrent,
                ShutdownOption.EV3HeatSinkOverTemperature,
                ShutdownOption.EV3BatteryReplaceWarning,
            };
            List<OptionMenu<ShutdownOption>> additionalMenu = new List<OptionMenu<ShutdownOption>>{
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.MainMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<ShutdownOption>{menu = ShutdownOption.GoTop, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
            };
            return YesNoMenuMaker(CommonDefine.g_localizer[LocalizationDefine[Word.ExtendedBattery3Error]], canSetMenu, additionalMenu, ShutdownOption.EBM3);
        }
        /// <summary>
        /// Posts every loaded setting as URL-encoded form fields, each bool turned into text by
        /// ConvertTrueFalseString. It returns the result of checking the response body. A
        /// non-success HTTP status throws from EnsureSuccessStatusCode instead of returning false,
        /// so that exception reaches CommitToServer.
        /// </summary>
        private async Task<bool> SaveShutdownOptions() {
            //curl -X POST -F BatteryLow=false -F Overload=false http://127.0.0.1:4104/ShutDown/SaveShutdownOption
            string url = CommonDefine.UrlOfPA + "/ShutDown/SaveShutdownOption";

            // These 21 fields are always sent, and each indexer throws KeyNotFoundException if
            // Show has not loaded the form. The field names must match the ids the server page
            // uses, because Show reads the same names back as element ids.
            var formData = new Dictionary<string, string>
            {
                {"BatteryLow",                 CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryLow].value)},
                {"UPSFaultDetect",             CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.UPSFaultDetect].value )},
                {"BatteryDisconnect",          CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryDisconnect].value )},
                {"Overload",                   CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.Overload].value) },
                {"OutputVoltageOver",          CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.OutputVoltageOver].value )},
                {"OutputVoltageLow",           CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.OutputVoltageLow].value )},
                {"OutputShortAbnormal",        CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.OutputShortAbnormal].value )},
                {"DCBusVoltageAbnormal",       CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.DCBusVoltageAbnormal].value )},
                {"TransformerAbnormal",        CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.TransformerAbnormal].value )},
                {"OverTemperature",            CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.OverTemperature].value )},
                {"FanAbnormal",                CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.FanAbnormal].value )},
                {"BatteryFault",               CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryFault].value )},
                {"BatteryReplaceWarning",      CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryReplaceWarning].value )},
                {"BatteryPacketMisconnection", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryPacketMisconnection].value  )},
                {"BatteryOverCharge",          CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryOverCharge].value)  },
                {"BatteryUnderCharge",         CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BatteryUnderCharge].value  )},
                {"BMSOverCurrent",             CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BMSOverCurrent].value )},
                {"BMSInternalError",           CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BMSInternalError].value )},
                {"ChargerFail",                CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.ChargerFail].value  )},
                {"BMSCellOverVoltage",         CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BMSCellOverVoltage].value )},
                {"BMSCellUnderVoltage",        CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.BMSCellUnderVoltage].value )},
            };
            // Adds the 27 extended battery fields only when Show loaded them, testing the same
            // EV1ConnectionError key that gated loading. A page without extended batteries gets 21
            // fields, and one with them gets 48.
            if (m_ptionsCheckStatus.ContainsKey(ShutdownOption.EV1ConnectionError)) {
                formData.Add("EV1ConnectionError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1ConnectionError].value));
                formData.Add("EV1EBMInternalError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1EBMInternalError].value));
                formData.Add("EV1EBMCellOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1EBMCellOverTemperature].value));
                formData.Add("EV1EBMCellUnderTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1EBMCellUnderTemperature].value));
                formData.Add("EV1BatteryCellOverVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1BatteryCellOverVoltage].value));
                formData.Add("EV1BatteryCellUnderVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1BatteryCellUnderVoltage].value));
                formData.Add("EV1EBMOverCurrent", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1EBMOverCurrent].value));
                formData.Add("EV1HeatSinkOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1HeatSinkOverTemperature].value));
                formData.Add("EV1BatteryReplaceWarning", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV1BatteryReplaceWarning].value));

                formData.Add("EV2ConnectionError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2ConnectionError].value));
                formData.Add("EV2EBMInternalError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2EBMInternalError].value));
                formData.Add("EV2EBMCellOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2EBMCellOverTemperature].value));
                formData.Add("EV2EBMCellUnderTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2EBMCellUnderTemperature].value));
                formData.Add("EV2BatteryCellOverVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2BatteryCellOverVoltage].value));
                formData.Add("EV2BatteryCellUnderVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2BatteryCellUnderVoltage].value));
                formData.Add("EV2EBMOverCurrent", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2EBMOverCurrent].value));
                formData.Add("EV2HeatSinkOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2HeatSinkOverTemperature].value));
                formData.Add("EV2BatteryReplaceWarning", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV2BatteryReplaceWarning].value));

                formData.Add("EV3ConnectionError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3ConnectionError].value));
                formData.Add("EV3EBMInternalError", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3EBMInternalError].value));
                formData.Add("EV3EBMCellOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3EBMCellOverTemperature].value));
                formData.Add("EV3EBMCellUnderTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3EBMCellUnderTemperature].value));
                formData.Add("EV3BatteryCellOverVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3BatteryCellOverVoltage].value));
                formData.Add("EV3BatteryCellUnderVoltage", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3BatteryCellUnderVoltage].value));
                formData.Add("EV3EBMOverCurrent", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3EBMOverCurrent].value));
                formData.Add("EV3HeatSinkOverTemperature", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3HeatSinkOverTemperature].value));
                formData.Add("EV3BatteryReplaceWarning", CommonDefine.ConvertTrueFalseString(m_ptionsCheckStatus[ShutdownOption.EV3BatteryReplaceWarning].value));
            }
            var formContent = new FormUrlEncodedContent(formData);

            // The using block disposes the response after its body has been read and checked. The
            // false passed to CheckCommonWebResult is forwarded unchanged.
            using (var response = await Program.client.PostAsync(url, formContent)) {
                response.EnsureSuccessStatusCode();
                return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync(),false);
            }            
        }
    }
}
