using System.Net.Http.Json;
using System.Text.Json;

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
}
