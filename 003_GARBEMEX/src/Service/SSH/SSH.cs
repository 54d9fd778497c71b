/*
 * Holds the shared state and native plumbing for SSH script runs: connecting a session, reading
 * the native error text, timing, and the semaphore that links prompt detection to the sending
 * thread. UnmanagedCallersOnly callbacks are static, so each active instance sits in the static
 * sshs map keyed by channel handle and is looked up under sshLock. channel_data_callback decodes
 * each chunk with a stateful decoder, appends it to Message and, in interactive mode, releases the
 * semaphore when the text ends with EndSign. The EOF callback also releases it, which wakes a
 * waiting sender.
 */
using System.Runtime.InteropServices;

using GARBEMEX.Common;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Service.SSH;

// SSHIOModule.cppで実装している処理を呼び出すクラスの設計書
public class SSH
{
    // ハンドルからSSHモデルを取得するための辞書
    static protected Dictionary<IntPtr, SSH> sshs = new Dictionary<IntPtr, SSH>();

    // sshs辞書のロック用のロックオブジェクト
    static protected object sshLock = new object();

    // チャンネル読み書き用のロックオブジェクト
    public object channelLock = new object();

    // メッセージ
    public string Message { get; set; } = string.Empty;

    // プロンプト完了文字列
    public string EndSign { get; set; } = "";

    // 文字コードの変換用のUnicode
    public System.Text.Encoding Enc { get; set; } = null!;

    // エラーメッセージ
    public string ErrorMessage { get; set; } = string.Empty;


    // プロンプト完了ロックオブジェクト
    System.Threading.Semaphore _pool = new System.Threading.Semaphore(0, 10);

    // 受信データ変換用のデコーダ（チャンクをまたぐ文字を保持する）
    System.Text.Decoder _decoder = null!;

    //　受信スレッドが実行中かのフラグ
    public bool IsRunning = false;

    // 対話型か一括型化のフラグ
    public bool Interactive { get; set; } = false;
    // SSHセッションのハンドル
    public IntPtr session;
    // SSHチャンネルのハンドル
    public IntPtr channel;

    // コールバック関数
    // SSHのチャンネルからメッセージを受け取る
    [UnmanagedCallersOnly]
    public unsafe static int channel_data_callback(
        IntPtr session,
        IntPtr channel,
        byte* data,
        int len,
        int is_stderr,
        IntPtr userdata)
    {

        // The len bytes are copied from native memory into a managed array so the decoder can work
        // on them.
        var msg = new byte[len];
        Array.Fill<byte>(msg, 0);
        for (int i = 0; i < len; i++)
        {
            msg[i] = *(data + i);
        }

        lock (sshLock)
        {
            // The decoder holds back the bytes of a multi-byte character that is split across
            // chunks and emits that character with the next chunk.
            var chars = new char[sshs[channel]._decoder.GetCharCount(msg, 0, len)];
            sshs[channel]._decoder.GetChars(msg, 0, len, chars, 0);
            var text = new string(chars);
            if (sshs[channel].Interactive)
            {
                bool bEnd = false;
                // Only this chunk is tested, after trailing spaces are removed.
                var r = text.TrimEnd(' ');
                if (r.Length >= sshs[channel].EndSign.Length)
                {
                    // The comparison runs from the end. With EndSign "$" and r ending in "~$", i
                    // takes only -1 and compares the last characters. Any mismatch breaks with
                    // bEnd false, and an empty EndSign runs no pass and leaves bEnd false.
                    for (var i = 0 - sshs[channel].EndSign.Length; i < 0; i++)
                    {
                        if (r[r.Length + i] == sshs[channel].EndSign[sshs[channel].EndSign.Length + i])
                        {
                            bEnd = true;
                        }
                        else
                        {
                            bEnd = false;
                            break;
                        }
                    }
                }
                if (bEnd)
                {
                    sshs[channel].ReleaseOne();
                }
            }
            // Each chunk is appended whether or not it matched, so Message keeps the whole
            // transcript.
            sshs[channel].Message += text;
        }
        return len;
    }
    // SSHチャンネルのEoFを受け取る
    [UnmanagedCallersOnly]
    public unsafe static void channel_eof_callback(
        System.IntPtr session,
        System.IntPtr channel,
        System.IntPtr userdata)
    {
        lock (sshLock)
        {
            // EOF wakes an interactive sender so it stops waiting for a prompt.
            if (sshs[channel].Interactive)
            {
                sshs[channel].ReleaseOne();
            }
        }
    }

    // Windows/Linuxのダミーメソッド
    // 派生クラスでスクリプトの送受信を実装する
    public virtual AppError ExecuteScriptInteractive(SmartTaskData task, ScriptParameter param)
    {
        return AppError.Success;
    }

    // 結果取得
    public string GetResult()
    {
        return Message;
    }
    // エラーメッセージ取得
    protected unsafe string GetSshError(IntPtr session)
    {
        // ssh_get_error returns a zero-terminated string; the bytes up to the zero are collected
        // and decoded as UTF-8.
        List<byte> bytes = new();
        byte* Value = SSHLib.ssh_get_error(session);
        for (int i = 0; Value[i] != 0; i++)
        {
            bytes.Add(Value[i]);
        }
        return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
    }

    // SSHセッションの接続
    public unsafe AppError ConnectToServer(GARBEMEX.Models.SmartTaskData.Target target, long timeout_second)
    {
        int rc;

        int tick = System.Environment.TickCount & Int32.MaxValue;

        try
        {
            // If CharacterType is not a known encoding, code page 65001 (UTF-8) is used instead.
            this.Enc = System.Text.Encoding.GetEncoding(target.CharacterType);
        }
        catch
        {
            this.Enc = System.Text.Encoding.GetEncoding(65001);
        }
        // Each connection gets a new decoder, so no partial character carries over from an earlier
        // run.
        this._decoder = this.Enc.GetDecoder();

        this.session = SSHLib.ssh_new();
        if (this.session == IntPtr.Zero)
        {
            var err = Marshal.GetLastWin32Error();
            if (OperatingSystem.IsWindows())
            {
                Logger.ApplicationLogger.OutputEventLog($"[ssh_new]SystemError: {err}", System.Diagnostics.EventLogEntryType.Error, -1);
            }
            return (AppError.SystemError);
        }

        // The host goes in as zero-terminated UTF-8 copied to unmanaged memory, which is freed
        // once ssh_options_set returns. Each element is one byte, so "host" gives a 5-byte buffer.
        var b = System.Text.Encoding.UTF8.GetBytes(target.TargetAddress + "\0");
        int bufferSize = System.Runtime.InteropServices.Marshal.SizeOf(b[0]) * b.Length;
        var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);
        System.Runtime.InteropServices.Marshal.Copy(b, 0, buffer, bufferSize);
        SSHLib.ssh_options_set(this.session, SSHLib.ssh_options_e.SSH_OPTIONS_HOST, buffer);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        Int32 optValue = target.TargetPort;
        IntPtr ptr2 = new IntPtr(&optValue);
        SSHLib.ssh_options_set(this.session, SSHLib.ssh_options_e.SSH_OPTIONS_PORT, ptr2);

        IntPtr t = new IntPtr(&timeout_second);
        SSHLib.ssh_options_set(this.session, SSHLib.ssh_options_e.SSH_OPTIONS_TIMEOUT, t);

        rc = SSHLib.ssh_connect(this.session);
        if (rc != SSHLib.SSH_OK)
        {
            this.ErrorMessage = this.GetSshError(this.session);

            // The session is freed on failure, so callers must not free it again.
            SSHLib.ssh_free(this.session);
            return (AppError.SSHError);
        }

        return (AppError.Success);
    }

    // 時間計測用メソッド
    protected bool IsTimeout(ref int tickOld, ref int total, int timeout)
    {
        // Adds the time since tickOld to total and moves tickOld forward, so repeated calls keep
        // one running total. If the masked count wraps, tick falls below tickOld and the elapsed
        // time is MaxValue - tickOld + tick: a tickOld of MaxValue-50 and a tick of 30 give 80.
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
        // The test is strictly greater, so total equal to timeout is not yet a timeout and the
        // caller then waits 0 ms.
        if (total > timeout)
        {
            return true;
        }
        return false;
    }
    // 受信スレッド用メソッド：セマフォを解除
    public void ReleaseOne()
    {
        _pool.Release();
    }
    // 受信スレッド用メソッド：セマフォを取得
    public bool WaitOne(int ms)
    {
        return (_pool.WaitOne(ms));
    }
}
