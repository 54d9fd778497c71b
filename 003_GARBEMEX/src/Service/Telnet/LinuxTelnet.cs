/*
 * Runs a task's scripts over Telnet by driving a native telnet handle while a separate read thread
 * consumes output. It retries the TCP connection until the task timeout and creates the handle.
 * The handle is registered in the shared Clients map and a ReadControl thread is started. The
 * exchange is driven by prompts: wait for the first script's prompt, optionally log in, send each
 * script, wait for the next script's prompt, and after the last script wait for EndPrompt. One
 * timeout budget covers the whole exchange, and cleanup in finally stops the reader before the
 * handle is freed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Models.SmartTaskData;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;

namespace GARBEMEX.Service.Telnet
{
    public class LinuxTelnet : Telnet
    {
        /// <summary>
        /// Returns ScriptNotFound when there are no scripts, ConnectionTimeoutError when the TCP
        /// connection never succeeds, and SystemError when the handle cannot be created. Otherwise
        /// it returns Timeout, AuthenticationError, ConnectionError or Success from the exchange.
        /// </summary>
        public override AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
        {
#pragma warning disable CA1416
            Target target = task.Target!;
            Script script = task.Script!;
            // Task.Timeout is in seconds. For example, 30 gives 30000 ms, shared by connecting,
            // logging in and every script.
            int timeout = task.Timeout! * 1000;
            // Masking the sign bit keeps start non-negative even after Environment.TickCount wraps
            // to negative values.
            int start = Environment.TickCount & Int32.MaxValue;
            int elapsed = 0;
            if (script.Scripts!.Count == 0)
            {
                return AppError.ScriptNotFound;
            }

            Client = new TcpClient();

            while (true)
            {
                // start and elapsed are passed by ref to IsTimeout, and every later wait uses
                // timeout minus elapsed as its limit.
                if (IsTimeout(ref start, ref elapsed, timeout))
                {
                    return AppError.ConnectionTimeoutError;
                }
                try
                {
                    // Each attempt is bounded by the remaining budget. Exceptions from a refused
                    // or failed attempt are ignored so the loop retries after 100 ms until it
                    // connects or the budget runs out.
                    Client.ConnectAsync(target.TargetAddress, target.TargetPort).Wait(timeout - elapsed);
                }
                catch (Exception)
                {
                }
                if (Client.Connected)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            Stream = Client.GetStream();
            LoginPrompt = ":";
            PasswordPrompt = ":";
            TelnetHandle = TelnetLib.LinuxInitTelnetHandle();
            if (TelnetHandle == IntPtr.Zero)
            {
                // The error code is read before anything else can overwrite it. It is logged only
                // on Windows, where the event log exists.
                int errno = Marshal.GetLastWin32Error();
                if (OperatingSystem.IsWindows())
                {
                    ApplicationLogger.OutputEventLog($"[telnet_new]SystemError: {errno}", EventLogEntryType.Error, -1);
                }
                Stream.Close();
                Client.Close();

                return AppError.SystemError;
            }

            AppError ret = AppError.Success;
            Stream.ReadTimeout = 100;
            try
            {
#pragma warning disable SYSLIB0001
                // Script text uses the target's code page, falling back to UTF-8 if it cannot be
                // loaded. The login ID and password below are always encoded as UTF-8, whatever
                // Enc is.
                Enc = Encoding.GetEncoding(target.CharacterType);
            }
            catch
            {
                Enc = Encoding.GetEncoding(Encoding.UTF8.CodePage);
            }
#pragma warning restore SYSLIB0001
            lock (ClientsLock)
            {
                Clients.Add(TelnetHandle, this);
            }

            var rud = new ReadControl(this);
            IsRunning = true;
            // This ordered list is what ConvertParameter rewrites and what the loop sends, so
            // Order decides the send order.
            var scripts = script.Scripts!.OrderBy((s) => s.Order).ToList();
            var readThread = new Thread(rud.Read);

            try
            {
                // The first prompt is expected before anything is sent.
                EndSign = scripts.ElementAt(0).Prompt;
                if (!string.IsNullOrEmpty(target.TargetHeader))
                {
                    IsLogin = true;
                }
                readThread.Start();
                if (IsTimeout(ref start, ref elapsed, timeout))
                {
                    ret = AppError.Timeout;
                }
                else
                {
                    // A false result from WaitOne is treated as a timeout, as in every wait below.
                    if (!WaitOne(timeout - elapsed))
                    {
                        ret = AppError.Timeout;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(target.TargetHeader))
                        {
                            // ログイン(ログインユーザIDを送る)
                            byte[] bLoginId = System.Text.Encoding.UTF8.GetBytes(target.TargetHeader + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine!]);
                            Stream.WriteTimeout = timeout - elapsed;
                            lock (TelnetLock)
                            {
                                TelnetLib.telnet_send(TelnetHandle, bLoginId, bLoginId.Length);
                            }
                            if (IsTimeout(ref start, ref elapsed, timeout))
                            {
                                ret = AppError.Timeout;
                                goto errOut;
                            }

                            if (!WaitOne(timeout - elapsed))
                            {
                                ret = AppError.Timeout;
                                goto errOut;
                            }

                            // ログイン(パスワードを送る)
                            byte[] bLoginPass = System.Text.Encoding.UTF8.GetBytes(target.TargetData + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine!]);
                            Stream.WriteTimeout = timeout - elapsed;
                            lock (TelnetLock)
                            {
                                TelnetLib.telnet_send(TelnetHandle, bLoginPass, bLoginPass.Length);
                            }
                            if (IsTimeout(ref start, ref elapsed, timeout))
                            {
                                ret = AppError.Timeout;
                                goto errOut;
                            }

                            if (!WaitOne(timeout - elapsed))
                            {
                                ret = AppError.Timeout;
                                goto errOut;
                            }
                            // IsLoginSuccess is checked only after both the ID and the password
                            // have been sent. If it is false, the run ends with
                            // AuthenticationError.
                            if (!IsLoginSuccess)
                            {
                                ret = AppError.AuthenticationError;
                                goto errOut;
                            }
                        }

                        // スクリプト送信
                        if (scripts != null)
                        {
                            TaskManager.ConvertParameter(scripts, param);
                            bool cancel = false;
                            // Sends every script except the last. Before sending script no,
                            // EndSign becomes the prompt of script no+1, so each wait expects the
                            // next script's prompt. For example, with scripts A, B and C: send A
                            // and wait for B's prompt, send B and wait for C's prompt, then the
                            // last part sends C and waits for EndPrompt. With a single script, the
                            // loop is skipped.
                            for (int no = 0; no < scripts.Count() - 1; no++)
                            {
                                EndSign = scripts.ElementAt(no + 1).Prompt;
                                Stream.WriteTimeout = timeout - elapsed;
                                byte[] buffer = Enc.GetBytes(scripts.ElementAt(no).Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine!]);
                                lock (TelnetLock)
                                {
                                    TelnetLib.telnet_send(TelnetHandle, buffer, buffer.Length);
                                }

                                if (IsTimeout(ref start, ref elapsed, timeout))
                                {
                                    ret = AppError.Timeout;
                                    cancel = true;
                                    break;
                                }

                                if (!WaitOne(timeout - elapsed))
                                {
                                    ret = AppError.Timeout;
                                    cancel = true;
                                    break;
                                }
                            }
                            if (!cancel)
                            {
                                EndSign = script.EndPrompt;
                                byte[] bfinal = Enc.GetBytes(scripts.LastOrDefault()!.Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine!]);
                                Stream.WriteTimeout = timeout - elapsed;
                                lock (TelnetLock)
                                {
                                    TelnetLib.telnet_send(TelnetHandle, bfinal, bfinal.Length);
                                }

                                if (IsTimeout(ref start, ref elapsed, timeout))
                                {
                                    ret = AppError.Timeout;
                                }
                                else if (!WaitOne(timeout - elapsed))
                                {
                                    ret = AppError.Timeout;
                                }
                            }
                        }
                    }
                }
            // The goto jumps here from the login checks to skip the scripts. The finally block
            // still runs.
            errOut: ;

            }
            catch (IOException)
            {
                // An IOException becomes Timeout when the last error code is 10060, and
                // ConnectionError otherwise.
                if (Marshal.GetLastWin32Error() == 10060)
                {
                    ret = AppError.Timeout;
                }
                else
                {
                    ret = AppError.ConnectionError;
                }
            }
            finally
            {
                // IsRunning is cleared before the stream closes so that the read thread stops. Join
                // waits for that thread before the handle is freed and removed from Clients.
                IsRunning = false;
                Stream.Close();
                Client.Close();
                if (readThread.IsAlive)
                {
                    readThread.Join();
                }
                lock (ClientsLock)
                {
                    // The handle is freed and removed from Clients inside one ClientsLock section,
                    // so other code holding that lock never finds the handle registered after it
                    // has been freed.
                    TelnetLib.telnet_free(TelnetHandle);
                    Clients.Remove(TelnetHandle);
                }
            }

            return ret;
        }
#pragma warning restore CA1416

    }
}
