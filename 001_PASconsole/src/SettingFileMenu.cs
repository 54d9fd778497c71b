/*
 * Runs the console submenu that saves the server's settings file to a local path or sends a local
 * file back to the server. Show loops over Menu values. The main screen returns the user's choice,
 * the export or import routine runs and then leads back to the main screen, and GoBack or GoTop
 * ends the loop. Export hands the download to CommonDefine.CopyDownloadResult through
 * CommitToServer. Import posts the file as multipart form data through ImportIFormFileData. Export
 * asks again until the download succeeds, import asks again after a folder path or a failed file
 * open, and both end on an empty path.
 */
using HtmlAgilityPack;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.Metrics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PAS_console
{
    public class SettingFileMenu
    {
        /// <summary>
        /// Returns the goMenu it was given whether the user leaves with b (GoBack) or m (GoTop);
        /// the chosen value only ends the loop and is not passed to the caller.
        /// </summary>
        public async Task<Menu> Show(Menu goMenu)
        {
            Menu menu = Menu.SettingFileMain;
            while (true)
            {
                if (menu == Menu.GoBack || menu == Menu.GoTop)
                    break;
                // Export and import always set menu back to SettingFileMain, so the main screen is
                // shown again after either one.
                switch (menu)
                {
                    case Menu.SettingFileMain:
                        menu = ShowSettingFileMain();
                        break;
                    case Menu.ExportSettingFile:
                        await ExportSettingFileFunc();
                        menu = Menu.SettingFileMain;
                        break;
                    case Menu.ImportSettingFile:
                        await ImportSettingFileFunc();
                        menu = Menu.SettingFileMain;
                        break;
                }
            }
            return goMenu;
        }

        private Menu ShowSettingFileMain()
        {
            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.SettingFile]]);
            // Entries map localized labels to Menu values; the b and m options below are offered
            // beside them, and SelectMenu returns the Menu of whichever is chosen.
            var listMenu = MenuManager.ListMenu<Menu>(
                new Dictionary<string, Menu> {
                    { CommonDefine.g_localizer[LocalizationDefine[Word.ExportSettingFile]], Menu.ExportSettingFile },
                    { CommonDefine.g_localizer[LocalizationDefine[Word.ImportSettingFile]], Menu.ImportSettingFile }
                });
            List<OptionMenu<Menu>> optionMenus = new List<OptionMenu<Menu>>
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
                }
            };
            return MenuManager.SelectMenu(in listMenu, in optionMenus);
        }

        /// <summary>
        /// Repeats the path prompt until the download is saved or the user enters an empty
        /// path; the last path is passed back as the default for the next prompt.
        /// </summary>
        private async Task ExportSettingFileFunc()
        {
            string? path = null;
            while (true)
            {
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.ExportSettingFile]]);
                Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.SavePath]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                string? tmp = CommonDefine.CommonInputWithPath(path);
                if (string.IsNullOrEmpty(tmp))
                    break;
                path = tmp;
                // CommitToServer runs the download. Only a result of 1 counts as done; any other
                // result loops back to the prompt with the entered path as its default.
                if (await CommonDefine.CommitToServer(() => { return CommonDefine.CopyDownloadResult(
                                                              CommonDefine.UrlOfPA + "/SettingFile/ExportSettingFile",
                                                              path,
                                                              "Config.config"); }) == 1)
                {
                    WriteExportFinished();
                    break;
                }
            }
        }
        private async Task ImportSettingFileFunc()
        {
            string? path = null;
            while (true)
            {
                MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.ImportSettingFile]]);
                Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.ImportPath]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                // After a rejected folder or a failed open, the previous path is offered as the
                // default again.
                string? tmp = CommonDefine.CommonInputWithPath(path, true);
                if (string.IsNullOrEmpty(tmp))
                    break;
                path = tmp;
                // A folder path is refused before any file is opened, and the loop asks again.
                if (Directory.Exists(path))
                {
                    Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.FolderMustNotBeImported]]);
                    CommonDefine.EnterAnyKeyToContinue();
                    continue;
                }
                // Declared inside the loop body, so each attempt gets a new form that is disposed
                // at the end of that pass.
                using var form = new MultipartFormDataContent();
                try
                {
                    using (var fs = File.OpenRead(path))
                    using (var streamContent = new StreamContent(fs))
                    {
                        // 파일 데이터를 폼 데이터에 추가합니다.
                        // "file"은 클라이언트에서 이 데이터를 식별하는 데 사용됩니다.
                        // 실제 파일 이름은 사용자가 입력한 path에서 추출됩니다.
                        form.Add(streamContent, "file", Path.GetFileName(path));
                        // The request is sent inside the using block because the stream content
                        // reads from fs, which is closed when the block ends. The loop ends after
                        // this call whatever CommitToServer returns, so an import the server
                        // refuses is not asked for again here.
                        await CommonDefine.CommitToServer(() => { return ImportIFormFileData(CommonDefine.UrlOfPA + "/SettingFile/ImportSettingFile", form); });
                        break;
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    // Missing folders and missing files get localized messages, and any other
                    // error shows its own message. OperationCanceledException is excluded by the
                    // filter and leaves the method.
                    if (ex is DirectoryNotFoundException)
                        Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PathDoesNotExist]]);
                    else if(ex is FileNotFoundException)
                        Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.FileDoesNotExist]]);
                    else
                        Console.WriteLine(ex.Message + Environment.NewLine);

                    CommonDefine.EnterAnyKeyToContinue();
                }
            }
        }

        /// <summary>
        /// In English the words Export and Completed are joined by the Space word; other languages
        /// join them with nothing between.
        /// </summary>
        void WriteExportFinished()
        {
            if (CommonDefine.g_localizer[LocalizationDefine[Word.Language]] == "English")
                Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Export]] + CommonDefine.g_localizer[LocalizationDefine[Word.Space]] + CommonDefine.g_localizer[LocalizationDefine[Word.Completed]]);
            else
                Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Export]] + CommonDefine.g_localizer[LocalizationDefine[Word.Completed]]);
            CommonDefine.EnterAnyKeyToContinue();
        }

        /// <summary>
        /// Posts the form and reads a CommonWebResult from the JSON body; a non-success HTTP status
        /// throws from EnsureSuccessStatusCode before any parsing.
        /// </summary>
        static async Task<bool> ImportIFormFileData(string postURL, MultipartFormDataContent form)
        {
            using HttpResponseMessage response = await Program.client.PostAsync(postURL, form);
            response.EnsureSuccessStatusCode();
            CommonDefine.CommonWebResult commonWebResult = JsonSerializer.Deserialize<CommonDefine.CommonWebResult>(await response.Content.ReadAsStringAsync())!;
            // Result 0 is acceptance. The method then waits up to 30000 ms (30 s) for
            // MainMenuSource to be cancelled. If that happens within the wait, SpinUntil returns
            // true and OperationCanceledException is thrown; otherwise the method returns true
            // after the full wait.
            if (commonWebResult.result == 0)
            {
                if (SpinWait.SpinUntil(() => {
                        return MenuManager.MainMenuSource.Token.IsCancellationRequested;
                    }, 30000))
                    MenuManager.MainMenuSource.Token.ThrowIfCancellationRequested();
                return true;
            }
            // Markup is stripped for console display: <b> and </b> are removed and <br> becomes a
            // comma, so "a<br><b>b</b>" prints as "a,b".
            if (!string.IsNullOrEmpty(commonWebResult.message))
                Console.WriteLine(commonWebResult.message.Replace("<b>", "").Replace("</b>", "").Replace("<br>", ","));
            return false;
        }
    }
}
