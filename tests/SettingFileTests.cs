using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Models.SmartTaskData;
using Microsoft.EntityFrameworkCore;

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
        var file = await _server.Client.GetByteArrayAsync("/SettingFile/ExportSettingFile");
        await LogTests.ModifyLogSettingAsync(_server, 3000);
        Assert.Matches("id=\"EventNum\"[^>]* value=3000 ", await LogTests.LogSettingAsync(_server.Client));

        Assert.Equal(0, (await ImportAsync(file)).GetProperty("result").GetInt32());

        Assert.Matches("id=\"EventNum\"[^>]* value=1000 ", await LogTests.LogSettingAsync(_server.Client));
    }

    [Fact]
    public async Task AFileNotExportedIsRefused()
    {
        await _server.InitializeAndSignInAsync();

        Assert.Equal(-1, (await ImportAsync(System.Text.Encoding.UTF8.GetBytes("{\"LogSettings\":[]}"))).GetProperty("result").GetInt32());
    }

    [Fact]
    public async Task AFileMovingATaskToAnotherScriptIsImported()
    {
        await _server.InitializeAndSignInAsync();
        using var aes = Aes.Create();
        using (var db = new MvcGARBEMEXContext(new DbContextOptionsBuilder<MvcGARBEMEXContext>().UseSqlite($"Data Source={Path.Combine(_server.Folder, "Config")}").Options))
        {
            (aes.Key, aes.IV) = (db.AesDatas.First().Key, db.AesDatas.First().Iv);
        }
        var exported = aes.DecryptCbc(await _server.Client.GetByteArrayAsync("/SettingFile/ExportSettingFile"), aes.IV);

        // Task 1 on script 1, then a file with task 1 on script 2 and no script 1.
        foreach (var scriptId in new[] { 1, 2 })
        {
            var setting = JsonSerializer.Deserialize<SettingFileController.FullSetting>(exported);
            setting.Scripts.Add(new Script { ScriptId = scriptId, ScriptName = "script " + scriptId, EndPrompt = "$" });
            setting.SmartTaskDatas.Add(new SmartTaskData { TaskId = 1, Name = "task", Timeout = 20, TriggerId = (int)TriggerType.AcFail, ScriptId = scriptId, TargetId = 1, UserId = 1 });
            Assert.Equal(0, (await ImportAsync(aes.EncryptCbc(JsonSerializer.SerializeToUtf8Bytes(setting), aes.IV))).GetProperty("result").GetInt32());
        }
    }
}
