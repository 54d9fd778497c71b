using System.Net;
using System.Net.Http.Json;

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

/// <summary>
/// A power failure on a server of its own: the started shutdown stays in progress for the rest of
/// the server's life.
/// </summary>
public class PowerFailureTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public PowerFailureTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task PowerFailureRunsItsProgramAndRequestsOneOSShutdownAfterTheDelay()
    {
        var ran = await SetUpPowerFailureAsync(_server);

        _server.Mains(false);
        await _server.OSRequestsAsync(30);
        await Task.Delay(3000);

        Assert.Single(await _server.OSRequestsAsync(0), line => line.EndsWith("OSShutdown"));
        Assert.True(File.Exists(ran));
    }

    /// <summary>
    /// Signs in, sets a program for the power failure event that leaves a file, and an OS
    /// shutdown delay of 4 seconds; returns the file's path.
    /// </summary>
    public static async Task<string> SetUpPowerFailureAsync(ServerProcess server)
    {
        await server.InitializeAndSignInAsync();
        var ran = Path.Combine(server.Folder, "ran");
        var script = Path.Combine(server.Folder, "on-power-failure.sh");
        File.WriteAllText(script, $"#!/bin/sh\necho ran >> {ran}\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        await server.Client.PostAsJsonAsync("/ExternalSetting/ModifySetting", new[] { new { Event = 20003, ProgramPath = script, Timeout = -1 } });
        Assert.Equal(0, await server.PostFormAsync("/Shutdown/SaveThreeConcentMode1Data",
            ("Id", "1"), ("OsShutdownMode", "0"), ("WaitTime", "4"), ("UpsShutdownMode", "0"), ("OsShutdownExpectationTime", "1"),
            ("ConcentATime", "1"), ("ConcentBTime", "1"), ("ConcentCTime", "1")));
        return ran;
    }
}

/// <summary>
/// Mains back before the OS shutdown delay ends: recovery, and no shutdown.
/// </summary>
public class PowerRecoveryTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public PowerRecoveryTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task MainsBackBeforeTheDelayCancelsTheShutdown()
    {
        await PowerFailureTests.SetUpPowerFailureAsync(_server);

        _server.Mains(false);
        await Task.Delay(2500);
        _server.Mains(true);
        await Task.Delay(6000);

        Assert.Empty(await _server.OSRequestsAsync(0));
        Assert.Contains("Normal Output", await _server.Client.GetStringAsync("/Header/LayoutHeader"));
    }
}
