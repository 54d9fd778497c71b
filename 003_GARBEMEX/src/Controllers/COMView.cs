/*
 * Plain container that carries a list of strings together with a list of COMConnection objects.
 */
using GARBEMEX.Models;

namespace GARBEMEX.Controllers
{
    public class COMView
    {
        public List<string> ComList { get; set; }

        public List<COMConnection> Connections { get; set; }
    }
}
