using Microsoft.AspNetCore.Mvc.Razor;

namespace UiPath.Orchestrator.Views;

/// <summary>
/// Base of the server's Razor views and e-mail templates, typed by their model.
/// </summary>
public abstract class UiPathRazorPageBase<TModel> : RazorPage<TModel>
{
}
