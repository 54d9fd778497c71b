/*
 * Renders a log-settings form from a LogSetting model: maximum entry counts for the event, history
 * and task logs, a script-logging checkbox, week and interval settings for the UPS data and EBM
 * logs, and a Save button. ExecuteAsync opens a "form" tag-helper scope whose body delegate writes
 * the inner markup. It then attaches the form tag helpers and the id attribute and runs them. The
 * body is written only if no helper has set the content, and the finished form is written last.
 * Each numeric input shows the model's current value, has HTML min/max bounds that match its help
 * icon title, and is marked disabled or required depending on whether ViewData["login"] is null.
 * All visible text comes from the injected Localizer, using keys obtained through
 * LocalizationDefine.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System;
    using System.Dynamic;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.CompilerServices;
    using System.Security.Claims;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Http;
    #line (2,2)-(3,1) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"

#line default
#line hidden
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
#nullable restore
    #line (11,3)-(13,1) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
using GARBEMEX.Models;

#line default
#line hidden
#nullable disable
    // The identifier is the application-relative path under which the view engine finds this page.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Logger/_LogSetting.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Logger__LogSetting : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<GARBEMEX.Models.LogSetting>
    #nullable disable
    {
        #line hidden
        /// <summary>
        /// The injected properties are filled by the view activator before ExecuteAsync runs.
        /// Localizer is used for every heading, label, unit and the button text.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Localization.IViewLocalizer Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// The HTML helper is typed to LogSetting to match the page model, although the markup here
        /// is written directly rather than through the helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<GARBEMEX.Models.LogSetting> Html { get; private set; }
        #nullable restore
        #line hidden

        /// <summary>
        /// A single runner instance executes the tag helpers attached to the form's execution
        /// context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #nullable disable
        /// <summary>
        /// Holds the context returned by the scope manager's Begin. It stays current until End is
        /// called at the end of ExecuteAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// The backing field stays null until first use, so a page that never reaches a tag helper
        /// never allocates a scope manager.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The manager is built lazily around StartTagHelperWritingScope and
        /// EndTagHelperWritingScope. Output from the body delegate is therefore captured into a
        /// buffer for the tag helper rather than written straight to the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Both helper fields are assigned anew on each ExecuteAsync call, after the scope has
        /// begun and before the runner executes.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// RenderAtEndOfFormTagHelper emits any end-of-form content registered while the form body
        /// renders, such as hidden fields queued by HTML helpers.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// The attribute is static and shared by every render. Its value is an HtmlString, so
        /// "LogSettingForm" is written without HTML encoding. Page script can locate the form
        /// through this id.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("LogSettingForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// The order of steps is fixed. The scope must begin before helpers are added, the runner
        /// must execute before the output is written, and End must pair with Begin so that the
        /// outer writing scope is restored.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
#nullable restore
#line (8,2)-(9,1) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"


#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
            // Begin pushes a new execution context for a "form" element that has both start and
            // end tags. The string argument identifies this element's scope. The async lambda is
            // not run here; it runs later, when SetOutputContentAsync asks for the body.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "4d9ebaf42e99ff3c2a606e439bccb8bcc13e2630f74e32e9d77c69389a67cc8e3785", async() => {
                WriteLiteral("\r\n    <span class=\"h5\">");
#nullable restore
#line (15,23)-(15,71) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                // This is the first section heading, for the event log. It is localized, and the
                // result is written as HTML content rather than as an encoded string.
                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.EventLog]]);

#line default
#line hidden
#nullable disable
                // preventNonNumericalInput runs on every keystroke. data-tooltip points at the
                // invalid-tooltip div with the matching id further down.
                WriteLiteral("</span>\r\n    <div class=\"form-floating col-8 mb-3 d-flex\">\r\n        <input type=\"number\" oninput=\"preventNonNumericalInput(this)\" class=\"form-control\" id=\"EventNum\" data-tooltip=\"#EventNumTooltip\"");
                // The empty suffix makes the value unquoted. If MaxEventNum is 500, the markup
                // gets " value=500". With one value, a null or false model value causes the whole
                // attribute to be dropped.
                BeginWriteAttribute("value", " value=", 446, "", 471, 1);
#nullable restore
#line (17,277)-(17,295) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// The value is not a literal (last argument false), so it is HTML-encoded when written. The
// numeric arguments are template positions and lengths and do not change the markup.
WriteAttributeValue("", 453, Model.MaxEventNum, 453, 18, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The browser enforces the 100 to 10000 range, and it matches the "100~10000" help
                // title. A value outside it fires oninvalid, and ChangeTooltipMessage then fills
                // the tooltip.
                WriteLiteral(" min=100 max=10000 placeholder=\"100\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (17,372)-(17,432) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// Only the null check matters here. Any non-null ViewData["login"], even false or an empty string,
// makes the field required and editable. A missing entry disables it, and disabled fields are
// skipped by browser validation.
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n        <label for=\"EventNum\" class=\"d-flex align-items-center\">");
#nullable restore
#line (18,70)-(18,119) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                                           // The same MaxLogNum label serves all three count
                                                           // inputs. Only the section heading above each input
                                                           // tells them apart.
                                                           Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.MaxLogNum]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
        <div class=""invalid-tooltip"" id=""EventNumTooltip"">
        </div>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2  "" title=""100~10000""></i></div>
        
    </div>
    <span class=""h5"">");
#nullable restore
#line (23,23)-(23,70) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                // This heading opens the history log section. Its input repeats the event-count
                // pattern with its own ids.
                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.HistoryLog]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span>\r\n    <div class=\"form-floating col-8 mb-3 d-flex\">\r\n        <input type=\"number\" oninput=\"preventNonNumericalInput(this)\" class=\"form-control\" id=\"HistoryNum\" data-tooltip=\"#HistoryNumTooltip\"");
                // This works like the event input. It writes " value=" followed by MaxHistoryNum,
                // or drops the attribute if the value is null or false.
                BeginWriteAttribute("value", " value=", 1292, "", 1319, 1);
#nullable restore
#line (25,282)-(25,302) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
WriteAttributeValue("", 1299, Model.MaxHistoryNum, 1299, 20, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // This uses the same 100 to 10000 bounds and placeholder as the event count,
                // matching the "100~10000" help title below.
                WriteLiteral(" min=100 max=10000 placeholder=\"100\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (25,379)-(25,439) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// The same login rule applies: a null ViewData["login"] gives disabled, anything else gives
// required.
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n        <label for=\"HistoryNum\" class=\"d-flex align-items-center\">");
#nullable restore
#line (26,73)-(26,122) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                                            Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.MaxLogNum]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
        <div class=""invalid-tooltip"" id=""HistoryNumTooltip"">
        </div>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2 "" title=""100~10000""></i></div>
    </div>
    <span class=""h5"">");
#nullable restore
#line (30,23)-(30,69) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                // This heading opens the task log section, the last of the three count limits.
                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.TaskLog]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span>\r\n    <div class=\"form-floating col-8 mb-2 d-flex\">\r\n        <input type=\"number\" oninput=\"preventNonNumericalInput(this)\" class=\"form-control\" id=\"TaskNum\" data-tooltip=\"#TaskNumTooltip\"");
                BeginWriteAttribute("value", " value=", 2124, "", 2151, 1);
#nullable restore
#line (32,274)-(32,296) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// MaxTaskLogNum fills the value, with the same encoding and null/false suppression as the other
// inputs.
WriteAttributeValue("", 2131, Model.MaxTaskLogNum, 2131, 20, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // Bounds 100 to 10000 again. The tooltip target is TaskNumTooltip, set by
                // data-tooltip above.
                WriteLiteral(" min=100 max=10000 placeholder=\"100\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (32,371)-(32,431) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n        <label for=\"TaskNum\">");
#nullable restore
#line (33,31)-(33,80) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                        Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.MaxLogNum]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
        <div class=""invalid-tooltip"" id=""TaskNumTooltip"">
        </div>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2  ""  title=""100~10000""></i></div>
    </div>
    <div class=""form-check mb-3"">
        <input class=""form-check-input"" type=""checkbox""");
                // No values are passed, so the prefix and suffix are written together and the
                // checkbox always carries value="". Its on/off state comes only from the checked
                // flag below.
                BeginWriteAttribute("value", " value=\"", 2714, "\"", 2722, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"ScriptEnabled\" ");
#nullable restore
#line (37,40)-(37,99) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// "checked" is written only when ScriptLogEnabled is true. Otherwise an empty string is written,
// leaving the box unticked.
Write(Model.ScriptLogEnabled ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" ");
#nullable restore
#line (37,113)-(37,173) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// Unlike the numeric inputs, the checkbox never gets "required", because an unticked box is a
// valid choice. It is only disabled when ViewData["login"] is null.
Write(ViewData["login"] == null ? "disabled" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
        <label class=""form-check-label"" for=""ScriptEnabled"">
            ");
#nullable restore
#line (39,13)-(39,72) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
       Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.ScriptLogEnabled]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n        </label>\r\n    </div>\r\n    <span class=\"h5\">");
#nullable restore
#line (42,23)-(42,73) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                // This heading opens the UPS data log section, which groups a retention period in
                // weeks with two write intervals.
                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.UPSDataLog]]);

#line default
#line hidden
#nullable disable
                // Each input from here on sits in an input-group, so that a localized unit label
                // can appear beside the floating field.
                WriteLiteral("</span>\r\n    <div class=\"input-group mb-2 d-flex\">\r\n        <div class=\"form-floating col-8\">\r\n            <input type=\"number\" oninput=\"preventNonNumericalInput(this)\" class=\"form-control\" id=\"Weeks\" data-tooltip=\"#WeeksTooltip\"");
                BeginWriteAttribute("value", " value=", 3361, "", 3387, 1);
#nullable restore
#line (44,279)-(44,298) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// MaxDataWeeks fills the value. For example, 15 gives " value=15".
WriteAttributeValue("", 3368, Model.MaxDataWeeks, 3368, 19, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // Weeks are bounded from 1 to 15, matching the "1~15" help title. The placeholder
                // shows the upper bound.
                WriteLiteral(" min=1 max=15 placeholder=\"15\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (44,367)-(44,427) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n            <label for=\"Weeks\">");
#nullable restore
#line (45,31)-(45,76) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                        Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.LogWeeks]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
            <div class=""invalid-tooltip"" id=""WeeksTooltip"">
            </div>
        </div>
        <span class=""input-group-text"">");
#nullable restore
#line (48,40)-(48,85) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                  // The unit text beside the weeks field is the localized "week"
                                  // word.
                                  Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.week]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2""  title=""1~15""></i></div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <div class=""form-floating col-8"">
            <input type=""number"" oninput=""preventNonNumericalInput(this)"" class=""form-control"" id=""NormalInterval"" data-tooltip=""#NormalTooltip""");
                // The normal write interval input begins here. Its tooltip div has the id
                // NormalTooltip, which data-tooltip refers to.
                BeginWriteAttribute("value", " value=", 4224, "", 4252, 1);
#nullable restore
#line (51,307)-(51,328) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// NormalInterval fills the value. Its unit, written later, is the localized "s" key.
WriteAttributeValue("", 4231, Model.NormalInterval, 4231, 21, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The interval is bounded from 5 to 60, matching the "5~60" help title. A value of
                // 4 or 61 fails validation and fires ChangeTooltipMessage.
                WriteLiteral(" min=5 max=60 placeholder=\"60\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (51,395)-(51,455) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n            <label for=\"NormalInterval\">");
#nullable restore
#line (52,40)-(52,96) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                    Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.LogWriteIntervalNormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
            <div class=""invalid-tooltip"" id=""NormalTooltip"">
            </div>
        </div>
        <span class=""input-group-text"">");
#nullable restore
#line (55,40)-(55,80) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                  // The localized "s" key labels the interval units. The same key
                                  // is reused for the on-battery and EBM intervals.
                                  Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.s]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2 "" title=""5~60""></i></div>
    </div>
    <div class=""input-group mb-5 d-flex"">
        <div class=""form-floating col-8"">
            <input type=""number"" oninput=""preventNonNumericalInput(this)"" class=""form-control"" id=""OnBatteryInterval"" data-tooltip=""#OnBatteryTooltip""");
                // The on-battery write interval input begins here. Its group uses mb-5, which
                // leaves extra space before the EBM section.
                BeginWriteAttribute("value", " value=", 5116, "", 5147, 1);
#nullable restore
#line (58,321)-(58,345) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// OnBatteryInterval fills the value, with the usual encoding and null/false suppression.
WriteAttributeValue("", 5123, Model.OnBatteryInterval, 5123, 24, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // This shares the 5 to 60 bounds of the normal interval but has placeholder 10
                // instead of 60.
                WriteLiteral(" min=5 max=60 placeholder=\"10\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (58,415)-(58,475) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n            <label for=\"OnBatteryInterval\">");
#nullable restore
#line (59,44)-(59,103) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                       Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.LogWriteIntervalOnBattery]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
            <div class=""invalid-tooltip"" id=""OnBatteryTooltip"">
            </div>
        </div>
        <span class=""input-group-text"">");
#nullable restore
#line (62,40)-(62,80) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                  Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.s]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2"" title=""5~60""></i></div>
    </div>
    <span class=""h5"">");
#nullable restore
#line (64,23)-(64,69) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                // This heading opens the EBM log section. It repeats the weeks-plus-interval
                // layout of the UPS data section with its own ids.
                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.EBMLog]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span>\r\n    <div class=\"input-group mb-2 d-flex\">\r\n        <div class=\"form-floating col-8\">\r\n            <input type=\"number\" oninput=\"preventNonNumericalInput(this)\" class=\"form-control\" id=\"EBMWeeks\" data-tooltip=\"#EBMWeeksTooltip\"");
                BeginWriteAttribute("value", " value=", 6117, "", 6146, 1);
#nullable restore
#line (66,282)-(66,305) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// EBMMaxDataWeeks fills the value. Its bounds match the UPS data weeks field.
WriteAttributeValue("", 6124, Model.EBMMaxDataWeeks, 6124, 22, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The range is 1 to 15 weeks, matching the "1~15" help title that follows.
                WriteLiteral(" min=1 max=15 placeholder=\"15\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (66,373)-(66,433) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n            <label for=\"EBMWeeks\">");
#nullable restore
#line (67,36)-(67,81) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.LogWeeks]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
            <div class=""invalid-tooltip"" id=""EBMWeeksTooltip"">
            </div>
        </div>
        <span class=""input-group-text"">");
#nullable restore
#line (70,40)-(70,85) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                  Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.week]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2"" title=""1~15""></i></div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <div class=""form-floating col-8"">
            <input type=""number"" oninput=""preventNonNumericalInput(this)"" class=""form-control"" id=""EBMInterval"" data-tooltip=""#EBMIntervalTooltip""");
                // The EBM write interval input begins here. Its tooltip target is
                // EBMIntervalTooltip.
                BeginWriteAttribute("value", " value=", 6990, "", 7015, 1);
#nullable restore
#line (73,291)-(73,313) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// EBMInterval fills the value. Its label uses the general LogWriteInterval key rather than the
// Normal or OnBattery keys.
WriteAttributeValue("", 6997, Model.EBMInterval, 6997, 18, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // This interval has a narrower range than the UPS data intervals: 30 to 60,
                // matching the "30~60" help title. A value of 20 that is valid above is rejected
                // here.
                WriteLiteral(" min=30 max=60 placeholder=\"60\" oninvalid=\"ChangeTooltipMessage(this)\" ");
#nullable restore
#line (73,380)-(73,440) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
Write(ViewData["login"] == null ? "disabled" : "required");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n            <label for=\"EBMInterval\">");
#nullable restore
#line (74,40)-(74,85) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                    Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.LogWriteInterval]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</label>
            <div class=""invalid-tooltip"" id=""EBMIntervalTooltip"">
            </div>
        </div>
        <span class=""input-group-text"">");
#nullable restore
#line (77,40)-(77,80) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
                                  Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.s]]);

#line default
#line hidden
#nullable disable
                // type="button" stops the click from submitting the form natively, so saving
                // depends entirely on the ModifyLogSetting script reading the inputs by id.
                WriteLiteral(@"</span>
        <div style=""display:flex;"" class=""align-items-center""><i class=""bi bi-question-circle ms-2 "" title=""30~60""></i></div>
    </div>
    
    <button type=""button"" class=""btn btn-outline-dark col-3"" onclick=""ModifyLogSetting()"" ");
#nullable restore
#line (80,94)-(80,108) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
// The Save button is disabled under the same condition as the inputs, a null ViewData["login"].
Write(ViewData["login"] == null ? "disabled" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(">\r\n        ");
#nullable restore
#line (81,9)-(81,54) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
   Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[GARBEMEX.Common.Word.Save]]);

#line default
#line hidden
#nullable disable
                // This closes the button. It is the last markup written by the body delegate,
                // before the closing form tag added by the tag helper output.
                WriteLiteral("\r\n    </button>\r\n");
            }
            );
            // CreateTagHelper obtains a fresh helper instance for each render. It is added to the
            // context after Begin so that the runner can see it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            // The helpers are kept in the order they were added to the context's list.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The static id attribute is added to the context so the tag helpers see it among the
            // element's attributes and it appears in the rendered start tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // Running the helpers lets them change the form's attributes and contents before any
            // of it is written.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If a helper has already replaced the content, the body delegate is never run.
            // Otherwise SetOutputContentAsync runs the delegate and uses the buffered markup as
            // the form's content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // This writes the complete form, including its attributes, body and any end-of-form
            // content, to the page output.
            Write(__tagHelperExecutionContext.Output);
            // End pops this element's scope and returns the enclosing context. At this top level
            // that leaves no active tag-helper element.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
#nullable restore
#line (2,2)-(2,3) "C:\Work\BranenorDALDARAAttendant\_python\source\Web\Views\Logger\_LogSetting.cshtml"
 
#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
