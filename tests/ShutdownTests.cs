/*
 * Each fixture class starts its own server through IClassFixture. One saves shutdown parameters
 * and reads them back from the rendered pages. One chooses which UPS faults start a shutdown and
 * raises events by writing the UPS control file. One starts immediate shutdowns. OS shutdown
 * requests are read back from OSRequests.log through OSRequestsAsync. The last test starts one
 * more server, so that its shutdown can run to the end without touching the shared one.
 */
using System.Net.Http.Json;

namespace Tests;

/// <summary>
/// Shutdown settings against the simulated UPS; OS shutdown requests land in the stand-in's
/// OSRequests.log. Each job that starts a shutdown has a server of its own, because a started
/// shutdown stays in progress for the rest of the server's life.
/// </summary>
public class ShutdownParameterTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ShutdownParameterTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task SavedParametersReadBack()
    {
        await _server.SignInWithUpsAsync();

        // Saves mode 1 of the three-outlet form. The details page must then show each value in its
        // input, and the B outlet's timing select must have option 1 selected.
        Assert.Equal(0, await _server.PostFormAsync("/ShutDown/SaveThreeConcentMode1Data",
            ("Id", "1"), ("OsShutdownMode", "0"), ("WaitTime", "90"), ("ConcentATime", "4"), ("ConcentBTime", "5"), ("ConcentCTime", "6"),
            ("UpsShutdownMode", "0"), ("CloseConcentATiming", "0"), ("CloseConcentBTiming", "1"), ("CloseConcentCTiming", "0"),
            ("AComments", "servers"), ("BComments", ""), ("CComments", ""), ("OsShutdownExpectationTime", "7")));
        var details = await _server.Client.GetStringAsync("/Shutdown/ShutdownDetails");
        Assert.Contains("id=\"WaitTime\" min=\"0\" max=\"36000\" required value=\"90\"", details);
        Assert.Contains("id=\"ExpectedTime\" min=\"0\" max=\"30\" required value=\"7\"", details);
        Assert.Contains("id=\"AComments\" value=\"servers\"", details);
        // The pattern allows whitespace between the options and requires option 0 to carry no
        // selected mark.
        Assert.Matches("id=\"CloseConcentBTiming\">\\s*<option value=\"0\" >[^<]*</option>\\s*<option value=\"1\" selected>", details);

        // Saving backup data with UpsShutdownMode 1 moves the page away from the normal mode:
        // NormalRadio on the shutdown page loses checked, mode2Radio2 on the details page gains
        // it, and BackupTime shows 10.
        Assert.Equal(0, await _server.PostFormAsync("/ShutDown/SaveBackupData", ("Id", "1"), ("BackupTime", "10"), ("UpsShutdownMode", "1")));
        Assert.DoesNotContain("checked", await _server.TagAsync("/Shutdown", "NormalRadio"));
        Assert.Contains("checked", await _server.TagAsync("/Shutdown/ShutdownDetails", "mode2Radio2"));
        Assert.Contains("value=\"10\"", await _server.TagAsync("/Shutdown/ShutdownDetails", "BackupTime"));
    }
}

public class ShutdownOptionTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ShutdownOptionTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task OptionsDecideWhichUpsFaultStartsAShutdown()
    {
        await _server.SignInWithUpsAsync();
        string[] options = ["BatteryLow", "UPSFaultDetect", "BatteryDisconnect", "Overload", "OutputVoltageOver", "OutputVoltageLow",
            "OutputShortAbnormal", "DCBusVoltageAbnormal", "TransformerAbnormal", "OverTemperature", "FanAbnormal", "BatteryFault",
            "BatteryReplaceWarning", "BatteryPacketMisconnection", "BatteryOverCharge", "BatteryUnderCharge", "BMSOverCurrent",
            "BMSInternalError", "ChargerFail", "BMSCellOverVoltage", "BMSCellUnderVoltage"];

        // Every option is posted, each one except Overload as false, so the save leaves Overload
        // as the only chosen fault.
        Assert.Equal(0, await _server.PostFormAsync("/ShutDown/SaveShutdownOption", options.Select(o => (o, o == "Overload" ? "true" : "false")).ToArray()));
        Assert.Contains("checked", await _server.TagAsync("/Shutdown/ShutdownOptions", "Overload"));
        Assert.DoesNotContain("checked", await _server.TagAsync("/Shutdown/ShutdownOptions", "FanAbnormal"));

        // UPS event 58 (fan abnormal) is not chosen: no shutdown; event 24 (overload) is.
        var control = Path.Combine(_server.Folder, "UPSStub.ctl");
        File.WriteAllText(control, "event=58\n");
        // OSRequestsAsync returns as soon as a line appears. Four seconds with an empty log
        // therefore shows that the unchosen fault started no shutdown.
        Assert.Empty(await _server.OSRequestsAsync(4));
        File.WriteAllText(control, "event=24\n");
        // Assert.Single also requires exactly one request, within ten seconds of the overload
        // event.
        Assert.EndsWith(" OSShutdown", Assert.Single(await _server.OSRequestsAsync(10)));
    }
}

public class ImmediateShutdownTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ImmediateShutdownTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task ImmediateShutdownRecordsOneRequestEvenWhenTheShutdownProgramIsMissing()
    {
        await _server.SignInWithUpsAsync();
        // Event 339's external program is set to a path that does not exist, and the shutdown must
        // still reach the OS request.
        await _server.Client.PostAsJsonAsync("/ExternalSetting/ModifySetting", new[] { new { Event = 339, ProgramPath = "/nonexistent/shutdown.sh", Timeout = 10 } });

        // A waitTime of 0 starts the shutdown at once, and exactly one OSShutdown line must
        // appear.
        Assert.Equal(0, await _server.PostFormAsync("/Shutdown/ShutdownImmediately", ("waitTime", "0")));
        Assert.EndsWith(" OSShutdown", Assert.Single(await _server.OSRequestsAsync(10)));

        // A second request while the first is in progress is refused with -1. With zero seconds,
        // OSRequestsAsync reads the log once without waiting, and after a one-second pause it must
        // still hold a single request.
        Assert.Equal(-1, await _server.PostFormAsync("/Shutdown/ShutdownImmediately", ("waitTime", "0")));
        await Task.Delay(1000);
        Assert.Single(await _server.OSRequestsAsync(0));
    }

    [Fact]
    public async Task AManualShutdownCancelledByThePowerRecoveryLeavesTheNextPowerFailureItsNormalUpsStop()
    {
        // On a server of its own: a shutdown runs to its end.
        using var server = new ServerProcess();
        await PowerFailureTests.SetUpPowerFailureAsync(server);
        // The 60-second wait keeps the manual shutdown pending while the mains fail and return, so
        // the recovery cancels it before it runs.
        Assert.Equal(0, await server.PostFormAsync("/Shutdown/ShutdownImmediately", ("waitTime", "60")));
        server.Mains(false);
        // The pauses give the server time to notice each mains change before the next one.
        await Task.Delay(2500);
        server.Mains(true);
        await Task.Delay(3000);

        // A second mains failure must lead to one OS shutdown request, driven by the power-failure
        // setup made earlier.
        server.Mains(false);
        Assert.Single(await server.OSRequestsAsync(30));
        await Task.Delay(2000);

        // The simulated UPS prints each stop request to the server's error output. The trailing
        // space in the prefix keeps "Shutdown " from also matching "ShutdownManualReboot ". A
        // plain Shutdown must appear, and the manual-reboot variant must not.
        Assert.Contains(server.ErrorLines, line => line.StartsWith("[upsstub] Shutdown "));
        Assert.DoesNotContain(server.ErrorLines, line => line.StartsWith("[upsstub] ShutdownManualReboot "));
    }
}
