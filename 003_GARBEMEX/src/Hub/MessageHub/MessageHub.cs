/*
 * SignalR hub that counts connected clients and lets other code broadcast UPS readings, connection
 * and status events, role changes and task times to all of them. OnConnectedAsync and
 * OnDisconnectedAsync update a static counter under a static lock and set a static flag that is
 * true while the count is above zero. Each static sender checks that flag first and does nothing
 * when no client is connected. It then sends through CommonDefine.HubContext instead of a hub
 * instance, so it can be called from outside a hub call. The SendAsync tasks are not awaited, so
 * callers return before delivery.
 */
using Microsoft.AspNetCore.SignalR;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.UpsDataFactory;

namespace GARBEMEX.Hub.MessageHub
{
    public class MessageHub : Microsoft.AspNetCore.SignalR.Hub
    {
        /// <summary>
        /// Count of open hub connections, shared by all hub instances and changed only inside
        /// connLock.
        /// </summary>
        private static int connections = 0;
        private static Object connLock = new Object();
        private static bool isConnected = false; // 保存連線狀態標記

        /// <summary>
        /// Queries the battery level only when a client is connected. A zero return code stores the
        /// reading as text, and any other code stores the localized Updating word. The six values
        /// are then broadcast as ReceiveMessage.
        /// </summary>
        public static void SendToClient(UPSInstance data)
        {
            if (isConnected == true)
            {
                int batteryRemained = 0;
                int returnCode = OmronUPSApi.GetCurrentBatteryLevel(data._UPSHandle, out batteryRemained);

                if (returnCode == 0)
                {
                    data.BatteryLevel = batteryRemained.ToString();
                }
                else
                {
                    data.BatteryLevel = Localization.LocalizationDefine[Word.Updating];
                }

                // The anonymous property names become the field names that clients read from the
                // message.
                CommonDefine.HubContext.Clients.All.SendAsync("ReceiveMessage",
                    new
                    {
                        inputVoltage = data.InputVoltage,
                        outputVoltage = data.OutputVoltage,
                        inputFrequency = data.InputFrequency,
                        outputFrequency = data.OutputFrequency,
                        outputLoad = data.OutputLoad,
                        batteryLevel = data.BatteryLevel
                    });
            }
        }

        /// <summary>
        /// A null serialNum sends UPSConnected with no argument; otherwise the serial number is its
        /// only argument.
        /// </summary>
        public static void ConnectedEvent(string serialNum = null)
        {
            if (isConnected == true)
            {
                if (serialNum == null)
                {
                    CommonDefine.HubContext.Clients.All.SendAsync("UPSConnected");
                }
                else
                {
                    CommonDefine.HubContext.Clients.All.SendAsync("UPSConnected", serialNum);
                }
            }
        }

        public static void DisconnectedEvent()
        {
            if (isConnected == true)
            {
                CommonDefine.HubContext.Clients.All.SendAsync("UPSDisconnected");
            }
        }

        /// <summary>
        /// Sends the same argument-less UPSDisconnected message as the overload above.
        /// </summary>
        public static void DisconnectedEvent(bool timeout, string serialNum)
        {
            if (isConnected == true)
            {
                CommonDefine.HubContext.Clients.All.SendAsync("UPSDisconnected");
            }
        }

        public static void UPSPowerChangedEvent(string serialNum)
        {
            if (isConnected == true)
            {
                CommonDefine.HubContext.Clients.All.SendAsync("UPSStatusChanged", serialNum);
            }
        }

        public static void RoleChanged(RoleType rolType)
        {
            if (isConnected == true)
            {
                string color = CommonDefine.RoleManagerInstance.GetRoleColor();

                CommonDefine.HubContext.Clients.All.SendAsync("RoleChanged", color, rolType);
            }

            // The IconManager update runs even when no client is connected; only the broadcast
            // depends on the flag.
            IconManager iconManager = IconManager.GetInstance();
            iconManager.UpdateIcon();
        }

        public static void RefreshHeader()
        {
            if (isConnected == true)
            {
                CommonDefine.HubContext.Clients.All.SendAsync("RefreshHeader");
            }
        }

        public override Task OnConnectedAsync()
        {
            string conectionId = Context.ConnectionId;
            lock (connLock)
            {
                if (isConnected == false)
                {
                    isConnected = true;
                }

                connections++;
            }
            return base.OnConnectedAsync();
        }

        /// <summary>
        /// The flag clears only when the count falls to zero: with two clients, one leaving takes
        /// the count from 2 to 1 and broadcasts go on.
        /// </summary>
        public override Task OnDisconnectedAsync(Exception e)
        {
            string conectionId = Context.ConnectionId;
            lock (connLock)
            {
                connections--;

                if (connections == 0)
                {
                    isConnected = false;
                }
            }
            return base.OnDisconnectedAsync(e);
        }

        public static void SendTaskTime()
        {
            if (isConnected == true)
            {
                UPSInstance data = UPSInstance.GetUPSInstance();

                // Nothing is sent without a UPS instance; the task time itself comes from
                // UpsShutdown.GetDbMaxTimeData.
                if (data != null)
                {
                    int taskTime = UpsShutdown.GetDbMaxTimeData();

                    CommonDefine.HubContext.Clients.All.SendAsync("SendTaskTime",
                    new
                    {
                        taskTime = taskTime,
                    }
                    );
                }
            }
        }

        public static void FunctionTestMessage(string functionEvent)
        {
            if (isConnected == true)
            {
                // The caller's string is used as the client method name itself, sent with no
                // arguments.
                CommonDefine.HubContext.Clients.All.SendAsync(functionEvent);
            }
        }
    }
}
