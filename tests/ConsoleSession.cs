using System.Diagnostics;

namespace Tests;

/// <summary>
/// The console run as a user runs it: in a terminal (tmux), from the server's folder, typed at
/// and read from the screen.
/// </summary>
public sealed class ConsoleSession : IDisposable
{
    private readonly string _name = "console" + Guid.NewGuid().ToString("N")[..8];

    public ConsoleSession(ServerProcess server)
    {
        Tmux("new-session", "-d", "-s", _name, "-x", "120", "-y", "50", "-c", server.Folder,
            $"dotnet {Path.Combine(AppContext.BaseDirectory, "PASconsole.dll")}; echo console-exited $?; sleep 30");
    }

    /// <summary>
    /// Types the keys (tmux key names, e.g. "Enter", "Escape"), one after another.
    /// </summary>
    public void Send(params string[] keys)
    {
        foreach (var key in keys)
        {
            Tmux("send-keys", "-t", _name, key);
            Thread.Sleep(300);
        }
    }

    /// <summary>
    /// Waits until the screen shows the text, and returns the screen.
    /// </summary>
    public string WaitFor(string text, int seconds = 20)
    {
        var screen = "";
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end && !screen.Contains(text); Thread.Sleep(300))
        {
            screen = Tmux("capture-pane", "-p", "-t", _name, "-S", "-200");
        }
        Assert.Contains(text, screen);
        return screen;
    }

    private static string Tmux(params string[] args)
    {
        var info = new ProcessStartInfo("tmux") { RedirectStandardOutput = true };
        foreach (var arg in args)
        {
            info.ArgumentList.Add(arg);
        }
        using var process = Process.Start(info);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    public void Dispose() => Tmux("kill-session", "-t", _name);
}
