/*
 * Runs a task's script lines over a plain TCP Telnet connection. The native telnet library handles
 * protocol bytes through the static Read and Write callbacks that TelnetLib's static constructor
 * registers. The base class keeps per-connection state and a static Clients map from native handle
 * to instance. Read releases the semaphore at the login prompt, the password prompt or EndSign,
 * and Write copies native output to the stream. WinTelnet connects, optionally logs in, then sends
 * each line and waits for the next prompt under one overall timeout, while ReadControl feeds
 * received bytes to telnet_recv.
 */
using System.Runtime.InteropServices;
using System.Text;

using GARBEMEX.Common;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Service.Telnet;
#region システム共通処理
/// <summary>
/// Callbacks receive only the native handle, which is why instances are looked up through Clients
/// under ClientsLock.
/// </summary>
public class Telnet
{
    // 受信スレッドが実行中かのフラグ
    public bool IsRunning = false;
    // Telnetスレッド用のロックオブジェクト
    public object TelnetLock { get; } = new object();

    // ハンドルからモデルを取得するための辞書
    static public Dictionary<System.IntPtr, Telnet> Clients { get; set; } = new Dictionary<System.IntPtr, Telnet>();

    // Telnetスレッド登録解除のためのロックオブジェクト
    static public object ClientsLock { get; } = new object();

    // 文字変換オブジェクト
    public System.Text.Encoding Enc { get; set; } = null!;

    // 受信データ変換用のデコーダ（チャンクをまたぐ文字を保持する）
    System.Text.Decoder? _decoder;

    // ログイン状態(改行時)
    public bool IsLogin { get; set; } = false;

    // パスワード状態(改行時)
    public bool IsPassword { get; set; } = false;

    // TCPクライアント
    public System.Net.Sockets.TcpClient Client { get; set; } = null!;

    // ネットワークストリーム
    public System.Net.Sockets.NetworkStream Stream { get; set; } = null!;

    // テルネットのハンドル
    public System.IntPtr TelnetHandle { get; set; }

    //　ログイン完了用のプロンプト
    public string LoginPrompt { get; set; } = null!;

    // パスワード完了用のプロンプト
    public string PasswordPrompt { get; set; } = null!;

    // 同期対処用スレッドセマフォ
    System.Threading.Semaphore _pool = new System.Threading.Semaphore(0, 10);

    // ログイン完了判定フラグ
    public bool IsLoginSuccess { get; set; } = false;

    // 受信データ変数
    public string Message { get; set; } = string.Empty;

    // Telnetスレッドメソッド:セマフォを解除
    public void ReleaseOne()
    {
        _pool.Release();
    }
    // Telnetスレッドメソッド:セマフォを取得
    public bool WaitOne(int ms)
    {
        return (_pool.WaitOne(ms));
    }

    // プロンプト完了文字列
    public string EndSign { get; set; } = "";

    /// <summary>
    /// The base version does nothing and returns Success; WinTelnet does the real run.
    /// </summary>
    public virtual AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
    {
        return AppError.Success;
    }

    //　タイムアウトチェック
    protected bool IsTimeout(ref int tickOld, ref int total, int timeout)
    {
        // Works like the SSH timer: tickOld moves forward on each call, and a wrap of the masked
        // count is bridged through Int32.MaxValue.
        int tick = System.Environment.TickCount & Int32.MaxValue;
        int diff = 0;
        if (tick - tickOld < 0)
        {
            diff = Int32.MaxValue - tickOld + tick;
        }
        else
        {
            diff = tick - tickOld;
        }
        total += diff;
        tickOld = tick;
        if (total > timeout)
        {
            return true;
        }
        return false;
    }
    #region コールバック

    // 受信はリングバッファに貯められたデータを取り出す
    [UnmanagedCallersOnly]
    public static unsafe void Read(System.IntPtr telnet, byte* buffer, ulong size)
    {
        var bf = new byte[size];
        for (ulong i = 0; i < size; i++)
        {
            bf[i] = *(buffer + i);
        }
        lock (ClientsLock)
        {
            // The phases run in order. IsLogin waits for the user-name prompt, and IsPassword, set
            // when that prompt is seen, waits for the password prompt. After both, data is decoded
            // with Enc and matched against EndSign.
            if (Clients[telnet].IsLogin == true)
            {
                // Login-phase data is decoded as UTF-8, not Enc, and a chunk that does not end
                // with the prompt is dropped instead of being added to Message.
                string data = Encoding.UTF8.GetString(bf);
                if (data.TrimEnd().EndsWith(Clients[telnet].LoginPrompt))
                {
                    string[] datas = data.Split('\n');
                    var lastData = datas.Last();
                    // The chunk's last line becomes LoginPrompt: "Welcome\r\nlogin:" gives
                    // "login:". The later check against Message uses it to detect that the login
                    // prompt has come back.
                    Clients[telnet].LoginPrompt = lastData;
                    Clients[telnet].ReleaseOne();
                    Clients[telnet].IsLogin = false;
                    Clients[telnet].IsPassword = true;
                    Clients[telnet].Message += data;
                }
            }
            else if (Clients[telnet].IsPassword == true)
            {
                string data = Encoding.UTF8.GetString(bf);
                if (data.TrimEnd().EndsWith(Clients[telnet].PasswordPrompt))
                {
                    Clients[telnet].ReleaseOne();
                    Clients[telnet].IsPassword = false;
                    Clients[telnet].Message += data + System.Environment.NewLine;
                }
            }
            else
            {
                // The decoder is created from Enc on first use and then kept, so a multi-byte
                // character split across chunks is completed by the next chunk.
                var decoder = Clients[telnet]._decoder ??= Clients[telnet].Enc.GetDecoder();
                var chars = new char[decoder.GetCharCount(bf, 0, bf.Length)];
                decoder.GetChars(bf, 0, bf.Length, chars, 0);
                Clients[telnet].Message += new string(chars);
                // Until EndSign is first matched, data is the login result. EndSign sets
                // IsLoginSuccess, while a repeated LoginPrompt releases the semaphore with the
                // flag still false.
                if (Clients[telnet].IsLoginSuccess == false)
                {
                    // The whole Message is tested after trailing spaces are trimmed, not just this
                    // chunk.
                    if (Clients[telnet].Message.TrimEnd(' ').EndsWith(Clients[telnet].EndSign))
                    {
                        Clients[telnet].IsLoginSuccess = true;
                        Clients[telnet].ReleaseOne();
                    }
                    else
                    {
                        if (Clients[telnet].Message.EndsWith(Clients[telnet].LoginPrompt))
                        {
                            Clients[telnet].ReleaseOne();
                        }
                    }
                }
                else
                {
                    if (Clients[telnet].Message.TrimEnd(' ').EndsWith(Clients[telnet].EndSign))
                    {
                        Clients[telnet].ReleaseOne();
                    }
                }
            }
        }
    }

    // An exception in the write callback can't cross the native frames: it is kept here for
    // this thread and thrown again once the native call returns.
    [ThreadStatic]
    static System.Runtime.ExceptionServices.ExceptionDispatchInfo? _writeError;

    // リングバッファに送られたデータからネットワークに送信
    [UnmanagedCallersOnly]
    public static unsafe void Write(System.IntPtr telnet, byte* buffer, ulong size)
    {
        var bf = new byte[size];
        for (ulong i = 0; i < size; i++)
        {
            bf[i] = *(buffer + i);
        }
        lock (ClientsLock)
        {
            try
            {
                // The write goes straight to the stream and is bounded by its WriteTimeout, which
                // WinTelnet sets to the remaining budget before each send.
                Clients[telnet].Stream.Write(bf, 0, bf.Length);
            }
            catch (System.Exception e)
            {
                _writeError = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
            }
        }
    }

    // Throws again the exception kept by the write callback, if any.
    public static void ThrowWriteError()
    {
        // The stored error is cleared before it is thrown, so each one is thrown once; with
        // nothing stored, the call does nothing.
        var error = _writeError;
        _writeError = null;
        error?.Throw();
    }
    #endregion
}
#endregion

#region Windows用Telnet通信モジュール
// 基本的にテルネットクラスから派生させている
// OSごとの処理が違う場合に派生クラスにしている
public class WinTelnet : Telnet
{
    public override AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
    {
        var target = task.Target;//接続先
        var script = task.Script;//送信スクリプト
        int timeout = task.Timeout * 1000;
        int tick = System.Environment.TickCount & Int32.MaxValue;
        int total = 0;
        // An empty script fails before any connection is opened.
        if (script.Scripts.Count == 0)
        {
            return AppError.ScriptNotFound;
        }

        this.Client = new System.Net.Sockets.TcpClient();
        // Retries the connection every 100 ms until it connects or the overall timeout passes.
        // Each attempt waits at most the remaining time, and exceptions are swallowed so the loop
        // tries again.
        while (true)
        {
            if (IsTimeout(ref tick, ref total, timeout))
            {
                return AppError.ConnectionTimeoutError;
            }
            try
            {
                this.Client.ConnectAsync(target.TargetAddress, target.TargetPort).Wait(timeout - total);
            }
            catch (System.Exception)
            { }
            if (this.Client.Connected) break;
            System.Threading.Thread.Sleep(100);
        }


        this.Stream = this.Client.GetStream();

        // In the login and password phases, any chunk ending in ':' counts as the prompt.
        this.LoginPrompt = ":";
        this.PasswordPrompt = ":";

        this.TelnetHandle = TelnetLib.WinInitTelnetHandle();
        if (this.TelnetHandle == System.IntPtr.Zero)
        {
            int err = Marshal.GetLastWin32Error();
            if (OperatingSystem.IsWindows())
            {
                GARBEMEX.Service.Logger.ApplicationLogger.OutputEventLog($"[telnet_new]SystemError: {err}", System.Diagnostics.EventLogEntryType.Error, -1);
            }
            this.Stream.Close();
            this.Client.Close();
            return AppError.SystemError;
        }

        var err1 = AppError.Success;

        // The short read timeout lets ReadControl wake every 100 ms to check IsRunning and flush
        // buffered bytes.
        this.Stream.ReadTimeout = 100;

        try
        {
            this.Enc = System.Text.Encoding.GetEncoding(target.CharacterType);
        }
        catch
        {
            this.Enc = System.Text.Encoding.GetEncoding(65001);
        }


        // The instance is registered before the thread starts, since received data reaches Read
        // through this handle.
        lock (ClientsLock)
        {
            Clients.Add(this.TelnetHandle, this);
        }
        var readThread = new ReadControl(this);
        this.IsRunning = true;
        var ScriptLines = task.Script.Scripts.OrderBy(s => s.Order).ToList();
        var telnetThread = new System.Threading.Thread(readThread.Read);
        try
        {
            // The empty-script check above guarantees a first element exists.
            this.EndSign = ScriptLines.ElementAt(0).Prompt;
            if (!string.IsNullOrEmpty(target.TargetHeader))
            {
                this.IsLogin = true;
            }

            // The first wait ends at the login prompt when logging in. Otherwise it ends at the
            // first line's prompt, which also sets IsLoginSuccess.
            telnetThread.Start();

            // タスクの実行
            if (IsTimeout(ref tick, ref total, timeout))
            {
                err1 = AppError.Timeout;
            }
            else if (!this.WaitOne(timeout - total))
            {
                err1 = AppError.Timeout;
            }
            else
            {
                if (!string.IsNullOrEmpty(target.TargetHeader))
                {
                    // User name and password are sent as UTF-8 with CRLF, regardless of Enc and
                    // target.NewLine.
                    var IDSendBytes = System.Text.Encoding.UTF8.GetBytes(target.TargetHeader + "\r\n");
                    this.Stream.WriteTimeout = timeout - total;
                    lock (this.TelnetLock)
                    {
                        // TelnetLock keeps this send from running while the read thread is inside
                        // Stream.Read or telnet_recv.
                        TelnetLib.telnet_send(this.TelnetHandle, IDSendBytes, IDSendBytes.Length);
                    }

                    if (IsTimeout(ref tick, ref total, timeout))
                    {
                        err1 = AppError.Timeout;
                    }
                    else if (!this.WaitOne(timeout - total))
                    {
                        err1 = AppError.Timeout;
                    }
                    else
                    {
                        var PWSendBytes = System.Text.Encoding.UTF8.GetBytes(target.TargetData + "\r\n");
                        this.Stream.WriteTimeout = timeout - total;
                        lock (this.TelnetLock)
                        {
                            TelnetLib.telnet_send(this.TelnetHandle, PWSendBytes, PWSendBytes.Length);
                        }
                        if (IsTimeout(ref tick, ref total, timeout))
                        {
                            err1 = AppError.Timeout;
                        }
                        else if (!this.WaitOne(timeout - total))
                        {
                            err1 = AppError.Timeout;
                        }
                        else if (!this.IsLoginSuccess)
                        {
                            // Reached when the release after the password came from a repeated
                            // login prompt instead of EndSign.
                            err1 = AppError.AuthenticationError;
                        }
                    }
                }


                if (err1 == AppError.Success && ScriptLines != null)
                {
                    // 変数変換
                    TaskManager.ConvertParameter(ScriptLines, param);

                    bool bTimeOut = false;
                    // Same pattern as the SSH run: send line i, then wait for line i+1's prompt;
                    // the last line waits for EndPrompt after the loop.
                    for (int i = 0; i < ScriptLines.Count() - 1; i++)
                    {
                        this.EndSign = ScriptLines.ElementAt(i + 1).Prompt;
                        this.Stream.WriteTimeout = timeout - total;
                        var sendBytes = this.Enc.GetBytes(ScriptLines.ElementAt(i).Content + Controllers.SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                        lock (this.TelnetLock)
                        {
                            TelnetLib.telnet_send(this.TelnetHandle, sendBytes, sendBytes.Length);
                        }

                        if (IsTimeout(ref tick, ref total, timeout))
                        {
                            err1 = AppError.Timeout;
                            bTimeOut = true;
                            break;
                        }

                        if (!this.WaitOne(timeout - total))
                        {
                            err1 = AppError.Timeout;
                            bTimeOut = true;
                            break;
                        }
                    }

                    if (!bTimeOut)
                    {
                        // 終了プロンプトまで送る
                        // プロンプトは読み飛ばされている
                        this.EndSign = script.EndPrompt;
                        var endscript = this.Enc.GetBytes(ScriptLines.LastOrDefault()!.Content + Controllers.SmartTaskController.NewLineStr[(NewLineCode)target.NewLine]);
                        this.Stream.WriteTimeout = timeout - total;
                        lock (this.TelnetLock)
                        {
                            TelnetLib.telnet_send(this.TelnetHandle, endscript, endscript.Length);
                        }

                        if (IsTimeout(ref tick, ref total, timeout))
                        {
                            err1 = AppError.Timeout;
                        }
                        else if (!this.WaitOne(timeout - total))
                        {
                            err1 = AppError.Timeout;
                        }
                    }
                }
            }
        }
        catch (System.IO.IOException)
        {
            if (Marshal.GetLastWin32Error() == 10060)
            {
                err1 = AppError.Timeout;
            }
            else
            {
                err1 = AppError.ConnectionError;
            }
        }
        finally
        {
            // IsRunning is cleared and the stream closed so the read thread's Read returns or
            // fails and the loop ends. The handle is freed and removed from Clients only after
            // Join, so the read thread no longer calls telnet_recv on it.
            this.IsRunning = false;
            this.Stream.Close();
            this.Client.Close();
            if (telnetThread.IsAlive)
            {
                telnetThread.Join();
            }
            TelnetLib.telnet_free(this.TelnetHandle);
            lock (ClientsLock)
            {
                Clients.Remove(this.TelnetHandle);
            }
        }

        return err1;
    }



}

#endregion
