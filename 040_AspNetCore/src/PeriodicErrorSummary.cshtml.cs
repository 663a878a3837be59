/*
 * Renders a periodic error summary as one HTML table from a PeriodicErrorSummaryViewModel. The
 * table holds a heading with the StartDate to EndDate period, a total from Model.Count, one row
 * for each entry in Model.Items, and a closing notice when Model.Count exceeds the number of rows
 * listed. Count and Items are read separately, so Count is the total while Items can hold only
 * part of it. All dates use the EmailDateTimeFormat resource, and Write encodes every model value
 * it outputs.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#line 2 "/Views/Templates/PeriodicErrorSummary.cshtml"
using Microsoft.Extensions.Options;

#line default
#line hidden
    using UiPath.Orchestrator.Configuration;
    using UiPath.Orchestrator.Core.Model.Email;
    using UiPath.Orchestrator.Views;

#line 384 "/Views/Templates/PeriodicErrorSummary.cshtml"
using UiN = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
#line 385 "/Views/Templates/PeriodicErrorSummary.cshtml"
using UiPath.Orchestrator.Resources.Server;

#line default
#line hidden
#line 386 "/Views/_ViewImports.cshtml"
using Resource = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
    
    /// <summary>
    /// SHA1 checksums of this template and the shared imports file let Razor detect when this class
    /// no longer matches them.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"9d12dce0d4bfb951958b8bc0fc261ad4cc85c072", @"/Views/Templates/PeriodicErrorSummary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views_Templates_PeriodicErrorSummary : UiPath.Orchestrator.Views.UiPathRazorPageBase<UiPath.Orchestrator.Core.Model.Email.PeriodicErrorSummaryViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so the loop and the notice all run synchronously before the task is
        /// returned.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#line 2 "/Views/Templates/PeriodicErrorSummary.cshtml"
  
    // A null Layout keeps any layout page from wrapping the summary table.
    Layout = null;

#line default
#line hidden
            WriteLiteral(@"<table border=""0"" cellpadding=""0"" cellspacing=""0"" style=""width: 600px;margin: 0 auto;"" width=""100%"">
    <thead style=""background-color: rgb(48, 141, 198);"">
        <tr>
            <th colspan=""2"" width=""100%""
                style=""padding: 5px; font-family: sans-serif; font-size: 16px; color: #fff; text-align: center; font-weight: bold"">
                ");
            // The title is written directly instead of through string.Format, so braces in this
            // resource appear as written.
            Write(UiPath.Orchestrator.Resources.Server.Resource.Alerts_PeriodicErrorEmailTitle);
            WriteLiteral("<br />\r\n                ");
            // The period appears as start and end times joined by a literal " - ", each formatted
            // with the same EmailDateTimeFormat pattern.
            Write(Model.StartDate.ToString(UiPath.Orchestrator.Resources.Server.Resource.EmailDateTimeFormat));
            WriteLiteral(" - ");
            Write(Model.EndDate.ToString(UiPath.Orchestrator.Resources.Server.Resource.EmailDateTimeFormat));
            WriteLiteral(@"
            </th>
        </tr>
    </thead>
    <tr style=""border-bottom: 1px solid rgb(48,141,198);"">
        <td colspan=""2"" width=""100%"" style=""font-family: sans-serif;padding-top:10px; border-bottom: 1px solid rgb(48,141,198); vertical-align:top; font-weight:bold; color:rgb(122,122,122); text-align:center;"">
            ");
            // Model.Count fills the placeholder of the error-count line and is the total number of
            // errors, not the number of rows that follow.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.Alerts_PeriodicErrorEmailNumberOfErrors, Model.Count));
            WriteLiteral("\r\n        </td>\r\n    </tr>\r\n");
#line 378 "/Views/Templates/PeriodicErrorSummary.cshtml"
     // Items must not be null, because foreach over null throws NullReferenceException; an empty
     // Items writes no rows.
     foreach (PeriodicErrorSummaryItem item in Model.Items)
    {

#line default
#line hidden
            // Each row has a 20% column for the time, shown uppercase through CSS, and a second
            // column for the message that takes the remaining width.
            WriteLiteral("        <tr style=\"border-bottom: 1px solid rgb(48,141,198);\">\r\n            <td width=\"20%\" style=\"font-family: sans-serif;padding-top:10px; border-bottom: 1px solid rgb(48,141,198); vertical-align:top; color:rgb(122,122,122);text-transform:uppercase\">\r\n                ");
            Write(item.CreationTime.ToString(UiPath.Orchestrator.Resources.Server.Resource.EmailDateTimeFormat));
            WriteLiteral("\r\n            </td>\r\n            <td style=\"font-family: sans-serif; padding-top:10px; border-bottom: 1px solid rgb(48,141,198); vertical-align:top;color:rgb(122,122,122)\">\r\n                ");
            // Write encodes the message, so markup or script text inside an error message shows up
            // as plain text in the email.
            Write(item.Message);
            WriteLiteral("\r\n            </td>\r\n        </tr>\r\n");
#line 388 "/Views/Templates/PeriodicErrorSummary.cshtml"
    }

#line default
#line hidden
#line 389 "/Views/Templates/PeriodicErrorSummary.cshtml"
     // Example: Count 50 with 10 entries in Items writes ten rows and then the notice formatted
     // with 10, the number shown rather than the 40 left out; Count 10 with 10 entries writes no
     // notice, and Count 5 with 0 entries writes only the notice.
     if (Model.Count > Model.Items.Count)
    {

#line default
#line hidden
            WriteLiteral("        <tr style=\"border-bottom: 1px solid rgb(48,141,198);\">\r\n            <td colspan=\"2\" width=\"100%\" style=\"font-family: sans-serif; padding-top: 10px; border-bottom: 1px solid rgb(48, 141, 198); vertical-align: top; font-weight: bold; color: rgb(122, 122, 122); text-align: center;\">\r\n                ");
            // The notice's argument is Model.Items.Count, so the resource text should describe how
            // many errors were listed.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.Alerts_PeriodicErrorEmailMoreItemsAvailable, Model.Items.Count));
            WriteLiteral("\r\n            </td>\r\n        </tr>\r\n");
#line 396 "/Views/Templates/PeriodicErrorSummary.cshtml"
    }

#line default
#line hidden
            // Closes the table after the optional notice, with no trailing line breaks.
            WriteLiteral("</table>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helpers are set by Razor during page activation through their private setters;
        /// nothing in ExecuteAsync reads them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<UiPath.Orchestrator.Core.Model.Email.PeriodicErrorSummaryViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
