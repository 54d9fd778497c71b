using System.Net;

namespace Tests;

/// <summary>
/// The UPS monitoring core: first-run setup, sign-in, the simulated UPS's live status.
/// </summary>
public class MonitoringTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public MonitoringTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task SetupAndSignInShowTheSimulatedUps()
    {
        await _server.InitializeAndSignInAsync();

        var top = await _server.Client.GetAsync("/");
        Assert.Equal("/Top", top.RequestMessage.RequestUri.LocalPath);
        Assert.Contains("id=\"topChart\"", await top.Content.ReadAsStringAsync());
        await Task.Delay(3000);
        var header = await _server.Client.GetStringAsync("/Header/LayoutHeader");
        Assert.Contains("UPS-SIM1000", header);
    }
}
