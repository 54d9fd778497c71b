/*
 * Sends a free-text command to the server from the console. Show first fetches the command page
 * with the authenticated GET helper. It returns early when that fetch yields null, or when the
 * page carries the centered h5 notice in place of a form. Otherwise it loops: it reads a command
 * of up to 15 characters, wraps it as form field cmd and hands PostSendCMD to
 * CommonDefine.CommitToServer, until an empty entry switches the state to GoBack and returns the
 * caller's menu value.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using static PAS_console.Localization;

namespace PAS_console
{
    public class CMDSendMenu
    {
        public async Task<int> Show(int goMenu)
        {
            HttpResponseMessage res = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Others/SendCMDPartial");
            if (res == null)
            {
                return goMenu;
            }
            string content = await res.Content.ReadAsStringAsync();

            // HTMLParser 인스턴스 생성 및 파싱
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);
            // The XPath contains() tests the class attribute as one string, so it matches only
            // when 'mt-5 text-center' appears with that order and spacing.
            HtmlNode unmanagedDiv = doc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]");
            if (unmanagedDiv != null)
            {
                Console.WriteLine(unmanagedDiv.InnerText);
                CommonDefine.EnterAnyKeyToContinue();

                return goMenu;
            }

            string postPath = "/Others/SendCommand";

            Menu menu = Menu.SendUPSCommand;

            while (true)
            {
                switch (menu)
                {
                    case Menu.SendUPSCommand:
                        {
                            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CommandSend]]);

                            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.CommandSend]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                            string cmd = CommonDefine.CommonInput(false, 15, null, true);
                            if (string.IsNullOrEmpty(cmd))
                            {
                                menu = Menu.GoBack;
                                break;
                            }

                            FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                            {
                            new KeyValuePair<string, string>("cmd", cmd)
                        });

                            await CommonDefine.CommitToServer(() => { return PostSendCMD(formContent, postPath); });

                            // Staying in SendUPSCommand makes the next pass redraw the title and
                            // prompt for another command.
                            menu = Menu.SendUPSCommand;
                            break;
                        }
                    case Menu.GoBack:
                        {
                            return goMenu;
                        }
                }
            }
        }

        private async Task<bool> PostSendCMD(FormUrlEncodedContent formContent, string path)
        {
            string url = CommonDefine.UrlOfPA + path;
            using HttpResponseMessage response = await Program.client.PostAsync(url, formContent);
            // A non-success status throws HttpRequestException here, so CheckCommonWebResult only
            // ever sees bodies of successful responses.
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();
            return CommonDefine.CheckCommonWebResult(content, false, 0, 0);
        }
    }
}
