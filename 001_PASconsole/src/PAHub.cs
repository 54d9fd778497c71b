/*
 * A single SignalR client for the message hub at CommonDefine.UrlOfPA. Incoming values are copied
 * into the shared UPSData instance under UPSData._lock. Disconnect and role-change notices also
 * store a SignalRCondition and set an AutoResetEvent that WaitMainSignal blocks on, and Exit uses
 * the same path. Test notices only update UPSTestCondition and wake no waiter.
 */
using Microsoft.AspNetCore.SignalR.Client;
using PAS_console;
using System.Threading;
using System.Threading.Tasks;

namespace PAS_console
{
    internal class PAHub
    {
        //SignalR
        public HubConnection hubConnection { get; set; }

        static PAHub paHub { get; set; }

        //通知情報の格納先
        SignalRCondition condition { get; set; }
        public SignalRCondition UPSTestCondition { get; set; }

        /// <summary>
        /// Created on the first call. The constructor runs Build, so that first call also connects,
        /// waiting up to two seconds.
        /// </summary>
        public static PAHub GetInstance()
        {
            if (paHub == null)
            {
                paHub = new PAHub();
            }
            return paHub;
        }

        /// <summary>
        /// Releases one waiter per Set and then resets. Several Sets before a wait collapse into
        /// one wake-up, and the waiter sees only the last stored condition.
        /// </summary>
        AutoResetEvent autoResetEventForMain = new AutoResetEvent(false);

        private PAHub() => Build();

        /// <summary>
        /// Builds the connection on UrlOfPA and starts it. Called again after the port changes,
        /// so the connection on the old URL is disposed first.
        /// </summary>
        public void Build()
        {
            // The old connection's DisposeAsync is started but not awaited.
            _ = hubConnection?.DisposeAsync();
            //ハブコネクションを構築
            hubConnection = new HubConnectionBuilder()
                .WithUrl(CommonDefine.UrlOfPA + "/MessageHub")
                .WithAutomaticReconnect()
                .Build();

            //データ受信
            hubConnection.On<UPSData>("ReceiveMessage", (data) =>
            {
                UPSData nowData = UPSData.GetInstance();

                lock (UPSData._lock)
                {
                    nowData.inputvoltage       = data.inputvoltage;
                    nowData.outputvoltage      = data.outputvoltage;
                    nowData.outputload         = data.outputload;
                    nowData.inputfrequency     = data.inputfrequency;
                    nowData.outputfrequency    = data.outputfrequency;
                    nowData.batteryvalue       = data.batteryvalue;
                }

            });

            //切断通知
            hubConnection.On("UPSDisconnected", () =>
            {
                UPSData nowData = UPSData.GetInstance();

                lock (UPSData._lock)
                {
                    // "----" replaces every live value while the UPS is disconnected.
                    nowData.inputvoltage       = "----";
                    nowData.outputvoltage      = "----";
                    nowData.outputload         = "----";
                    nowData.inputfrequency     = "----";
                    nowData.outputfrequency    = "----";
                    nowData.batteryvalue       = "----";
                }
                //何か情報を通知し、メインルーチンを動かす
                condition = SignalRCondition.UPSDisconnected;
                autoResetEventForMain.Set();
            });

            //ロール変更通知
            hubConnection.On<string, RoleType>("RoleChanged", (data1, data2) =>
            {
                switch (data2)
                {
                    case RoleType.Primary:
                        condition = SignalRCondition.RoleChangedPrimary;
                        break;
                    case RoleType.Secondary:
                        condition = SignalRCondition.RoleChangedSecondary;
                        break;
                    case RoleType.SNMPClient:
                        condition = SignalRCondition.RoleChangedSNMP;
                        break;
                    // An unknown role leaves condition as it was but still sets the event, so the
                    // waiter receives the previous condition again.
                    default:
                        break;
                }
                autoResetEventForMain.Set();
            });

            //試験関連通知
            hubConnection.On("FunctionTesting", () =>
            {
                this.UPSTestCondition = SignalRCondition.FunctionTesting;
            });

            hubConnection.On("FunctionTestFinished", () =>
            {
                this.UPSTestCondition = SignalRCondition.FunctionTestFinished;
            });

            hubConnection.On("FunctionTestCancel", () =>
            {
                this.UPSTestCondition = SignalRCondition.FunctionTestCancel;
            });


            // Waits at most two seconds. If the server is not reachable by then, Build returns
            // anyway while StartWithRetryAsync keeps retrying every two seconds in the background.
            StartWithRetryAsync().Wait(2000);
        }

        private async Task StartWithRetryAsync()
        {
            while (true)
            {
                try
                {
                    await hubConnection.StartAsync();
                    return;
                }
                catch
                {
                    await Task.Delay(2000);
                }
            }
        }

        public SignalRCondition WaitMainSignal()
        {
            // Blocks the calling thread until a notice handler or Exit sets the event.
            autoResetEventForMain.WaitOne();
            return condition;
        }

        public void Exit()
        {
            //終了信号
            condition = SignalRCondition.Exit;
            autoResetEventForMain.Set();
        }
    }
}
