/*
 * Four tests share one server that is signed in and sees the simulated UPS. Each posts forms and
 * expects result 0 or a refusal, then reads the state back from the rendered pages with TagAsync.
 * The serial test opens a pseudo terminal through libc calls and hands its slave path to the
 * server as the COM port. PortSettingTests runs on a server of its own: it rewrites the port and
 * then follows the server to the new port.
 */
using System.Net;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Tests;

/// <summary>
/// UPS settings, UPS control, the serial connection and the other settings, against the
/// simulated UPS.
/// </summary>
public class UpsSettingTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public UpsSettingTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task ChangedSettingsReadBackFromTheUps()
    {
        await _server.SignInWithUpsAsync();

        Assert.Equal(0, await _server.PostFormAsync("/UpsSetting/SaveBuzzerData", ("data", "0")));
        Assert.Contains("<option value=\"0\" selected>", await _server.Client.GetStringAsync("/UpsSetting/BasicSettingPartial"));
        Assert.Equal(0, await _server.PostFormAsync("/UpsSetting/SaveDateOfUPSInstallation", ("data", "2024-03-15")));
        Assert.Contains("value=\"2024-03-15\"", await _server.TagAsync("/UpsSetting/BasicSettingPartial", "upsDate"));
        Assert.Equal(0, await _server.PostFormAsync("/UpsSetting/SaveRbdData", ("rdbData", "45")));
        Assert.Contains("value=\"45\"", await _server.TagAsync("/UpsSetting/StartSettingPartial", "RBDSet"));
        Assert.Equal(0, await _server.PostFormAsync("/UpsSetting/SaveColdStartData", ("enable", "true")));
        Assert.Contains("checked", await _server.TagAsync("/UpsSetting/StartSettingPartial", "ColdStartCheckbox"));
    }

    [Fact]
    public async Task OutOfRangeValuesAreRefused()
    {
        await _server.SignInWithUpsAsync();

        // A value of 1000 is refused with a nonzero result and a message. The page must not show
        // 1000 afterwards, so the value was not written.
        var response = await _server.Client.PostAsync("/UpsSetting/SaveRbdData", new FormUrlEncodedContent(new Dictionary<string, string> { ["rdbData"] = "1000" }));
        var refused = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.NotEqual(0, refused.GetProperty("result").GetInt32());
        Assert.NotEmpty(refused.GetProperty("message").GetString());
        Assert.DoesNotContain("value=\"1000\"", await _server.TagAsync("/UpsSetting/StartSettingPartial", "RBDSet"));

        // An empty date gets no result code at all; the request is answered 400 Bad Request.
        var emptyDate = await _server.Client.PostAsync("/UpsSetting/SaveDateOfBatteryReplacement", new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = "" }));
        Assert.Equal(HttpStatusCode.BadRequest, emptyDate.StatusCode);
    }

    [Fact]
    public async Task ControlCommandsReachTheUps()
    {
        await _server.SignInWithUpsAsync();

        // Posts with no fields send an empty form, and result 0 means each command was accepted.
        Assert.Equal(0, await _server.PostFormAsync("/UpsControl/ExecBeepBuzzer"));
        Assert.Equal(0, await _server.PostFormAsync("/UpsControl/ExecFunctionTest"));
        // An outlet's enable button is disabled while the outlet is on.
        Assert.Equal(0, await _server.PostFormAsync("/UpsControl/ControlOutletB", ("enable", "false")));
        // With outlet B off, its enable button is enabled, while outlet C, still on, keeps its
        // button disabled. Turning B on again disables its button once more.
        Assert.DoesNotContain("disabled", await _server.TagAsync("/UpsControl", "enableOutletB-btn"));
        Assert.Contains("disabled", await _server.TagAsync("/UpsControl", "enableOutletC-btn"));
        Assert.Equal(0, await _server.PostFormAsync("/UpsControl/ControlOutletB", ("enable", "true")));
        Assert.Contains("disabled", await _server.TagAsync("/UpsControl", "enableOutletB-btn"));
    }

    /// <summary>
    /// The master end of the pseudo terminal stays open in this process. ptsname gives the path of
    /// the slave end, which the server opens as if it were a serial port.
    /// </summary>
    [DllImport("libc")] private static extern int posix_openpt(int flags);
    [DllImport("libc")] private static extern int grantpt(int fd);
    [DllImport("libc")] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc")] private static extern int close(int fd);

    [Fact]
    public async Task SerialPathConnectsAfterConfirmAndDisconnects()
    {
        await _server.SignInWithUpsAsync();
        // A pseudo terminal stands in for the serial line (O_RDWR | O_NOCTTY).
        var master = posix_openpt(0x2 | 0x100);
        // grantpt and unlockpt must both run before the slave end can be opened by another
        // process.
        grantpt(master);
        unlockpt(master);
        // ptsname returns a pointer to a C string holding a device path such as /dev/pts/3, read
        // here as ANSI.
        var path = Marshal.PtrToStringAnsi(ptsname(master));
        try
        {
            // The USB UPS is active, so the first try asks to confirm.
            Assert.Equal(-3, await _server.PostFormAsync("/COMConnection/TryConnect", ("com", path), ("confirm", "true")));
            // With confirm false, the connect goes ahead. The path then shows both as the
            // connection type on the COM settings page and in the header.
            Assert.Equal(0, await _server.PostFormAsync("/COMConnection/TryConnect", ("com", path), ("confirm", "false")));
            Assert.Contains($"value=\"{path}\"", await _server.TagAsync("/COMConnection/COMSetting", "ConnectionType"));
            Assert.Contains($">{path}<", await _server.Client.GetStringAsync("/Header/LayoutHeader"));

            // Disconnecting clears the saved path, so the connection type reads back as an empty
            // value.
            Assert.Equal(0, await _server.PostFormAsync("/COMConnection/TryDisconnect", ("com", path)));
            Assert.Contains("value=\"\"", await _server.TagAsync("/COMConnection/COMSetting", "ConnectionType"));
        }
        finally
        {
            // The master is closed even when an assertion fails, so the pseudo terminal does not
            // outlive the test.
            close(master);
        }
    }
}

/// <summary>
/// The port setting, on a server of its own: the server moves to the port it writes.
/// </summary>
public class PortSettingTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public PortSettingTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task ChangePortRewritesAppSettingsAndTheServerMoves()
    {
        await _server.InitializeAndSignInAsync();
        var port = ServerProcess.FreePort();
        // A section beside Kestrel's, which the change must keep.
        var settings = Path.Combine(_server.Folder, "appsettings.json");
        // The replace only works because the fixture wrote the file to start with {"Kestrel". It
        // becomes {"Logging":{...},"Kestrel":...}, and the Logging section must still be there
        // after ChangePort.
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("{\"Kestrel\"", "{\"Logging\":{\"LogLevel\":{\"Default\":\"Warning\"}},\"Kestrel\""));

        Assert.Equal(0, await _server.PostFormAsync("/Others/ChangePort", ("port", port.ToString())));
        Assert.Contains($"127.0.0.1:{port}", File.ReadAllText(settings));
        Assert.Contains("\"Logging\":{\"LogLevel\":{\"Default\":\"Warning\"}}", File.ReadAllText(settings));
        // The server moves in the background, so the same client asks the new port up to 20 times,
        // half a second apart. ContinueWith turns a failed request into null instead of an
        // exception, and the loop stops at the first page received.
        string page = null;
        for (var tries = 0; page == null && tries < 20; tries++)
        {
            await Task.Delay(500);
            page = await _server.Client.GetStringAsync($"http://127.0.0.1:{port}/Others/ChangePortPartial").ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : null);
        }
        Assert.Contains($"id=\"httpport\" value=\"{port}\"", page);
    }
}
