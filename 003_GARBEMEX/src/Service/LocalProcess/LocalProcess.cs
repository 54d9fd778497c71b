using System.Diagnostics;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Service.LocalProcess
{
    /// <summary>
    /// Runs programs on this machine: the external program of a UPS event, and the script of a
    /// smart task through an interactive shell whose output ReadControl collects.
    /// </summary>
    public class LocalProcess
    {
        public string Message { get; set; } = string.Empty;
        public string EndSign { get; set; } = string.Empty;
        public bool IsRunning = false;
        public StreamReader SR = null!;
        public StreamReader ER = null!;
        public object MessageLock = new object();
        private readonly Semaphore _pool = new Semaphore(0, int.MaxValue);

        /// <summary>
        /// Starts the program; a timeout above 0 (seconds) waits that long for its end.
        /// </summary>
        public static void RunProcess(string path, int timeout)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            try
            {
                using var process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = false });
                if (process != null && timeout > 0)
                {
                    process.WaitForExit(timeout * 1000);
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // A program that can't be started is skipped: the shutdown goes on without it.
            }
        }

        /// <summary>
        /// Sends each script line to a local shell once the prompt before it has been read, then
        /// the last line, and waits for the end prompt; all within the task's timeout.
        /// </summary>
        public AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
        {
            var lines = task.Script.Scripts.OrderBy(s => s.Order).ToList();
            if (lines.Count == 0)
            {
                return AppError.ScriptNotFound;
            }
            TaskManager.ConvertParameter(lines, param);
            var info = OperatingSystem.IsWindows()
                ? new ProcessStartInfo("cmd.exe")
                : new ProcessStartInfo("/bin/sh", "-c \"exec /bin/sh -i 2>&1\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = info.RedirectStandardOutput = info.RedirectStandardError = true;
            using var process = Process.Start(info);
            if (process == null)
            {
                return AppError.SystemError;
            }
            SR = process.StandardOutput;
            ER = process.StandardError;
            IsRunning = true;
            var control = new ReadControl(this);
            new Thread(control.Read) { IsBackground = true }.Start();
            new Thread(control.ReadError) { IsBackground = true }.Start();

            var deadline = DateTime.Now.AddSeconds(task.Timeout);
            var newLine = SmartTaskController.NewLineStr[(NewLineCode)task.Target.NewLine];
            var ret = AppError.Success;
            EndSign = lines[0].Prompt;
            for (int i = 0; i <= lines.Count; i++)
            {
                var left = (int)(deadline - DateTime.Now).TotalMilliseconds;
                if (left <= 0 || !_pool.WaitOne(left))
                {
                    ret = AppError.Timeout;
                    break;
                }
                if (i == lines.Count)
                {
                    break;
                }
                EndSign = i + 1 < lines.Count ? lines[i + 1].Prompt : task.Script.EndPrompt;
                process.StandardInput.Write(lines[i].Content + newLine);
                process.StandardInput.Flush();
            }
            IsRunning = false;
            process.StandardInput.Close();
            if (!process.WaitForExit(1000))
            {
                process.Kill(true);
            }
            return ret;
        }

        public string GetResult()
        {
            lock (MessageLock)
            {
                return Message;
            }
        }

        public void ReleaseOne()
        {
            _pool.Release();
        }
    }
}
