/*
 * Keeps a secondary server connected to the primary and acts on what the primary sends. A
 * background thread connects over TCP, sends a connect string and its RSA public key, and waits
 * for an acknowledgement. It then reads length-prefixed, RSA-encrypted JSON events until the
 * connection fails, and retries after a wait. Power failure and recovery notices start trigger
 * tasks. A shutdown notice may run shutdown tasks and then ends the OS. The flags _isAcFailed and
 * _isShutdowned ignore repeated notices until ResumeFromHibernate clears them.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Text.Json;
using System.Threading.Tasks;
using System.Security.Cryptography;
using GARBEMEX.Common;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Models.ShutdownData;

namespace GARBEMEX.Service.CooperationShutdown
{
    /// <summary>
    /// 副サーバ: 主サーバ(CooperationServer)に接続し、停電・復電・シャットダウンの通知を受けて処理する
    /// </summary>
    public class CooperationClient : CooperationCommon
    {
        private const int _tryConnectTime = 10000; //接続失敗・切断時、再接続までの待ち時間
        /// <summary>
        /// Milliseconds to wait for the TCP connect. When it runs out, the attempt is treated as
        /// failed.
        /// </summary>
        private const int _connectTimeout = 5000;
        /// <summary>
        /// Upper bound for a length prefix. A 2048-bit RSA block is 256 bytes, which fits well
        /// inside it.
        /// </summary>
        private const int _maxDataLength = 2048;

        private string _hostAddress;
        private int _hostPort;
        private OSShutdownMode _shutdownMode;
        private bool _isRunning;
        private bool _isConnected;
        /// <summary>
        /// Lets the log tell a first connection apart from a reconnection.
        /// </summary>
        private bool _wasConnected;
        private bool _isShutdowned;
        private bool _isAcFailed;
        private TcpClient? _tcpClient;
        private Thread? _thread;
        /// <summary>
        /// Makes _isRunning and _tcpClient change together, so CooperationStop always closes the
        /// client that the thread is using.
        /// </summary>
        private object _clientLock = new object();
        private AutoResetEvent _stopEvent = new AutoResetEvent(false);
        private RSACryptoServiceProvider _rsaProvider = new RSACryptoServiceProvider(2048); // 公開鍵を主サーバへ渡し、受信データを秘密鍵で復号する

        public CooperationClient(string hostAddress, int hostPort, OSShutdownMode clientShutdownMode)
        {
            this._hostAddress = hostAddress;
            this._hostPort = hostPort;
            this._shutdownMode = clientShutdownMode;
        }

        /// <summary>
        /// A second call while the thread is running does nothing.
        /// </summary>
        public void CooperationStart()
        {
            if (!_isRunning)
            {
                _isRunning = true;
                _thread = new Thread(ConnectThread) { IsBackground = true };
                _thread.Start();
            }
        }

        public void CooperationStop()
        {
            if (_isRunning)
            {
                // Closing the socket under the lock unblocks a read waiting in ReadData. The read
                // throws, and the thread leaves its loops.
                lock (_clientLock)
                {
                    _isRunning = false;
                    _tcpClient?.Close();
                }
                // Wakes the thread if it is in its wait between attempts, so Join does not wait
                // the full 10 seconds.
                _stopEvent.Set();
                _thread?.Join();
            }
            // The Disconnected icon is sent here because the thread skips its own disconnect
            // handling once _isRunning is false.
            if (_isConnected)
            {
                _isConnected = false;
                var iconManager = IconManager.GetInstance();
                iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
            }
        }

        /// <summary>
        /// 主サーバへの接続と受信を繰り返す(切断されたら再接続する)
        /// </summary>
        private void ConnectThread()
        {
            while (_isRunning)
            {
                // A new client each attempt, because a closed TcpClient cannot be reused.
                var client = new TcpClient();
                lock (_clientLock)
                {
                    // Checked again under the lock, so a client is never stored after
                    // CooperationStop has closed the previous one.
                    if (!_isRunning)
                        break;
                    _tcpClient = client;
                }
                try
                {
                    // On timeout a SocketException is thrown. A failed connect surfaces from Wait
                    // as an AggregateException. Both reach the catch below and lead to a retry.
                    if (!client.ConnectAsync(_hostAddress, _hostPort).Wait(_connectTimeout))
                        throw new SocketException((int)SocketError.TimedOut);
                    var stream = client.GetStream();

                    // 接続文字列 + 公開鍵の長さ(4byte) + 公開鍵(XML)
                    var publicKey = System.Text.Encoding.UTF8.GetBytes(_rsaProvider.ToXmlString(false));
                    var ms = new MemoryStream();
                    // The connect string is sent as ASCII with no length of its own. Next come the
                    // key length, in the machine's byte order, and the key XML.
                    ms.Write(System.Text.Encoding.ASCII.GetBytes(CooperationServer.ConnectedString));
                    ms.Write(BitConverter.GetBytes(publicKey.Length));
                    ms.Write(publicKey);
                    stream.Write(ms.ToArray());

                    // The primary has 2000 ms to acknowledge. Silence raises an IOException, which
                    // is handled as a failed attempt.
                    stream.ReadTimeout = 2000;
                    var reply = JsonSerializer.Deserialize<CooperationData>(ReadData(stream));
                    // A null reply or any other event, for example a JSON "null", is logged and
                    // then dropped as a failed attempt.
                    if (reply?.Event != Word.CooperationSecondaryComplete)
                    {
                        LoggingCooperationEvent(Word.CooperationServerMiss, _hostAddress, Word.Warning);
                        throw new InvalidDataException();
                    }
                    // After the handshake, reads wait without limit, because the primary may be
                    // idle for a long time.
                    stream.ReadTimeout = Timeout.Infinite;

                    _isConnected = true;
                    // The first success logs CooperationSecondaryComplete, and later ones log
                    // CooperationReconnectToHost.
                    LoggingCooperationEvent(_wasConnected ? Word.CooperationReconnectToHost : Word.CooperationSecondaryComplete, _hostAddress, Word.Information);
                    _wasConnected = true;
                    var iconManager = IconManager.GetInstance();
                    iconManager.SendIconEvent(IconManager.IconEvent.CooperationNormal);
                    MessageHub.RefreshHeader();

                    while (_isRunning)
                    {
                        var cipheredByteArray = ReadData(stream);
                        CooperationData? garbemexEvent;
                        try
                        {
                            // Decrypt with false uses PKCS#1 v1.5 padding. The data must have been
                            // encrypted with the public key sent in the handshake.
                            garbemexEvent = JsonSerializer.Deserialize<CooperationData>(_rsaProvider.Decrypt(cipheredByteArray, false));
                        }
                        catch (Exception ex) when (ex is CryptographicException || ex is JsonException)
                        {
                            // A bad packet is logged and skipped, and the connection stays open.
                            LoggingCooperationEvent(Word.CooperationDataAbnormal, _hostAddress, Word.Warning);
                            continue;
                        }
                        // A JSON "null" body deserializes to null and is ignored.
                        if (garbemexEvent != null)
                            ReceiveEvent(garbemexEvent.Event);
                    }
                }
                catch (Exception)
                {
                    // 接続失敗・切断・データ異常
                }
                // Reached on every path: failure, disconnection or stop.
                client.Close();
                // Only when still running, so a close done by CooperationStop is not logged as the
                // host disconnecting.
                if (_isConnected && _isRunning)
                {
                    _isConnected = false;
                    MessageHub.RefreshHeader();
                    LoggingCooperationEvent(Word.CooperationHostDisconnected, _hostAddress, Word.Warning);
                    var iconManager = IconManager.GetInstance();
                    iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
                }
                // Returns early when CooperationStop sets the event, and the loop test then ends
                // the thread.
                _stopEvent.WaitOne(_tryConnectTime);
            }
        }

        /// <summary>
        /// 長さ(4byte) + データを受信する
        /// </summary>
        private static Byte[] ReadData(NetworkStream stream)
        {
            Byte[] bytes = new Byte[4];
            // ReadExactly throws EndOfStreamException if the host closes before 4 bytes arrive,
            // and the connection is then dropped.
            stream.ReadExactly(bytes, 0, 4);
            int dataLength = BitConverter.ToInt32(bytes);
            // Bytes 00 01 00 00 read on a little-endian machine give 256, which is accepted. A
            // negative value or one above 2048 drops the connection, and 0 yields an empty buffer.
            if (dataLength > _maxDataLength || dataLength < 0)
                throw new InvalidDataException();
            var buffer = new Byte[dataLength];
            stream.ReadExactly(buffer, 0, dataLength);
            return buffer;
        }

        /// <summary>
        /// 主サーバからのイベントを処理する(SNMPClient と同じ処理)
        /// </summary>
        private void ReceiveEvent(Word ev)
        {
            switch (ev)
            {
                case Word.PowerFailureMessage:
                    // Repeated failure notices are ignored until a recovery. Tasks run on the
                    // thread pool so the receive loop keeps reading.
                    if (!_isAcFailed)
                    {
                        _isAcFailed = true;
                        LoggingCooperationEvent(ev, _hostAddress, Word.Warning);
                        Task.Run(() =>
                        {
                            TaskManager.ExecuteTaskForTrigger(GARBEMEX.Models.SmartTaskData.TriggerType.AcFail);
                        });
                    }
                    break;
                case Word.PowerRecoveryMessage:
                    // A recovery counts only after a failure, and not once shutdown has begun.
                    if (_isAcFailed && !_isShutdowned)
                    {
                        _isAcFailed = false;
                        LoggingCooperationEvent(ev, _hostAddress, Word.Information);
                        Task.Run(() =>
                        {
                            TaskManager.ExecuteTaskForTrigger(GARBEMEX.Models.SmartTaskData.TriggerType.AcRecovery);
                        });
                    }
                    break;
                case Word.CooperationShutdownMessage:
                // The "without task" variant skips the shutdown tasks but still ends the OS.
                case Word.CooperationShutdownWithoutTaskMessage:
                    if (!_isShutdowned)
                    {
                        _isShutdowned = true;
                        CommonDefine.RoleManagerInstance.IsShutdowning = true;
                        LoggingCooperationEvent(ev, _hostAddress, Word.Information);
                        IconManager iconManager = IconManager.GetInstance();
                        iconManager.SendIconEvent(IconManager.IconEvent.HideButton);
                        if (ev == Word.CooperationShutdownMessage)
                            TaskManager.ExecuteTaskForShutdownTrigger();
                        // When HibernateSupport returns 1, true is passed only for the Shutdown
                        // mode. Otherwise true is always passed.
                        if (OSManager.HibernateSupport() == 1)
                            OSManager.OsTerminal(_shutdownMode == OSShutdownMode.Shutdown);
                        else
                            OSManager.OsTerminal(true);//force shutdown
                    }
                    break;
                default:
                    // An unknown event is logged with its number as the data, and the connection
                    // stays open.
                    LoggingCooperationEvent(Word.CooperationDataAbnormal, ((int)ev).ToString(), Word.Warning);
                    break;
            }
        }

        public bool IsConneted()
        {
            return _isConnected;
        }
        public bool CheckHost(out string host)
        {
            // When not connected, the host is an empty string and the result is false.
            if (_isConnected)
                host = _hostAddress;
            else
                host = string.Empty;
            return _isConnected;
        }
        public void ResumeFromHibernate()
        {
            // Clears both flags so that failure and shutdown notices are acted on again after
            // resuming.
            _isShutdowned = false;
            _isAcFailed = false;
        }
    }
}
