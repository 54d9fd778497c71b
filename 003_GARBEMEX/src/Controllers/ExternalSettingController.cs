using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Models;
using PowerAttendant.Models;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Serves the external program dialog. The dialog sends no login cookie, so neither action
    /// carries [Authorize].
    /// </summary>
    public class ExternalSettingController : Controller
    {
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<ExternalSettingController> _localizer;

        public ExternalSettingController(MvcGARBEMEXContext context, IStringLocalizer<ExternalSettingController> localizer)
        {
            _context = context;
            _localizer = localizer;
        }

        /// <summary>
        /// Every saved external program, one row per event.
        /// </summary>
        public IActionResult ExternalSettingData()
        {
            lock (MvcGARBEMEXContext.DbLock)
            {
                return Json(_context.ExternalSetting.ToList());
            }
        }

        /// <summary>
        /// Replaces the whole table with the posted list: an event left out of the list has no
        /// program afterwards. Every reader uses SingleOrDefault, so an event may come only once.
        /// </summary>
        [HttpPost]
        public IActionResult ModifySetting([FromBody] List<ExternalSetting> settings)
        {
            if (settings == null || settings.GroupBy(s => s.Event).Any(g => g.Count() > 1))
            {
                return BadRequest();
            }

            CommonWebResult result = new CommonWebResult();
            lock (MvcGARBEMEXContext.DbLock)
            {
                try
                {
                    _context.ExternalSetting.RemoveRange(_context.ExternalSetting);
                    foreach (ExternalSetting setting in settings)
                    {
                        setting.ExternalSettingId = 0;
                    }
                    _context.ExternalSetting.AddRange(settings);
                    _context.SaveChanges();

                    result.result = 0;
                    result.type = _localizer[LocalizationDefine[Word.Information]];
                    result.message = CommonDefine.MakeSentenceFor_IsUpdated<ExternalSettingController>(Word.ExternalSetting, string.Empty, _localizer);
                }
                catch (Exception)
                {
                    result.result = -1;
                    result.type = _localizer[LocalizationDefine[Word.Error]];
                    result.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }
            return Json(result);
        }
    }
}
