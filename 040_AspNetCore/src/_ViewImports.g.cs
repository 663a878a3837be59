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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"97503bc04d22c407450c479d9081b3f2955ecbed", @"/Views/_ViewImports.cshtml")]
    public class Views__ViewImports : UiPath.Orchestrator.Views.UiPathRazorPageBase<dynamic>
    {
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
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
