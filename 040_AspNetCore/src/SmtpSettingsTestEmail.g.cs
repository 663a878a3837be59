#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line 1 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Configuration;

#line default
#line hidden
    #line 2 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Resources.Server;

#line default
#line hidden
    #line 3 "/Views/_ViewImports.cshtml"

#line default
#line hidden
    #line 4 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Web.UI.Shared.ComponentTagHelpers;

#line default
#line hidden
    #line 5 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Web.UI.Shared.HtmlHelpers;

#line default
#line hidden
    #line 6 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.UiCustomization;

#line default
#line hidden
    #line 7 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Configuration;

#line default
#line hidden
    #line 8 "/Views/_ViewImports.cshtml"
using UiPath.Web.Common.HtmlHelpers;

#line default
#line hidden
    #line 9 "/Views/_ViewImports.cshtml"
using UiPath.Orchestrator.Web.UI.Mvc;

#line default
#line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"b6495b831137c0590d9e4f6e1f2ad97497106b24", @"/Views/Templates/SmtpSettingsTestEmail.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views_Templates_SmtpSettingsTestEmail : UiPath.Orchestrator.Views.UiPathRazorPageBase<dynamic>
    {
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
            #line 1 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
Layout = null;

#line default
#line hidden
            WriteLiteral("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"font-family: sans-serif; width: 600px;margin: 0 auto;\" width=\"100%\">\r\n    <thead style=\"background-color: rgb(48, 141, 198);\">\r\n        <tr>\r\n            <th colspan=\"2\" width=\"100%\"\r\n                style=\"padding: 5px; font-family: sans-serif; font-size: 16px; color: #fff; text-align: center; font-weight: bold\">\r\n                ");
            #line 15 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.SmtpSettingsTestEmailSubject));

#line default
#line hidden
            WriteLiteral("<br />\r\n            </th>\r\n        </tr>\r\n    </thead>\r\n    <tr>\r\n        <td colspan=\"2\" width=\"100%\" style=\"padding: 10px; vertical-align: top; color: rgb(122,122,122); \">\r\n            ");
            #line 20 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailGreeting, ""));

#line default
#line hidden
            WriteLiteral(",\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n        <td colspan=\"2\" width=\"100%\" style=\"padding: 10px; padding-bottom: 20px; vertical-align: top; color: rgb(122, 122, 122);\">\r\n            ");
            #line 24 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.SmtpSettingsTestEmailMessage));

#line default
#line hidden
            WriteLiteral("\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n        <td colspan=\"2\" width=\"100%\" style=\"padding: 10px; vertical-align: top; color: rgb(122, 122, 122); \">\r\n            ");
            #line 28 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailThanks));

#line default
#line hidden
            WriteLiteral(", <br />\r\n            ");
            #line 29 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailTeamSignature));

#line default
#line hidden
            WriteLiteral("\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n        <td colspan=\"2\" width=\"100%\" style=\"font-size: 12px; padding: 10px; border-bottom: 1px solid rgb(48, 141, 198); vertical-align: top; color: rgb(122, 122, 122); \">\r\n            ");
            #line 33 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
            Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.EmailClosing));

#line default
#line hidden
            WriteLiteral(" <a href=\"https://www.vendor.example/contact-us\" target=\"_blank\">");
            #line 33 "/Views/Templates/SmtpSettingsTestEmail.cshtml"
                                                                                                                                                                                                         Write(string.Format(UiPath.Orchestrator.Resources.Server.Resource.ContactUs));

#line default
#line hidden
            WriteLiteral("</a>\r\n        </td>\r\n    </tr>\r\n</table>");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
