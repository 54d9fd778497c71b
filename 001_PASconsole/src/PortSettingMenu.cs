/*
 * Changes the server's HTTP port. It reads the current port from a page, asks for a number from 1
 * to 65535, and posts the entry. On success it reloads the endpoint URL from appsettings.json into
 * CommonDefine.UrlOfPA and rebuilds the PAHub connection on that URL. It returns the goMenu it was
 * given.
 */
using HtmlAgilityPack;
using System.Text.Json;
using static PAS_console.Localization;

namespace PAS_console
{
    /// <summary>
    /// メニュー > 他の設定 > ポート設定
    /// </summary>
    internal class PortSettingMenu
    {
        public async Task<int> Show(int goMenu)
        {
            var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Others/ChangePortPartial");
            if (response == null) return goMenu;

            string body = await response.Content.ReadAsStringAsync();
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(body);

            string postPath = "/Others/ChangePort";
            // The current port is the value attribute of the httpport input. It is passed to
            // EnterNumberWithText together with the 1 to 65535 range.
            string port = document.GetElementbyId("httpport").Attributes["value"].Value;

            Menu status = Menu.HttpPortSetting;
            while (true)
            {
                switch (status)
                {
                    case Menu.HttpPortSetting:
                        MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.PortSetting]]);
                        string enterText = CommonDefine.EnterNumberWithText(1, 65535, Word.Port, port);
                        // An empty entry goes back without posting anything.
                        if (string.IsNullOrEmpty(enterText))
                        {
                            status = Menu.GoBack;
                            break;
                        }

                        var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string?, string?>("port", enterText)
                        });

                        // Only a CommitToServer result of 1 leads to reloading the URL. Any other
                        // result goes back without changing it.
                        if (await CommonDefine.CommitToServer(() => PostPortSetting(formContent, postPath)) == 1)
                        {
                            // appsettings.json is read from the working directory. If it
                            // deserializes to null, the URL and the hub stay as they were.
                            string jsonString = File.ReadAllText("appsettings.json");
                            AppSettingsString? appsettingsString = JsonSerializer.Deserialize<AppSettingsString>(jsonString);
                            if (appsettingsString != null)
                            {
                                //ポート番号を変更
                                CommonDefine.UrlOfPA = appsettingsString.Kestrel.Endpoints.Http.Url;
                                // The hub is built again on the new URL, so live values and
                                // notices keep coming.
                                PAHub.GetInstance().Build();
                            }
                        }
                        status = Menu.GoBack;
                        break;
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                    case Menu.GoBack:
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                        return goMenu;
                }
            }
        }
        
        private async Task<bool> PostPortSetting(FormUrlEncodedContent formContent, string path)
        {
            var url = CommonDefine.UrlOfPA + path;
            // The post goes to the URL in effect before the change.
            using (var response = await Program.client.PostAsync(url, formContent))
            {
                response.EnsureSuccessStatusCode();

                string responseBody = await response.Content.ReadAsStringAsync();

                return CommonDefine.CheckCommonWebResult(responseBody, true, 5000);
            }
        }
    }
}
