using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Tests;

/// <summary>
/// The web server started as a user starts it: its own process, working in a fresh folder of
/// its own (Config, Logs, appsettings.json on a free loopback port, the PO texts, the UPS
/// stand-in's control file), with the native stand-ins beside the program.
/// </summary>
public sealed class ServerProcess : IDisposable
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("garbemex").FullName;
    public string Url { get; }
    public HttpClient Client { get; }
    /// <summary>The server's error output, where the UPS stand-in prints the stop requests it gets.</summary>
    public System.Collections.Concurrent.ConcurrentQueue<string> ErrorLines { get; } = new();
    private readonly Process _process;

    public ServerProcess() : this(false)
    {
    }

    /// <summary>
    /// A server whose Common stand-in reports hibernation as supported, if asked.
    /// </summary>
    internal ServerProcess(bool hibernate)
    {
        Url = $"http://127.0.0.1:{FreePort()}";
        File.WriteAllText(Path.Combine(Folder, "appsettings.json"), "{\"Kestrel\":{\"Endpoints\":{\"Http\":{\"Url\":\"" + Url + "\"}}}}");
        var po = Path.Combine(Folder, "wwwroot", "Localization");
        Directory.CreateDirectory(po);
        foreach (var file in Directory.GetFiles(Path.Combine(SourceFolder, "003_GARBEMEX", "wwwroot", "Localization")))
        {
            File.Copy(file, Path.Combine(po, Path.GetFileName(file)));
        }
        // The server keeps its encrypted logs beside its program: each server gets its own copy
        // (hard links where the file system allows).
        var bin = Path.Combine(Folder, "bin");
        Process.Start("sh", ["-c", $"cp -al '{AppContext.BaseDirectory}' '{bin}' 2>/dev/null || cp -r '{AppContext.BaseDirectory}' '{bin}'"]).WaitForExit();
        var info = new ProcessStartInfo("dotnet", Path.Combine(bin, "GARBEMEX.dll"))
        {
            WorkingDirectory = Folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["UPSSTUB_CONTROL"] = Path.Combine(Folder, "UPSStub.ctl");
        info.Environment["COMMONSTUB_RECORD"] = Path.Combine(Folder, "OSRequests.log");
        if (hibernate)
        {
            info.Environment["COMMONSTUB_HIBERNATE"] = "1";
        }
        _process = Process.Start(info);
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, e) => ErrorLines.Enqueue(e.Data ?? "");
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        Client = new HttpClient(new HttpClientHandler { UseCookies = true, AllowAutoRedirect = true }) { BaseAddress = new Uri(Url) };
        for (var tries = 0; ; tries++)
        {
            try
            {
                Client.GetAsync("/Header/LayoutHeader").Wait();
                break;
            }
            catch (AggregateException) when (tries < 100 && !_process.HasExited)
            {
                Thread.Sleep(300);
            }
        }
    }

    /// <summary>
    /// The key exchange as the pages and the console do it: a one-time public key from
    /// /Privilege/GetKey, the texts RSA-OAEP encrypted with it, posted to the URL it names.
    /// </summary>
    public async Task<JsonElement> ExchangeAsync(int url, Dictionary<string, string> texts, Dictionary<string, string> fields = null)
    {
        var random = Guid.NewGuid().ToString();
        var key = await (await Client.PostAsync("/Privilege/GetKey", new FormUrlEncodedContent(new Dictionary<string, string> { ["random"] = random, ["url"] = url.ToString() }))).Content.ReadFromJsonAsync<JsonElement>();
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key.GetProperty("key").GetString()), out _);
        var form = new Dictionary<string, string>(fields ?? new()) { ["random"] = random };
        foreach (var (name, text) in texts)
        {
            form[name] = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.OaepSHA1));
        }
        return await (await Client.PostAsync(key.GetProperty("url").GetString(), new FormUrlEncodedContent(form))).Content.ReadFromJsonAsync<JsonElement>();
    }

    public const string LoginId = "Admin", Password = "Pass-word1";

    /// <summary>
    /// First-run setup in the given role (1 Primary, 2 Secondary, 3 SNMP client), then sign-in.
    /// </summary>
    public async Task InitializeAndSignInAsync(string roleType = "1")
    {
        await ExchangeAsync(0, new() { ["u"] = LoginId, ["p"] = Password }, new() { ["roleType"] = roleType });
        await ExchangeAsync(1, new() { ["data1"] = LoginId, ["data2"] = Password });
    }

    /// <summary>
    /// Posts the form fields as the pages do (a name may repeat) and returns the answer's result.
    /// </summary>
    public async Task<int> PostFormAsync(string url, params (string Name, string Value)[] fields)
    {
        var response = await Client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetInt32();
    }

    /// <summary>
    /// First-run setup and sign-in, then the wait for the simulated UPS.
    /// </summary>
    public async Task SignInWithUpsAsync()
    {
        await InitializeAndSignInAsync();
        await WaitForUpsAsync();
    }

    /// <summary>
    /// Waits until the header shows the simulated UPS's model.
    /// </summary>
    public async Task WaitForUpsAsync() => await WaitForAsync(async () => (await Client.GetStringAsync("/Header/LayoutHeader")).Contains("UPS-SIM1000"));

    /// <summary>
    /// Asks every half second until the condition holds; fails after the given time.
    /// </summary>
    public static async Task WaitForAsync(Func<Task<bool>> condition, int seconds = 20)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; await Task.Delay(500))
        {
            if (await condition())
            {
                return;
            }
        }
        Assert.Fail("Waited in vain");
    }

    /// <summary>
    /// The start tag of the element with this id on the page.
    /// </summary>
    public async Task<string> TagAsync(string url, string id) =>
        Regex.Match(await Client.GetStringAsync(url), $"<[^<>]* id=\"{id}\"[^<>]*>").Value;

    /// <summary>
    /// A loopback port free at the time of asking.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The OS shutdown requests the Common stand-in has recorded, waiting up to the given time
    /// for the first.
    /// </summary>
    public async Task<string[]> OSRequestsAsync(int seconds)
    {
        var log = Path.Combine(Folder, "OSRequests.log");
        string[] lines = [];
        for (var end = DateTime.Now.AddSeconds(seconds); (lines = File.Exists(log) ? File.ReadAllLines(log) : []).Length == 0 && DateTime.Now < end;)
        {
            await Task.Delay(200);
        }
        return lines;
    }

    /// <summary>
    /// Switches the simulated mains of the UPS stand-in.
    /// </summary>
    public void Mains(bool on) => File.WriteAllText(Path.Combine(Folder, "UPSStub.ctl"), on ? "mains=on\n" : "mains=off\n");

    /// <summary>
    /// The repository's root: the folder above this source file's.
    /// </summary>
    public static string SourceFolder => Path.GetDirectoryName(Path.GetDirectoryName(SourceFile()));

    private static string SourceFile([CallerFilePath] string path = "") => path;

    public void Dispose()
    {
        Client.Dispose();
        _process.Kill(true);
        _process.WaitForExit();
        Directory.Delete(Folder, true);
    }
}
