/*
 * Two choices for bringing the OS down: Shutdown has value 0, Hibernate has value 1.
 */
namespace GARBEMEX.Models.ShutdownData {
    public enum OSShutdownMode {
        Shutdown, // 0
        Hibernate, // 1
    }
}
