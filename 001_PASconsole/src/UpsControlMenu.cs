/*
 * Runs the console UPS control menu, rebuilt each time from the buttons found on the server's
 * UpsControl page. Show dispatches on Menu values. The main screen offers a buzzer test, a
 * function test and on/off settings for outlets A, B and C, each only when the page has the
 * matching button, and each action routine returns UPSContorl to show that screen again. Outlet
 * changes post one form field through CommitBooleanSetting and PostUPSControlData, and the buzzer
 * posts through PostBuzzerData. The function test follows the progress PAHub reports in
 * UPSTestCondition. A JSON CommonWebResult with result 0 is treated as accepted.
 */
using HtmlAgilityPack;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using static PAS_console.CommonDefine;

namespace PAS_console
{
    public class UpsControlMenu
    {
        /// <summary>
        /// Each of these three flags is set by UPSControlMainMenu to true when the outlet's enable
        /// button carries a disabled attribute. CommitBooleanSetting then stars On as the current
        /// state, and otherwise stars Off.
        /// </summary>
        bool concentAEnable;
        bool concentBEnable;
        bool concentCEnable;
        /// <summary>
        /// The test state this menu last acted on; FunctionTestMenu compares it with
        /// PAHub.UPSTestCondition so it reacts once to each change.
        /// </summary>
        SignalRCondition selfCondition;

        public async Task<Menu> Show()
        {
            Menu menu = Menu.UPSContorl;
            while (true)
            {
                // GoBack and GoTop both end the loop and map to PrimaryTopMenu. Any Menu outside
                // the switch, such as PrimaryTopMenu after a failed page load, is returned
                // unchanged through the default case.
                if (menu == Menu.GoBack || menu == Menu.GoTop)
                    break;
                switch (menu)
                {
                    case Menu.UPSContorl:
                        menu = await UPSControlMainMenu();
                        break;
                    case Menu.BuzzerTest:
                        menu = await BuzzerTestMenu();
                        break;
                    case Menu.FuntcionTestExecute:
                        menu = await FunctionTestMenu();
                        break;
                    case Menu.OutletAStatus:
                        menu = await OutletASetMenu();
                        break;
                    case Menu.OutletBStatus:
                        menu = await OutletBSetMenu();
                        break;
                    case Menu.OutletCStatus:
                        menu = await OutletCSetMenu();
                        break;
                    default:
                        return menu;
                }
            }
            return Menu.PrimaryTopMenu;
        }

        async Task<Menu> UPSControlMainMenu()
        {
            string resultStr;
            // GetAsyncForAuth is used without await; a null result sends the menu straight back to
            // PrimaryTopMenu.
            var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/UpsControl");
            if (response is null)
                return Menu.PrimaryTopMenu;
            resultStr = await response.Content.ReadAsStringAsync();
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(resultStr);
            // An h5 whose class contains 'mt-5 text-center' replaces the menu: its text is printed
            // and control goes back to the top level.
            if(doc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]") is HtmlNode noUPSNode)
            {
                Console.WriteLine(noUPSNode.InnerText);
                CommonDefine.EnterAnyKeyToContinue();
                return Menu.PrimaryTopMenu;
            }

            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.UPSControl]]);
            var dicMenu = new Dictionary<string, Menu>();
            // Only buttons present on the page produce entries, so the list may hold nothing but
            // the b and m options.
            if (doc.GetElementbyId("beepBuzzerBtn") != null)
                dicMenu.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Buzzer]], Menu.BuzzerTest);
            if (doc.GetElementbyId("selfDiagnosisBtn") != null)
                dicMenu.Add(CommonDefine.g_localizer[LocalizationDefine[Word.FunctionTest]], Menu.FuntcionTestExecute);
            if(doc.GetElementbyId("enableOutletA-btn") != null)
            {
                // The state is read before the entry is added, so OutletASetMenu can mark the
                // current setting.
                concentAEnable = doc.GetElementbyId("enableOutletA-btn").Attributes["disabled"] != null;
                MenuManager.AddMenuWithReadFailed(ref dicMenu,
                                                  doc.GetElementbyId("enableOutletA-btn"),
                                                  Menu.OutletAStatus,
                                                  WebInputType.Boolean,
                                                  Word.OutletA);
            }
            if (doc.GetElementbyId("enableOutletB-btn") != null)
            {
                concentBEnable = doc.GetElementbyId("enableOutletB-btn").Attributes["disabled"] != null;
                MenuManager.AddMenuWithReadFailed(ref dicMenu,
                                                  doc.GetElementbyId("enableOutletB-btn"),
                                                  Menu.OutletBStatus,
                                                  WebInputType.Boolean,
                                                  Word.OutletB);
            }
            if (doc.GetElementbyId("enableOutletC-btn") != null)
            {
                concentCEnable = doc.GetElementbyId("enableOutletC-btn").Attributes["disabled"] != null;
                MenuManager.AddMenuWithReadFailed(ref dicMenu,
                                                  doc.GetElementbyId("enableOutletC-btn"),
                                                  Menu.OutletCStatus,
                                                  WebInputType.Boolean,
                                                  Word.OutletC);
            }

            var listMenu = MenuManager.ListMenu(dicMenu);
            var optionMenus = new List<OptionMenu<Menu>>
            {
                new OptionMenu<Menu>
                {
                    menu = Menu.GoBack,
                    optionKey = 'b',
                    displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]
                },
                new OptionMenu<Menu>
                {
                    menu = Menu.GoTop,
                    optionKey = 'm',
                    displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]]
                },
            };

            return MenuManager.SelectMenu(in listMenu, in optionMenus);
        }

        async Task<Menu> BuzzerTestMenu()
        {
            Menu goMenu = Menu.UPSContorl;
            // Errors from the post, including any that CommitToServer lets through, are printed
            // without a pause, and the control menu is shown again either way.
            try
            {
                await CommonDefine.CommitToServer(() => { return PostBuzzerData(null, "/UpsControl/ExecBeepBuzzer"); });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return goMenu;
        }

        async Task<Menu> FunctionTestMenu()
        {
            var cts = new CancellationTokenSource();
            PAHub paHub = PAHub.GetInstance();
            // The hub's state and selfCondition are both set to FunctionTestStart before the post,
            // so only a change reported after this point counts as progress in the polling loop.
            paHub.UPSTestCondition = SignalRCondition.FunctionTestStart;
            selfCondition = SignalRCondition.FunctionTestStart;
            // Started before the try so that this task, or its replacement after a login, can be
            // cancelled through cts and awaited at the end.
            var responseTask = Program.client.PostAsync(CommonDefine.UrlOfPA + "/UpsControl/ExecFunctionTest", null, cts.Token);
            try
            {
                // Awaiting the POST waits until it completes; a 401 prompts login and sends
                // the request again. A refused test shows the server's message and goes back.
                var response = await responseTask;
                response.EnsureSuccessStatusCode();
                string body = await response.Content.ReadAsStringAsync();
                // If the body deserializes to null or to a nonzero result, CheckCommonWebResult
                // handles the body and the control menu is shown again.
                if (JsonSerializer.Deserialize<CommonWebResult>(body)?.result != 0)
                {
                    CommonDefine.CheckCommonWebResult(body);
                    return Menu.UPSContorl;
                }
            }
            catch (HttpRequestException ex)
            {
                // After a successful login (RequestLogin returning 1), the post is started again
                // but not awaited here; control falls through to the polling loop with the new
                // task in responseTask. A failed login returns to the control menu.
                if(ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if(await UserManager.RequestLogin() == 1)
                    {
                        try
                        {
                            responseTask = Program.client.PostAsync(CommonDefine.UrlOfPA + "/UpsControl/ExecFunctionTest", null, cts.Token);
                        }
                        catch(HttpRequestException exe)
                        {
                            Console.WriteLine(exe.Message);
                            CommonDefine.EnterAnyKeyToContinue();
                            return Menu.UPSContorl;
                        }
                    }
                    else
                        return Menu.UPSContorl;
                }
                else
                {
                    Console.WriteLine(ex.Message);
                    CommonDefine.EnterAnyKeyToContinue();
                    return Menu.UPSContorl;
                }
            }
            catch (TaskCanceledException ex)
            {
                // A timed-out or cancelled post prints its message and returns after a key press.
                Console.WriteLine(ex.Message);
                CommonDefine.EnterAnyKeyToContinue();
                return Menu.UPSContorl;
            }
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.FunctionTestExecuted]] + Environment.NewLine);
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]]);
            // Polls once per second: the key wait of up to 1000 ms doubles as the delay between
            // checks of the hub state.
            while (true)
            {
                if (SpinWait.SpinUntil(() => { return Console.KeyAvailable; }, 1000))
                {
                    var key = Console.ReadKey(true).Key;
                    if (key == ConsoleKey.Escape)
                    {
                        // Esc removes the prompt line and returns to the control menu.
                        CleanEnterEscToCancel();
                        return Menu.UPSContorl;
                    }
                }
                else
                {
                    // Only a change from selfCondition is acted on. FunctionTesting prints a
                    // progress line once, FunctionTestCancel and FunctionTestFinished end the
                    // wait, and any other state is ignored.
                    if (selfCondition != paHub.UPSTestCondition)
                    {
                        if (paHub.UPSTestCondition == SignalRCondition.FunctionTesting)
                        {
                            selfCondition = SignalRCondition.FunctionTesting;
                            CleanEnterEscToCancel();
                            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UPSTesting]] + Environment.NewLine);
                            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]]);
                        }
                        else if (paHub.UPSTestCondition == SignalRCondition.FunctionTestCancel)
                        {
                            selfCondition = SignalRCondition.FunctionTestCancel;
                            CleanEnterEscToCancel();
                            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UPSTestIsCanceled]] + Environment.NewLine);
                            // Cancelling cts stops responseTask if it is still running, and
                            // awaiting it then swallows the OperationCanceledException
                            // (TaskCanceledException derives from it). A task that has already
                            // finished just completes.
                            cts.Cancel();
                            try { await responseTask; }catch(OperationCanceledException) { }
                            return Menu.UPSContorl;
                        }
                        else if (paHub.UPSTestCondition == SignalRCondition.FunctionTestFinished)
                            break;
                    }
                }
            }
            selfCondition = SignalRCondition.FunctionTestFinished;
            CleanEnterEscToCancel();
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UPSTestFinished]] + Environment.NewLine);
            // As on the cancel path, the request task is cancelled and awaited before returning.
            cts.Cancel();
            try { await responseTask; }
            catch (OperationCanceledException) { }
            return Menu.UPSContorl;
        }

        async Task<Menu> OutletASetMenu()
        {
            // The caption is printed above the On/Off choice; outlets B and C below do the same
            // with their own flag, path and caption.
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.OutletA]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(concentAEnable, 
                                       "/UpsControl/ControlOutletA",
                                       "enable");
            return Menu.UPSContorl;
        }

        async Task<Menu> OutletBSetMenu()
        {
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.OutletB]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(concentBEnable,
                                       "/UpsControl/ControlOutletB",
                                       "enable");
            return Menu.UPSContorl;
        }

        async Task<Menu> OutletCSetMenu()
        {
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.OutletC]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(concentCEnable,
                                       "/UpsControl/ControlOutletC",
                                       "enable");
            return Menu.UPSContorl;
        }

        /// <summary>
        /// Shows On (value 1) and Off (value 0), starring the one that matches enable, plus Esc
        /// (char 27, value 2). Only 0 or 1 lead to a post. Example: with enable true, choosing Off
        /// posts enable=false to /UpsControl/ControlOutletA.
        /// </summary>
        public async Task CommitBooleanSetting(bool enable,
                                               string url,
                                               string name)
        {
            int number;
            string value;
            var dicMenu = new Dictionary<string, int>
            {
                { CommonDefine.g_localizer[LocalizationDefine[Word.On]] + (enable ? " *" : string.Empty), 1 },
                { CommonDefine.g_localizer[LocalizationDefine[Word.Off]] + (!enable ? " *" : string.Empty), 0 },
            };
            var listMenu = MenuManager.ListMenu(dicMenu);
            var optionMenus = new List<OptionMenu<int>>
            {
                new OptionMenu<int>
                {
                    menu = 2,
                    optionKey = (char)27,
                    displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]]
                },
            };

            number = MenuManager.SelectMenu(in listMenu, in optionMenus, false);

            // Esc's value 2, or any other value, falls to default and returns without contacting
            // the server.
            switch (number)
            {
                case 0:
                    value = "false";
                    break;
                case 1:
                    value = "true";
                    break;
                default:
                    return;
            }
            // The form holds one URL-encoded field, name=value.
            var formContent = new FormUrlEncodedContent(
            [
                new KeyValuePair<string, string>(name, value)
            ]);
            // CommitToServer runs the post; its result is not used here.
            await CommonDefine.CommitToServer(() => { return PostUPSControlData(formContent, url); });
        }

        /// <summary>
        /// A non-success HTTP status throws from EnsureSuccessStatusCode. Otherwise
        /// CheckCommonWebResult judges the JSON body, called with false as its second argument,
        /// unlike the buzzer path.
        /// </summary>
        async Task<bool> PostUPSControlData(FormUrlEncodedContent formContent, string path, bool firstWrap=true)
        {
            var postURL = CommonDefine.UrlOfPA + path;
            using var response = await Program.client.PostAsync(postURL, formContent);
            response.EnsureSuccessStatusCode();
            return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync(), false);
        }

        /// <summary>
        /// The JSON result in the body decides; only a refused command has a message to show.
        /// </summary>
        async Task<bool> PostBuzzerData(FormUrlEncodedContent formContent, string path)
        {
            // BuzzerTestMenu passes null content, which PostAsync sends as a request without a
            // body.
            var postURL = CommonDefine.UrlOfPA + path;
            using var response = await Program.client.PostAsync(postURL, formContent);
            response.EnsureSuccessStatusCode();
            string body = await response.Content.ReadAsStringAsync();
            // A body that deserializes to null or to a nonzero result goes to
            // CheckCommonWebResult, and its return value is passed back.
            if (JsonSerializer.Deserialize<CommonWebResult>(body)?.result == 0)
                return true;
            return CommonDefine.CheckCommonWebResult(body);
        }

        /// <summary>
        /// Expects the cursor on the row just below the Esc prompt. It moves up to the prompt row,
        /// overwrites it with WindowWidth spaces, then sets the column back to 0 so the next
        /// message starts from the left edge.
        /// </summary>
        void CleanEnterEscToCancel()
        {
            Console.SetCursorPosition(0, Console.CursorTop-1);
            Console.SetCursorPosition(0, Console.CursorTop);
            Console.Write(new String(' ', Console.WindowWidth));
            Console.SetCursorPosition(0, Console.CursorTop);
        }
    }
}
