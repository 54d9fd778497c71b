/*
 * Routes UPS events for a device handle to the shared UPS instance state and to MessageHub
 * notifications. Connect and disconnect events add or remove either the single instance or, once
 * redundancy has started, per-serial instances. Every other event goes to
 * UPSInstance.TransferEvent. When a tracked device disconnects, the program configured for the
 * connection-error event runs on a background task.
 */
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using GARBEMEX.Models;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Common;
using Microsoft.EntityFrameworkCore;

namespace GARBEMEX
{
    public class EventDealHandle
    {
        /// <summary>
        /// SingleOrDefault yields null when no setting matches, so nothing runs; it throws if
        /// several match.
        /// </summary>
        private static void disconnectProcess()
        {
            ExternalSetting process;
            // DbLock is held only for the read and is released before the external program starts.
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (var db = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    process = db.ExternalSetting.SingleOrDefault(x => x.Event == Word.ConnectionError);
                }
            }
            if (process != null)
            {
                Service.LocalProcess.LocalProcess.RunProcess(process.ProgramPath ?? string.Empty, process.Timeout);
            }
        }
        public static void EventDeal(IntPtr upsHandle, int upsEvent, IntPtr data)
        {
            var u = UPSInstance.GetUPSInstance();
            switch ((UPSEvent)upsEvent)
            {
                case UPSEvent.Connected:                    
                    if (UPSRedundant.IsRedundancyStarted)
                    {
                        // A device is added only if its serial is read with status 0 and is listed
                        // in GlobalSerials.
                        if (OmronUPSApi.GetSerialNumber(upsHandle, out string serial) == 0 && UPSRedundant.GlobalSerials.Contains(serial))
                        {
                            UPSInstance.NewUPSInstanceForRedundant(upsHandle, "USB", serial, string.Empty);
                            MessageHub.ConnectedEvent(serial);
                        }
                    }
                    else if (!UPSRedundant.IsRedundancy && u == null)
                    {
                        // A connect creates an instance only if none exists yet, and the hub gets
                        // no serial.
                        UPSInstance.NewUPSInstance(upsHandle, "USB", string.Empty);
                        MessageHub.ConnectedEvent(null);
                    }
                    break;
                case UPSEvent.Disconnected:
                    if (UPSRedundant.IsRedundancyStarted)
                    {
                        // The index also selects the serial from GlobalSerials, so both lists are
                        // read as aligned by position. If it stays -1, the handle was untracked
                        // and nothing is notified or run.
                        var index = -1;
                        for(int i = 0; i < UPSRedundant.Instances.Count; i++)
                        {
                            if(UPSRedundant.Instances[i] != null && UPSRedundant.Instances[i]._UPSHandle == upsHandle)
                            {
                                index = i; break;
                            }
                        }
                        if (index != -1)
                        {
                            MessageHub.DisconnectedEvent(false, UPSRedundant.GlobalSerials[index]);
                            Task.Run(() =>
                            {
                                disconnectProcess();
                            });
                        }
                        UPSInstance.DeleteUPSInstanceForRedundant(upsHandle);
                    }
                    else
                    {
                        if (u != null)
                        {
                            // Disconnects from other handles are ignored.
                            if (upsHandle == u._UPSHandle)
                            {
                                UPSInstance.DeleteUPSInstance(upsHandle);
                                MessageHub.DisconnectedEvent();
                                // Running this off the callback lets the handler return without
                                // waiting on the database or the process.
                                Task.Run(() =>
                                {
                                    disconnectProcess();
                                });
                            }
                        }
                    }
                    break;
                default:
                    UPSInstance.TransferEvent(upsHandle, upsEvent, data);
                    break;
            }
        }
    }
}
