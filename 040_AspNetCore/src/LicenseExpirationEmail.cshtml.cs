/*
 * Renders the license expiration notice as one HTML table from a LicenseExpirationEmailViewModel.
 * The table holds a heading, a greeting with Model.Name, a single message line, a sign-off and a
 * contact footer. The message line is the only branch: a null or empty TenantName selects the
 * general message, otherwise the tenant-specific one. Both messages format Model.ExpireDate with
 * the EmailDateFormat resource, and Write encodes the result while WriteLiteral emits the
 * surrounding markup as is.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#line 2 "/Views/Templates/LicenseExpirationEmail.cshtml"
using Microsoft.Extensions.Options;

#line default
#line hidden
    using UiPath.Orchestrator.Configuration;
    using UiPath.Orchestrator.Core.Model.Email;
    using UiPath.Orchestrator.Views;

#line 367 "/Views/Templates/LicenseExpirationEmail.cshtml"
using UiN = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
#line 368 "/Views/Templates/LicenseExpirationEmail.cshtml"
using UiPath.Orchestrator.Resources.Server;

#line default
#line hidden
#line 369 "/Views/_ViewImports.cshtml"
using Resource = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
    
    /// <summary>
    /// Checksums of the template and imports files, used by Razor to detect when this class is out
    /// of step with them.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"09698d5db07a70f581ca35283106dbff0e96f1a5", @"/Views/Templates/LicenseExpirationEmail.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views_Templates_LicenseExpirationEmail : UiPath.Orchestrator.Views.UiPathRazorPageBase<UiPath.Orchestrator.Core.Model.Email.LicenseExpirationEmailViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Runs synchronously; no await occurs, so the task it returns is complete on return.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#line 2 "/Views/Templates/LicenseExpirationEmail.cshtml"
  
    // No layout page is applied, so the email is only this table.
    Layout = null;

#line default
#line hidden
            WriteLiteral(@"<table border=""0"" cellpadding=""0"" cellspacing=""0"" style=""font-family: sans-serif; width: 600px;margin: 0 auto;"" width=""100%"">
    <thead style=""background-color: rgb(48, 141, 198);"">
        <tr>
            <th colspan=""2"" width=""100%""
                style=""padding: 5px; font-family: sans-serif; font-size: 16px; color: #fff; text-align: center; font-weight: bold"">
                ");
            // The title resource is used as a format string with no arguments, so its braces must
            // be valid format syntax.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.Alerts_LicenseExpirationEmailTitle));
            WriteLiteral(@"<br />
            </th>
        </tr>
    </thead>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122,122,122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailGreeting, Model.Name));
            WriteLiteral(@",
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; padding-bottom: 20px; vertical-align: top; color: rgb(122, 122, 122);"">
            ");
            // Example: TenantName "Sales" formats LicenseExpirationEmailForTenantMessage with
            // "Sales" as the first argument and the date text as the second. A null or empty
            // TenantName formats LicenseExpirationEmailMessage with the date as its only argument,
            // so each resource must keep its placeholders in those positions.
            Write(string.IsNullOrEmpty(Model.TenantName) ? string.Format(UiPath.Orchestrator.Resources.Server.Resource.LicenseExpirationEmailMessage, Model.ExpireDate.ToString(UiPath.Orchestrator.Resources.Server.Resource.EmailDateFormat)) : string.Format(UiPath.Orchestrator.Resources.Server.Resource.LicenseExpirationEmailForTenantMessage, Model.TenantName, Model.ExpireDate.ToString(UiPath.Orchestrator.Resources.Server.Resource.EmailDateFormat)));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            // Thanks and signature are joined by a literal comma and line break.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailThanks));
            WriteLiteral(@", <br />
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailTeamSignature));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""font-size: 12px; padding: 10px; border-bottom: 1px solid rgb(48, 141, 198); vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailClosing));
            // The contact address is fixed in the markup; only its link text, from ContactUs, is
            // localized.
            WriteLiteral(" <a href=\"https://www.vendor.example/contact-us\" target=\"_blank\">");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ContactUs));
            // Output ends right after </table> with no trailing line breaks.
            WriteLiteral("</a>\r\n        </td>\r\n    </tr>\r\n</table>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Helpers injected through private setters during activation; the template uses none of
        /// them.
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<UiPath.Orchestrator.Core.Model.Email.LicenseExpirationEmailViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
