using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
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
        private readonly IHttpContextAccessor _accessor;

        public VersionInfoController(MvcGARBEMEXContext context, IHttpContextAccessor accessor)
        {
            _context = context;
            _accessor = accessor;
        }

        [Authorize]
        public IActionResult Index()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);
            Models.Version version;
            lock (MvcGARBEMEXContext.DbLock)
            {
                version = _context.Versions.OrderBy(v => v.VersionId).First();
            }
            return View(version);
        }
    }
}
