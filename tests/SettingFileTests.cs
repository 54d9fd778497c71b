/*
 * Tests of exporting and importing the settings file, all on one shared server. Each test first
 * runs first-run setup and sign-in. Uploads go through ImportAsync, which sends the bytes as a
 * multipart file and hands back the JSON answer so the test can read its result.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GARBEMEX.Models;
using GARBEMEX.Models.SmartTaskData;

namespace Tests;

/// <summary>
/// The settings file: exported, then imported over changed settings.
/// </summary>
public class SettingFileTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public SettingFileTests(ServerProcess server) => _server = server;

    private async Task<JsonElement> ImportAsync(byte[] file)
    {
        var content = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "Config.conf" } };
        return await (await _server.Client.PostAsync("/SettingFile/ImportSettingFile", content)).Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task AnImportBringsTheExportedSettingsBack()
    {
        await _server.InitializeAndSignInAsync();
        // The export is taken before the change, so it still holds the default event count that
        // the last check expects back: 1000.
        var file = await _server.Client.GetByteArrayAsync("/SettingFile/ExportSettingFile");
        await LogTests.ModifyLogSettingAsync(_server, 3000);
        Assert.Matches("id=\"EventNum\"[^>]* value=3000 ", await LogTests.LogSettingAsync(_server.Client));

        // Result 0 means the import was accepted, and it must overwrite the 3000 set just before.
        Assert.Equal(0, (await ImportAsync(file)).GetProperty("result").GetInt32());

        Assert.Matches("id=\"EventNum\"[^>]* value=1000 ", await LogTests.LogSettingAsync(_server.Client));
    }

    [Fact]
    public async Task AFileNotExportedIsRefused()
    {
        await _server.InitializeAndSignInAsync();

        // Plain JSON that was never exported, and so not encrypted the way an export is, is
        // answered with -1.
        Assert.Equal(-1, (await ImportAsync(System.Text.Encoding.UTF8.GetBytes("{\"LogSettings\":[]}"))).GetProperty("result").GetInt32());
    }

    [Fact]
    public async Task AFileMovingATaskToAnotherScriptIsImported()
    {
        await _server.InitializeAndSignInAsync();

        // Task 1 on script 1, then a file with task 1 on script 2 and no script 1.
        await SmartTaskTests.ImportAsync(_server, setting =>
        {
            setting.Scripts.Add(new Script { ScriptId = 1, ScriptName = "script 1", EndPrompt = "$" });
            setting.SmartTaskDatas.Add(new SmartTaskData { TaskId = 1, Name = "task", Timeout = 20, TriggerId = (int)TriggerType.AcFail, ScriptId = 1, TargetId = 1, UserId = 1 });
        });
        // The second file is the first export with script 1 removed, script 2 added and task 1
        // pointed at script 2. SmartTaskTests.ImportAsync itself asserts result 0, and that
        // assertion is this test's only check.
        await SmartTaskTests.ImportAsync(_server, setting =>
        {
            setting.Scripts.RemoveAll(s => s.ScriptId == 1);
            setting.Scripts.Add(new Script { ScriptId = 2, ScriptName = "script 2", EndPrompt = "$" });
            setting.SmartTaskDatas.Single(t => t.TaskId == 1).ScriptId = 2;
        });
    }
}
