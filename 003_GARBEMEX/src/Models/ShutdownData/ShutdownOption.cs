/*
 * Set of flags choosing which battery, UPS and external battery module conditions ShutdownData
 * holds as its shutdown conditions, stored as one database row keyed by Id. The UPS and battery
 * flags are plain bool and default to false. The EV1, EV2 and EV3 groups are bool?, and their null
 * is a third value, separate from false, that any reader must handle. ShallowCopy gives an
 * independent copy because every member is a value type.
 */
namespace GARBEMEX.Models.ShutdownData
{
    public class ShutdownOption
    {
        public int Id { get; set; }

        // 電池狀態
        public bool BatteryLow { get; set; } // 電池即將沒電

        public bool BatteryFault { get; set; } // 電池故障

        public bool BatteryDisconnect { get; set; } // 電池脫開

        public bool BatteryOverCharge { get; set; } // 電池過充電

        public bool BatteryUnderCharge { get; set; } // 電池過放電

        public bool BatteryPacketMisconnection { get; set; } // 電池串聯數不符

        // 主機狀態
        public bool UPSFaultDetect { get; set; }

        public bool Overload { get; set; } // 過載

        public bool OutputVoltageOver { get; set; } // 輸出電壓偏高

        public bool OutputVoltageLow { get; set; } // 輸出電壓偏低

        public bool DCBusVoltageAbnormal { get; set; } // DC BUS 電壓異常

        public bool OutputShortAbnormal { get; set; } // 輸出端短路

        public bool OverTemperature { get; set; } // 主機內部溫度過高

        public bool BMSOverCurrent { get; set; } // 電池對UPS過流

        public bool BMSInternalError { get; set; } // 電池內部異常

        public bool ChargerFail { get; set; } // 充電器異常

        public bool BMSCellOverVoltage { get; set; } // 過充電保護

        public bool BMSCellUnderVoltage { get; set; } // 過放電保護

        public bool TransformerAbnormal { get; set; } // 升壓板溫度過高

        public bool FanAbnormal { get; set; } // 風扇異常

        public bool BatteryReplaceWarning { get; set; } // 電池模組可能有損壞

        // ems1就是從第一層開始接電電池，EBM1把1接到ems1。
        public bool? EV1ConnectionError { get; set; } // ebm沒有連線

        /// <summary>
        /// EV1, EV2 and EV3 each hold the same nine conditions in the same order, differing only in
        /// prefix.
        /// </summary>
        public bool? EV1EBMInternalError { get; set; }

        public bool? EV1EBMCellOverTemperature { get; set; }

        public bool? EV1EBMCellUnderTemperature { get; set; }

        public bool? EV1BatteryCellOverVoltage { get; set; }

        public bool? EV1BatteryCellUnderVoltage { get; set; }

        public bool? EV1EBMOverCurrent { get; set; }

        public bool? EV1HeatSinkOverTemperature { get; set; }

        public bool? EV1BatteryReplaceWarning { get; set; }

        // EBM2
        public bool? EV2ConnectionError { get; set; } // ebm沒有連線

        public bool? EV2EBMInternalError { get; set; }

        public bool? EV2EBMCellOverTemperature { get; set; }

        public bool? EV2EBMCellUnderTemperature { get; set; }

        public bool? EV2BatteryCellOverVoltage { get; set; }

        public bool? EV2BatteryCellUnderVoltage { get; set; }

        public bool? EV2EBMOverCurrent { get; set; }

        public bool? EV2HeatSinkOverTemperature { get; set; }

        public bool? EV2BatteryReplaceWarning { get; set; }

        // EBM3
        public bool? EV3ConnectionError { get; set; } // ebm沒有連線

        public bool? EV3EBMInternalError { get; set; }

        public bool? EV3EBMCellOverTemperature { get; set; }

        public bool? EV3EBMCellUnderTemperature { get; set; }

        public bool? EV3BatteryCellOverVoltage { get; set; }

        public bool? EV3BatteryCellUnderVoltage { get; set; }

        public bool? EV3EBMOverCurrent { get; set; }

        public bool? EV3HeatSinkOverTemperature { get; set; }

        public bool? EV3BatteryReplaceWarning { get; set; }
        /// <summary>
        /// MemberwiseClone copies every bool, bool? and int member by value, so changing the copy
        /// never alters the original. The copy also carries the same Id as the source.
        /// </summary>
        public ShutdownOption ShallowCopy()
        {
            return (ShutdownOption)this.MemberwiseClone();
        }
    }
}
