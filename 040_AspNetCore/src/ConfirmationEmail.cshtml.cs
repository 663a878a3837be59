/*
 * Renders the confirmation email body as one 600-pixel HTML table from a
 * ConfirmationEmailViewModel. The table holds a heading, a greeting with Model.Name, a request
 * line, a button-styled link to Model.Url, a reason line, a sign-off and a contact footer.
 * ExecuteAsync interleaves raw markup from WriteLiteral with localized resource text and model
 * values from Write, so the order of calls is the order of the output. The helper properties at
 * the end are set when the page is activated, before ExecuteAsync runs, and this template reads
 * none of them.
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
#line 2 "/Views/Templates/ConfirmationEmail.cshtml"
using Microsoft.Extensions.Options;

#line default
#line hidden
    using UiPath.Orchestrator.Configuration;
    using UiPath.Orchestrator.Core.Model.Email;
    using UiPath.Orchestrator.Views;

#line 366 "/Views/Templates/ConfirmationEmail.cshtml"
using UiN = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
#line 367 "/Views/Templates/ConfirmationEmail.cshtml"
using UiPath.Orchestrator.Resources.Server;

#line default
#line hidden
#line 368 "/Views/_ViewImports.cshtml"
using Resource = UiPath.Orchestrator.Resources.Server.Resource;

#line default
#line hidden
    
    /// <summary>
    /// SHA1 checksums of the template and of the shared imports file let Razor check whether this
    /// class still matches those files on disk.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"aec6c60d674a09ec56cb8dcfbefa34a0716ccd4c", @"/Views/Templates/ConfirmationEmail.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views_Templates_ConfirmationEmail : UiPath.Orchestrator.Views.UiPathRazorPageBase<UiPath.Orchestrator.Core.Model.Email.ConfirmationEmailViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing here is awaited, so the returned task is already complete when the method
        /// returns; warning 1998 is switched off around it for that reason.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#line 2 "/Views/Templates/ConfirmationEmail.cshtml"
  
    // A null Layout means no layout page wraps this output, so the rendered email consists only of
    // the table below.
    Layout = null;

#line default
#line hidden
            // WriteLiteral emits markup exactly as given, with no HTML encoding; doubled quotes
            // are the escape for a quote inside a verbatim string, and every style is inline on
            // its element.
            WriteLiteral(@"<table border=""0"" cellpadding=""0"" cellspacing=""0"" style=""font-family: sans-serif; width: 600px;margin: 0 auto;"" width=""100%"">
    <thead style=""background-color: rgb(48, 141, 198);"">
        <tr>
            <th colspan=""2"" width=""100%""
                style=""padding: 5px; font-family: sans-serif; font-size: 16px; color: #fff; text-align: center; font-weight: bold"">
                ");
            // Write HTML-encodes its argument, unlike WriteLiteral. The resource is used as a
            // format string with no arguments, so a literal brace in it must be doubled or
            // string.Format throws FormatException.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ConfirmationEmailTitle));
            WriteLiteral(@"<br />
            </th>
        </tr>
    </thead>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122,122,122); "">
            ");
            // Model.Name fills the first placeholder of EmailGreeting; because Write encodes, a
            // name such as <b>Ann</b> appears as text rather than as markup.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailGreeting, Model.Name));
            WriteLiteral(@",
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; padding-bottom: 20px; vertical-align: top; color: rgb(122,122,122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ConfirmationEmailActionRequest));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122, 122, 122); "">
            <a");
            // Opens the href attribute with its prefix and closing-quote suffix; the final 1
            // declares that exactly one value is written before EndWriteAttribute.
            BeginWriteAttribute("href", " href=\"", 1218, "\"", 1235, 1);
#line 383 "/Views/Templates/ConfirmationEmail.cshtml"
// The false argument marks Model.Url as non-literal, so it is HTML-encoded inside the attribute;
// with a single declared value, a null Url makes Razor drop the whole href attribute.
WriteAttributeValue("", 1225, Model.Url, 1225, 10, false);

#line default
#line hidden
            // Completes the attribute begun above and must follow it once the declared number of
            // values has been written.
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\" style=\"background-color: rgb(48, 141, 198); color: #fff; text-decoration: none; padding: 10px;\">");
            // The button label is a resource string, encoded by Write, placed between the opening
            // and closing anchor tags.
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ConfirmEmail));
            WriteLiteral(@"</a>
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; padding-top: 20px; vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ConfirmationEmailReason));
            WriteLiteral(@"
        </td>
    </tr>
    <tr>
        <td colspan=""2"" width=""100%"" style=""padding: 10px; vertical-align: top; color: rgb(122, 122, 122); "">
            ");
            // The comma and line break after the thanks text are fixed markup, so EmailThanks and
            // EmailTeamSignature are joined by that punctuation in every language.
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
            // The contact link's address is fixed markup rather than a resource, so it is the same
            // for every language, while its label comes from ContactUs.
            WriteLiteral(" <a href=\"https://www.vendor.example/contact-us\" target=\"_blank\">");
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ContactUs));
            // Closes the table; the \r\n line endings are part of the emitted text.
            WriteLiteral("</a>\r\n        </td>\r\n    </tr>\r\n</table>\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helpers are filled in through their private setters during page activation; Url
        /// here is the URL helper, distinct from Model.Url, which supplies the link.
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<UiPath.Orchestrator.Core.Model.Email.ConfirmationEmailViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
