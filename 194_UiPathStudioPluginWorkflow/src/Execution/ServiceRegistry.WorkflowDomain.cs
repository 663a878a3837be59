using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Execution;

/// <summary>
/// This version's registrations of the execution services in the workflow's application domain
/// (the designers' side; the workflow domain host calls it): the execution trail with the
/// coverable activities it reads, and the designer lookups and highlighting that the debugger asks
/// for. (Execution/ServiceRegistry.cs is the out-of-process version's registry and stays out.)
/// </summary>
public static class ServiceRegistry
{
    public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<Services.ICoverableActivityReader, Services.CoverableActivityReader>();
        // One trail per domain: the marks of every open workflow are kept in it.
        serviceLocator.RegisterType<Services.IExecutionTrailService, Services.ExecutionTrailService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<Services.IDesignerDebugService, Services.DesignerDebugService>();
    }
}
