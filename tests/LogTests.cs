/*
 * Checks the server's logging through its HTTP actions and, for the history log, by reading the
 * server's files directly. The event and settings pages are fetched as HTML with a posted index of
 * 0 and searched for text, while the CSV downloads arrive as zip archives whose entries are read
 * and joined. Two public static helpers post and read the log settings so that other test classes
 * can reuse them. History decrypts the encrypted history log with the private key kept in the
 * server's SQLite database.
 */
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Service.Logger;
using Microsoft.EntityFrameworkCore;

namespace Tests;

/// <summary>
/// Logs: the simulated UPS's power events listed and downloaded, the log settings and the UPS
/// data written at their interval.
/// </summary>
public class LogTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public LogTests(ServerProcess server) => _server = server;

    /// <summary>
    /// Posts the nine log settings as the page and the console do.
    /// </summary>
    public static Task<int> ModifyLogSettingAsync(ServerProcess server, int eventNum, int normalInterval = 60) =>
        server.PostFormAsync("/Logger/ModifyLogSetting", ("eventNum", eventNum.ToString()), ("historyNum", "1000"), ("taskNum", "1000"),
            ("enableScriptLog", "true"), ("upsDataWeek", "15"), ("normalInterval", normalInterval.ToString()), ("onBatteryInterval", "10"),
            ("ebmWeek", "15"), ("ebmInterval", "60"));

    /// <summary>
    /// Returns the rendered settings HTML, from which
    /// ChangedSettingsAreReadBackAndTheDataLoggedAtTheirInterval reads the saved values by regex.
    /// </summary>
    public static async Task<string> LogSettingAsync(HttpClient client) =>
        await (await client.PostAsync("/Logger/_LogSetting", new FormUrlEncodedContent(new Dictionary<string, string> { ["index"] = "0" }))).Content.ReadAsStringAsync();

    private async Task<string> CsvAsync(string url)
    {
        using var zip = new ZipArchive(await _server.Client.GetStreamAsync(url));
        // Every entry of the archive is read and the texts are joined with no separator, so a
        // search sees all the files as one string.
        return string.Concat(zip.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
    }

    private async Task<string> EventViewAsync() =>
        await (await _server.Client.PostAsync("/Logger/_EventView", new FormUrlEncodedContent(new Dictionary<string, string> { ["index"] = "0" }))).Content.ReadAsStringAsync();

    [Fact]
    public async Task PowerEventsAreListedAndDownloaded()
    {
        await _server.InitializeAndSignInAsync();
        // UPS Connected is awaited before the mains are cut, so the failure is recorded against a
        // connected unit.
        await ServerProcess.WaitForAsync(async () => (await EventViewAsync()).Contains("UPS Connected"));

        // Cutting and restoring the mains yields one failure and one recovery; each is awaited in
        // turn, and then both the page and the CSV must name them with the serial SU0000001.
        _server.Mains(false);
        await ServerProcess.WaitForAsync(async () => (await EventViewAsync()).Contains("Power Failure"));
        _server.Mains(true);
        await ServerProcess.WaitForAsync(async () => (await EventViewAsync()).Contains("Power Recovery"));

        var page = await EventViewAsync();
        Assert.Contains("Power Failure: SU0000001", page);
        Assert.Contains("Power Recovery: SU0000001", page);
        var csv = await CsvAsync("/Logger/ExportEventLogCSVFile");
        Assert.Contains("Power Failure: SU0000001", csv);
        Assert.Contains("Power Recovery: SU0000001", csv);
    }

    /// <summary>
    /// The history log, newest first, decrypted with its key from the server's database.
    /// </summary>
    private List<HistoryLogger> History()
    {
        // Opens the file named Config in the server folder as a SQLite database to read the key
        // the server stored there.
        using var db = new MvcGARBEMEXContext(new DbContextOptionsBuilder<MvcGARBEMEXContext>().UseSqlite("Data Source=" + Path.Combine(_server.Folder, "Config")).Options);
        using var rsa = new RSACryptoServiceProvider();
        rsa.FromXmlString(db.RSAKeys.Single(k => k.Name == "HistoryLog").Pri);
        var log = File.ReadAllBytes(Path.Combine(_server.Folder, "bin", "Logs", "HistoryLog"));
        // The file is cut into 256-byte pieces, each decrypted separately with OAEP SHA-1 padding,
        // and the plaintexts are joined before JSON deserialization; this holds only while every
        // ciphertext piece is exactly 256 bytes long.
        return JsonSerializer.Deserialize<List<HistoryLogger>>(log.Chunk(256).SelectMany(block => rsa.Decrypt(block, RSAEncryptionPadding.OaepSHA1)).ToArray());
    }

    [Fact]
    public async Task HistoryNamesTheSignedInUserNotAUserNameCookie()
    {
        await _server.InitializeAndSignInAsync();
        // A form post with a fresh free port, sent with a forged UserName cookie of x1, must still
        // be logged under the signed-in user.
        var request = new HttpRequestMessage(HttpMethod.Post, "/Cooperation/ModifyPrimary") { Content = new FormUrlEncodedContent([KeyValuePair.Create("port", ServerProcess.FreePort().ToString())]) };
        request.Headers.Add("Cookie", "UserName=x1");
        await _server.Client.SendAsync(request);

        // The signed-in name is the login ID in Base64.
        var admin = Convert.ToBase64String(Encoding.UTF8.GetBytes(ServerProcess.LoginId));
        var history = History();
        // history[0] is the newest entry, which must be this cooperation change.
        Assert.Equal((Word.CooperationShutdown, admin), (history[0].Category, history[0].UserName));
        Assert.Equal(admin, history.First(h => h.Type == Word.Login).UserName);
    }

    [Fact]
    public async Task WithoutExtendedBatteriesTheirDownloadAnswers400()
    {
        await _server.InitializeAndSignInAsync();

        // Only setup and sign-in have run and no extended batteries are configured, so the
        // download must answer 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _server.Client.GetAsync("/Logger/ExportEBMCSVFile")).StatusCode);
    }

    [Fact]
    public async Task ChangedSettingsAreReadBackAndTheDataLoggedAtTheirInterval()
    {
        await _server.InitializeAndSignInAsync();

        // Sets eventNum to 2000 and normalInterval to 5 seconds; a result of 0 means the save
        // succeeded.
        Assert.Equal(0, await ModifyLogSettingAsync(_server, 2000, 5));
        var setting = await LogSettingAsync(_server.Client);
        // The regex needs a space after the value, so value=20000 would not match value=2000.
        Assert.Matches("id=\"EventNum\"[^>]* value=2000 ", setting);
        Assert.Matches("id=\"NormalInterval\"[^>]* value=5 ", setting);

        // At a 5-second interval, 12 seconds gives two or three writes depending on phase; the
        // range up to 4 leaves room for one extra write when the setting changes.
        await Task.Delay(12000);
        // Only rows carrying both the model and the serial are counted, which skips header lines.
        var rows = (await CsvAsync("/Logger/ExportUPSDataCSVFile")).Split('\n').Count(line => line.Contains("UPS-SIM1000,SU0000001"));
        Assert.InRange(rows, 2, 4);
    }
}
