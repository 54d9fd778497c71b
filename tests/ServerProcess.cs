using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Tests;

/// <summary>
/// The web server started as a user starts it: its own process, working in a fresh folder of
/// its own (Config, Logs, appsettings.json on a free loopback port, the PO texts, the UPS
/// stand-in's control file), with the native stand-ins beside the program.
/// </summary>
public sealed class ServerProcess : IDisposable
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("garbemex").FullName;
    public string Url { get; }
    public HttpClient Client { get; }
    private readonly Process _process;

    public ServerProcess()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        File.WriteAllText(Path.Combine(Folder, "appsettings.json"), "{\"Kestrel\":{\"Endpoints\":{\"Http\":{\"Url\":\"" + Url + "\"}}}}");
        var po = Path.Combine(Folder, "wwwroot", "Localization");
        Directory.CreateDirectory(po);
        foreach (var file in Directory.GetFiles(Path.Combine(SourceFolder, "003_GARBEMEX", "wwwroot", "Localization")))
        {
            File.Copy(file, Path.Combine(po, Path.GetFileName(file)));
        }
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GARBEMEX.dll"))
        {
            WorkingDirectory = Folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["UPSSTUB_CONTROL"] = Path.Combine(Folder, "UPSStub.ctl");
        info.Environment["COMMONSTUB_RECORD"] = Path.Combine(Folder, "OSRequests.log");
        _process = Process.Start(info);
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        Client = new HttpClient(new HttpClientHandler { UseCookies = true, AllowAutoRedirect = true }) { BaseAddress = new Uri(Url) };
        for (var tries = 0; ; tries++)
        {
            try
            {
                Client.GetAsync("/Header/LayoutHeader").Wait();
                break;
            }
            catch (AggregateException) when (tries < 100 && !_process.HasExited)
            {
                Thread.Sleep(300);
            }
        }
    }

    /// <summary>
    /// The repository's root: the folder above this source file's.
    /// </summary>
    public static string SourceFolder => Path.GetDirectoryName(Path.GetDirectoryName(SourceFile()));

    private static string SourceFile([CallerFilePath] string path = "") => path;

    public void Dispose()
    {
        Client.Dispose();
        _process.Kill(true);
        _process.WaitForExit();
        Directory.Delete(Folder, true);
    }
}
