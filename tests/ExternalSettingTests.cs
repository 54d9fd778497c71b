/*
 * Exercises the external-program table through its two HTTP actions: rows are written as one JSON
 * array and read back as JSON. Each test first posts a whole table, so whatever the shared server
 * held from the other test is replaced and the test order does not matter. The second test drives
 * the desktop dialog under a virtual display with xdotool and then checks the table the server
 * holds afterwards.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Tests;

/// <summary>
/// The external programs: the server's two actions, and the dialog that edits them.
/// </summary>
public class ExternalSettingTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ExternalSettingTests(ServerProcess server) => _server = server;

    private async Task<JsonElement[]> RowsAsync() =>
        await _server.Client.GetFromJsonAsync<JsonElement[]>("/ExternalSetting/ExternalSettingData");

    /// <summary>
    /// The params rows go out as one JSON array; names are posted in PascalCase while the rows read
    /// back use camelCase properties such as programPath.
    /// </summary>
    private Task<HttpResponseMessage> PostAsync(params object[] rows) =>
        _server.Client.PostAsJsonAsync("/ExternalSetting/ModifySetting", rows);

    [Fact]
    public async Task APostReplacesTheTableAndATwiceNamedEventIsRefused()
    {
        await PostAsync(new { Event = 339, ProgramPath = "/a", Timeout = 10 }, new { Event = 457, ProgramPath = "/b", Timeout = -1 });
        var result = await (await PostAsync(new { Event = 20003, ProgramPath = "/c", Timeout = -1 })).Content.ReadFromJsonAsync<JsonElement>();

        Assert.Equal(0, result.GetProperty("result").GetInt32());
        // Two rows were posted and then one, and only the last post's row is left, so a post
        // replaces the table rather than merging into it.
        Assert.Equal("/c", Assert.Single(await RowsAsync()).GetProperty("programPath").GetString());
        var twice = await PostAsync(new { Event = 339, ProgramPath = "/a", Timeout = 1 }, new { Event = 339, ProgramPath = "/b", Timeout = 1 });
        Assert.Equal(HttpStatusCode.BadRequest, twice.StatusCode);
    }

    [Fact]
    public async Task TheDialogShowsTheSavedPathsAndAppliesAnEnteredAndAClearedOne()
    {
        await PostAsync(new { Event = 339, ProgramPath = "/opt/shutdown.sh", Timeout = 120 }, new { Event = 20003, ProgramPath = "/opt/power-failure.sh", Timeout = -1 });
        // Takes the first of the two candidate folders that holds ExternalSetting.exe; First
        // throws if neither does.
        var exe = new[] { Path.Combine(AppContext.BaseDirectory, "..", "..", "ExternalSetting", "debug"), Path.Combine(ServerProcess.SourceFolder, "002_ExternalSetting", "bin", "Debug", "net48") }
            .Select(folder => Path.Combine(folder, "ExternalSetting.exe")).First(File.Exists);
        // Under Xvfb: type a path into Battery Low, clear Power Failure, press Apply.
        var script = $"""
            mono '{exe}' &
            w=$(xdotool search --sync --name '^External Setting$' | head -1)
            sleep 2
            xdotool mousemove --window $w 340 129 click 1 type '/opt/battery-low.sh'
            xdotool mousemove --window $w 340 152 click 1 key ctrl+a BackSpace
            xdotool mousemove --window $w 57 323 click 1
            xdotool search --sync --name '^ExternalSetting$'
            kill $!
            """;
        // timeout ends the whole run after 60 seconds; the script finishes by waiting for a window
        // titled exactly ExternalSetting and then killing the mono process it started in the
        // background ($!).
        var info = new ProcessStartInfo("timeout", ["60", "xvfb-run", "-a", "sh", "-c", script]) { WorkingDirectory = _server.Folder };
        Process.Start(info).WaitForExit();

        var rows = (await RowsAsync()).ToDictionary(r => r.GetProperty("event").GetInt32(), r => r.GetProperty("programPath").GetString());
        // 339 keeps its saved path, 457 gets the typed one and 20003 has no row at all, so a
        // cleared path removes its row.
        Assert.Equal(new Dictionary<int, string> { [339] = "/opt/shutdown.sh", [457] = "/opt/battery-low.sh" }, rows);
    }
}
