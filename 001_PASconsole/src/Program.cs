/*
 * Starts the console client as a hosted service and drives its session loop. Main sets up
 * localization, a memory cache and the hosted service, with logging providers cleared. Run reads
 * the server address from appsettings.json, then repeatedly fetches the server root through the
 * shared cookie-keeping client and lets the page it is redirected to pick the next step:
 * first-time setup, login, or the primary or secondary top menu. The menu runs on its own task
 * while this thread waits on hub signals; an exit signal ends the process, a role change cancels
 * the menu and restarts from authentication, and a UPS disconnect sends UPS-related menus back to
 * the primary top menu.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PAS_console;

public static class Program
{
    public static RoleType CurrentRole;
    /// <summary>
    /// One client is shared across the program, so the login cookie and the default headers set
    /// here apply to every request; redirects are followed, which Run relies on to learn the
    /// landing page.
    /// </summary>
    public static readonly HttpClient client = new(new HttpClientHandler { UseCookies = true, AllowAutoRedirect = true }); // 共有のHttpClient

    public static async Task Main(string[] args)
    {
        // 言語タグを送信
        client.DefaultRequestHeaders.Add("Accept-Language", CultureInfo.CurrentCulture.Name);

        await Host.CreateDefaultBuilder(args)
            .ConfigureServices((hostContext, services) =>
            {
                services.AddMemoryCache();
                services.AddHostedService<ConsoleHostService>();
                // ローカリゼーションサービスの追加
                services.AddPortableObjectLocalization(options => options.ResourcesPath = "wwwroot/Localization");
                services.Configure<RequestLocalizationOptions>(options =>
                {
                    var supportedCultures = new List<CultureInfo>
                    {
                        new("en"),
                        new("ja"),
                        new("zh"),
                        };
                    // This is an ordinal substring test on the UI culture name: ja-JP or zh-TW
                    // becomes the default culture as is, and anything else, such as en-US or
                    // de-DE, falls back to en.
                    if (CultureInfo.CurrentUICulture.Name.Contains("ja",StringComparison.Ordinal)
                        || CultureInfo.CurrentUICulture.Name.Contains("zh", StringComparison.Ordinal))
                    {
                        options.DefaultRequestCulture = new RequestCulture(CultureInfo.CurrentUICulture.Name);
                    }
                    else
                    {
                        options.DefaultRequestCulture = new RequestCulture("en");
                    }
                    options.SupportedCultures = supportedCultures;
                    options.SupportedUICultures = supportedCultures;
                });
                services.AddLogging(builder =>
                {
                    // With no providers, host and library logging never prints into the console
                    // UI.
                    builder.ClearProviders();
                });
                
            })
            .Build()
            .StartAsync();
    }
    public static async Task Run()
    {
        client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");

        try
        {
            // Any failure here, whether a missing file, bad JSON or a missing Kestrel, Endpoints
            // or Http section, lands in the catch and ends Run with the corrupted-installation
            // message.
            var output = JsonSerializer.Deserialize<AppSettingsString>(File.ReadAllText("appsettings.json"));
            if (output != null)
            {
                CommonDefine.UrlOfPA = output.Kestrel.Endpoints.Http.Url;
            }
            else
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]]);
                return;
            }
        }
        catch (Exception)
        {
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]]);
            return;
        }

        string homePath = string.Empty;
        var isLogined = false;

        while (true)
        {
            try
            {
                // Fetches the root on each pass, and the helper updates isLogined through ref. A
                // null response retries at once.
                var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA, ref isLogined);
                if (response == null)
                {
                    continue;
                }
                response.EnsureSuccessStatusCode();
                var responseBody = await response.Content.ReadAsStringAsync();
                // Because redirects are followed, this is the path of the final page rather than
                // of the requested root, and it selects the branch below.
                homePath = response.RequestMessage.RequestUri.LocalPath;
            }
            catch (HttpRequestException e)
            {
                // A 401 is swallowed and the previous homePath is kept, so the login check below
                // still runs; other HTTP errors end the loop.
                if(e.StatusCode != HttpStatusCode.Unauthorized)
                {
                    Console.WriteLine(e.Message);
                    break;
                }
            }

            // Landing on / leads to initial setup; a failed setup ends Run, and a successful one
            // refetches.
            if (homePath == "/")
            {
                if (!await ConsoleIni.PASInital(CommonDefine.UrlOfPA))
                {
                    break;
                }
                continue;
            }

            if (!isLogined)
            {
                int login = await UserManager.RequestLogin();
                // A refused password is asked for again.
                if (login == (int)Menu.Retry)
                {
                    continue;
                }
                if (login != 1)
                {
                    break;
                }
                isLogined = true;
                continue;
            }

            Menu entry = Menu.None;
            Menu mainMenu = Menu.None;
            // メニューが協調情報画面を参照していた
            if (MenuManager.NowMenu == Menu.Cooperation)
            {
                entry = MenuManager.NowMenu;
            }


            // Role 確認
            if (homePath == "/Top")
            {
                mainMenu = Menu.PrimaryTopMenu;
                CurrentRole = RoleType.Primary;
                if (entry != Menu.Cooperation)
                {
                    entry = mainMenu;
                }
            }
            else if (homePath == "/Cooperation")
            {
                mainMenu = Menu.SecondaryTopMenu;
                CurrentRole = RoleType.Secondary;
                if (entry != Menu.Cooperation)
                {
                    entry = mainMenu;
                }
            }
            else
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UnexpectedError]]);
                break;
            }

            var paHub = PAHub.GetInstance();
            var cancelTokenSource = MenuManager.MainMenuSource;
            var isCanceled = false;
            // The menu runs on a worker task so this thread is free to wait on hub signals;
            // Task.Run gets the current MainMenuSource token.
            var mainMenuTask = Task.Run(() => MenuManager.ShowMenu(entry, mainMenu), cancelTokenSource.Token);

            while (true)
            {

                // メインメニューを表示
                if (isCanceled)
                {
                    // Reads MainMenuSource again because the disconnect branch replaced it, so the
                    // restarted menu gets an uncancelled token.
                    cancelTokenSource = MenuManager.MainMenuSource;
                    mainMenuTask = Task.Run(() => MenuManager.ShowMenu(entry, mainMenu), cancelTokenSource.Token);
                    isCanceled = false;
                }


                // Each pass of this loop handles one signal from the hub.
                var result = paHub.WaitMainSignal();
                if (result == SignalRCondition.Exit)
                {
                    Environment.Exit(0);
                }
                else if (result == SignalRCondition.RoleChangedPrimary
                    || result == SignalRCondition.RoleChangedSecondary
                    || result == SignalRCondition.RoleChangedSNMP)
                {
                    // プライマリ(or セカンダリ)に切り替わった場合
                    // 現在の画面を終了して再度＋ログイン認証 からやり直す動作とする
                    if (result == SignalRCondition.RoleChangedPrimary)
                    {
                        // RoleChangedSNMP falls to the else branch and also sets Secondary.
                        CurrentRole = RoleType.Primary;
                    }
                    else
                    {
                        CurrentRole = RoleType.Secondary;
                    }
                    if (MenuManager.NowMenu == Menu.Cooperation) // 協調情報確認中は表示するだけなので切り替わった場合は終了
                    {
                        continue;
                    }
                    // The menu task is cancelled and awaited before its source is disposed and
                    // replaced; the OperationCanceledException this raises is expected and
                    // ignored.
                    cancelTokenSource.Cancel();
                    try
                    {
                        await mainMenuTask;
                    }
                    catch (OperationCanceledException) { }
                    
                    MenuManager.MainMenuSource.Dispose();
                    MenuManager.MainMenuSource = new CancellationTokenSource();

                    switch (result)
                    {
                        case SignalRCondition.RoleChangedPrimary:
                            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.RoleChangedToPrimary]]);
                            break;
                        case SignalRCondition.RoleChangedSecondary:
                            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.RoleChangedToSecondary]]);
                            break;
                        case SignalRCondition.RoleChangedSNMP:
                            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.RoleChangedToSNMP]]);
                            break;
                    }
                    CommonDefine.EnterAnyKeyToContinue();
                    // Leaves the signal loop so the outer loop refetches the root and checks login
                    // and role again.
                    break;
                }
                else if (result == SignalRCondition.UPSDisconnected)
                {
                    // UPS通信途絶
                    // コンソールの状態を切り替わるメニューへ移動し
                    // 現在実行中のものをキャンセルする
                    if ( MenuManager.NowMenu == Menu.Monitor
                        || MenuManager.NowMenu == Menu.Shutdown
                        || MenuManager.NowMenu == Menu.UPSSetting
                        || MenuManager.NowMenu == Menu.UPSContorl
                        || MenuManager.NowMenu == Menu.SendUPSCommand)
                    {
                        // Only these menus are interrupted: entry is forced to PrimaryTopMenu, and
                        // isCanceled makes the next pass restart the menu there with the new token
                        // source.
                        entry = Menu.PrimaryTopMenu;
                        cancelTokenSource.Cancel();
                        isCanceled = true;
                        try
                        {
                            await mainMenuTask;
                        }
                        catch (OperationCanceledException) { }
                        // The notice is written from the last buffer row so it lands below
                        // whatever the cancelled menu left on screen.
                        Console.SetCursorPosition(0,Console.BufferHeight-1);
                        Console.WriteLine($"{Environment.NewLine}{CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UPSDisconnected]]}");
                        CommonDefine.EnterAnyKeyToContinue();
                        MenuManager.MainMenuSource.Dispose();
                        MenuManager.MainMenuSource = new CancellationTokenSource();
                    }
                    else
                    {
                        // In other menus the signal is ignored and the running menu task
                        // continues.
                        isCanceled = false;
                    }
                }
                else
                {
                    isCanceled = false;
                }
            }
        }
    }
}
