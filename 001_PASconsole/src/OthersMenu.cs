/*
 * The Others submenu, run as a loop over the private Status values. These are handled as ints so
 * they can pass through MenuManager.SelectMenu<int> and the int-based Show of the submenus. The
 * port-setting entry is always listed; the popup and command-send entries appear only when the
 * caller's main menu is the primary top menu. The popup setting reads the current checkbox state
 * from a server page, asks for On or Off, and posts the choice through
 * CommonDefine.CommitToServer.
 */
using HtmlAgilityPack;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using static PAS_console.Localization;

namespace PAS_console
{
    internal class OthersMenu
    {
        private enum Status
        {
            MENU,
            SENDCMD,
            CHGPORT,
            POPUP,
            GOBACK,
            GOMAIN,
        }

        /// <summary>
        /// goMenu is the caller's main menu. Both go-back and go-to-main return it unchanged.
        /// </summary>
        public async Task<Menu> Show(Menu goMenu)
        {
            int status = (int)Status.MENU;
            while (true)
            {
                switch (status)
                {
                    case (int)Status.MENU:
                        status = showOthersMenus(goMenu);
                        break;
                    case (int)Status.SENDCMD:
                        CMDSendMenu cmdSendMenu = new CMDSendMenu();
                        // Submenus receive Status.MENU as their goMenu. PortSettingMenu returns
                        // that value, which brings this loop back to the menu list.
                        status = await cmdSendMenu.Show((int)Status.MENU);
                        break;
                    case (int)Status.CHGPORT:
                        PortSettingMenu portSetting = new PortSettingMenu();
                        status = await portSetting.Show((int)Status.MENU);
                        break;
                    case (int)Status.POPUP:
                        status = await variousSettingView((int)Status.MENU);
                        break;
                    case (int)Status.GOBACK:
                    case (int)Status.GOMAIN:
                        return goMenu;
                }
            }
        }

        /// <summary>
        /// どの設定メニューかを問う
        /// </summary>
        private int showOthersMenus(Menu goMenu)
        {
            Dictionary<string, int> menus = new Dictionary<string, int>();
            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.PortSetting]], (int)Status.CHGPORT);

            // With the primary top menu the list numbers port as 1, popup as 2 and command send as
            // 3; otherwise it lists only port, as 1.
            if (goMenu == Menu.PrimaryTopMenu)
            {
                menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.ShowPopup]], (int)Status.POPUP);
                menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.CommandSend]], (int)Status.SENDCMD);
            }

            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.Others]]);
            Dictionary<int, int> numMenus = MenuManager.ListMenu<int>(menus);

            List<OptionMenu<int>> optionMenus = new List<OptionMenu<int>>()
            {
                new OptionMenu<int>() {menu = (int)Status.GOBACK, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                new OptionMenu<int>() {menu = (int)Status.GOMAIN, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] }
            };

            return MenuManager.SelectMenu<int>(numMenus, optionMenus);
        }

        
        //ポップアップ表示の設定(最上位、第二位のみ)
        private async Task<int> variousSettingView(int goMenu)
        {
            var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Others/VarietyPartial");
            // When GetAsyncForAuth gives null, nothing is shown and the list comes back.
            if (response == null) return goMenu;

            string body = await response.Content.ReadAsStringAsync();
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(body);

            // The current state is whether the iconpopup element carries a checked attribute at
            // all.
            bool beforeIconPopup = document.GetElementbyId("iconpopup").Attributes["checked"] != null;

            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.ShowPopup]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            await CommitBooleanSetting(beforeIconPopup, "/Others/ChangeShowPopup", "onOff");

            return goMenu;
        }

        public async Task CommitBooleanSetting(bool enable, string url, string name)
        {
            string strChangeValue;
            int select;

            var subMenus = new Dictionary<string, int>();
            // The current state is marked with " *". The Word values On and Off double as the
            // returned numbers. Esc returns the EnterEscToCancel value, which falls to the default
            // case and returns without posting.
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.On]] + (enable == true ? " *" : string.Empty)
                        , (int)Word.On);
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Off]] + (enable == false ? " *" : string.Empty)
                        , (int)Word.Off);
            
            var subMenuPairs = MenuManager.ListMenu<int>(subMenus);

            List<OptionMenu<int>> subOption = new List<OptionMenu<int>>()
            {
                new OptionMenu<int>() { menu = (int)Word.EnterEscToCancel, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] }
            };

            select = MenuManager.SelectMenu<int>(subMenuPairs, subOption, false);

            switch (select)
            {
                case (int)Word.Off:
                    strChangeValue = "false";//変更後の値
                    break;
                case (int)Word.On:
                    strChangeValue = "true";
                    break;
                default:
                    return;
            }

            //更新する
            await CommonDefine.CommitToServer(() => PostSingleStringData(strChangeValue, url, name));
        }

        private async Task<bool> PostSingleStringData(string value, string path, string inputName)
        {
            var url = CommonDefine.UrlOfPA + path;

            // Posts a single form field, inputName=value, for example onOff=true for the popup
            // setting.
            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string?, string?>(inputName, value)
            });
            using (var response = await Program.client.PostAsync(url, formContent))
            {
                // A non-success HTTP status throws HttpRequestException here. Otherwise the result
                // comes from CheckCommonWebResult on the response body.
                response.EnsureSuccessStatusCode();

                string responseBody = await response.Content.ReadAsStringAsync();

                return CommonDefine.CheckCommonWebResult(responseBody, false);
            }
        }
    }
}
