/*
 * Renders the layout header partial view, passing it the instance returned by
 * UPSInstance.GetUPSInstance, which may be null.
 */
using Microsoft.AspNetCore.Mvc;
using GARBEMEX.UpsDataFactory;

namespace GARBEMEX.Controllers
{
    public class HeaderController : Controller
    {
        public IActionResult LayoutHeader()
        {
            UPSInstance? ups = GARBEMEX.UpsDataFactory.UPSInstance.GetUPSInstance();
            return PartialView(ups);
        }
    }
}
