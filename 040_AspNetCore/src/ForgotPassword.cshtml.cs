/*
 * Renders the password-reset email body as one HTML table from a ForgotPasswordEmailViewModel,
 * with the same structure as the confirmation template. The table holds a heading, a greeting with
 * Model.Name, a request line, a reset link built from Model.Url, a reason line, a sign-off and a
 * contact footer. ExecuteAsync writes everything in source order, using WriteLiteral for raw
 * markup and Write for encoded text. Only Model.Name and Model.Url come from the model; all other
 * text is either fixed markup or a localized resource string.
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
#line 2 "/Views/Templates/ForgotPassword.cshtml"
using Microsoft.Extensions.Options;

#line default
#line hidden
    using UiPath.Orchestrator.Configuration;
    using UiPath.Orchestrator.Core.Model.Email;
    using UiPath.Orchestrator.Views;

#line 365 "/Views/Templates/ForgotPassword.cshtml"
using UiN = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
#line 366 "/Views/Templates/ForgotPassword.cshtml"
using UiPath.Orchestrator.Resources.Server;

#line default
#line hidden
#line 367 "/Views/_ViewImports.cshtml"
using Resource = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
    
    /// <summary>
    /// The two SHA1 checksums tie this class to the template and imports files, so Razor can tell
    /// when either file no longer matches.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"2620e89c86d68483bbd05dd21deab07c1c297d79", @"/Views/Templates/ForgotPassword.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views_Templates_ForgotPassword : UiPath.Orchestrator.Views.UiPathRazorPageBase<UiPath.Orchestrator.Core.Model.Email.ForgotPasswordEmailViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Completes synchronously because nothing is awaited; the async signature exists only to
        /// satisfy the override.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#line 2 "/Views/Templates/ForgotPassword.cshtml"
  
    // With Layout set to null no layout page is applied, which keeps the email body
    // self-contained.
    Layout = null;

#line default
#line hidden
            WriteLiteral(@"<table border=""0"" cellpadding=""0"" cellspacing=""0"" style=""font-family: sans-serif; width: 600px;margin: 0 auto;"" width=""100%"">
    <thead style=""background-color: rgb(48, 141, 198);"">
        <tr>
            <th colspan=""2"" width=""100%""
                style=""padding: 5px; font-family: sans-serif; font-size: 16px; color: #fff; text-align: center; font-weight: bold"">
                ");
            // Formatting a resource with no arguments still parses its braces, so a literal brace
            // in ResetPasswordEmailTitle must be written as a doubled brace.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ResetPasswordEmailTitle));
            WriteLiteral(@"<br />
            </th>
        </tr>
    </thead>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122,122,122); "">
            ");
            // The user's name is the only model value in the text; Write encodes it, so characters
            // like < or & in a name cannot alter the markup.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailGreeting, Model.Name));
            WriteLiteral(@",
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; padding-bottom: 20px; vertical-align: top; color: rgb(122,122,122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ResetPasswordEmailActionRequest));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122, 122, 122); "">
            <a");
            // Starts the href attribute; the last argument 1 says one value follows, which lets
            // Razor omit the attribute entirely if that value is null.
            BeginWriteAttribute("href", " href=\"", 1222, "\"", 1239, 1);
#line 382 "/Views/Templates/ForgotPassword.cshtml"
// Model.Url is passed as a non-literal value, so it is HTML-encoded; an ampersand in a query
// string, for example, is written as &amp;.
WriteAttributeValue("", 1229, Model.Url, 1229, 10, false);

#line default
#line hidden
            // Writes the closing quote of href; skipping it would leave the anchor tag malformed.
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\" style=\"background-color: rgb(48, 141, 198); color: #fff; text-decoration: none; padding: 10px;\">");
            // ResetPassword is the visible text of the button-styled link and is encoded like
            // every other Write call.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ResetPassword));
            WriteLiteral(@"</a>
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; padding-top: 20px; vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            // The reason line gets extra top padding to separate it from the link above.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ResetPasswordEmailReason));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailThanks));
            // The comma and <br /> between thanks and signature are literal, not part of either
            // resource.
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
            // The contact address is hard-coded markup and does not change with the resource
            // language.
            WriteLiteral(" <a href=\"https://www.vendor.example/contact-us\" target=\"_blank\">");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ContactUs));
            // Ends the table and emits two trailing \r\n pairs after it.
            WriteLiteral("</a>\r\n        </td>\r\n    </tr>\r\n</table>\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Property-injected helpers set before rendering; none is read in ExecuteAsync, and Url is
        /// unrelated to the reset link in Model.Url.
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<UiPath.Orchestrator.Core.Model.Email.ForgotPasswordEmailViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
