/*
 * Serves workflow inspection data through GET routes for an automation satellite. Initialize
 * stores the satellite locator, reads the profile key and the project service, then registers
 * services. It takes the first plugin locator that offers IProjectProcessController and registers
 * each inspector shell endpoint with that controller as a service proxy; the business endpoint is
 * registered only under the "Business" profile. RegisterRoutes adds the global routes and, under
 * the same profile test, the business routes, whose handlers read named values from dynamic route
 * parameters and unwrap the inspector call with GetResult. Initialize must run before
 * RegisterRoutes, because the profile key it sets decides which routes are added.
 */
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Threading;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Automation.Plugin.Workflow.Satellite;

[ExcludeFromCodeCoverage]
public sealed class WorkflowPluginSatellite : IAutomationSatellite, IDisposable
{
    /// <summary>
    /// Compared with ordinal string equality against the profile key read in Initialize. Service
    /// injection and route registration both use this test, so business routes are added only when
    /// the business inspector was also injected.
    /// </summary>
    private const string BusinessProfileKey = "Business";

    /// <summary>
    /// Set only in Initialize and not refreshed anywhere in this class, so a later profile change
    /// is not picked up.
    /// </summary>
    private string _currentProfileKey;
    private IProjectService _projectService;
    /// <summary>
    /// Holds the first locator found that offers IProjectProcessController. It stays null when no
    /// locator qualifies.
    /// </summary>
    private IServiceLocator _wfPluginServiceLocator;
    /// <summary>
    /// This is the shell endpoint object itself. It is the proxy registered with the controller and
    /// also the object the global route handlers call.
    /// </summary>
    private IGlobalProjectProcessInspector _globalWfDomainInspector;
    private IAutomationSatelliteServiceLocator _satelliteServiceLocator;
    private IBusinessProjectProcessInspector _businessWfDomainInspector;

    public void Initialize(IAutomationSatelliteServiceLocator satelliteServiceLocator)
    {
        _satelliteServiceLocator = satelliteServiceLocator;
        _currentProfileKey = satelliteServiceLocator.ResolveService<IProfile>().ProfileKey;
        _projectService = satelliteServiceLocator.ResolveService<IProjectService>();
        // Must come after the assignments above, because RegisterServices reads both
        // _satelliteServiceLocator and _currentProfileKey.
        RegisterServices();
    }

    public void RegisterRoutes(IRouteRegistration routeRegistration)
    {
        RegisterGlobalRoutes(routeRegistration);

        // Mirrors the check in RegisterServices, so business handlers are wired only when
        // _businessWfDomainInspector was assigned.
        if (_currentProfileKey == BusinessProfileKey)
            RegisterBusinessProfileRoutes(routeRegistration);
    }

    public void Dispose()
    {
        DisposeInspectors();
    }

    private void RegisterServices()
    {
        UpdateWorkflowPluginServiceLocator();
        InjectGlobalInspector();

        if (_currentProfileKey == BusinessProfileKey)
            InjectBusinessInspector();
    }

    private void DisposeInspectors()
    {
        // Cleans up in the reverse order of injection. Each cleanup nulls its field, so a second
        // Dispose call finds nothing to dispose and does nothing.
        CleanupBusinessInspector();
        CleanupGlobalInspector();
    }

    private void InjectAndConfigureUsingServiceHost<TService, TServiceImpl>(UiPath.Studio.Ipc.Shared.Interfaces.IIpcProxy<TService> proxy) where TService : class
    {
        // The controller is resolved again on every call from the locator chosen in
        // UpdateWorkflowPluginServiceLocator.
        var wfProjectProcessController =
            _wfPluginServiceLocator.ResolveType<IProjectProcessController>();

        // Pairs the proxy for interface TService with the implementation type TServiceImpl in the
        // controller's registration.
        wfProjectProcessController.RegisterServiceProxy<TService>(proxy, typeof(TServiceImpl));
    }

    private void UpdateWorkflowPluginServiceLocator()
    {
        var simplifiedPluginManager = _satelliteServiceLocator
            .ResolveService<ISimplifiedPluginManager>();

        // Transitive plugin enumeration is turned off for this lookup.
        var workflowPluginLocators = simplifiedPluginManager
            .GetPluginLocatorsWithService<IProjectProcessController>(enumerateTransitivePlugin: false);

        // Only the first locator is used, because the loop breaks right away. With an empty
        // sequence the field keeps its previous value.
        foreach (var wfPluginLocator in workflowPluginLocators)
        {
            _wfPluginServiceLocator = wfPluginLocator;
            break;
        }
    }

    private void InjectGlobalInspector()
    {
        var inspectorEndpoint = new GlobalProjectProcessInspectorShellEndpoint();
        InjectAndConfigureUsingServiceHost<IGlobalProjectProcessInspector, GlobalProjectProcessInspector>(inspectorEndpoint);
        // The field is assigned only after registration succeeds. If registration throws, the
        // field stays null and the global handlers return null.
        _globalWfDomainInspector = inspectorEndpoint;
    }

    private void CleanupGlobalInspector()
    {
        (_globalWfDomainInspector as IDisposable)?.Dispose();
        _globalWfDomainInspector = null;
    }

    private void RegisterGlobalRoutes(IRouteRegistration routeRegistration)
    {
        routeRegistration.AddGetRoute<DesignerDescription[]>(
            "/plugin.workflow/inspect/workflows",
            InspectOpenWorkflows,
            true);

        routeRegistration.AddGetRoute<ActivityInstanceDescription[]>(
            "/plugin.workflow/inspect/workflow/{id?}",
            InspectSpecificWorkflow,
            true);
    }

    private InspectionResult<DesignerDescription[]> InspectOpenWorkflows(object parameters, bool simpleMode)
    {
        // The null-conditional makes this return null before injection or after Dispose. Otherwise
        // the inspector's result is unwrapped with GetResult.
        return _globalWfDomainInspector?.GetOpenDesigners().GetResult();
    }

    private InspectionResult<ActivityInstanceDescription[]> InspectSpecificWorkflow(dynamic parameters, bool simpleMode)
    {
        // Reads the field once into a local, so the null check and the call below use the same
        // instance even if Dispose nulls the field in between.
        var inspector = _globalWfDomainInspector;
        if (inspector == null)
            return null;

        // Using "as string" yields null when the route value is missing or not a string, instead
        // of throwing.
        string id = parameters.id.Value as string;
        return inspector.GetAllActivities(id).GetResult();
    }

    private void InjectBusinessInspector()
    {
        var inspectorEndpoint = new BusinessProjectProcessInspectorShellEndpoint();
        InjectAndConfigureUsingServiceHost<IBusinessProjectProcessInspector, BusinessProjectProcessInspector>(inspectorEndpoint);
        _businessWfDomainInspector = inspectorEndpoint;
    }

    private void CleanupBusinessInspector()
    {
        (_businessWfDomainInspector as IDisposable)?.Dispose();
        _businessWfDomainInspector = null;
    }

    private void RegisterBusinessProfileRoutes(IRouteRegistration routeRegistration)
    {
        routeRegistration.AddGetRoute<PopupMenuDescription>(
            "/plugin.workflow/business/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}",
            GetEditorDecorator,
            true);

        routeRegistration.AddGetRoute(
            "/plugin.workflow/business/activate/decorator/{workflowId?}/{activityId}/{editorIndex:int}/{decoratorMenuItemIndex:int}",
            ActivateDecoratorMenuItem,
            true);

        routeRegistration.AddGetRoute<EditorDescription[]>(
            "/plugin.workflow/business/inspect/editors/{workflowId?}/{activityId}",
            GetEditors,
            true);

        routeRegistration.AddGetRoute<CommonScenarioDescription[]>(
            "/plugin.workflow/business/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}",
            InspectCommonScenarios,
            true);

        routeRegistration.AddGetRoute<CategoryDescription[]>(
            "/plugin.workflow/business/inspect/categories",
            InspectToolboxCategories,
            true);

        routeRegistration.AddGetRoute<ActivityListItemDescription[]>(
            "/plugin.workflow/business/inspect/activities/category/{category?}",
            InspectActivityListByCategory,
            true);

        routeRegistration.AddGetRoute<ActivityListItemDescription[]>(
            "/plugin.workflow/business/inspect/activities/filter/{textFilter?}",
            InspectActivityListByTextFilter,
            true);

        routeRegistration.AddGetRoute<DataManagerDescription>(
            "/plugin.workflow/business/inspect/datamanager/{workflowId}",
            GetDataManager,
            true);
    }

    /// <summary>
    /// Each business handler follows the same pattern: it takes the business inspector, pulls named
    /// values from the dynamic parameters, forwards them, and unwraps the result with GetResult.
    /// </summary>
    private InspectionResult<DataManagerDescription> GetDataManager(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        string workflowId = parameters.workflowId.Value as string;

        return inspector.GetDataManager(workflowId).GetResult();
    }

    private InspectionResult ActivateDecoratorMenuItem(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        string workflowId = parameters.workflowId.Value as string;
        string activityId = parameters.activityId.Value as string;
        // The explicit cast relies on the route's int constraint. A value of another type would
        // fail here at runtime.
        int editorIndex = (int)parameters.editorIndex.Value;
        int decoratorMenuItemIndex = (int)parameters.decoratorMenuItemIndex.Value;

        return inspector
            .ActivateDecoratorMenuItem(workflowId, activityId, editorIndex, decoratorMenuItemIndex)
            .GetResult();
    }

    private InspectionResult<EditorDescription[]> GetEditors(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        string workflowId = parameters.workflowId.Value as string;
        string activityId = parameters.activityId.Value as string;

        return inspector.GetEditorsDescription(workflowId, activityId).GetResult();
    }

    private InspectionResult<PopupMenuDescription> GetEditorDecorator(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        string workflowId = parameters.workflowId.Value as string;
        string activityId = parameters.activityId.Value as string;
        int editorIndex = (int)parameters.editorIndex.Value;

        // This is the only handler that passes simpleMode on to the inspector. The other handlers
        // accept it but ignore it.
        return inspector
            .GetEditorPopupMenuDescription(workflowId, activityId, editorIndex, simpleMode)
            .GetResult();
    }

    private InspectionResult<CommonScenarioDescription[]> InspectCommonScenarios(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        string workflowId = parameters.workflowId.Value as string;
        string parentId = parameters.parentId.Value as string;
        int index = (int)parameters.index.Value;

        // The project directory is read when the request arrives, so it reflects whichever project
        // is current at that moment.
        return inspector
            .GetCommonScenarios(workflowId, parentId, index, _projectService.CurrentProject.Directory)
            .GetResult();
    }

    /// <summary>
    /// The categories route has no parameters, so parameters is typed as object and is not read.
    /// </summary>
    private InspectionResult<CategoryDescription[]> InspectToolboxCategories(object parameters, bool simpleMode)
    {
        return _businessWfDomainInspector.GetToolboxCategories().GetResult();
    }

    private InspectionResult<ActivityListItemDescription[]> InspectActivityListByCategory(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        // The category segment is optional, so category can be null here and is passed on as it
        // is.
        string category = parameters.category.Value as string;

        return inspector.GetActivityListByCategory(category).GetResult();
    }

    private InspectionResult<ActivityListItemDescription[]> InspectActivityListByTextFilter(dynamic parameters, bool simpleMode)
    {
        var inspector = _businessWfDomainInspector;
        // The text filter is optional, so a null filter reaches the inspector unchanged.
        string textFilter = parameters.textFilter.Value as string;

        return inspector.GetActivityListByTextFilter(textFilter).GetResult();
    }
}
