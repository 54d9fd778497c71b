/*
 * Checks through the shared server fixture that changing the password, then the login ID, makes
 * the old credentials fail with -1 and the new ones succeed with 0.
 */
namespace Tests;

/// <summary>
/// User management: the password and the login ID changed through the key exchange.
/// </summary>
public class UserTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public UserTests(ServerProcess server) => _server = server;

    /// <summary>
    /// Sends exchange 1 with the login ID and password and returns its result code.
    /// </summary>
    private async Task<int> SignInAsync(string loginId, string password) =>
        (await _server.ExchangeAsync(1, new() { ["data1"] = loginId, ["data2"] = password })).GetProperty("result").GetInt32();

    [Fact]
    public async Task ChangedPasswordAndLoginIdAreTheOnesAccepted()
    {
        await _server.InitializeAndSignInAsync();

        // A wrong current password in op yields -1 and changes nothing, so the original still
        // works on the next line.
        Assert.Equal(-1, (await _server.ExchangeAsync(2, new() { ["op"] = "Wrong-pass1", ["p"] = "New-pass22" })).GetProperty("result").GetInt32());
        Assert.Equal(0, (await _server.ExchangeAsync(2, new() { ["op"] = ServerProcess.Password, ["p"] = "New-pass22" })).GetProperty("result").GetInt32());
        Assert.Equal(-1, await SignInAsync(ServerProcess.LoginId, ServerProcess.Password));
        Assert.Equal(0, await SignInAsync(ServerProcess.LoginId, "New-pass22"));

        // The rename keeps the new password, so only Boss with it signs in.
        Assert.Equal(0, (await _server.ExchangeAsync(3, new() { ["u"] = "Boss" })).GetProperty("result").GetInt32());
        Assert.Equal(-1, await SignInAsync(ServerProcess.LoginId, "New-pass22"));
        Assert.Equal(0, await SignInAsync("Boss", "New-pass22"));
        Assert.Contains("id=\"loginId\">Boss<", await _server.Client.GetStringAsync("/Users"));
    }
}
