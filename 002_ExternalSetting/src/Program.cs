/*
 * Runs the ExternalSettings form on a single-threaded apartment thread until it closes.
 */
namespace ExternalSetting
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new ExternalSettings());
        }
    }
}
