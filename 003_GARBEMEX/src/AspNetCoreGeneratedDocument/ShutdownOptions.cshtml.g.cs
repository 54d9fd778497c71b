#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using GARBEMEX;
    using static GARBEMEX.Common.Localization;
    using GARBEMEX.Common;
    using System.Linq;
    using GARBEMEX.Models.ShutdownData;
    using GARBEMEX.Service;
    #line 1 "/Views/ShutDown/ShutdownOptions.cshtml"
    using GARBEMEX.UpsDataFactory;
    #line 47 "/Views/ShutDown/ShutdownOptions.cshtml"
    using GARBEMEX.Models;
    #line default
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ShutDown/ShutdownOptions.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ShutDown_ShutdownOptions : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("ShutdownOptions"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("mt-4 mb-5"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
#nullable restore
#line 2 "/Views/ShutDown/ShutdownOptions.cshtml"
 

    RoleManager _roleManager = CommonDefine.RoleManagerInstance;
    var _instance = GARBEMEX.UpsDataFactory.UPSInstance.GetUPSInstance();

    ShutdownOption options;
    lock (MvcGARBEMEXContext.DbLock)
    {
        using (var db = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
        {
            options = db.ShutdownOptions.Single(sd => sd.Id == 1).ShallowCopy();
        }
    }

    

#line default
#line hidden
#nullable disable
            WriteLiteral(@"

<style>
    .childPadding{
        margin-left: 2rem;
    }
</style>


");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "4e0443ff6945ef9fce36f9a51dcee46eb00c287407f87e7d3b103ea4c1eb052e4858", async() => {
                WriteLiteral(@"
    <div class=""form-check mb-2"" style=""padding:.5rem 1rem;"">
        <!-- 緊急シャットダウン -->
        <div class=""mb-3"">
            <h6 id=""NormalMode"">");
#nullable restore
#line 48 "/Views/ShutDown/ShutdownOptions.cshtml"
                          Write(Localizer[LocalizationDefine[Word.EmergencyShutdown]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</h6>
            <div class=""form-check"">
                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 1024, "\"", 1032, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryLow\" ");
#nullable restore
#line 51 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                         Write(options.BatteryLow ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                <label class=""form-check-label"" for=""BatteryLow"">
                    ");
#nullable restore
#line 53 "/Views/ShutDown/ShutdownOptions.cshtml"
               Write(Localizer[LocalizationDefine[Word.BatteryLow]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                </label>
            </div>
        </div>

        <div class=""mb-3"" id=""UpsBodyFault"">
");
                WriteLiteral("\r\n            <div class=\"d-flex\">\r\n                <div class=\"form-check\">\r\n\r\n");
#nullable restore
#line 68 "/Views/ShutDown/ShutdownOptions.cshtml"
                    bool upsBodyChecked;
                     if (options.UPSFaultDetect == true &&
                     options.BatteryDisconnect == true &&
                     options.Overload == true &&
                     options.OutputVoltageOver == true &&
                     options.OutputVoltageLow == true &&
                     options.OutputShortAbnormal == true &&
                     options.DCBusVoltageAbnormal == true &&
                     options.TransformerAbnormal == true &&
                     options.OverTemperature == true &&
                     options.FanAbnormal == true)
                    {
                        upsBodyChecked = true;
                    }
                    else
                    {
                        upsBodyChecked = false;
                    }

#line default
#line hidden
#nullable disable
                WriteLiteral("                        <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 2418, "\"", 2426, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"UpsBody\" onclick=\"UpsBodySelectAll()\" ");
#nullable restore
#line 82 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                   Write(upsBodyChecked ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" aria-label=\"UpsAbnormalShutdown\">\r\n");
                WriteLiteral("                        <h6>");
#nullable restore
#line 83 "/Views/ShutDown/ShutdownOptions.cshtml"
                       Write(Localizer[LocalizationDefine[Word.UpsBodyError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h6>\r\n");
                WriteLiteral("                </div>\r\n            </div>\r\n\r\n            <div class=\"d-flex childPadding\">\r\n\r\n                <div class=\"form-check col-4\">\r\n                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 2897, "\"", 2905, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"UPSFaultDetect\" ");
#nullable restore
#line 93 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                     Write(options.UPSFaultDetect ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""UPSFaultDetect"">
                        ");
#nullable restore
#line 95 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.UPSFaultDetect]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 3338, "\"", 3346, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryDisconnect\" ");
#nullable restore
#line 100 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                        Write(options.BatteryDisconnect ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryDisconnect"">
                        ");
#nullable restore
#line 102 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryDisconnect]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 3791, "\"", 3799, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"Overload\" ");
#nullable restore
#line 107 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                     Write(options.Overload ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""Overload"">
                        ");
#nullable restore
#line 109 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.Overload]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 4275, "\"", 4283, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"OutputVoltageOver\" ");
#nullable restore
#line 116 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.OutputVoltageOver ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputVoltageOver"">
                        ");
#nullable restore
#line 118 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputVoltageOver]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 4726, "\"", 4734, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"OutputVoltageLow\" ");
#nullable restore
#line 121 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                               Write(options.OutputVoltageLow ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputVoltageLow"">
                        ");
#nullable restore
#line 123 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputVoltageLow]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 5173, "\"", 5181, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"OutputShortAbnormal\" ");
#nullable restore
#line 126 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                Write(options.OutputShortAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputShortAbnormal"">
                        ");
#nullable restore
#line 128 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputShortAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 5701, "\"", 5709, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"DCBusVoltageAbnormal\" ");
#nullable restore
#line 131 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.DCBusVoltageAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""DCBusVoltageAbnormal"">
                        ");
#nullable restore
#line 133 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.DCBusVoltageAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 6164, "\"", 6172, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"TransformerAbnormal\" ");
#nullable restore
#line 136 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                               Write(options.TransformerAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""TransformerAbnormal"">
                        ");
#nullable restore
#line 138 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.TransformerAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 6623, "\"", 6631, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"OverTemperature\" ");
#nullable restore
#line 141 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                               Write(options.OverTemperature ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OverTemperature"">
                        ");
#nullable restore
#line 143 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 7135, "\"", 7143, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"FanAbnormal\" ");
#nullable restore
#line 146 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                        Write(options.FanAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""FanAbnormal"">
                        ");
#nullable restore
#line 148 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.FanAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <script>
                var wrapper = document.getElementById('UpsBodyFault');
                wrapper.addEventListener(""click"", function (evt) {

                    var elem = evt.target;
                    if (elem.type == 'checkbox') {

                        var UPSFaultDetect = document.getElementById('UPSFaultDetect').checked;
                        var BatteryDisconnect = document.getElementById('BatteryDisconnect').checked;
                        var Overload = document.getElementById('Overload').checked;
                        var OutputVoltageOver = document.getElementById('OutputVoltageOver').checked;
                        var OutputVoltageLow = document.getElementById('OutputVoltageLow').checked;
                        var OutputShortAbnormal = document.getElementById('OutputShortAbnormal').checked;
                        var DCBusVoltageAbnormal = document.getElementById('DCBusVoltage");
                WriteLiteral(@"Abnormal').checked;
                        var TransformerAbnormal = document.getElementById('TransformerAbnormal').checked;
                        var OverTemperature = document.getElementById('OverTemperature').checked;
                        var FanAbnormal = document.getElementById('FanAbnormal').checked;


                        if (UPSFaultDetect == true && BatteryDisconnect == true &&
                            Overload == true && OutputVoltageOver == true &&
                            OutputVoltageLow == true && OutputShortAbnormal == true &&
                            DCBusVoltageAbnormal == true && TransformerAbnormal == true &&
                            OverTemperature == true && FanAbnormal == true) {
                            document.getElementById('UpsBody').checked = true;
                        }
                        else {
                            document.getElementById('UpsBody').checked = false;
                        }

                    }
         ");
                WriteLiteral(@"       });
            </script>

            <!--
            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryFault"" ");
#nullable restore
#line 183 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                Write(options.BatteryFault ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryFault"">
                        ");
#nullable restore
#line 185 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryFault]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryDisconnect"" ");
#nullable restore
#line 189 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                         Write(options.BatteryDisconnect ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryDisconnect"">
                        ");
#nullable restore
#line 191 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryDisconnect]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryOverCharge"" ");
#nullable restore
#line 195 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                        Write(options.BatteryOverCharge ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryOverCharge"">
                        ");
#nullable restore
#line 197 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryOverCharge]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryUnderCharge"" ");
#nullable restore
#line 202 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                         Write(options.BatteryUnderCharge ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryUnderCharge"">
                        ");
#nullable restore
#line 204 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryUnderCharge]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryPacketMisconnection"" ");
#nullable restore
#line 208 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                Write(options.BatteryPacketMisconnection ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryPacketMisconnection"">
                        ");
#nullable restore
#line 210 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryPacketMisconnection]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""UPSFaultDetect"" ");
#nullable restore
#line 214 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.UPSFaultDetect ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""UPSFaultDetect"">
                        ");
#nullable restore
#line 216 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.UPSFaultDetect]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""Overload"" ");
#nullable restore
#line 221 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                               Write(options.Overload ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""Overload"">
                        ");
#nullable restore
#line 223 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.Overload]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""OutputVoltageOver"" ");
#nullable restore
#line 227 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                        Write(options.OutputVoltageOver ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputVoltageOver"">
                        ");
#nullable restore
#line 229 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputVoltageOver]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""OutputVoltageLow"" ");
#nullable restore
#line 233 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.OutputVoltageLow ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputVoltageLow"">
                        ");
#nullable restore
#line 235 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputVoltageLow]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>
            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""DCBusVoltageAbnormal"" ");
#nullable restore
#line 239 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                             Write(options.DCBusVoltageAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""DCBusVoltageAbnormal"">
                        ");
#nullable restore
#line 241 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.DCBusVoltageAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""OutputShortAbnormal"" ");
#nullable restore
#line 245 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                          Write(options.OutputShortAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OutputShortAbnormal"">
                        ");
#nullable restore
#line 247 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OutputShortAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""OverTemperature"" ");
#nullable restore
#line 251 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                      Write(options.OverTemperature ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""OverTemperature"">
                        ");
#nullable restore
#line 253 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.OverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>
            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BMSOverCurrent"" ");
#nullable restore
#line 257 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                      Write(options.BMSOverCurrent ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSOverCurrent"">
                        ");
#nullable restore
#line 259 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSOverCurrent]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BMSInternalError"" ");
#nullable restore
#line 263 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.BMSInternalError ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSInternalError"">
                        ");
#nullable restore
#line 265 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSInternalError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""ChargerFail"" ");
#nullable restore
#line 269 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                Write(options.ChargerFail ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""ChargerFail"">
                        ");
#nullable restore
#line 271 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.ChargerFail]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>
            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BMSCellOverVoltage"" ");
#nullable restore
#line 275 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                      Write(options.BMSCellOverVoltage ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSCellOverVoltage"">
                        ");
#nullable restore
#line 277 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSCellOverVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BMSCellUnderVoltage"" ");
#nullable restore
#line 281 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.BMSCellUnderVoltage ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSCellUnderVoltage"">
                        ");
#nullable restore
#line 283 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSCellUnderVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""TransformerAbnormal"" ");
#nullable restore
#line 287 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                        Write(options.TransformerAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""TransformerAbnormal"">
                        ");
#nullable restore
#line 289 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.TransformerAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>
            <div class=""d-flex"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""FanAbnormal"" ");
#nullable restore
#line 293 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                           Write(options.FanAbnormal ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""FanAbnormal"">
                        ");
#nullable restore
#line 295 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.FanAbnormal]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox"" value="""" id=""BatteryReplaceWarning"" ");
#nullable restore
#line 299 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.BatteryReplaceWarning ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryReplaceWarning"">
                        ");
#nullable restore
#line 301 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryReplaceWarning]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>

            </div>
            -->
        </div>

        <div class=""mb-3"" id=""UpsBodyBatteryFault"">
            <div class=""d-flex"">
                <div class=""form-check"">
");
#nullable restore
#line 313 "/Views/ShutDown/ShutdownOptions.cshtml"
                    bool upsBodyBatteryChecked;
                    if (options.BatteryFault == true &&
                         options.BatteryReplaceWarning == true &&
                         options.BatteryPacketMisconnection == true &&
                         options.BatteryOverCharge == true &&
                         options.BatteryUnderCharge == true &&
                         options.BMSOverCurrent == true &&
                         options.BMSInternalError == true &&
                         options.ChargerFail == true &&
                         options.BMSCellOverVoltage == true &&
                         options.BMSCellUnderVoltage == true)
                    {
                        upsBodyBatteryChecked = true;
                    }
                    else
                    {
                        upsBodyBatteryChecked = false;
                    }

#line default
#line hidden
#nullable disable
                WriteLiteral("                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 19854, "\"", 19862, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"UpsBodyBattery\" onclick=\"UpsBodyBatterySelectAll()\" ");
#nullable restore
#line 330 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                                  Write(upsBodyBatteryChecked ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" aria-label=\"UpsBatteryAbnormalShutdown\">\r\n");
                WriteLiteral("                    <h6>");
#nullable restore
#line 331 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.UpsBodyBatteryError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h6>\r\n                </div>\r\n            </div>\r\n\r\n            <div class=\"d-flex childPadding\">\r\n                <div class=\"form-check col-4\">\r\n                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 20339, "\"", 20347, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryFault\" ");
#nullable restore
#line 338 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                             Write(options.BatteryFault ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryFault"">
                        ");
#nullable restore
#line 340 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryFault]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 20770, "\"", 20778, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryReplaceWarning\" ");
#nullable restore
#line 343 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.BatteryReplaceWarning ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryReplaceWarning"">
                        ");
#nullable restore
#line 345 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryReplaceWarning]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 21237, "\"", 21245, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryPacketMisconnection\" ");
#nullable restore
#line 348 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                         Write(options.BatteryPacketMisconnection ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryPacketMisconnection"">
                        ");
#nullable restore
#line 350 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryPacketMisconnection]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 21793, "\"", 21801, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryOverCharge\" ");
#nullable restore
#line 355 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                               Write(options.BatteryOverCharge ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryOverCharge"">
                        ");
#nullable restore
#line 357 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryOverCharge]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 22244, "\"", 22252, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BatteryUnderCharge\" ");
#nullable restore
#line 360 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                Write(options.BatteryUnderCharge ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BatteryUnderCharge"">
                        ");
#nullable restore
#line 362 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BatteryUnderCharge]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 22768, "\"", 22776, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BMSOverCurrent\" ");
#nullable restore
#line 367 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                           Write(options.BMSOverCurrent ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSOverCurrent"">
                        ");
#nullable restore
#line 369 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSOverCurrent]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 23207, "\"", 23215, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BMSInternalError\" ");
#nullable restore
#line 372 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                             Write(options.BMSInternalError ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSInternalError"">
                        ");
#nullable restore
#line 374 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSInternalError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 23654, "\"", 23662, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"ChargerFail\" ");
#nullable restore
#line 377 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                      Write(options.ChargerFail ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""ChargerFail"">
                        ");
#nullable restore
#line 379 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.ChargerFail]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

            <div class=""d-flex childPadding"">
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 24150, "\"", 24158, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BMSCellOverVoltage\" ");
#nullable restore
#line 384 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.BMSCellOverVoltage ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSCellOverVoltage"">
                        ");
#nullable restore
#line 386 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSCellOverVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
                <div class=""form-check col-4"">
                    <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 24605, "\"", 24613, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"BMSCellUnderVoltage\" ");
#nullable restore
#line 389 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                  Write(options.BMSCellUnderVoltage ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                    <label class=""form-check-label"" for=""BMSCellUnderVoltage"">
                        ");
#nullable restore
#line 391 "/Views/ShutDown/ShutdownOptions.cshtml"
                   Write(Localizer[LocalizationDefine[Word.BMSCellUnderVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    </label>
                </div>
            </div>

        </div>
        <script>
            var wrapper = document.getElementById('UpsBodyBatteryFault');
            wrapper.addEventListener(""click"", function (evt) {

                var elem = evt.target;
                if (elem.type == 'checkbox') {

                    var BatteryFault = document.getElementById('BatteryFault').checked;
                    var BatteryReplaceWarning = document.getElementById('BatteryReplaceWarning').checked;
                    var BatteryPacketMisconnection = document.getElementById('BatteryPacketMisconnection').checked;
                    var BatteryOverCharge = document.getElementById('BatteryOverCharge').checked;
                    var BatteryUnderCharge = document.getElementById('BatteryUnderCharge').checked;
                    var BMSOverCurrent = document.getElementById('BMSOverCurrent').checked;
                    var BMSInternalError = document.getElementById('BMSInte");
                WriteLiteral(@"rnalError').checked;
                    var ChargerFail = document.getElementById('ChargerFail').checked;
                    var BMSCellOverVoltage = document.getElementById('BMSCellOverVoltage').checked;
                    var BMSCellUnderVoltage = document.getElementById('BMSCellUnderVoltage').checked;


                    if (BatteryFault == true && BatteryReplaceWarning == true &&
                        BatteryPacketMisconnection == true && BatteryOverCharge == true &&
                        BatteryUnderCharge == true && BMSOverCurrent == true &&
                        BMSInternalError == true && ChargerFail == true&&
                        BMSCellOverVoltage == true && BMSCellUnderVoltage == true) {
                        document.getElementById('UpsBodyBattery').checked = true;
                    }
                    else {
                        document.getElementById('UpsBodyBattery').checked = false;
                    }

                }
            });
        </sc");
                WriteLiteral("ript>\r\n\r\n\r\n\r\n");
#nullable restore
#line 417 "/Views/ShutDown/ShutdownOptions.cshtml"
 if (_instance != null)
            {
                var outInfo = new GARBEMEX.OmronUPSApi.TraceAbility();
                int uiStatus = OmronUPSApi.GetOutputStatusOfTraceAbility(_instance._UPSHandle, ref outInfo);

                if (uiStatus == 0)
                {

#line default
#line hidden
#nullable disable
                WriteLiteral("                    <!-- Adition battery #1 -->\r\n                    <div class=\"mb-3\" id=\"additionBattery1\">\r\n                        <div class=\"d-flex\">\r\n                            <div class=\"form-check\">\r\n");
#nullable restore
#line 425 "/Views/ShutDown/ShutdownOptions.cshtml"
                                bool ev1Checked;
                                 if (options.EV1ConnectionError == true &&
                                     options.EV1EBMInternalError == true &&
                                     options.EV1EBMCellOverTemperature == true &&
                                     options.EV1EBMCellUnderTemperature == true &&
                                     options.EV1BatteryCellOverVoltage == true &&
                                     options.EV1BatteryCellUnderVoltage == true &&
                                     options.EV1EBMOverCurrent == true &&
                                     options.EV1HeatSinkOverTemperature == true &&
                                     options.EV1BatteryReplaceWarning == true)
                                    {
                                    ev1Checked = true;
                                    }
                                    else
                                    {
                                    ev1Checked = false;
                                    }

#line default
#line hidden
#nullable disable
                WriteLiteral("                                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 28512, "\"", 28520, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1AbnormalSelectAll\" onclick=\"EV1SelectAll()\" ");
#nullable restore
#line 443 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                                    Write(ev1Checked ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" aria-label=\"EBM1AbnormalShutdown\">\r\n");
                WriteLiteral("                                    <h6>");
#nullable restore
#line 444 "/Views/ShutDown/ShutdownOptions.cshtml"
                                   Write(Localizer[LocalizationDefine[Word.ExtendedBattery1Error]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h6>\r\n");
                WriteLiteral("                            </div>\r\n                        </div>\r\n\r\n                        <div class=\"d-flex childPadding\">\r\n                            <div class=\"form-check col-4\">\r\n                                <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 29093, "\"", 29101, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1ConnectionError\" ");
#nullable restore
#line 454 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV1ConnectionError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1ConnectionError"">
                                    ");
#nullable restore
#line 456 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSCommunicationError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 29623, "\"", 29631, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1BMSInternalError\" ");
#nullable restore
#line 459 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV1EBMInternalError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1BMSInternalError"">
                                    ");
#nullable restore
#line 461 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSInternalError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 30151, "\"", 30159, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1BatteryReplaceWarning\" ");
#nullable restore
#line 464 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.EV1BatteryReplaceWarning == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1BatteryReplaceWarning"">
                                    ");
#nullable restore
#line 466 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BatteryLifeOver]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 30786, "\"", 30794, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1EBMCellOverTemperature\" ");
#nullable restore
#line 471 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV1EBMCellOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1EBMCellOverTemperature"">
                                    ");
#nullable restore
#line 473 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 31338, "\"", 31346, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1EBMCellUnderTemperature\" ");
#nullable restore
#line 476 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV1EBMCellUnderTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1EBMCellUnderTemperature"">
                                    ");
#nullable restore
#line 478 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 31987, "\"", 31995, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1BatteryCellOverVoltage\" ");
#nullable restore
#line 481 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV1BatteryCellOverVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1BatteryCellOverVoltage"">
                                    ");
#nullable restore
#line 483 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 32535, "\"", 32543, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1BatteryCellUnderVoltage\" ");
#nullable restore
#line 486 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                     Write(options.EV1BatteryCellUnderVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1BatteryCellUnderVoltage"">
                                    ");
#nullable restore
#line 488 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 33180, "\"", 33188, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1EBMOverCurrent\" ");
#nullable restore
#line 491 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                           Write(options.EV1EBMOverCurrent == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1EBMOverCurrent"">
                                    ");
#nullable restore
#line 493 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMOverCurrent]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 33700, "\"", 33708, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV1HeatSinkOverTemperature\" ");
#nullable restore
#line 496 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV1HeatSinkOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV1HeatSinkOverTemperature"">
                                    ");
#nullable restore
#line 498 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMHeatSinkOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                    </div>
                    <script>
                        var wrapper = document.getElementById('additionBattery1');
                        wrapper.addEventListener(""click"", function (evt) {

                            var elem = evt.target;
                            if (elem.type == 'checkbox') {

                                var EV1ConnectionError = document.getElementById('EV1ConnectionError').checked;
                                var EV1BMSInternalError = document.getElementById('EV1BMSInternalError').checked;
                                var EV1EBMCellOverTemperature = document.getElementById('EV1EBMCellOverTemperature').checked;
                                var EV1EBMCellUnderTemperature = document.getElementById('EV1EBMCellUnderTemperature').checked;
                                var EV1BatteryCellOverVoltage = document.getElementById('EV1");
                WriteLiteral(@"BatteryCellOverVoltage').checked;
                                var EV1BatteryCellUnderVoltage = document.getElementById('EV1BatteryCellUnderVoltage').checked;
                                var EV1EBMOverCurrent = document.getElementById('EV1EBMOverCurrent').checked;
                                var EV1HeatSinkOverTemperature = document.getElementById('EV1HeatSinkOverTemperature').checked;
                                var EV1BatteryReplaceWarning = document.getElementById('EV1BatteryReplaceWarning').checked;

                                if (EV1ConnectionError == true && EV1BMSInternalError == true &&
                                    EV1EBMCellOverTemperature == true && EV1EBMCellUnderTemperature == true &&
                                    EV1BatteryCellOverVoltage == true && EV1BatteryCellUnderVoltage == true &&
                                    EV1EBMOverCurrent == true && EV1HeatSinkOverTemperature == true && EV1BatteryReplaceWarning == true) {
                               ");
                WriteLiteral(@"     document.getElementById('EV1AbnormalSelectAll').checked = true;
                                }
                                else {
                                    document.getElementById('EV1AbnormalSelectAll').checked = false;
                                }

                            }
                        });
                    </script>
");
                WriteLiteral("                    <!-- Adition battery #2 -->\r\n                    <div class=\"mb-3\" id=\"additionBattery2\">\r\n                        <div class=\"d-flex\">\r\n                            <div class=\"form-check\">\r\n");
#nullable restore
#line 538 "/Views/ShutDown/ShutdownOptions.cshtml"
                                bool ev2Checked;
                                 if (options.EV2ConnectionError == true &&
                                    options.EV2EBMInternalError == true &&
                                    options.EV2EBMCellOverTemperature == true &&
                                    options.EV2EBMCellUnderTemperature == true &&
                                    options.EV2BatteryCellOverVoltage == true &&
                                    options.EV2BatteryCellUnderVoltage == true &&
                                    options.EV2EBMOverCurrent == true &&
                                    options.EV2HeatSinkOverTemperature == true &&
                                    options.EV2BatteryReplaceWarning == true)
                                     {
                                    ev2Checked = true;
                                    }
                                    else
                                    {
                                    ev2Checked = false;
                                    }

#line default
#line hidden
#nullable disable
                WriteLiteral("                                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 37679, "\"", 37687, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2AbnormalSelectAll\" onclick=\"EV2SelectAll()\" ");
#nullable restore
#line 556 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                                    Write(ev2Checked ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" aria-label=\"EBM2AbnormalShutdown\">\r\n");
                WriteLiteral("                                    <h6>");
#nullable restore
#line 557 "/Views/ShutDown/ShutdownOptions.cshtml"
                                   Write(Localizer[LocalizationDefine[Word.ExtendedBattery2Error]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h6>\r\n");
                WriteLiteral("                            </div>\r\n                        </div>\r\n\r\n                        <div class=\"d-flex childPadding\">\r\n                            <div class=\"form-check col-4\">\r\n                                <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 38263, "\"", 38271, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2ConnectionError\" ");
#nullable restore
#line 567 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV2ConnectionError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2ConnectionError"">
                                    ");
#nullable restore
#line 569 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSCommunicationError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 38793, "\"", 38801, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2BMSInternalError\" ");
#nullable restore
#line 572 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV2EBMInternalError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2BMSInternalError"">
                                    ");
#nullable restore
#line 574 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSInternalError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 39321, "\"", 39329, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2BatteryReplaceWarning\" ");
#nullable restore
#line 577 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.EV2BatteryReplaceWarning == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2BatteryReplaceWarning"">
                                    ");
#nullable restore
#line 579 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BatteryLifeOver]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 39956, "\"", 39964, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2EBMCellOverTemperature\" ");
#nullable restore
#line 584 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV2EBMCellOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2EBMCellOverTemperature"">
                                    ");
#nullable restore
#line 586 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 40508, "\"", 40516, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2EBMCellUnderTemperature\" ");
#nullable restore
#line 589 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV2EBMCellUnderTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2EBMCellUnderTemperature"">
                                    ");
#nullable restore
#line 591 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 41157, "\"", 41165, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2BatteryCellOverVoltage\" ");
#nullable restore
#line 594 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV2BatteryCellOverVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2BatteryCellOverVoltage"">
                                    ");
#nullable restore
#line 596 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 41705, "\"", 41713, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2BatteryCellUnderVoltage\" ");
#nullable restore
#line 599 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                     Write(options.EV2BatteryCellUnderVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2BatteryCellUnderVoltage"">
                                    ");
#nullable restore
#line 601 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 42350, "\"", 42358, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2EBMOverCurrent\" ");
#nullable restore
#line 604 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                           Write(options.EV2EBMOverCurrent == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2EBMOverCurrent"">
                                    ");
#nullable restore
#line 606 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMOverCurrent]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 42870, "\"", 42878, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV2HeatSinkOverTemperature\" ");
#nullable restore
#line 609 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV2HeatSinkOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV2HeatSinkOverTemperature"">
                                    ");
#nullable restore
#line 611 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMHeatSinkOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                    </div>
                    <script>
                        var wrapper = document.getElementById('additionBattery2');
                        wrapper.addEventListener(""click"", function (evt) {

                            var elem = evt.target;
                            if (elem.type == 'checkbox') {

                                var EV2ConnectionError = document.getElementById('EV2ConnectionError').checked;
                                var EV2BMSInternalError = document.getElementById('EV2BMSInternalError').checked;
                                var EV2EBMCellOverTemperature = document.getElementById('EV2EBMCellOverTemperature').checked;
                                var EV2EBMCellUnderTemperature = document.getElementById('EV2EBMCellUnderTemperature').checked;
                                var EV2BatteryCellOverVoltage = document.getElementById('EV2");
                WriteLiteral(@"BatteryCellOverVoltage').checked;
                                var EV2BatteryCellUnderVoltage = document.getElementById('EV2BatteryCellUnderVoltage').checked;
                                var EV2EBMOverCurrent = document.getElementById('EV2EBMOverCurrent').checked;
                                var EV2HeatSinkOverTemperature = document.getElementById('EV2HeatSinkOverTemperature').checked;
                                var EV2BatteryReplaceWarning = document.getElementById('EV2BatteryReplaceWarning').checked;

                                if (EV2ConnectionError == true && EV2BMSInternalError == true &&
                                    EV2EBMCellOverTemperature == true && EV2EBMCellUnderTemperature == true &&
                                    EV2BatteryCellOverVoltage == true && EV2BatteryCellUnderVoltage == true &&
                                    EV2EBMOverCurrent == true && EV2HeatSinkOverTemperature == true &&
                                    EV2BatteryReplaceWarning == tru");
                WriteLiteral(@"e) {
                                    document.getElementById('EV2AbnormalSelectAll').checked = true;
                                }
                                else {
                                    document.getElementById('EV2AbnormalSelectAll').checked = false;
                                }

                            }
                        });
                    </script>
");
                WriteLiteral("                    <!-- Adition battery #3 -->\r\n                    <div class=\"mb-3\" id=\"additionBattery3\">\r\n                        <div class=\"d-flex\">\r\n                            <div class=\"form-check\">\r\n");
#nullable restore
#line 649 "/Views/ShutDown/ShutdownOptions.cshtml"
                                bool ev3Checked;
                                 if (options.EV3ConnectionError == true &&
                               options.EV3EBMInternalError == true &&
                               options.EV3EBMCellOverTemperature == true &&
                               options.EV3EBMCellUnderTemperature == true &&
                               options.EV3BatteryCellOverVoltage == true &&
                               options.EV3BatteryCellUnderVoltage == true &&
                               options.EV3EBMOverCurrent == true &&
                               options.EV3HeatSinkOverTemperature == true &&
                               options.EV3BatteryReplaceWarning == true)
                                    {
                                    ev3Checked = true;
                                    }
                                    else
                                    {
                                    ev3Checked = false;
                                    }

#line default
#line hidden
#nullable disable
                WriteLiteral("                                    <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 46884, "\"", 46892, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3AbnormalSelectAll\" onclick=\"EV3SelectAll()\" ");
#nullable restore
#line 667 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                                                    Write(ev3Checked ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(" aria-label=\"EBM3AbnormalShutdown\">\r\n");
                WriteLiteral("                                    <h6>");
#nullable restore
#line 668 "/Views/ShutDown/ShutdownOptions.cshtml"
                                   Write(Localizer[LocalizationDefine[Word.ExtendedBattery3Error]]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h6>\r\n");
                WriteLiteral("\r\n                            </div>\r\n                        </div>\r\n\r\n                        <div class=\"d-flex childPadding\">\r\n                            <div class=\"form-check col-4\">\r\n                                <input class=\"form-check-input\" type=\"checkbox\"");
                BeginWriteAttribute("value", " value=\"", 47470, "\"", 47478, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3ConnectionError\" ");
#nullable restore
#line 679 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV3ConnectionError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3ConnectionError"">
                                    ");
#nullable restore
#line 681 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSCommunicationError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 48000, "\"", 48008, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3BMSInternalError\" ");
#nullable restore
#line 684 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                 Write(options.EV3EBMInternalError == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3BMSInternalError"">
                                    ");
#nullable restore
#line 686 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BMSInternalError]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 48528, "\"", 48536, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3BatteryReplaceWarning\" ");
#nullable restore
#line 689 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                       Write(options.EV3BatteryReplaceWarning == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3BatteryReplaceWarning"">
                                    ");
#nullable restore
#line 691 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.BatteryLifeOver]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 49163, "\"", 49171, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3EBMCellOverTemperature\" ");
#nullable restore
#line 696 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV3EBMCellOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3EBMCellOverTemperature"">
                                    ");
#nullable restore
#line 698 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 49715, "\"", 49723, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3EBMCellUnderTemperature\" ");
#nullable restore
#line 701 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV3EBMCellUnderTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3EBMCellUnderTemperature"">
                                    ");
#nullable restore
#line 703 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 50364, "\"", 50372, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3BatteryCellOverVoltage\" ");
#nullable restore
#line 706 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                    Write(options.EV3BatteryCellOverVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3BatteryCellOverVoltage"">
                                    ");
#nullable restore
#line 708 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellOverVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 50912, "\"", 50920, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3BatteryCellUnderVoltage\" ");
#nullable restore
#line 711 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                     Write(options.EV3BatteryCellUnderVoltage == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3BatteryCellUnderVoltage"">
                                    ");
#nullable restore
#line 713 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMCellUnderVoltage]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                        <div class=""d-flex childPadding"">
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 51557, "\"", 51565, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3EBMOverCurrent\" ");
#nullable restore
#line 716 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                           Write(options.EV3EBMOverCurrent == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3EBMOverCurrent"">
                                    ");
#nullable restore
#line 718 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMOverCurrent]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                            <div class=""form-check col-4"">
                                <input class=""form-check-input"" type=""checkbox""");
                BeginWriteAttribute("value", " value=\"", 52077, "\"", 52085, 0);
                EndWriteAttribute();
                WriteLiteral(" id=\"EV3HeatSinkOverTemperature\" ");
#nullable restore
#line 721 "/Views/ShutDown/ShutdownOptions.cshtml"
                                                                   Write(options.EV3HeatSinkOverTemperature == true ? "checked" : "");

#line default
#line hidden
#nullable disable
                WriteLiteral(@">
                                <label class=""form-check-label"" for=""EV3HeatSinkOverTemperature"">
                                    ");
#nullable restore
#line 723 "/Views/ShutDown/ShutdownOptions.cshtml"
                               Write(Localizer[LocalizationDefine[Word.EBMHeatSinkOverTemperature]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                                </label>
                            </div>
                        </div>

                    </div>
                    <script>
                        var wrapper = document.getElementById('additionBattery3');
                        wrapper.addEventListener(""click"", function (evt) {

                            var elem = evt.target;
                            if (elem.type == 'checkbox') {

                                var EV3ConnectionError = document.getElementById('EV3ConnectionError').checked;
                                var EV3BMSInternalError = document.getElementById('EV3BMSInternalError').checked;
                                var EV3EBMCellOverTemperature = document.getElementById('EV3EBMCellOverTemperature').checked;
                                var EV3EBMCellUnderTemperature = document.getElementById('EV3EBMCellUnderTemperature').checked;
                                var EV3BatteryCellOverVoltage = document.getElementById('EV3");
                WriteLiteral(@"BatteryCellOverVoltage').checked;
                                var EV3BatteryCellUnderVoltage = document.getElementById('EV3BatteryCellUnderVoltage').checked;
                                var EV3EBMOverCurrent = document.getElementById('EV3EBMOverCurrent').checked;
                                var EV3HeatSinkOverTemperature = document.getElementById('EV3HeatSinkOverTemperature').checked;
                                var EV3BatteryReplaceWarning = document.getElementById('EV3BatteryReplaceWarning').checked;

                                if (EV3ConnectionError == true && EV3BMSInternalError == true &&
                                    EV3EBMCellOverTemperature == true && EV3EBMCellUnderTemperature == true &&
                                    EV3BatteryCellOverVoltage == true && EV3BatteryCellUnderVoltage == true &&
                                    EV3EBMOverCurrent == true && EV3HeatSinkOverTemperature == true &&
                                    EV3BatteryReplaceWarning == tru");
                WriteLiteral(@"e) {
                                    document.getElementById('EV3AbnormalSelectAll').checked = true;
                                }
                                else {
                                    document.getElementById('EV3AbnormalSelectAll').checked = false;
                                }

                            }
                        });
                    </script>
");
#nullable restore
#line 761 "/Views/ShutDown/ShutdownOptions.cshtml"
                }
            }

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
        <button type=""button"" class=""btn btn-outline-dark col-3 mb-2"" onclick=""ShutdownOptionsSave()"">
            ");
#nullable restore
#line 765 "/Views/ShutDown/ShutdownOptions.cshtml"
       Write(Localizer[LocalizationDefine[Word.Save]]);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
        </button>

    </div>
");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewLocalizer Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
