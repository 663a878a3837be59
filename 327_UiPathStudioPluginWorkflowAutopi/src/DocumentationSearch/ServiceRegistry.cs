/*
 * Registers the documentation search panel manager, panel view model and search service with the
 * service locator, but only when the profile flag "EnableDocumentationSearch" is on, and later
 * resolves the panel manager once to create it. RegisterInShellProcess has to run before
 * InitializeShellServices, because the resolve can only find a type that was registered. In a
 * console profile the types are still registered, but the panel manager is not resolved.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;
using IDocumentationSearchService = UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces.IDocumentationSearchService;
using IDocumentationSearchPanelViewModel = UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces.IDocumentationSearchPanelViewModel;
using DocumentationSearchService = UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Services.DocumentationSearchService;
using ViewModelsDocumentationSearchPanelViewModel = UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels.DocumentationSearchPanelViewModel;
using DocumentationSearchPanelManager = UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Services.DocumentationSearchPanelManager;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch;

internal static class ServiceRegistry
{
    public static void RegisterInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        // Without the flag nothing is registered. InitializeShellServices checks the same flag, so
        // it never looks for a manager that was not registered.
        if (!profile.GetFlag("EnableDocumentationSearch"))
            return;

        serviceLocator.RegisterType<IDocumentationSearchPanelManager, DocumentationSearchPanelManager>();
        // A new panel view model on every resolve: the panel manager disposes each one with its panel.
        serviceLocator.RegisterType<IDocumentationSearchPanelViewModel, ViewModelsDocumentationSearchPanelViewModel>(
            registrationType: RegistrationType.Transient
        );
        serviceLocator.RegisterType<IDocumentationSearchService, DocumentationSearchService>();
    }

    public static void InitializeShellServices(IServiceResolver serviceResolver, IProfile profile)
    {
        if (!profile.GetFlag("EnableDocumentationSearch") || ProfileKeys.IsConsole(profile))
            return;

        // The returned instance is not kept, so the call matters only for the work done while
        // creating the panel manager.
        serviceResolver.TryResolveType<IDocumentationSearchPanelManager>();
    }
}
