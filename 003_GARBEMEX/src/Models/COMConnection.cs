/*
 * Entity pairing a COM connection string with an optional comment; the context keys it by Id.
 */
namespace GARBEMEX.Models
{
    public class COMConnection
    {
        public int Id
        {
            get;
            set;
        }

        public string? COMString
        {
            get;
            set;
        }

        public string? Comment
        {
            get;
            set;
        }
    }
}
