/*
 * Holds one cooperation configuration row: the role and an enable switch, the listen port, the
 * host address and port to reach, the client shutdown mode, and the SNMP address, port, community,
 * delay bytes and shutdown mode.
 */
using GARBEMEX.Models.ShutdownData;

namespace GARBEMEX.Models
{
    public class CooperationSetting
    {
        public int CooperationSettingId { get; set; }
        public RoleType RoleType { get; set; }
        public bool Enabled { get; set; }
        public int HostListenPort { get; set; }
        public string? HostAddress { get; set; }
        public int HostPort { get; set; }
        public OSShutdownMode ClientShutdownMode { get; set; }
        public string? SNMPIPAddress { get; set; }
        public int SNMPPort { get; set; }
        public string? SNMPCommunity { get; set; }
        public byte[]? SnmpDelayTime { get; set; }
        public OSShutdownMode SNMPShutdownMode { get; set; }
    }
}
