using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Models.SmartTaskData;
using Microsoft.EntityFrameworkCore;

namespace Tests;

/// <summary>
/// Smart tasks that come in with a settings file, run on a power failure on this machine, over SSH
/// and over Telnet to servers of the test's own on loopback (sshd with its own config and host
/// key, telnetd behind socat) as a test user.
/// </summary>
public sealed class SmartTaskTests : IClassFixture<ServerProcess>, IDisposable
{
    private const string User = "tasktest", Password = "Task-pass1";
    private readonly ServerProcess _server;
    private readonly int _sshPort = ServerProcess.FreePort(), _telnetPort = ServerProcess.FreePort();
    private readonly Process _sshd, _telnetd;

    public SmartTaskTests(ServerProcess server)
    {
        _server = server;
        var dir = Directory.CreateDirectory(Path.Combine(server.Folder, "sshd")).FullName;
        Process.Start("sh", ["-c", $"id {User} || useradd -M -s /bin/sh {User}; echo {User}:{Password} | chpasswd; mkdir -p /run/sshd; ssh-keygen -q -t ed25519 -N '' -f {dir}/key"]).WaitForExit();
        File.WriteAllText(Path.Combine(dir, "config"), $"Port {_sshPort}\nListenAddress 127.0.0.1\nHostKey {dir}/key\nPidFile {dir}/pid\nPasswordAuthentication yes\nUsePAM no\n");
        _sshd = Process.Start("/usr/sbin/sshd", ["-D", "-f", Path.Combine(dir, "config"), "-E", Path.Combine(dir, "log")]);
        _telnetd = Process.Start("socat", [$"TCP-LISTEN:{_telnetPort},bind=127.0.0.1,reuseaddr,fork", "EXEC:/usr/sbin/telnetd,nofork"]);
    }

    public void Dispose()
    {
        _sshd.Kill();
        _telnetd.Kill(true);
    }

    private static Target Remote(int id, ConnectionType type, int port) => new()
    {
        TargetId = id, TargetHeader = User, TargetData = Password, TargetAddress = "127.0.0.1", TargetPort = port,
        ConnectionType = (int)type, CharacterType = 65001, OSType = (int)OSType.Linux, NewLine = (int)NewLineCode.LF
    };

    [Fact]
    public async Task APowerFailureRunsTheImportedTasksHereOverSshAndOverTelnet()
    {
        await _server.InitializeAndSignInAsync();
        var tasks = new[] { ("here", Environment.UserName == "root" ? "# " : "$ "), ("ssh", "$"), ("telnet", "$") };
        // Output longer than one block of the encrypted script log, in characters of three bytes each.
        var text = string.Concat(Enumerable.Repeat("停電", 150));
        await ImportAsync(_server, setting =>
        {
            // Target 1 is this machine: its shell prompts "$ " ("# " for root). The remote prompts are matched without the space;
            // the scripts hold no prompt sign, which the remote echo would show.
            setting.Targets[0].NewLine = (int)NewLineCode.LF;
            setting.Targets.AddRange([Remote(2, ConnectionType.SSH2, _sshPort), Remote(3, ConnectionType.Telnet, _telnetPort)]);
            for (var id = 1; id <= tasks.Length; id++)
            {
                var (name, prompt) = tasks[id - 1];
                setting.Scripts.Add(new Script { ScriptId = id, ScriptName = name, EndPrompt = prompt });
                setting.ScriptInfos.Add(new ScriptInfo { ScriptInfoId = id, ScriptId = id, Content = $"echo {name}-ran {text} | tr a-z A-Z", Prompt = prompt });
                setting.SmartTaskDatas.Add(new SmartTaskData { TaskId = id, Name = name + " task", Timeout = 20, TriggerId = (int)TriggerType.AcFail, ScriptId = id, TargetId = id, UserId = 1 });
            }
        });
        await _server.WaitForUpsAsync();

        _server.Mains(false);
        var log = "";
        for (var i = 0; i < 60 && Regex.Matches(log, "Task Finish").Count < tasks.Length; i++)
        {
            await Task.Delay(500);
            log = await (await _server.Client.PostAsync("/Logger/_TaskView", new FormUrlEncodedContent(new Dictionary<string, string> { ["index"] = "0" }))).Content.ReadAsStringAsync();
        }

        foreach (var (name, _) in tasks)
        {
            var row = Regex.Match(log, $"<td>{name} task</td>.*?</tr>", RegexOptions.Singleline).Value;
            Assert.Contains("<td>Success</td>", row);
            var script = WebUtility.HtmlDecode(Regex.Match(row, "href=\"([^\"]+)\"").Groups[1].Value);
            Assert.Contains($"{name.ToUpper()}-RAN {text}", await _server.Client.GetStringAsync(script));
        }
    }

    [Fact]
    public async Task AShutdownTaskThatThrowsEndsAndTheScheduledOsShutdownGoesOn()
    {
        // On a server of its own: the shutdown runs to its end.
        using var server = new ServerProcess();
        await server.InitializeAndSignInAsync();
        // A start delay of more seconds than a wait takes in milliseconds makes the task throw.
        await ImportAsync(server, setting =>
        {
            setting.Scripts.Add(new Script { ScriptId = 1, ScriptName = "late", EndPrompt = "$ " });
            setting.ScriptInfos.Add(new ScriptInfo { ScriptInfoId = 1, ScriptId = 1, Content = "true", Prompt = "$ " });
            setting.SmartTaskDatas.Add(new SmartTaskData { TaskId = 1, Name = "late task", Timeout = 20, StartDelay = 3_000_000, TriggerId = (int)TriggerType.Shutdown, ScriptId = 1, TargetId = 1, UserId = 1 });
        });

        Assert.EndsWith(" OSShutdown", Assert.Single(await ScheduleTests.ShutdownSoonAsync(server, false, 1)));
    }

    [Fact]
    public async Task AShutdownTelnetTaskWithAnEmptyScriptEndsAsScriptNotFoundAndTheOSShutdownGoesOn()
    {
        // On a server of its own: the shutdown runs to its end.
        using var server = new ServerProcess();
        await server.InitializeAndSignInAsync();
        await ImportAsync(server, setting =>
        {
            setting.Targets.Add(Remote(2, ConnectionType.Telnet, _telnetPort));
            setting.Scripts.Add(new Script { ScriptId = 1, ScriptName = "empty", EndPrompt = "$" });
            setting.SmartTaskDatas.Add(new SmartTaskData { TaskId = 1, Name = "empty task", Timeout = 20, TriggerId = (int)TriggerType.Shutdown, ScriptId = 1, TargetId = 2, UserId = 1 });
        });
        await server.WaitForUpsAsync();

        Assert.Equal(0, await server.PostFormAsync("/Shutdown/ShutdownImmediately", ("waitTime", "0")));

        Assert.EndsWith(" OSShutdown", Assert.Single(await server.OSRequestsAsync(30)));
        Assert.Contains("<td>ScriptNotFound</td>", await (await server.Client.PostAsync("/Logger/_TaskView", new FormUrlEncodedContent(new Dictionary<string, string> { ["index"] = "0" }))).Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The server's settings file, changed as given and imported again, as the settings page does it.
    /// </summary>
    internal static async Task ImportAsync(ServerProcess server, Action<SettingFileController.FullSetting> change)
    {
        using var aes = Aes.Create();
        using (var db = new MvcGARBEMEXContext(new DbContextOptionsBuilder<MvcGARBEMEXContext>().UseSqlite($"Data Source={Path.Combine(server.Folder, "Config")}").Options))
        {
            (aes.Key, aes.IV) = (db.AesDatas.First().Key, db.AesDatas.First().Iv);
        }
        var setting = JsonSerializer.Deserialize<SettingFileController.FullSetting>(aes.DecryptCbc(await server.Client.GetByteArrayAsync("/SettingFile/ExportSettingFile"), aes.IV));
        change(setting);
        var file = new MultipartFormDataContent { { new ByteArrayContent(aes.EncryptCbc(JsonSerializer.SerializeToUtf8Bytes(setting), aes.IV)), "file", "Config.conf" } };
        Assert.Equal(0, (await (await server.Client.PostAsync("/SettingFile/ImportSettingFile", file)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetInt32());
    }
}
