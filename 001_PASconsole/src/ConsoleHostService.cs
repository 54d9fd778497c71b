using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace PAS_console;

/// <summary>
/// Sets the localizer and the chosen culture, then runs the console. Main returns right after
/// the host has started, so StartAsync does not return until the console ends.
/// </summary>
internal class ConsoleHostService : IHostedService
{
    private readonly IStringLocalizerFactory _factory;
    private readonly RequestLocalizationOptions _options;

    public ConsoleHostService(IStringLocalizerFactory factory, IOptions<RequestLocalizationOptions> options)
    {
        _factory = factory;
        _options = options.Value;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        var culture = _options.DefaultRequestCulture;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = culture.Culture;
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = culture.UICulture;
        CommonDefine.g_localizer = _factory.Create(typeof(Program));
        await Program.Run();
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
