/*
 * Receive loop for a Telnet run. While IsRunning is set, it reads up to 1024 bytes under
 * TelnetLock into readBuffer. It passes the buffered bytes to telnet_recv when a read times out or
 * the stream ends. End of stream, any other IO error or a disposed stream leaves the loop. After
 * the loop, the semaphore is released once so a waiting sender wakes.
 */
namespace GARBEMEX.Service.Telnet;

// Telnetによる受信スレッド
public class ReadControl
{
    // コンストラクタ
    public ReadControl(Telnet tel)
    {
        this.t = tel;
    }

    // 受信スレッドメイン
    public void Read()
    {
        byte[] readByte = new byte[1024];
        while (t.IsRunning)
        {
            Array.Fill(readByte, (byte)0);
            lock (t.TelnetLock)
            {
                try
                {

                    // WinTelnet sets ReadTimeout to 100 ms, so this returns or throws a timeout at
                    // least that often, and the timeout is what flushes queued bytes.
                    int iRecv = t.Stream.Read(readByte, 0, 1024);
                    if (iRecv > 0)
                    {
                        this.readBuffer.AddRange(readByte.Skip(0).Take(iRecv));
                    }
                    else
                    {
                        if (this.readBuffer.Count > 0)
                        {
                            // bufferが全て送られたらリングバッファと状態初期化
                            TelnetLib.telnet_recv(t.TelnetHandle, this.readBuffer.ToArray(), this.readBuffer.Count);
                            this.readBuffer.Clear();
                        }
                        // 切断されたか何らかのエラーが発生したか終了命令が
                        break;
                    }
                }
                catch (IOException e)
                { //タイムアウトは無視
                    if (e.InnerException is System.Net.Sockets.SocketException)
                    {
                        if (((System.Net.Sockets.SocketException)e.InnerException).SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                        {
                            // A timeout means the peer paused, so whatever has been gathered is
                            // handed to telnet_recv, possibly zero bytes.
                            TelnetLib.telnet_recv(t.TelnetHandle, this.readBuffer.ToArray(), this.readBuffer.Count);
                            this.readBuffer.Clear();
                            continue;
                        }
                    }
                    // Any other error, such as a reset connection, ends the read.
                    break;
                }
                catch (System.ObjectDisposedException)
                {
                    break;
                }
            }
            System.Threading.Thread.Sleep(10);
        }
        lock (t.TelnetLock)
        {
            t.ReleaseOne();
        }
    }
    // テルネットのリングバッファ
    private List<byte> readBuffer { get; } = new List<byte>();
    // テルネットインスタンス
    private Telnet t;


}
