/*
 * Renders a ScriptParameter as a small form with nine labelled text boxes, Data1 to Data9, each
 * filled from the model, and a localized Save button that calls ModifyParameter with the model's
 * Id in the browser. ExecuteAsync opens a form tag-helper scope whose body is held as a delegate.
 * It adds the form helpers, runs them, and renders the body only if no helper has already set the
 * content. The context field and the lazily built scope manager are shared through that sequence,
 * so Begin and End must stay paired.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Localization;
    #nullable restore
    #line (1,2)-(16,4) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
using GARBEMEX.Common;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (17,2)-(18,42) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
using GARBEMEX.Models;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (19,2)-(20,52) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
using GARBEMEX.Models.SmartTaskData;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (21,2)-(22,41) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
using GARBEMEX.Models.Tools;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (23,2)-(26,82) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
using GARBEMEX.Services.ClientConnection;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The Identifier value is the view path under which this page is registered and found when a
    /// controller or parent view asks for _ScriptParametersData.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/SmartTask/_ScriptParametersData.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_SmartTask__ScriptParametersData : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<GARBEMEX.Models.SmartTaskData.ScriptParameter>
    {
        /// <summary>
        /// Holds the tag-helper context for the form being rendered. Begin in ExecuteAsync sets it
        /// and End restores whatever context was active before.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs every helper added to the current context, here the two form helpers, in a single
        /// RunAsync call.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use, so a render that opens no tag-helper scope never allocates one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (this.__backed__tagHelperScopeManager == null)
                {
                    // The Start and End writing-scope delegates let the scope manager redirect the
                    // form body's output into a buffer for the tag helper instead of straight onto
                    // the page.
                    this.__backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return this.__backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Filled per render by CreateTagHelper just before the runner executes. It stays null
        /// until ExecuteAsync reaches that point.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// The form body lambda passed to Begin has no await, so warning 1998 is turned off around
        /// this method.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (1,2)-(26,83) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteLiteral("\r\n");

#line default
#line hidden
#nullable disable
            // Begin does not run the lambda here. The lambda is kept as the element's child
            // content and runs later, either from SetOutputContentAsync or from a helper that asks
            // for it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "808d7bb1a3430f92bf7323f2359414b72d750b1b5317617f0df0e6dd8c8238263496", async() => {
                // The maxlength of 64 only limits what a user can type in the browser. Nothing in
                // this view checks how long the model's value is.
                WriteLiteral(@"
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data1</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data1""");
                // The final argument is the number of value parts that follow before
                // EndWriteAttribute, one for each input here, namely the model property.
                BeginWriteAttribute("value", " value=\"", 377, "\"", 397, 1);
#nullable restore
#line (13,123)-(13,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
// The last argument false means the model value is HTML-encoded. A stored value such as a"b is
// written as a&quot;b, so quotes cannot break out of the attribute.
WriteAttributeValue("", 385, Model.Data1, 385, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data2</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data2""");
                // Same pattern as Data1, repeated for each field through Data9. Only the element
                // id, label and model property differ.
                BeginWriteAttribute("value", " value=\"", 667, "\"", 687, 1);
#nullable restore
#line (19,123)-(19,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
// If Model.Data2 is null, the attribute is written as value="" and the box shows empty.
WriteAttributeValue("", 675, Model.Data2, 675, 12, false);

#line default
#line hidden
#nullable disable
                // EndWriteAttribute closes the value attribute that BeginWriteAttribute opened.
                // Every Begin needs a matching End before the next literal is written.
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data3</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data3""");
                BeginWriteAttribute("value", " value=\"", 957, "\"", 977, 1);
#nullable restore
#line (25,123)-(25,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 965, Model.Data3, 965, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data4</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data4""");
                BeginWriteAttribute("value", " value=\"", 1247, "\"", 1267, 1);
#nullable restore
#line (31,123)-(31,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 1255, Model.Data4, 1255, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data5</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data5""");
                BeginWriteAttribute("value", " value=\"", 1537, "\"", 1557, 1);
#nullable restore
#line (37,123)-(37,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 1545, Model.Data5, 1545, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data6</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data6""");
                BeginWriteAttribute("value", " value=\"", 1827, "\"", 1847, 1);
#nullable restore
#line (43,123)-(43,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 1835, Model.Data6, 1835, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data7</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data7""");
                BeginWriteAttribute("value", " value=\"", 2117, "\"", 2137, 1);
#nullable restore
#line (49,123)-(49,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 2125, Model.Data7, 2125, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data8</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data8""");
                BeginWriteAttribute("value", " value=\"", 2407, "\"", 2427, 1);
#nullable restore
#line (55,123)-(55,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 2415, Model.Data8, 2415, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@">
        </div>
    </div>
    <div class=""input-group mb-2 d-flex"">
        <label class=""col-4 d-flex align-items-center"">$Data9</label>
        <div class=""col-8 position-relative"">
            <input type=""text"" maxlength=""64"" class=""form-control"" id=""Data9""");
                BeginWriteAttribute("value", " value=\"", 2697, "\"", 2717, 1);
#nullable restore
#line (61,123)-(61,135) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 2705, Model.Data9, 2705, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The button has type="button", so clicking it does not submit the form. The only
                // action comes from the onclick script call.
                WriteLiteral(@">
        </div>
    </div>
    <button type=""button"" class=""btn btn-outline-dark col-3""");
                // Three value parts make up the handler, a literal prefix, the encoded Id and a
                // literal closing parenthesis. For Id 5 the attribute comes out as
                // onclick="ModifyParameter(5)".
                BeginWriteAttribute("onclick", " onclick=\"", 2809, "\"", 2845, 3);
                // The true flag marks the 16-character text "ModifyParameter(" as a literal,
                // written without encoding.
                WriteAttributeValue("", 2819, "ModifyParameter(", 2819, 16, true);
#nullable restore
#line (67,103)-(67,110) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
WriteAttributeValue("", 2835, Model.Id, 2835, 9, false);

#line default
#line hidden
#nullable disable
                WriteAttributeValue("", 2844, ")", 2844, 1, true);
                EndWriteAttribute();
                WriteLiteral(">\r\n        ");
#nullable restore
#line (68,9)-(68,57) "\PowerAttendant\Views\SmartTask\_ScriptParametersData.cshtml"
   // The Save enum value is first mapped through LocalizationDefine to a key, and that key is then
   // looked up in the injected view localizer for the current culture.
   Write(Localizer[GARBEMEX.Common.Localization.LocalizationDefine[Word.Save]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n    </button>\r\n");
            }
            );
            // Both form helpers must be added to the context before RunAsync, or they would not
            // process the form element.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // This helper writes out any content that other helpers queued for the end of the form
            // before the closing form tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Skipping this check would render the body a second time whenever a helper has
            // already filled the output content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                // This is the point where the nine inputs and the button are actually written,
                // into the buffered scope set up by the scope manager.
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form element, with the start tag, the attributes added by the
            // helpers and the body, to the page.
            Write(__tagHelperExecutionContext.Output);
            // Closes the scope opened at Begin. Without this the next tag helper on the page would
            // see this form's context as its parent.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the page activator before ExecuteAsync runs. The Save button label is the only
        /// place in this view that reads it.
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
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<GARBEMEX.Models.SmartTaskData.ScriptParameter> Html { get; private set; }
    }
}
#pragma warning restore 1591
