/*
 * Entity recording a UPS serial number and model name, a First flag, and two dates that may be
 * null.
 */
using System;
namespace GARBEMEX.Models
{
    public class UPSAndBatteryDate
    {
        public int UPSAndBatteryDateId { get; set; }

        public bool First { get; set; }

        public string SerialNumber { get; set; }

        public string ModelName { get; set; }

        public DateOnly? DateTimeOfConnectUPS { get; set; }

        public DateOnly? DateTimeOfBattery { get; set; }
    }
}
