/*
 * Runs a script as an interactive shell over SSH through native libssh calls. It connects,
 * optionally authenticates, opens a channel, registers data and EOF callbacks and starts a reader
 * thread. Each script line is written only after the prompt awaited before it has arrived, with
 * EndSign naming the prompt being waited for. The static sshs table, guarded by sshLock, maps each
 * open channel to its instance for the callbacks. Nested finally blocks release the channel first
 * and then the session.
 */
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Models.SmartTaskData;
using GARBEMEX.Service.Logger;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using static GARBEMEX.Controllers.SmartTaskController;

namespace GARBEMEX.Service.SSH
{
    public class WinSSH : SSH
    {
        /// <summary>
        /// SSHスクリプト実行(インタラクティブ)
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public override AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
        {
            Interactive = true;
            // SSHライブラリに実行するScript内容送信
            int result = 0;
            Target target = task.Target;
            Script script = task.Script;
            // task.Timeout is scaled by 1000 for the millisecond waits below, so 30 gives 30000.
            int waittime = task.Timeout * 1000;
            // Masking with Int32.MaxValue clears the sign bit, so the starting tick is
            // non-negative even when TickCount has wrapped to a negative value. IsTimeout later
            // updates it by reference.
            int tickCount = Environment.TickCount & Int32.MaxValue;

            // Only after a successful connection does the outer finally disconnect and free the
            // session.
            AppError AppRst = ConnectToServer(target, task.Timeout);
            if (AppRst != AppError.Success)
            {
                return AppRst;
            }

            try
            {
                // ターゲット認証を行う
                if (!string.IsNullOrEmpty(target.TargetHeader))
                {
                    // The native API takes C strings, so the text is UTF-8 encoded with a trailing
                    // NUL. With an empty TargetHeader, no user authentication is attempted.
                    byte[] bUser = Encoding.UTF8.GetBytes(target.TargetHeader + "\0");
                    if (string.IsNullOrEmpty(target.TargetData))
                    {
                        // An empty TargetData selects libssh's "none" method, which sends only the
                        // user name.
                        result = SSHLib.ssh_userauth_none(session, bUser);
                    }
                    else
                    {
                        //パスワードだけとるのでキーは登録しない(yaml)＝利用しない想定
                        byte[] bPsd = Encoding.UTF8.GetBytes(target.TargetData + "\0");
                        result = SSHLib.ssh_userauth_password(session, bUser, bPsd);
                    }
                    if (result != (int)SSHLib.ssh_auth_e.SSH_AUTH_SUCCESS)
                    {
                        AppRst = AppError.AuthenticationError;
                        // Jumping to session_end skips the channel setup but still passes through
                        // the outer finally, which releases the session.
                        goto session_end;
                    }
                }


                //チャンネル作成
                channel = SSHLib.ssh_channel_new(session);
                // A null channel handle is reported as AuthenticationError, not SSHError.
                if (channel == IntPtr.Zero)
                {
                    AppRst = AppError.AuthenticationError;
                    goto session_end;
                }

                result = SSHLib.ssh_channel_open_session(channel);
                if (result != SSHLib.SSH_OK)
                {
                    AppRst = AppError.SSHError;
                    ErrorMessage = GetSshError(session);
                    // The channel is freed here because it is not yet registered, and the inner
                    // finally that would free it has not been entered.
                    SSHLib.ssh_channel_free(channel);
                    goto session_end;
                }

                //コールバック登録

                lock (sshLock)
                {
                    // The callbacks receive the channel as userdata, so this entry lets them find
                    // this instance. The inner finally removes it.
                    sshs.Add(channel, this);
                }

                // 1) 送受信を行うスレッド定義
                var cbuser = new ssh_channel_callbacks_struct();
                // libssh callback structs carry their own size, so the size is set from the
                // marshalled layout before registration.
                cbuser.size = (UIntPtr)Marshal.SizeOf(cbuser);
                cbuser.userdata = channel;
                unsafe
                {
                    // Unmanaged function pointers to static methods let native code call back into
                    // managed code.
                    cbuser.channel_data_function = &channel_data_callback;
                    cbuser.channel_eof_function = &channel_eof_callback;
                }
                ReadControl rControl = new ReadControl(this);
                // IsRunning is set before the reader thread exists and is cleared in the finally,
                // which then joins the thread.
                IsRunning = true;
                Thread thread = new Thread(new ThreadStart(rControl.Read));
                try
                {
                    // 2) コールバックを登録
                    result = SSHLib.ssh_set_channel_callbacks(channel, ref cbuser);
                    // Failures jump to callback_end, so the inner finally still unregisters the
                    // callbacks and frees the channel.
                    if (result != SSHLib.SSH_OK)
                    {
                        AppRst = AppError.SSHError;
                        ErrorMessage = GetSshError(session);
                        goto callback_end;
                    }

                    // 送信する順序に項目をソート（番号順）
                    var orderList = script.Scripts.OrderBy(s => s.Order).ToList();
                    // An empty script list skips this branch, because ElementAt(0) needs at least one
                    // line; the channel and session are still released below.
                    if (orderList.Count > 0)
                    {
                        // The ordered entries go with param to TaskManager.ConvertParameter before
                        // any Content or Prompt is read.
                        TaskManager.ConvertParameter(orderList, param);

                        // The first entry's prompt is awaited before anything is sent, which
                        // covers the shell's initial output.
                        EndSign = orderList.ElementAt<ScriptInfo>(0).Prompt;

                        // シェルを要求
                        result = SSHLib.ssh_channel_request_shell(channel);
                        if (result != SSHLib.SSH_OK)
                        {
                            AppRst = AppError.SSHError;
                            ErrorMessage = GetSshError(session);
                            goto callback_end;
                        }

                        // 3) 送受信を行うスレッド開始
                        thread.Start();

                        int response = 0;
                        bool errExit = false;
                        // 初期コネクションのシーケンスが終わるまで待つ
                        if (IsTimeout(ref tickCount, ref response, waittime))
                        {
                            AppRst = AppError.Timeout;
                            errExit = true;
                        }
                        else if (!WaitOne(waittime - response))
                        {
                            AppRst = AppError.Timeout;
                            errExit = true;
                        }
                        else
                        {
                            // With three entries A, B and C: i=0 sends A and waits for B's prompt,
                            // i=1 sends B and waits for C's prompt, and the block below sends C
                            // and waits for EndPrompt. With one entry, the loop is skipped.
                            for (int i = 0; i < orderList.Count() - 1; i++)
                            {
                                // EndSign is set before the write, so the reader is already
                                // watching for that prompt when the reply arrives.
                                EndSign = orderList.ElementAt<ScriptInfo>(i + 1).Prompt;
                                var cmd = Enc.GetBytes(orderList.ElementAt<ScriptInfo>(i).Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                                // Writes to the channel are serialised through channelLock.
                                lock (channelLock)
                                {
                                    result = SSHLib.ssh_channel_write(channel, cmd, cmd.Length);
                                }
                                // A negative return from ssh_channel_write means the write failed.
                                // The libssh error text is appended to ErrorMessage.
                                if (result < 0)
                                {
                                    AppRst = AppError.SSHError;
                                    ErrorMessage += GetSshError(session);
                                    errExit = true;
                                    break;
                                }
                                if (IsTimeout(ref tickCount, ref response, waittime))
                                {
                                    AppRst = AppError.Timeout;
                                    errExit = true;
                                    break;
                                }
                                else if (!WaitOne(waittime - response))
                                {
                                    AppRst = AppError.Timeout;
                                    errExit = true;
                                    break;
                                }
                            }
                            if (!errExit)
                            {
                                // The last entry is paired with the script's EndPrompt instead of
                                // another entry's prompt.
                                EndSign = script.EndPrompt;
                                // orderList is non-empty in this branch, so LastOrDefault yields
                                // the last entry.
                                var cmd = Enc.GetBytes(orderList.LastOrDefault()?.Content + SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                                lock (channelLock)
                                {
                                    result = SSHLib.ssh_channel_write(channel, cmd, cmd.Length);
                                }
                                if (result < 0)
                                {
                                    AppRst = AppError.SSHError;
                                    ErrorMessage += GetSshError(session);
                                    errExit = true;
                                }
                                else if (IsTimeout(ref tickCount, ref response, waittime))
                                {
                                    AppRst = AppError.Timeout;
                                }
                                else if (!WaitOne(waittime - response))
                                {
                                    AppRst = AppError.Timeout;
                                }
                            }
                        }
                    }

                    callback_end: ;
                }
                finally
                {
                    // Clearing IsRunning before Join lets the reader stop. The callbacks are
                    // removed before the channel is closed and freed, so native code holds no
                    // pointer into a freed channel.
                    IsRunning = false;
                    if (thread.IsAlive)
                    {
                        thread.Join();
                    }
                    SSHLib.ssh_remove_channel_callbacks(channel, ref cbuser);
                    SSHLib.ssh_channel_send_eof(channel);
                    SSHLib.ssh_channel_close(channel);
                    SSHLib.ssh_channel_free(channel);
                    lock (sshLock)
                    {
                        // Removal uses the same lock as the registration, so concurrent lookups
                        // never see a half-updated table.
                        sshs.Remove(channel);
                    }
                }

                session_end: ;
            }
            finally
            {
                // Runs for every outcome after connecting, including authentication failure and
                // exceptions.
                SSHLib.ssh_disconnect(session);
                SSHLib.ssh_free(session);
            }

            // Success comes back only when no step after the connection overwrote AppRst.
            return AppRst;
        }
    }
}
