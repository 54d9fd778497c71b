#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using GARBEMEX.Common;
    using GARBEMEX.Service.Logger;
    using PowerAttendant.Models;

    [RazorCompiledItemMetadata("Identifier", "/Views/Logger/_SubUPSDataView.cshtml")]
    internal sealed class Views_Logger__SubUPSDataView : RazorPage<IEnumerable<DataLogger>>
    {
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            int pgIndex = 0;
            if (ViewData["PageIndex"] != null)
            {
                Int32.TryParse(ViewData["PageIndex"].ToString(), out pgIndex);
                pgIndex++;
            }
            int pgTotal = 0;
            if (ViewData["PageTotal"] != null)
                Int32.TryParse(ViewData["PageTotal"].ToString(), out pgTotal);

            if (!UPSRedundant.IsRedundancy)
                WritePagination("GetUPSDataLog", pgIndex, pgTotal);
            else
                WritePagination("GetUPSSubDataLog", pgIndex, pgTotal);
            WriteLiteral("\r\n");

            if (ViewData["login"] == null || Model == null)
            {
                WriteLiteral("    <div class=\"ms-3 mb-3\">\r\n        <a class=\"btn btn-outline-dark disabled\" href=\"\">");
                Write(Text(Word.Export));
                WriteLiteral("</a>\r\n    </div>\r\n");
            }
            else
            {
                WriteLiteral("    <div class=\"ms-3 mb-3\">\r\n        <a class=\"btn btn-outline-dark\" href=\"/Logger/ExportUPSDataCSVFile\">");
                Write(Text(Word.Export));
                WriteLiteral("</a>\r\n    </div>\r\n");
            }

            WriteLiteral("\r\n<div style=\"height: 600px\" class=\"table-responsive\">\r\n    <table class=\"table table-striped table-hover table-bordered align-middle\" style=\"border-collapse: separate\">\r\n        <thead class=\"bg-light logHeader\">\r\n            <tr>\r\n                <th scope=\"col\" style=\"width: 15%\">");
            Write(Text(Word.DateTime));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 15%\">");
            Write(Text(Word.Model));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.InputVoltage));
            Write(Text(Word.BracketsV));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 10%\">");
            Write(Text(Word.InputFrequency));
            Write(Text(Word.BracketsHz));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.OutputVoltage));
            Write(Text(Word.BracketsV));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 10%\">");
            Write(Text(Word.OutputFrequency));
            Write(Text(Word.BracketsHz));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.BatteryVoltage));
            Write(Text(Word.BracketsV));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.OutputLoad));
            Write(Text(Word.BracketsPercent));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.InternalTemperature));
            Write(Text(Word.BracketsTemperature));
            WriteLiteral("</th>\r\n                <th scope=\"col\" style=\"width: 8%\">");
            Write(Text(Word.BatteryLevel));
            Write(Text(Word.BracketsPercent));
            WriteLiteral("</th>\r\n            </tr>\r\n        </thead>\r\n        <tbody>\r\n");

            if (Model == null || Model.Count() == 0)
            {
                WriteLiteral("                <tr>\r\n                    <td colspan=\"10\">");
                Write(Text(Word.ThereAreNotAnyLogs));
                WriteLiteral("</td>\r\n                </tr>\r\n");
            }
            else
            {
                foreach (DataLogger log in Model)
                {
                    WriteLiteral("                    <tr class=\"addborder\">\r\n                        <td>");
                    Write(log.DateTime.ToString("G"));
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.ModelName);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.InputVoltage);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.InputFrequency == "\0\0\0\0" ? "--.-" : log.InputFrequency);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.OutputVoltage);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.OutputFrequency == "\0\0\0\0" ? "--.-" : log.OutputFrequency);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.BatteryVoltage);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.OutputLoad);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.Temperature);
                    WriteLiteral("</td>\r\n                        <td>");
                    Write(log.BatteryLevel);
                    WriteLiteral("</td>\r\n                    </tr>\r\n");
                }
            }
            WriteLiteral("        </tbody>\r\n    </table>\r\n</div>\r\n");
        }

        private IHtmlContent Text(Word word)
        {
            return Localizer[GARBEMEX.Common.Localization.LocalizationDefine[word]];
        }

        private void WritePagination(string function, int pgIndex, int pgTotal)
        {
            WriteLiteral("    <nav aria-label=\"Page navigation\" class=\"mb-3 mt-3 log\">\r\n        <ul class=\"pagination justify-content-center\">\r\n");
            if (pgTotal > 1)
            {
                if (pgTotal < 12)
                {
                    for (int page = 1; page <= pgTotal; page++)
                    {
                        if (page == pgIndex)
                            WriteActivePage(28, page);
                        else
                            WritePageLink(28, function, page);
                    }
                }
                else if (pgIndex > 6)
                {
                    WriteFirstPageLinks(24, function, pgIndex);
                    if (pgIndex < pgTotal - 5)
                    {
                        for (int offset = 5; offset > 0; offset--)
                            WritePageLink(32, function, pgIndex - offset);
                        WriteActivePage(28, pgIndex);
                        for (int offset = 1; offset < 6; offset++)
                            WritePageLink(32, function, pgIndex + offset);
                        WriteLastPageLinks(28, function, pgIndex, pgTotal);
                    }
                    else
                    {
                        for (int offset = 10; offset >= 0; offset--)
                        {
                            if (pgTotal - offset == pgIndex)
                                WriteActivePage(36, pgIndex);
                            else
                                WritePageLink(36, function, pgTotal - offset);
                        }
                        if (pgTotal == pgIndex)
                            WriteDisabledLastPage(32);
                        else
                            WriteLastPageLinks(32, function, pgIndex, pgTotal);
                    }
                }
                else
                {
                    if (pgIndex == 1)
                        WriteDisabledFirstPage(28);
                    else
                        WriteFirstPageLinks(28, function, pgIndex);
                    for (int page = 1; page < 12; page++)
                    {
                        if (pgIndex == page)
                            WriteActivePage(32, page);
                        else
                            WritePageLink(32, function, page);
                    }
                    WriteLastPageLinks(24, function, pgIndex, pgTotal);
                }
            }
            else
            {
                WriteActivePage(16, 1);
            }
            WriteLiteral("        </ul>\r\n    </nav>\r\n");
        }

        private void WriteOnClick(string function, int page)
        {
            WriteLiteral(" onclick=\"" + function + "(" + page + ")\"");
        }

        private void WriteActivePage(int indent, int page)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item active\" aria-current=\"page\">\r\n" + pad + "    <span class=\"page-link logpage\">");
            Write(page);
            WriteLiteral("</span>\r\n" + pad + "</li>\r\n");
        }

        private void WritePageLink(int indent, string function, int page)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item\">\r\n" + pad + "    <a class=\"page-link logpage\" href=\"#\"");
            WriteOnClick(function, page);
            WriteLiteral(">");
            Write(page);
            WriteLiteral("</a>\r\n" + pad + "</li>\r\n");
        }

        private void WriteFirstPageLinks(int indent, string function, int pgIndex)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item\">\r\n" + pad + "    <a class=\"page-link\" href=\"#\" onclick=\"" + function + "(1)\">");
            Write(Text(Word.FirstPage));
            WriteLiteral("</a>\r\n" + pad + "</li>\r\n" + pad + "<li class=\"page-item\">\r\n" + pad + "    <a class=\"page-link bi bi-skip-backward\" href=\"#\"");
            WriteOnClick(function, pgIndex - 10);
            WriteLiteral("></a>\r\n" + pad + "</li>\r\n");
        }

        private void WriteLastPageLinks(int indent, string function, int pgIndex, int pgTotal)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item\">\r\n" + pad + "    <a class=\"page-link bi bi-skip-forward\" href=\"#\"");
            WriteOnClick(function, pgIndex + 10);
            WriteLiteral("></a>\r\n" + pad + "</li>\r\n" + pad + "<li class=\"page-item\">\r\n" + pad + "    <a class=\"page-link\" href=\"#\"");
            WriteOnClick(function, pgTotal);
            WriteLiteral(">");
            Write(Text(Word.LastPage));
            WriteLiteral("</a>\r\n" + pad + "</li>\r\n");
        }

        private void WriteDisabledFirstPage(int indent)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item disabled\">\r\n" + pad + "    <span class=\"page-link\" tabindex=\"-1\" aria-disabled=\"true\">");
            Write(Text(Word.FirstPage));
            WriteLiteral("</span>\r\n" + pad + "</li>\r\n" + pad + "<li class=\"page-item disabled\">\r\n" + pad + "    <span class=\"page-link bi bi-skip-backward\" tabindex=\"-1\" aria-disabled=\"true\"></span>\r\n" + pad + "</li>\r\n");
        }

        private void WriteDisabledLastPage(int indent)
        {
            string pad = new string(' ', indent);
            WriteLiteral(pad + "<li class=\"page-item disabled\">\r\n" + pad + "    <span class=\"page-link bi bi-skip-forward\" tabindex=\"-1\" aria-disabled=\"true\"></span>\r\n" + pad + "</li>\r\n" + pad + "<li class=\"page-item disabled\">\r\n" + pad + "    <span class=\"page-link\" tabindex=\"-1\" aria-disabled=\"true\">");
            Write(Text(Word.LastPage));
            WriteLiteral("</span>\r\n" + pad + "</li>\r\n");
        }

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
        public IHtmlHelper<IEnumerable<DataLogger>> Html { get; private set; }

        public Views_Logger__SubUPSDataView()
        {
        }
    }
}
#pragma warning restore 1591
