namespace GARBEMEX.Models
{
    public enum EventSelection
    {
        Level,
        Individual,
        Category = Level, // the level selection as the receiver view names it
        All = Level, // the level selection as SMTPManager names it
    }

    public enum ReceiverType
    {
        Event,  // イベント
        Status, // ステータス
    }

    /// <summary>
    /// Starts at 1, so a RoleType left at its default reads 0, which matches no member.
    /// </summary>
    public enum RoleType
    {
        Primary = 1,    // Primary
        Secondary = 2,  // Secondary
        SNMPClient = 3, // SNMPClient
    }

    public enum ScheduleAction
    {
        OSShutdown, // 0
        FunctionTest, // 1
        TaskExecution, // 2
    }

    public enum SchedulePattern
    {
        Once, // 0
        Week, // 1
        Month, // 2
    }

    public enum ScheduleUPSStopPattern
    {
        Always, // 0
        After, // 1
    }

}
