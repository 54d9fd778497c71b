/*
 * Shows a live UPS status screen in the console until Esc, cancellation or a connection problem
 * ends it. Each pass of Show fetches the header page over HTTP, reads status texts from its HTML
 * by element id, and adds the six meter values from the shared UPSData instance. The nested
 * Monitor draws them: the first pass prints the block, and later passes rewrite the same rows in
 * place. Between passes the loop waits up to 3 seconds for a key. Each return path, and the
 * cancellation throw, sets the console cursor visible again.
 */
using HtmlAgilityPack;
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace PAS_console
{
    internal class UPSMonitor
    {
        public async Task<Menu> Show(Menu goMenu)
        {
            bool isFirst = true;
            var monitor = new Monitor();
            var data = UPSData.GetInstance();
            Console.CursorVisible = false;
            while (true)
            {
                // Cancellation of MainMenuSource is checked before each fetch;
                // ThrowIfCancellationRequested then throws OperationCanceledException to the
                // caller.
                if (MenuManager.MainMenuSource.Token.IsCancellationRequested)
                {
                    Console.CursorVisible = true;
                    MenuManager.MainMenuSource.Token.ThrowIfCancellationRequested();
                    Console.CursorVisible = true;
                    return goMenu;
                }
                try
                {
                    using (HttpResponseMessage response = await Program.client.GetAsync(CommonDefine.UrlOfPA + "/Header/LayoutHeader"))
                    {
                        response.EnsureSuccessStatusCode();
                        var resultStr = await response.Content.ReadAsStringAsync();
                        var doc = new HtmlAgilityPack.HtmlDocument();
                        doc.LoadHtml(resultStr);

                        #region connect error
                        // GetElementbyId returns null when the id is absent, so a non-null
                        // InnerText only means the page contains that element; the text itself is
                        // not used.
                        if (doc.GetElementbyId("UPSDisconnected")?.InnerText != null)
                        {
                            Console.WriteLine(Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.UpsDisconnect]]);
                            CommonDefine.EnterAnyKeyToContinue();
                            Console.CursorVisible = true;
                            return goMenu;
                        }
                        if (doc.GetElementbyId("UPSConnectionTimeout")?.InnerText != null)
                        {
                            Console.WriteLine(Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.ConnectionTimeout]]);
                            CommonDefine.EnterAnyKeyToContinue();
                            Console.CursorVisible = true;
                            return goMenu;
                        }
                        #endregion
                        #region parse html
                        // These four elements are expected; a missing one is shown as an
                        // empty line.
                        string ups_model = doc.GetElementbyId("UPSModel")?.InnerText ?? string.Empty;
                        string ups_work = doc.GetElementbyId("UPSWorkStatus")?.InnerText ?? string.Empty;
                        string battery = doc.GetElementbyId("BatteryStatus")?.InnerText ?? string.Empty;
                        string ups_connect = doc.GetElementbyId("UPSConnectionType")?.InnerText ?? string.Empty;
                        // The four status lines from here on stay null when their element is
                        // absent, and Monitor skips null values, so those lines are not drawn at
                        // all. The HTML entity &nbsp; is turned into a space.
                        string? output_status = doc.GetElementbyId("OutputStatus")?.InnerText.Replace("&nbsp;", " ");
                        // The label is added only when text was found, so an empty element stays
                        // an empty string and is still drawn as an empty line.
                        if (!string.IsNullOrEmpty(output_status))
                            output_status = CommonDefine.g_localizer[LocalizationDefine[Word.OutputStatus]] + output_status;
                        // Replace changes each capital A in the text into the localized OutletA
                        // label; B and C are handled the same way for the next two outlets.
                        string? outlet1_status = doc.GetElementbyId("OutletAStatus")?.InnerText.Replace("&nbsp;", " ").Replace("A", CommonDefine.g_localizer[LocalizationDefine[Word.OutletA]]);
                        string? outlet2_status = doc.GetElementbyId("OutletBStatus")?.InnerText.Replace("&nbsp;", " ").Replace("B", CommonDefine.g_localizer[LocalizationDefine[Word.OutletB]]);
                        string? outlet3_status = doc.GetElementbyId("OutletCStatus")?.InnerText.Replace("&nbsp;", " ").Replace("C", CommonDefine.g_localizer[LocalizationDefine[Word.OutletC]]);
                        // The six values are read under UPSData._lock, under which the hub writes
                        // them as one set.
                        string input_voltage, input_frequence, output_voltage, output_frequence, output_load, battery_value;
                        lock (UPSData._lock)
                        {
                            // Each meter line pairs the localized label with the value and its
                            // unit through MenuManager.AddColonSpace; a stored value of 230
                            // becomes "230 V".
                            input_voltage = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.InputVoltage]], data.inputvoltage + " V");
                            input_frequence = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.InputFrequency]], data.inputfrequency + " Hz");
                            output_voltage = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OutputVoltage]], data.outputvoltage + " V");
                            output_frequence = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OutputFrequency]], data.outputfrequency + " Hz");
                            output_load = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OutputLoad]], data.outputload + " %");
                            battery_value = MenuManager.AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.BatteryLevel]], data.batteryvalue + " %");
                        }
                        #endregion
                        // showMonitor must run first because it records the rows that
                        // updateMonitor later rewrites.
                        if (isFirst)
                        {
                            monitor.showMonitor(ups_model,
                                                ups_work,
                                                battery,
                                                ups_connect,
                                                output_status,
                                                outlet1_status,
                                                outlet2_status,
                                                outlet3_status,
                                                input_voltage,
                                                input_frequence,
                                                output_voltage,
                                                output_frequence,
                                                output_load,
                                                battery_value);
                            isFirst = false;
                        }
                        else
                        {
                            monitor.updateMonitor(ups_model,
                                                  ups_work,
                                                  battery,
                                                  ups_connect,
                                                  output_status,
                                                  outlet1_status,
                                                  outlet2_status,
                                                  outlet3_status,
                                                  input_voltage,
                                                  input_frequence,
                                                  output_voltage,
                                                  output_frequence,
                                                  output_load,
                                                  battery_value);
                        }
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    // If nothing has been drawn yet, the exception message is shown. After the
                    // first draw, the cursor is moved two rows down past the blank row and the Esc
                    // prompt, and a timeout message is shown instead.
                    if (isFirst)
                    {
                        Console.WriteLine(ex.Message);
                        CommonDefine.EnterAnyKeyToContinue();
                        Console.CursorVisible = true;
                        return goMenu;
                    }
                    Console.SetCursorPosition(0, Console.CursorTop + 2);
                    Console.WriteLine(Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.ConnectionTimeout]]);
                    CommonDefine.EnterAnyKeyToContinue();
                    Console.CursorVisible = true;
                    return goMenu;
                }

                // SpinUntil polls for a key for up to 3000 ms, which sets the refresh interval. A
                // key press ends the wait at once: Esc leaves the loop, and any other key only
                // brings the next fetch forward.
                if (SpinWait.SpinUntil(() => { return Console.KeyAvailable; }, 3000))
                {
                    var key = Console.ReadKey(true).Key;
                    if (key == ConsoleKey.Escape)
                        break;
                }
            }
            // The cursor sits on the blank row below the data, so moving two rows down puts the
            // following output under the Esc prompt.
            Console.SetCursorPosition(0, Console.CursorTop + 2);
            Console.WriteLine();
            Console.CursorVisible = true;
            return goMenu;
        }

        private class ConsolePosition
        {
            public string value;
            public int lineNumber;
        }


        /// <summary>
        /// Its row bookkeeping lives in static fields, so all Monitor instances share the same
        /// counts.
        /// </summary>
        private class Monitor
        {
            /// <summary>
            /// bottom is the blank row just below the drawn data and number is the count of
            /// non-null lines drawn; updateMonitor starts at bottom minus number.
            /// </summary>
            static int bottom;
            static int number;

            /// <summary>
            /// Null values are skipped and not counted. Example: data on rows 5 to 16 (12 lines)
            /// leaves the cursor on row 17. The prompt write then leaves 17 blank, puts the prompt
            /// on 18 and the cursor on 19, so bottom = 19 - 2 = 17 and the cursor is put back
            /// there.
            /// </summary>
            public void showMonitor(params string[] datas)
            {
                number = 0;
                
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.UPSMonitor]]);

                foreach (var data in datas)
                {
                    if (data is not null)
                    {
                        number++;
                        Console.WriteLine(data);
                    }
                }
                Console.WriteLine(Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]]);
                bottom = Console.CursorTop - 2;
                Console.SetCursorPosition(0, bottom);
            }

            /// <summary>
            /// Expects the same non-null values, in the same count and order, as the preceding
            /// showMonitor call. With the example numbers it starts on row 17 - 12 = 5 and ends
            /// back on row 17.
            /// </summary>
            public void updateMonitor(params string[] datas)
            {
                Console.SetCursorPosition(Console.WindowWidth-1, bottom-number);
                foreach (var data in datas)
                {
                    if (data is not null)
                    {
                        
                        // From the last column, each "\b \b" steps back, prints a space and steps
                        // back again, so WindowWidth repeats clear the row from right to left
                        // before WriteLine writes the new text and moves to the next row.
                        Console.SetCursorPosition(Console.WindowWidth-1, Console.CursorTop);
                        for (int i = 0; i < Console.WindowWidth; i++)
                        {
                            Console.Write("\b \b");
                        }
                        Console.WriteLine(data);
                    }
                }
            }
        }
    }
}
