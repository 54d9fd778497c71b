/*
 * Runs the two cooperation roles. CooperationServer listens on a TCP port and accepts peers that
 * send an 11-byte ASCII greeting followed by a length-prefixed XML RSA public key. It acknowledges
 * each peer with a length-prefixed JSON event, then pushes every broadcast event to all registered
 * peers, encrypted with each peer's own key. A background thread runs the accept loop as a task
 * and blocks until StopListenGARBEMEX wakes it, with ClientLock guarding the peer table.
 * SNMPClient instead polls an SNMP agent every second, tracking connection, AC-failure and
 * shutdown state to run trigger tasks and call OSManager.OsTerminal once time on battery reaches
 * the configured delay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Text.Json;
using System.Timers;
using Lextm.SharpSnmpLib;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Models.ShutdownData;
using System.Threading.Tasks;
using GARBEMEX.Hub.MessageHub;
using System.Text;
using System.Security.Cryptography;
using GARBEMEX.Service.Logger;
using System.Runtime.Versioning;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;
using System.Linq;

namespace GARBEMEX.Service.CooperationShutdown
{
    public class CooperationServer : CooperationCommon
    {
        private const int _tryListenTime = 30000; //連線失敗原因port被佔用，重試時間
        
        /// <summary>
        /// Both greetings are exactly 11 ASCII characters, which is why InitialLength is 11;
        /// "Monitoring-" starts peer registration, while "Cooperation" is echoed back and the
        /// connection closed.
        /// </summary>
        public static readonly string ConnectedString = "Monitoring-";
        public static readonly string TryConnectString = "Cooperation";
        public static readonly int InitialLength = 11;

        /// <summary>
        /// Bound to IPAddress.Any, so it accepts connections on every local interface once the
        /// accept loop starts it.
        /// </summary>
        public TcpListener Listener;
        public bool IsRunning { set; get; }
        /// <summary>
        /// StopListenGARBEMEX sets this; StartListenThread blocks on it and then waits for the
        /// listening task to end.
        /// </summary>
        public AutoResetEvent AutoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Lets StopListenGARBEMEX cut short the retry wait that follows a failed Listener.Start.
        /// </summary>
        public AutoResetEvent AutoResetEventStopListen = new AutoResetEvent(false);
        /// <summary>
        /// Maps each registered connection to the XML RSA public key it sent during the handshake;
        /// this class accesses it under ClientLock.
        /// </summary>
        public Dictionary<TcpClient, string> Clients = new Dictionary<TcpClient, string>();
        public object ClientLock = new object();

        /// <summary>
        /// One thread instance created with the server; it is a background thread, so it does not
        /// keep the process alive.
        /// </summary>
        private Thread _startListenThread = new Thread(StartListenThread) { IsBackground = true };

        /// <summary>
        /// Only creates the listener object; no socket listens until StartListenGARBEMEX runs the
        /// accept loop.
        /// </summary>
        public CooperationServer(int port)
        {
            this.Listener = new TcpListener(System.Net.IPAddress.Any, port);
        }

        /// <summary>
        /// Thread body: starts the accept loop as a task, sleeps until StopListenGARBEMEX sets
        /// AutoResetEvent, then waits for the task. Listener.Stop makes AcceptTcpClient throw, so
        /// the task ends with an exception; the AggregateException from Wait is swallowed so the
        /// stop event still gets logged.
        /// </summary>
        public static void StartListenThread(object serv)
        {
            var server = (CooperationServer)serv;
            var tokenSource = new CancellationTokenSource();
            var listeningTask = Task.Run(server.ListenGARBEMEXClient, tokenSource.Token);

            server.AutoResetEvent.WaitOne();
            tokenSource.Cancel();
            try
            {
                listeningTask.Wait();
            }
            catch (AggregateException) { }
            finally
            {
                tokenSource.Dispose();
                LoggingCooperationEvent(Word.PrimaryModeStop, string.Empty, Word.Information);
            }
        }

        /// <summary>
        /// Does nothing while already running. IsRunning is set before the thread starts so the
        /// accept loop sees true on its first check; if Thread.Start runs out of memory, the flag
        /// is rolled back and the listener stopped.
        /// </summary>
        public void StartListenGARBEMEX()
        {
            if (!IsRunning)
            {
                try
                {
                    IsRunning = true;
                    this._startListenThread.Start(this);
                }
                catch (OutOfMemoryException ex)
                {
                    LoggingCooperationEvent(Word.CooperationServerFailed, string.Empty, Word.Error);
                    if (OperatingSystem.IsWindows())
                        ApplicationLogger.OutputEventLog(ex.Message, EventLogEntryType.Error);
                    Listener.Stop();
                    IsRunning = false;
                }
            }
        }
        /// <summary>
        /// Accept loop. It first retries Listener.Start while the port cannot be bound, then
        /// accepts peers and runs each handshake inline on this task, one peer at a time.
        /// </summary>
        public async Task ListenGARBEMEXClient()
        {
            while (IsRunning)
            {
                try
                {
                    Listener.Start();
                    break;
                }
                catch (SocketException ex)
                {
                    LoggingCooperationEvent(Word.PortListenFailed, string.Empty, Word.Error);
                    if (System.OperatingSystem.IsWindows())
                        ApplicationLogger.OutputEventLog(ex.Message, EventLogEntryType.Error);
                    // Blocks for up to 30000 ms; StopListenGARBEMEX sets the event to end the wait
                    // early, and IsRunning is then false, so the retry loop exits.
                    AutoResetEventStopListen.WaitOne(_tryListenTime);
                    continue;
                }
            }

            while (true)
            {
                // Blocks until a peer connects, or until Listener.Stop aborts the call with an
                // exception that ends the task.
                var garbemexTcpClient = Listener.AcceptTcpClient();
                // A connection accepted while the server is stopping ends the loop instead of
                // being handled.
                if (!IsRunning)
                {
                    break;
                }

                if (garbemexTcpClient != null)
                {
                    NetworkStream stream = garbemexTcpClient.GetStream();
                    // Each Read below waits at most 2 seconds; a timeout surfaces as the
                    // IOException handled at the end of the handshake.
                    stream.ReadTimeout = 2000;
                    try
                    {
                        Byte[] bytes = new Byte[4];
                        int len = 0;
                        // do { } while (false) runs once and lets every failed step break straight
                        // to the end of the handshake.
                        do
                        {
                            Byte[] receiveData = new Byte[InitialLength];
                            // The greeting must arrive in a single Read of exactly 11 bytes; any
                            // other count closes the connection.
                            if ((len = stream.Read(receiveData, 0, InitialLength)) != InitialLength)
                            {
                                garbemexTcpClient.Close();
                                break;
                            }
                            else
                            {
                                var webTryConnectString = System.Text.Encoding.ASCII.GetString(receiveData, 0, len);
                                // Anything other than "Monitoring-" is closed; "Cooperation" first
                                // gets its 11 bytes written back, followed by a 100 ms pause
                                // before Close.
                                if (webTryConnectString != ConnectedString)
                                {
                                    if (webTryConnectString == TryConnectString)
                                    {
                                        stream.Write(receiveData);
                                        Thread.Sleep(100);
                                    }
                                    garbemexTcpClient.Close();
                                    break;
                                }
                            }

                            // Next comes a 4-byte length in BitConverter's host byte order; fewer
                            // than 4 bytes in one Read closes the connection.
                            if ((len = stream.Read(bytes, 0, 4)) == 4)
                            {
                                int dataLength = BitConverter.ToInt32(bytes);
                                // Accepts lengths from 0 to 2048 inclusive; for example, a
                                // declared length of 4096 or -1 closes the connection before any
                                // buffer is allocated.
                                if (dataLength > 2048 || dataLength < 0)
                                {
                                    garbemexTcpClient.Close();
                                    break;
                                }
                                var buffer = new byte[dataLength];

                                var readSuccess = false;

                                len = 0;
                                var publicKeyString = string.Empty;
                                var readIndex = 0;
                                // Reads until the declared length is filled, with readIndex
                                // advancing by each partial read. A Read that returns 0 means the
                                // peer closed early; that sets readSuccess, and the connection is
                                // closed below.
                                while (dataLength > 0)
                                {
                                    if ((len = stream.Read(buffer, readIndex, dataLength)) > 0)
                                    {
                                        readIndex += len;
                                        dataLength -= len;
                                        continue;
                                    }
                                    else
                                    {
                                        readSuccess = true;
                                        break;
                                    }
                                }

                                if (readSuccess)
                                {
                                    garbemexTcpClient.Close();
                                    break;
                                }

                                // Kept as text; SendToAllClient later passes it to
                                // RSACryptoServiceProvider.FromXmlString, so it must be an XML RSA
                                // key.
                                publicKeyString = System.Text.Encoding.UTF8.GetString(buffer);

                                // The acknowledgement is plain JSON with the same 4-byte length
                                // prefix, not encrypted; a write failure drops the peer before it
                                // is registered.
                                var garbemexEvent = new CooperationData { Event = Word.CooperationSecondaryComplete };
                                var jsonString = JsonSerializer.Serialize(garbemexEvent);

                                Byte[] sendBytes;
                                try
                                {
                                    sendBytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
                                    bytes = BitConverter.GetBytes(sendBytes.Length);
                                    stream.Write(bytes);
                                    stream.Write(sendBytes);
                                }
                                catch
                                {
                                    garbemexTcpClient.Close();
                                    break;
                                }
                                // Registration happens only after the acknowledgement is sent, and
                                // under ClientLock because SendToAllClient and StopListenGARBEMEX
                                // walk Clients from other threads.
                                lock (ClientLock)
                                {
                                    Clients.Add(garbemexTcpClient, publicKeyString);
                                }
                                if (garbemexTcpClient.Client.RemoteEndPoint != null)
                                {
                                    var endPoint = (IPEndPoint)(garbemexTcpClient.Client.RemoteEndPoint);
                                    LoggingCooperationEvent(Word.CooperationPrimaryComplete, endPoint.Address.ToString(), Word.Information);
                                }
                            }
                            else
                            {
                                garbemexTcpClient.Close();
                                break;
                            }
                        } while (false);
                    }
                    catch (IOException ex)
                    {
                        // Read timeouts close the connection here; the handshake then ends and the
                        // loop goes back to accepting.
                        if ((ex.InnerException is SocketException) && ((SocketException)(ex.InnerException)).SocketErrorCode == SocketError.TimedOut)
                        {
                            garbemexTcpClient.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears IsRunning, stops the listener and sets both events under ClientLock, then joins
        /// the thread outside the lock. The accept task takes ClientLock to register peers while
        /// StartListenThread waits for that task, so joining while holding the lock could deadlock.
        /// Registered peers are closed after the thread has exited.
        /// </summary>
        public void StopListenGARBEMEX()
        {
            Thread? listenThread = null;
            lock (ClientLock)
            {
                if (IsRunning)
                {
                    IsRunning = false;
                    // Stopping the listener aborts a blocked AcceptTcpClient, which is how the
                    // accept loop ends.
                    Listener.Stop();
                    AutoResetEventStopListen.Set();
                    AutoResetEvent.Set();
                    listenThread = this._startListenThread;
                }
            }
            if (listenThread != null)
            {
                listenThread.Join();
                lock (ClientLock)
                {
                    foreach (var item in Clients)
                    {
                        item.Key.Close();
                        Clients.Remove(item.Key);
                    }
                }
            }
        }
        /// <summary>
        /// Broadcasts one event to every registered peer: the UTF-8 JSON is encrypted separately
        /// for each peer with its XML public key using PKCS#1 v1.5 padding (fOAEP false), then sent
        /// as a 4-byte length followed by the ciphertext. Returns at once when the server is
        /// stopped.
        /// </summary>
        public void SendToAllClient(CooperationData garbemexEvent)
        {
            lock (ClientLock)
            {

                if (!IsRunning)
                {
                    return;
                }
                var jsonString = JsonSerializer.Serialize(garbemexEvent);

                foreach (var item in Clients)
                {
                    try
                    {
                        var stream = item.Key.GetStream();
                        Byte[] sendData = System.Text.Encoding.UTF8.GetBytes(jsonString);
                        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(); // 宣告 RSA 加解密的類別
                                                                                               // 將密鑰從 XML 格式的字串內容中，讀取出來
                        rsaProvider.FromXmlString(item.Value);
                        // One RSA block carries the whole message, so the JSON must fit: a
                        // 2048-bit key with PKCS#1 v1.5 allows at most 256 - 11 = 245 bytes.
                        // Larger payloads or unreadable keys raise CryptographicException, which
                        // skips that peer for this event but keeps it registered.
                        var cipheredByteArray = rsaProvider.Encrypt(sendData, false);
                        Byte[] bytes = BitConverter.GetBytes(cipheredByteArray.Length);
                        stream.Write(bytes);
                        stream.Write(cipheredByteArray);
                    }
                    catch (CryptographicException)
                    {
                    }
                    catch (IOException)
                    {
                        // A write failure counts as a disconnect: the peer is logged if its
                        // address is still known, then closed, disposed and removed.
                        if (item.Key.Client.RemoteEndPoint != null)
                        {
                            var clientEndPoint = (IPEndPoint)(item.Key.Client.RemoteEndPoint);
                            LoggingCooperationEvent(Word.CooperationClientDisconnected, clientEndPoint.Address.ToString(), Word.Warning);
                        }
                        item.Key.Close();
                        item.Key.Dispose();
                        Clients.Remove(item.Key);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Polls an SNMP agent for its on-battery seconds once per second and drives icons, logs,
    /// trigger tasks and OS termination from the answers. State flags change only on transitions,
    /// so each condition is logged once per change rather than on every poll.
    /// </summary>
    public class SNMPClient : CooperationCommon
    {
        /// <summary>
        /// True after a successful reply; false after a DNS, timeout or socket failure.
        /// </summary>
        private bool _isConnected;
        private string _ip;
        private int _port;
        private string _community;
        /// <summary>
        /// Seconds on battery before shutdown; 0 means shutdown starts on the first nonzero
        /// reading.
        /// </summary>
        private uint _delayTime;
        private OSShutdownMode _shutdownMode;
        /// <summary>
        /// Latches once shutdown starts so it runs only once; only ResumeFromHibernate clears it.
        /// </summary>
        private bool _isShutdowned;
        /// <summary>
        /// Latches on the first nonzero reading so AcFail triggers run once per outage.
        /// </summary>
        private bool _isAcFailed;
        /// <summary>
        /// Kept as a single delegate instance so CooperationStop unsubscribes exactly the handler
        /// CooperationStart subscribed.
        /// </summary>
        ElapsedEventHandler _snmpMonitor;

        /// <summary>
        /// 1000 ms auto-resetting timer, created disabled; each Elapsed calls CheckAC on a
        /// thread-pool thread.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(1000f) { AutoReset = true, Enabled = false };
        /// <summary>
        /// Starts true, so the first successful reply counts as a recovery: it logs SNMPRecovery
        /// and refreshes the header.
        /// </summary>
        public bool IsTimeout = true;

        public void CheckSNMP(object? sender, EventArgs e)
        {
            CheckAC();
        }

        public SNMPClient(string ip, int port, string community, uint delayTime, OSShutdownMode shutdownMode)
        {
            this._ip = ip;
            this._port = port;
            this._community = community;
            this._delayTime = delayTime;
            this._shutdownMode = shutdownMode;
            this._snmpMonitor = new ElapsedEventHandler(CheckSNMP);
        }

        /// <summary>
        /// Guarded by Enabled so repeated calls do not subscribe the handler twice.
        /// </summary>
        public void CooperationStart()
        {
            if (!_timer.Enabled)
            {
                _timer.Elapsed += _snmpMonitor;
                _timer.Start();
            }
        }

        /// <summary>
        /// Sends a Disconnected icon only when the link was up, because the timeout path in CheckAC
        /// already sent one for a dropped link.
        /// </summary>
        public void CooperationStop()
        {
            if (_timer.Enabled)
            {
                _timer.Stop();
                _timer.Elapsed -= _snmpMonitor;
            }
            if (_isConnected && !IsTimeout)
            {
                var iconManager = IconManager.GetInstance();
                iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
            }
        }

        public int GetWaitingTime()
        {
            return 0;
        }

        /// <summary>
        /// One poll. Resolves _ip through DNS every time and sends an SNMP v1 GET for
        /// upsSecondsOnBatteryOID to the first address, with a 2000 ms timeout. A resolution
        /// failure, SNMP timeout or socket error all take the same path: the first failure after a
        /// good reply marks the link down, logs SNMPTimeout and shows the Disconnected icon, and
        /// later failures change nothing.
        /// </summary>
        private void CheckAC()
        {
            IPAddress[] targetIP;
            try
            {
                targetIP = Dns.GetHostAddresses(_ip);
            }
            catch
            {
                if (!IsTimeout)
                {
                    _isConnected = false;
                    IsTimeout = true;
                    MessageHub.RefreshHeader();
                    LoggingCooperationEvent(Word.SNMPTimeout, _ip, Word.Warning);
                    var iconManager = IconManager.GetInstance();
                    iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
                }
                return;
            }
            try
            {
                IList<Variable> seconds = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(targetIP[0], _port),
                        new OctetString(_community),
                        new List<Variable> { new Variable(new ObjectIdentifier(CommonDefine.upsSecondsOnBatteryOID)) },
                        2000);
                // Exactly one variable is expected; any other count is logged as
                // SNMPDataOutOfRange and leaves all state unchanged.
                if (seconds.Count == 1)
                {
                    if (!_isConnected)
                    {
                        _isConnected = true;
                        var iconManager = IconManager.GetInstance();
                        iconManager.SendIconEvent(IconManager.IconEvent.CooperationNormal);
                    }
                    if (IsTimeout)
                    {
                        IsTimeout = false;
                        MessageHub.RefreshHeader();
                        LoggingCooperationEvent(Word.SNMPRecovery, _ip, Word.Information);
                    }

                    Variable vb = seconds[0];
                    uint secondsOnBattery;
                    // Data that does not parse as an unsigned integer is logged as
                    // SNMPDataAbnormal with the raw text.
                    if (uint.TryParse(vb.Data.ToString(), out secondsOnBattery))
                    {
                        if (secondsOnBattery > 0)
                        {
                            // AcFail trigger tasks run once per outage on a separate task, so the
                            // poll does not wait for them.
                            if (!_isAcFailed)
                            {
                                _isAcFailed = true;
                                LoggingCooperationEvent(Word.PowerFailureDetected, _ip, Word.Warning);
                                Task.Run(() =>
                                {
                                    TaskManager.ExecuteTaskForTrigger(GARBEMEX.Models.SmartTaskData.TriggerType.AcFail);
                                });
                            }

                            // With delay 0, the first nonzero reading starts shutdown; otherwise
                            // shutdown waits for the reading to reach the delay. For example, with
                            // delay 60, a reading of 45 only keeps the AC-failed state, and a
                            // reading of 60 starts shutdown.
                            if (_delayTime == 0)
                            {
                                if ((secondsOnBattery > 0) && !_isShutdowned)
                                {
                                    // Shutdown sequence: latch, mark the shared role manager as
                                    // shutting down, hide the button, run shutdown trigger tasks
                                    // synchronously, then terminate.
                                    _isShutdowned = true;
                                    CommonDefine.RoleManagerInstance.IsShutdowning = true;
                                    LoggingCooperationEvent(Word.SNMPWaitTimeFinish, secondsOnBattery.ToString(), Word.Warning);

                                    IconManager iconManager = IconManager.GetInstance();
                                    iconManager.SendIconEvent(IconManager.IconEvent.HideButton);
                                    TaskManager.ExecuteTaskForShutdownTrigger();
                                    // When HibernateSupport returns 1, the configured mode chooses
                                    // the argument; any other result passes true regardless of
                                    // _shutdownMode.
                                    if (OSManager.HibernateSupport() == 1)
                                        OSManager.OsTerminal(_shutdownMode == OSShutdownMode.Shutdown);
                                    else
                                        OSManager.OsTerminal(true);//force shutdown
                                }
                            }
                            else
                            {
                                if ((secondsOnBattery >= _delayTime) && !_isShutdowned)
                                {
                                    _isShutdowned = true;
                                    CommonDefine.RoleManagerInstance.IsShutdowning = true;
                                    LoggingCooperationEvent(Word.SNMPWaitTimeFinish, secondsOnBattery.ToString(), Word.Warning);
                                    IconManager iconManager = IconManager.GetInstance();
                                    iconManager.SendIconEvent(IconManager.IconEvent.HideButton);
                                    TaskManager.ExecuteTaskForShutdownTrigger();
                                    if (OSManager.HibernateSupport() == 1)
                                        OSManager.OsTerminal(_shutdownMode == OSShutdownMode.Shutdown);
                                    else
                                        OSManager.OsTerminal(true);//force shutdown
                                }
                            }

                        }
                        else if (secondsOnBattery == 0)
                        {
                            // A zero reading after an outage clears the AC-failed latch and runs
                            // AcRecovery triggers, but not once shutdown has started.
                            if (_isAcFailed && !_isShutdowned)
                            {
                                _isAcFailed = false;
                                LoggingCooperationEvent(Word.PowerRecoveryDetected, _ip, Word.Information);
                                Task.Run(() =>
                                {
                                    TaskManager.ExecuteTaskForTrigger(GARBEMEX.Models.SmartTaskData.TriggerType.AcRecovery);
                                });
                            }
                        }
                        else
                            LoggingCooperationEvent(Word.SNMPDataAbnormal, vb.Data.ToString(), Word.Error);
                    }
                    else
                        LoggingCooperationEvent(Word.SNMPDataAbnormal, vb.Data.ToString(), Word.Error);
                }
                else
                    LoggingCooperationEvent(Word.SNMPDataOutOfRange, seconds.Count().ToString(), Word.Error);
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                //ConnectTimeout
                if (!IsTimeout)
                {
                    _isConnected = false;
                    IsTimeout = true;
                    MessageHub.RefreshHeader();
                    LoggingCooperationEvent(Word.SNMPTimeout, _ip, Word.Warning);
                    var iconManager = IconManager.GetInstance();
                    iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
                }
            }
            catch (SocketException)
            {
                if (!IsTimeout)
                {
                    _isConnected = false;
                    IsTimeout = true;
                    MessageHub.RefreshHeader();
                    LoggingCooperationEvent(Word.SNMPTimeout, _ip, Word.Warning);
                    var iconManager = IconManager.GetInstance();
                    iconManager.SendIconEvent(IconManager.IconEvent.Disconnected);
                }
            }
            return;
        }
        public bool IsConneted()
        {
            return _isConnected;
        }
        /// <summary>
        /// Outputs _ip while connected and an empty string otherwise; the return value is the same
        /// flag IsConneted returns.
        /// </summary>
        public bool CheckHost(out string host)
        {
            if (_isConnected)
                host = _ip;
            else
                host = string.Empty;
            return _isConnected;
        }
        /// <summary>
        /// Clears both latches, so the next nonzero reading fires AcFail again and can start
        /// shutdown again.
        /// </summary>
        public void ResumeFromHibernate()
        {
            _isShutdowned = false;
            _isAcFailed = false;
        }
    }
}
