/*
 * Pairs one ShutdownParameter with one ShutdownOption in a single object.
 */
namespace GARBEMEX.Models.ShutdownData
{
    public class ShutdownData
    {
        // ups 關機參數
        public ShutdownParameter ShutdownParameter { get; set; }

        // ups 關機條件
        public ShutdownOption ShutdownOption { get; set; }
    }
}
