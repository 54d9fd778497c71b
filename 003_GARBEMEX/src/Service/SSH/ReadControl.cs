/*
 * Polls the SSH channel under channelLock, reading one byte with a 100 ms timeout and then
 * sleeping 5 ms, until IsRunning clears; the byte is discarded.
 */
namespace GARBEMEX.Service.SSH;

// SSHによる受信スレッド
public class ReadControl
{
    // コンストラクタ
    public ReadControl(SSH ssh)
    {
        this.s = ssh;
    }

    // スレッドメイン
    public void Read()
    {
        while (s.IsRunning)
        {
            byte[] readByte = new byte[1];
            lock (s.channelLock)
            {
                SSHLib.ssh_channel_read_timeout(this.s.channel, readByte, 1, 0, 100);
            }
            System.Threading.Thread.Sleep(5);
        }

    }
    // SSHインスタンス
    private SSH s;


}
