/*
 * Bridges the service and a separate icon process through the native PipeServer library. A single
 * lazily created instance starts the server pipe with a callback and reports Disconnected at once.
 * Afterwards, outgoing state goes out as GARBEMEXData records that carry an IconEvent number and
 * optional text. UpdateIcon chooses the icon state from the current role and UPS data.
 * ReceiveFromIcon answers incoming events: a heartbeat triggers UpdateIcon, and the countdown
 * events stop or continue the UPS shutdown wait. SendIconEvent is the general sender, and
 * ResumeFromHibernate clears the icon's text, time, button and window.
 */
using System.Runtime.InteropServices;
using GARBEMEX.Common;
using GARBEMEX.Models;
using PowerAttendant.Models;

namespace GARBEMEX.Service
{
    public class IconManager
    {
        #region dll functions

        [DllImport("PipeServer", EntryPoint = "SendGARBEMEXData")]
        private static extern int SendGARBEMEXData(ref GARBEMEXData data);

        [DllImport("PipeServer", EntryPoint = "StartServerPipe")]
        private static extern void StartServerPipe(ReceiveGARBEMEXData p);

        #endregion

        #region enum, delegate, struct
        /// <summary>
        /// The numeric values, counted from Beat = 0 in declaration order, are what crosses the
        /// pipe, so inserting or reordering members changes what the other side receives.
        /// </summary>
        public enum IconEvent
        {
            Beat = 0,
            PipeConnected,      
            PipeDisconnected,
            UPSNormal,
            UPSBattery,
            UPSAbnormal,
            CooperationNormal,
            Disconnected,
            DisplayText,
            DisplayTime,       
            DisplayButton,
            EnableButton,
            DisableButton,
            HideText,           
            HideTime,
            HideButton,
            ShowIconWindow,
            HideIconWindow,
            StartCountdown,
            StopCountdown,
            DisplayText2,
            HideText2
        };

        /// <summary>
        /// Sequential Unicode layout, with Data1 marshaled into a fixed 128-character inline
        /// buffer, so text must fit that buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct GARBEMEXData
        {
            public int GARBEMEXEvent;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Data1;
        };

        private delegate void ReceiveGARBEMEXData(GARBEMEXData data);
        #endregion

        private static IconManager _iconManager;
        /// <summary>
        /// Holds the callback delegate for the instance's lifetime, so the garbage collector cannot
        /// reclaim it while native code keeps the pointer passed to StartServerPipe.
        /// </summary>
        private ReceiveGARBEMEXData _rcvCallback;
        private bool _initialed;
        internal bool _showPopup;

        /// <summary>
        /// The first call constructs the instance, which starts the pipe server and sends
        /// Disconnected; later calls return the same object.
        /// </summary>
        public static IconManager GetInstance()
        {
            _iconManager ??= new IconManager();
            return _iconManager;
        }

        /// <summary>
        /// Only the Primary, Secondary and SNMPClient roles send anything; with no role manager or
        /// with another role, the icon is left as it is.
        /// </summary>
        public void UpdateIcon()
        {
            var roleManager = CommonDefine.RoleManagerInstance;
            if (roleManager != null)
            {
                if (roleManager.RoleType == RoleType.Primary)
                {
                    // Before redundancy starts, a redundant setup shows Disconnected; otherwise
                    // the single UPS decides the icon.
                    if (!UPSRedundant.IsRedundancyStarted)
                    {
                        if (UPSRedundant.IsRedundancy)
                        {
                            SendIconEvent(IconEvent.Disconnected);
                            return;
                        }
                        UpsDataFactory.UPSInstance? ups = UpsDataFactory.UPSInstance.GetUPSInstance();
                        if (ups == null)
                        {
                            var message = CommonDefine.Localizer[Localization.LocalizationDefine[Word.UpsDisconnect]];
                            GARBEMEXData iconData = new()
                            {
                                GARBEMEXEvent = (int)IconManager.IconEvent.Disconnected,
                            };
                            SendGARBEMEXData(ref iconData);
                            return;
                        }
                        // Battery output picks UPSBattery and anything else picks UPSNormal; any
                        // nonzero status, or a weak battery on the UPS or on an EBM, overrides
                        // both with UPSAbnormal.
                        IconManager.IconEvent icon = (ups.UPSPowerStatus== Word.BatteryOutput) ? IconEvent.UPSBattery : IconEvent.UPSNormal;
                        if (ups.BatteryStatus != 0 || ups.UPSStatus != 0 || ups.EBMStatus != 0 ||
                            ups.BatteryLife == Word.BatteryWeak ||
                            ups.EBM1BatteryLife == Word.BatteryWeak ||
                            ups.EBM2BatteryLife == Word.BatteryWeak ||
                            ups.EBM3BatteryLife == Word.BatteryWeak)
                        {
                            icon = IconEvent.UPSAbnormal;
                        }
                        SendIconEvent(icon);
                        return;
                    }
                    // With redundancy running, Instances and GlobalSerials are read as parallel
                    // lists by index, and a null instance counts as failed.
                    var upscount = UPSRedundant.GlobalSerials.Count;
                    int batteryCount = 0, hasFaildCount = 0, shutdownCount = 0;
                    IconManager.IconEvent icon2 = IconEvent.UPSNormal;
                    for (int i = 0; i < upscount; i++)
                    {
                        UpsDataFactory.UPSInstance? ups;
                        if ((ups = UPSRedundant.Instances[i]) == null)
                        {
                            hasFaildCount++;
                        }
                        else if (ups.UPSPowerStatus == Word.BatteryOutput)
                        {
                            batteryCount++;
                        }
                        // The first abnormal unit ends the scan, so the counts gathered up to that
                        // point are never used.
                        if (ups != null && (ups.BatteryStatus != 0 || ups.UPSStatus != 0 || ups.EBMStatus != 0 || 
                            ups.BatteryLife == Word.BatteryWeak ||
                            ups.EBM1BatteryLife == Word.BatteryWeak ||
                            ups.EBM2BatteryLife == Word.BatteryWeak ||
                            ups.EBM3BatteryLife == Word.BatteryWeak))
                        {
                            icon2 = IconEvent.UPSAbnormal;
                            break;
                        }
                        // Shutdown is counted by serial even for a null instance, so a missing
                        // unit that is also listed as shut down adds to both counts.
                        if (UPSRedundant.ShutdownedSerials.Contains(UPSRedundant.GlobalSerials[i]))
                        {
                            shutdownCount++;
                        }
                    }
                    if (icon2 != IconEvent.UPSAbnormal)
                    {
                        // Battery output takes precedence over failures. A count shows once it
                        // reaches the threshold, as the shutdown starts then: with a threshold of
                        // 1, one unit on battery shows the battery icon even if another has failed.
                        if (batteryCount >= UPSRedundant.GlobalThreshold)
                        {
                            icon2 = IconEvent.UPSBattery;
                        }
                        else if (hasFaildCount >= UPSRedundant.GlobalThreshold || hasFaildCount + shutdownCount >= UPSRedundant.GlobalThreshold)
                        {
                            // Example with threshold 2 and three units: one null, one shut down
                            // and one normal give failed 1 plus shutdown 1 = 2, so the result is
                            // UPSAbnormal; with none on battery, UPSBattery does not apply.
                            icon2 = IconEvent.UPSAbnormal;
                        }
                    }
                    SendIconEvent(icon2);
                    return;
                }
                // Secondary and SNMPClient show only link state: CooperationNormal when connected
                // and Disconnected otherwise. It is sent directly, without the popup substitution
                // done in SendIconEvent.
                if (roleManager.RoleType == RoleType.Secondary)
                {
                    IconManager.IconEvent icon;
                    if (roleManager.IsConnected())
                    {
                        icon = IconEvent.CooperationNormal;
                    }
                    else
                    {
                        icon = IconEvent.Disconnected;
                    }
                    GARBEMEXData iconData = new()
                    {
                        GARBEMEXEvent = (int)icon,
                    };
                    SendGARBEMEXData(ref iconData);
                    return;
                }
                //SnmpClient
                if (roleManager.RoleType == RoleType.SNMPClient)
                {
                    IconManager.IconEvent iconSNMP;
                    if (roleManager.IsConnected())
                    {
                        iconSNMP = IconEvent.CooperationNormal;
                    }
                    else
                    {
                        iconSNMP = IconEvent.Disconnected;
                    }
                    GARBEMEXData iconDataSNMP = new()
                    {
                        GARBEMEXEvent = (int)iconSNMP,
                    };
                    SendGARBEMEXData(ref iconDataSNMP);
                    return;
                }
            }
        }

        /// <summary>
        /// Only the Primary role forwards to UpsShutdown.UpdateDialog; the role manager is assumed
        /// to be set before this is called.
        /// </summary>
        public void UpdateDialog(TimeSpan? timeSpan = null)
        {
            RoleManager roleManager = CommonDefine.RoleManagerInstance!;
            if (roleManager.RoleType == RoleType.Primary)
            {
                UpsShutdown.UpdateDialog();
            }
        }

        /// <summary>
        /// Invoked from native code when the icon process sends an event; numbers outside IconEvent
        /// are dropped before the switch.
        /// </summary>
        private void ReceiveFromIcon(GARBEMEXData data)
        {
            if (!Enum.IsDefined<IconEvent>((IconEvent)data.GARBEMEXEvent))
            {
                return;
            }
            RoleManager roleManager = CommonDefine.RoleManagerInstance!;
            switch ((IconEvent)data.GARBEMEXEvent)
            {
                // A heartbeat from the icon is answered by recomputing and resending the icon
                // state.
                case IconEvent.Beat:
                    UpdateIcon();
                    break;
                case IconEvent.StopCountdown:
                    UpsShutdown.ShutdownWaitTimeInterrupt(false);
                    break;
                case IconEvent.StartCountdown:
                    UpsShutdown.ShutdownContinue();
                    break;
                default:
                    break;
            }
        }
        private IconManager()
        {
            // The callback is registered before the first send, and the icon starts as
            // Disconnected until a later event replaces it.
            _rcvCallback = new ReceiveGARBEMEXData(ReceiveFromIcon);
            StartServerPipe(_rcvCallback);

            GARBEMEXData iconData = new()
            {
                GARBEMEXEvent = (int)IconManager.IconEvent.Disconnected,
            };
            SendGARBEMEXData(ref iconData);
        }

        public void SendIconEvent(IconEvent e, string data = "")
        {
            // While popups are off, a request to show the icon window is turned into a hide
            // request; all other events pass through unchanged.
            if (e == IconEvent.ShowIconWindow && !_showPopup)
            {
                e = IconEvent.HideIconWindow;
            }
            GARBEMEXData iconData = new()
            {
                GARBEMEXEvent = (int)e,
                Data1 = data,
            };
            SendGARBEMEXData(ref iconData);
        }

        /// <summary>
        /// Sends four hide events in order, clearing the text, time and button and hiding the
        /// window.
        /// </summary>
        public void ResumeFromHibernate()
        {
            SendIconEvent(IconEvent.HideText);
            SendIconEvent(IconEvent.HideTime);
            SendIconEvent(IconEvent.HideButton);
            SendIconEvent(IconEvent.HideIconWindow);
        }
    }
}
