/*
 * Drives the redundancy actions in the order the server needs them: write the control file for two
 * units, enable redundancy, configure a group of two serials, start it, and then stop or disable
 * it. Each form post must answer 0, and progress is read from the redundancy view HTML by counting
 * status texts. The last test runs on a server of its own, so that a scheduled shutdown with UPS
 * stop can run to its end without affecting the other tests.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace Tests;

/// <summary>
/// UPS redundancy with two simulated units: set up, started, both shown, stopped.
/// </summary>
public class RedundancyTests : IClassFixture<ServerProcess>
{
    /// <summary>
    /// Shared by the first two tests, each of which rewrites the control file and the group before
    /// starting.
    /// </summary>
    private readonly ServerProcess _server;

    public RedundancyTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task TwoUnitsStartShowBothAndStop()
    {
        await _server.InitializeAndSignInAsync();
        // The UPS stand-in reads the number of units when the library starts again for the group.
        File.WriteAllText(Path.Combine(_server.Folder, "UPSStub.ctl"), "mains=on\nunits=2\n");
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/EnableRedundancy", ("enable", "true"), ("forceDisconnect", "true")));
        var configuration = await (await _server.Client.PostAsync("/UPSRedundancy/Configuration", null)).Content.ReadAsStringAsync();
        // Once redundancy is enabled, the configuration page lists the second unit by serial and
        // model.
        Assert.Contains("SU0000002 UPS-SIM1000", configuration);
        // A unit on a serial port is looked for first: its model comes as message, its serial as type.
        var found = await (await _server.Client.PostAsync("/UPSRedundancy/FindUPSFromCOM", new FormUrlEncodedContent([KeyValuePair.Create("com", "/dev/null")]))).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("UPS-SIM1000", found.GetProperty("message").GetString());
        // Serials and COMs repeat in step, one pair per unit, and TotalCount 2 matches the two
        // pairs.
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/ModifyRedundancy", ("TotalCount", "2"), ("Threshold", "1"),
            ("ModelName", "UPS-SIM1000"), ("Serials", "SU0000001"), ("COMs", "USB"), ("Serials", "SU0000002"), ("COMs", "USB")));

        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/StartRedundancy"));
        // Splitting on "Normal Output" gives three parts only when the text appears exactly twice,
        // once per unit; for example, "A Normal Output B Normal Output C" splits into A, B and C.
        await ServerProcess.WaitForAsync(async () => (await ViewAsync()).Split("Normal Output").Length == 3);
        Assert.Contains("SU0000002", await ViewAsync());

        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/StopRedundancy"));
        // Right after StopRedundancy both units must read Not Connected, counted again as three
        // parts.
        Assert.Equal(3, (await ViewAsync()).Split("Not Connected").Length);
    }

    [Fact]
    public async Task LeavingRedundancyStopsTheRunningGroup()
    {
        await _server.InitializeAndSignInAsync();
        File.WriteAllText(Path.Combine(_server.Folder, "UPSStub.ctl"), "mains=on\nunits=2\n");
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/EnableRedundancy", ("enable", "true"), ("forceDisconnect", "true")));
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/ModifyRedundancy", ("TotalCount", "2"), ("Threshold", "1"),
            ("ModelName", "UPS-SIM1000"), ("Serials", "SU0000001"), ("COMs", "USB"), ("Serials", "SU0000002"), ("COMs", "USB")));
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/StartRedundancy"));

        // Disabling redundancy while the group runs must stop the group too.
        Assert.Equal(0, await _server.PostFormAsync("/UPSRedundancy/EnableRedundancy", ("enable", "false"), ("forceDisconnect", "true")));

        Assert.DoesNotContain("Redundancy Working", await ViewAsync());
    }

    [Fact]
    public async Task AScheduledShutdownThatStopsBothUnitsIsTheOnlyShutdownSequence()
    {
        // On a server of its own: the shutdown runs to its end.
        using var server = new ServerProcess();
        await PowerFailureTests.SetUpPowerFailureAsync(server);
        File.WriteAllText(Path.Combine(server.Folder, "UPSStub.ctl"), "mains=on\nunits=2\n");
        Assert.Equal(0, await server.PostFormAsync("/UPSRedundancy/EnableRedundancy", ("enable", "true"), ("forceDisconnect", "true")));
        Assert.Equal(0, await server.PostFormAsync("/UPSRedundancy/ModifyRedundancy", ("TotalCount", "2"), ("Threshold", "1"),
            ("ModelName", "UPS-SIM1000"), ("Serials", "SU0000001"), ("COMs", "USB"), ("Serials", "SU0000002"), ("COMs", "USB")));
        Assert.Equal(0, await server.PostFormAsync("/UPSRedundancy/StartRedundancy"));
        // Waits until both units show Normal Output before the schedule is created.
        await ServerProcess.WaitForAsync(async () => (await (await server.Client.PostAsync("/UPSRedundancy/RedundancyView", null)).Content.ReadAsStringAsync()).Split("Normal Output").Length == 3);

        // OS shutdown and the UPS stopped at once (pattern 0); the mains then go off.
        Assert.Single(await ScheduleTests.ShutdownSoonAsync(server, true, 0));
        // The mains go off after the scheduled shutdown has already fired, and the 10-second wait
        // is longer than the 4-second OS delay set up earlier, so a second sequence would have
        // time to make its request.
        server.Mains(false);
        await Task.Delay(10000);

        // Still exactly one OS request, so the power failure started no further shutdown.
        Assert.Single(await server.OSRequestsAsync(0));
        // The prefix checked next ends in a space after Shutdown, so it cannot match these
        // ShutdownManualReboot lines; the two counts tell the two ways of stopping apart.
        Assert.Equal(2, server.ErrorLines.Count(line => line.StartsWith("[upsstub] ShutdownManualReboot ")));
        Assert.DoesNotContain(server.ErrorLines, line => line.StartsWith("[upsstub] Shutdown "));
    }

    /// <summary>
    /// Posts with no body and returns the view HTML that the status counts are taken from.
    /// </summary>
    private async Task<string> ViewAsync() => await (await _server.Client.PostAsync("/UPSRedundancy/RedundancyView", null)).Content.ReadAsStringAsync();
}
