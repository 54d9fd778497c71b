#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using GARBEMEX.Common;
    using GARBEMEX.Models;

    [RazorCompiledItemMetadata("Identifier", "/Views/SMTP/_NewReceiver.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    internal sealed class Views_SMTP__NewReceiver : RazorPage<SMTPDataInfo>
    {
        private static readonly TagHelperAttribute EmailTypeAttribute = new TagHelperAttribute("type", "email", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute RecAddrNameAttribute = new TagHelperAttribute("name", "RecAddr", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute FormControlClassAttribute = new TagHelperAttribute("class", new HtmlString("form-control"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute OnInvalidAttribute = new TagHelperAttribute("oninvalid", new HtmlString("ChangeTooltipMessageLocal(this)"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute MaxLengthAttribute = new TagHelperAttribute("maxlength", new HtmlString("64"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute TextTypeAttribute = new TagHelperAttribute("type", "text", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute CommentNameAttribute = new TagHelperAttribute("name", "comment", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute EventSelectionsNameAttribute = new TagHelperAttribute("name", "EventSelections", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute FormSelectClassAttribute = new TagHelperAttribute("class", new HtmlString("form-select"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute IndividualAriaLabelAttribute = new TagHelperAttribute("aria-label", new HtmlString("IndividualSelect"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute OnChangeAttribute = new TagHelperAttribute("onchange", new HtmlString("IndividualModeChange(this)"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute EventLevelNameAttribute = new TagHelperAttribute("name", "EventLevel", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute LevelClassAttribute = new TagHelperAttribute("class", new HtmlString("form-select ms-2"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute LevelAriaLabelAttribute = new TagHelperAttribute("aria-label", new HtmlString("levelSelect"), HtmlAttributeValueStyle.DoubleQuotes);

        private readonly TagHelperRunner _tagHelperRunner = new TagHelperRunner();
        private TagHelperScopeManager _tagHelperScopeManager;
        private TagHelperExecutionContext _tagHelperExecutionContext;

        [RazorInject]
        public IViewLocalizer Localizer { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<SMTPDataInfo> Html { get; private set; }

        private TagHelperScopeManager ScopeManager
        {
            get
            {
                if (_tagHelperScopeManager == null)
                {
                    _tagHelperScopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return _tagHelperScopeManager;
            }
        }

        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");

            System.Collections.Generic.List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> EventSelections = new System.Collections.Generic.List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>()
            {
                new SelectListItem() { Value = ((int)EventSelection.Individual).ToString(), Text = Localizer[Localization.LocalizationDefine[Word.SMTPIndividual]].Value },
                new SelectListItem() { Value = ((int)EventSelection.Category).ToString(), Text = Localizer[Localization.LocalizationDefine[Word.SMTPCategory]].Value }
            };

            System.Collections.Generic.List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> Levels = new System.Collections.Generic.List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>()
            {
                new SelectListItem() { Value = ((int)Word.Information).ToString(), Text = Localizer[Localization.LocalizationDefine[Word.Information]].Value },
                new SelectListItem() { Value = ((int)Word.Warning).ToString(), Text = Localizer[Localization.LocalizationDefine[Word.Warning]].Value },
                new SelectListItem() { Value = ((int)Word.Error).ToString(), Text = Localizer[Localization.LocalizationDefine[Word.Error]].Value }
            };

            string individualHidden = Model.EventSelection == EventSelection.Individual ? string.Empty : "hidden";

            WriteLiteral("\r\n<tr>\r\n\t<td><label name=\"order\"></label></td>\r\n\t<td>\r\n\t\t<div class=\"position-relative\">\r\n\t\t\t");
            await RenderTagHelperAsync("input", TagMode.StartTagOnly, "5bc67e59619bbb6bcb6110448cf5bdc15c9fe4ff0a9fd1f73980e34d0e24863610069", context =>
            {
                InputTagHelper input = AddInputTagHelper(context, EmailTypeAttribute, RecAddrNameAttribute);
                context.AddHtmlAttribute(FormControlClassAttribute);
                input.For = ModelExpressionProvider.CreateModelExpression(ViewData, m => m.ReceiverMailAddress);
                context.AddTagHelperAttribute("asp-for", input.For, HtmlAttributeValueStyle.DoubleQuotes);
                context.AddHtmlAttribute(OnInvalidAttribute);
                context.AddHtmlAttribute(MaxLengthAttribute);
                context.AddHtmlAttribute("required", Html.Raw(string.Empty), HtmlAttributeValueStyle.Minimized);
            });
            WriteLiteral("\r\n\t\t\t<div class=\"invalid-tooltip\">\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</td>\r\n\t<td>\r\n\t\t");
            await RenderTagHelperAsync("input", TagMode.StartTagOnly, "5bc67e59619bbb6bcb6110448cf5bdc15c9fe4ff0a9fd1f73980e34d0e24863612576", context =>
            {
                InputTagHelper input = AddInputTagHelper(context, TextTypeAttribute, CommentNameAttribute);
                BeginWriteTagHelperAttribute();
                Write(Model.ReceiverComment);
                input.Value = EndWriteTagHelperAttribute();
                context.AddTagHelperAttribute("value", input.Value, HtmlAttributeValueStyle.DoubleQuotes);
                context.AddHtmlAttribute(FormControlClassAttribute);
                context.AddHtmlAttribute(MaxLengthAttribute);
                input.For = ModelExpressionProvider.CreateModelExpression(ViewData, m => m.ReceiverComment);
                context.AddTagHelperAttribute("asp-for", input.For, HtmlAttributeValueStyle.DoubleQuotes);
            });
            WriteLiteral("\r\n\t</td>\r\n");
            WriteLiteral("\t<td>\r\n");
            WriteLiteral("\t\t<div name=\"TypeEvent\">\r\n\t\t\t<div class=\"d-flex ms-2\">\r\n\t\t\t\t<div class=\"col-6\">\r\n\t\t\t\t\t");
            await RenderTagHelperAsync("select", TagMode.StartTagAndEndTag, "5bc67e59619bbb6bcb6110448cf5bdc15c9fe4ff0a9fd1f73980e34d0e24863615415", context =>
            {
                SelectTagHelper select = AddSelectTagHelper(context, EventSelectionsNameAttribute);
                context.AddHtmlAttribute(FormSelectClassAttribute);
                select.For = ModelExpressionProvider.CreateModelExpression(ViewData, m => m.EventSelection);
                context.AddTagHelperAttribute("asp-for", select.For, HtmlAttributeValueStyle.DoubleQuotes);
                select.Items = EventSelections;
                context.AddTagHelperAttribute("asp-items", select.Items, HtmlAttributeValueStyle.DoubleQuotes);
                context.AddHtmlAttribute(IndividualAriaLabelAttribute);
                context.AddHtmlAttribute(OnChangeAttribute);
            });
            WriteLiteral("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"col-6\">\r\n");
            if (Model.EventSelection == EventSelection.Category)
            {
                WriteLiteral("\t\t\t\t\t\t");
                await RenderLevelSelectAsync(Levels, "5bc67e59619bbb6bcb6110448cf5bdc15c9fe4ff0a9fd1f73980e34d0e24863618050", false);
                WriteLiteral("\r\n");
            }
            else
            {
                WriteLiteral("\t\t\t\t\t\t");
                await RenderLevelSelectAsync(Levels, "5bc67e59619bbb6bcb6110448cf5bdc15c9fe4ff0a9fd1f73980e34d0e24863620498", true);
                WriteLiteral("\r\n");
            }
            WriteLiteral("\t\t\t\t\t<button type=\"button\" name=\"OptionTargetButton\" class=\"btn btn-primary ms-2\" data-bs-toggle=\"modal\" data-bs-target=\"#eventsModal\" ");
            Write(individualHidden);
            WriteLiteral(">");
            Write(Localizer[Localization.LocalizationDefine[Word.SMTPInfoSelect]]);
            WriteLiteral("</button>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</td>\r\n\t<td><button type=\"button\" name=\"revDelete\" class=\"btn btn-outline-dark\" onclick=\"SMTPDeleteLine(this)\">");
            Write(Localizer[Localization.LocalizationDefine[Word.Delete]]);
            WriteLiteral("</button></td>\r\n</tr>");
        }

        private async Task RenderLevelSelectAsync(List<SelectListItem> levels, string uniqueId, bool hidden)
        {
            await RenderTagHelperAsync("select", TagMode.StartTagAndEndTag, uniqueId, context =>
            {
                SelectTagHelper select = AddSelectTagHelper(context, EventLevelNameAttribute);
                context.AddHtmlAttribute(LevelClassAttribute);
                select.For = ModelExpressionProvider.CreateModelExpression(ViewData, m => m.Level);
                context.AddTagHelperAttribute("asp-for", select.For, HtmlAttributeValueStyle.DoubleQuotes);
                select.Items = levels;
                context.AddTagHelperAttribute("asp-items", select.Items, HtmlAttributeValueStyle.DoubleQuotes);
                context.AddHtmlAttribute(LevelAriaLabelAttribute);
                if (hidden)
                {
                    context.AddHtmlAttribute("hidden", Html.Raw(string.Empty), HtmlAttributeValueStyle.Minimized);
                }
            });
        }

        private InputTagHelper AddInputTagHelper(TagHelperExecutionContext context, TagHelperAttribute typeAttribute, TagHelperAttribute nameAttribute)
        {
            InputTagHelper input = CreateTagHelper<InputTagHelper>();
            context.Add(input);
            input.InputTypeName = (string)typeAttribute.Value;
            context.AddTagHelperAttribute(typeAttribute);
            input.Name = (string)nameAttribute.Value;
            context.AddTagHelperAttribute(nameAttribute);
            return input;
        }

        private SelectTagHelper AddSelectTagHelper(TagHelperExecutionContext context, TagHelperAttribute nameAttribute)
        {
            SelectTagHelper select = CreateTagHelper<SelectTagHelper>();
            context.Add(select);
            select.Name = (string)nameAttribute.Value;
            context.AddTagHelperAttribute(nameAttribute);
            return select;
        }

        private async Task RenderTagHelperAsync(string tagName, TagMode tagMode, string uniqueId, Action<TagHelperExecutionContext> configure)
        {
            _tagHelperExecutionContext = ScopeManager.Begin(tagName, tagMode, uniqueId, () => Task.CompletedTask);
            configure(_tagHelperExecutionContext);
            await _tagHelperRunner.RunAsync(_tagHelperExecutionContext);
            if (!_tagHelperExecutionContext.Output.IsContentModified)
            {
                await _tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(_tagHelperExecutionContext.Output);
            _tagHelperExecutionContext = ScopeManager.End();
        }
    }
}
