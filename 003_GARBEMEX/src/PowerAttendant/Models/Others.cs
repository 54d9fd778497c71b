namespace PowerAttendant.Models
{
    /// <summary>
    /// Other settings, single row with key 1.
    /// </summary>
    public class Others
    {
        public int OthersId { get; set; }
        public bool ShowPopup { get; set; }
    }
}
