/*
 * Console menu helpers and the top-level menu loop. ListMenu prints entries numbered from 1 and
 * returns a map from number to value. SelectMenu then polls the keyboard until the user types a
 * complete valid number and presses Enter, or presses a letter option, and returns the mapped
 * value. ShowMenu runs a state machine over Menu values: it lists the primary or secondary top
 * menu, hands every other state to a submenu object whose Show returns the next state, and on Quit
 * signals PAHub and ends. SelectMenu's polling loop checks the static MainMenuSource token, so
 * cancelling it aborts a waiting prompt with an exception.
 */
using HtmlAgilityPack;
using PAS_console.ShutdownParameter;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static PAS_console.Localization;

namespace PAS_console
{
    /// <summary>
    /// A letter-key choice shown on SelectMenu's options line. Typing optionKey in either case
    /// returns menu at once, and displayString is the text listed for it.
    /// </summary>
    public class OptionMenu<T>
    {
        public T menu { get; set; }
        public string displayString { get; set; }
        public char optionKey { get; set; }
    }

    public class YesNoCheck
    {
        public bool value { get; set; }
        public Word word { get; set; }

        /// <summary>
        /// MemberwiseClone copies both properties into a new instance, so setting value on the copy
        /// leaves this instance unchanged.
        /// </summary>
        public YesNoCheck ShallowCopy()
        {
            return (YesNoCheck)this.MemberwiseClone();
        }
    }
    /// <summary>
    /// メニューを管理するクラス
    /// </summary>
    internal class MenuManager
    {
        /// <summary>
        /// Shared by every SelectMenu call. Once cancelled, a waiting prompt throws
        /// OperationCanceledException within about a second. A cancelled source stays cancelled, so
        /// later SelectMenu calls throw too unless the field is replaced with a new source.
        /// </summary>
        public static CancellationTokenSource MainMenuSource = new CancellationTokenSource();
        /// <summary>
        /// Set by ShowMenu to the top menu while it is listed, then to the state the user picked
        /// from it.
        /// </summary>
        public static Menu NowMenu { get; set; } = Menu.None;

        /// <summary>
        /// 渡されたstringの配列をメニューとして表示する
        /// </summary>
        /// <param name="menus"></param>
        /// <returns>key:番号　Value:メニュー名（string)</returns>
        public static Dictionary<int, T> ListMenu<T>(IDictionary<string, T> menus, IDictionary<string, string> headers = null, IDictionary<string, string> footers = null)
        {
            // Numbering starts at 1 and follows the enumeration order of menus, so three entries
            // give keys 1, 2 and 3 with no gaps.
            int cnt = 0;
            Dictionary<int, T> retMenus = new Dictionary<int, T>();

            foreach (var menu in menus)
            {
                // A header is printed on its own line above the entry whose display text equals
                // its key. Headers whose keys are not in menus are never printed.
                if (headers != null && headers.ContainsKey(menu.Key))
                {
                    Console.Write($" {headers[menu.Key]}{Environment.NewLine}");
                }

                // The number is right-aligned in two columns, so entry 3 prints as " 3 " and entry
                // 12 as "12 ", which keeps labels aligned up to 99 entries.
                Console.Write("{0,2} ", ++cnt);
                Console.WriteLine(menu.Key);
                retMenus.Add(cnt, menu.Value);

                if (footers != null && footers.ContainsKey(menu.Key))
                {
                    // Footer text may span several lines. Each line is indented by one space under
                    // its entry.
                    var strs = footers[menu.Key].Split(Environment.NewLine);
                    foreach (var str in strs)
                    {
                        Console.Write($" {str}{Environment.NewLine}");
                    }
                }
            }
            // This blank line separates the list from the options line. With an empty menus, only
            // this line is printed and an empty map is returned.
            Console.WriteLine();

            return retMenus;
        }

        /// <summary>
        /// 画面の開始タイトルを出力する
        /// </summary>
        /// <param name="title"></param>
        public static void OutputTitle(string title)
        {
            Console.WriteLine($"---{title}---");
        }

        /// <summary>
        /// 文字列（項目名）とそれに該当する値を引数で受け取り、
        /// 表示用に体裁を整形して返す
        /// </summary>
        /// <param name="title"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AddColonSpace(string title, string value, Word? unit = null)
        {
            // Example: title "Port", value "80" and no unit give "Port", the localized colon, the
            // localized space and "80". With a unit, a space and the localized unit word are
            // appended.
            string unitStr = string.Empty;
            if (unit != null)
            {
                unitStr = " " + CommonDefine.g_localizer[LocalizationDefine[(Word)unit]];
            }

            return title + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]
                         + CommonDefine.g_localizer[LocalizationDefine[Word.Space]]
                         + value + unitStr;
        }

        /// <summary>
        /// Builds the title, a localized space, and the value wrapped in the localized left and
        /// right square brackets.
        /// </summary>
        public static string AddSquareBrackets(string title, string value)
        {
#pragma warning disable IDE0045
            return title + CommonDefine.g_localizer[LocalizationDefine[Word.Space]]
                         + CommonDefine.g_localizer[LocalizationDefine[Word.SquareBracketsLeft]]
                         + value + CommonDefine.g_localizer[LocalizationDefine[Word.SquareBracketsRight]];

        }

        /// <summary>
        /// メインメニュー用：渡されたメニューリストを表示し、選択された番号を返す
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="options"></param>
        public static T SelectMenu<T>(in Dictionary<int, T> menus, in List<OptionMenu<T>> options, bool canLogout = true)
        {
            // optionMenus adds the logout hint to the joined option texts. menuAll keeps the texts
            // without that hint so the options line can be redrawn after a logout.
            string optionMenus = string.Empty;
            string menuAll = string.Empty;

            if (options != null)
            {
                // Joins the display strings with ", ". When options is not null it must hold at
                // least one entry, because the last entry is read by index after the loop.
                int i;
                for (i = 0; i < options.Count - 1; i++)
                {
                    menuAll += options[i].displayString + ", ";
                }
                menuAll += options[i].displayString;

                optionMenus = menuAll + ", " + CommonDefine.g_localizer[LocalizationDefine[Word.EnterOToLogout]];
                // The logout hint is shown only when logout is allowed and a user name is set.
                // WriteLine plus the extra NewLine leaves a blank line, so the options line sits
                // exactly two rows above the prompt; the redraw after logout depends on this.
                if (canLogout && !string.IsNullOrEmpty(UserManager.LoginUser))
                {
                    Console.WriteLine(optionMenus + Environment.NewLine);
                }
                else
                {
                    Console.WriteLine(menuAll + Environment.NewLine);
                }
            }
            // The prompt is prefixed with the logged-in user name, or with nothing when that name
            // is null.
            Console.Write((UserManager.LoginUser ?? string.Empty) + CommonDefine.g_localizer[LocalizationDefine[Word.ConsolePrompt]]);

#pragma warning restore IDE0045
            // Holds the digits typed so far. It only ever holds a number that is a key of menus,
            // because each digit is accepted only when the resulting number is a key.
            string strFirstKey = string.Empty;
            while (true)
            {
                // Waits up to one second for a key instead of blocking in ReadKey, so the
                // cancellation check at the bottom of the loop runs at least once a second even
                // with no input.
                if (SpinWait.SpinUntil(() => Console.KeyAvailable, 1000))
                {
                    ConsoleKeyInfo keyInfo = Console.ReadKey(true); // 入力キー情報を取得

                    // Backspace removes the last accepted digit and erases it on screen by
                    // stepping back, writing a space and stepping back again. With no digits
                    // typed, Backspace falls through and the checks below ignore it.
                    if (keyInfo.Key == ConsoleKey.Backspace && strFirstKey.Length > 0)
                    {
                        Console.Write("\b \b");
                        strFirstKey = strFirstKey.Substring(0, strFirstKey.Length - 1);
                        continue;
                    }

                    // アルファベットキーかの判定
                    if (options != null)
                    {
                        foreach (var button in options)
                        {
                            // Options are checked before digits, so a letter option returns at
                            // once even after digits were typed. Case is ignored. Esc's KeyChar
                            // has the same code as (char)ConsoleKey.Escape, and ToLower and
                            // ToUpper leave that code unchanged.
                            if (char.ToLower(button.optionKey) == keyInfo.KeyChar || char.ToUpper(button.optionKey) == keyInfo.KeyChar)
                            {
                                Console.Write(Environment.NewLine + Environment.NewLine);
                                return button.menu;
                            }
                        }

                        // Logout is reachable only when options is not null and canLogout is set.
                        // An option whose key is o would already have returned above.
                        if (canLogout)
                        {
                            if (char.ToLower(keyInfo.KeyChar) == 'o' || char.ToUpper(keyInfo.KeyChar) == 'O')
                            {
                                // With nobody logged in, o falls through to the digit checks,
                                // which ignore it.
                                if (!string.IsNullOrEmpty(UserManager.LoginUser))
                                {
                                    //ログアウト
                                    UserManager.RequestLogout().GetAwaiter().GetResult();

                                    //書き換え
                                    Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop - 2);
                                    // The cursor starts at the last column of the options line two
                                    // rows up. Each backspace-space-backspace clears one cell
                                    // moving left, so WindowWidth repeats clear the whole line
                                    // before it is rewritten without the logout hint.
                                    for (int i = 0; i < Console.WindowWidth; i++)
                                    {
                                        Console.Write("\b \b");
                                    }

                                    Console.Write(menuAll);

                                    //次行
                                    Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
                                    // The cursor returns to the prompt line, which is cleared the
                                    // same way. It is rewritten with the prompt and the digits
                                    // typed so far, without the user name prefix.
                                    for (int i = 0; i < Console.WindowWidth; i++)
                                    {
                                        Console.Write("\b \b");
                                    }
                                    Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.ConsolePrompt]] + strFirstKey);

                                    continue;
                                }
                            }
                        }
                    }

                    //全体の数値1桁目が入力された場合
                    if (strFirstKey == string.Empty)
                    {
                        // The first digit must be 1 to 9 and must itself be a key. In the 12-entry
                        // primary top menu, 1 is accepted and waits for Enter or a second digit,
                        // while 0 is never accepted as the first digit.
                        if (keyInfo.KeyChar > '0' && keyInfo.KeyChar <= '9')
                        {
                            int number = keyInfo.KeyChar - '0'; // 文字を数値に変換
                            if (menus.ContainsKey(number))
                            {
                                strFirstKey += keyInfo.KeyChar;
                                Console.Write(keyInfo.KeyChar);
                            }
                        }
                    }
                    else
                    {
                        // キー入力が Enter の場合は終了
                        if (keyInfo.Key == ConsoleKey.Enter)
                        {
                            Console.WriteLine(Environment.NewLine);
                            // Enter counts only after at least one digit was accepted. strFirstKey
                            // is then always a key, so this lookup finds it.
                            return menus[Convert.ToInt32(strFirstKey)];
                        }
                        else
                        {
                            // A further digit is kept only if the longer number is also a key. In
                            // a 12-entry menu, 1 then 2 gives 12 and is kept, while 1 then 3 gives
                            // 13 and the 3 is ignored.
                            if (keyInfo.KeyChar >= '0' && keyInfo.KeyChar <= '9')
                            {
                                string strTest = strFirstKey + keyInfo.KeyChar;
                                try
                                {
                                    if (menus.ContainsKey(Convert.ToInt32(strTest)))
                                    {
                                        strFirstKey += keyInfo.KeyChar;
                                        Console.Write(keyInfo.KeyChar);
                                    }
                                }
                                catch
                                {
                                    // If Convert.ToInt32 throws, for example on a number too large
                                    // for int, the key is dropped.
                                    continue;
                                }
                            }
                        }
                    }
                }
                // Runs after every poll, whether or not a key arrived.
                // ThrowIfCancellationRequested throws OperationCanceledException out of SelectMenu
                // to its caller.
                if (MainMenuSource.Token.IsCancellationRequested)
                {
                    MainMenuSource.Token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// メイン画面として、メニューを出力する
        /// </summary>
        public static async Task ShowMenu(Menu defaultMenu, Menu mainMenu)
        {
            // The port entry of the primary menu is labelled with the COM word on Windows and the
            // TTY word elsewhere.
            Word comWord = OperatingSystem.IsWindows() ? Word.COM : Word.TTY;

            // menuStatus is the next state to run, and each case sets it from the value its menu
            // returns. mainMenu is handed to the submenus as their goMenu.
            var menuStatus = defaultMenu;
            while (true)
            {

                switch (menuStatus)
                {
                    // Twelve entries, so numbers 10 to 12 need two digits before Enter. The picked
                    // Menu value, or Quit when q is pressed, becomes the next state.
                    case Menu.PrimaryTopMenu:
                        {
                            NowMenu = Menu.PrimaryTopMenu;
                            Dictionary<string, Menu> menus = new Dictionary<string, Menu>();
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.UPSMonitor]], Menu.Monitor);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.ShutdownSet]], Menu.Shutdown);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Log]], Menu.Log);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationShutdown]], Menu.Cooperation);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Schedule]], Menu.Schedule);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[comWord]], Menu.ComPort);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.SettingFile]], Menu.SettingFile);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.UPSSetting]], Menu.UPSSetting);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.UPSControl]], Menu.UPSContorl);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.UserManagement]], Menu.UserManagement);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Others]], Menu.Others);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Help]], Menu.Help);

                            OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.MainMenu]]);
                            var menuPairs = MenuManager.ListMenu<Menu>(menus);

                            var option = new List<OptionMenu<Menu>>()
                            {
                                new OptionMenu<Menu>() {menu = Menu.Quit, optionKey = 'q', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterQToQuit]] }
                            };

                            NowMenu = MenuManager.SelectMenu<Menu>(menuPairs, option);
                            menuStatus = NowMenu;
                            break;
                        }
                    // Seven entries: the same kind of list without monitor, shutdown, port, UPS
                    // setting and UPS control.
                    case Menu.SecondaryTopMenu:
                        {
                            NowMenu = Menu.SecondaryTopMenu;
                            Dictionary<string, Menu> menus = new Dictionary<string, Menu>();
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationShutdown]], Menu.Cooperation);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Log]], Menu.Log);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Schedule]], Menu.Schedule);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.SettingFile]], Menu.SettingFile);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.UserManagement]], Menu.UserManagement);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Others]], Menu.Others);
                            menus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Help]], Menu.Help);

                            OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.MainMenu]]);
                            var menuPairs = MenuManager.ListMenu<Menu>(menus);

                            var option = new List<OptionMenu<Menu>>()
                            {
                                new OptionMenu<Menu>() {menu = Menu.Quit, optionKey = 'q', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterQToQuit]] }
                            };

                            NowMenu = MenuManager.SelectMenu<Menu>(menuPairs, option);
                            menuStatus = NowMenu;

                            break;
                        }
                    case Menu.Monitor:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var monitor = new UPSMonitor();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            // The Menu value returned by each submenu's Show becomes the next
                            // state of this loop.
                            menuStatus = await monitor.Show(mainMenu);
                            break;
                        }
                    case Menu.Shutdown:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var shutDown = new ShutdownMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await shutDown.Show(mainMenu);
                            break;
                        }
                    case Menu.Log:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var logMenu = new LogMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await logMenu.Show(mainMenu);
                            break;
                        }
                    case Menu.Cooperation:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var coopM = new CooperationMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await coopM.Show(mainMenu);
                            // The role can change while the cooperation menu is open, from it or
                            // from elsewhere, so the top menu on leaving follows CurrentRole and
                            // becomes the new target for "go to main" in later submenus.
                            if (menuStatus == Menu.PrimaryTopMenu || menuStatus == Menu.SecondaryTopMenu)
                            {
                                mainMenu = menuStatus = Program.CurrentRole == RoleType.Primary ? Menu.PrimaryTopMenu : Menu.SecondaryTopMenu;
                            }
                            break;
                        }
                    case Menu.Schedule:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var scheduleM = new ScheduleMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await scheduleM.Show(mainMenu);
                            break;
                        }
                    case Menu.ComPort:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var comPortM = new COMMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await comPortM.Show(mainMenu);
                            break;
                        }
                    case Menu.SettingFile:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var settingFileM = new SettingFileMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await settingFileM.Show(mainMenu);
                            break;
                        }
                    case Menu.UPSSetting:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var settingM = new UpsSettingMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await settingM.Show(mainMenu);
                            break;
                        }
                    case Menu.UPSContorl:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var controlM = new UpsControlMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            // Unlike the other submenus, this Show call takes no main-menu target.
                            menuStatus = await controlM.Show();
                            break;
                        }
                    case Menu.UserManagement:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var userManager = new UserManager();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await userManager.Show(mainMenu);
                            break;
                        }
                    case Menu.Others:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var o = new OthersMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await o.Show(mainMenu);
                            break;
                        }
                    case Menu.Help:
                        {
#pragma warning disable CS0618 // 型またはメンバーが旧形式です
                            var o = new HelpMenu();
#pragma warning restore CS0618 // 型またはメンバーが旧形式です
                            menuStatus = await o.Show(mainMenu);
                            break;
                        }
                    case Menu.Quit:
                        // Exit stores the Exit condition and wakes whatever is blocked in
                        // PAHub.WaitMainSignal; this loop then ends.
                        PAHub.GetInstance().Exit();
                        return;
                }
            }
        }

        /// <summary>
        /// Numbers only, with no letter options and no logout. The prompt ends only on a valid
        /// number followed by Enter, or on cancellation.
        /// </summary>
        public static T SelectMenu<T>(in Dictionary<int, T> menus)
        {
            return SelectMenu<T>(menus, null, false);
        }

        /// <summary>
        /// Asks the same question as the three-argument form, with no Esc option to stay.
        /// </summary>
        public static T ConfirmSaveWithBack<T>(T yes, T no)
        {
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.SettingHasNotBeenSaved]]);
            var subMenus = new Dictionary<string, T>();
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.SaveAndGoBack]], yes);
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.GoBackWithoutSave]], no);

            // Save-and-go-back is listed as 1 and returns yes; go-back-without-saving is listed as
            // 2 and returns no.
            return MenuManager.SelectMenu<T>(MenuManager.ListMenu(subMenus));
        }

        public static T ConfirmSaveWithBack<T>(T yes, T no, T cancel)
        {
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.SettingHasNotBeenSaved]]);
            var subMenus = new Dictionary<string, T>();
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.SaveAndGoBack]], yes);
            subMenus.Add(CommonDefine.g_localizer[LocalizationDefine[Word.GoBackWithoutSave]], no);

            var subMenuPairs = MenuManager.ListMenu(subMenus);

            // Esc returns cancel. canLogout is false, so o does nothing here.
            List<OptionMenu<T>> subOption = new List<OptionMenu<T>>()
            {
                new OptionMenu<T>() { menu = cancel, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] }
            };

            return MenuManager.SelectMenu<T>(subMenuPairs, subOption, false);
        }

        /// <summary>
        /// Adds one entry whose label is the localized word1, a colon and the value read from node,
        /// with word2 as an optional unit. menus is only added to; if that label is already
        /// present, Dictionary.Add throws ArgumentException.
        /// </summary>
        public static void AddMenuWithReadFailed(ref Dictionary<string, Menu> menus, in HtmlNode node, Menu menu, WebInputType inputType, in Word word1, in Word? word2 = null)
        {
            string displayText;
            if (node != null)
            {
                switch (inputType)
                {
                    case WebInputType.CheckBox:
                        // A checkbox counts as checked whenever the checked attribute exists,
                        // whatever its value.
                        displayText = node.Attributes["checked"] != null
                                ? CommonDefine.g_localizer[LocalizationDefine[Word.Checked]] : CommonDefine.g_localizer[LocalizationDefine[Word.Unchecked]];
                        break;
                    case WebInputType.Select:
                        // A select shows its inner HTML unchanged.
                        displayText = node.InnerHtml;
                        break;
                    case WebInputType.Button:
                        // A button reads as On when it carries the disabled attribute and as Off
                        // when it does not.
                        displayText = node.Attributes["disabled"] == null ? CommonDefine.g_localizer[LocalizationDefine[Word.Off]] : CommonDefine.g_localizer[LocalizationDefine[Word.On]];
                        break;
                    default:
                        // For plain inputs the "value" attribute is shown; a missing one is shown as empty.
                        displayText = node.Attributes["value"]?.Value ?? string.Empty;
                        break;
                }
            }
            else
            {
                // When node is null, the entry maps to Menu.ReadFailed instead of menu, and its
                // value shows the localized read-failed text.
                menu = Menu.ReadFailed;
                displayText = CommonDefine.g_localizer[LocalizationDefine[Word.ReadFailed]];
            }
            menus.Add(
                AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[word1]], displayText, word2)
                , menu);
        }
    }
}
