using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using UiPath.Orchestrator.Core.Interfaces;

namespace UiPath.Orchestrator.Views;

/// <summary>
/// Renders the e-mail templates. They are compiled into the program's views assembly ("AspNetCore",
/// part 040), which is built on this program's page base and so can't be referenced by it: it is
/// loaded from beside the program (part 040's build puts it there), as the framework loads a program's views assembly. A
/// template is the page "/Views/Templates/NAME.cshtml" (its class Views_Templates_NAME), run with
/// its model and no layout.
/// </summary>
public class EmailTemplateRenderer : IEmailTemplateRenderer, ITransientDependency
{
    public const string ViewsAssemblyName = "AspNetCore";

    private static readonly DiagnosticListener Diagnostics = new("UiPath.Orchestrator.EmailTemplates");

    public async Task<string> RenderAsync<TModel>(string templateName, TModel model)
    {
        var pageType = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, ViewsAssemblyName + ".dll")).GetType($"{ViewsAssemblyName}.Views_Templates_{templateName}", throwOnError: true);
        var page = (RazorPage<TModel>)Activator.CreateInstance(pageType);
        using var writer = new StringWriter();
        var viewData = new ViewDataDictionary<TModel>(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model };
        page.ViewContext = new ViewContext { HttpContext = new DefaultHttpContext(), ViewData = viewData, Writer = writer };
        page.ViewData = viewData;
        page.HtmlEncoder = HtmlEncoder.Default;
        page.DiagnosticSource = Diagnostics;
        await page.ExecuteAsync();
        return writer.ToString();
    }
}
