/*
 * Runs a task's ordered script lines through an interactive SSH shell by calling SSHLib natives,
 * waiting after each line for the prompt the next line expects. ConnectToServer in the base class
 * opens the session. This method then authenticates, opens a channel, registers it in the shared
 * sshs map and hooks the static data and EOF callbacks, which release the semaphore when received
 * text ends with EndSign. A ReadControl thread polls the channel while this thread writes lines
 * and blocks in WaitOne. One tick/total pair charges every wait against a single overall timeout,
 * and nested finally blocks free the channel before the session.
 */
using System.Runtime.InteropServices;

using GARBEMEX.Common;
using GARBEMEX.Models.SmartTaskData;
using GARBEMEX.Controllers;

namespace GARBEMEX.Service.SSH;

//SSHIOModule.cppで実装している処理を呼び出すクラス
public class LinuxSSH : SSH
{

    public override unsafe AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
    {
        // Interactive makes the callbacks match EndSign and release the semaphore; when it is
        // false they only append to Message.
        this.Interactive = true;
        var rc = 0;

        var target = task.Target;//接続先
        var script = task.Script;//送信スクリプト
        // Task.Timeout is in seconds and every wait below is in milliseconds, so 30 becomes 30000.
        int timeout = task.Timeout * 1000;

        // Masking the sign bit keeps the count non-negative, which lets IsTimeout spot a wrap by a
        // negative difference.
        int tick = System.Environment.TickCount & Int32.MaxValue;

        // A failed connect has already freed the session, and returning before the try keeps the
        // outer finally from freeing it again.
        var sshErr = ConnectToServer(target, task.Timeout);
        if (sshErr != AppError.Success)
            return sshErr;

        try
        {
            // TargetHeader is passed as the user and TargetData as the password. With no header,
            // no userauth call is made and the channel is opened on the session as connected.
            if (!string.IsNullOrEmpty(target.TargetHeader))
            {
                var idb = System.Text.Encoding.UTF8.GetBytes(target.TargetHeader + "\0");
                if (string.IsNullOrEmpty(target.TargetData))
                {
                    rc = SSHLib.ssh_userauth_none(this.session, idb);
                }
                else
                {
                    var pwb = System.Text.Encoding.UTF8.GetBytes(target.TargetData + "\0");
                    rc = SSHLib.ssh_userauth_password(this.session, idb, pwb);
                }
                // Any non-zero result is a failure; later steps are skipped, but the session is
                // still disconnected and freed in the outer finally.
                if (rc != 0)
                {
                    sshErr = AppError.AuthenticationError;
                }
            }

            if (sshErr == AppError.Success)
            {
                // A null channel is reported as AuthenticationError and records no ErrorMessage.
                this.channel = SSHLib.ssh_channel_new(this.session);
                if (this.channel == IntPtr.Zero)
                {
                    sshErr = AppError.AuthenticationError;
                }
                else
                {
                    //open channel
                    rc = SSHLib.ssh_channel_open_session(this.channel);
                    if (rc != SSHLib.SSH_OK)
                    {
                        sshErr = AppError.SSHError;
                        this.ErrorMessage = this.GetSshError(this.session);

                        SSHLib.ssh_channel_free(this.channel);
                    }
                    else
                    {
                        // Registration must come before the callbacks are set, because
                        // channel_data_callback finds this instance through its channel key; the
                        // inner finally removes it.
                        lock (sshLock)
                        {
                            sshs.Add(this.channel, this);
                        }

                        // size must be the struct's byte size. Both function pointers target
                        // static UnmanagedCallersOnly methods, which find the instance by their
                        // channel argument.
                        ssh_channel_callbacks_struct cb;
                        cb = new ssh_channel_callbacks_struct();
                        cb.size = (nuint)Marshal.SizeOf(cb);
                        cb.userdata = this.channel;
                        cb.channel_data_function = &channel_data_callback;
                        cb.channel_eof_function = &channel_eof_callback;

                        // The thread is created here so the finally can test it, but it starts
                        // only once the shell is up; a thread that never started is not alive, so
                        // no Join happens.
                        var readThread = new ReadControl(this);
                        this.IsRunning = true;
                        var telnetThread = new System.Threading.Thread(readThread.Read);

                        try
                        {
                            rc = SSHLib.ssh_set_channel_callbacks(this.channel, ref cb);
                            if (rc != SSHLib.SSH_OK)
                            {
                                sshErr = AppError.SSHError;
                                this.ErrorMessage = this.GetSshError(this.session);

                            }
                            else
                            {
                                // Lines are sent by Order, and each line's Prompt is the text that
                                // must arrive before that line is written.
                                var ScriptLines = task.Script.Scripts.OrderBy(s => s.Order).ToList();
                                if (ScriptLines.Count > 0)
                                {
                                    // 変数変換
                                    TaskManager.ConvertParameter(ScriptLines, param);

                                    // Before any write, the shell's greeting must end with the
                                    // first line's prompt.
                                    this.EndSign = ScriptLines.ElementAt(0).Prompt;
                                    // Asks for an 80x24 pseudo-terminal of type "tty",
                                    // zero-terminated for the native call.
                                    var strPtyTerminal = "tty\0";
                                    /* pty */
                                    rc = SSHLib.ssh_channel_request_pty_size(
                                        this.channel, System.Text.Encoding.ASCII.GetBytes(strPtyTerminal), 80, 24);
                                    if (rc != SSHLib.SSH_OK)
                                    {
                                        sshErr = AppError.SSHError;
                                        this.ErrorMessage = this.GetSshError(this.session);
                                    }
                                    else
                                    {
                                        /* shell */
                                        rc = SSHLib.ssh_channel_request_shell(this.channel);
                                        if (rc != SSHLib.SSH_OK)
                                        {
                                            sshErr = AppError.SSHError;
                                            this.ErrorMessage = this.GetSshError(this.session);
                                        }
                                        else
                                        {
                                            telnetThread.Start();

                                            // total holds the milliseconds used so far, and each
                                            // IsTimeout call adds the time elapsed since its last
                                            // call.
                                            int total = 0;
                                            bool bTimeOut = false;

                                            // タスクの実行
                                            if (IsTimeout(ref tick, ref total, timeout))
                                            {
                                                sshErr = AppError.Timeout;
                                            }
                                            else if (!this.WaitOne(timeout - total))
                                            {
                                                sshErr = AppError.Timeout;
                                            }
                                            else
                                            {
                                                // Each pass sends line i and then waits for line
                                                // i+1's prompt. The last line is sent after the loop
                                                // so it can wait for EndPrompt instead. With lines
                                                // A, B and C: send A and wait for B's prompt, send B
                                                // and wait for C's prompt, then send C and wait for
                                                // EndPrompt.
                                                for (int i = 0; i < ScriptLines.Count() - 1; i++)
                                                {
                                                    // EndSign is set before the write because the reply
                                                    // can reach the callback before WaitOne is entered.
                                                    this.EndSign = ScriptLines.ElementAt(i + 1).Prompt;

                                                    // Content is encoded with Enc and followed by the
                                                    // newline sequence that target.NewLine selects.
                                                    var sendBytes = this.Enc.GetBytes(ScriptLines.ElementAt(i).Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                                                    // channelLock keeps this write from overlapping the
                                                    // read thread's poll of the same channel.
                                                    lock (this.channelLock)
                                                    {
                                                        rc = SSHLib.ssh_channel_write(this.channel, sendBytes, sendBytes.Length);
                                                    }
                                                    // A negative result is a write error; bTimeOut then
                                                    // stands for any failure that must skip the final
                                                    // line.
                                                    if (rc < 0)
                                                    {
                                                        sshErr = AppError.SSHError;
                                                        this.ErrorMessage = this.GetSshError(this.session);

                                                        bTimeOut = true;
                                                        break;
                                                    }
                                                    if (IsTimeout(ref tick, ref total, timeout))
                                                    {
                                                        sshErr = AppError.Timeout;
                                                        bTimeOut = true;
                                                        break;
                                                    }

                                                    // IsTimeout just confirmed total <= timeout, so the
                                                    // wait is never negative. With timeout 30000 and
                                                    // total 12000, it waits at most 18000 ms.
                                                    bool bRet = (this.WaitOne(timeout - total));
                                                    if (!bRet)
                                                    {
                                                        sshErr = AppError.Timeout;
                                                        bTimeOut = true;
                                                        break;
                                                    }
                                                }

                                                if (!bTimeOut)
                                                {
                                                    // The script's EndPrompt marks the end of the whole
                                                    // run, so it replaces the per-line prompt while the
                                                    // last line is sent.
                                                    this.EndSign = script.EndPrompt;
                                                    // 終了プロンプトまで送る
                                                    // プロンプトは読み飛ばされている
                                                    var endScript = this.Enc.GetBytes(ScriptLines.LastOrDefault()!.Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                                                    lock (this.channelLock)
                                                    {
                                                        rc = SSHLib.ssh_channel_write(this.channel, endScript, endScript.Length);
                                                    }

                                                    if (rc < 0)
                                                    {
                                                        sshErr = AppError.SSHError;
                                                        this.ErrorMessage = this.GetSshError(this.session);
                                                        bTimeOut = true;
                                                    }
                                                    else if (IsTimeout(ref tick, ref total, timeout))
                                                    {
                                                        sshErr = AppError.Timeout;
                                                        bTimeOut = true;
                                                    }
                                                    else if (!this.WaitOne(timeout - total))
                                                    {
                                                        sshErr = AppError.Timeout;
                                                        bTimeOut = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Clearing IsRunning stops the read loop within about one 100 ms read
                            // plus a 5 ms sleep, so Join returns before the channel is freed.
                            this.IsRunning = false;
                            if (telnetThread.IsAlive)
                            {
                                telnetThread.Join();
                            }

                            // EOF, close and free run in this order; afterwards the freed handle
                            // value still serves as the key that removes the sshs entry.
                            SSHLib.ssh_channel_send_eof(this.channel);
                            SSHLib.ssh_channel_close(this.channel);
                            SSHLib.ssh_channel_free(this.channel);

                            lock (sshLock)
                            {
                                sshs.Remove(this.channel);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // Runs on every path after a successful connect, including authentication failure.
            SSHLib.ssh_disconnect(this.session);
            SSHLib.ssh_free(this.session);
        }

        return sshErr;
    }
}
