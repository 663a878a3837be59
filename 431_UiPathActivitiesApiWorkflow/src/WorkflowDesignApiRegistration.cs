/*
 * Passes the workflow design API to metadata registration objects. Register(IRegisterMetadata)
 * uses the typed Initialize when the object implements IRegisterWorkflowDesignApi. Otherwise it
 * looks up a public instance method named Initialize by reflection and invokes it with the API.
 * Analyzer registration receives only the analyzer configuration service and is skipped when that
 * service is null.
 */
using System.Activities.Presentation.Metadata;
using System.Reflection;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;

namespace UiPath.Activities.Api.Workflow;

public class WorkflowDesignApiRegistration : IWorkflowDesignApiRegistration
{
    private const string Initialize = "Initialize";
    private readonly IWorkflowDesignApi _api;

    public WorkflowDesignApiRegistration(IWorkflowDesignApi api)
    {
        _api = api;
    }

    public void Register(IRegisterMetadata registerMetadata)
    {
        // A null registration is ignored rather than reported.
        if (registerMetadata == null) return;

        if (registerMetadata is IRegisterWorkflowDesignApi registerApi)
        {
            Register(registerApi);
        }
        else
        {
            TryRegisterWithReflection(registerMetadata);
        }
    }

    public void Register(IRegisterWorkflowDesignApi registerApi)
    {
        if (registerApi == null) return;
        registerApi.Initialize(_api);
    }
    public void Register(IRegisterAnalyzerConfiguration registerAnalyzer)
    {
        if (registerAnalyzer == null || _api.WorkflowAnalyzerConfigService == null) return;

        registerAnalyzer.Initialize(_api.WorkflowAnalyzerConfigService);
    }

    private void TryRegisterWithReflection(IRegisterMetadata registerMetadata)
    {
        MethodInfo initializeMethod = null;

        try
        {
            // GetMethod throws when several public Initialize overloads exist. That exception is
            // traced, the method stays null, and nothing is invoked.
            initializeMethod =
                registerMetadata.GetType()?.GetMethod(Initialize, BindingFlags.Public | BindingFlags.Instance);
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(TryRegisterWithReflection));
        }

        if (initializeMethod != null)
        {
            object[] methodArgs = { _api };
            // The API is passed as the only argument, so an Initialize whose parameters cannot
            // accept it makes Invoke throw, and that exception reaches the caller.
            initializeMethod.Invoke(registerMetadata, methodArgs);
        }
    }
}
