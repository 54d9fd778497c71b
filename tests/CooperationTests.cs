using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

namespace Tests;

/// <summary>
/// Two servers side by side, each in its own folder with its own program copy; the secondary
/// can hibernate.
/// </summary>
public sealed class TwoServers : IDisposable
{
    public ServerProcess Primary { get; } = new();
    public ServerProcess Secondary { get; } = new(hibernate: true);

    public void Dispose()
    {
        Primary.Dispose();
        Secondary.Dispose();
    }
}

/// <summary>
/// Cooperation shutdown: a primary with the UPS passes power failure and shutdown to a secondary
/// over TCP on a free loopback port.
/// </summary>
public class CooperationTests : IClassFixture<TwoServers>
{
    private readonly TwoServers _servers;

    public CooperationTests(TwoServers servers) => _servers = servers;

    [Fact]
    public async Task APrimaryPassesPowerFailureAndShutdownToItsSecondary()
    {
        var (primary, secondary) = (_servers.Primary, _servers.Secondary);
        var port = ServerProcess.FreePort().ToString();
        await PowerFailureTests.SetUpPowerFailureAsync(primary);
        Assert.Equal(0, await primary.PostFormAsync("/Cooperation/ModifyPrimary", ("port", port)));
        Assert.Equal(0, await primary.PostFormAsync("/Cooperation/EnablePrimary", ("port", port), ("confirm", "false"), ("save", "false")));
        await secondary.InitializeAndSignInAsync("2");
        Assert.Equal(0, await secondary.PostFormAsync("/Cooperation/ModifySecondary", ("ip", "127.0.0.1"), ("port", port), ("shutdownMode", "0")));
        Assert.Equal(0, await secondary.PostFormAsync("/Cooperation/EnableSecondary", ("ip", "127.0.0.1"), ("port", port), ("shutdownMode", "0"), ("confirm", "true"), ("save", "false")));
        Assert.Contains("id=\"SecondaryEnabletButton\" checked", await secondary.Client.GetStringAsync("/Cooperation"));
        await ServerProcess.WaitForAsync(async () => (await EventLogAsync(secondary)).Contains("Cooperation Secondary Complete"));
        Assert.Contains("127.0.0.1", await secondary.Client.GetStringAsync("/Header/LayoutHeader"));

        primary.Mains(false);
        await secondary.OSRequestsAsync(20);
        await Task.Delay(2000);

        Assert.Single(await secondary.OSRequestsAsync(0), line => line.EndsWith("OSShutdown"));
        Assert.Contains("Power Failure Message", await EventLogAsync(secondary));
    }

    public static async Task<string> EventLogAsync(ServerProcess server)
    {
        using var zip = new ZipArchive(await server.Client.GetStreamAsync("/Logger/ExportEventLogCSVFile"));
        return string.Concat(zip.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
    }
}

/// <summary>
/// A secondary enabled on its first setup, its settings saved with the enable: it hibernates as
/// chosen when its primary shuts down.
/// </summary>
public class FirstSetupSecondaryTests : IClassFixture<TwoServers>
{
    private readonly TwoServers _servers;

    public FirstSetupSecondaryTests(TwoServers servers) => _servers = servers;

    [Fact]
    public async Task ASecondaryEnabledOnItsFirstSetupTakesTheChosenShutdownMode()
    {
        var (primary, secondary) = (_servers.Primary, _servers.Secondary);
        var port = ServerProcess.FreePort().ToString();
        await PowerFailureTests.SetUpPowerFailureAsync(primary);
        Assert.Equal(0, await primary.PostFormAsync("/Cooperation/EnablePrimary", ("port", port), ("confirm", "false"), ("save", "true")));
        await secondary.InitializeAndSignInAsync("2");
        Assert.Equal(0, await secondary.PostFormAsync("/Cooperation/EnableSecondary", ("ip", "127.0.0.1"), ("port", port), ("shutdownMode", "1"), ("confirm", "true"), ("save", "false")));
        await ServerProcess.WaitForAsync(async () => (await CooperationTests.EventLogAsync(secondary)).Contains("Cooperation Secondary Complete"));

        primary.Mains(false);

        Assert.Single(await secondary.OSRequestsAsync(30), line => line.EndsWith("OSHibernate"));
    }
}

/// <summary>
/// A primary whose port is already in use: the listener is refused and says so in the event log.
/// </summary>
public class PrimaryPortInUseTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public PrimaryPortInUseTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task APrimaryPortInUseIsRefusedWithItsMessage()
    {
        var taken = new TcpListener(IPAddress.Any, 0);
        taken.Start();
        var port = ((IPEndPoint)taken.LocalEndpoint).Port.ToString();
        await _server.InitializeAndSignInAsync();

        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/EnablePrimary", ("port", port), ("confirm", "false"), ("save", "true")));

        await ServerProcess.WaitForAsync(async () => (await CooperationTests.EventLogAsync(_server)).Contains("Port Listen Failed"));
        taken.Stop();
    }

    [Fact]
    public async Task ATryOfAPortThatIsNoPrimaryAnswersAbnormalData()
    {
        var ssh = new TcpListener(IPAddress.Loopback, 0);
        ssh.Start();
        _ = Task.Run(async () =>
        {
            using var peer = await ssh.AcceptTcpClientAsync();
            await peer.GetStream().WriteAsync("SSH-2.0-OpenSSH_9.2p1 Debian-2\r\n"u8.ToArray());
            await Task.Delay(3000);
        });
        await _server.InitializeAndSignInAsync();

        var reply = await _server.Client.PostAsync("/Cooperation/TrySecondaryConnect", new FormUrlEncodedContent([
            KeyValuePair.Create("ip", "127.0.0.1"), KeyValuePair.Create("port", ((IPEndPoint)ssh.LocalEndpoint).Port.ToString())]));

        Assert.Contains("Cooperation Data Abnormal", await reply.Content.ReadAsStringAsync());
        ssh.Stop();
    }
}

/// <summary>
/// The role switched from Primary to Secondary and back, as the Cooperation page posts it: the UPS
/// is let go, then found again.
/// </summary>
public class RoleSwitchTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public RoleSwitchTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task TheUpsComesBackAfterTheRoleLeavesPrimaryAndReturns()
    {
        await _server.SignInWithUpsAsync();

        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/ModifySecondary", ("ip", "127.0.0.1"), ("port", ServerProcess.FreePort().ToString()), ("shutdownMode", "0")));
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/ModifyPrimary", ("port", ServerProcess.FreePort().ToString())));

        // Past the 10 s connection timeout a unit left behind would show.
        await Task.Delay(11000);
        Assert.Contains("UPS-SIM1000", await _server.Client.GetStringAsync("/Header/LayoutHeader"));
    }

    [Fact]
    public async Task SavingAnotherRoleDisablesTheEnabledPrimaryAndStopsItsHost()
    {
        var port = ServerProcess.FreePort();
        await _server.InitializeAndSignInAsync();
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/EnablePrimary", ("port", port.ToString()), ("confirm", "false"), ("save", "true")));

        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/ModifySecondary", ("ip", "127.0.0.1"), ("port", "4010"), ("shutdownMode", "0")));

        Assert.DoesNotContain("id=\"SecondaryEnabletButton\" checked", await _server.Client.GetStringAsync("/Cooperation"));
        Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port).Dispose());
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/ModifyPrimary", ("port", port.ToString())));
    }
}

/// <summary>
/// The console of a server whose role changes to Secondary: the notice, then the Secondary menu and
/// the cooperation state.
/// </summary>
public class SecondaryConsoleTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public SecondaryConsoleTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task ARoleChangeReachesTheConsoleWhichThenShowsTheSecondaryMenu()
    {
        await _server.InitializeAndSignInAsync();
        using var console = new ConsoleSession(_server);
        console.WaitFor("Login Id:");
        console.Send(ServerProcess.LoginId, "Enter", ServerProcess.Password, "Enter");
        console.WaitFor("---Main Menu---");

        // One session a user: the page signs in again (the console is then asked to sign in anew).
        await _server.ExchangeAsync(1, new() { ["data1"] = ServerProcess.LoginId, ["data2"] = ServerProcess.Password });
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/ModifySecondary", ("ip", "127.0.0.1"), ("port", "4010"), ("shutdownMode", "0")));
        console.WaitFor("Role Changed To Secondary");
        console.Send("Enter");
        await ServerProcess.WaitForAsync(() => Task.FromResult(console.WaitFor("Role Changed").Split("Role Changed")[^1].Contains("Login Id:")));
        console.Send(ServerProcess.LoginId, "Enter", ServerProcess.Password, "Enter");
        console.WaitFor(" 1 Cooperation Shutdown");
        console.Send("1", "Enter");
        console.WaitFor("Cooperation Mode: Secondary Mode Init");
        console.WaitFor("Cooperation Status: Disable");
    }
}

/// <summary>
/// An SNMP client server against an agent on loopback: on battery, it shuts down after its delay.
/// </summary>
public class SnmpClientTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public SnmpClientTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task AnSnmpClientShutsDownAfterItsDelayOnBattery()
    {
        using var agent = new SnmpAgent();
        var port = agent.Port.ToString();
        await _server.InitializeAndSignInAsync("3");
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/TrySNMPConnect", ("ip", "127.0.0.1"), ("port", port), ("com", "public")));
        Assert.Equal(0, await _server.PostFormAsync("/Cooperation/EnableSNMPClient", ("ip", "127.0.0.1"), ("port", port), ("com", "public"),
            ("delayTime", "3"), ("shutdownMode", "0"), ("confirm", "false"), ("save", "true")));

        agent.OnBattery();
        await Task.Delay(1500);
        Assert.Empty(await _server.OSRequestsAsync(0));
        await _server.OSRequestsAsync(20);
        await Task.Delay(2000);

        Assert.Single(await _server.OSRequestsAsync(0), line => line.EndsWith("OSShutdown"));
    }
}

/// <summary>
/// A small SNMPv1 agent on loopback: every GET is answered with the UPS-MIB upsSecondsOnBattery
/// (1.3.6.1.2.1.33.1.2.2.0), 0 until OnBattery() and the seconds since then after.
/// </summary>
public sealed class SnmpAgent : IDisposable
{
    private readonly UdpClient _udp = new(new IPEndPoint(IPAddress.Loopback, 0));
    private DateTime? _onBattery;

    public int Port => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

    public SnmpAgent() => Task.Run(ServeAsync);

    public void OnBattery() => _onBattery = DateTime.Now;

    private async Task ServeAsync()
    {
        try
        {
            while (true)
            {
                var request = await _udp.ReceiveAsync();
                // 30 len {02 01 version} {04 len community} {A0 len {02 len request-id} ...}: all short lengths.
                var r = request.Buffer;
                var community = r[5..(7 + r[6])];
                var at = 5 + community.Length + 2;
                var requestId = r[at..(at + 2 + r[at + 1])];
                var seconds = _onBattery == null ? 0 : (int)(DateTime.Now - _onBattery.Value).TotalSeconds;
                byte[] oid = [0x06, 10, 0x2B, 6, 1, 2, 1, 33, 1, 2, 2, 0], zero = [2, 1, 0];
                var binding = Tlv(0x30, oid, Tlv(0x02, [0, (byte)seconds]));
                var response = Tlv(0x30, zero, community, Tlv(0xA2, requestId, zero, zero, Tlv(0x30, binding)));
                await _udp.SendAsync(response, request.RemoteEndPoint);
            }
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private static byte[] Tlv(byte tag, params byte[][] parts) => [tag, (byte)parts.Sum(p => p.Length), .. parts.SelectMany(p => p)];

    public void Dispose() => _udp.Dispose();
}
