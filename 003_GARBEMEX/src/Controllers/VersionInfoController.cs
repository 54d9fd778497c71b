using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using GARBEMEX.Models;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Version information of the service, the connected UPS and this PC; the page reads the UPS
    /// itself, as the other UPS pages do.
    /// </summary>
    public class VersionInfoController : Controller
    {
        private readonly MvcGARBEMEXContext _context;

        public VersionInfoController(MvcGARBEMEXContext context)
        {
            _context = context;
        }

        [Authorize]
        public IActionResult Index()
        {
            Models.Version version;
            lock (MvcGARBEMEXContext.DbLock)
            {
                version = _context.Versions.OrderBy(v => v.VersionId).First();
            }
            return View(version);
        }
    }
}
