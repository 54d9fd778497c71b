/*
 * Both tests share one server that was never initialized or signed in. The root path must come
 * back as the first-run page, and an Ajax request to a protected page must get 401.
 */
using System.Net;

namespace Tests;

/// <summary>
/// The server's start: a fresh Config gets its tables and seed rows, and the first-run page.
/// </summary>
public class ServerStartTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ServerStartTests(ServerProcess server) => _server = server;

    [Fact]
    public async Task FreshConfigAnswersTheInitializationPage()
    {
        var response = await _server.Client.GetAsync("/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The client follows redirects, so this check shows the page was served at the root itself
        // and not at the end of a redirect.
        Assert.Equal("/", response.RequestMessage.RequestUri.LocalPath);
        Assert.Contains("id=\"initializeBtn\"", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AnAjaxRequestWithoutSignInAnswers401()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/Privilege");
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");

        var response = await _server.Client.SendAsync(request);

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
