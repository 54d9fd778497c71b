/*
 * Runs a minimal SMTP listener on a loopback port picked by the OS. It is started in each test's
 * constructor and stopped in Dispose, and it records every delivered mail with its recipients in a
 * queue. Server builds the mail-server form with that port so the UPS server sends its mail there,
 * and MailToAsync waits up to 20 seconds for a mail to a given address. Tests that need the mains
 * off or a shutdown replace _server with a server of their own, disposed when the test ends, which
 * is why the field is not readonly.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using GARBEMEX.Common;
using GARBEMEX.Models;
using MimeKit;

namespace Tests;

/// <summary>
/// Mail notification through a small SMTP server of the test's own on loopback: the test mail,
/// the power failure mailed to the receivers who selected it, and the daily mail of the UPS data.
/// </summary>
public sealed class MailTests : IClassFixture<ServerProcess>, IDisposable
{
    private ServerProcess _server;
    /// <summary>
    /// Port 0 lets the OS choose a free port, which Server reads back from LocalEndpoint.
    /// </summary>
    private readonly TcpListener _smtp = new(IPAddress.Loopback, 0);
    /// <summary>
    /// Filled by concurrently running sessions and read by the test thread, hence a concurrent
    /// queue.
    /// </summary>
    private readonly ConcurrentQueue<(string To, string Text)> _mails = new();

    public MailTests(ServerProcess server)
    {
        _server = server;
        _smtp.Start();
        // Accepts clients forever; the loop ends only when Stop in Dispose makes the pending
        // accept fail.
        Task.Run(async () =>
        {
            while (true)
            {
                // The session is not awaited, so several connections can be served at once.
                _ = ServeAsync(await _smtp.AcceptTcpClientAsync());
            }
        });
    }

    public void Dispose() => _smtp.Stop();

    /// <summary>
    /// One SMTP session: any sign-in is taken, each mail is kept with its recipients.
    /// </summary>
    private async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        var reader = new StreamReader(client.GetStream());
        // SMTP lines end in CRLF, and AutoFlush sends each reply at once because the client waits
        // for it before its next command.
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        await writer.WriteLineAsync("220 sink");
        // Collects the recipients of the mail in progress; it is reset after each DATA so the next
        // mail starts empty.
        var to = "";
        for (var line = await reader.ReadLineAsync(); line != null && !line.StartsWith("QUIT"); line = await reader.ReadLineAsync())
        {
            if (line.StartsWith("EHLO"))
            {
                await writer.WriteLineAsync("250-sink");
                // The hyphen marks a continued reply and the space its last line; advertising AUTH
                // PLAIN lets the client sign in, and any credentials are then answered with 235.
                await writer.WriteLineAsync("250 AUTH PLAIN");
            }
            else if (line.StartsWith("AUTH"))
            {
                await writer.WriteLineAsync("235 ok");
            }
            else if (line == "DATA")
            {
                await writer.WriteLineAsync("354 go");
                var text = "";
                // Body lines are collected up to the lone dot that ends DATA, and the dot itself
                // is not kept.
                for (var data = await reader.ReadLineAsync(); data != "."; data = await reader.ReadLineAsync())
                {
                    text += data + "\n";
                }
                _mails.Enqueue((to, text));
                to = "";
                await writer.WriteLineAsync("250 ok");
            }
            else
            {
                to += line.StartsWith("RCPT TO:") ? line[8..] : "";
                await writer.WriteLineAsync("250 ok");
            }
        }
        await writer.WriteLineAsync("221 bye");
    }

    /// <summary>
    /// The mail server as the page posts it: this test's SMTP server, without encryption.
    /// </summary>
    private (string, string)[] Server(params string[] fields)
    {
        // These are the fixed fields of mail server 1, pointing at this listener's port with
        // encryption method 0.
        var form = new List<(string, string)> { ("Id", "1"), ("User", "ups@example.test"), ("Password", "secret"),
            ("ServerAddress", "127.0.0.1"), ("Port", ((IPEndPoint)_smtp.LocalEndpoint).Port.ToString()), ("EncrytMethod", "0"), ("Title", "UPS mail") };
        // The extra fields are read as name/value pairs, so an odd count throws; a name may
        // repeat, as UPSEvents does for several events.
        for (var i = 0; i < fields.Length; i += 2)
        {
            form.Add((fields[i], fields[i + 1]));
        }
        return form.ToArray();
    }

    private async Task<string> MailToAsync(string address)
    {
        // Checks at most 40 times, 500 ms apart, which is about 20 seconds.
        for (var i = 0; i < 40 && !_mails.Any(m => m.To.Contains(address)); i++)
        {
            await Task.Delay(500);
        }
        // With no matching mail, FirstOrDefault gives a default tuple whose Text is null.
        return _mails.FirstOrDefault(m => m.To.Contains(address)).Text;
    }

    [Fact]
    public async Task TheTestMailArrives()
    {
        await _server.InitializeAndSignInAsync();

        Assert.Equal(0, await _server.PostFormAsync("/SMTP/_SendTestMail", Server("SMTPDataInfos[0].ReceiverMailAddress", "admin@example.test")));

        Assert.Contains("Send Test Mail", await MailToAsync("<admin@example.test>"));
    }

    [Fact]
    public async Task APowerFailureIsMailedToTheReceiverWhoSelectedItOnly()
    {
        // On a server of its own: the mains stay off.
        using var _ = _server = new ServerProcess();
        await _server.InitializeAndSignInAsync();
        // The receiver of other events comes first: its mail, if any, would be sent before the other's.
        Assert.Equal(0, await _server.PostFormAsync("/SMTP/SaveSMTPData", Server(
            "SMTPDataInfos[0].SMTPDataId", "1", "SMTPDataInfos[0].ReceiverMailAddress", "other@example.test", "SMTPDataInfos[0].EventSelection", "1",
            "SMTPDataInfos[0].UPSEvents", nameof(Word.OverloadEvent), "SMTPDataInfos[0].UPSEvents", nameof(Word.OverloadEventRecovery),
            "SMTPDataInfos[1].SMTPDataId", "1", "SMTPDataInfos[1].ReceiverMailAddress", "selected@example.test", "SMTPDataInfos[1].EventSelection", "1",
            "SMTPDataInfos[1].UPSEvents", nameof(Word.PowerFailure), "SMTPDataInfos[1].UPSEvents", nameof(Word.PowerRecovery))));
        await _server.WaitForUpsAsync();

        _server.Mains(false);

        Assert.Contains("Power Failure", await MailToAsync("<selected@example.test>"));
        Assert.DoesNotContain(_mails, m => m.To.Contains("other@example.test"));
    }

    [Fact]
    public async Task ABatteryLowIsMailedToAnInformationLevelReceiver()
    {
        // On a server of its own: a battery low may start the shutdown.
        using var _ = _server = new ServerProcess();
        await _server.InitializeAndSignInAsync();
        Assert.Equal(0, await _server.PostFormAsync("/SMTP/SaveSMTPData", Server("SMTPDataInfos[0].SMTPDataId", "1", "SMTPDataInfos[0].ReceiverMailAddress", "level@example.test",
            "SMTPDataInfos[0].EventSelection", nameof(EventSelection.Level), "SMTPDataInfos[0].Level", nameof(Word.Information))));
        await _server.WaitForUpsAsync();

        // UPS event 5: battery low.
        File.WriteAllText(Path.Combine(_server.Folder, "UPSStub.ctl"), "event=5\n");

        Assert.Contains("Battery Low", await MailToAsync("<level@example.test>"));
    }

    [Fact]
    public async Task AStatusReceiverGetsTheUPSDataLogAsCsvAtItsTime()
    {
        await _server.InitializeAndSignInAsync();
        // A 5-second data interval makes sure the UPS data log holds rows by the time the mail is
        // sent.
        await LogTests.ModifyLogSettingAsync(_server, 1000, 5);
        // The send time is the time of day 12 seconds from now in HH:mm:ss, well inside the
        // 20-second wait.
        Assert.Equal(0, await _server.PostFormAsync("/SMTP/SaveSMTPData", Server("SMTPDataInfos[0].SMTPDataId", "1", "SMTPDataInfos[0].ReceiverMailAddress", "daily@example.test",
            "SMTPDataInfos[0].Type", nameof(ReceiverType.Status), "SMTPDataInfos[0].SendMailTime", DateTime.Now.AddSeconds(12).ToString("HH:mm:ss"))));

        // The captured text is parsed as a MIME message to reach the attachment.
        var mail = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(await MailToAsync("<daily@example.test>"))));
        var csv = mail.Attachments.OfType<MimePart>().Single();
        Assert.StartsWith("UPSDataLog", csv.FileName);
        Assert.Contains("UPS-SIM1000,SU0000001", new StreamReader(csv.Content.Open()).ReadToEnd());
    }

    [Fact]
    public async Task AStoredReceiversNewSendTimeIsSavedAndUsed()
    {
        await _server.InitializeAndSignInAsync();
        (string, string)[] Receiver(string id, DateTime time) => Server("SMTPDataInfos[0].ReceiverId", id, "SMTPDataInfos[0].SMTPDataId", "1", "SMTPDataInfos[0].ReceiverMailAddress", "moved@example.test",
            "SMTPDataInfos[0].Type", nameof(ReceiverType.Status), "SMTPDataInfos[0].SendMailTime", time.ToString("HH:mm:ss"));
        Assert.Equal(0, await _server.PostFormAsync("/SMTP/SaveSMTPData", Receiver("0", DateTime.Now.AddHours(3))));
        // The first save used ReceiverId 0 to create the receiver; its stored id is then taken
        // from the first data-id in the receivers view.
        var id = Regex.Match(await _server.Client.GetStringAsync("/SMTP/_CreateView"), "data-id=\"(\\d+)\"").Groups[1].Value;

        // The new time is 10 seconds ahead against a 20-second wait, so a mail arrives only if it
        // replaced the time three hours away.
        Assert.Equal(0, await _server.PostFormAsync("/SMTP/SaveSMTPData", Receiver(id, DateTime.Now.AddSeconds(10))));

        Assert.NotNull(await MailToAsync("<moved@example.test>"));
    }
}
