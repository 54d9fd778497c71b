/*
 * Lets the user connect and disconnect a COM or serial port through the server from the console.
 * Show loops, and each pass refetches the connection page, parses it with HtmlAgilityPack and
 * draws one of two screens. On Windows the options of the ConnectionType select are listed and
 * navigated with the arrow keys through SwitchCOM; elsewhere the port comes from an input's value
 * or is typed in. Connect and disconnect requests go through CommonDefine.CommitToServer wrapping
 * ConnectCOM and DisconnectCOM, which post forms, and ConnectCOM hands the JSON reply to
 * confirmConnectResult, which may ask the user to confirm. After any connect or disconnect the
 * loop refetches the page, so the screen always reflects the server's answer.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using static PAS_console.Localization;

namespace PAS_console
{
    internal class COMMenu
    {
        /// <summary>
        /// Moves the highlight one entry up or down in the port list already drawn on screen, and
        /// does nothing at the ends (up at index 0, down at count - 1). The cursor must already sit
        /// at the end of the highlighted entry's row: writing "\b \b" WindowWidth times from the
        /// last column blanks that row, the entry is rewritten plain, index moves, and the cursor
        /// jumps to the new row to blank it and redraw that entry in black on gray.
        /// </summary>
        private void SwitchCOM(in string[] COMs, in int bottom, in int count, ref int index, bool up)
        {
            if ((up && index > 0) || (!up && index < count - 1))
            {
                for (int i = 0; i < Console.WindowWidth; i++)
                {
                    Console.Write("\b \b");
                }

                Console.Write(COMs[index]);

                if (up)
                {
                    index--;
                }
                else
                {
                    index++;
                }

                // The row of entry index counts back from bottom, which is the last entry's row:
                // with count 3 and bottom 12, index 0 lands on row 10 and index 2 on row 12.
                Console.SetCursorPosition(Console.WindowWidth - 1, bottom - (count - index - 1));
                for (int i = 0; i < Console.WindowWidth; i++)
                {
                    Console.Write("\b \b");
                }

                // The current colors are saved and restored so only this entry is drawn
                // highlighted.
                ConsoleColor color = Console.BackgroundColor;
                ConsoleColor tcolor = Console.ForegroundColor;

                Console.BackgroundColor = ConsoleColor.Gray;
                Console.ForegroundColor = ConsoleColor.Black;

                Console.Write(COMs[index]);

                Console.BackgroundColor = color;
                Console.ForegroundColor = tcolor;
            }
        }

        public async Task<Menu> Show(Menu goMenu)
        {
            // Only the title word differs by platform here; the screens themselves differ further
            // down.
            Word comWord;
            if (OperatingSystem.IsWindows())
            {
                comWord = Word.COMSetting;
            }
            else
            {
                comWord = Word.SerialSetting;
            }

            while (true)
            {
                // The page is refetched on every pass, so after a connect or disconnect the list,
                // selection and button state come from the server again. A null response ends the
                // menu.
                HttpResponseMessage res = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/COMConnection/COMSetting");
                if (res == null)
                {
                    break;
                }

                string content = await res.Content.ReadAsStringAsync();
                // HTMLParser 인스턴스 생성 및 파싱
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(content);
                {
                    MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[comWord]]);

                    if (OperatingSystem.IsWindows())
                    {
                        // A missing option list means the page shows a notice in place of the
                        // form; its h5 text is printed and the menu returns.
                        HtmlAgilityPack.HtmlNodeCollection coms = doc.DocumentNode.SelectNodes("//select[@id='ConnectionType']/option");
                        if (coms == null)
                        {
                            Console.WriteLine(doc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]").InnerText);
                            CommonDefine.EnterAnyKeyToContinue();
                            break;
                        }

                        Console.CursorVisible = false;

                        // COMs mirrors the option texts in page order, and index tracks the
                        // highlighted entry for SwitchCOM and for the connect and disconnect
                        // posts.
                        string[] COMs = new string[coms.Count];
                        int index = 0;
                        int bottom = 0;
                        int count = 0;
                        // With no option marked selected, the first entry starts highlighted in
                        // gray and index stays 0; otherwise the selected option starts in green
                        // and index points at it.
                        if (doc.DocumentNode.SelectSingleNode("//select[@id='ConnectionType']/option[@selected='']") == null)
                        {
                            foreach (HtmlAgilityPack.HtmlNode com in coms)
                            {
                                COMs[count] = com.InnerText;
                                if (count == 0)
                                {
                                    ConsoleColor color = Console.BackgroundColor;
                                    ConsoleColor tcolor = Console.ForegroundColor;

                                    Console.BackgroundColor = ConsoleColor.Gray;
                                    Console.ForegroundColor = ConsoleColor.Black;

                                    Console.Write(com.InnerText);

                                    Console.BackgroundColor = color;
                                    Console.ForegroundColor = tcolor;
                                }
                                else
                                {
                                    Console.Write(com.InnerText);
                                }

                                Console.WriteLine();
                                count++;
                            }
                        }
                        else
                        {
                            foreach (HtmlAgilityPack.HtmlNode com in coms)
                            {
                                COMs[count] = com.InnerText;
                                if (com.Attributes["selected"] != null)
                                {
                                    index = count;

                                    ConsoleColor color = Console.BackgroundColor;
                                    ConsoleColor tcolor = Console.ForegroundColor;

                                    Console.BackgroundColor = ConsoleColor.Green;
                                    Console.ForegroundColor = ConsoleColor.Black;

                                    Console.Write(com.InnerText);

                                    Console.BackgroundColor = color;
                                    Console.ForegroundColor = tcolor;
                                }
                                else
                                {
                                    Console.Write(com.InnerText);
                                }

                                Console.WriteLine();
                                count++;
                            }
                        }

                        Console.WriteLine();

                        // Each entry was followed by WriteLine and one blank line was added after
                        // the list, so CursorTop - 2 is the row of the last entry; SwitchCOM and
                        // the cursor placement below count from it.
                        bottom = Console.CursorTop - 2;

                        // A disabled connect button is read as an open connection; that locks the
                        // arrow keys and C, leaving D and B as the active keys.
                        bool connected = doc.GetElementbyId("connectBtn").Attributes["disabled"] != null;
                        Console.Write((connected ? CommonDefine.g_localizer[LocalizationDefine[Word.EnterDToDisconnect]] : CommonDefine.g_localizer[LocalizationDefine[Word.EnterCToConnect]]) + ", " + (connected ? string.Empty : CommonDefine.g_localizer[LocalizationDefine[Word.SquareBracketsLeft]] + "↑↓" + CommonDefine.g_localizer[LocalizationDefine[Word.SquareBracketsRight]] + CommonDefine.g_localizer[LocalizationDefine[Word.EnterUpDownToMove]] + ", ") + CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]);
                        // Parks the cursor at the end of the highlighted entry's row, the position
                        // SwitchCOM expects before its first erase.
                        Console.SetCursorPosition(Console.WindowWidth - 1, bottom - (count - index - 1));

                        bool refresh = false;
                        while (true)
                        {
                            // Keys are read without echo; any key not handled below is ignored and
                            // the loop waits again.
                            ConsoleKeyInfo key = Console.ReadKey(true);
                            if (key.Key == ConsoleKey.UpArrow)
                            {
                                if (!connected)
                                {
                                    SwitchCOM(in COMs, in bottom, in count, ref index, true);
                                }
                            }
                            else if (key.Key == ConsoleKey.DownArrow)
                            {
                                if (!connected)
                                {
                                    SwitchCOM(in COMs, in bottom, in count, ref index, false);
                                }
                            }
                            else if (key.Key == ConsoleKey.C)
                            {
                                if (!connected)
                                {
                                    Console.CursorVisible = true;
                                    // Output from the request goes two rows below the last entry,
                                    // under the key help line, so it does not overwrite the list.
                                    Console.SetCursorPosition(0, bottom + 2);
                                    Console.WriteLine(Environment.NewLine);

                                    // The first post is sent with confirm true, and the same port
                                    // is posted again with confirm false only when CommitToServer
                                    // reports 1. ConnectCOM yields true only when the server
                                    // answered -3 and the user chose Yes.
                                    int connectResult = await CommonDefine.CommitToServer(() => { return ConnectCOM(COMs[index], true); });
                                    if (connectResult == 1)
                                    {
                                        await CommonDefine.CommitToServer(() => { return ConnectCOM(COMs[index], false); });
                                    }

                                    refresh = true;
                                    break;
                                }
                            }
                            else if (key.Key == ConsoleKey.D)
                            {
                                if (connected)
                                {
                                    Console.CursorVisible = true;
                                    Console.SetCursorPosition(0, bottom + 2);
                                    Console.WriteLine(Environment.NewLine);

                                    await CommonDefine.CommitToServer(() => { return DisconnectCOM(COMs[index]); });

                                    refresh = true;
                                    break;
                                }
                            }
                            else if (key.Key == ConsoleKey.B)
                            {
                                break;
                            }
                        }

                        // After a connect or disconnect attempt the outer loop runs again to
                        // refetch and redraw; B instead falls through to restore the cursor and
                        // return.
                        if (refresh)
                        {
                            Console.CursorVisible = true;
                            continue;
                        }

                        Console.CursorVisible = true;
                        Console.SetCursorPosition(0, bottom + 2);
                        Console.WriteLine(Environment.NewLine);

                        return goMenu;

                    }
                    else
                    {
                        // Outside Windows the current port is read from the value of a
                        // ConnectionType input; an empty or absent value leads to the port prompt.
                        string comString = doc.DocumentNode.SelectSingleNode("//input[@id='ConnectionType']")?.Attributes["value"]?.Value;

                        bool working = true;
                        if (string.IsNullOrEmpty(comString))
                        {
                            // comport 입력 출력
                            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SerialPort]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                            // An empty entry leaves the menu at once, because this break exits the
                            // outer loop.
                            string? com = CommonDefine.CommonInput(false, CommonDefine.maxLength256, null, true);
                            if (string.IsNullOrEmpty(com))
                            {
                                working = false;
                                break;
                            }

                            // 엔터                        
                            Console.WriteLine(Environment.NewLine);

                            // This is the same two-step connect as the list screen; afterwards
                            // working stays true, so the loop refetches the page and draws the
                            // next screen.
                            int connectResult = await CommonDefine.CommitToServer(() => { return ConnectCOM(com, true); });
                            if (connectResult == 1)
                            {
                                await CommonDefine.CommitToServer(() => { return ConnectCOM(com, false); });
                            }
                        }
                        else
                        {
                            Console.CursorVisible = false;

                            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SerialPort]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + comString);
                            Console.WriteLine(Environment.NewLine);

                            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.EnterDToDisconnect]] + "," + CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]);
                            bool disconnected = false;
                            while (true)
                            {
                                var key = Console.ReadKey(true);
                                if (key.Key == ConsoleKey.D)
                                {
                                    Console.CursorVisible = true;
                                    Console.WriteLine(Environment.NewLine);
                                    // After disconnecting, the outer loop runs again and redraws
                                    // from a fresh page.
                                    await CommonDefine.CommitToServer(() => { return DisconnectCOM(comString); });
                                    disconnected = true;
                                    break;
                                }
                                else if (key.Key == ConsoleKey.B)
                                {
                                    break;
                                }
                            }

                            if (!disconnected)
                            {
                                Console.CursorVisible = true;
                                Console.WriteLine(Environment.NewLine);

                                working = false;
                                break;
                            }
                        }

                        if (!working)
                        {
                            break;
                        }
                    }
                }
            }

            return goMenu;
        }

        /// <summary>
        /// Turns a connect reply into a yes or no for CommitToServer. Result -3 shows a
        /// platform-specific question with Yes and Cancel, and returns true only when SelectMenu
        /// returns true. Any other result prints the server's message with &lt;b&gt; tags removed
        /// and &lt;br&gt; turned into commas, then waits for a key. A null result and a
        /// JsonException both print an error and return false.
        /// </summary>
        private bool confirmConnectResult(string response)
        {
            try
            {
                CommonDefine.CommonWebResult? result = System.Text.Json.JsonSerializer.Deserialize<CommonDefine.CommonWebResult>(response); // JSON 파싱
                if (result != null)
                {
                    if (result.result == -3)
                    {
                        if (OperatingSystem.IsWindows())
                        {
                            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.WouldYouDisconnectUSBOfUPS]]);
                        }
                        else
                        {
                            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.WouldYouDisconnectUSBOfUPSSerial]]);
                        }

                        // Yes carries true and Cancel false as the option values.
                        var menuInfo = new Dictionary<string, bool>() {
                            { CommonDefine.g_localizer[LocalizationDefine[Word.Yes]], true },
                            { CommonDefine.g_localizer[LocalizationDefine[Word.Cancel]], false },
                        };

                        Dictionary<int, bool> options = MenuManager.ListMenu(menuInfo, null, null);

                        List<OptionMenu<bool>>? optionMenus = null;
                        if (MenuManager.SelectMenu(in options, in optionMenus, false))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        Console.WriteLine(result.message.Replace("<b>", "").Replace("</b>", "").Replace("<br>", ","));
                        CommonDefine.EnterAnyKeyToContinue();
                    }
                }
                else
                {
                    Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UnexpectedError]]);
                    CommonDefine.EnterAnyKeyToContinue();
                }
            }
            catch (System.Text.Json.JsonException ex)
            {
                Console.WriteLine(ex.Message);
                CommonDefine.EnterAnyKeyToContinue();
            }

            return false;
        }

        /// <summary>
        /// Posts the port name and the confirm flag as form fields com and confirm, with the flag
        /// sent as the literal text true or false. Non-success statuses throw before the body is
        /// parsed.
        /// </summary>
        private async Task<bool> ConnectCOM(string com, bool confirm)
        {
            string url = CommonDefine.UrlOfPA + "/COMConnection/TryConnect";
            FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("com", com),
                new KeyValuePair<string, string>("confirm", confirm ? "true" : "false")
            });

            using HttpResponseMessage response = await Program.client.PostAsync(url, formContent);
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();
            return confirmConnectResult(content);
        }

        /// <summary>
        /// Posts only the port name, and the reply is judged by the shared CheckCommonWebResult in
        /// place of the confirm dialog.
        /// </summary>
        private async Task<bool> DisconnectCOM(string com)
        {
            string url = CommonDefine.UrlOfPA + "/COMConnection/TryDisconnect";
            FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("com", com)
            });

            using HttpResponseMessage response = await Program.client.PostAsync(url, formContent);
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();
            return CommonDefine.CheckCommonWebResult(content, false, 0, 0);
        }
    }
}
