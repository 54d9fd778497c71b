/*
 * Runs the stored tasks for a trigger, and for shutdown also runs the configured shutdown program.
 * Under DbLock it reads the task rows for the trigger, with their target and scripts, plus the
 * first ScriptParameter row. Each task then runs on its own thread-pool task, and the caller waits
 * for all of them. RunTask chooses SSH, Telnet or a local process from the target's ConnectionType
 * and OSType and logs each step under one process id. On shutdown, an unnamed row supplies a start
 * delay shown as a countdown, and a shared counter guarded by countLock drives the
 * "remaining/total" text on the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Models.SmartTaskData;
using GARBEMEX.Service.LocalProcess;
using GARBEMEX.Service.Logger;
using GARBEMEX.Service.SSH;
using GARBEMEX.Service.Telnet;

namespace GARBEMEX.Service
{
    public class TaskManager
    {
        /// <summary>
        /// Replaces the placeholders $Data1 to $Data9 in each script's Content, in place, with the
        /// matching param value. A null param changes nothing. A null or empty value leaves its
        /// placeholder as literal text. For example, Data2 = "eth0" turns "ip link show $Data2"
        /// into "ip link show eth0". Passes run in order 1 to 9, so a value inserted for $Data1
        /// that itself contains "$Data5" is replaced again in the fifth pass.
        /// </summary>
        public static void ConvertParameter(List<ScriptInfo> scripts, ScriptParameter param)
        {
            if (param == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(param.Data1) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data1"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data1", param.Data1);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data2) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data2"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data2", param.Data2);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data3) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data3"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data3", param.Data3);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data4) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data4"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data4", param.Data4);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data5) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data5"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data5", param.Data5);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data6) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data6"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data6", param.Data6);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data7) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data7"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data7", param.Data7);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data8) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data8"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data8", param.Data8);
                    }
                }
            }
            if (string.IsNullOrEmpty(param.Data9) == false)
            {
                for (int i = 0; i < scripts.Count(); i++)
                {
                    if (scripts[i].Content.Contains("$Data9"))
                    {
                        scripts[i].Content = scripts[i].Content.Replace("$Data9", param.Data9);
                    }
                }
            }
        }

#pragma warning disable CA1416
        /// <summary>
        /// Reads the ExternalSetting row whose Event is Shutdown and runs its program with its
        /// Timeout. With no such row, nothing runs. SingleOrDefault throws if more than one row
        /// matches, and that exception ends up in the task this method runs on.
        /// </summary>
        private static void shutdownProcess()
        {
            PowerAttendant.Models.ExternalSetting? setting = null;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    setting = context.ExternalSetting.SingleOrDefault(x => x.Event == Word.Shutdown);
                }
            }
            if (setting != null)
            {
                LocalProcess.LocalProcess.RunProcess(setting.ProgramPath ?? string.Empty, setting.Timeout);
            }
        }

        /// <summary>
        /// Runs the shutdown-trigger tasks concurrently with the shutdown program and blocks until
        /// all have ended. An optional start delay comes first, and the tray icon shows progress
        /// throughout.
        /// </summary>
        public static void ExecuteTaskForShutdownTrigger()
        {
            List<Task> tasklist = new List<Task>();
            List<SmartTaskData>? taskdata = null;
            ScriptParameter param = null;
            int count;
            int total;
            object countLock;

            // Every database read in this class holds DbLock while its context is alive, so the
            // reads do not overlap with other holders of the lock.
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        // The Include calls load Target, Script and Script.Scripts now, because
                        // RunTask reads them after this context has been disposed.
                        taskdata = context.SmartTaskDatas.Where(sm => sm.TriggerId == (int)TriggerType.Shutdown).Include(sm => sm.Target).Include(sm => sm.Script).Include(sm => sm.Script.Scripts).ToList();
                        param = context.ScriptParameters.FirstOrDefault();
                    }
                    catch
                    {
                        // The shutdown program still runs alone below, after the lock is released,
                        // even though the tasks could not be read.
                        taskdata = null;
                    }
                }
            }
            if (taskdata != null && taskdata.Count() > 0)
            {
                // A row with an empty Name only marks the delay. Only its StartDelay is used, it
                // is removed before the tasks start, and RunTask would skip it anyway.
                SmartTaskData? delayTask = taskdata.Where((SmartTaskData st) => { return string.IsNullOrEmpty(st.Name); }).FirstOrDefault();
                int delay = 0;
                if (delayTask != null)
                {
                    delay = delayTask.StartDelay;
                }
                IconManager manager = IconManager.GetInstance();
                if (delay > 0)
                {
                    string delayStr = (string)CommonDefine.Localizer[LocalizationDefine[Word.ShutdownDelayTask]] + Environment.NewLine + Environment.NewLine + (string)CommonDefine.Localizer[LocalizationDefine[Word.RemainingTime]];
                    manager.SendIconEvent(IconManager.IconEvent.DisplayText, delayStr);
                    int left = delay;
                    // Splits the delay in seconds into hours, minutes and seconds. For example,
                    // 3725 gives 3725/3600 = 1, (125)/60 = 2 and 3725 % 60 = 5, so the icon shows
                    // "01:02:05".
                    TimeSpan remainingTimeSpan = new TimeSpan(left / 3600, (left % 3600) / 60, left % 60);
                    string displayText = string.Format("{0:00}:{1:00}:{2:00}", remainingTimeSpan.Hours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
                    manager.SendIconEvent(IconManager.IconEvent.DisplayTime, displayText);
                }
                if (delayTask != null)
                {
                    if (delay > 0)
                    {
                        // Blocks this thread for the whole delay before any task or the shutdown
                        // program starts. The time shown is not refreshed during the wait.
                        Thread.Sleep(delay * 1000);
                    }
                    // Removed here so the delay marker is not counted in total and never gets a
                    // task of its own.
                    taskdata.Remove(delayTask);
                    manager.SendIconEvent(IconManager.IconEvent.HideTime, "");
                }
                string message = (string)CommonDefine.Localizer[LocalizationDefine[Word.TaskRunning]] + Environment.NewLine + Environment.NewLine + (string)CommonDefine.Localizer[LocalizationDefine[Word.RemainingTask]];
                manager.SendIconEvent(IconManager.IconEvent.DisplayText, message);
                // count starts equal to total and is decremented by each finishing RunTask. All
                // lambdas share this one captured variable through ref, so every decrement lands
                // on the same value.
                count = total = taskdata.Count();
                countLock = new object();
                manager.SendIconEvent(IconManager.IconEvent.DisplayText2, count + "/" + total);

                foreach (SmartTaskData task in taskdata)
                {
                    // Each loop iteration captures its own task variable, so every Task.Run works
                    // on a different row.
                    tasklist.Add(Task.Run(() => { return RunTask(task, param, total, ref count, countLock); }));
                }
            }
            // The shutdown program starts whether or not any tasks loaded, and it runs alongside
            // the tasks rather than after them.
            Task? shutdownTask = Task.Run(shutdownProcess);
            if (shutdownTask != null)
            {
                tasklist.Add(shutdownTask);
            }

            if (tasklist.Count > 0)
            {
                try
                {
                    // WaitAll returns only after every task has ended, even if some faulted, and
                    // only then throws the AggregateException.
                    Task.WaitAll(tasklist.ToArray());
                }
                catch (AggregateException)
                {
                    // A task that threw has ended with its fault; the shutdown goes on.
                }
            }
        }

        /// <summary>
        /// Runs all tasks for the given trigger in parallel and blocks until they end, without a
        /// delay marker or icon updates. If loading fails, nothing runs. An exception from a task
        /// leaves WaitAll as an AggregateException, which this method does not catch.
        /// </summary>
        public static void ExecuteTaskForTrigger(TriggerType trigger)
        {
            List<Task> tasklist = new List<Task>();
            List<SmartTaskData>? taskdata = null;
            ScriptParameter param = null;

            lock (MvcGARBEMEXContext.DbLock)
            {
                using (MvcGARBEMEXContext context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    try
                    {
                        taskdata = context.SmartTaskDatas.Where(sm => sm.TriggerId == (int)trigger).Include(sm => sm.Target).Include(sm => sm.Script).Include(sm => sm.Script.Scripts).ToList();
                        param = context.ScriptParameters.FirstOrDefault();
                    }
                    catch
                    {
                    }
                }
            }
            if (taskdata != null && taskdata.Count() > 0)
            {
                foreach (SmartTaskData task in taskdata)
                {
                    // Rows with an empty Name return Success at once inside RunTask.
                    tasklist.Add(Task.Run(() => { return RunTask(task, param); }));
                }

                Task.WaitAll(tasklist.ToArray());
            }
        }
#pragma warning restore CA1416

        /// <summary>
        /// Runs one task and fills res instead of writing the task log, with no start or end waits.
        /// SSH2 with an unrecognised OSType uses WinSSH. Telnet with an unrecognised OSType uses
        /// LinuxTelnet. Any other ConnectionType runs a local process. Only the SSH branches set
        /// res.errormessage.
        /// </summary>
        public static AppError Run(SmartTaskData task, SmartTaskController.SmartTaskResult res, ScriptParameter param)
        {
            AppError ret = AppError.Success;

            if (task.Target.ConnectionType == (int)ConnectionType.SSH2)
            {
                if (task.Target.OSType == (int)OSType.Windows)
                {
                    WinSSH ssh = new WinSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    res.message = ssh.GetResult();
                    res.result = (int)ret;
                    res.errormessage = ssh.ErrorMessage;
                }
                else if (task.Target.OSType == (int)OSType.Linux)
                {
                    LinuxSSH ssh = new LinuxSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    res.message = ssh.GetResult();
                    res.result = (int)ret;
                    res.errormessage = ssh.ErrorMessage;
                }
                else
                {
                    WinSSH ssh = new WinSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    res.message = ssh.GetResult();
                    res.result = (int)ret;
                    res.errormessage = ssh.ErrorMessage;
                }
            }
            else if (task.Target.ConnectionType == (int)ConnectionType.Telnet)
            {
                if (task.Target.OSType == (int)OSType.Windows)
                {
                    WinTelnet telnet = new WinTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    res.message = telnet.Message;
                    res.result = (int)ret;
                }
                else if (task.Target.OSType == (int)OSType.Linux)
                {
                    LinuxTelnet telnet = new LinuxTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    res.message = telnet.Message;
                    res.result = (int)ret;
                }
                else
                {
                    LinuxTelnet telnet = new LinuxTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    res.message = telnet.Message;
                    res.result = (int)ret;
                }
            }
            else
            {
                LocalProcess.LocalProcess process = new LocalProcess.LocalProcess();
                ret = process.ExecuteScriptInteractive(task, param);
                res.message = process.GetResult();
                res.result = (int)ret;
            }

            return ret;
        }

        /// <summary>
        /// Runs one task with full logging. The log gets these steps in order: task start, an
        /// optional start wait, script start, execution, script finish with the result code, the
        /// script output, an optional end wait, and task finish. Rows with an empty Name do nothing
        /// and report Success. StartDelay and WaitTime are in seconds and block the calling thread.
        /// </summary>
        public static AppError RunTask(SmartTaskData task, ScriptParameter param)
        {
            if (string.IsNullOrEmpty(task.Name))
            {
                return AppError.Success;
            }
            string processId = string.Empty;
            string result;
            string? errormessage = null;
            TaskFlow taskflow = new TaskFlow();

            taskflow.DateTime = DateTime.Now;
            taskflow.Message = LocalizationDefine[Word.TaskStart];
            // LoggingTask fills processId by ref. Every later log entry for this run passes that
            // id so the entries are grouped together.
            Logger.Logger.LoggingTask(task.Name, taskflow, ref processId);

            if (task.StartDelay > 0)
            {
                taskflow = new TaskFlow();
                taskflow.DateTime = DateTime.Now;
                taskflow.Message = LocalizationDefine[Word.TaskStartWaiting];
                Logger.Logger.LoggingTaskFlow(taskflow, processId);
                // StartDelay is in seconds. For example, 5 gives Task.Delay(5000), waited
                // synchronously.
                Task.Delay(task.StartDelay * 1000).Wait();
            }

            taskflow = new TaskFlow();
            taskflow.DateTime = DateTime.Now;
            taskflow.Message = LocalizationDefine[Word.ScriptStart];
            Logger.Logger.LoggingTaskFlow(taskflow, processId);

            AppError ret = AppError.Success;

            if (task.Target.ConnectionType == (int)ConnectionType.SSH2)
            {
                if (task.Target.OSType == (int)OSType.Windows)
                {
                    WinSSH ssh = new WinSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    result = ssh.GetResult();
                    errormessage = ssh.ErrorMessage;
                }
                else if (task.Target.OSType == (int)OSType.Linux)
                {
                    LinuxSSH ssh = new LinuxSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    result = ssh.GetResult();
                    errormessage = ssh.ErrorMessage;
                }
                else
                {
                    WinSSH ssh = new WinSSH();
                    ret = ssh.ExecuteScriptInteractive(task, param);
                    result = ssh.GetResult();
                    errormessage = ssh.ErrorMessage;
                }
            }
            else if(task.Target.ConnectionType == (int)ConnectionType.Telnet)
            {
                if (task.Target.OSType == (int)OSType.Windows)
                {
                    WinTelnet telnet = new WinTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    result = telnet.Message;
                }
                else if (task.Target.OSType == (int)OSType.Linux)
                {
                    LinuxTelnet telnet = new LinuxTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    result = telnet.Message;
                }
                else
                {
                    LinuxTelnet telnet = new LinuxTelnet();
                    ret = telnet.ExecuteScriptInteractive(task, param);
                    result = telnet.Message;
                }
            }
            else
            {
                LocalProcess.LocalProcess process = new LocalProcess.LocalProcess();
                ret = process.ExecuteScriptInteractive(task, param);
                result = process.Message;
            }

            taskflow = new TaskFlow();
            taskflow.DateTime = DateTime.Now;
            taskflow.Message = LocalizationDefine[Word.ScriptFinish];
            // errormessage is set only in the SSH branches, so Telnet and local runs log null
            // here.
            Logger.Logger.LoggingTaskFlow(taskflow, processId, ret, errormessage);
            Logger.Logger.LoggingScript(result, processId);

            if (task.WaitTime > 0)
            {
                taskflow = new TaskFlow();
                taskflow.DateTime = DateTime.Now;
                taskflow.Message = LocalizationDefine[Word.TaskEndWaiting];
                Logger.Logger.LoggingTaskFlow(taskflow, processId);
                Task.Delay(task.WaitTime * 1000).Wait();
            }

            taskflow = new TaskFlow();
            taskflow.DateTime = DateTime.Now;
            taskflow.Message = LocalizationDefine[Word.TaskFinish];
            Logger.Logger.LoggingTaskFlow(taskflow, processId);

            return ret;
        }

        /// <summary>
        /// Runs the task, then decrements the shared counter and shows "count/total" on the icon.
        /// The decrement happens whatever the result, so failed tasks also count as done. The
        /// decrement and the display share one lock, so two tasks finishing together show
        /// consecutive values. For example, with total = 4, the first finisher shows "3/4".
        /// </summary>
        public static AppError RunTask(SmartTaskData task, ScriptParameter param, int total, ref int count, object countLock)
        {
            AppError ret;

            ret = RunTask(task, param);

            lock (countLock)
            {
                count--;
#pragma warning disable CA1416
                IconManager manager = IconManager.GetInstance();
                manager.SendIconEvent(IconManager.IconEvent.DisplayText2, count + "/" + total);
#pragma warning restore CA1416
            }

            return ret;
        }
    }
}
