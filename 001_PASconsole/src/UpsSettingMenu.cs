/*
 * Drives the console screens for viewing and changing UPS settings by reading HTML partials from
 * the web server and posting form values back to it. Show runs the top-level loop and hands off to
 * the basic-settings and restart-settings loops, each of which returns a Menu value telling Show
 * where to go next. Each loop fetches its partial again on every pass, so a value saved on the
 * previous pass shows up in the next listing. The per-setting methods prompt for one value and,
 * unless the user cancels or gives empty input, send it through CommonDefine.CommitToServer with
 * PostSingleStringData as the posting step.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PAS_console
{
    public class UpsSettingMenu
    {
        /// <summary>
        /// Returns goMenu whether the user backs out or asks for the main menu, so the caller's own
        /// navigation decides what comes next.
        /// </summary>
        public async Task<Menu> Show(Menu goMenu)
        {
            // Keys are localized labels shown to the user, and the values are the states the loop
            // below switches on.
            Dictionary<string, Menu> settingMenu = new Dictionary<string, Menu>()
            {
                { (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSBasicSetting]], Menu.UpsBasicSetting },
                { (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UpsRestartSetting]], Menu.UpsRestartSetting },
            };
            // m is the state machine's current position; sub-menus return the next state, usually
            // Menu.UPSSetting to come back here or Menu.GoTop to leave.
            Menu m = Menu.UPSSetting;
            while (true)
            {
                switch (m)
                {
                    case Menu.UPSSetting:
                        MenuManager.OutputTitle((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSSetting]]);
                        // The 'b' and 'm' keys map to GoBack and GoTop, so picking either ends
                        // this loop on the next pass or at the GoTop check below.
                        var menu = MenuManager.ListMenu<Menu>(settingMenu);
                        var option = new List<OptionMenu<Menu>>()
                        {
                            new OptionMenu<Menu>(){menu = Menu.GoBack, optionKey = 'b', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]]},
                            new OptionMenu<Menu>(){menu = Menu.GoTop, optionKey = 'm', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]]}
                        };
                        m = MenuManager.SelectMenu<Menu>(menu, option);

                        break;
                    case Menu.UpsBasicSetting:
                        // The sub-menu runs its own loop and only returns when the user goes back
                        // (Menu.UPSSetting) or to the top (Menu.GoTop), which then drives the next
                        // pass here.
                        m = await UpsBasicSettingMenu();
                        break;
                    case Menu.UpsRestartSetting:
                        m = await UpsRestartSettingMenu();
                        break;
                    // Only reached after SelectMenu on the top menu returned GoBack in the
                    // previous pass.
                    case Menu.GoBack:
                        return goMenu;
                }

                // GoTop can come from either the top menu or a sub-menu, so it is checked after
                // the switch instead of as a case.
                if (m == Menu.GoTop)
                {
                    break;
                }
            }
            return goMenu;
        }

        /// <summary>
        /// Each pass re-downloads the basic settings partial, builds a menu from the parts the page
        /// contains, runs the chosen editor, and then loops so the refreshed values are shown. It
        /// returns only to go back or to the top.
        /// </summary>
        public async Task<Menu> UpsBasicSettingMenu()
        {
            while (true)
            {
                // A null response sends the user back to the UPS setting menu without printing
                // anything here.
                HttpResponseMessage? response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/UpsSetting/BasicSettingPartial");
                if(response == null)
                {
                    return Menu.UPSSetting;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                // A heading with these classes is how the page reports a condition in place of the
                // form; its text is shown and the user is sent back.
                var errorElemnt = doc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]");
                if (errorElemnt != null)
                {
                    Console.WriteLine(errorElemnt.InnerText);
                    CommonDefine.EnterAnyKeyToContinue();
                    return Menu.UPSSetting;
                }

                // These stay false when their part is absent, which only matters for the toggle
                // editors, and those are only reachable when the part exists.
                bool isBatteryTestOn = false;
                bool isSelfDiagnosticOn = false;

                Dictionary<string, Menu> settingMenu = new Dictionary<string, Menu>();
                // Each setting is listed only when its wrapping "...Part" element is in the page,
                // so the menu shows just the items the server rendered.
                if (doc.GetElementbyId("BatteryTestPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("BatteryTestCheckbox"), Menu.BatteryAutoTest, WebInputType.ToggleButton, Word.ACAR);
                    // A checkbox counts as on when it has a checked attribute at all, whatever its
                    // value.
                    isBatteryTestOn = doc.GetElementbyId("BatteryTestCheckbox").Attributes["checked"] != null;
                }
                if (doc.GetElementbyId("FunctionTestPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("FunctionTestCheckbox"), Menu.SelfDiagnostic, WebInputType.ToggleButton, Word.FfFn);
                    isSelfDiagnosticOn = doc.GetElementbyId("FunctionTestCheckbox").Attributes["checked"] != null;
                }
                if (doc.GetElementbyId("BuzzerPart") != null)
                {
                    // The XPath picks the option whose selected attribute is present with an empty
                    // value, which is how the current choice is found for the label.
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.DocumentNode.SelectSingleNode("//select[@id='buzzerSelect']/option[@selected='']"), Menu.BuzzerSetting, WebInputType.InputSelect, Word.BsBaBfBn);
                }
                if (doc.GetElementbyId("VoltageSettingPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.DocumentNode.SelectSingleNode("//select[@id='voltageSelect']/option[@selected='']"), Menu.OutputVoltage, WebInputType.InputSelect, Word.OUT);
                }
                if (doc.GetElementbyId("SensitivityRangePart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.DocumentNode.SelectSingleNode("//select[@id='sensitivitySelect']/option[@selected='']"), Menu.InputSensitivity, WebInputType.InputSelect, Word.SS);
                }
                if (doc.GetElementbyId("DateOfUPSInstallationPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("upsDate"), Menu.DateOfUpsInstrallation, WebInputType.InputDate, Word.DateOfUPSInstallation);
                }
                if (doc.GetElementbyId("DateOfBatteryReplacementPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("batteryDate"), Menu.DateOfBatteryReplacement, WebInputType.InputDate, Word.DateOfBatteryReplacement);
                }
                if (doc.GetElementbyId("DateOfExtendedBattery1ReplacementPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("ebm1Date"), Menu.EBM1ReplaceDate, WebInputType.InputDate, Word.DateOfExtendedBattery1Replacement);
                }
                if (doc.GetElementbyId("DateOfExtendedBattery2ReplacementPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("ebm2Date"), Menu.EBM2ReplaceDate, WebInputType.InputDate, Word.DateOfExtendedBattery2Replacement);
                }
                if (doc.GetElementbyId("DateOfExtendedBattery3ReplacementPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("ebm3Date"), Menu.EBM3ReplaceDate, WebInputType.InputDate, Word.DateOfExtendedBattery3Replacement);
                }

                // The menu is rebuilt on every pass, so the shown values always come from the page
                // fetched just above.
                MenuManager.OutputTitle((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSBasicSetting]]);
                var menu = MenuManager.ListMenu<Menu>(settingMenu);
                var option = new List<OptionMenu<Menu>>()
                {
                    new OptionMenu<Menu>(){menu = Menu.UPSSetting, optionKey = 'b', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]]},
                    new OptionMenu<Menu>(){menu = Menu.GoTop, optionKey = 'm', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]]}
                };
                // The 'b' key returns Menu.UPSSetting and 'm' returns Menu.GoTop; both fall to the
                // default branch and leave this loop.
                Menu m = MenuManager.SelectMenu<Menu>(menu, option);
                switch (m)
                {
                    case Menu.BatteryAutoTest:
                        await BatteryTestSetMenu(isBatteryTestOn);
                        break;
                    case Menu.SelfDiagnostic:
                        await SelfDiagnosticSetMenu(isSelfDiagnosticOn);
                        break;
                    case Menu.BuzzerSetting:
                        // Builds label-to-value pairs for the buzzer editor, marking the current
                        // option with a trailing " *". For example, a selected option with text
                        // "A" and value "x" becomes the key "A *" mapped to "x".
                        Dictionary<string, string> buzzerSetting = new Dictionary<string, string>();
                        var selectedBuzzerSettingElement = doc.DocumentNode.SelectSingleNode("//select[@id='buzzerSelect']//option[@selected='']");
                        // This uses //option, so options nested deeper in the select are also
                        // listed, while the label lookup above only matched direct children. Two
                        // options with the same text would make Dictionary.Add throw.
                        foreach (HtmlNode node in doc.DocumentNode.SelectNodes("//select[@id='buzzerSelect']//option"))
                        {
                            if (node == selectedBuzzerSettingElement)
                            {
                                buzzerSetting.Add(node.InnerText + " *", node.Attributes["value"].Value);
                            }
                            else
                            {
                                buzzerSetting.Add(node.InnerText, node.Attributes["value"].Value);
                            }
                        }
                        await BuzzerSetMenu(buzzerSetting);
                        break;
                    case Menu.OutputVoltage:
                        Dictionary<string, string> voltageSetting = new Dictionary<string, string>();
                        // The same selected-option lookup as for the buzzer, so the current output
                        // voltage gets the " *" marker.
                        var selectedVoltageSettingElement = doc.DocumentNode.SelectSingleNode("//select[@id='voltageSelect']//option[@selected='']");
                        foreach (HtmlNode node in doc.DocumentNode.SelectNodes("//select[@id='voltageSelect']//option"))
                        {
                            if (node == selectedVoltageSettingElement)
                            {
                                voltageSetting.Add(node.InnerText + " *", node.Attributes["value"].Value);
                            }
                            else
                            {
                                voltageSetting.Add(node.InnerText, node.Attributes["value"].Value);
                            }
                        }
                        await OutputVoltageSetMenu(voltageSetting);
                        break;
                    case Menu.InputSensitivity:
                        Dictionary<string, string> sensitivitySetting = new Dictionary<string, string>();
                        // The same pattern again for input sensitivity: the option text is the
                        // label and its value attribute is what gets posted.
                        var selectedSensitivitySettingElement = doc.DocumentNode.SelectSingleNode("//select[@id='sensitivitySelect']//option[@selected='']");
                        foreach (HtmlNode node in doc.DocumentNode.SelectNodes("//select[@id='sensitivitySelect']//option"))
                        {
                            if (node == selectedSensitivitySettingElement)
                            {
                                sensitivitySetting.Add(node.InnerText + " *", node.Attributes["value"].Value);
                            }
                            else
                            {
                                sensitivitySetting.Add(node.InnerText, node.Attributes["value"].Value);
                            }
                        }
                        await InputSensitivitySetMenu(sensitivitySetting);
                        break;
                    case Menu.DateOfUpsInstrallation:
                        // The current date is read from the input's value attribute and passed in
                        // only for display; the editor asks for a new date separately.
                        await DateOfUpsInstrallationSetMenu(doc.GetElementbyId("upsDate").Attributes["value"].Value);
                        break;
                    case Menu.DateOfBatteryReplacement:
                        await DateOfBatteryReplacementTextSetMenu(doc.GetElementbyId("batteryDate").Attributes["value"].Value);
                        break;
                    case Menu.EBM1ReplaceDate:
                        await EBM1ReplaceDateSetMenu(doc.GetElementbyId("ebm1Date").Attributes["value"].Value);
                        break;
                    case Menu.EBM2ReplaceDate:
                        await EBM2ReplaceDateSetMenu(doc.GetElementbyId("ebm2Date").Attributes["value"].Value);
                        break;
                    case Menu.EBM3ReplaceDate:
                        await EBM3ReplaceDateSetMenu(doc.GetElementbyId("ebm3Date").Attributes["value"].Value);
                        break;
                    // Chosen when an entry could not be read; breaking re-fetches the page and
                    // shows the menu again.
                    case Menu.ReadFailed:
                        break;
                    // Any other selection, in practice the back or top options, is handed up to
                    // Show.
                    default:
                        return m;
                }
            }
        }

        /// <summary>
        /// Shows an On/Off choice with the current state marked by " *", then posts "true" or
        /// "false" under the form field name. Esc maps to 2, so nothing is sent.
        /// </summary>
        public async Task CommitBooleanSetting(bool enable, string url, string name)
        {
            string s;
            // Example: with enable true the labels are "On *" (1) and "Off" (0); with enable false
            // the star moves to "Off".
            var menu = MenuManager.ListMenu<int>(new Dictionary<string, int>()
            {
                { (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.On]] + (enable ? " *" : string.Empty), 1 },
                { (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Off]] + (enable ? string.Empty : " *"), 0 }
            });
            var option = new List<OptionMenu<int>>()
            {
                new OptionMenu<int>(){menu = 2, optionKey = (char)ConsoleKey.Escape, displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]}
            };
            int input = MenuManager.SelectMenu<int>(menu, option, false);
            switch (input)
            {
                case 0:
                    s = "false";
                    break;
                case 1:
                    s = "true";
                    break;
                // The Esc value 2, or any other value, leaves the setting unchanged without
                // contacting the server.
                default:
                    return;
            }

            // The post is wrapped in a lambda so CommitToServer decides when to run it; s is fixed
            // before the lambda is created.
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(s, url, name); });
        }

        /// <summary>
        /// Prints the setting's heading, then reuses CommitBooleanSetting with this setting's
        /// endpoint and the "enable" field.
        /// </summary>
        public async Task BatteryTestSetMenu(bool enable)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ACAR]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(enable, "/UpsSetting/SetACARData", "enable");
        }

        public async Task SelfDiagnosticSetMenu(bool enable)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.FfFn]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(enable, "/UpsSetting/SaveFfFnData", "enable");
        }

        /// <summary>
        /// The dictionary comes from the basic settings page: the keys are option texts (current
        /// one starred) and the values are what the server expects.
        /// </summary>
        public async Task BuzzerSetMenu(Dictionary<string, string> settingMenu)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.BsBaBfBn]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            var menu = MenuManager.ListMenu<string>(settingMenu);
            var option = new List<OptionMenu<string>>()
            {
                new OptionMenu<string>(){menu = string.Empty, optionKey = (char)ConsoleKey.Escape, displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]}
            };
            // Esc returns string.Empty, so the check below treats cancel and an option with an
            // empty value the same way and posts nothing.
            string? input = MenuManager.SelectMenu<string>(menu, option, false);
            if(string.IsNullOrEmpty(input) == false)
            {
                // The chosen option's value is sent as the "data" form field.
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveBuzzerData", "data"); });
            }
        }

        public async Task OutputVoltageSetMenu(Dictionary<string, string> settingMenu)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OUT]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            var menu = MenuManager.ListMenu<string>(settingMenu);
            var option = new List<OptionMenu<string>>()
            {
                new OptionMenu<string>(){menu = string.Empty, optionKey = (char)ConsoleKey.Escape, displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]}
            };
            // As with the buzzer, an empty result means cancel.
            string? input = MenuManager.SelectMenu<string>(menu, option, false);
            if (string.IsNullOrEmpty(input) == false)
            {
                // The voltage choice is posted under the "voltage" field name.
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveVoltageData", "voltage"); });
            }
        }

        private enum SensitivityMode
        {
            SensitivityNormal = 1,
            SensitivityLow = 2,
            SensitivityHigh = 3,
        }

        public async Task InputSensitivitySetMenu(Dictionary<string, string> settingMenu)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SS]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            var menu = MenuManager.ListMenu<string>(settingMenu);
            var option = new List<OptionMenu<string>>()
            {
                new OptionMenu<string>(){menu = string.Empty, optionKey = (char)ConsoleKey.Escape, displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]}
            };
            string? input = MenuManager.SelectMenu<string>(menu, option, false);
            if (string.IsNullOrEmpty(input) == false)
            {
                // The sensitivity option value is posted under the "mode" field name.
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveSensitivityData", "mode"); });
            }
        }

        /// <summary>
        /// Shows the stored installation date, then asks for a new one; a null or empty answer from
        /// InputDate leaves the server untouched.
        /// </summary>
        public async Task DateOfUpsInstrallationSetMenu(string text)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DateOfUPSInstallation]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            // The current value is printed as received from the page's input, with a blank line
            // before the prompt.
            Console.WriteLine(text + Environment.NewLine);

            string? input = CommonDefine.InputDate();
            if (string.IsNullOrEmpty(input) == false)
            {
                // Sends the date string exactly as InputDate returned it, in the "data" field.
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveDateOfUPSInstallation", "data"); });
            }
        }

        /// <summary>
        /// Same flow as the installation date, but for the battery replacement date endpoint.
        /// </summary>
        public async Task DateOfBatteryReplacementTextSetMenu(string text)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DateOfBatteryReplacement]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            Console.WriteLine(text + Environment.NewLine);

            string? input = CommonDefine.InputDate();
            if (string.IsNullOrEmpty(input) == false)
            {
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveDateOfBatteryReplacement", "data"); });
            }
        }

        /// <summary>
        /// The first extended battery's replacement date; only the heading word and endpoint differ
        /// from the other date editors.
        /// </summary>
        public async Task EBM1ReplaceDateSetMenu(string text)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DateOfExtendedBattery1Replacement]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            Console.WriteLine(text + Environment.NewLine);

            string? input = CommonDefine.InputDate();
            if (string.IsNullOrEmpty(input) == false)
            {
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveDateOfEBMBattery1", "data"); });
            }
        }

        /// <summary>
        /// The second extended battery's replacement date, posted to its own endpoint in the "data"
        /// field.
        /// </summary>
        public async Task EBM2ReplaceDateSetMenu(string text)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DateOfExtendedBattery2Replacement]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            Console.WriteLine(text + Environment.NewLine);

            string? input = CommonDefine.InputDate();
            if (string.IsNullOrEmpty(input) == false)
            {
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveDateOfEBMBattery2", "data"); });
            }
        }

        /// <summary>
        /// The third extended battery's replacement date, with the same cancel-on-empty rule.
        /// </summary>
        public async Task EBM3ReplaceDateSetMenu(string text)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DateOfExtendedBattery3Replacement]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            Console.WriteLine(text + Environment.NewLine);

            string? input = CommonDefine.InputDate();
            if (string.IsNullOrEmpty(input) == false)
            {
                await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveDateOfEBMBattery3", "data"); });
            }
        }

        /// <summary>
        /// Mirrors UpsBasicSettingMenu for the restart partial: each pass fetches the page, lists
        /// the parts present, runs one editor, and loops to show fresh values. It leaves only for
        /// back or top.
        /// </summary>
        public async Task<Menu> UpsRestartSettingMenu()
        {
            while (true)
            {
                // A null response returns to the UPS setting menu, as in the basic settings loop.
                HttpResponseMessage? response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/UpsSetting/StartSettingPartial");
                if (response == null)
                {
                    return Menu.UPSSetting;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                // The same error-heading check as the basic settings page; its text is printed and
                // the user must press a key before going back.
                var errorElemnt = doc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]");
                if (errorElemnt != null)
                {
                    Console.WriteLine(errorElemnt.InnerText);
                    CommonDefine.EnterAnyKeyToContinue();
                    return Menu.UPSSetting;
                }

                bool isColdStartEnable = false;
                bool isAutoStartEnable = false;

                Dictionary<string, Menu> settingMenu = new Dictionary<string, Menu>();
                // Number entries carry a unit word (Word.s, Word.m or Word.Percent) that is passed
                // along for display with the value.
                if (doc.GetElementbyId("RBDSetPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("RBDSet"), Menu.UpsOutputStartDelay, WebInputType.InputNumber, Word.RBD, Word.s);
                }
                if (doc.GetElementbyId("OADSetPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("OADSet"), Menu.OutletAOutputStartDelay, WebInputType.InputNumber, Word.OAD, Word.m);
                }
                if (doc.GetElementbyId("OBDSetPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("OBDSet"), Menu.OutletBOutputStartDelay, WebInputType.InputNumber, Word.OBD, Word.m);
                }
                if (doc.GetElementbyId("OCDSetPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("OCDSet"), Menu.OutletCOutputStartDelay, WebInputType.InputNumber, Word.OCD, Word.m);
                }
                if (doc.GetElementbyId("ColdStartPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("ColdStartCheckbox"), Menu.UpsColdStart, WebInputType.ToggleButton, Word.CSfCSn);
                    // Presence of the checked attribute gives the cold start state that the toggle
                    // editor marks with " *".
                    isColdStartEnable = doc.GetElementbyId("ColdStartCheckbox").Attributes["checked"] != null;
                }
                if (doc.GetElementbyId("AutoStartPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("AutoStartCheckbox"), Menu.UpsAutoStart, WebInputType.ToggleButton, Word.AfAn);
                    isAutoStartEnable = doc.GetElementbyId("AutoStartCheckbox").Attributes["checked"] != null;
                }
                if (doc.GetElementbyId("BatteryLevelPart") != null)
                {
                    MenuManager.AddMenuWithReadFailed(ref settingMenu, doc.GetElementbyId("RBVSet"), Menu.OutputStartBatteryLevelThreshold, WebInputType.InputNumber, Word.RBV, Word.Percent);
                }

                // This screen prints its heading with Console.WriteLine followed by the localized
                // colon.
                Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UpsRestartSetting]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
                var menu = MenuManager.ListMenu<Menu>(settingMenu);
                var option = new List<OptionMenu<Menu>>()
                {
                    new OptionMenu<Menu>(){menu = Menu.UPSSetting, optionKey = 'b', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]]},
                    new OptionMenu<Menu>(){menu = Menu.GoTop, optionKey = 'm', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]]}
                };
                Menu m = MenuManager.SelectMenu<Menu>(menu, option);
                switch (m)
                {
                    // An unreadable entry triggers a re-fetch and redraw instead of opening an
                    // editor.
                    case Menu.ReadFailed:
                        break;
                    case Menu.UpsOutputStartDelay:
                        // The current number is read from the input's value attribute and shown by
                        // the editor next to the prompt.
                        await UpsOutputStartDelaySetMenu(doc.GetElementbyId("RBDSet").Attributes["value"].Value);
                        break;
                    case Menu.OutletAOutputStartDelay:
                        await OutletAOutputStartDelaySetMenu(doc.GetElementbyId("OADSet").Attributes["value"].Value);
                        break;
                    case Menu.OutletBOutputStartDelay:
                        await OutletBOutputStartDelaySetMenu(doc.GetElementbyId("OBDSet").Attributes["value"].Value);
                        break;
                    case Menu.OutletCOutputStartDelay:
                        await OutletCOutputStartDelaySetMenu(doc.GetElementbyId("OCDSet").Attributes["value"].Value);
                        break;
                    case Menu.UpsAutoStart:
                        await UpsAutoStartSetMenu(isAutoStartEnable);
                        break;
                    case Menu.OutputStartBatteryLevelThreshold:
                        await BatteryLevelSetMenu(doc.GetElementbyId("RBVSet").Attributes["value"].Value);
                        break;
                    case Menu.UpsColdStart:
                        await ColdStartSetMenu(isColdStartEnable);
                        break;
                    // Back ('b' gives Menu.UPSSetting) and top ('m' gives Menu.GoTop) end up here
                    // and return to Show.
                    default:
                        return m;
                }
            }
        }

        /// <summary>
        /// Asks for a number with 0 and 999 as the bounds, showing the current text and the Word.s
        /// unit. Null or empty input cancels, and otherwise the value is posted in the "rdbData"
        /// field.
        /// </summary>
        public async Task UpsOutputStartDelaySetMenu(string text)
        {
            string? input = CommonDefine.EnterNumberWithText(0, 999, Word.RBD, text, Word.s);
            if (string.IsNullOrEmpty(input) == true)
            {
                return;
            }
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveRbdData", "rdbData"); });
        }

        /// <summary>
        /// The outlet delays use 0 and 30 as the bounds with the Word.m unit; the field name
        /// differs per outlet ("concentA", "concentB", "concentC").
        /// </summary>
        public async Task OutletAOutputStartDelaySetMenu(string text)
        {
            string? input = CommonDefine.EnterNumberWithText(0, 30, Word.OAD, text, Word.m);
            if (string.IsNullOrEmpty(input) == true)
            {
                return;
            }
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveConcentAData", "concentA"); });
        }

        /// <summary>
        /// Same as the outlet A editor but posts to the outlet B endpoint.
        /// </summary>
        public async Task OutletBOutputStartDelaySetMenu(string text)
        {
            string? input = CommonDefine.EnterNumberWithText(0, 30, Word.OBD, text, Word.m);
            if (string.IsNullOrEmpty(input) == true)
            {
                return;
            }
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveConcentBData", "concentB"); });
        }

        /// <summary>
        /// Same as the outlet A editor but posts to the outlet C endpoint.
        /// </summary>
        public async Task OutletCOutputStartDelaySetMenu(string text)
        {
            string? input = CommonDefine.EnterNumberWithText(0, 30, Word.OCD, text, Word.m);
            if (string.IsNullOrEmpty(input) == true)
            {
                return;
            }
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveConcentCData", "concentC"); });
        }

        /// <summary>
        /// A toggle backed by CommitBooleanSetting, posting "true" or "false" to the SaveAfAnData
        /// endpoint.
        /// </summary>
        public async Task UpsAutoStartSetMenu(bool enable)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.AfAn]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(enable, "/UpsSetting/SaveAfAnData", "enable");
        }

        /// <summary>
        /// 0 and 100 are passed as the bounds with a percent unit; the entered value is posted as
        /// "rbvData".
        /// </summary>
        public async Task BatteryLevelSetMenu(string text)
        {
            string? input = CommonDefine.EnterNumberWithText(0, 100, Word.RBV, text, Word.Percent);
            if (string.IsNullOrEmpty(input) == true)
            {
                return;
            }
            await CommonDefine.CommitToServer(() => { return PostSingleStringData(input, "/UpsSetting/SaveRbvData", "rbvData"); });
        }

        /// <summary>
        /// The cold start toggle, passed the state read from ColdStartCheckbox so the current
        /// choice is starred.
        /// </summary>
        public async Task ColdStartSetMenu(bool enable)
        {
            Console.WriteLine((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.CSfCSn]] + (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(enable, "/UpsSetting/SaveColdStartData", "enable");
        }

        /// <summary>
        /// Posts one form-url-encoded field, inputName=value, to the server path, and returns the
        /// verdict of CheckCommonWebResult on the response body. Every editor in this class commits
        /// through this method.
        /// </summary>
        private async Task<bool> PostSingleStringData(string value, string path, string inputName)
        {
            string url = CommonDefine.UrlOfPA + path;
            // A single key-value pair is encoded as one form field. For example, inputName
            // "enable" with value "true" becomes the body enable=true.
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>(inputName, value)
            });
            // The using declaration disposes the response when the method ends, after the body has
            // been read below.
            using var response = await (Program.client.PostAsync(url, content));
            // A non-success status throws HttpRequestException here, so CheckCommonWebResult only
            // sees bodies from successful responses; the exception travels up through the lambda
            // to CommitToServer.
            response.EnsureSuccessStatusCode();
            return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync());
        }
    }
}
