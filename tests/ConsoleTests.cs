/*
 * Drives the console through ConsoleSession against a ServerProcess fixture and asserts on the
 * text shown on screen. ConsoleSetupTests takes a fresh server through first-run setup in the
 * console itself. ConsoleTests initializes the server and signs in over HTTP first, so each of its
 * tests starts at the login prompt of a server that is already set up, and SignIn takes it on to
 * the main menu. Tests that cut the mains switch them back on at the end, because every test in a
 * class shares one server fixture.
 */
namespace Tests;

/// <summary>
/// The console's first-run setup on a fresh server.
/// </summary>
public class ConsoleSetupTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ConsoleSetupTests(ServerProcess server) => _server = server;

    [Fact]
    public void FirstRunSetupLeadsToSignInAndTheMainMenu()
    {
        using var console = new ConsoleSession(_server);
        console.WaitFor("Login Id:");
        // The password is sent twice before the Primary Mode Init prompt can appear. Choosing 1
        // there leads to the ordinary login screen.
        console.Send("Admin", "Enter", ServerProcess.Password, "Enter", ServerProcess.Password, "Enter");
        console.WaitFor("Primary Mode Init");
        console.Send("1", "Enter");
        console.WaitFor("---Login---");
        console.Send("Admin", "Enter", ServerProcess.Password, "Enter");
        console.WaitFor("---Main Menu---");
    }
}

/// <summary>
/// The console's jobs against a set-up server: sign-in, monitor, help, logout and quit.
/// </summary>
public class ConsoleTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ConsoleTests(ServerProcess server)
    {
        _server = server;
        // Wait() blocks until setup and sign-in are done. xUnit builds the class anew for each
        // test, so this runs before every test against the shared server.
        _server.InitializeAndSignInAsync().Wait();
    }

    private ConsoleSession SignIn()
    {
        var console = new ConsoleSession(_server);
        console.WaitFor("Login Id:");
        console.Send(ServerProcess.LoginId, "Enter", ServerProcess.Password, "Enter");
        console.WaitFor("---Main Menu---");
        return console;
    }

    [Fact]
    public void AWrongPasswordIsRefusedWithItsMessageAndAskedAgain()
    {
        using var console = new ConsoleSession(_server);
        console.WaitFor("Login Id:");
        console.Send(ServerProcess.LoginId, "Enter", "Wrong-pass1", "Enter");
        console.WaitFor("User Name Or Password Incorrect");
        // The leading Enter dismisses the error message before the login id is typed again.
        console.Send("Enter", ServerProcess.LoginId, "Enter", ServerProcess.Password, "Enter");
        console.WaitFor("---Main Menu---");
    }

    [Fact]
    public void TheMonitorShowsTheSimulatedUpsValues()
    {
        using var console = SignIn();
        console.Send("1", "Enter");
        console.WaitFor("UPS-SIM1000");
        console.WaitFor("Battery Level: 100 %");
        // With mains off the simulated UPS runs on battery, and the monitor must switch to Battery
        // Output and a zero input voltage.
        _server.Mains(false);
        console.WaitFor("Battery Output");
        console.WaitFor("Input Voltage: 000.0 V");
        _server.Mains(true);
    }

    [Fact]
    public void AFunctionTestTheUpsRefusesShowsTheServersMessage()
    {
        using var console = SignIn();
        // The mains are cut before the function test is requested, so the UPS refuses it and the
        // server's refusal is shown as Unexpected Error (10).
        _server.Mains(false);
        console.Send("9", "Enter");
        console.WaitFor("2 Function Test");
        console.Send("2", "Enter");
        console.WaitFor("Unexpected Error (10)");
        _server.Mains(true);
    }

    [Fact]
    public async Task AnOutletCommentIsSavedBackAsItWas()
    {
        await _server.WaitForUpsAsync();
        // The outlet settings are saved over HTTP first, with a non-ASCII A comment. The console
        // then changes only the delay time, and the page must still show that comment unchanged.
        Assert.Equal(0, await _server.PostFormAsync("/ShutDown/SaveThreeConcentMode1Data",
            ("Id", "1"), ("OsShutdownMode", "0"), ("WaitTime", "90"), ("ConcentATime", "4"), ("ConcentBTime", "5"), ("ConcentCTime", "6"),
            ("UpsShutdownMode", "0"), ("CloseConcentATiming", "0"), ("CloseConcentBTiming", "0"), ("CloseConcentCTiming", "0"),
            ("AComments", "サーバ A+B"), ("BComments", ""), ("CComments", ""), ("OsShutdownExpectationTime", "7")));
        using var console = SignIn();
        console.Send("2", "Enter", "1", "Enter");
        console.WaitFor("Delay Time: 90 s");
        // The two backspaces clear the 90 before 60 is typed.
        console.Send("2", "Enter", "BSpace", "BSpace", "6", "0", "Enter");
        console.WaitFor("Delay Time: 60 s");
        console.Send("s");
        console.WaitFor("Shutdown Set Is Updated");
        // The web session is renewed before the page is read, because the console has meanwhile
        // signed in as the same user.
        await _server.InitializeAndSignInAsync();
        Assert.Contains("value=\"サーバ A+B\"", System.Net.WebUtility.HtmlDecode(await _server.TagAsync("/Shutdown/ShutdownDetails", "AComments")));
    }

    [Fact]
    public void HelpShowsTheVersionAndTheUps()
    {
        using var console = SignIn();
        console.Send("12", "Enter", "1", "Enter", "1", "Enter");
        console.WaitFor("Version Number:1.0.0");
        console.Send("Enter", "2", "Enter");
        console.WaitFor("Serial Number:SU0000001");
    }

    [Fact]
    public void LogoutThenQuitEndsTheConsole()
    {
        using var console = SignIn();
        console.Send("o");
        // The trailing newline makes the wait match the quit prompt as a whole screen line.
        console.WaitFor("Enter [q] to quit\n");
        console.Send("q", "Enter");
        // The session's shell echoes console-exited with the exit code once the console ends, so
        // this checks for a clean exit with code 0.
        console.WaitFor("console-exited 0");
    }
}
